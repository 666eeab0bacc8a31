/*
 * Maps a collection of ints, each an ItemInARowEnum value, onto five toggle buttons from First to
 * Last. The Values dependency property holds the stored collection, and each Values get or set
 * gives the ItemsInARowViewModel held as DataContext a new copy of it and re-checks the buttons. A
 * click rebuilds the view model's collection from the buttons, writes it back through Values and
 * then calls SelectedItemsInARowChanged.
 */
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
    /// Interaction logic for ItemsInARow.xaml
    /// </summary>
    public partial class ItemsInARow : UserControl
    {
        #region DependencyProperties

        /// <summary>
        /// No change callback is registered, so a value set through SetValue or a binding reaches
        /// the buttons only when the Values accessors next run.
        /// </summary>
        public static readonly DependencyProperty ValuesProperty = DependencyProperty.Register("Values",
            typeof(ObservableCollection<int>),
            typeof(ItemsInARow),
            new FrameworkPropertyMetadata());

        #endregion

        #region Locals


        private ItemsInARowViewModel ViewModel
        {
            get { return DataContext as ItemsInARowViewModel; }
        }

        public Jalsalio.UI.UserControls.DateTimeDelegates.SelectedItemsInARowChangedDelegate SelectedItemsInARowChanged;

        //Properties
        public ObservableCollection<int> Values
        {
            get
            {
                ObservableCollection<int> res = null;

                res = (ObservableCollection<int>)GetValue(ValuesProperty);

                // The view model gets a copy, or an empty collection for null, while the getter
                // returns the stored collection itself.
                ViewModel.Values = (res == null ? new ObservableCollection<int>() : new ObservableCollection<int>(res));
                UpdateButtons(res);

                return res;
            }
            set
            {
                SetValue(ValuesProperty, value);

                // A null value leaves the view model with an empty collection, as in the getter.
                ViewModel.Values = value == null ? new ObservableCollection<int>() : new ObservableCollection<int>(value);
                // Reads back through the getter, which repeats the copy and re-checks the buttons.
                UpdateButtons(Values);
            }
        }
        #endregion

        #region Ctor

        public ItemsInARow()
        {
            // Set before InitializeComponent so ViewModel is non-null for anything the XAML
            // triggers; the delegate default lets the click handler call it without a null check.
            DataContext = new ItemsInARowViewModel();

            SelectedItemsInARowChanged = Functions.Empty2Args.Invoke;
            InitializeComponent();
        }

        #endregion

        #region Private members
        private void UpdateButtons(ObservableCollection<int> values)
        {
            this.ButtonFirst.IsChecked = false;
            this.ButtonSecond.IsChecked = false;
            this.ButtonThird.IsChecked = false;
            this.ButtonFourth.IsChecked = false;
            this.ButtonLast.IsChecked = false;

            // A null collection leaves all five unchecked; ints matching no listed ItemInARowEnum
            // member are ignored.
            if (values != null)
            {
                foreach (int element in values)
                {
                    if (element == (int)ItemInARowEnum.First)
                        this.ButtonFirst.IsChecked = true;
                    else if (element == (int)ItemInARowEnum.Second)
                        this.ButtonSecond.IsChecked = true;
                    else if (element == (int)ItemInARowEnum.Third)
                        this.ButtonThird.IsChecked = true;
                    else if (element == (int)ItemInARowEnum.Fourth)
                        this.ButtonFourth.IsChecked = true;
                    else if (element == (int)ItemInARowEnum.Last)
                        this.ButtonLast.IsChecked = true;
                }
            }
        }
        #endregion

        private void UpdateValues()
        {
            // Rebuilt in First-to-Last order whatever the click order, with a null IsChecked
            // counted as unchecked: with Last and Second checked the result is [(int)Second,
            // (int)Last].
            ViewModel.Values.Clear();

            if (ButtonFirst.IsChecked != null && ButtonFirst.IsChecked.Value)
                ViewModel.Values.Add((int)ItemInARowEnum.First);

            if (ButtonSecond.IsChecked != null && ButtonSecond.IsChecked.Value)
                ViewModel.Values.Add((int)ItemInARowEnum.Second);

            if (ButtonThird.IsChecked != null && ButtonThird.IsChecked.Value)
                ViewModel.Values.Add((int)ItemInARowEnum.Third);

            if (ButtonFourth.IsChecked != null && ButtonFourth.IsChecked.Value)
                ViewModel.Values.Add((int)ItemInARowEnum.Fourth);

            if (ButtonLast.IsChecked != null && ButtonLast.IsChecked.Value)
                ViewModel.Values.Add((int)ItemInARowEnum.Last);

            //Notify
            ViewModel.RaisePropertyChanged("Values");
            // The setter stores this collection in the dependency property and gives the view
            // model a fresh copy, so later rebuilds clear a copy, not the collection stored here.
            Values = ViewModel.Values;
        }

        ///<summary>
        /// Sets captions in the order First, Second, Third, Fourth, Last (5 items).
        ///</summary>
        public string[] ItemsInARowCaptions
        {
            set
            {
                // Index 0 is First through 4 for Last; a shorter array throws
                // IndexOutOfRangeException after the earlier captions are set.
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

        /// <summary>
        /// Button item in a row click
        /// </summary>
        private void ButtonItemInARow_Click(object sender, RoutedEventArgs e)
        {
            UpdateValues();

            SelectedItemsInARowChanged(this, new SelectedItemsInARowChangedEventArgs(this.Values));
        }
    }
}
