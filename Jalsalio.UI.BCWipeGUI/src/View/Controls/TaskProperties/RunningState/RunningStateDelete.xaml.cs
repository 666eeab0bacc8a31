/*
 * Shows or hides the file grid according to an on/off switch. On the first render it copies the
 * column headers and the starting on/off state from the view model. After that, the switch and a
 * clickable text block only flip the grid's visibility on the control itself.
 */
using System.Windows;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.BCWipeGUI.ViewModel.Task;
using GalaSoft.MvvmLight.Ioc;

namespace Jalsalio.UI.BCWipeGUI.View.Controls.TaskProperties.RunningState
{
    /// <summary>
    /// Interaction logic for RunningStateDelete.xaml
    /// </summary>
    public partial class RunningStateDelete
    {
        /// <summary>The display string.</summary>
        public DisplayString DisplayString { get; set; }

        /// <summary>
        /// Null when DataContext is not a FilesTaskViewModel; OnRender dereferences it, so the
        /// DataContext must be set before the first render.
        /// </summary>
        private FilesTaskViewModel ViewModel => DataContext as FilesTaskViewModel;
        
        /// <summary>
        /// To prevent redundant actions during the graphics initialization. 
        /// </summary>
        private bool _isInit = true;
        
        public RunningStateDelete()
        {
            DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();

            InitializeComponent();
        }

        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // OnRender runs on every re-render, so this guard copies the headers and the toggle
            // state only once; later re-renders cannot overwrite what the user switched.
            if (_isInit)
            {
                ColumnPath.Header = ViewModel.DisplayString.Path;
                ColumnInclude.Header = ViewModel.DisplayString.Include;
                ColumnExclude.Header = ViewModel.DisplayString.Exclude;

                ToggleSwitchEnabled.IsChecked = ViewModel.IsTurnedOn;
                ShowHideControls(ViewModel.IsTurnedOn);
                _isInit = false;
            }
        }

        /// <summary>
        /// With a value, sets visibility directly (true gives Visible, false gives Collapsed); with
        /// null, flips the current state, e.g. Visible becomes Collapsed.
        /// </summary>
        private void ShowHideControls(bool? show = null)
        {
            if (show != null)
            {
                DataGridFiles.Visibility = (bool)show ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                DataGridFiles.Visibility = DataGridFiles.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            }
        }
        #region Event handlers

        private void ToggleSwitchEnabled_Click(object sender, RoutedEventArgs e)
        {
            ShowHideControls();
        }
        private void TextBlock_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Inverts the switch, keeping null as null, then flips the grid, so clicking the text
            // acts like clicking the switch.
            ToggleSwitchEnabled.IsChecked = ToggleSwitchEnabled.IsChecked == null ? (bool?)null : (bool)!(bool)ToggleSwitchEnabled.IsChecked;
            ShowHideControls();
        }
        #endregion
    }
}
