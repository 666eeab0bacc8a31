namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Schedule {
    using Newtonsoft.Json;

    using System;

    /// <summary>
    /// Provides means to schedule a task/job once at specified moment <br />
    /// In parent this is represented by an online message type of ScheduleOnce.
    /// As the арр is able to keep track of time only when it is running,
    /// the (once) scheduled tasks that have been missed (due to application not being
    /// up and running) need to be dealt with (eg. ScheduleOnce.ASAP = True will cause the
    /// task(s) being exceuted immidiately after the app is started)
    /// </summary>
    public class ScheduleOnce : BCWipeFamilyJsonDalObject<ScheduleOnce>, IScheduleKind {
        /// <summary>
        /// Gets or sets the low-lovel serialization starting Unix timestamp - this property must not be used explicitly
        /// <br />
        /// Despite the (possible) need to access the JSON property explicitly, this is declared public instead of a private
        /// setter/getter to be able to call JSONConvert.* method(s) from a child object/different (or the same and unrelated)
        /// namespace
        /// </summary>
        [JsonProperty(PropertyName = "startTimeDate")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public long? JsonStartTime { get; set; }

        /// <summary>
        /// Gets a start time as local date time
        /// </summary>
        [JsonIgnore]
        public new DateTime StartTime {
            get {
                // A null timestamp reads as 0, so an unset start time comes back as the Unix epoch
                // in local time rather than failing.
                return Jalsalio.UI.Utils.DateTimeUtils.UnixTimeMsToLocalDateTime(this.JsonStartTime ?? 0);
            }
            set {
                // The setter always stores a timestamp, so assigning StartTime after Asap has been
                // set to true brings the start time back.
                this.JsonStartTime = Jalsalio.UI.Utils.DateTimeUtils.LocalDateTimeToUnixTimeMs(value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this task/job is to be executed as soon as possible std Asap normaly
        /// </summary>
        [JsonProperty(PropertyName = "asap")]
        public bool Asap {
            get {
                return this._asap;
            }
            set {
                // This is an assignment, not a comparison: the new value is stored first and then
                // tested, so only setting Asap to true clears the start time.
                if(this._asap = value) {
                    // An ASAP task has no fixed moment, so the timestamp is dropped and
                    // "startTimeDate" is serialized as null.
                    this.JsonStartTime = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether (repeated) wiping task/job is to be removed after it had been executed
        /// </summary>
        [JsonProperty(PropertyName = "removeAfterWiping")]
        public bool? RemoveAfterWiping {
            get;
            set;
        }

        /// <summary>
        /// Gets the RESTful entity type name to be used/replaced in a <paramref name="uri"/> (string) parameter of <seealso cref="Network.ServiceMode.HttpQuery(HttpVerb, string, string, System.Net.NetworkCredential)"/> method
        /// </summary>
        [JsonIgnore]
        public override string JsonEntityName {
            get {
                // This name must match the entity name the service expects for once-only
                // schedules.
                return "scheduleOnce";
            }
        }

        /// <summary>
        /// Updates the reference members (those that refer to objects - tipically owned by the schedule) from others
        /// </summary>
        /// <param name="anotherObj">The another object</param>
        public override void UpdateReferencePublicPropertiesFrom(ScheduleOnce anotherObj) {
        }

        /// <summary>
        /// Updates the value members visible to public from others
        /// </summary>
        /// <param name="anotherObj">The another object</param>
        public override void UpdateValuePublicPropertiesFrom(ScheduleOnce anotherObj) {
            // StartTime is copied before Asap so that a true Asap from the other object clears the
            // start time again; swapping these two lines would leave a stale timestamp next to
            // Asap = true.
            this.StartTime = anotherObj.StartTime;
            this.Asap = anotherObj.Asap;
            this.RemoveAfterWiping = anotherObj.RemoveAfterWiping;
        }

        /// <summary>
        /// Updates the meta members visible to public from others
        /// </summary>
        /// <param name="anotherObj">The another object</param>
        public override void UpdateMetaPublicPropertiesFrom(ScheduleOnce anotherObj) {
        }

        [JsonIgnore]
        private bool _asap;
    }
}
