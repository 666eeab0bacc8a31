/*
 * Shows a week as seven day cells that all share one view model, and maps a collection of days of
 * the week onto that model's seven On* flags. The collection can arrive through a binding, through
 * SetValue or through the CLR setter. Each of these paths ends in UpdateDayFlags, which sets all
 * seven flags and then raises a change for each one. Caption strings reach the model separately
 * through DaysOfWeekCaptions. Every path writes into ViewModel, which the constructor creates
 * before anything else.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Jalsalio.UI.UserControls.ViewModel;
using Jalsalio.UI.Resources.Strings;

namespace Jalsalio.UI.UserControls
{
    public partial class ControlWeeklySchedule : UserControl
    {
        public DisplayString DisplayString { get; private set; }

        public ControlWeeklyScheduleViewModel ViewModel { get; private set; }

        /// <summary>
        /// Values set through bindings or SetValue do not pass through the CLR setter, so the
        /// change callback keeps the view model flags in step with them.
        /// </summary>
        public static readonly DependencyProperty DaysOfWeekProperty =
            DependencyProperty.Register("DaysOfWeek", typeof(ObservableCollection<DayOfWeek>), typeof(ControlWeeklySchedule),
            new FrameworkPropertyMetadata(default(ObservableCollection<DayOfWeek>), OnDaysOfWeekChanged));

        private static void OnDaysOfWeekChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ControlWeeklySchedule control = (ControlWeeklySchedule)d;
            // A null new value, or one of another type, such as when the property is cleared,
            // leaves the flags as they were.
            ObservableCollection<DayOfWeek> value = e.NewValue as ObservableCollection<DayOfWeek>;
            if (value == null)
                return;

            control.UpdateDayFlags(value);
        }

        /// <summary>
        /// Sets the seven day flags of the view model from the days given and announces them.
        /// </summary>
        private void UpdateDayFlags(ObservableCollection<DayOfWeek> days)
        {
            // Each flag is recomputed from the whole collection, so a day removed from it turns
            // its flag off; duplicate entries change nothing.
            ViewModel.OnSunday = days.Contains(DayOfWeek.Sunday);
            ViewModel.OnMonday = days.Contains(DayOfWeek.Monday);
            ViewModel.OnTuesday = days.Contains(DayOfWeek.Tuesday);
            ViewModel.OnWednesday = days.Contains(DayOfWeek.Wednesday);
            ViewModel.OnThursday = days.Contains(DayOfWeek.Thursday);
            ViewModel.OnFriday = days.Contains(DayOfWeek.Friday);
            ViewModel.OnSaturday = days.Contains(DayOfWeek.Saturday);

            // All flags are assigned before any is announced, so a listener reacting to the first
            // notification already sees all seven updated.
            ViewModel.RaisePropertyChanged("OnSunday");
            ViewModel.RaisePropertyChanged("OnMonday");
            ViewModel.RaisePropertyChanged("OnTuesday");
            ViewModel.RaisePropertyChanged("OnWednesday");
            ViewModel.RaisePropertyChanged("OnThursday");
            ViewModel.RaisePropertyChanged("OnFriday");
            ViewModel.RaisePropertyChanged("OnSaturday");
        }

        public ObservableCollection<DayOfWeek> DaysOfWeek
        {
            get
            {
                // Reading the property also reapplies the flags. A collection changed in place
                // with Add or Remove therefore shows up in the view model the next time this
                // getter runs, since no CollectionChanged handler is attached here.
                ObservableCollection<DayOfWeek> daysOfWeek = (ObservableCollection<DayOfWeek>)GetValue(DaysOfWeekProperty);

                UpdateDayFlags(daysOfWeek);

                return daysOfWeek;
            }
            set
            {
                // Flags are set before SetValue; if the reference changed, the change callback
                // then runs UpdateDayFlags a second time with the same collection.
                UpdateDayFlags(value);

                SetValue(DaysOfWeekProperty, value);
            }
        }

        /// <summary>
        /// This property can only be written. It expects at least seven captions, Monday first:
        /// index 0 goes to Monday and index 6 to Sunday, while the flags follow DayOfWeek, where
        /// Sunday is 0. With fewer entries, the days before the missing index are already set when
        /// the index exception is thrown.
        /// </summary>
        public string[] DaysOfWeekCaptions
        {
            set
            {
                ViewModel.MondayVeryShort = value[0];
                ViewModel.RaisePropertyChanged("MondayVeryShort");

                ViewModel.TuesdayVeryShort = value[1];
                ViewModel.RaisePropertyChanged("TuesdayVeryShort");

                ViewModel.WednesdayVeryShort = value[2];
                ViewModel.RaisePropertyChanged("WednesdayVeryShort");

                ViewModel.ThursdayVeryShort = value[3];
                ViewModel.RaisePropertyChanged("ThursdayVeryShort");

                ViewModel.FridayVeryShort = value[4];
                ViewModel.RaisePropertyChanged("FridayVeryShort");

                ViewModel.SaturdayVeryShort = value[5];
                ViewModel.RaisePropertyChanged("SaturdayVeryShort");

                ViewModel.SundayVeryShort = value[6];
                ViewModel.RaisePropertyChanged("SundayVeryShort");
            }
        }

        public ControlWeeklySchedule()
        {
            DisplayString = new DisplayString();

            ViewModel = new ControlWeeklyScheduleViewModel();

            InitializeComponent();

            // The day cells exist only after InitializeComponent; each gets the view model
            // directly, while the control's own DataContext is not set here.
            Sun.DataContext = ViewModel;
            Mon.DataContext = ViewModel;
            Tue.DataContext = ViewModel;
            Wed.DataContext = ViewModel;
            Thu.DataContext = ViewModel;
            Fri.DataContext = ViewModel;
            Sat.DataContext = ViewModel;
        }
    }
}
