/*
 * Keeps a row of five toggle buttons, a dependency property of integers and a view-model copy in
 * agreement, where 1 to 4 mark the first four positions and ItemInARowEnum.Last marks the fifth
 * button. Reading or writing Values copies the collection into the view model and re-checks the
 * buttons from it. A button click goes the other way: the list is rebuilt from the buttons, stored
 * back through Values, and passed to SelectedItemsInARowChanged. Captions reach the view model
 * only through the write-only ItemsInARowCaptions.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Jalsalio.UI.UserControls.ViewModel;
using Jalsalio.UI.Utils;

namespace Jalsalio.UI.UserControls
{
    /// <summary>
    ///     Interaction logic for ItemsInARow8.xaml, internal control.
    /// </summary>
    public partial class ItemsInARow8
    {
        /// <summary>
        /// Yields null if DataContext is replaced by anything other than an ItemsInARowViewModel,
        /// and every member here dereferences it.
        /// </summary>
        private ItemsInARowViewModel ViewModel => DataContext as ItemsInARowViewModel;

        public ObservableCollection<int> Values
        {
            get
            {
                var values = (ObservableCollection<int>) GetValue(ValuesProperty);

                // The getter has side effects: each read hands the view model a fresh copy (an
                // empty one when the property is null) and resets every button from the stored
                // value.
                ViewModel.Values = values == null ? new ObservableCollection<int>() : new ObservableCollection<int>(values);

                UpdateButtons(values);

                return values;
            }
            set
            {
                // SetValue runs first so the getter read on the last line of the setter sees the
                // new collection.
                SetValue(ValuesProperty, value);

                ViewModel.Values = value == null ? new ObservableCollection<int>() : new ObservableCollection<int>(value);

                UpdateButtons(Values);
            }
        }

        public ItemsInARow8()
        {
            // The view model is created before InitializeComponent so that XAML bindings and the
            // ViewModel accessor find it.
            DataContext = new ItemsInARowViewModel();

            //Default Event
            SelectedItemsInARowChanged = Functions.Empty2Args.Invoke;

            //Load Component
            InitializeComponent();
        }

        private void UpdateButtons(ObservableCollection<int> values)
        {
            // All five are cleared first so a value missing from the list leaves its button
            // unchecked, and numbers outside the five cases are ignored.
            ButtonFirst.IsChecked = false;
            ButtonSecond.IsChecked = false;
            ButtonThird.IsChecked = false;
            ButtonFourth.IsChecked = false;
            ButtonLast.IsChecked = false;

            if (values != null)
                foreach (var value in values)
                    switch (value)
                    {
                        case 1:
                            ButtonFirst.IsChecked = true;
                            break;
                        case 2:
                            ButtonSecond.IsChecked = true;
                            break;
                        case 3:
                            ButtonThird.IsChecked = true;
                            break;
                        case 4:
                            ButtonFourth.IsChecked = true;
                            break;
                        case (int)ItemInARowEnum.Last:
                            ButtonLast.IsChecked = true;
                            break;
                    }
        }

        private void UpdateValues()
        {
            // Rebuilds the list in fixed button order, not click order: checking Last and then
            // Second yields [2, Last]. A null IsChecked, the indeterminate state, counts as
            // unchecked.
            ViewModel.Values.Clear();

            if (ButtonFirst.IsChecked != null)
                if ((bool) ButtonFirst.IsChecked)
                    ViewModel.Values.Add(1);

            if (ButtonSecond.IsChecked != null)
                if ((bool) ButtonSecond.IsChecked)
                    ViewModel.Values.Add(2);

            if (ButtonThird.IsChecked != null)
                if ((bool) ButtonThird.IsChecked)
                    ViewModel.Values.Add(3);

            if (ButtonFourth.IsChecked != null)
                if ((bool) ButtonFourth.IsChecked)
                    ViewModel.Values.Add(4);

            if (ButtonLast.IsChecked != null)
                if ((bool) ButtonLast.IsChecked)
                    ViewModel.Values.Add((int)ItemInARowEnum.Last);

            ViewModel.RaisePropertyChanged("Values");

            // Writing through the setter stores the list in the dependency property and re-syncs
            // the buttons from it.
            Values = ViewModel.Values;
        }

        #region EVENTS

        public DateTimeDelegates.SelectedItemsInARowChangedDelegate SelectedItemsInARowChanged;

        #endregion

        #region ITEMS IN A ROW CAPTIONS

        /// <summary>
        /// Expects at least five strings, mapped by index 0 to 4 onto First, Second, Third, Fourth
        /// and Last. A shorter array throws IndexOutOfRangeException, and each assignment raises
        /// its own change notification so bindings refresh.
        /// </summary>
        public string[] ItemsInARowCaptions
        {
            set
            {
                ViewModel.First = value[0];
                ViewModel.RaisePropertyChanged("First");

                ViewModel.Second = value[1];
                ViewModel.RaisePropertyChanged("Second");

                ViewModel.Third = value[2];
                ViewModel.RaisePropertyChanged("Third");

                ViewModel.Fourth = value[3];
                ViewModel.RaisePropertyChanged("Fourth");

                ViewModel.Last = value[4];
                ViewModel.RaisePropertyChanged("Last");
            }
        }

        #endregion

        private void ButtonItemInARow_Click(object sender, RoutedEventArgs e)
        {
            UpdateValues();

            // Reading Values for the event args re-syncs the buttons once more.
            SelectedItemsInARowChanged.Invoke(this, new DateTimeDelegates.SelectedItemsInARowChangedEventArgs(Values));
        }

        #region DEPENDENCY PROPERTY = VALUES

        /// <summary>
        /// There is no change callback, so a value set through a binding or SetValue skips the CLR
        /// setter, and the buttons only catch up on the next read of Values.
        /// </summary>
        public static readonly DependencyProperty ValuesProperty = DependencyProperty.Register(
            nameof(Values),
            typeof(ObservableCollection<int>),
            typeof(ItemsInARow8),
            new FrameworkPropertyMetadata(null)
        );

        #endregion
    }
}
