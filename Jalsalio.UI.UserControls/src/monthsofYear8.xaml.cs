/*
 * A twelve-button month picker that holds its selection as an ObservableCollection<MonthOfYear> in
 * a MonthsOfYearViewModel it creates as its own DataContext. Clicking a month button rebuilds the
 * collection from the button states in calendar order, writes it back through Values, and invokes
 * SelectedMonthsOfYearChanged with it. Reading Values has side effects: it pushes the stored
 * collection into the view model and re-syncs the buttons. The view model must exist before Values
 * is used, because every path dereferences it.
 */
using System.Windows;
using System.Windows.Controls;
using Jalsalio.UI.UserControls.DateTimeDelegates;
using System.Collections.ObjectModel;
using static Jalsalio.UI.Utils.DateTimeUtils;
using static Jalsalio.UI.Utils.Functions;
using Jalsalio.UI.UserControls.ViewModel;

namespace Jalsalio.UI.UserControls
{
    /// <summary>
    /// Interaction logic for MonthsOfYear8.xaml
    /// </summary>
    public partial class MonthsOfYear8 : UserControl
    {
        /// <summary>
        /// A public delegate field rather than an event. It starts with one handler from the
        /// constructor and is invoked after each click with this control and the new selection.
        /// </summary>
        public SelectedMonthsOfYearChangedDelegate SelectedMonthsOfYearChanged;

        /// <summary>
        /// Null unless DataContext is a MonthsOfYearViewModel; Values and the handlers dereference
        /// it without a check.
        /// </summary>
        private MonthsOfYearViewModel ViewModel
        {
            get
            {
                return DataContext as MonthsOfYearViewModel;
            }
        }

        public static readonly DependencyProperty ValuesProperty =
            DependencyProperty.Register(nameof(Values), typeof(ObservableCollection<MonthOfYear>), typeof(MonthsOfYear8), new FrameworkPropertyMetadata(null));

        public ObservableCollection<MonthOfYear> Values
        {
            // If the stored value is null, the view model gets a fresh empty collection and the
            // getter returns null. Otherwise the view model gets the same instance and every
            // button is re-synced to it.
            get
            {
                var collection = (ObservableCollection<MonthOfYear>)GetValue(ValuesProperty);
                if (collection == null)
                {
                    ViewModel.Values = new ObservableCollection<MonthOfYear>(); return null;
                }
                ViewModel.Values = collection;
                UpdateButtons(collection);
                return collection;
            }
            set
            {
                SetValue(ValuesProperty, value);
                // The view model first gets a copy, but the getter called on the next line
                // replaces it with the stored instance, so after a set the view model and Values
                // share one collection.
                ViewModel.Values = new ObservableCollection<MonthOfYear>(value);
                UpdateButtons(Values);
            }
        }

        public MonthsOfYear8()
        {
            // Starts with one handler, so the click handler can invoke it without a null check.
            SelectedMonthsOfYearChanged = Empty2Args.Invoke;
            // DataContext is set before InitializeComponent, so ViewModel is non-null from its
            // first use.
            this.DataContext = new MonthsOfYearViewModel();
            InitializeComponent();
        }

        /// <summary>
        /// Clears all twelve buttons, then checks the button for each month in values. A duplicate
        /// month checks the same button again, and values outside the twelve months check nothing.
        /// </summary>
        private void UpdateButtons(ObservableCollection<MonthOfYear> values)
        {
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
            foreach (var item in values)
            {
                if (item == MonthOfYear.January)
                    ButtonJan.IsChecked = true;
                else if (item == MonthOfYear.February)
                    ButtonFeb.IsChecked = true;
                else if (item == MonthOfYear.March)
                    ButtonMar.IsChecked = true;
                else if (item == MonthOfYear.April)
                    ButtonApr.IsChecked = true;
                else if (item == MonthOfYear.May)
                    ButtonMay.IsChecked = true;
                else if (item == MonthOfYear.June)
                    ButtonJun.IsChecked = true;
                else if (item == MonthOfYear.July)
                    ButtonJul.IsChecked = true;
                else if (item == MonthOfYear.August)
                    ButtonAug.IsChecked = true;
                else if (item == MonthOfYear.September)
                    ButtonSep.IsChecked = true;
                else if (item == MonthOfYear.October)
                    ButtonOct.IsChecked = true;
                else if (item == MonthOfYear.November)
                    ButtonNov.IsChecked = true;
                else if (item == MonthOfYear.December)
                    ButtonDec.IsChecked = true;
            }
        }

        /// <summary>
        /// Rebuilds the selection from the buttons in calendar order, so pressing March and then
        /// January gives [January, March]. A null IsChecked counts as unselected.
        /// </summary>
        private void UpdateValues()
        {
            // Clears in place. Once Values has been read or set, this is the same instance the
            // caller supplied, so that collection is emptied and refilled too.
            ViewModel.Values.Clear();
            if (ButtonJan.IsChecked.HasValue)
                if (ButtonJan.IsChecked.Value)
                    ViewModel.Values.Add(MonthOfYear.January);
            if (ButtonFeb.IsChecked.HasValue)
                if (ButtonFeb.IsChecked.Value)
                    ViewModel.Values.Add(MonthOfYear.February);
            if (ButtonMar.IsChecked.HasValue)
                if (ButtonMar.IsChecked.Value)
                    ViewModel.Values.Add(MonthOfYear.March);
            if (ButtonApr.IsChecked.HasValue)
                if (ButtonApr.IsChecked.Value)
                    ViewModel.Values.Add(MonthOfYear.April);
            if (ButtonMay.IsChecked.HasValue)
                if (ButtonMay.IsChecked.Value)
                    ViewModel.Values.Add(MonthOfYear.May);
            if (ButtonJun.IsChecked.HasValue)
                if (ButtonJun.IsChecked.Value)
                    ViewModel.Values.Add(MonthOfYear.June);
            if (ButtonJul.IsChecked.HasValue)
                if (ButtonJul.IsChecked.Value)
                    ViewModel.Values.Add(MonthOfYear.July);
            if (ButtonAug.IsChecked.HasValue)
                if (ButtonAug.IsChecked.Value)
                    ViewModel.Values.Add(MonthOfYear.August);
            if (ButtonSep.IsChecked.HasValue)
                if (ButtonSep.IsChecked.Value)
                    ViewModel.Values.Add(MonthOfYear.September);
            if (ButtonOct.IsChecked.HasValue)
                if (ButtonOct.IsChecked.Value)
                    ViewModel.Values.Add(MonthOfYear.October);
            if (ButtonNov.IsChecked.HasValue)
                if (ButtonNov.IsChecked.Value)
                    ViewModel.Values.Add(MonthOfYear.November);
            if (ButtonDec.IsChecked.HasValue)
                if (ButtonDec.IsChecked.Value)
                    ViewModel.Values.Add(MonthOfYear.December);
            ViewModel.RaisePropertyChanged(nameof(ViewModel.Values));
            // Assigning Values stores the instance and copies it into the view model; the getter
            // then restores the shared instance and re-syncs the buttons.
            Values = ViewModel.Values;
        }

        private void ButtonMonthOfYear_Click(object sender, RoutedEventArgs e)
        {
            // UpdateValues runs before the invoke, so subscribers receive the rebuilt collection,
            // the same one Values returns.
            UpdateValues();
            SelectedMonthsOfYearChanged.Invoke(this, new SelectedMonthsOfYearChangedEventArgs(ViewModel.Values));
        }
    }
}
