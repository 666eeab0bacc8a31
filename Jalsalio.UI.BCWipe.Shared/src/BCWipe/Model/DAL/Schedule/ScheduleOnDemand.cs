namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Schedule {
    using Newtonsoft.Json;

    using System;

    /// <summary>
    /// Provides means to determine schedule/priority for a task on a on-demand basis
    /// </summary>
    public class ScheduleOnDemand : BCWipeFamilyJsonDalObject<ScheduleOnDemand>, IScheduleKind {
        /// <summary>
        /// Gets or sets the low-lovel serialization starting Unix timestamp - this property must not be used explicitly
        /// <br />
        /// Despite the (possible) need to access the JSON property explicitly, this is declared public instead of a private
        /// setter/getter to be able to call JSONConvert.* method(s) from a child object/different (or the same and unrelated)
        /// namespace
        /// </summary>
        [JsonProperty(PropertyName = "startTime")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public string JsonStartTimeStr {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the low-lovel serialization starting Unix timestamp - this property must not be used explicitly
        /// <br />
        /// Despite the (possible) need to access the JSON property explicitly, this is declared public instead of a private
        /// setter/getter to be able to call JSONConvert.* method(s) from a child object/different (or the same and unrelated)
        /// namespace
        /// </summary>
        [JsonIgnore]
        public long? JsonStartTime {
            get {
                // The "NotAssigned" marker is treated as having no start time, the same as any
                // other text that does not parse.
                if(this.JsonStartTimeStr == StartTimeStrNotAsigned) {
                    return null;
                }
                long startTime = 0;
                // Any text that is not a whole number, null included, gives null here rather than
                // an exception.
                if(long.TryParse(this.JsonStartTimeStr, out startTime)) {
                    return startTime;
                }
                return null;
            }
            set {
                if(!value.HasValue) {
                    // A missing value is written as the marker string, so "startTime" is never
                    // serialized as null through this setter.
                    this.JsonStartTimeStr = StartTimeStrNotAsigned;
                    return;
                }
                // For example, 1500000000000 is stored as the text "1500000000000".
                this.JsonStartTimeStr = string.Format("{0}", value);
            }
        }

        /// <summary>
        /// Gets a start time as this machine's local date time<br />
        /// If this object is deserialized from a JSON document/string we are expecting Json.<b>startTime</b> to contain
        /// always either number(timestamp) or "NotAssigned" string
        /// </summary>
        [JsonIgnore]
        public new DateTime StartTime {
            get {
                return (this.JsonStartTime.HasValue)
                           ? Jalsalio.UI.Utils.DateTimeUtils.UnixTimeMsToLocalDateTime(this.JsonStartTime.Value)
                           : DateTime.MinValue;
            }
            set {
                // Times at or before the Unix epoch are treated as unassigned; for example,
                // DateTime.MinValue round-trips to the marker instead of a negative timestamp.
                if(value.ToUniversalTime() > Jalsalio.UI.Utils.DateTimeUtils.UnixEpoch) {
                    this.JsonStartTime = Jalsalio.UI.Utils.DateTimeUtils.LocalDateTimeToUnixTimeMs(value);
                    return;
                }
                this.JsonStartTime = null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has no (valid) value assigned to <see cref="JsonStartTime" />
        /// </summary>
        [JsonIgnore]
        public bool IsNotAssigned {
            get {
                long startTime = 0;
                // This also reports true for null or malformed text, not only for the
                // "NotAssigned" marker.
                return !long.TryParse(this.JsonStartTimeStr, out startTime);
            }
        }

        /// <summary>
        /// Gets the RESTful entity type name to be used/replaced in a <paramref name="uri" /> (string) parameter of
        /// <see>
        ///     <cref>Network.ServiceMode.HttpQuery(HttpVerb, string, string, System.Net.NetworkCredential)</cref>
        /// </see> method
        /// </summary>
        [JsonIgnore]
        public override string JsonEntityName {
            get {
                return "scheduleOnDemand";
            }
        }

        /// <summary>
        /// Updates the value members visible to public from others
        /// </summary>
        /// <param name="anotherObj">The another object</param>
        public override void UpdateValuePublicPropertiesFrom(ScheduleOnDemand anotherObj) {
            // The raw string is copied, so the marker or even unparsable text carries over
            // unchanged.
            this.JsonStartTimeStr = anotherObj.JsonStartTimeStr;
        }

        /// <summary>
        /// Updates the reference members (those that refer to objects - tipically owned by the schedule) from others
        /// </summary>
        /// <param name="anotherObj">The another object</param>
        public override void UpdateReferencePublicPropertiesFrom(ScheduleOnDemand anotherObj) {
        }

        /// <summary>
        /// Updates the meta members visible to public from others
        /// </summary>
        /// <param name="anotherObj">The another object</param>
        public override void UpdateMetaPublicPropertiesFrom(ScheduleOnDemand anotherObj) {
        }

        /// <summary>
        /// This literal is the wire value and must stay identical to what the other side sends.
        /// </summary>
        public const string StartTimeStrNotAsigned = "NotAssigned";
    }
}
