using Jalsalio.UI.MVVM.Model;
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Jalsalio.UI.Utils;
using Newtonsoft.Json;
using System;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL
{
    /// <summary>
    /// Common JSON base class with description of
    /// System event like Logon/Logoff , PowerOff , StandBy so on.
    /// </summary>
    [JsonObject]
    public class SystemEvent : BCWipeJsonDalObject<SystemEvent>
    {
        /// <summary>
        /// These wire strings are matched case-sensitively; any other value maps to Undefined.
        /// </summary>
        private const string JsonStatusError = "ERROR";
        private const string JsonStatusStopMessage = "stopMessage";
        private const string JsonStatusDetails = "DETAILS";

        #region Json properties
        /// <summary>
        /// Result of processing the event
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public string JsonStatus { get; set; }

        [JsonIgnore]
        public SystemEventStatus Status
        {
            get
            {
                switch (JsonStatus)
                {
                    case JsonStatusError: return SystemEventStatus.Error;
                    case JsonStatusStopMessage: return SystemEventStatus.StopMessage;
                    case JsonStatusDetails: return SystemEventStatus.Details;
                    default: return SystemEventStatus.Undefined;
                }
            }
            set
            {
                switch (value)
                {
                    case SystemEventStatus.Error: JsonStatus = JsonStatusError; break;
                    case SystemEventStatus.StopMessage: JsonStatus = JsonStatusStopMessage; break;
                    case SystemEventStatus.Details: JsonStatus = JsonStatusDetails; break;
                    // Undefined serializes as an empty string, so Undefined survives a write and
                    // read round trip.
                    default: JsonStatus = String.Empty; break;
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
                // The wire value is Unix time in milliseconds and is exposed as local time.
                return DateTimeUtils.UnixTimeMsToLocalDateTime(JsonDate);
            }
            set
            {
                JsonDate = DateTimeUtils.LocalDateTimeToUnixTimeMs(value);
            }
        }

        /// <summary>
        /// Unique event identifier
        /// </summary>
        [JsonProperty(PropertyName = "eventId")]
        public long Id { get; set; } = -1;

        /// <summary>
        /// Event message that was sent to user interface 
        /// </summary>
        [JsonProperty(PropertyName = "eventMessage")]
        public string Message { get; set; } = string.Empty;

        /// <summary>
        /// Event code 
        /// </summary>
        [JsonProperty(PropertyName = "eventCode")]
        public int Code { get; set; }

        /// <summary>
        /// Event source service log file 
        /// </summary>
        [JsonProperty(PropertyName = "srcLog")]
        public string SrcLog { get; set; }

        [JsonIgnore]
        public bool IsErrorSignaling
        {
            get
            {
                // Error status always counts. A Details status counts only when the message
                // contains "ERROR" or "INVALID" in any letter case. A null Message counts as empty.
                return Status == SystemEventStatus.Error ||
                    (Status == SystemEventStatus.Details && 
                        ((Message ?? string.Empty).ToUpper().Contains(JsonStatusError) || (Message ?? string.Empty).ToUpper().Contains("INVALID")));
            }
        }

        /// <summary>
        /// is task manager answer
        /// </summary>
        [JsonIgnore]
        public bool IsTaskManagerNotReady
        {
            get
            {
                // A null Message counts as empty here as well; the default is an empty string, but a
                // deserialized null overrides it.
                return (Message ?? string.Empty).ToUpper().Contains("WINDOWS USER PROFILE");
            }
        }

        /// <summary>
        /// Entity name for JSON serialization.
        /// </summary>
        [JsonIgnore]
        public override string JsonEntityName { get { return "systemEvent"; } }
        #endregion

        #region BCWipeJsonDalObject <SystemEvent> virtual methods
        /// <summary>
        /// Updates value public data properties from another instance values.
        /// </summary>
        /// <param name="se">another instance</param>
        public override void UpdateValuePublicPropertiesFrom(SystemEvent se)
        {
            Id = se.Id;
            Code = se.Code;
            // Date and JsonDate share the same storage, so the direct JsonDate copy afterwards is
            // what finally takes effect.
            Date = se.Date;
            JsonDate = se.JsonDate;
            JsonStatus = se.JsonStatus;
            // SrcLog is not copied, so Clone and UpdatedConcat leave it at its default.
            Message = se.Message;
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
        public override void UpdateReferencePublicPropertiesFrom(SystemEvent anotherObj)
        {
            //impossible to update not public item (of SystemEvent class as a reference properties wholly owner) 
            // - processed in other instance explicitly else
        }

        /// <summary>
        /// Updates meta public data properties from another instance ones.
        /// </summary>
        /// <param name="anotherObj">another instance</param>
        public override void UpdateMetaPublicPropertiesFrom(SystemEvent anotherObj)
        {
        }

        public override void SetParent(JsonDalObject obj)
        {
            base.SetParent(obj);
        }

        #endregion BCWipeJsonDalObject <SystemEvent> virtual methods
    }
}
