using Jalsalio.UI.MVVM.Model;
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Jalsalio.UI.Utils;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL
{
    /// <summary>
    /// JSON description of a wiping scheme event.
    /// </summary>
    [JsonObject]
    public class WipingSchemeEvent : BCWipeJsonDalObject<WipingSchemeEvent>, IUniquelyIdentified, IEvent, ICollectionContaining
    {
        /// <summary>
        /// This is a single shared mutable instance, and changes made through it are seen by every
        /// user of Default.
        /// </summary>
        public static readonly WipingSchemeEvent Default = new WipingSchemeEvent();

        private const string JsonNameGetAllSchemes = "getAllSchemes";
        private const string JsonNameAddScheme = "addScheme";
        /// <summary>
        /// This value is the string sent on the wire and must match the service's expected name
        /// exactly as spelled here.
        /// </summary>
        private const string JsonNameDeleteScheme = "deleteSheme";

        [JsonIgnore]
        public string IdPropertyName { get; } = "Id";

        /// <summary>
        /// Unique event identifier
        /// </summary>
        [JsonProperty(PropertyName = "eventId")]
        public long EventId { get; set; } = -1;

        /// <summary>
        /// Type of the Wiping Scheme event.
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public string JsonEventType { get; set; } = string.Empty;

        [JsonIgnore]
        public WipingSchemeEventType EventName
        {
            get
            {
                switch (JsonEventType)
                {
                    case JsonNameGetAllSchemes: return WipingSchemeEventType.GetAllSchemes;
                    case JsonNameAddScheme: return WipingSchemeEventType.AddScheme;
                    case JsonNameDeleteScheme: return WipingSchemeEventType.DeleteScheme;
                    default: return WipingSchemeEventType.Undefined;
                }
            }
            set
            {
                switch (value)
                {
                    case WipingSchemeEventType.GetAllSchemes: JsonEventType = JsonNameGetAllSchemes; break;
                    case WipingSchemeEventType.AddScheme: JsonEventType = JsonNameAddScheme; break;
                    case WipingSchemeEventType.DeleteScheme: JsonEventType = JsonNameDeleteScheme; break;
                    default: JsonEventType = string.Empty; break;
                }
            }
        }

        /// <summary>
        /// Time when the event occured
        /// </summary>
        [JsonProperty(PropertyName = "eventDate")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public long JsonDate { get; set; }

        [JsonIgnore]
        public DateTime Date
        {
            get
            {
                return DateTimeUtils.UnixTimeMsToLocalDateTime(JsonDate);
            }
            set
            {
                JsonDate = DateTimeUtils.LocalDateTimeToUnixTimeMs(value);
            }
        }

        [JsonProperty(PropertyName = "users")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public IList<User> AuxUsers { get; set; } = new List<User>();

        [JsonIgnore]
        public IEnumerable<User> Users { get { return AuxUsers; } }

        [JsonIgnore]
        public ICollection<BCWipeFamilyJsonDalObject> Collection { get { return Users?.Cast<BCWipeFamilyJsonDalObject>().ToList(); } }

        [JsonIgnore]
        public override string JsonEntityName { get { return "wipingSchemeEvent"; } }
        #region BCWipeJsonDalObject <WipingSchemeEvent> virtual methods
        /// <summary>
        /// Updates value public data properties from another instance values.
        /// </summary>
        /// <param name="e">another instance</param>
        public override void UpdateValuePublicPropertiesFrom(WipingSchemeEvent e)
        {
            EventId = e.EventId;
            EventName = e.EventName;
            Date = e.Date;
        }

        /// <summary>
        /// <para>
        /// Copy all reference properties from another object and set parental references correctly to the current instance.
        /// Take care especially for properties with collections, being array(compound, multiple values) by definition.
        /// </para>
        /// <para>
        /// Note that the method is not intended to serve for the hierarchy updates only, e.g. like implicit parenting.
        /// Especially do not use the method for non-JSON wipe-oriented additions, i.e. by <c>UserEvent</c>.
        /// </para>
        /// </summary>
        /// <param name="anotherObj">another instance</param>
        public override void UpdateReferencePublicPropertiesFrom(WipingSchemeEvent anotherObj)
        {
        }

        /// <summary>
        /// Updates meta public data properties from another instance ones.
        /// </summary>
        /// <param name="anotherObj">another instance</param>
        public override void UpdateMetaPublicPropertiesFrom(WipingSchemeEvent anotherObj)
        {
        }

        public override void SetParent(JsonDalObject obj)
        {
            base.SetParent(obj);
            // Users are re-parented to this event each time it is parented, so deserialized users
            // get their back-reference.
            foreach (var user in Users)
                user.SetParent(this);
        }
        #endregion BCWipeJsonDalObject <WipingSchemeEvent> virtual methods

        #region COncrete DAL local methods, designed for callers and implementation specialists
        [Obsolete("ToDo: refactor in a default style")]
        public override WipingSchemeEvent Clone()
        {
            // Object-initializer order matters: Date is set after the base flags, and users are
            // added through AddUser so each clone is parented to the new item.
            var item = new WipingSchemeEvent
            {
                EventId = this.EventId,
                IsIdOnlySerialization = this.IsIdOnlySerialization,
                Date = this.Date,
                EventName = this.EventName
            };
            // users
            foreach (var user in Users)
                item.AddUser(user.Clone());

            return item;
        }

        public User GetUser(string id)
        {
            // Returns the first user whose Id matches, or null when none matches.
            foreach (var ug in Users)
                if (ug.Id == id)
                    return ug;

            return null;
        }

        public void AddUser(User user)
        {
            // Parents the user before storing it. Duplicates are not checked, so the same user can
            // be added twice.
            user.SetParent(this);
            AuxUsers.Add(user);
        }
        #endregion

        #region ICollectionContaining functionality implemetation
        public void Add(BCWipeFamilyJsonDalObject obj)
        {
            // Only User instances are accepted; any other type throws ArgumentException.
            if (obj is User user)
                AddUser(user);
            else
                throw new ArgumentException("Argument is not castable to the User class.", nameof(obj));
        }
        #endregion
    }
}
