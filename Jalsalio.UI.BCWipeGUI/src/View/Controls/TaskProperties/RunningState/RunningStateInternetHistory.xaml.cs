/*
 * Code-behind for a read-only history tree that a toggle switch shows or hides. The first render
 * sets the switch from the view model's IsTurnedOn, or to unchecked when there is no
 * ElementsTaskViewModel, and sets the tree's visibility to match. Later clicks on the switch or
 * its label flip the visibility directly. Each render also raises CheckedItemsView on the view
 * model when one is present.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.BCWipeGUI.ViewModel.Task;

namespace Jalsalio.UI.BCWipeGUI.View.Controls.TaskProperties.RunningState
{
    /// <summary>
    /// Interaction logic for RunningStateInternetHistory.xaml
    /// </summary>
    public partial class RunningStateInternetHistory
    {
        private const string RebindingPropertyName = "Focusable";
        private const string RegeditPath = "regedit.exe";
        
        public DisplayString DisplayString { get; set; }

        private ElementsTaskViewModel ViewModel => DataContext as ElementsTaskViewModel;

        private bool _isInit = true;

        public RunningStateInternetHistory()
        {
            DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();
            InitializeComponent();
            // The tree exists only after InitializeComponent, so it receives the shared
            // DisplayString here.
            TreeViewHistory.DisplayString = DisplayString;
        }
        
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            TreeViewHistory.IsReadOnly = true;

            if (_isInit)
            {
                // For example, with no view model the switch is set to false, so the tree is
                // collapsed.
                ToggleSwitchEnabled.IsChecked = ViewModel != null && ViewModel.IsTurnedOn;
                ShowHideControls(ToggleSwitchEnabled.IsChecked);
                _isInit = false;
            }

            if (ViewModel != null) ViewModel.RaisePropertyChanged("CheckedItemsView");
        }

        private void ShowHideControls(bool? show = null)
        {
            if (show != null)
            {
                TreeViewHistory.Visibility = (bool)show ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                TreeViewHistory.Visibility = TreeViewHistory.Visibility == Visibility.Visible
                    ? Visibility.Collapsed
                    : Visibility.Visible;
            }
        }

        private void ToggleSwitchEnabled_Click(object sender, RoutedEventArgs e)
        {
            ShowHideControls();
        }

        /// <summary>
        /// A click on the label inverts the switch, and a null state stays null. The tree's
        /// visibility then flips, so checked and visible become unchecked and collapsed.
        /// </summary>
        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ToggleSwitchEnabled.IsChecked = ToggleSwitchEnabled.IsChecked == null ? (bool?)null : !(bool)ToggleSwitchEnabled.IsChecked;
            ShowHideControls();
        }
    }
}
