/*
 * Event argument types and matching delegates for changes to a selection of weekdays, months, a
 * date, a time of day or item counts in a row. Each argument class takes the new selection in its
 * only constructor and exposes it through a public settable property. Each delegate pairs a sender
 * with one of these argument classes.
 */
namespace Jalsalio.UI.UserControls.DateTimeDelegates
{
    using System;
    using System.Collections.ObjectModel;

    using Jalsalio.UI.Utils;

    public class SelectedDaysOfWeekChangedEventArgs
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public SelectedDaysOfWeekChangedEventArgs(ObservableCollection<DayOfWeek> daysOfWeek)
        {
            // The collection is stored by reference, not copied, so later changes by the caller
            // show through to handlers, and a null argument replaces the empty default with null.
            DaysOfWeek = daysOfWeek;
        }

        public ObservableCollection<DayOfWeek> DaysOfWeek
        {
            get; set;
        } = new ObservableCollection<DayOfWeek>();
    }

    public class SelectedMonthsOfYearChangedEventArgs
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public SelectedMonthsOfYearChangedEventArgs(ObservableCollection<DateTimeUtils.MonthOfYear> monthsOfYear)
        {
            // As with days of week, the caller's collection is shared, not copied.
            MonthsOfYear = monthsOfYear;
        }

        public ObservableCollection<DateTimeUtils.MonthOfYear> MonthsOfYear
        {
            get; set;
        } = new ObservableCollection<DateTimeUtils.MonthOfYear>();
    }

    public class SelectedDateChangedEventArgs
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public SelectedDateChangedEventArgs(DateTime date)
        {
            // The DateTime.MinValue initializer is always overwritten here, since this constructor
            // is the only one and it sets Date.
            Date = date;
        }

        public DateTime Date
        {
            get; set;
        } = DateTime.MinValue;
    }

    public class SelectedTimeChangedEventArgs
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public SelectedTimeChangedEventArgs(TimeSpan timeOfDay)
        {
            TimeOfDay = timeOfDay;
        }

        public TimeSpan TimeOfDay
        {
            // TimeSpan.MinValue is negative, but the constructor always replaces it with the given
            // time of day.
            get; set;
        } = TimeSpan.MinValue;
    }

    public class SelectedItemsInARowChangedEventArgs
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public SelectedItemsInARowChangedEventArgs(ObservableCollection<int> itemsInARow)
        {
            // The caller's collection of integers is kept by reference, so handlers and the caller
            // see the same instance.
            ItemsInARow = itemsInARow;
        }

        public ObservableCollection<int> ItemsInARow
        {
            get; set;
        } = new ObservableCollection<int>();
    }

    /// <summary>
    /// The args classes do not derive from EventArgs, so these delegates are used in place of
    /// EventHandler&lt;T&gt;.
    /// </summary>
    public delegate void SelectedDaysOfWeekChangedDelegate(object sender, SelectedDaysOfWeekChangedEventArgs e);

    public delegate void SelectedMonthsOfYearChangedDelegate(object sender, SelectedMonthsOfYearChangedEventArgs e);

    public delegate void SelectedDateChangedDelegate(object sender, SelectedDateChangedEventArgs e);

    public delegate void SelectedTimeChangedDelegate(object sender, SelectedTimeChangedEventArgs e);

    public delegate void SelectedItemsInARowChangedDelegate(object sender, SelectedItemsInARowChangedEventArgs e);
}
