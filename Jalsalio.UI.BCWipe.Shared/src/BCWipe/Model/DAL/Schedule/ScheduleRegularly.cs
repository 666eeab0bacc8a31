namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Schedule {
    using Newtonsoft.Json;

    using System;

    /// <summary>
    /// Provides a means to schedule a (re)peated task/job (for example monitor user files after each user
    /// log-off, or while actually logging off or something similar)
    /// Note: A regularly repeated job is presumed to be executed exactly once under conditions given by <see cref="When" />
    /// </summary>
    public class ScheduleRegularly : BCWipeFamilyJsonDalObject<ScheduleRegularly>, IScheduleKind {
        /// <summary>
        /// These literals are the wire values of "when"; they must match the strings checked in
        /// When.
        /// </summary>
        private const string JsonAlways = "Always";
        private const string JsonOnceADay = "OnceADay";
        private const string JsonOnceAWeek = "OnceAWeek";
        private const string JsonOnceAMonth = "OnceAMonth";

        /// <summary>
        /// Gets or sets the low-lovel serialization starting Unix timestamp - this property must not used explicitly
        /// <br />
        /// Despite the (possible) need to access the JSON property explicitly, this is declared public instead of a private
        /// setter/getter to be able to call JSONConvert.* method(s) from a child object/different (or the same and unrelated)
        /// namespace
        /// </summary>
        [JsonIgnore]
        [Obsolete("Entity does not have a de/serializable start time property - it is always assumed to be a Unix timestamp 0")]
        public long? JsonStartTime {
            get {
                // This always reports 0 and ignores assignments, since the entity has no start
                // time on the wire.
                return 0L;
            }
            set {
            }
        }

        /// <summary>
        /// Gets or sets a start time as local (this machine's) date time
        /// </summary>
        [JsonIgnore]
        [Obsolete("Entity does not have a de/serializable start time property - it is always assumed to be a Unix timestamp 0")]
        public new DateTime StartTime {
            get {
                // This is fixed at the epoch converted to local time, so the result depends on the
                // machine's time zone.
                return Jalsalio.UI.Utils.DateTimeUtils.UnixTimeMsToLocalDateTime(0);
            }
            set {
            }
        }

        /// <summary>
        /// Gets or sets the condition(s) when to run this job/task
        /// </summary>
        [JsonIgnore]
        public Regularity When {
            get {
                // Any unknown or null string reads as Always, so values added on the wire without
                // a matching case quietly become Always.
                switch(this.JsonWhen) {
                    case JsonOnceADay:
                        return Regularity.OnceADay;
                    case JsonOnceAWeek:
                        return Regularity.OnceAWeek;
                    case JsonOnceAMonth:
                        return Regularity.OnceAMonth;
                    default:
                        return Regularity.Always;
                }
            }
            set {
                switch(value) {
                    case Regularity.OnceADay:
                        this.JsonWhen = JsonOnceADay;
                        break;
                    case Regularity.OnceAWeek:
                        this.JsonWhen = JsonOnceAWeek;
                        break;
                    case Regularity.OnceAMonth:
                        this.JsonWhen = JsonOnceAMonth;
                        break;
                    default:
                        // Always and any value not listed are written as "Always".
                        this.JsonWhen = JsonAlways;
                        break;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether (re-occuring) wiping task/job is to be removed after it had been
        /// executed
        /// Notes: Kind of redundant with <see cref="ScheduleOnce" />, but we decided keep it
        /// </summary>
        [JsonProperty(PropertyName = "removeAfterWiping")]
        public bool? RemoveAfterWiping {
            get;
            set;
        }

        /// <summary>
        /// When a referential entity under member <see cref="BCWipeFamilyJsonDalObject.JsonEntityName" /> is to be
        /// (de)serialized into/from JSON it usually contains the name of the member and the body.
        /// This method returns the name of the member/peroperty that holds the member (<see cref="JsonWhen" />
        /// </summary>
        [JsonIgnore]
        public override string JsonEntityName {
            get {
                // This name differs from the class name, and the entity is exchanged under this
                // name, so renaming it changes the protocol.
                return "scheduleByEvent";
            }
        }

        /// <summary>
        /// Updates the reference object's public members not to refer to this object directly ref x == y)
        /// (but x.member == y.member) but to refer to an equal (x.Equals(y) but not to x == y )
        /// </summary>
        /// <param name="anotherObj">The another object</param>
        public override void UpdateReferencePublicPropertiesFrom(ScheduleRegularly anotherObj) {
        }

        /// <summary>
        /// Updates the non-reference (value) public members from another object
        /// </summary>
        /// <param name="anotherObj">The another object</param>
        public override void UpdateValuePublicPropertiesFrom(ScheduleRegularly anotherObj) {
            // The copy goes through When, so an unknown JsonWhen on the source is written back
            // normalized to "Always".
            this.When = anotherObj.When;
            this.RemoveAfterWiping = anotherObj.RemoveAfterWiping;
        }

        /// <summary>
        /// Updates the meta members visible to public from others
        /// </summary>
        /// <param name="anotherObj">The another object</param>
        public override void UpdateMetaPublicPropertiesFrom(ScheduleRegularly anotherObj) {
        }

        /// <summary>
        /// Gets or sets the low-lovel JSON serialization's Imperativeness side - this property must not be used explicitly
        /// Despite the (possible) need to access the JSON property explicitly, this is declared public instead of a private
        /// setter/getter to be able to call JSONConvert.* method(s) from a child object/different (or the same and unrelated)
        /// namespace
        /// Note2: When implementing/changeing see also also <see cref="When" />
        /// </summary>
        [JsonProperty(PropertyName = "when")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public string JsonWhen {
            // The default is "Always", which also applies when JSON omits "when".
            get;
            set;
        } = JsonAlways;
    }
}
