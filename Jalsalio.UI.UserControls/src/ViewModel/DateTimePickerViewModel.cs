/*
 * Backs a date and time picker that splits one value into separate selections for year, month,
 * day, 12-hour hour, minute and AM/PM, each chosen from its own observable list. The constructor
 * fills the lists and selects the current time. The DateTime property converts between a
 * System.DateTime and the six selections in both directions. The Year and Month setters resize
 * Days through RefreshDays to fit the chosen month. Every part setter calls Validate, which in
 * FromNow mode sets IsValid when the selection lies before MinAllowedDate.
 */
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.Resources.Strings;
using Jalsalio.UI.UserControls.ViewModel.ListEntry;
using Jalsalio.UI.Utils;
using Jalsalio.UI.WPF;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Jalsalio.UI.UserControls.ViewModel
{
    public class DateTimePickerViewModel : ViewModelBase
    {
        public DisplayString DisplayString { get; private set; }
        /// <summary>
        /// Exposed for views only; the lists are built from the MinYear and MaxYear constants
        /// below, not from this value.
        /// </summary>
        public DateTime MinDate { get; set; } = new DateTime(1900, 1, 1);

        /// <summary>
        /// Changed only by Validate while FromNow is on; otherwise it keeps its initial true.
        /// </summary>
        public bool IsValid { get; set; } = true;
        /// <summary>
        /// When true, Validate compares the selected value with MinAllowedDate, the current time
        /// plus two minutes.
        /// </summary>
        public bool FromNow { get; set; } = false;
        /// <summary>
        /// The constructor and the DateTime setter set this temporarily and then restore it;
        /// RaiseDateTimeChanged itself does not read it.
        /// </summary>
        public bool SuspendDateTimeChangedRaise { get; set; }

        /// <summary>
        /// Index values of the AM and PM entries; they are also positions in PeriodsOfDay because
        /// the entries are added in this order.
        /// </summary>
        private const int EntryValueAm = 0;
        private const int EntryValuePm = 1;

        private const int MinYear = 1900;
        /// <summary>
        /// Exclusive upper bound: Years runs from 1900 to 2099, 200 entries, and a year's position
        /// in the list is the year minus MinYear.
        /// </summary>
        private const int MaxYear = 2100;

        /// <summary>
        /// Set by the DateTime setter while it assigns the six parts, so that Validate accepts each
        /// in-between combination.
        /// </summary>
        private bool _skipValidation;
        /// <summary>
        /// Adds or removes entries at the end of Days until its count equals the day count for the
        /// selected month and year; entries already there are kept. Example: going from a 31-day
        /// month to a 28-day February removes the last three entries, and going back appends
        /// entries 29, 30 and 31, each numbered from the current count plus one.
        /// </summary>
        private void RefreshDays()
        {
            int count_old = Days.Count;
            int days_in_month = DateTimeUtils.DaysInMonthOfYear(_month.Index, Year.Index, MinYear, MaxYear);

            if (days_in_month < count_old)
            {
                for (int i = days_in_month+1; i <= count_old; i++)
                    Days.RemoveAt(Days.Count - 1);
            }
            else if (days_in_month > count_old)
            {
                for (int i = count_old +1; i <= days_in_month; i++)
                    Days.Add(new IntegerIndexedListEntry(Days.Count +1, null));

            }
        }

        private IntegerIndexedListEntry _year;

        public IntegerIndexedListEntry Year
        {
            get
            {
                return _year;
            }
            set
            {
                var oldYear = _year;

                _year = value;

                // If Validate reports failure, a started Task waits 20 ms, restores the previous
                // year and raises Year from that task, and Days is left unchanged.
                if (!Validate(true))
                {
                    Task delayedRaise = new Task(() => { Thread.Sleep(20);_year = oldYear; RaisePropertyChanged(nameof(Year)); });
                    delayedRaise.Start();
                    return;
                }

                // Keeps the selected day number so the matching entry can be selected again after
                // Days is resized; it defaults to 1 when no day is selected.
                int day_index = 1;

                if (Day != null)
                    day_index = Day.Index;

                RefreshDays();

                // Selects the entry with the same day number again only while Days holds more
                // entries than that number; e.g. day 15 in a 28-day list becomes Days[14].
                if (Day != null && Days.Count > day_index)
                    Day = Days[day_index - 1];

            }
        }

        private StringIndexedListEntry _month;

        public StringIndexedListEntry Month
        {
            get
            {
                return _month;
            }
            set
            {
                var oldMonth = _month;

                _month = value;


                // The previous month is restored after the same delay as in the Year setter.
                if (!Validate(true))
                {
                    Task delayedRaise = new Task(() => { Thread.Sleep(20); _month = oldMonth; RaisePropertyChanged(nameof(Month)); });
                    delayedRaise.Start();
                    return;
                }



                // -1 means no day is selected, which skips the clamp below.
                int day_index = -1;

                if (Day != null)
                    day_index = Day.Index;

                RefreshDays();

                // Moves a day that no longer exists to the last day of the new month: day 31
                // followed by February of a leap year gives Days[28], which is day 29.
                if (day_index > 0 && day_index > Days.Count)
                    Day = Days[Days.Count - 1];

                // Raised on every successful month change, so views re-read the resized Days list
                // and any moved Day.
                RaisePropertyChanged(nameof(Day));
                RaisePropertyChanged(nameof(Days));
            }
        }

        private IntegerIndexedListEntry _day;

        public IntegerIndexedListEntry Day
        {
            get
            {
                return _day;
            }
            set
            {
                var oldDay = _day;

                _day = value;

                // Day, Hour, Minute and PeriodOfDay only validate; unlike Year and Month they
                // leave the lists alone.
                if (!Validate(true))
                {
                    Task delayedRaise = new Task(() => { Thread.Sleep(20); _day = oldDay;RaisePropertyChanged(nameof(Day)); });
                    delayedRaise.Start();
                    return;
                }

            }
        }

        private IntegerIndexedListEntry _hour;

        public IntegerIndexedListEntry Hour
        {
            get
            {
                return _hour;
            }
            set
            {
                var oldHour = _hour;

                _hour = value;

                if (!Validate(true))
                {
                    Task delayedRaise = new Task(() => { Thread.Sleep(20); _hour = oldHour; RaisePropertyChanged(nameof(Hour)); });
                    delayedRaise.Start();
                    return;
                }
            }
        }

        private IntegerIndexedListEntry _minute;

        public IntegerIndexedListEntry Minute
        {
            get
            {
                return _minute;
            }
            set
            {
                var oldMinute = _minute;

                _minute = value;

                if (!Validate(true))
                {
                    Task delayedRaise = new Task(() => { Thread.Sleep(20); _minute = oldMinute; RaisePropertyChanged(nameof(Minute)); });
                    delayedRaise.Start();
                    return;
                }
            }
        }



        StringIndexedListEntry _periodOfDay;

        public StringIndexedListEntry PeriodOfDay
        {
            get
            {
                return _periodOfDay;
            }
            set
            {
                var oldPeriod = _periodOfDay;

                _periodOfDay = value;

                if (!Validate(true))
                {
                    Task delayedRaise = new Task(() => { Thread.Sleep(20); _periodOfDay = oldPeriod; RaisePropertyChanged(nameof(PeriodOfDay)); });
                    delayedRaise.Start();
                    return;
                }
            }
        }



        public DateTime? DateTime
        {
            get
            {

                // Converts the 12-hour selection to a 24-hour value: 12 AM gives 0, 5 AM gives 5,
                // 12 PM gives 12 and 5 PM gives 17. PeriodOfDay, Hour, Minute, Year and Month must
                // all be selected, because each one is dereferenced.
                int hour;
                if (PeriodOfDay.Index == EntryValueAm)
                {
                   if(Hour.Index == 12)
                    { 
                     hour = 0;
                    }
                    else 
                    {
                     hour = Hour.Index;
                    }
                }
                else
                {
                    if (Hour.Index == 12)
                    {
                      hour = 12;
                    }
                    else 
                     {
                       hour = Hour.Index + 12;
                     }
                 }

                IntegerIndexedListEntry ListEntry = null;
                // With no selected day, the entry for today's day number is used if Days contains
                // it, and otherwise the first entry.
                if (Day == null)
                {
                    ListEntry = Days.FirstOrDefault(dayEntry => dayEntry.Index == System.DateTime.Now.Day);
                    ListEntry = ListEntry ?? Days[0];
                }

                DateTime result = System.DateTime.MinValue;

                try
                {
                    // Seconds are always 0, and the getter never returns null even though the type
                    // is nullable.
                    result = new System.DateTime(Year.Index, Month.Index, Day != null ? Day.Index : ListEntry.Index, hour, Minute.Index, 0);
                }
                catch (ArgumentOutOfRangeException)
                {
                    // When the chosen day does not exist, February falls back to day 28 and any
                    // other month to day 30.
                    int limit = 1;
                    if (Month.Index == 2) limit = 28; else limit = 30; // Feb is 28
                    result = new System.DateTime(Year.Index, Month.Index, limit, hour, Minute.Index, 0);
                }

                return result;
            }
            set
            {
                // A null value is ignored and the selection stays as it was.
                if (value.HasValue)
                {
                    _skipValidation = true;

                    // Year and Month are assigned before Day, so RefreshDays has already sized
                    // Days for the target month when the day is looked up by position. A year
                    // outside 1900 to 2099 indexes past the end of Years and throws.
                    Year = Years[(value.Value.Year - MinYear)];
                    Month = Months[(value.Value.Month - 1)];
                    Day = Days[(value.Value.Day - 1)];
                    // Maps the 24-hour clock onto Hours, where 12 is last at index 11: hours 0 and
                    // 12 pick Hours[11], and 15 picks Hours[2], which is 3.
                    if (value.Value.Hour % 12 == 0)
                        Hour = Hours[11];
                    else
                        Hour = Hours[(value.Value.Hour % 12) - 1];

                    // Minutes starts at 0, so a minute value is also its position in the list.
                    Minute = Minutes[(value.Value.Minute)];
                    PeriodOfDay = PeriodsOfDay[(value.Value.Hour) >= 12 ? (EntryValuePm) : (EntryValueAm)];

                    // Turns the suspend flag on for this raise and then restores the caller's
                    // setting.
                    var suspendDateTimeChangedRaise = SuspendDateTimeChangedRaise;
                    SuspendDateTimeChangedRaise = true;
                    RaiseDateTimeChanged();
                    SuspendDateTimeChangedRaise = suspendDateTimeChangedRaise;

                    _skipValidation = false;
                }
            }
        }

        public string TooltipText
        {
            get
            {
                if (!IsDate && !IsTime)
                {
                    const string msg = "Both of IsDate and IsTime of date/time picker are set to false";
                    // The exception is passed to AppDispatcherThread.Throw instead of being thrown
                    // here, and the getter then returns null.
                    AppDispatcherThread.Throw(new InvalidOperationException(msg));
                    return null;
                }

                if (!DateTime.HasValue)
                {
                    return string.Empty;
                }

                var dt = DateTime.Value;
                // Formats with the current UI culture: "f" (long date, short time) when both parts
                // are shown, "d" (short date) for date only, and "t" (short time) for time only.
                return dt.ToString(IsDate ? IsTime ? "f" : "d" : "t", CultureInfo.CurrentUICulture);
            }
        }

        /// <summary>
        /// The part properties hold entries taken from these lists; Days is the only list resized
        /// after construction.
        /// </summary>
        public ObservableCollection<IntegerIndexedListEntry> Years { get; set; } = new ObservableCollection<IntegerIndexedListEntry>();
        public ObservableCollection<StringIndexedListEntry> Months { get; set; } = new ObservableCollection<StringIndexedListEntry>();
        public ObservableCollection<IntegerIndexedListEntry> Days { get; set; } = new ObservableCollection<IntegerIndexedListEntry>();
        public ObservableCollection<IntegerIndexedListEntry> Hours { get; set; } = new ObservableCollection<IntegerIndexedListEntry>();
        public ObservableCollection<IntegerIndexedListEntry> Minutes { get; set; } = new ObservableCollection<IntegerIndexedListEntry>();
        public ObservableCollection<StringIndexedListEntry> PeriodsOfDay { get; set; } = new ObservableCollection<StringIndexedListEntry>();


        /// <summary>
        /// IsDate and IsTime choose which groups RaiseDateTimeChanged notifies and which format
        /// TooltipText uses; TooltipText needs at least one of them to be true.
        /// </summary>
        public bool IsDate { get; set; } = true;
        public bool IsTime { get; set; } = true;
        /// <summary>
        /// When false, Validate returns true without checking anything.
        /// </summary>
        public bool IsVisible { get; set; } = true;
        public string ValidationErrorString { get; set; } = "Please select a valid date";

        public DateTimePickerViewModel()
        {
            DisplayString = new DisplayString();

            DateTime now = System.DateTime.Now;

            // Years
            for (int i = MinYear; i < MaxYear; i++)
            {
                Years.Add(new IntegerIndexedListEntry(i, null));
            }
            // Set through the field, so the setter's validation and day refresh are skipped while
            // the other lists are still empty.
            _year = Years[(now.Year - MinYear)];

            // Months
            Months.Add(new StringIndexedListEntry(1, January));
            // Each month name is the value of its January to December property at this moment;
            // later changes to those properties do not reach the entries.
            Months.Add(new StringIndexedListEntry(2, February));
            Months.Add(new StringIndexedListEntry(3, March));
            Months.Add(new StringIndexedListEntry(4, April));
            Months.Add(new StringIndexedListEntry(5, May));
            Months.Add(new StringIndexedListEntry(6, June));
            Months.Add(new StringIndexedListEntry(7, July));
            Months.Add(new StringIndexedListEntry(8, August));
            Months.Add(new StringIndexedListEntry(9, September));
            Months.Add(new StringIndexedListEntry(10, October));
            Months.Add(new StringIndexedListEntry(11, November));
            Months.Add(new StringIndexedListEntry(12, December));
            // Also set through the field; the Days loop below reads Month and Year to size the
            // list for the current month.
            _month = Months[(now.Month - 1)];

            // Days
            for (int i = 1; i <= DateTimeUtils.DaysInMonthOfYear(Month.Index, Year.Index, MinYear, MaxYear); i++)
            {
                Days.Add(new IntegerIndexedListEntry(i, null));
            }

            // Hours
            for (int i = 1; i <= 11; i++)
            {
                // Hours runs from 1 to 12 with 12 last, which the index arithmetic in the DateTime
                // setter relies on.
                Hours.Add(new IntegerIndexedListEntry(i, null));
            }
            Hours.Add(new IntegerIndexedListEntry(12, null));

            // Minutes
            for (int i = 0; i <= 59; i++)
            {
                // Each entry receives "D2", the .NET numeric format for at least two digits.
                Minutes.Add(new IntegerIndexedListEntry(i, "D2"));
            }

            PeriodsOfDay.Add(new StringIndexedListEntry(EntryValueAm, DisplayString.AM));
            PeriodsOfDay.Add(new StringIndexedListEntry(EntryValuePm, DisplayString.PM));
            // Goes through the setter, so Validate runs, but FromNow is still false here and no
            // comparison is made.
            PeriodOfDay = PeriodsOfDay[now.Hour >= 12 ? (EntryValuePm) : (EntryValueAm)];

            // The DateTime setter then assigns every part, including Day, Hour and Minute, from
            // the current time; the finally block turns the suspend flag off even if that
            // assignment throws.
            SuspendDateTimeChangedRaise = true;
            try
            {
                DateTime = System.DateTime.Now;
            }
            finally
            {
                SuspendDateTimeChangedRaise = false;
            }
        }

        /// <summary>
        /// Raises change notifications for the date parts when IsDate is set and for the time parts
        /// when IsTime is set, so views re-read the selections; DateTime itself is not raised.
        /// </summary>
        public void RaiseDateTimeChanged()
        {
            if (IsDate)
            {
                RaisePropertyChanged(nameof(Year));
                RaisePropertyChanged(nameof(Month));
                RaisePropertyChanged(nameof(Day));
            }

            if (IsTime)
            {
                RaisePropertyChanged(nameof(Hour));
                RaisePropertyChanged(nameof(Minute));
                RaisePropertyChanged(nameof(PeriodOfDay));
            }
        }

        /// <summary>
        /// Returns true without checking when the control is hidden or while the DateTime setter is
        /// assigning parts. In FromNow mode it sets IsValid from the comparison with MinAllowedDate
        /// and raises it. The result is reported only through IsValid, and the method returns true
        /// on every path.
        /// </summary>
        public bool Validate(bool silent = false)
        {
            if (!IsVisible || _skipValidation)
            {
                return true;
            }

            if (FromNow)
            {
                if (DateTime < MinAllowedDate)
                {
                    IsValid = false;
                    RaisePropertyChanged(nameof(IsValid));
                }
                else
                {
                    IsValid = true;
                    RaisePropertyChanged(nameof(IsValid));
                }
            }

            return true;
        }

        /// <summary>
        /// The current time plus two minutes, passed through DateTimeUtils.RoundToMinute; it is
        /// worked out again on every read.
        /// </summary>
        public DateTime MinAllowedDate => DateTimeUtils.RoundToMinute(System.DateTime.Now.AddMinutes(2));

        /// <summary>
        /// The constructor reads these once when it builds Months; nothing in this class assigns
        /// them.
        /// </summary>
        public string January { get; set; }
        public string February { get; set; }
        public string March { get; set; }
        public string April { get; set; }
        public string May { get; set; }
        public string June { get; set; }
        public string July { get; set; }
        public string August { get; set; }
        public string September { get; set; }
        public string October { get; set; }
        public string November { get; set; }
        public string December { get; set; }


    }


}
