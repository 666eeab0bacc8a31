/*
 * Holds one system log event as it is read from or written to JSON, with typed views over the raw
 * fields. Status and Date keep nothing of their own: they translate to and from the string
 * JsonStatus and the number JsonDate, which stay the only stored values. IsErrorSignaling and
 * IsTaskManagerNotReady derive flags by case-insensitive text search in Message.
 */
using System;
using System.Linq;
using Jalsalio.UI.Utils;
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Events
{
    /// <summary>
    /// A JSON dal object intended to provide data for System Log details dialogs.
    /// </summary>
    public class SystemEvent : BCWipeFamilyJsonDalObject<SystemEvent>
    {
        #region Constants

        /// <summary>
        /// Wire strings for the status field. Status compares them exactly and case-sensitively, so
        /// "error" in lower case reads as Undefined. JsonStatusError is also the search text in
        /// IsErrorSignaling.
        /// </summary>
        private const string JsonStatusError = "ERROR";
        private const string JsonStatusStopMessage = "stopMessage";
        private const string JsonStatusDetails = "DETAILS";

        #endregion
        #region Properties

        [JsonProperty(PropertyName = "eventId")]
        public long Id { get; set; } = -1;

        [JsonProperty(PropertyName = "eventMessage")]
        public string Message { get; set; } = string.Empty;

        /// <summary>
        /// TA low level property for JSON serialization. Use <see cref="Status"/> for programmatic assess. This property is subject to be changed without notice.
        /// </summary>
        [JsonProperty(PropertyName = "status"), Obsolete("A low level JSON serialization code, should not be called directly")]
        public string JsonStatus { get; set; }

        /// <summary>
        /// TA low level property for JSON serialization. Use <see cref="Date"/> for programmatic assess.This property is subject to be changed without notice.
        /// </summary>
        [JsonProperty(PropertyName = "eventDate"), Obsolete("A low level JSON serialization code, should not be called directly")]
        public long JsonDate { get; set; }

        [JsonProperty(PropertyName = "srcLog")]
        public string SrcLog { get; set; }


        #endregion
        #region Computed Properties

        [JsonIgnore]
        public SystemEventStatus Status
        {
            get
            {
                // A null or unrecognised JsonStatus falls to default and reads as Undefined.
                switch (JsonStatus)
                {
                    case JsonStatusError:
                        return SystemEventStatus.Error;
                    case JsonStatusStopMessage:
                        return SystemEventStatus.StopMessage;
                    case JsonStatusDetails:
                        return SystemEventStatus.Details;
                    default:
                        return SystemEventStatus.Undefined;
                }
            }
            set
            {
                switch (value)
                {
                    case SystemEventStatus.Error:
                        JsonStatus = JsonStatusError;
                        break;
                    case SystemEventStatus.StopMessage:
                        JsonStatus = JsonStatusStopMessage;
                        break;
                    case SystemEventStatus.Details:
                        JsonStatus = JsonStatusDetails;
                        break;
                    default:
                        // Undefined writes an empty string, not null, so unknown text read in as
                        // Undefined becomes "" if Status is assigned back.
                        JsonStatus = string.Empty;
                        break;
                }
            }
        }

        /// <summary>
        /// Each read converts JsonDate through DateTimeUtils, and each write stores the converted
        /// value back in JsonDate.
        /// </summary>
        [JsonIgnore]
        public DateTime Date
        {
            get => DateTimeUtils.UnixTimeMsToLocalDateTime(JsonDate);
            set => JsonDate = DateTimeUtils.LocalDateTimeToUnixTimeMs(value);
        }

        /// <summary>
        /// A numeric code of the message. Probably, should not be used. <see cref="Message"/>.
        /// </summary>
        [JsonProperty(PropertyName = "eventCode")]
        public int Code { get; set; }

        /// <summary>
        /// True for an Error status, or for a Details status whose upper-cased Message contains
        /// ERROR or INVALID; a null Message counts as empty. For example, Details with "Invalid
        /// path" gives true, while StopMessage with "error" gives false because only Details is
        /// searched.
        /// </summary>
        [JsonIgnore]
        public bool IsErrorSignaling
        {
            get => Status == SystemEventStatus.Error ||
                   (Status == SystemEventStatus.Details &&
                    ((Message ?? string.Empty).ToUpper().Contains(JsonStatusError) || (Message ?? string.Empty).ToUpper().Contains("INVALID")));
        }

        /// <summary>
        /// Upper-cases Message, treating null as empty, and looks for WINDOWS USER PROFILE, so
        /// letter case does not matter.
        /// </summary>
        [JsonIgnore]
        public bool IsTaskManagerNotReady
        {
            get => (Message ?? string.Empty).ToUpper().Contains("WINDOWS USER PROFILE");
        }

        #endregion
        #region Overrrides

        [JsonIgnore]
        public override string JsonEntityName => "systemEvent";

        /// <summary>
        /// Copies the value fields, and SrcLog is not among them. Date is assigned first, through
        /// its conversion, and then JsonDate is set to the source's raw value, so this object's
        /// JsonDate ends up equal to the source's.
        /// </summary>
        public override void UpdateValuePublicPropertiesFrom(SystemEvent se)
        {
            Id = se.Id;
            Code = se.Code;
            Date = se.Date;
            JsonDate = se.JsonDate;
            JsonStatus = se.JsonStatus;
            Message = se.Message;
        }

        public override void UpdateReferencePublicPropertiesFrom(SystemEvent anotherObj)
        {
        }

        public override void UpdateMetaPublicPropertiesFrom(SystemEvent anotherObj)
        {
        }

        #endregion
    }
}
