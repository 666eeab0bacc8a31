/*
 * Code-behind for the main window: it restores the saved window size, sends menu and button clicks
 * to the MainViewModel that SimpleIoc holds, and opens the editor, shortcut and dialog windows
 * through Utils. Task-set handlers work on the selected or newly created task set view model. Each
 * flyout is paired with a checkable menu item. Opening the transparent-wiping flyout binds its
 * data and starts edit mode. Closing a flyout ends that mode and saves, unless the host is
 * managed. Window bounds are saved in Closing, and the status log is ended in Closed.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.BCWipeGUI.ViewModel.History;
using Jalsalio.UI.BCWipeGUI.ViewModel.Volume;
using Jalsalio.UI.UserControls;
using MahApps.Metro.Controls;

namespace Jalsalio.UI.BCWipeGUI.View
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml: the task-set list with its commands, the volumes and
    /// history shortcuts, the transparent wiping, swap-file encryption and settings flyouts, and
    /// the licence bar. Its DataContext is the locator's MainViewModel, the one SimpleIoc holds.
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// The application's message box, as the controls of this window call it
        /// (MainWindow.MessageBox.Show).
        /// </summary>
        public class MessageBox : View.MessageBox
        {
        }

        /// <summary>
        /// Each access asks SimpleIoc for the instance instead of keeping it in a field.
        /// </summary>
        private MainViewModel ViewModel => SimpleIoc.Default.GetInstance<MainViewModel>();

        public MainWindow()
        {
            // Must come first, because the named elements used below, such as
            // MenuItemDeleteTaskSet and ListViewTaskSets, only exist once it has run.
            InitializeComponent();

            // DeleteSelectedTaskSets takes the selected task sets wrapped in a RelayCommandParameter.
            MenuItemDeleteTaskSet.CommandParameter = new RelayCommandParameter(ListViewTaskSets.SelectedItems);

            // The minimums are set before the saved size is applied, so WPF will not let a stored
            // size smaller than them shrink the window below these limits.
            MinWidth = MainViewModel.MinWidthWindowMain;
            MinHeight = MainViewModel.MinHeightWindowMain;
            // This call fills Left, Top, Width and Height on the view model, so they may only be
            // read after it.
            ViewModel.RestoreWindowSizeSavedMain();
            Left = ViewModel.Left;
            Top = ViewModel.Top;
            Width = ViewModel.Width;
            Height = ViewModel.Height;
        }

        #region Window

        /// <summary>
        /// A start with WINDOW:TW or WINDOW:SFE opens its flyout.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // At most one flyout opens at startup; any other StartupWindow value leaves all of
            // them closed.
            if (ViewModel.StartupWindow == StartupWindow.TransparentWipingFlyout)
            {
                // The item is checked before the flyout opens, so its state matches the open
                // flyout, as MenuItemFlyout_Click and ButtonCloseFlyout_Click expect.
                MenuItemTransparentWiping.IsChecked = true;
                OpenFlyout(MenuItemTransparentWiping);
            }
            else if (ViewModel.StartupWindow == StartupWindow.SwapFileEncryptionFlyout)
            {
                MenuItemSwapFileEncryption.IsChecked = true;
                OpenFlyout(MenuItemSwapFileEncryption);
            }
        }

        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            // The bounds are cast to int, which drops fractions; for example, a Left of 120.6 is
            // saved as 120.
            ViewModel.SaveWindowSizeMain((int)Left, (int)Top, (int)Width, (int)Height);
        }

        private void MainWindow_Closed(object sender, EventArgs e)
        {
            // Closed comes after any Closing handler that could cancel, so the status log ends
            // only when the window is really going away.
            ViewModel.TerminateStatusLog();
        }

        #endregion

        #region Task sets

        /// <summary>
        /// A new task set of the chosen kind: a clean one with only that part turned on, edited in
        /// the task properties window; it is dropped again when the editor is cancelled.
        /// </summary>
        private void MenuItemNewTask_Click(object sender, RoutedEventArgs e)
        {
            var taskSetViewModel = ViewModel.CreateCleanTaskSetViewModel();
            // With no view model to edit, the handler stops before any window opens.
            if (taskSetViewModel == null)
            {
                return;
            }

            // Each flag compares the sender with one menu item, so at most one of the four parts
            // is turned on: the one whose item was clicked.
            taskSetViewModel.LocalHistoryViewModel.IsTurnedOn = sender == MenuItemNewWipeLocalHistory;
            taskSetViewModel.InternetHistoryViewModel.IsTurnedOn = sender == MenuItemNewWipeInternetHistory;
            taskSetViewModel.DeleteWithWipingViewModel.IsTurnedOn = sender == MenuItemNewDeleteWithWiping;
            taskSetViewModel.WipeFreeSpaceViewModel.IsTurnedOn = sender == MenuItemNewWipeFreeSpace;

            // A false result from the editor removes the new set, so a cancelled creation leaves
            // nothing behind in the list.
            if (!Utils.ShowWindowTaskSetEdit(taskSetViewModel, true, false, this))
            {
                ViewModel.RemoveTaskSetViewModel(taskSetViewModel);
            }
        }

        private void MenuItemEditTaskSet_Click(object sender, RoutedEventArgs e)
        {
            var taskSetViewModel = ViewModel.SelectedTaskSetViewModel;
            if (taskSetViewModel != null)
            {
                // As in the running-state window, the edit works on a hidden copy with the same Id.
                // An accepted copy, saved, takes the listed set's place; otherwise the copy is
                // dropped and the listed set stays as it was.
                var copy = ViewModel.CreateTaskSetViewModelCopy(taskSetViewModel);
                // The second argument of KeepTaskSetViewModel is always the one not kept: the
                // original after an accepted edit, or the copy after a cancelled one.
                var kept = Utils.ShowWindowTaskSetEdit(copy, false, false, this, true) ? copy : taskSetViewModel;
                ViewModel.KeepTaskSetViewModel(kept, kept == copy ? taskSetViewModel : copy);
            }
        }

        // View, copy and stop: the view model's commands give only whether they can run.

        private void MenuItemViewTaskSet_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected, the click does nothing.
            if (ViewModel.SelectedTaskSetViewModel != null)
            {
                Utils.ShowWindowTaskSetView(ViewModel.SelectedTaskSetViewModel, this);
            }
        }

        private void MenuItemCopyTaskSet_Click(object sender, RoutedEventArgs e)
        {
            // The view model's methods are called directly with a null parameter rather than
            // through their commands.
            ViewModel.CreateSelectedTaskSetCopy(null);
        }

        private void MenuItemStopTaskSet_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.StopSelectedTaskSet(null);
        }

        #endregion

        #region Volumes and history shortcuts

        private void ButtonVolumeWipeFreeSpace_Click(object sender, RoutedEventArgs e)
        {
            // The button's DataContext is the volume it stands for; a fresh task set view model is
            // passed for the shortcut window to fill.
            Utils.ShowWindowShortcutWipeFreeSpace((VolumeViewModel)((FrameworkElement)sender).DataContext, TaskSetUtils.CreateTaskSetViewModel(), this);
        }

        private void ButtonVolumeReservedSpace_Click(object sender, RoutedEventArgs e)
        {
            // Owner keeps the modal reserved-space window above this one, and ShowDialog blocks
            // until it closes.
            new WindowManageReservedSpace2((VolumeViewModel)((FrameworkElement)sender).DataContext) { Owner = this }.ShowDialog();
        }

        /// <summary>
        /// The "other history" shortcut holds a group of shortcuts and opens the group window.
        /// </summary>
        private void ButtonShortcutLocalHistory_Click(object sender, RoutedEventArgs e)
        {
            var historyViewModel = (ShortcutHistoryViewModel)((FrameworkElement)sender).DataContext;
            // An entry that holds child shortcuts opens the group window; an entry with none opens
            // the local-history window.
            if (historyViewModel.Shortcuts.Count > 0)
            {
                Utils.ShowWindowShortcutHistoryGroup(historyViewModel, TaskSetUtils.CreateTaskSetViewModel(), this);
            }
            else
            {
                Utils.ShowWindowShortcutHistoryLocal(historyViewModel, TaskSetUtils.CreateTaskSetViewModel(), this);
            }
        }

        private void ButtonShortcutInternetHistory_Click(object sender, RoutedEventArgs e)
        {
            Utils.ShowWindowShortcutHistoryInternet((ShortcutHistoryViewModel)((FrameworkElement)sender).DataContext, TaskSetUtils.CreateTaskSetViewModel(), this);
        }

        #endregion

        #region Flyouts

        private void MenuItemFlyout_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is read as the new state of the item: checked opens the flyout, unchecked
            // closes it.
            var toggle = (MenuItem)sender;
            if (toggle.IsChecked)
            {
                OpenFlyout(toggle);
            }
            else
            {
                CloseFlyout(toggle);
            }
        }

        private void ButtonCloseFlyout_Click(object sender, RoutedEventArgs e)
        {
            // The close button's Tag holds the flyout's menu item, which is unchecked here to keep
            // the menu in step before the close logic runs.
            var toggle = (MenuItem)((Button)sender).Tag;
            toggle.IsChecked = false;
            CloseFlyout(toggle);
        }

        private void OpenFlyout(MenuItem toggle)
        {
            // Only the transparent-wiping flyout needs preparing; the others open with no extra
            // step.
            if (toggle == MenuItemTransparentWiping)
            {
                TransparentWiping.DataBind();
                ViewModel.TransparentWipingViewModel.StartEditMode();
            }
        }

        /// <summary>
        /// Closing a flyout saves it, except on managed hosts (see FlyoutCloseButtonsTooltip).
        /// </summary>
        private void CloseFlyout(MenuItem toggle)
        {
            // Edit mode ends before the managed check, so it also ends when nothing is saved.
            if (toggle == MenuItemTransparentWiping)
            {
                ViewModel.TransparentWipingViewModel.EndEditMode();
            }

            // On a managed host, the flyout closes without saving anything.
            if (ViewModel.IsJcmManaged)
            {
                return;
            }

            if (toggle == MenuItemTransparentWiping)
            {
                // DataBindToSource pushes the control values into the view model before
                // SaveTransparentWiping writes them.
                TransparentWiping.DataBindToSource();
                ViewModel.SaveTransparentWiping();
            }
            else if (toggle == MenuItemSwapFileEncryption)
            {
                ViewModel.SaveSwapFileEncryption();
            }
            else if (toggle == MenuItemSettings)
            {
                ViewModel.SaveApplicationSettings();
            }
        }

        private void ToggleSwitchFlyoutTransparentWiping_Toggled(object sender, RoutedEventArgs e)
        {
            // The switch state is copied by hand, and notifications are raised for the dependent
            // IsPaused and IsRestartWarningShown so their bindings refresh as well.
            ViewModel.TransparentWipingViewModel.IsTurnedOn = ToggleSwitchFlyoutTransparentWiping.IsOn;
            ViewModel.TransparentWipingViewModel.RaisePropertyChanged(nameof(TransparentWipingViewModel.IsTurnedOn));
            ViewModel.TransparentWipingViewModel.RaisePropertyChanged(nameof(TransparentWipingViewModel.IsPaused));
            ViewModel.TransparentWipingViewModel.RaisePropertyChanged(nameof(TransparentWipingViewModel.IsRestartWarningShown));
        }

        private void ToggleSwitchFlyoutSwapFileEncryption_Toggled(object sender, RoutedEventArgs e)
        {
            // As with transparent wiping, the restart warning's binding is refreshed along with
            // IsTurnedOn.
            ViewModel.SwapFileEncryptionViewModel.IsTurnedOn = ToggleSwitchFlyoutSwapFileEncryption.IsOn;
            ViewModel.SwapFileEncryptionViewModel.RaisePropertyChanged(nameof(SwapFileEncryptionViewModel.IsTurnedOn));
            ViewModel.SwapFileEncryptionViewModel.RaisePropertyChanged(nameof(SwapFileEncryptionViewModel.IsRestartWarningShown));
        }

        #endregion

        #region Licence, help and about

        private void ButtonLicenseLink_Click(object sender, RoutedEventArgs e)
        {
            // A null or empty link makes the button do nothing; otherwise the shell opens the
            // link.
            if (!string.IsNullOrEmpty(ViewModel.LicenseLink))
            {
                Process.Start(ViewModel.LicenseLink);
            }
        }

        private void MenuItemHelp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only a missing help file is reported to the user; any other exception from
                // ShowHtmlHelp propagates.
                HelpUtils.ShowHtmlHelp(HelpUtils.HelpFile.BCWipe, HelpUtils.HelpTopic.Introduction);
            }
            catch (FileNotFoundException)
            {
                MessageBox.Show(ViewModel.DisplayString.ErrorHelpFileNotFound, MessageBoxImage.Error);
            }
        }

        private void MenuItemAbout_Click(object sender, RoutedEventArgs e)
        {
            // The About dialog is modal and owned by this window.
            new AboutDialog { Owner = this }.ShowDialog();
        }

        #endregion
    }
}
