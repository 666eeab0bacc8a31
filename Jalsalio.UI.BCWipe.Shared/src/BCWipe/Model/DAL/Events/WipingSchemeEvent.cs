/*
 * Represents a wiping-scheme event exchanged as JSON, carrying an event id, a type string, a
 * millisecond date and a list of users. EventName and Date are typed views that read and write the
 * raw JsonEventType and JsonDate. Users added through AddUser or Add get this event as their
 * parent, and SetParent and Clone keep that link for every user in the list.
 */
using System;
using System.Linq;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Events
{
    /// <summary>
    /// A JSON dal object intended to provide data for wiping scheme events parse or composition.
    /// </summary>
    [Newtonsoft.Json.JsonObject]
    public class WipingSchemeEvent : BCWipeFamilyJsonDalObject<WipingSchemeEvent>, Jalsalio.UI.MVVM.Model.IUniquelyIdentified, Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Interfaces.IEvent, Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Interfaces.ICollectionContaining
    {
        #region Internal

        /// <summary>
        /// Wire strings for the type field. EventName compares them exactly and case-sensitively,
        /// so changing one changes which incoming strings are recognised.
        /// </summary>
        private const string JsonNameGetAllSchemes = "getAllSchemes";
        private const string JsonNameAddScheme = "addScheme";
        private const string JsonNameDeleteScheme = "deleteSheme";

        #endregion

        #region Properties

        [Newtonsoft.Json.JsonProperty(PropertyName = "eventId")]
        public long EventId { get; set; } = -1;

        /// <summary>
        /// TA low level property for JSon serialization. Use <see cref="EventName"/> for programmatic assess.This property is subject to be changed without notice.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "type"), Obsolete("A low level JSON serialization code, should not be called directly")]
        public string JsonEventType { get; set; } = string.Empty;

        /// <summary>
        /// TA low level property for JSON serialization. Use <see cref="Date"/> for programmatic assess.This property is subject to be changed without notice.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "eventDate"), Obsolete("A low level JSON serialization code, should not be called directly")]
        public long JsonDate { get; set; }

        /// <summary>
        /// Backing list for Users. It starts empty, so a new event can take users before any JSON
        /// is read.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "users"), Obsolete("A low level JSON serialization code, should not be called directly")]
        public System.Collections.Generic.IList<Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.User> InternalUsers { get; set; } = new System.Collections.Generic.List<Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.User>();

        #endregion
        #region Computed Properties

        [Newtonsoft.Json.JsonIgnore]
        public WipingSchemeEventType EventName
        {
            get
            {
                // A JsonEventType that matches none of the three strings, including the initial
                // empty string, reads as Undefined.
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
                    default:
                        JsonEventType = string.Empty;
                        break;
                }
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public DateTime Date { get => Jalsalio.UI.Utils.DateTimeUtils.UnixTimeMsToLocalDateTime(JsonDate); set => JsonDate = Jalsalio.UI.Utils.DateTimeUtils.LocalDateTimeToUnixTimeMs(value); }

        [Newtonsoft.Json.JsonIgnore]
        public System.Collections.Generic.IEnumerable<User> Users { get => InternalUsers; }

        /// <summary>
        /// Exposes a copy of the user list through ICollectionContaining under the base DAL type.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public System.Collections.Generic.ICollection<BCWipeFamilyJsonDalObject> Collection { get => Users?.Cast<BCWipeFamilyJsonDalObject>().ToList(); }

        [Newtonsoft.Json.JsonIgnore]
        public override string JsonEntityName { get => "wipingSchemeEvent"; }

        #endregion
        #region Overrrides

        /// <summary>
        /// Copies EventId, type and date only, and leaves users untouched. EventName goes through
        /// the mapping, so a source holding an unknown type string such as "renameScheme" leaves
        /// this object with an empty JsonEventType.
        /// </summary>
        public override void UpdateValuePublicPropertiesFrom(WipingSchemeEvent e)
        {
            EventId = e.EventId;
            EventName = e.EventName;
            Date = e.Date;
        }

        public override void UpdateReferencePublicPropertiesFrom(WipingSchemeEvent anotherObj)
        {
        }

        public override void UpdateMetaPublicPropertiesFrom(WipingSchemeEvent anotherObj)
        {
        }

        /// <summary>
        /// Sets this event's parent first, then points every user's parent at this event.
        /// </summary>
        public override void SetParent(Jalsalio.UI.MVVM.Model.DAL.Json.JsonDalObject obj)
        {
            base.SetParent(obj);
            foreach (var i in Users)
                i.SetParent(this);
        }

        /// <summary>
        /// Builds a new event from the typed properties, so an unrecognised type string becomes
        /// empty in the copy. Each user is cloned and added through AddUser, which parents the
        /// copies to the new event; the new event's own parent is not set here.
        /// </summary>
        [Obsolete("ToDo: refactor in a default style")]
        public override WipingSchemeEvent Clone()
        {
            var dalObject = new WipingSchemeEvent();

            dalObject.EventId = EventId;

            dalObject.IsIdOnlySerialization = IsIdOnlySerialization;

            dalObject.Date = Date;

            dalObject.EventName = EventName;

            foreach (var i in Users)
                dalObject.AddUser(i.Clone());

            return dalObject;
        }

        #endregion
        #region Methods

        /// <summary>
        /// Linear search that returns the first user whose Id equals id by exact string comparison,
        /// or null when none matches.
        /// </summary>
        public User GetUser(string id)
        {
            foreach (var i in Users)
                if (i.Id == id) return i;

            return null;
        }

        /// <summary>
        /// Parents the user to this event before storing it. Duplicates are not checked.
        /// </summary>
        public void AddUser(User user)
        {
            user.SetParent(this);
            InternalUsers.Add(user);
        }

        /// <summary>
        /// Entry point for ICollectionContaining. A User goes to AddUser; any other type, and null,
        /// fails the pattern test and throws ArgumentException.
        /// </summary>
        public void Add(BCWipeFamilyJsonDalObject obj)
        {
            if (obj is User user)
            {
                AddUser(user);
                return;
            }

            throw new ArgumentException(@"Argument is not castable to the User class.", nameof(obj));
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Returns a fresh event with field defaults: EventId -1, an empty type that reads as
        /// Undefined, and an empty user list.
        /// </summary>
        public static WipingSchemeEvent GetDefault()
        {
            return new WipingSchemeEvent()
            {
            };
        }

        #endregion
        [Newtonsoft.Json.JsonIgnore]
        public string IdPropertyName { get; } = @"Id";
    }
}
