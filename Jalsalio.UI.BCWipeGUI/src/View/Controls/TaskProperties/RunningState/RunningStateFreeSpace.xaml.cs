/*
 * Code-behind for a read-only volume tree that a toggle switch shows or hides. Each render
 * rebuilds the view model's checked-items view from the record tree's elements and announces the
 * change. The first render with a view model sets the switch and the tree's visibility from
 * IsTurnedOn. After that, clicks on the switch or its label flip the visibility directly, so the
 * switch and the tree stay matched only because they start out matched.
 */
using System.Windows;
using System.Windows.Media;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.BCWipeGUI.ViewModel.Task;
using System.Windows.Controls;
using System.Windows.Input;

namespace Jalsalio.UI.BCWipeGUI.View.Controls.TaskProperties.RunningState
{
    /// <summary>
    /// Interaction logic for RunningStateFreeSpace.xaml
    /// </summary>
    public partial class RunningStateFreeSpace
    {
        public DisplayString DisplayString { get; set; }
        
        /// <summary>
        /// Null until DataContext is an ElementsTaskViewModel, and OnRender then does nothing.
        /// </summary>
        private ElementsTaskViewModel ViewModel => DataContext as ElementsTaskViewModel;

        private bool _isInit = true;

        public RunningStateFreeSpace()
        {
            DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();
            InitializeComponent();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            if (ViewModel != null)
            {
                TreeViewVolumes.IsReadOnly = true;
                ViewModel.InitCheckedItemsView(ViewModel.RecordsTreeViewModel.Elements);
                ViewModel.RaisePropertyChanged("CheckedItemsView");

                // This runs only once, so later re-renders don't undo what the user has toggled
                // since.
                if (_isInit)
                {
                    ToggleSwitchEnabled.IsChecked = ViewModel.IsTurnedOn;
                    ShowHideControls(ViewModel.IsTurnedOn);
                    _isInit = false;
                }
            }
        }

        /// <summary>
        /// With a value, the tree's visibility is set from it. With null, the current visibility is
        /// inverted without reading the switch.
        /// </summary>
        private void ShowHideControls(bool? show = null)
        {
            if (show != null)
            {
                TreeViewVolumes.Visibility = (bool)show ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                TreeViewVolumes.Visibility = TreeViewVolumes.Visibility == Visibility.Visible
                    ? Visibility.Collapsed
                    : Visibility.Visible;
            }
        }

        private void ToggleSwitchEnabled_Click(object sender, RoutedEventArgs e)
        {
            ShowHideControls();
        }

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A null state stays null. A checked switch becomes unchecked, and the tree's
            // visibility flips with it.
            ToggleSwitchEnabled.IsChecked = ToggleSwitchEnabled.IsChecked == null ? (bool?)null : !(bool)ToggleSwitchEnabled.IsChecked;
            ShowHideControls();
        }
    }
}
