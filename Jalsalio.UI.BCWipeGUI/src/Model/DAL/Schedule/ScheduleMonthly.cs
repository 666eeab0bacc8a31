/*
 * Holds a monthly schedule as nullable JSON flags for the weeks of the month, the weekdays and the
 * months, plus a start time in Unix milliseconds and a day interval. The list views DaysOfWeek,
 * ItemsInARow and MonthsOfYear turn each flag group into a list and back. Their setters write true
 * or null, never false, and every reader treats null as not set. IsOn and IsInMonth answer for a
 * single day or month, and UpdateValuePublicPropertiesFrom copies the stored fields from another
 * schedule.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Jalsalio.UI.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.Utils;
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipeGUI.Model.DAL.Schedule {
    /// <summary>
    /// Monthly schedule stored as JSON: a start time, a day interval, which occurrences in the
    /// month, which weekdays and which months. Unset flags are kept as null, and the typed list
    /// views below read a null flag as not set.
    /// </summary>
    public class ScheduleMonthly : BCWipeJsonDalObject<ScheduleMonthly>, IScheduleKind {

        /// <summary>
        /// The list entry ItemsInARow uses for the TheLast flag, kept apart from the ordinals 1 to
        /// 4 that stand for TheFirst to TheFourth.
        /// </summary>
        private const int EntryValueLast = 100001;

        /// <summary>
        /// Local start time as Unix milliseconds, null until a time is stored; StartTime converts
        /// in both directions.
        /// </summary>
        [JsonProperty(PropertyName = "startTime")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public long? JsonStartTime { get; set; }
        /// <summary>
        /// Unlike the weekly and one-time schedules, a missing time or a failed conversion here
        /// falls back to five minutes from now instead of the epoch or throwing.
        /// </summary>
        [JsonIgnore]
        public DateTime StartTime {
            get {
                // Five minutes ahead of the clock at the moment of the read; it stands only when
                // no time is stored or the conversion throws ArgumentException.
                DateTime res = DateTime.Now.AddMinutes(5);
                // Only ArgumentException is swallowed here; any other exception from the
                // conversion still propagates to the caller.
                try {
                    // A missing stored time keeps the fallback.
                    res = JsonStartTime != null ? DateTimeUtils.UnixTimeMsToLocalDateTime((long) JsonStartTime) : res;
                } catch (ArgumentException) {
                }
                return res;
            }
            // Any assigned DateTime is stored, so from then on the getter converts the stored
            // value and the fallback no longer applies.
            set { JsonStartTime = DateTimeUtils.LocalDateTimeToUnixTimeMs(value); }
        }

        /// <summary>
        /// Day interval, stored and copied as given with no range check in this class.
        /// </summary>
        [JsonProperty(PropertyName = "everyDays")]
        public int EveryDays { get; set; }

        /// <summary>
        /// The ordinal flags map to ItemsInARow entries 1 to 4 and EntryValueLast. A new object
        /// starts with only TheFirst set, and likewise only OnSunday among weekdays and only
        /// InJanuary among months.
        /// </summary>
        [JsonProperty(PropertyName = "theFirst")]
        public bool? TheFirst { get; set; } = true;
        [JsonProperty(PropertyName = "theSecond")]
        public bool? TheSecond { get; set; }
        [JsonProperty(PropertyName = "theThird")]
        public bool? TheThird { get; set; }
        [JsonProperty(PropertyName = "theFourth")]
        public bool? TheFourth { get; set; }
        [JsonProperty(PropertyName = "theLast")]
        public bool? TheLast { get; set; }

        /// <summary>
        /// Weekday flags map one to one onto DayOfWeek; both DaysOfWeek and IsOn compare with true,
        /// so null and false read the same.
        /// </summary>
        [JsonProperty(PropertyName = "onMonday")]
        public bool? OnMonday { get; set; }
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
        public bool? OnSunday { get; set; } = true;



        /// <summary>
        /// InJanuary is declared after InDecember, but the getters and the copy below list months
        /// in calendar order.
        /// </summary>
        [JsonProperty(PropertyName = "inFebruary")]
        public bool? InFebruary { get; set; }
        [JsonProperty(PropertyName = "inMarch")]
        public bool? InMarch { get; set; }
        [JsonProperty(PropertyName = "inApril")]
        public bool? InApril { get; set; }
        [JsonProperty(PropertyName = "inMay")]
        public bool? InMay { get; set; }
        [JsonProperty(PropertyName = "inJune")]
        public bool? InJune { get; set; }
        [JsonProperty(PropertyName = "inJuly")]
        public bool? InJuly { get; set; }
        [JsonProperty(PropertyName = "inAugust")]
        public bool? InAugust { get; set; }
        [JsonProperty(PropertyName = "inSeptember")]
        public bool? InSeptember { get; set; }
        [JsonProperty(PropertyName = "inOctober")]
        public bool? InOctober { get; set; }
        [JsonProperty(PropertyName = "inNovember")]
        public bool? InNovember { get; set; }
        [JsonProperty(PropertyName = "inDecember")]
        public bool? InDecember { get; set; }
        [JsonProperty(PropertyName = "inJanuary")]
        public bool? InJanuary { get; set; } = true;

        [JsonIgnore]
        public override string JsonEntityName => "scheduleMonthly";

        /// <summary>
        /// Every stored member is a value type or nullable value type, so there is nothing
        /// reference-based to copy.
        /// </summary>
        public override void UpdateReferencePublicPropertiesFrom(ScheduleMonthly anotherObj) {
        }

        /// <summary>
        /// Copies all twenty-six stored fields; their order has no effect because no setter here
        /// touches another field.
        /// </summary>
        public override void UpdateValuePublicPropertiesFrom(ScheduleMonthly anotherObj) {

            // Copied through StartTime rather than JsonStartTime, so a source with no stored time
            // gives this object a concrete time about five minutes after the copy, and
            // JsonStartTime here is no longer null.
            StartTime = anotherObj.StartTime;
            EveryDays = anotherObj.EveryDays;
            // Flags are copied with their null state, so a null in the source stays null here
            // rather than turning into false.
            TheFirst = anotherObj.TheFirst;
            TheSecond = anotherObj.TheSecond;
            TheThird = anotherObj.TheThird;
            TheFourth = anotherObj.TheFourth;
            TheLast = anotherObj.TheLast;
            OnSunday = anotherObj.OnSunday;
            OnMonday = anotherObj.OnMonday;
            OnTuesday = anotherObj.OnTuesday;
            OnWednesday = anotherObj.OnWednesday;
            OnThursday = anotherObj.OnThursday;
            OnFriday = anotherObj.OnFriday;
            OnSaturday = anotherObj.OnSaturday;
            InJanuary = anotherObj.InJanuary;
            InFebruary = anotherObj.InFebruary;
            InMarch = anotherObj.InMarch;
            InApril = anotherObj.InApril;
            InMay = anotherObj.InMay;
            InJune = anotherObj.InJune;
            InJuly = anotherObj.InJuly;
            InAugust = anotherObj.InAugust;
            InSeptember = anotherObj.InSeptember;
            InOctober = anotherObj.InOctober;
            InNovember = anotherObj.InNovember;
            InDecember = anotherObj.InDecember;
        }


        public override void UpdateMetaPublicPropertiesFrom(ScheduleMonthly anotherObj) {
            //Nothing additional
        }

        /// <summary>
        /// The getter lists days in fixed order from Sunday to Saturday whatever the setter was
        /// given, and the setter ignores order and duplicates. Example: setting [Friday, Monday,
        /// Monday] leaves OnMonday and OnFriday true and the other five null, and the getter
        /// returns [Monday, Friday].
        /// </summary>
        [JsonIgnore]
        public IList<DayOfWeek> DaysOfWeek {
            get {
                // A new list is built on each read, so adding to or removing from the returned
                // list changes no flag; assign the property to change them.
                IList<DayOfWeek> res = new List<DayOfWeek>();
                // A null flag, for example after a setter below has cleared it, reads as not set.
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
            set {
                // Each flag first gets a definite true or false, so the (bool) casts below always
                // see a value; a null list throws here before any flag changes.
                OnSunday = value.Contains(DayOfWeek.Sunday);
                OnMonday = value.Contains(DayOfWeek.Monday);
                OnTuesday = value.Contains(DayOfWeek.Tuesday);
                OnWednesday = value.Contains(DayOfWeek.Wednesday);
                OnThursday = value.Contains(DayOfWeek.Thursday);
                OnFriday = value.Contains(DayOfWeek.Friday);
                OnSaturday = value.Contains(DayOfWeek.Saturday);
                // False is turned into null, keeping the stored form to true or null only.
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
        /// Maps the ordinal flags to 1, 2, 3, 4 and EntryValueLast, in that order. Setting [4, 1,
        /// EntryValueLast] gives TheFirst, TheFourth and TheLast true and the rest null, and the
        /// getter then returns [1, 4, EntryValueLast]; numbers such as 0 or 5 are ignored by the
        /// setter.
        /// </summary>
        [JsonIgnore]
        public IList<int> ItemsInARow {
            get {
                IList<int> res = new List<int>();
                if (TheFirst == true) {
                    res.Add(1);
                }
                if (TheSecond == true) {
                    res.Add(2);
                }
                if (TheThird == true) {
                    res.Add(3);
                }
                if (TheFourth == true) {
                    res.Add(4);
                }
                if (TheLast == true) {
                    res.Add(EntryValueLast);
                }
                return res;
            }
            set {
                TheFirst = value.Contains(1);
                TheSecond = value.Contains(2);
                TheThird = value.Contains(3);
                TheFourth = value.Contains(4);
                // TheLast is set only by the EntryValueLast entry; no ordinal number reaches it.
                TheLast = value.Contains(EntryValueLast);
                if (!(bool)TheFirst) {
                    TheFirst = null;
                }
                if (!(bool)TheSecond) {
                    TheSecond = null;
                }
                if (!(bool)TheThird) {
                    TheThird = null;
                }
                if (!(bool)TheFourth) {
                    TheFourth = null;
                }
                if (!(bool)TheLast) {
                    TheLast = null;
                }
            }
        }

        /// <summary>
        /// Same pattern for months: the getter returns calendar order from January to December, and
        /// the setter turns absent months into null. Setting an empty list clears all twelve flags,
        /// including InJanuary, which a new object starts with as true.
        /// </summary>
        [JsonIgnore]
        public IList<DateTimeUtils.MonthOfYear> MonthsOfYear {
            get {
                IList<DateTimeUtils.MonthOfYear> res = new List<DateTimeUtils.MonthOfYear>();
                if (InJanuary == true) {
                    res.Add(DateTimeUtils.MonthOfYear.January);
                }
                if (InFebruary == true) {
                    res.Add(DateTimeUtils.MonthOfYear.February);
                }
                if (InMarch == true) {
                    res.Add(DateTimeUtils.MonthOfYear.March);
                }
                if (InApril == true) {
                    res.Add(DateTimeUtils.MonthOfYear.April);
                }
                if (InMay == true) {
                    res.Add(DateTimeUtils.MonthOfYear.May);
                }
                if (InJune == true) {
                    res.Add(DateTimeUtils.MonthOfYear.June);
                }
                if (InJuly == true) {
                    res.Add(DateTimeUtils.MonthOfYear.July);
                }
                if (InAugust == true) {
                    res.Add(DateTimeUtils.MonthOfYear.August);
                }
                if (InSeptember == true) {
                    res.Add(DateTimeUtils.MonthOfYear.September);
                }
                if (InOctober == true) {
                    res.Add(DateTimeUtils.MonthOfYear.October);
                }
                if (InNovember == true) {
                    res.Add(DateTimeUtils.MonthOfYear.November);
                }
                if (InDecember == true) {
                    res.Add(DateTimeUtils.MonthOfYear.December);
                }
                return res;
            }
            set {
                // Duplicates, or MonthOfYear values outside these twelve checks, in the list have
                // no effect on the flags.
                InJanuary = value.Contains(DateTimeUtils.MonthOfYear.January);
                InFebruary = value.Contains(DateTimeUtils.MonthOfYear.February);
                InMarch = value.Contains(DateTimeUtils.MonthOfYear.March);
                InApril = value.Contains(DateTimeUtils.MonthOfYear.April);
                InMay = value.Contains(DateTimeUtils.MonthOfYear.May);
                InJune = value.Contains(DateTimeUtils.MonthOfYear.June);
                InJuly = value.Contains(DateTimeUtils.MonthOfYear.July);
                InAugust = value.Contains(DateTimeUtils.MonthOfYear.August);
                InSeptember = value.Contains(DateTimeUtils.MonthOfYear.September);
                InOctober = value.Contains(DateTimeUtils.MonthOfYear.October);
                InNovember = value.Contains(DateTimeUtils.MonthOfYear.November);
                InDecember = value.Contains(DateTimeUtils.MonthOfYear.December);
                if (!(bool)InJanuary) {
                    InJanuary = null;
                }
                if (!(bool)InFebruary) {
                    InFebruary = null;
                }
                if (!(bool)InMarch) {
                    InMarch = null;
                }
                if (!(bool)InApril) {
                    InApril = null;
                }
                if (!(bool)InMay) {
                    InMay = null;
                }
                if (!(bool)InJune) {
                    InJune = null;
                }
                if (!(bool)InJuly) {
                    InJuly = null;
                }
                if (!(bool)InAugust) {
                    InAugust = null;
                }
                if (!(bool)InSeptember) {
                    InSeptember = null;
                }
                if (!(bool)InOctober) {
                    InOctober = null;
                }
                if (!(bool)InNovember) {
                    InNovember = null;
                }
                if (!(bool)InDecember) {
                    InDecember = null;
                }
            }
        }

        /// <summary>
        /// A null flag reads as off. Values outside the seven DayOfWeek members fall through to the
        /// ArgumentException.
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
            // Reached only for a value outside the seven cases, such as an int cast to DayOfWeek
            // that names no day.
            throw new ArgumentException("Invalid value", nameof(dayOfWeek));
        }

        /// <summary>
        /// Takes the numeric value of DateTimeUtils.MonthOfYear. Numbers that match no month throw
        /// ArgumentException, and a null flag reads as off.
        /// </summary>
        public bool IsInMonth(int monthNumber) {
            // For example, passing (int)DateTimeUtils.MonthOfYear.March returns InMarch == true,
            // which is false when InMarch is null.
            switch (monthNumber) {
                case (int)DateTimeUtils.MonthOfYear.January:
                    return InJanuary == true;
                case (int)DateTimeUtils.MonthOfYear.February:
                    return InFebruary == true;
                case (int)DateTimeUtils.MonthOfYear.March:
                    return InMarch == true;
                case (int)DateTimeUtils.MonthOfYear.April:
                    return InApril == true;
                case (int)DateTimeUtils.MonthOfYear.May:
                    return InMay == true;
                case (int)DateTimeUtils.MonthOfYear.June:
                    return InJune == true;
                case (int)DateTimeUtils.MonthOfYear.July:
                    return InJuly == true;
                case (int)DateTimeUtils.MonthOfYear.August:
                    return InAugust == true;
                case (int)DateTimeUtils.MonthOfYear.September:
                    return InSeptember == true;
                case (int)DateTimeUtils.MonthOfYear.October:
                    return InOctober == true;
                case (int)DateTimeUtils.MonthOfYear.November:
                    return InNovember == true;
                case (int)DateTimeUtils.MonthOfYear.December:
                    return InDecember == true;
            }
            throw new ArgumentException("Invalid value", nameof(monthNumber));
        }
    }
}
