/*
 * Shows seven toggle buttons, Monday through Sunday, whose checked states mirror the Values
 * dependency property, a collection of DayOfWeek. Values set from outside flow through
 * OnValuesChanged or the CLR setter into the DaysOfWeekViewModel used as DataContext, and then
 * into the buttons via UpdateButtons. A click runs the reverse path: UpdateValues rebuilds the
 * view model's collection from the buttons, writes it back to Values, and
 * SelectedDaysOfWeekChanged is raised. Caption and tooltip texts reach the view model through
 * write-only array properties.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.UserControls.DateTimeDelegates;
using Jalsalio.UI.UserControls.ViewModel;
using Jalsalio.UI.Utils;

namespace Jalsalio.UI.UserControls
{
    public partial class DaysOfWeek : UserControl
    {
        /// <summary>
        /// Defaults to a non-null delegate so ButtonDayOfWeek_Click can call it without a check;
        /// callers replace it to observe clicks.
        /// </summary>
        public SelectedDaysOfWeekChangedDelegate SelectedDaysOfWeekChanged = Functions.Empty2Args.Invoke;

        public DaysOfWeekViewModel ViewModel => DataContext as DaysOfWeekViewModel;

        /// <summary>
        /// Reading returns null without touching the view model when the dependency property is
        /// null; otherwise every read copies the collection into the view model and re-checks the
        /// buttons.
        /// </summary>
        public ObservableCollection<DayOfWeek> Values
        {
            get
            {
                if (GetValue(ValuesProperty) == null)
                {
                    return null;
                }

                ViewModel.Values = (ObservableCollection<DayOfWeek>)GetValue(ValuesProperty);
                UpdateButtons(ViewModel.Values.ToArray());
                return ViewModel.Values;
            }
            set
            {
                // SetValue runs OnValuesChanged only when the reference changes; the lines after
                // repeat its work so the view model and buttons are synced even when the same
                // collection is assigned again. A null value unchecks every button.
                SetValue(ValuesProperty, value);
                ViewModel.Values = value;
                UpdateButtons(Values?.ToArray() ?? new DayOfWeek[0]);
            }
        }

        /// <summary>
        /// All seven buttons are unchecked first, so a day missing from values ends unchecked;
        /// duplicates and order make no difference, e.g. [Sunday, Monday, Sunday] checks exactly
        /// Mon and Sun.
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
            foreach (var bt in values)
            {
                if (bt == DayOfWeek.Monday)
                {
                    ButtonMon.IsChecked = true;
                    continue;
                }

                if (bt == DayOfWeek.Tuesday)
                {
                    ButtonTue.IsChecked = true;
                    continue;
                }

                if (bt == DayOfWeek.Wednesday)
                {
                    ButtonWed.IsChecked = true;
                    continue;
                }

                if (bt == DayOfWeek.Thursday)
                {
                    ButtonThu.IsChecked = true;
                    continue;
                }

                if (bt == DayOfWeek.Friday)
                {
                    ButtonFri.IsChecked = true;
                    continue;
                }

                if (bt == DayOfWeek.Saturday)
                {
                    ButtonSat.IsChecked = true;
                    continue;
                }

                if (bt == DayOfWeek.Sunday)
                {
                    ButtonSun.IsChecked = true;
                    continue;
                }
            }
        }

        public static readonly DependencyProperty ValuesProperty =
            DependencyProperty.Register("Values", typeof(ObservableCollection<DayOfWeek>), typeof(DaysOfWeek), new FrameworkPropertyMetadata(null, OnValuesChanged));

        /// <summary>
        /// Bindings set ValuesProperty without calling the CLR setter, so this callback carries a
        /// bound collection into the view model and the buttons.
        /// </summary>
        private static void OnValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (DaysOfWeek)d;
            var values = (ObservableCollection<DayOfWeek>)e.NewValue;
            control.ViewModel.Values = values;
            control.UpdateButtons(values?.ToArray() ?? new DayOfWeek[0]);
        }

        public DaysOfWeek()
        {
            // DataContext is set before InitializeComponent so the XAML bindings find the view
            // model.
            DataContext = new DaysOfWeekViewModel();
            SelectedDaysOfWeekChanged = Functions.Empty2Args.Invoke;
            InitializeComponent();
        }

        private void ButtonDayOfWeek_Click(object sender, RoutedEventArgs e)
        {
            // UpdateValues must run first so the event argument, read through the Values getter,
            // already reflects the click.
            UpdateValues();
            SelectedDaysOfWeekChanged(this, new SelectedDaysOfWeekChangedEventArgs(Values));
        }

        /// <summary>
        /// Rebuilds the collection in place rather than replacing it, so the instance held by
        /// Values is itself changed and its observers see a clear followed by adds. Days are added
        /// Monday to Sunday, not in DayOfWeek order: checking Sunday and Monday gives [Monday,
        /// Sunday].
        /// </summary>
        private void UpdateValues()
        {
            ViewModel.Values.Clear();
            // IsChecked.Value assumes two-state buttons; a null IsChecked throws
            // InvalidOperationException.
            if (ButtonMon.IsChecked.Value)
            {
                ViewModel.Values.Add(DayOfWeek.Monday);
            }

            if (ButtonTue.IsChecked.Value)
            {
                ViewModel.Values.Add(DayOfWeek.Tuesday);
            }

            if (ButtonWed.IsChecked.Value)
            {
                ViewModel.Values.Add(DayOfWeek.Wednesday);
            }

            if (ButtonThu.IsChecked.Value)
            {
                ViewModel.Values.Add(DayOfWeek.Thursday);
            }

            if (ButtonFri.IsChecked.Value)
            {
                ViewModel.Values.Add(DayOfWeek.Friday);
            }

            if (ButtonSat.IsChecked.Value)
            {
                ViewModel.Values.Add(DayOfWeek.Saturday);
            }

            if (ButtonSun.IsChecked.Value)
            {
                ViewModel.Values.Add(DayOfWeek.Sunday);
            }

            ViewModel.RaisePropertyChanged("Values");
            // When ViewModel.Values is the collection ValuesProperty already holds, SetValue sees
            // no change and only the setter's own sync runs.
            Values = ViewModel.Values;
        }

        /// <summary>
        /// Needs at least seven entries, Monday first through Sunday; extra entries are ignored,
        /// and a shorter array throws after the earlier days were set.
        /// </summary>
        public string[] WeekDaysCaptions
        {
            set
            {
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

        /// <summary>
        /// Same layout as WeekDaysCaptions, Monday first, filling the view model properties named
        /// after each day.
        /// </summary>
        public string[] WeekDaysTooltips
        {
            set
            {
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
