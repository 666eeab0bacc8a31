/*
 * Models a wiping-scheme event from JSON: an id, a type string, a date, and the users the event
 * carries. EventName and Date are typed wrappers over the raw JSON fields. SetParent and AddUser
 * keep each user's parent pointing at this event. Clone builds a new event and clones every user
 * into it. Value updates copy only the id, type and date; users are never merged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalsalio.UI.BCWipeGUI.Model.DAL.Interfaces;
using Jalsalio.UI.MVVM.Model;
using Jalsalio.UI.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.Utils;
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipeGUI.Model.DAL
{
    [JsonObject]
    public class WipingSchemeEvent : BCWipeJsonDalObject<WipingSchemeEvent>, IUniquelyIdentified, IEvent, ICollectionContaining
    {
        //{
        //  "eventId":1,
        //  "type":"getAllSchemes",
        //  "eventDate":1493247361
        //  "users": []
        //}

        [JsonProperty(PropertyName = "eventId")]
        public long EventId { get; set; } = -1;

        [JsonIgnore]
        public string IdPropertyName { get; } = "Id";

        #region EventName
        [JsonProperty(PropertyName = "type")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public string JsonEventType { get; set; } = string.Empty;

        private const string JsonNameGetAllSchemes = "getAllSchemes";
        private const string JsonNameAddScheme = "addScheme";
        private const string JsonNameDeleteScheme = "deleteSheme";

        [JsonIgnore]
        public WipingSchemeEventType EventName
        {
            get
            {
                // Matching is exact. An unknown or null type string reads as
                // WipingSchemeEventType.Undefined.
                switch (JsonEventType)
                {
                    case JsonNameGetAllSchemes:
                        return WipingSchemeEventType.GetAllSchemes;
                    case JsonNameAddScheme:
                        return WipingSchemeEventType.AddScheme;
                    case JsonNameDeleteScheme:
                        return WipingSchemeEventType.DeleteScheme;
                    default:
                        return WipingSchemeEventType.Undefined;
                }
            }
            set
            {
                switch (value)
                {
                    case WipingSchemeEventType.GetAllSchemes:
                        JsonEventType = JsonNameGetAllSchemes;
                        break;
                    case WipingSchemeEventType.AddScheme:
                        JsonEventType = JsonNameAddScheme;
                        break;
                    case WipingSchemeEventType.DeleteScheme:
                        JsonEventType = JsonNameDeleteScheme;
                        break;
                    // Undefined and unmapped values are stored as an empty string, which reads
                    // back as Undefined.
                    default:
                        JsonEventType = string.Empty;
                        break;
                }
            }
        }
        #endregion

        #region Date
        [JsonProperty(PropertyName = "eventDate")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public long JsonDate { get; set; }

        [JsonIgnore]
        public DateTime Date
        {
            get
            {
                // JsonDate is passed to the conversion as Unix milliseconds, and the result is a
                // local-time DateTime. The setter converts back the same way.
                return DateTimeUtils.UnixTimeMsToLocalDateTime(JsonDate);
            }
            set
            {
                JsonDate = DateTimeUtils.LocalDateTimeToUnixTimeMs(value);
            }
        }
        #endregion

        [JsonProperty(PropertyName = "users")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public IList<User> AuxUsers { get; set; } = new List<User>();

        [JsonIgnore]
        public IEnumerable<User> Users
        {
            get
            {
                return AuxUsers;
            }
        }

        /// <summary>
        /// Returns a copy of the users as base objects; changes to the copy do not reach
        /// the backing list, so use Add to add users.
        /// </summary>
        [JsonIgnore]
        public ICollection<BCWipeJsonDalObject> Collection => Users?.Cast<BCWipeJsonDalObject>().ToList();

        [JsonIgnore]
        public override string JsonEntityName => "wipingSchemeEvent";

        /// <summary>
        /// Copies the id, type and date through their typed wrappers, so the type goes through the
        /// enum mapping and the date through a local-time round trip. Users are not copied, because
        /// the reference update is empty.
        /// </summary>
        public override void UpdateValuePublicPropertiesFrom(WipingSchemeEvent e)
        {
            EventId = e.EventId;
            EventName = e.EventName;
            Date = e.Date;
        }

        public override void UpdateReferencePublicPropertiesFrom(WipingSchemeEvent anotherObj) { }

        public override void UpdateMetaPublicPropertiesFrom(WipingSchemeEvent anotherObj) { }

        public override void SetParent(BCWipeJsonDalObject obj)
        {
            base.SetParent(obj);
            // Re-parents each user to this event. Unlike User.SetParent, there is no null check on
            // the list.
            foreach (User item in Users)
                item.SetParent(this);
        }

        [Obsolete("ToDo: refactor in a default style")]
        public override WipingSchemeEvent Clone()
        {
            // Copies the id fields and IsIdOnlySerialization from the base class. Each user is
            // cloned and added through AddUser, so every cloned user's parent is the new event,
            // not the original.
            WipingSchemeEvent clone = new WipingSchemeEvent {
                EventId = EventId,
                IsIdOnlySerialization = IsIdOnlySerialization,
                Date = Date,
                EventName = EventName,
            };

            foreach (User item in Users)
                clone.AddUser(item.Clone());

            return clone;
        }

        /// <summary>
        /// Returns the first user with an exactly matching Id, or null.
        /// </summary>
        public User GetUser(string id)
        {
            foreach (User u in Users)
                if (u.Id == id) return u;

            return null;
        }

        /// <summary>
        /// Stores the passed instance itself, not a clone as User.AddTaskSet does, after pointing
        /// its parent at this event.
        /// </summary>
        public void AddUser(User user)
        {
            user.SetParent(this);
            AuxUsers.Add(user);
        }

        /// <summary>
        /// The generic entry point for child collections; only a User is accepted.
        /// </summary>
        public void Add(BCWipeJsonDalObject obj)
        {
            if (obj is User user)
                AddUser(user);
            else throw new ArgumentException("Argument is not castable to the User class.", nameof(obj));
        }

        /// <summary>
        /// One shared instance with default values, created when the type is first used. Its user
        /// list can still be changed.
        /// </summary>
        public static readonly WipingSchemeEvent Default = new WipingSchemeEvent();
    }
}
