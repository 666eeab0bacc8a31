/*
 * Keeps a set of DayOfWeek values in step with seven toggle buttons, one per day, through the
 * Values dependency property and a DaysOfWeekViewModel held as DataContext. Values reaches the
 * buttons through the change callback and the Values accessors, all of which end in UpdateButtons.
 * Clicks flow back through UpdateValues, which rebuilds the view model's collection and writes it
 * into Values before SelectedDaysOfWeekChanged is called.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Jalsalio.UI.UserControls.DateTimeDelegates;
using Jalsalio.UI.UserControls.ViewModel;
using Jalsalio.UI.Utils;

namespace Jalsalio.UI.UserControls
{
    /// <summary>
    /// Interaction logic for DaysOfWeek8.xaml
    /// </summary>
    public partial class DaysOfWeek8 : UserControl
    {
        #region DependencyProperties

        /// <summary>
        /// The change callback syncs the buttons when Values is set through SetValue or a binding,
        /// both of which bypass the CLR setter.
        /// </summary>
        public static readonly DependencyProperty ValuesProperty = DependencyProperty.Register("Values",
            typeof(ObservableCollection<DayOfWeek>),
            typeof(DaysOfWeek8),
            new FrameworkPropertyMetadata(OnValuesChanged));

        private static void OnValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DaysOfWeek8 control = (DaysOfWeek8)d;
            ObservableCollection<DayOfWeek> values = e.NewValue as ObservableCollection<DayOfWeek>;
            // A null collection returns early and leaves the buttons as they were. So does a
            // DataContext that is not a DaysOfWeekViewModel, for which ViewModel is null.
            if (values == null || control.ViewModel == null)
                return;

            control.ViewModel.Values = values;
            control.UpdateButtons(values.ToArray());
        }
        #endregion

        #region Locals
        public Jalsalio.UI.UserControls.DateTimeDelegates.SelectedDaysOfWeekChangedDelegate SelectedDaysOfWeekChanged;

        public DaysOfWeekViewModel ViewModel
        {
            get { return DataContext as DaysOfWeekViewModel; }
        }

        //Properties
        public ObservableCollection<DayOfWeek> Values
        {
            // Each read has side effects: it pushes the stored collection into the view model and
            // re-checks the buttons.
            get
            {
                if (GetValue(ValuesProperty) == null)
                    return null;

                ViewModel.Values = (ObservableCollection<DayOfWeek>)GetValue(ValuesProperty);
                UpdateButtons(ViewModel.Values.ToArray());

                return ViewModel.Values;
            }
            set
            {
                // A null value is stored and leaves every button unchecked.
                SetValue(ValuesProperty, value);
                // Repeats the sync after SetValue because the change callback skips null and does
                // not run when the same collection is set again.
                ViewModel.Values = value;
                UpdateButtons(Values?.ToArray() ?? new DayOfWeek[0]);
            }
        }
        #endregion

        #region Private members

        /// <summary>
        /// Clears all seven first, then checks one per day present, so order and duplicates make no
        /// difference and an empty array leaves every button unchecked.
        /// </summary>
        private void UpdateButtons(DayOfWeek[] values)
        {
            ButtonMon.IsChecked = false;
            ButtonTue.IsChecked = false;
            ButtonWed.IsChecked = false;
            ButtonThu.IsChecked = false;
            ButtonFri.IsChecked = false;
            ButtonSat.IsChecked = false;
            ButtonSun.IsChecked = false;

            foreach (DayOfWeek day in values)
            {
                if (day.Equals(DayOfWeek.Monday))
                    ButtonMon.IsChecked = true;
                else if (day.Equals(DayOfWeek.Tuesday))
                    ButtonTue.IsChecked = true;
                else if (day.Equals(DayOfWeek.Wednesday))
                    ButtonWed.IsChecked = true;
                else if (day.Equals(DayOfWeek.Thursday))
                    ButtonThu.IsChecked = true;
                else if (day.Equals(DayOfWeek.Friday))
                    ButtonFri.IsChecked = true;
                else if (day.Equals(DayOfWeek.Saturday))
                    ButtonSat.IsChecked = true;
                else if (day.Equals(DayOfWeek.Sunday))
                    ButtonSun.IsChecked = true;
            }
        }
        #endregion

        #region Ctor

        public DaysOfWeek8()
        {
            // Set before InitializeComponent so ViewModel is non-null for anything the loaded XAML
            // triggers.
            DataContext = new DaysOfWeekViewModel();

            // A public delegate field, not an event, so assigning replaces this default rather
            // than adding to it; the default lets the click handler call it without a null check.
            SelectedDaysOfWeekChanged = Functions.Empty2Args.Invoke;

            InitializeComponent();
        }
        #endregion

        #region Events

        private void ButtonDayOfWeek_Click(object sender, RoutedEventArgs e)
        {
            UpdateValues();

            SelectedDaysOfWeekChanged(this, new SelectedDaysOfWeekChangedEventArgs(this.Values));
        }
        #endregion

        private void UpdateValues()
        {
            // Rebuilt in Monday-to-Sunday order whatever the click order: with Sunday clicked
            // before Wednesday the result is [Wednesday, Sunday].
            ViewModel.Values.Clear();

            // Each button must be checked or unchecked, since .Value on a null (indeterminate)
            // IsChecked throws InvalidOperationException.
            if (ButtonMon.IsChecked.Value)
                ViewModel.Values.Add(DayOfWeek.Monday);

            if (ButtonTue.IsChecked.Value)
                ViewModel.Values.Add(DayOfWeek.Tuesday);

            if (ButtonWed.IsChecked.Value)
                ViewModel.Values.Add(DayOfWeek.Wednesday);

            if (ButtonThu.IsChecked.Value)
                ViewModel.Values.Add(DayOfWeek.Thursday);

            if (ButtonFri.IsChecked.Value)
                ViewModel.Values.Add(DayOfWeek.Friday);

            if (ButtonSat.IsChecked.Value)
                ViewModel.Values.Add(DayOfWeek.Saturday);

            if (ButtonSun.IsChecked.Value)
                ViewModel.Values.Add(DayOfWeek.Sunday);

            //Notify
            ViewModel.RaisePropertyChanged("Values");
            // Stores the rebuilt collection in the dependency property and re-checks the buttons
            // through the setter.
            Values = ViewModel.Values;
        }

        ///<summary>
        /// Sets short captions in the order Monday-Sunday (7 items).
        ///</summary>
        public string[] WeekDaysCaptions
        {
            set
            {
                // Index 0 is Monday through 6 for Sunday; a shorter array throws
                // IndexOutOfRangeException after the earlier captions are already applied.
                ViewModel.MondayShort = value[0];
                ViewModel.RaisePropertyChanged("MondayShort");
                ViewModel.TuesdayShort = value[1];
                ViewModel.RaisePropertyChanged("TuesdayShort");
                ViewModel.WednesdayShort = value[2];
                ViewModel.RaisePropertyChanged("WednesdayShort");
                ViewModel.ThursdayShort = value[3];
                ViewModel.RaisePropertyChanged("ThursdayShort");
                ViewModel.FridayShort = value[4];
                ViewModel.RaisePropertyChanged("FridayShort");
                ViewModel.SaturdayShort = value[5];
                ViewModel.RaisePropertyChanged("SaturdayShort");
                ViewModel.SundayShort = value[6];
                ViewModel.RaisePropertyChanged("SundayShort");
            }

        }

        ///<summary>
        /// Sets tooltips in the order Monday-Sunday (7 items).
        ///</summary>
        public string[] WeekDaysTooltips
        {
            set
            {
                // Same layout into the full-name properties Monday to Sunday; a shorter array
                // likewise fails partway.
                ViewModel.Monday = value[0];
                ViewModel.RaisePropertyChanged("Monday");
                ViewModel.Tuesday = value[1];
                ViewModel.RaisePropertyChanged("Tuesday");
                ViewModel.Wednesday = value[2];
                ViewModel.RaisePropertyChanged("Wednesday");
                ViewModel.Thursday = value[3];
                ViewModel.RaisePropertyChanged("Thursday");
                ViewModel.Friday = value[4];
                ViewModel.RaisePropertyChanged("Friday");
                ViewModel.Saturday = value[5];
                ViewModel.RaisePropertyChanged("Saturday");
                ViewModel.Sunday = value[6];
                ViewModel.RaisePropertyChanged("Sunday");
            }

        }
    }
}
