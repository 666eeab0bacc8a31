/*
 * Holds a one-time schedule: a start time stored as Unix milliseconds, an Asap flag and a nullable
 * RemoveAfterWiping flag. Turning Asap on clears the stored start time, and
 * UpdateValuePublicPropertiesFrom copies StartTime before Asap so that the clearing takes effect
 * last.
 */
using System;
using Jalsalio.UI.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.Utils;
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipeGUI.Model.DAL.Schedule
{
    public class ScheduleOnce : BCWipeJsonDalObject<ScheduleOnce>, IScheduleKind
    {

        [JsonProperty(PropertyName = "startTimeDate")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public long? JsonStartTime { get; set; }

        [JsonIgnore]
        public DateTime StartTime {
            // With no stored time the conversion is given 0 instead of throwing or using the
            // monthly schedule's fallback.
            get { return DateTimeUtils.UnixTimeMsToLocalDateTime(JsonStartTime != null ? (long) JsonStartTime : 0); }
            set { JsonStartTime = DateTimeUtils.LocalDateTimeToUnixTimeMs(value); }
        }

        [JsonIgnore] private bool _asap;
        [JsonProperty(PropertyName = "asap")]
        public bool Asap {
            get { return _asap; }
            set {
                // Assigns and tests in one step: true clears JsonStartTime, while false only
                // clears the flag and leaves any stored time untouched.
                if (_asap = value) {
                    JsonStartTime = null;
                }
            }
        }

        [JsonProperty(PropertyName = "removeAfterWiping")]
        public bool? RemoveAfterWiping { get; set; }

        [JsonIgnore]
        public override string JsonEntityName => "scheduleOnce";

        public override void UpdateReferencePublicPropertiesFrom(ScheduleOnce anotherObj) {
        }

        public override void UpdateValuePublicPropertiesFrom(ScheduleOnce anotherObj) {
            StartTime = anotherObj.StartTime;
            Asap = anotherObj.Asap;
            RemoveAfterWiping = anotherObj.RemoveAfterWiping;
        }

        public override void UpdateMetaPublicPropertiesFrom(ScheduleOnce anotherObj) {
            //Nothing additional
        }

    }
}
