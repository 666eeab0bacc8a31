/*
 * Code-behind for a read-only local history tree that a toggle switch shows or hides. Through
 * IDataContextsRebindable it can also be asked to refresh the tree's bindings. Each render raises
 * CheckedItemsView, and the first render sets the tree's visibility and the switch from
 * IsTurnedOn. Later clicks on the switch or its label flip the visibility directly.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.BCWipeGUI.ViewModel.Task;
using Jalsalio.UI.MVVM.View;

namespace Jalsalio.UI.BCWipeGUI.View.Controls.TaskProperties.RunningState
{
    /// <summary>
    /// Interaction logic for RunningStateLocalHistory.xaml
    /// </summary>
    public partial class RunningStateLocalHistory : IDataContextsRebindable
    {
        private const string RegeditPath = "regedit.exe";

        public string RebindingPropertyName => "Focusable";

        public bool Rebind { get; set; }

        public DisplayString DisplayString { get; set; }

        /// <summary>
        /// Setting the tree's DataContext to null and back makes WPF re-evaluate every binding
        /// under it, even though the object itself is unchanged.
        /// </summary>
        public void RebindDataContexts()
        {
            var temp = TreeViewHistory.DataContext;
            TreeViewHistory.DataContext = null;
            TreeViewHistory.DataContext = temp;
        }
    
        private ElementsTaskViewModel ViewModel => DataContext as ElementsTaskViewModel;

        private bool _isInit = true;

        public RunningStateLocalHistory()
        {
            DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();
            InitializeComponent();
        }

        /// <summary>
        /// DataContext must already be an ElementsTaskViewModel when this runs, because ViewModel
        /// is used directly here.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            ViewModel.RaisePropertyChanged("CheckedItemsView");
            TreeViewHistory.IsReadOnly = true;
            // This runs only once, so re-renders keep whatever the user has toggled since.
            if (_isInit)
            {
                ShowHideControls(ViewModel.IsTurnedOn);
                ToggleSwitchEnabled.IsChecked = ViewModel.IsTurnedOn;
                _isInit = false;
            }
        }
        
        private void TheLocalHistory_TargetUpdated(object sender, DataTransferEventArgs e)
        {
        }

        /// <summary>
        /// With a value, the tree's visibility is set from it. With null, the current visibility is
        /// inverted without consulting the switch.
        /// </summary>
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

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ToggleSwitchEnabled.IsChecked = ToggleSwitchEnabled.IsChecked == null ? (bool?) null : !(bool) ToggleSwitchEnabled.IsChecked;
            ShowHideControls();
        }
    }
}
