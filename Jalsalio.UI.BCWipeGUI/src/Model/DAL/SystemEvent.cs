/*
 * Describes a system event read from JSON: an id, a code, a message, a status string and a date in
 * Unix milliseconds. Status and Date translate the raw fields into an enum and a local DateTime.
 * IsErrorSignaling decides from the status and the message text whether the event reports an
 * error.
 */
using Jalsalio.UI.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.Utils;
using Newtonsoft.Json;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Jalsalio.UI.BCWipeGUI.Model.DAL
{
    public class SystemEvent : BCWipeJsonDalObject<SystemEvent>
    {
        /// <summary>
        /// These are the wire values of status; the switches compare them exactly, so "error" or
        /// "STOPMESSAGE" read as Undefined.
        /// </summary>
        private const string JsonStatusError       = "ERROR";
        private const string JsonStatusStopMessage = "stopMessage";
        private const string JsonStatusDetails     = "DETAILS";

        [JsonProperty(PropertyName="status")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public string JsonStatus { get; set; }

        [JsonProperty(PropertyName="eventDate")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public long JsonDate { get; set; }

        [JsonProperty(PropertyName = "eventId")]
        public long Id { get; set; } = -1L;

        [JsonIgnore]
        public SystemEventStatus Status
        {
            get
            {
                // Any other string, including null, maps to Undefined.
                switch(this.JsonStatus)
                {
                    case JsonStatusError       : return SystemEventStatus.Error;
                    case JsonStatusStopMessage : return SystemEventStatus.StopMessage;
                    case JsonStatusDetails     : return SystemEventStatus.Details;
                    default                    : return SystemEventStatus.Undefined;
                }
            }

            set
            {
                // Undefined and unlisted values are written as an empty string, which reads back
                // as Undefined. An unknown status read from JSON is therefore lost after reading
                // Status and assigning it back.
                switch (value)
                {
                    case SystemEventStatus.Error        : this.JsonStatus = JsonStatusError; break;
                    case SystemEventStatus.StopMessage  : this.JsonStatus = JsonStatusStopMessage; break;
                    case SystemEventStatus.Details      : this.JsonStatus = JsonStatusDetails; break;
                    default                             : this.JsonStatus = string.Empty; break;
                }
            }
        }        

        [JsonProperty(PropertyName = "eventMessage")]
        public string Message { get; set; } = string.Empty;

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

        [JsonProperty(PropertyName = "eventCode")]
        public int Code { get; set; }

        [JsonIgnore]
        public bool IsErrorSignaling
        {
            get
            {
                // True for Error status, or for Details status whose message contains ERROR or
                // INVALID after upper-casing, with null treated as empty. Example: Details with
                // "Invalid path" becomes "INVALID PATH" and is true. StopMessage with "error" is
                // false, because only Details checks the message.
                return (
                    (this.Status == SystemEventStatus.Error) ||
                    (this.Status == SystemEventStatus.Details &&
                      (((this.Message ?? string.Empty).ToUpper().Contains(SystemEvent.JsonStatusError)) ||
                       ((this.Message ?? string.Empty).ToUpper().Contains("INVALID")))
                    )
                );
            }
        }

        [JsonIgnore]
        public override string JsonEntityName
        {
            get { return "systemEvent"; }
        }

        public override void UpdateValuePublicPropertiesFrom(SystemEvent se)
        {
            // Date is assigned before JsonDate. Because the Date setter writes JsonDate, the
            // following raw copy is what remains, equal to the source's stored milliseconds.
            this.Id         = se.Id;
            this.Code       = se.Code;
            this.Date       = se.Date;
            this.JsonDate   = se.JsonDate;
            this.JsonStatus = se.JsonStatus;
            this.Message    = se.Message;
        }

        [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "Override method, implementation does nothing")]
        public override void UpdateReferencePublicPropertiesFrom(SystemEvent anotherObj)
        {
        }

        [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "Override method, implementation does nothing")]
        public override void UpdateMetaPublicPropertiesFrom(SystemEvent anotherObj)
        {
        }
    }
}
