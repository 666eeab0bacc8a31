namespace Jalsalio.UI.BCWipeGUI.Model.DAL.Schedule
{
    using System;
    using Newtonsoft.Json;

    using Jalsalio.UI.Shared.BCWipe.Model.DAL;
    using Jalsalio.UI.Utils;

    /// <summary>
    /// Daily job schedule info
    /// </summary>
    public class ScheduleDaily : BCWipeJsonDalObject<ScheduleDaily>, IScheduleKind
    {
        /// <summary>
        /// Gets or sets recurring execution start time (T).
        /// </summary>
        [JsonProperty(PropertyName = "startTime")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public long? JsonStartTime { get; set; }

        /// <summary>
        /// Gets or sets a starting time of the task execution
        /// </summary>
        [JsonIgnore]
        public DateTime StartTime
        {
            get
            {
                // A missing start time reads as the Unix epoch in local time.
                return DateTimeUtils.UnixTimeMsToLocalDateTime(this.JsonStartTime != null ? (long)this.JsonStartTime : 0);
            }
            set
            {
                // Assigning any value always stores a number, so reading and writing back turns a
                // missing start time into epoch 0.
                this.JsonStartTime = DateTimeUtils.LocalDateTimeToUnixTimeMs(value);
            }
        }

        /// <summary>
        /// Gets or sets recurring execution period in days (D).
        /// </summary>
        [JsonProperty(PropertyName = "everyDays")]
        public int EveryDays { get; set; } = 1;

        /// <summary>
        /// Gets a string name to serialize this object's entity-type to JSON
        /// </summary>
        [JsonIgnore]
        public override string JsonEntityName
        {
            get
            {
                return "scheduleDaily";
            }
        }

        /// <summary>
        /// Updates object with a given one's reference properties
        /// </summary>
        /// <param name="anotherObj"></param>
        public override void UpdateReferencePublicPropertiesFrom(ScheduleDaily anotherObj)
        {
        }

        /// <summary>
        /// Updates object with a given one's value properties
        /// </summary>
        /// <param name="anotherObj"></param>
        public override void UpdateValuePublicPropertiesFrom(ScheduleDaily anotherObj)
        {
            // The value is copied through local-time conversion, so a missing source start time
            // becomes 0 here.
            this.StartTime = anotherObj.StartTime;
            this.EveryDays = anotherObj.EveryDays;
        }

        /// <summary>
        /// Updates object with a given one's meta properties
        /// </summary>
        /// <param name="anotherObj"></param>
        public override void UpdateMetaPublicPropertiesFrom(ScheduleDaily anotherObj)
        {
        }
    }
}
