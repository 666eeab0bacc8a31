namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Schedule {
    using Newtonsoft.Json;

    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Provides a means to schedule a task/job weekly
    /// This class extends Regularly by the ability to limit "alwayness" to (or exclude from) a particular weekday(s)
    /// </summary>
    public class ScheduleWeekly : BCWipeFamilyJsonDalObject<ScheduleWeekly>, IScheduleKind {
        /// <summary>
        /// Gets or sets the low-lovel serialization starting Unix timestamp - this property must not be used explicitly
        /// Despite the (possible) need to access the JSON property explicitly, this is declared public instead of a private
        /// setter/getter to be able to call JSONConvert.* method(s) from a child object/different (or the same and unrelated)
        /// namespace
        /// </summary>
        [JsonProperty(PropertyName = "startTime")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public long? JsonStartTime { get; set; }

        /// <summary>
        /// Gets or sets a start time as local (this machine's) date time
        /// </summary>
        [JsonIgnore]
        public new DateTime StartTime {
            get {
                // A missing timestamp reads as the epoch in local time, as in ScheduleOnce.
                return Jalsalio.UI.Utils.DateTimeUtils.UnixTimeMsToLocalDateTime(this.JsonStartTime ?? 0);
            }
            set {
                this.JsonStartTime = Jalsalio.UI.Utils.DateTimeUtils.LocalDateTimeToUnixTimeMs(value);
            }
        }

        /// <summary>
        /// The number of weeks after which the scheduled task/job is to be executed.
        /// For example, if scheduled for 1, task is scheduled for execution every week while
        /// if <see cref="EveryWeeks" /> is 2 it is executed every second week
        /// </summary>
        [JsonProperty(PropertyName = "everyWeeks")]
        public int EveryWeeks { get; set; } = 1;

        /// <summary>
        /// Gets or sets a value indicating weather the task/job is to be performed on sunday (left empty/null on Never/Don't Care
        /// , true on On or false on Off)<br />
        /// Always empty/null - if neither of the other <see cref="OnMonday" /> -> <see cref="OnSaturday" /> is true
        /// Note: suchwise it's usually to be used only through <see cref="DaysOfWeek" />
        /// </summary>
        [JsonProperty(PropertyName = "onSunday")]
        public bool? OnSunday {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating important - see <see cref="OnSunday" />
        /// </summary>
        [JsonProperty(PropertyName = "onMonday")]
        public bool? OnMonday { get; set; } = true;

        /// <summary>
        /// Gets or sets a value indicating important - see <see cref="OnSunday" />
        /// </summary>
        [JsonProperty(PropertyName = "onTuesday")]
        public bool? OnTuesday {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating important - see <see cref="OnSunday" />
        /// </summary>
        [JsonProperty(PropertyName = "onWednesday")]
        public bool? OnWednesday {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating important - see <see cref="OnSunday" />
        /// </summary>
        [JsonProperty(PropertyName = "onThursday")]
        public bool? OnThursday {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating important - see <see cref="OnSunday" />
        /// </summary>
        [JsonProperty(PropertyName = "onFriday")]
        public bool? OnFriday {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating important - see <see cref="OnSunday" />
        /// </summary>
        [JsonProperty(PropertyName = "onSaturday")]
        public bool? OnSaturday {
            get;
            set;
        }

        /// <summary>
        /// When a referential entity under member <see cref="BCWipeFamilyJsonDalObject.JsonEntityName" /> is to be
        /// (de)serialized into/from JSON it usually contains the name of the member and the body
        /// That method returns the name of the member/peroperty that holds the member
        /// </summary>
        [JsonIgnore]
        public override string JsonEntityName {
            get {
                return "scheduleWeekly";
            }
        }

        /// <summary>
        /// Updates the reference object's public members not to refer to this object directly ref x == y
        /// (but x.member == y.member) but to refer to an equal (x.Equals(y) but not to x == y ) object
        /// </summary>
        /// <param name="anotherObj">The another object</param>
        public override void UpdateReferencePublicPropertiesFrom(ScheduleWeekly anotherObj) {
        }

        /// <summary>
        /// Updates the object's value public members not to refer to this object directly ref x == y
        /// (but x.member == y.member) but to refer to an equal (x.Equals(y) but not to x == y ) object
        /// </summary>
        /// <param name="anotherObj">The another object</param>
        public override void UpdateValuePublicPropertiesFrom(ScheduleWeekly anotherObj) {
            // Because StartTime goes through the conversion, a null timestamp on the source
            // becomes an explicit 0 here.
            this.StartTime = anotherObj.StartTime;
            this.EveryWeeks = anotherObj.EveryWeeks;
            this.OnSunday = anotherObj.OnSunday;
            this.OnMonday = anotherObj.OnMonday;
            this.OnTuesday = anotherObj.OnTuesday;
            this.OnWednesday = anotherObj.OnWednesday;
            this.OnThursday = anotherObj.OnThursday;
            this.OnFriday = anotherObj.OnFriday;
            this.OnSaturday = anotherObj.OnSaturday;
        }

        /// <summary>
        /// Updates the meta members visible to both objects of equal type
        /// </summary>
        /// <param name="anotherObj">The another object</param>
        public override void UpdateMetaPublicPropertiesFrom(ScheduleWeekly anotherObj) {
        }

        /// <summary>
        /// Gets or sets a days of week this <see cref="ScheduleWeekly" /> task/job is to be (not)executed
        /// Note: this method gets/sets above <see cref="OnSunday" /> - <see cref="OnSaturday" /> values
        /// </summary>
        [JsonIgnore]
        public IList<DayOfWeek> DaysOfWeek {
            get {
                // A new list is built on each read, so adding to the returned list does not change
                // the schedule; assign the property instead.
                IList<DayOfWeek> ans = new List<DayOfWeek>();
                // Both null and false leave the day out; only true includes it. Days are listed
                // Sunday first, in DayOfWeek order.
                if(this.OnSunday != null) {
                    if(this.OnSunday.Value) {
                        ans.Add(DayOfWeek.Sunday);
                    }
                }
                if(this.OnMonday != null) {
                    if(this.OnMonday.Value) {
                        ans.Add(DayOfWeek.Monday);
                    }
                }
                if(this.OnTuesday != null) {
                    if(this.OnTuesday.Value) {
                        ans.Add(DayOfWeek.Tuesday);
                    }
                }
                if(this.OnWednesday != null) {
                    if(this.OnWednesday.Value) {
                        ans.Add(DayOfWeek.Wednesday);
                    }
                }
                if(this.OnThursday != null) {
                    if(this.OnThursday.Value) {
                        ans.Add(DayOfWeek.Thursday);
                    }
                }
                if(this.OnFriday != null) {
                    if(this.OnFriday.Value) {
                        ans.Add(DayOfWeek.Friday);
                    }
                }
                if(this.OnSaturday != null) {
                    if(this.OnSaturday.Value) {
                        ans.Add(DayOfWeek.Saturday);
                    }
                }
                return ans;
            }
            set {
                // Every day is rewritten, so days missing from the list are turned off; duplicates
                // in the list do no harm. A null list throws here.
                this.OnSunday = value.Contains(DayOfWeek.Sunday);
                this.OnMonday = value.Contains(DayOfWeek.Monday);
                this.OnTuesday = value.Contains(DayOfWeek.Tuesday);
                this.OnWednesday = value.Contains(DayOfWeek.Wednesday);
                this.OnThursday = value.Contains(DayOfWeek.Thursday);
                this.OnFriday = value.Contains(DayOfWeek.Friday);
                this.OnSaturday = value.Contains(DayOfWeek.Saturday);

                // A day that is off is stored as null rather than false, which keeps the JSON on
                // the "don't care" form; IsOn and the getter treat null and false alike.
                if(this.OnSunday == false) {
                    this.OnSunday = null;
                }
                if(this.OnMonday == false) {
                    this.OnMonday = null;
                }
                if(this.OnTuesday == false) {
                    this.OnTuesday = null;
                }
                if(this.OnWednesday == false) {
                    this.OnWednesday = null;
                }
                if(this.OnThursday == false) {
                    this.OnThursday = null;
                }
                if(this.OnFriday == false) {
                    this.OnFriday = null;
                }
                if(this.OnSaturday == false) {
                    this.OnSaturday = null;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ScheduleWeekly" /> task/job is to be performed given <paramref name="dayOfWeek" />
        /// Note: this method gets/sets above <see cref="OnSunday" /> - <see cref="OnSaturday" /> values
        /// </summary>
        /// <param name="dayOfWeek">The day of week.</param>
        /// <returns>true if performed on given day of week, false otherwise</returns>
        public bool IsOn(DayOfWeek dayOfWeek) {
            // Only true counts as on, so null (unset) means off.
            switch(dayOfWeek) {
                case DayOfWeek.Monday:
                    return this.OnMonday == true;
                case DayOfWeek.Tuesday:
                    return this.OnTuesday == true;
                case DayOfWeek.Wednesday:
                    return this.OnWednesday == true;
                case DayOfWeek.Thursday:
                    return this.OnThursday == true;
                case DayOfWeek.Friday:
                    return this.OnFriday == true;
                case DayOfWeek.Saturday:
                    return this.OnSaturday == true;
                case DayOfWeek.Sunday:
                    return this.OnSunday == true;
                default:
                    // This is reached only for values cast outside the DayOfWeek range.
                    throw new ArgumentException("Invalid value", "dayOfWeek");
            }
        }
    }
}
