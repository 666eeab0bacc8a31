/*
 * Maps a task schedule to and from JSON. Times are stored as nullable Unix-millisecond numbers and
 * exposed as local DateTime values through DateTimeUtils. Schedule holds a next execution time and
 * several optional schedule kinds; GetScheduleKind reports the first one that is set.
 * ScheduleDaily and ScheduleMonthly are two of those kinds. ScheduleMonthly keeps its weeks,
 * weekdays and months as nullable flags, stores an unselected flag as null, and offers list
 * properties to read and write them together. The Update methods copy state from another instance:
 * Schedule replaces its kinds with clones and re-parents them, and the kinds copy their values.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows.Diagnostics;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Schedule
{
	public class Schedule : BCWipeFamilyJsonDalObject<Schedule>
	{
        /// <summary>
        /// Unix time in milliseconds; null means no time is stored.
        /// </summary>
        [JsonProperty(PropertyName = "nextExecutionTime")]
		[Obsolete("A low level JSON serialization code, should not be called directly")]
		public Int64? JsonNextExecutionTime { get; set; }

		[JsonIgnore]
		public DateTime NextExecutionTime
		{
			// With no stored value the getter returns DateTimeUtils.UnixEpoch. If the conversion
			// throws, the exception is logged and DateTime.MinValue is returned instead.
			get
			{
				DateTime dateTime = DateTime.MinValue;
				try
				{
					dateTime = JsonNextExecutionTime.HasValue ? DateTimeUtils.UnixTimeMsToLocalDateTime(JsonNextExecutionTime.Value) : DateTimeUtils.UnixEpoch;
				}
				catch (Exception e)
				{
					DebugLogger.Instance.Log(e);
				}
				return dateTime;
			}
			set
			{
				// Any date on or before 1900-01-01 is stored as null. For example, setting
				// DateTime.MinValue stores null, and reading it back gives UnixEpoch, not
				// MinValue.
				JsonNextExecutionTime = value > new DateTime(1900, 1, 1) ? (Int64?)DateTimeUtils.LocalDateTimeToUnixTimeMs(value) : null;
			}
		}

		[JsonProperty(PropertyName = "scheduleOnce")]
		public ScheduleOnce ScheduleOnce { get; set; }

		[JsonProperty(PropertyName = "scheduleDaily")]
		public ScheduleDaily ScheduleDaily { get; set; }

		[JsonProperty(PropertyName = "scheduleWeekly")]
		public ScheduleWeekly ScheduleWeekly { get; set; }

		[JsonProperty(PropertyName = "scheduleMonthly")]
		public ScheduleMonthly ScheduleMonthly { get; set; }

		[JsonProperty(PropertyName = "scheduleAtStartup")]
		public ScheduleRegularly ScheduleAtStartup { get; set; }

		[JsonProperty(PropertyName = "scheduleAtUserLogon")]
		public ScheduleRegularly ScheduleAtUserLogon { get; set; }

		[JsonProperty(PropertyName = "scheduleAtUserLogoffShutdown")]
		public ScheduleRegularly ScheduleAtUserLogoffShutdown { get; set; }

        [JsonProperty(PropertyName = "onDemand")]
        public ScheduleOnDemand ScheduleOnDemand { get; set; }

        [JsonIgnore]
		public override string JsonEntityName => "schedule";

        /// <summary>
        /// Each kind is replaced by a Clone of the incoming one, or by null if the incoming one is
        /// null, so local kinds are cleared rather than merged. SetParent(Parent) has to come after
        /// the assignments: it keeps this object's own parent and attaches the new clones to this
        /// object.
        /// </summary>
        public override void UpdateReferencePublicPropertiesFrom(Schedule anotherObj)
		{
			ScheduleOnce = anotherObj.ScheduleOnce?.Clone();
			ScheduleDaily = anotherObj.ScheduleDaily?.Clone();
			ScheduleWeekly = anotherObj.ScheduleWeekly?.Clone();
			ScheduleMonthly = anotherObj.ScheduleMonthly?.Clone();
			ScheduleAtStartup = anotherObj.ScheduleAtStartup?.Clone();
			ScheduleAtUserLogon = anotherObj.ScheduleAtUserLogon?.Clone();
			ScheduleAtUserLogoffShutdown = anotherObj.ScheduleAtUserLogoffShutdown?.Clone();

			SetParent(Parent);
        }

		public override void UpdateValuePublicPropertiesFrom(Schedule anotherObj)
		{
			// The time passes through the DateTime getter and setter, not the raw number. The
			// rules above therefore apply, and what is stored is whatever the setter makes of the
			// incoming getter's result.
			NextExecutionTime = anotherObj.NextExecutionTime;
		}

		public override void UpdateMetaPublicPropertiesFrom(Schedule anotherObj)
		{
		}

		public override void SetParent(Jalsalio.UI.MVVM.Model.DAL.Json.JsonDalObject obj)
		{
			base.SetParent(obj);

			this.ScheduleOnce?.SetParent(this);
			this.ScheduleDaily?.SetParent(this);
			this.ScheduleWeekly?.SetParent(this);
			this.ScheduleMonthly?.SetParent(this);
			ScheduleAtStartup?.SetParent(this);
			ScheduleAtUserLogon?.SetParent(this);
			ScheduleAtUserLogoffShutdown?.SetParent(this);
		}

		/// <summary>
		/// Kinds are checked in a fixed order, with user logon ahead of startup. The first non-null
		/// kind wins if several are set, and null is returned if none is set.
		/// </summary>
		public IScheduleKind GetScheduleKind()
		{
			if(ScheduleOnce != null)
				return ScheduleOnce;

			if (ScheduleDaily != null)
				return ScheduleDaily;

			if (ScheduleWeekly != null)
				return ScheduleWeekly;

			if (ScheduleMonthly != null)
				return ScheduleMonthly;

			if (ScheduleAtUserLogon != null)
				return ScheduleAtUserLogon;

			if (ScheduleAtStartup != null)
				return ScheduleAtStartup;

			if (ScheduleAtUserLogoffShutdown != null)
				return ScheduleAtUserLogoffShutdown;

			return null;
		}
    }

	public class ScheduleDaily : BCWipeFamilyJsonDalObject<ScheduleDaily>, IScheduleKind
	{
        [Obsolete("A low level JSON serialization code, should not be called directly")]
		[JsonProperty(PropertyName = "startTime")]
		public Int64? JsonStartTime { get; set; }

		[JsonIgnore]
		public DateTime StartTime
		{
			// A null stored value is converted as 0 ms. Unlike the other time getters here, there
			// is no try/catch, so a conversion exception reaches the caller.
			get { return DateTimeUtils.UnixTimeMsToLocalDateTime(JsonStartTime.HasValue ? JsonStartTime.Value : 0); }
			set { JsonStartTime = DateTimeUtils.LocalDateTimeToUnixTimeMs(value); }
		}

		/// <summary>
		/// The default is 1, whereas ScheduleMonthly.EveryDays defaults to 0.
		/// </summary>
		[JsonProperty(PropertyName = "everyDays")]
		public Int32 EveryDays { get; set; } = 1;

        [JsonIgnore]
		public override string JsonEntityName => "scheduleDaily";

        public override void UpdateReferencePublicPropertiesFrom(ScheduleDaily anotherObj)
        {
        }

        /// <summary>
        /// StartTime is copied through the property, so a null incoming value is stored as the
        /// number the setter derives from the 0 ms time.
        /// </summary>
        public override void UpdateValuePublicPropertiesFrom(ScheduleDaily anotherObj)
		{
			StartTime = anotherObj.StartTime;
			EveryDays = anotherObj.EveryDays;
		}

		public override void UpdateMetaPublicPropertiesFrom(ScheduleDaily anotherObj)
		{
		}
    }

	public class ScheduleMonthly : BCWipeFamilyJsonDalObject<ScheduleMonthly>, IScheduleKind
	{
		/// <summary>
		/// Stands for TheLast in ItemsInARow, kept apart from the week numbers 1 to 4.
		/// </summary>
		private const int EntryValueLast = 100001;

		[JsonProperty(PropertyName = "startTime")]
		[Obsolete("A low level JSON serialization code, should not be called directly")]
		public Int64? JsonStartTime { get; set; }

		[JsonIgnore]
		public DateTime StartTime
		{
			get
			{
				// This fallback, five minutes from now, is used if no value is stored or the
				// conversion throws ArgumentException.
				var startTime = DateTime.Now.AddMinutes(5);
				// Only ArgumentException is caught. When nothing is stored, the result depends on
				// DateTime.Now, so two reads can differ.
				try
				{
					startTime = JsonStartTime.HasValue ? DateTimeUtils.UnixTimeMsToLocalDateTime(JsonStartTime.Value) : startTime;
				}
				catch (ArgumentException e)
				{
                    DebugLogger.Instance.Log(e);
				}
				return startTime;
			}
			// Unlike Schedule.NextExecutionTime, every value is stored, with no lower bound.
			set { JsonStartTime = DateTimeUtils.LocalDateTimeToUnixTimeMs(value); }
		}

		[JsonProperty(PropertyName = "everyDays")]
		public int EveryDays { get; set; }

		#region in Nth week

		/// <summary>
		/// A new instance selects the first week, Sunday and January. Every other flag starts as
		/// null, and the getters treat null the same as false.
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

		#endregion

		#region on Nth day of week

		[JsonProperty(PropertyName = "onSunday")]
		public bool? OnSunday { get; set; } = true;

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

		#endregion

		#region in NthMonth

		[JsonProperty(PropertyName = "inJanuary")]
		public bool? InJanuary { get; set; } = true;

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

		#endregion

		/// <summary>
		/// Days are listed from Sunday to Saturday. The setter replaces every day: setting [Monday,
		/// Friday] leaves OnMonday and OnFriday true and clears OnSunday, which starts as true.
		/// Passing a null list throws NullReferenceException.
		/// </summary>
		[JsonIgnore]
		public IList<DayOfWeek> DaysOfWeek
		{
			get
			{
				IList<DayOfWeek> value = new List<DayOfWeek>();

				if (OnSunday != null)
				{
					if (OnSunday.Value)
					{
						value.Add(DayOfWeek.Sunday);
					}
				}
				if (OnMonday != null)
				{
					if (OnMonday.Value)
					{
						value.Add(DayOfWeek.Monday);
					}
				}
				if (OnTuesday != null)
				{
					if (OnTuesday.Value)
					{
						value.Add(DayOfWeek.Tuesday);
					}
				}
				if (OnWednesday != null)
				{
					if (OnWednesday.Value)
					{
						value.Add(DayOfWeek.Wednesday);
					}
				}
				if (OnThursday != null)
				{
					if (OnThursday.Value)
					{
						value.Add(DayOfWeek.Thursday);
					}
				}
				if (OnFriday != null)
				{
					if (OnFriday.Value)
					{
						value.Add(DayOfWeek.Friday);
					}
				}
				if (OnSaturday != null)
				{
					if (OnSaturday.Value)
					{
						value.Add(DayOfWeek.Saturday);
					}
				}
				return value;
			}
			set
			{
				OnSunday = value.Contains(DayOfWeek.Sunday);
				OnMonday = value.Contains(DayOfWeek.Monday);
				OnTuesday = value.Contains(DayOfWeek.Tuesday);
				OnWednesday = value.Contains(DayOfWeek.Wednesday);
				OnThursday = value.Contains(DayOfWeek.Thursday);
				OnFriday = value.Contains(DayOfWeek.Friday);
				OnSaturday = value.Contains(DayOfWeek.Saturday);

				// Contains gave each flag true or false, and false is rewritten to null here, so
				// an unselected day is stored as null and never as false.
				if (OnSunday != null)
				{
					if (!OnSunday.Value)
					{
						OnSunday = null;
					}
				}
				if (OnMonday != null)
				{
					if (!OnMonday.Value)
					{
						OnMonday = null;
					}
				}
				if (OnTuesday != null)
				{
					if (!OnTuesday.Value)
					{
						OnTuesday = null;
					}
				}
				if (OnWednesday != null)
				{
					if (!OnWednesday.Value)
					{
						OnWednesday = null;
					}
				}
				if (OnThursday != null)
				{
					if (!OnThursday.Value)
					{
						OnThursday = null;
					}
				}
				if (OnFriday != null)
				{
					if (!OnFriday.Value)
					{
						OnFriday = null;
					}
				}
				if (OnSaturday != null)
				{
					if (!OnSaturday.Value)
					{
						OnSaturday = null;
					}
				}
			}
		}

		/// <summary>
		/// Selected weeks map to 1 to 4, and TheLast maps to EntryValueLast. For example, TheSecond
		/// and TheLast give [2, 100001]. In the setter, any other number is ignored, and unselected
		/// weeks end up null.
		/// </summary>
		[JsonIgnore]
		public IList<int> ItemsInARow
		{
			get
			{
				IList<int> value = new List<int>();

				if (TheFirst != null)
				{
					if (TheFirst.Value)
					{
						value.Add(1);
					}
				}
				if (TheSecond != null)
				{
					if (TheSecond.Value)
					{
						value.Add(2);
					}
				}
				if (TheThird != null)
				{
					if (TheThird.Value)
					{
						value.Add(3);
					}
				}
				if (TheFourth != null)
				{
					if (TheFourth.Value)
					{
						value.Add(4);
					}
				}
				if (TheLast != null)
				{
					if (TheLast.Value)
					{
						value.Add(EntryValueLast);
					}
				}
				return value;
			}
			set
			{
				TheFirst = value.Contains(1);
				TheSecond = value.Contains(2);
				TheThird = value.Contains(3);
				TheFourth = value.Contains(4);
				TheLast = value.Contains(EntryValueLast);

				if (TheFirst != null)
				{
					if (!TheFirst.Value)
					{
						TheFirst = null;
					}
				}
				if (TheSecond != null)
				{
					if (!TheSecond.Value)
					{
						TheSecond = null;
					}
				}
				if (TheThird != null)
				{
					if (!TheThird.Value)
					{
						TheThird = null;
					}
				}
				if (TheFourth != null)
				{
					if (!TheFourth.Value)
					{
						TheFourth = null;
					}
				}
				if (TheLast != null)
				{
					if (!TheLast.Value)
					{
						TheLast = null;
					}
				}
			}
		}

		/// <summary>
		/// Null and false are both treated as not selected. The setter follows the same rule as
		/// DaysOfWeek, with unlisted months stored as null.
		/// </summary>
		[JsonIgnore]
		public IList<DateTimeUtils.MonthOfYear> MonthsOfYear
		{
			get
			{
				IList<DateTimeUtils.MonthOfYear> value = new List<DateTimeUtils.MonthOfYear>();

				if (InJanuary == true)
				{
					value.Add(DateTimeUtils.MonthOfYear.January);
				}
				if (InFebruary == true)
				{
					value.Add(DateTimeUtils.MonthOfYear.February);
				}
				if (InMarch == true)
				{
					value.Add(DateTimeUtils.MonthOfYear.March);
				}
				if (InApril == true)
				{
					value.Add(DateTimeUtils.MonthOfYear.April);
				}
				if (InMay == true)
				{
					value.Add(DateTimeUtils.MonthOfYear.May);
				}
				if (InJune == true)
				{
					value.Add(DateTimeUtils.MonthOfYear.June);
				}
				if (InJuly == true)
				{
					value.Add(DateTimeUtils.MonthOfYear.July);
				}
				if (InAugust == true)
				{
					value.Add(DateTimeUtils.MonthOfYear.August);
				}
				if (InSeptember == true)
				{
					value.Add(DateTimeUtils.MonthOfYear.September);
				}
				if (InOctober == true)
				{
					value.Add(DateTimeUtils.MonthOfYear.October);
				}
				if (InNovember == true)
				{
					value.Add(DateTimeUtils.MonthOfYear.November);
				}
				if (InDecember == true)
				{
					value.Add(DateTimeUtils.MonthOfYear.December);
				}
				return value;
			}
			set
			{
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

				if (InJanuary != null)
				{
					if (!InJanuary.Value)
					{
						InJanuary = null;
					}
				}
				if (InFebruary != null)
				{
					if (!InFebruary.Value)
					{
						InFebruary = null;
					}
				}
				if (InMarch != null)
				{
					if (!InMarch.Value)
					{
						InMarch = null;
					}
				}
				if (InApril != null)
				{
					if (!InApril.Value)
					{
						InApril = null;
					}
				}
				if (InMay != null)
				{
					if (!InMay.Value)
					{
						InMay = null;
					}
				}
				if (InJune != null)
				{
					if (!InJune.Value)
					{
						InJune = null;
					}
				}
				if (InJuly != null)
				{
					if (!InJuly.Value)
					{
						InJuly = null;
					}
				}
				if (InAugust != null)
				{
					if (!InAugust.Value)
					{
						InAugust = null;
					}
				}
				if (InSeptember != null)
				{
					if (!InSeptember.Value)
					{
						InSeptember = null;
					}
				}
				if (InOctober != null)
				{
					if (!InOctober.Value)
					{
						InOctober = null;
					}
				}
				if (InNovember != null)
				{
					if (!InNovember.Value)
					{
						InNovember = null;
					}
				}
				if (InDecember != null)
				{
					if (!InDecember.Value)
					{
						InDecember = null;
					}
				}
			}
		}

		/// <summary>
		/// Returns false for a null or false flag. A value outside the seven DayOfWeek members
		/// throws ArgumentException.
		/// </summary>
		public bool IsOn(DayOfWeek dayOfWeek)
		{
			switch (dayOfWeek)
			{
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
				default:
					throw new ArgumentException("Invalid value", "dayOfWeek");
			}
		}

		/// <summary>
		/// Months are numbered 1 to 12, so 0xA, 0xB and 0xC are 10, 11 and 12. For example, 10
		/// reads InOctober. Any other number throws ArgumentException.
		/// </summary>
		public bool IsInMonth(int monthNumber)
		{
			switch (monthNumber)
			{
				case 1:
					return InJanuary == true;
				case 2:
					return InFebruary == true;
				case 3:
					return InMarch == true;
				case 4:
					return InApril == true;
				case 5:
					return InMay == true;
				case 6:
					return InJune == true;
				case 7:
					return InJuly == true;
				case 8:
					return InAugust == true;
				case 9:
					return InSeptember == true;
				case 0xA:
					return InOctober == true;
				case 0xB:
					return InNovember == true;
				case 0xC:
					return InDecember == true;
				default:
					throw new ArgumentException("Invalid value", "monthNumber");
			}
		}

		[JsonIgnore]
		public override string JsonEntityName => "scheduleMonthly";

		public override void UpdateReferencePublicPropertiesFrom(ScheduleMonthly anotherObj)
        {
        }

        /// <summary>
        /// The flags are copied raw, so null and false stay as they are. StartTime goes through the
        /// property, so an incoming instance with nothing stored stores its getter's fallback, five
        /// minutes after the moment of the copy, as a fixed number.
        /// </summary>
        public override void UpdateValuePublicPropertiesFrom(ScheduleMonthly anotherObj)
		{
			StartTime = anotherObj.StartTime;
			EveryDays = anotherObj.EveryDays;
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

		public override void UpdateMetaPublicPropertiesFrom(ScheduleMonthly anotherObj)
		{
		}
	}
}
