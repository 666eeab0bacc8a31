/*
 * Ties twelve month toggle buttons to a dependency property holding MonthOfYear values, following
 * the same two-way sync pattern as the row-of-items control. Reading Values pushes the stored
 * collection into the view model and re-checks the buttons. Writing it stores the value, gives the
 * view model a copy and re-syncs. A click rebuilds the view model's list from the buttons in
 * calendar order, writes it back through Values and raises SelectedMonthsOfYearChanged. When the
 * property is null, a read gives the view model an empty list and returns null without touching
 * the buttons.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Jalsalio.UI.UserControls.ViewModel;
using Jalsalio.UI.Utils;
using static Jalsalio.UI.Utils.DateTimeUtils;

namespace Jalsalio.UI.UserControls
{
    /// <summary>
    ///     Interaction logic for MonthsOfYear.xaml, internal control.
    /// </summary>
    public partial class MonthsOfYear
    {
        /// <summary>
        /// Yields null if DataContext holds another type, and every member here dereferences it.
        /// </summary>
        private MonthsOfYearViewModel ViewModel => DataContext as MonthsOfYearViewModel;

        public ObservableCollection<MonthOfYear> Values
        {
            get
            {
                // The pattern fails both for null and for a value of another type. Either way the
                // view model gets an empty collection and the buttons are left as they are.
                if (!(GetValue(ValuesProperty) is ObservableCollection<MonthOfYear> values)) {
                    ViewModel.Values = new ObservableCollection<MonthOfYear>();
                    return null;
                }

                // Unlike the setter, this passes the property's own instance to the view model
                // rather than a copy.
                ViewModel.Values = values;

                UpdateButtons(values);

                return values;
            }
            set
            {
                SetValue(ValuesProperty, value);

                // The value must not be null: the ObservableCollection copy constructor throws
                // ArgumentNullException on null, after SetValue has already stored it.
                ViewModel.Values = new ObservableCollection<MonthOfYear>(value);

                // This getter read replaces the view model's copy with the stored instance and
                // re-checks the buttons.
                UpdateButtons(Values);
            }
        }

        public MonthsOfYear()
        {
            //Default Event
            SelectedMonthsOfYearChanged = Functions.Empty2Args.Invoke;

            // Created before InitializeComponent so that XAML bindings and the ViewModel accessor
            // find it.
            DataContext = new MonthsOfYearViewModel();

            //Load Component
            InitializeComponent();
        }

        private void UpdateButtons(ObservableCollection<MonthOfYear> values)
        {
            // All twelve are cleared first so months absent from the list end up unchecked.
            ButtonJan.IsChecked = false;
            ButtonFeb.IsChecked = false;
            ButtonMar.IsChecked = false;
            ButtonApr.IsChecked = false;
            ButtonMay.IsChecked = false;
            ButtonJun.IsChecked = false;
            ButtonJul.IsChecked = false;
            ButtonAug.IsChecked = false;
            ButtonSep.IsChecked = false;
            ButtonOct.IsChecked = false;
            ButtonNov.IsChecked = false;
            ButtonDec.IsChecked = false;

            // Only reached with a non-null collection from the callers here. Values outside the
            // twelve cases are ignored.
            foreach (var value in values)
                switch (value)
                {
                    case MonthOfYear.January:
                        ButtonJan.IsChecked = true;
                        break;
                    case MonthOfYear.February:
                        ButtonFeb.IsChecked = true;
                        break;
                    case MonthOfYear.March:
                        ButtonMar.IsChecked = true;
                        break;
                    case MonthOfYear.April:
                        ButtonApr.IsChecked = true;
                        break;
                    case MonthOfYear.May:
                        ButtonMay.IsChecked = true;
                        break;
                    case MonthOfYear.June:
                        ButtonJun.IsChecked = true;
                        break;
                    case MonthOfYear.July:
                        ButtonJul.IsChecked = true;
                        break;
                    case MonthOfYear.August:
                        ButtonAug.IsChecked = true;
                        break;
                    case MonthOfYear.September:
                        ButtonSep.IsChecked = true;
                        break;
                    case MonthOfYear.October:
                        ButtonOct.IsChecked = true;
                        break;
                    case MonthOfYear.November:
                        ButtonNov.IsChecked = true;
                        break;
                    case MonthOfYear.December:
                        ButtonDec.IsChecked = true;
                        break;
                }
        }

        private void UpdateValues()
        {
            // Rebuilds the list in calendar order whatever the click order: checking December and
            // then March gives [March, December]. A null IsChecked counts as unchecked.
            ViewModel.Values.Clear();

            if (ButtonJan.IsChecked != null)
                if ((bool) ButtonJan.IsChecked)
                    ViewModel.Values.Add(MonthOfYear.January);

            if (ButtonFeb.IsChecked != null)
                if ((bool) ButtonFeb.IsChecked)
                    ViewModel.Values.Add(MonthOfYear.February);

            if (ButtonMar.IsChecked != null)
                if ((bool) ButtonMar.IsChecked)
                    ViewModel.Values.Add(MonthOfYear.March);

            if (ButtonApr.IsChecked != null)
                if ((bool) ButtonApr.IsChecked)
                    ViewModel.Values.Add(MonthOfYear.April);

            if (ButtonMay.IsChecked != null)
                if ((bool) ButtonMay.IsChecked)
                    ViewModel.Values.Add(MonthOfYear.May);

            if (ButtonJun.IsChecked != null)
                if ((bool) ButtonJun.IsChecked)
                    ViewModel.Values.Add(MonthOfYear.June);

            if (ButtonJul.IsChecked != null)
                if ((bool) ButtonJul.IsChecked)
                    ViewModel.Values.Add(MonthOfYear.July);

            if (ButtonAug.IsChecked != null)
                if ((bool) ButtonAug.IsChecked)
                    ViewModel.Values.Add(MonthOfYear.August);

            if (ButtonSep.IsChecked != null)
                if ((bool) ButtonSep.IsChecked)
                    ViewModel.Values.Add(MonthOfYear.September);

            if (ButtonOct.IsChecked != null)
                if ((bool) ButtonOct.IsChecked)
                    ViewModel.Values.Add(MonthOfYear.October);

            if (ButtonNov.IsChecked != null)
                if ((bool) ButtonNov.IsChecked)
                    ViewModel.Values.Add(MonthOfYear.November);

            if (ButtonDec.IsChecked != null)
                if ((bool) ButtonDec.IsChecked)
                    ViewModel.Values.Add(MonthOfYear.December);

            // Listeners bound to the view model's Values are told the list changed before it is
            // written back to the dependency property.
            ViewModel.RaisePropertyChanged("Values");

            Values = ViewModel.Values;
        }

        #region EVENTS

        public DateTimeDelegates.SelectedMonthsOfYearChangedDelegate SelectedMonthsOfYearChanged;

        #endregion

        #region EVENTS HANDLES

        private void ButtonMonthOfYear_Click(object sender, RoutedEventArgs e)
        {
            UpdateValues();

            // Passes the view model's list directly, so building the event args does not trigger
            // another getter re-sync.
            SelectedMonthsOfYearChanged.Invoke(this, new DateTimeDelegates.SelectedMonthsOfYearChangedEventArgs(ViewModel.Values));
        }

        #endregion

        #region DEPENDENCY PROPERTY = VALUES

        /// <summary>
        /// There is no change callback, so values set by binding or SetValue bypass the CLR setter,
        /// and the buttons only update on the next read of Values.
        /// </summary>
        public static readonly DependencyProperty ValuesProperty = DependencyProperty.Register(
            nameof(Values),
            typeof(ObservableCollection<MonthOfYear>),
            typeof(MonthsOfYear),
            new FrameworkPropertyMetadata(null)
        );

        #endregion
    }
}
