namespace Jalsalio.UI.BCWipeGUI.Model.DAL.Schedule
{
    using System;
    using Newtonsoft.Json;

    using Jalsalio.UI.Shared.BCWipe.Model.DAL;
    using Jalsalio.UI.Utils;

    /// <summary>
    /// Regularity of task execution
    /// </summary>
    public class ScheduleRegularly : BCWipeJsonDalObject<ScheduleRegularly>, IScheduleKind
    {
        private const string JsonAlways = "Always";

        private const string JsonOnceADay = "OnceADay";

        private const string JsonOnceAWeek = "OnceAWeek";

        private const string JsonOnceAMonth = "OnceAMonth";

        /// <summary>
        /// Gets or sets a starting time of the task execution
        /// </summary>
        [JsonIgnore]
        [Obsolete("Entity does not have a de/serializable start time property - it is always assumed to be a Unix timestamp 0")]
        public long? JsonStartTime
        {
            // The start time is always reported as timestamp 0, and any assigned value is dropped,
            // because the JSON for this entity has no such field.
            get { return 0; }
            set { /* Do nothing. */ }
        }

        /// <summary>
        /// Gets or sets a starting time of the task execution
        /// </summary>
        [JsonIgnore]
        [Obsolete("Entity does not have a de/serializable start time property - it is always assumed to be a Unix timestamp 0")]
        public DateTime StartTime
        {
            get
            {
                return DateTimeUtils.UnixTimeMsToLocalDateTime(0);
            }
            set
            {
                /* Do nothing. */
            }
        }

        /// <summary>
        /// Gets or sets when this state is consumed by scheduler
        /// </summary>
        [JsonIgnore]
        public Regularity When
        {
            get
            {
                // Any missing or unknown "when" string, including "Always", reads as Always.
                switch (this.JsonWhen)
                {
                    case ScheduleRegularly.JsonOnceADay:
                        return Regularity.OnceADay;
                    case ScheduleRegularly.JsonOnceAWeek:
                        return Regularity.OnceAWeek;
                    case ScheduleRegularly.JsonOnceAMonth:
                        return Regularity.OnceAMonth;
                }
                return Regularity.Always;
            }
            set
            {
                switch (value)
                {
                    case Regularity.OnceADay:
                        this.JsonWhen = ScheduleRegularly.JsonOnceADay;
                        break;
                    case Regularity.OnceAWeek:
                        this.JsonWhen = ScheduleRegularly.JsonOnceAWeek;
                        break;
                    case Regularity.OnceAMonth:
                        this.JsonWhen = ScheduleRegularly.JsonOnceAMonth;
                        break;
                    default:
                        this.JsonWhen = ScheduleRegularly.JsonAlways;
                        break;
                }
            }
        }

        /// <summary>
        /// Gets a string name to serialize this object's entity-type to JSON
        /// </summary>
        [JsonIgnore]
        public override string JsonEntityName
        {
            get
            {
                return "scheduleByEvent";
            }
        }

        /// <summary>
        /// Updates object with a given one's reference properties
        /// </summary>
        /// <param name="anotherObj"></param>
        public override void UpdateReferencePublicPropertiesFrom(ScheduleRegularly anotherObj)
        {
        }

        /// <summary>
        /// Updates object with a given one's value properties
        /// </summary>
        /// <param name="anotherObj"></param>
        public override void UpdateValuePublicPropertiesFrom(ScheduleRegularly anotherObj)
        {
            this.When = anotherObj.When;
        }

        /// <summary>
        /// Updates object with a given one's meta properties
        /// </summary>
        /// <param name="anotherObj"></param>
        public override void UpdateMetaPublicPropertiesFrom(ScheduleRegularly anotherObj)
        {
        }

        /// <summary>
        /// When
        /// </summary>
        [JsonProperty(PropertyName = "when")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public string JsonWhen { get; set; } = "Always";
    }
}
