/*
 * Stores a weekly schedule for JSON under "scheduleWeekly": a start time kept as Unix
 * milliseconds, a week interval, and seven nullable weekday flags. StartTime and DaysOfWeek are
 * typed views that convert to and from the raw JSON properties, and IsOn reads a single flag.
 * Copying from another instance goes entirely through UpdateValuePublicPropertiesFrom, since the
 * reference and meta updates do nothing.
 */
using System;
using System.Collections.Generic;

using Jalsalio.UI.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.Utils;
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipeGUI.Model.DAL.Schedule {
    /// <summary>
    /// Weekly schedule: a start time, an interval in weeks that defaults to 1, and weekday flags
    /// where Monday is preset.
    /// </summary>
    public class ScheduleWeekly : BCWipeJsonDalObject<ScheduleWeekly>, IScheduleKind {

        [JsonProperty(PropertyName = "startTime")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public long? JsonStartTime { get; set; }

        /// <summary>
        /// A missing stored time reads back as the Unix epoch in local time.
        /// </summary>
        [JsonIgnore]
        public DateTime StartTime {
            get { return DateTimeUtils.UnixTimeMsToLocalDateTime(JsonStartTime != null ? (long) JsonStartTime : 0); }
            // Writing always leaves JsonStartTime non-null, because the helper returns a plain
            // long.
            set { JsonStartTime = DateTimeUtils.LocalDateTimeToUnixTimeMs(value); }
        }

        /// <summary>
        /// Nothing in this class checks the range, so zero or a negative count is stored as given.
        /// </summary>
        [JsonProperty(PropertyName = "everyWeeks")]
        public int EveryWeeks { get; set; } = 1;
        /// <summary>
        /// Monday starts true so a new schedule has one day selected; the other six flags start
        /// null.
        /// </summary>
        [JsonProperty(PropertyName = "onMonday")]
        public bool? OnMonday { get; set; } = true;
        [JsonProperty(PropertyName = "onTuesday")]
        public bool? OnTuesday { get; set; }
        [JsonProperty(PropertyName = "onWednesday")]
        public bool? OnWednesday { get; set; }
        [JsonProperty(PropertyName = "onThursday")]
        public bool? OnThursday { get; set; }
        [JsonProperty(PropertyName = "onFriday")]
        public bool? OnFriday { get; set; }
        [JsonProperty(PropertyName = "onSaturday")]
        public bool? OnSaturday { get; set; }
        [JsonProperty(PropertyName = "onSunday")]
        public bool? OnSunday { get; set; }

        [JsonIgnore]
        public override string JsonEntityName => "scheduleWeekly";

        /// <summary>
        /// There is nothing to copy here, because every property of this class is a value or a
        /// string.
        /// </summary>
        public override void UpdateReferencePublicPropertiesFrom(ScheduleWeekly anotherObj) {
        }

        /// <summary>
        /// Flags are copied as they are, nulls included.
        /// </summary>
        public override void UpdateValuePublicPropertiesFrom(ScheduleWeekly anotherObj) {
            // The start time is copied through the DateTime view, so a null source JsonStartTime
            // arrives here as the converted epoch value, not as null.
            StartTime = anotherObj.StartTime;
            EveryWeeks = anotherObj.EveryWeeks;
            OnSunday = anotherObj.OnSunday;
            OnMonday = anotherObj.OnMonday;
            OnTuesday = anotherObj.OnTuesday;
            OnWednesday = anotherObj.OnWednesday;
            OnThursday = anotherObj.OnThursday;
            OnFriday = anotherObj.OnFriday;
            OnSaturday = anotherObj.OnSaturday;
        }

        public override void UpdateMetaPublicPropertiesFrom(ScheduleWeekly anotherObj) {
            //Nothing additional
        }

        /// <summary>
        /// Weekday flags as a list ordered Sunday to Saturday. A null flag reads as not set.
        /// </summary>
        [JsonIgnore]
        public IList<DayOfWeek> DaysOfWeek {
            get {
                // A new list is built on each read, so changing the returned list does not change
                // the flags.
                IList<DayOfWeek> res = new List<DayOfWeek>();
                // Comparing with true treats null and false alike. Example: OnMonday and OnFriday
                // true and the rest null gives [Monday, Friday].
                if (OnSunday == true) {
                    res.Add(DayOfWeek.Sunday);
                }
                if (OnMonday == true) {
                    res.Add(DayOfWeek.Monday);
                }
                if (OnTuesday == true) {
                    res.Add(DayOfWeek.Tuesday);
                }
                if (OnWednesday == true) {
                    res.Add(DayOfWeek.Wednesday);
                }
                if (OnThursday == true) {
                    res.Add(DayOfWeek.Thursday);
                }
                if (OnFriday == true) {
                    res.Add(DayOfWeek.Friday);
                }
                if (OnSaturday == true) {
                    res.Add(DayOfWeek.Saturday);
                }
                return res;
            }
            // Days missing from the list are stored as null rather than false, which keeps them
            // out of the JSON; IsOn reads them as off.
            set {
                // A null value throws on Contains. Order and duplicates in value make no
                // difference.
                OnSunday = value.Contains(DayOfWeek.Sunday);
                OnMonday = value.Contains(DayOfWeek.Monday);
                OnTuesday = value.Contains(DayOfWeek.Tuesday);
                OnWednesday = value.Contains(DayOfWeek.Wednesday);
                OnThursday = value.Contains(DayOfWeek.Thursday);
                OnFriday = value.Contains(DayOfWeek.Friday);
                OnSaturday = value.Contains(DayOfWeek.Saturday);
                // The cast cannot fail here, because each flag was just assigned a plain bool
                // above.
                if (!(bool)OnSunday) {
                    OnSunday = null;
                }
                if (!(bool)OnMonday) {
                    OnMonday = null;
                }
                if (!(bool)OnTuesday) {
                    OnTuesday = null;
                }
                if (!(bool)OnWednesday) {
                    OnWednesday = null;
                }
                if (!(bool)OnThursday) {
                    OnThursday = null;
                }
                if (!(bool)OnFriday) {
                    OnFriday = null;
                }
                if (!(bool)OnSaturday) {
                    OnSaturday = null;
                }
            }
        }

        /// <summary>
        /// A null flag reads as off. Undefined DayOfWeek values throw ArgumentException.
        /// </summary>
        public bool IsOn(DayOfWeek dayOfWeek) {
            switch (dayOfWeek) {
                case DayOfWeek.Monday:
                    return OnMonday == true;
                case DayOfWeek.Tuesday:
                    return OnTuesday == true;
                case DayOfWeek.Wednesday:
                    return OnWednesday == true;
                case DayOfWeek.Thursday:
                    return OnThursday == true;
                case DayOfWeek.Friday:
                    return OnFriday == true;
                case DayOfWeek.Saturday:
                    return OnSaturday == true;
                case DayOfWeek.Sunday:
                    return OnSunday == true;
            }
            // Reached only for values outside the seven enum members, such as (DayOfWeek)7.
            throw new ArgumentException("Invalid value", nameof(dayOfWeek));
        }
    }
}
