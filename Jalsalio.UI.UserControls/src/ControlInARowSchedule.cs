/*
 * Shows which positions in a row are selected, from first to fourth and last, through a
 * ControlInARowScheduleViewModel that the named XAML parts use as DataContext. ItemsInARow stores
 * the selected numbers in a dependency property. Both its getter and its setter copy whether 1 to
 * 4 and ItemInARowEnum.Last are present into the view model flags and raise a change for each one.
 * The setter also raises the After… notifications. ItemsInARowCaptions pushes the five captions
 * into the view model the same way.
 */
using System;
using Jalsalio.UI.UserControls.Interfaces;
using Jalsalio.UI.UserControls.ViewModel;
using Jalsalio.UI.MVVM.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace Jalsalio.UI.UserControls
{
    /// <summary>
    /// Interaction logic for ControlInARowSchedule.xaml
    /// </summary>
    public partial class ControlInARowSchedule : UserControl
    {
        public ControlInARowScheduleViewModel ViewModel { get; private set; }

        public static readonly DependencyProperty ItemsInARowProperty =
        DependencyProperty.Register("ItemsInARow", typeof(ObservableCollection<int>), typeof(ControlInARowSchedule),
            new FrameworkPropertyMetadata
                (
                null
                ));

        public ObservableCollection<int> ItemsInARow
        {
            get
            {
                // The flags are refreshed on every read as well, so a collection stored directly
                // in the dependency property still reaches the view model once this getter runs.
                var value = (ObservableCollection<int>)GetValue(ItemsInARowProperty);
                ViewModel.TheFirst = value.Contains(1);
                ViewModel.RaisePropertyChanged("TheFirst");
                ViewModel.TheSecond = value.Contains(2);
                ViewModel.RaisePropertyChanged("TheSecond");
                ViewModel.TheThird = value.Contains(3);
                ViewModel.RaisePropertyChanged("TheThird");
                ViewModel.TheFourth = value.Contains(4);
                ViewModel.RaisePropertyChanged("TheFourth");
                ViewModel.TheLast = value.Contains((int)ItemInARowEnum.Last);
                ViewModel.RaisePropertyChanged("TheLast");
                return value;
            }
            set
            {
                // Example: a collection holding 1 and 3 sets TheFirst and TheThird true and
                // TheSecond and TheFourth false.
                ViewModel.TheFirst = value.Contains(1);
                ViewModel.RaisePropertyChanged("TheFirst");
                ViewModel.TheSecond = value.Contains(2);
                ViewModel.RaisePropertyChanged("TheSecond");
                // AfterFirst to AfterFourth are only notified here, never assigned; each is raised
                // right after the flag of the following position has been updated.
                ViewModel.RaisePropertyChanged("AfterFirst");
                ViewModel.TheThird = value.Contains(3);
                ViewModel.RaisePropertyChanged("TheThird");
                ViewModel.RaisePropertyChanged("AfterSecond");
                ViewModel.TheFourth = value.Contains(4);
                ViewModel.RaisePropertyChanged("TheFourth");
                ViewModel.RaisePropertyChanged("AfterThird");
                ViewModel.TheLast = value.Contains((int)ItemInARowEnum.Last);
                ViewModel.RaisePropertyChanged("TheLast");
                ViewModel.RaisePropertyChanged("AfterFourth");
                SetValue(ItemsInARowProperty, value);
            }
        }

        public string[] ItemsInARowCaptions
        {
            set
            {
                // The array needs at least five entries in the order first, second, third, fourth,
                // last. A shorter one throws IndexOutOfRangeException after the earlier captions
                // have already been applied.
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

        public ControlInARowSchedule()
        {
            // The view model must exist before the named parts receive it, and those parts exist
            // only after InitializeComponent has run.
            ViewModel = new ControlInARowScheduleViewModel();

            InitializeComponent(); 
            
            // Each named part gets the view model directly instead of inheriting the UserControl's
            // own DataContext.
            First.DataContext = ViewModel;
            Second.DataContext = ViewModel;
            Third.DataContext = ViewModel;
            Fourth.DataContext = ViewModel;
            Last.DataContext = ViewModel;
            CommaFirst.DataContext = ViewModel;
            CommaSecond.DataContext = ViewModel;
            CommaThird.DataContext = ViewModel;
            CommaFourth.DataContext = ViewModel;
        }

    }
}
