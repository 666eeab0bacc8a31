/*
 * Shows a group of local-history shortcuts as a checklist and turns the checked entries into a new
 * task set for the main window. The constructor finds each shortcut's record, by Id, in the given
 * task set's records tree, checks it and fills the history view model's element list. Checkbox
 * clicks push each change back to the matching shortcut and refresh the size, file and time
 * totals. Once the base management check passes, Start and Advanced both build a fresh task set
 * from the checked visible elements. Start saves that set right away, while Advanced opens the
 * task editor and keeps or removes the set by the editor's result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GalaSoft.MvvmLight;
using Jalsalio.UI.BCWipeGUI.ViewModel.History;
using Jalsalio.UI.BCWipeGUI.ViewModel.Task;
using Jalsalio.UI.BCWipeGUI.ViewModel.Volume;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using System.Threading;
using System.Globalization;
using System.IO;
using Microsoft.Win32;
using System.Windows.Input;
using Jalsalio.UI.UserControls.ViewModel;
using Jalsalio.UI.Windows;
using Jalsalio.UI.Utils;
using System.Linq;
using CommonUtils = Jalsalio.UI.Utils.CommonUtils;

namespace Jalsalio.UI.BCWipeGUI.View.Shortcuts
{
    public partial class WindowGroupShortcutHistory : WindowShortcutHistory
    {
        public double ReservedSpaceToFreeSpacePercent { get; set; }

        public WindowGroupShortcutHistory()
        {
        }

        public WindowGroupShortcutHistory(ShortcutHistoryViewModel historyViewModel, TaskSetViewModel taskSetViewModel, MainWindow mainWindow, string title) : base(historyViewModel, taskSetViewModel, mainWindow)
        {
            // Local history is turned on in the supplied task set, whose records tree supplies the
            // elements matched below.
            taskSetViewModel.LocalHistoryViewModel.IsTurnedOn = true;

            // The group's view model outlives the window: the elements of an earlier opening go.
            historyViewModel.TaskHistoryElements.Clear();
            // Each shortcut is matched to the record with the same Id and starts checked, so on
            // opening every listed entry is selected.
            foreach (var shortcut in historyViewModel.Shortcuts)
            {
                var treeViewElement = taskSetViewModel.LocalHistoryViewModel.RecordsTreeViewModel.Elements.FirstOrDefault(element => element.Id == shortcut.Id);
                treeViewElement.IsChecked = true;
                historyViewModel.TaskHistoryElements.Add(treeViewElement);
            }

            Title = title;

            // The visible view is refreshed before InitializeComponent builds the bound controls,
            // and the estimate is raised afterwards against the filled list.
            HistoryViewModel.RefreshVisibleView();
            InitializeComponent();
            UpdateEstimatedTime();
        }
        
        /// <summary>
        /// On each render the visible view is refreshed again and keyboard focus goes back to the
        /// Start button.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            HistoryViewModel.RefreshVisibleView();

            ButtonStart.Focus();
        }

        /// <summary>
        /// Only raises a change notification; the value itself comes from the task set view model's
        /// EstimatedTimeDisplay.
        /// </summary>
        protected override void UpdateEstimatedTime()
        {
            ViewModel.RaisePropertyChanged("EstimatedTimeDisplay");
        }

        /// <summary>
        /// Ignores its argument and names the new set with DisplayString.WipeLocalHistory. Checks
        /// are copied by Id from this window's visible elements to the new set's own records tree.
        /// A true IsChecked checks the new element, while false or null leaves it as created, and
        /// Ids with no match are skipped.
        /// </summary>
        protected override TaskSetViewModel CreateShortcutTaskSetViewModel(string ignored)
        {
            var newTaskSetViewModel = base.CreateShortcutTaskSetViewModel(DisplayString.WipeLocalHistory);

            newTaskSetViewModel.LocalHistoryViewModel.IsTurnedOn = true;

            if (HistoryViewModel.TaskHistoryElements != null)
            {
                foreach (TreeViewElementViewModel el in HistoryViewModel.VisibleTaskHistoryElements)
                {
                    var treeViewElement = newTaskSetViewModel.LocalHistoryViewModel.RecordsTreeViewModel.Elements.FirstOrDefault(element => element.Id == el.Id);
                    if (treeViewElement != null)
                    {
                        if (el.IsChecked != null)
                        {
                            if ((bool)el.IsChecked)
                            {
                                treeViewElement.IsChecked = true;
                            }
                        }
                    }

                }                
            }

            return newTaskSetViewModel;
        }

        /// <summary>
        /// The new set is added to the main list with RemoveAfterWiping off and then shown in the
        /// task editor. On accept it is marked user-modified and written back, and on cancel it is
        /// removed. The window closes either way.
        /// </summary>
        protected override bool OpenAdvancedWindow()
        {
            if (!base.OpenAdvancedWindow()) return false;

            TaskSetViewModel newTaskSetViewModel = CreateShortcutTaskSetViewModel(string.Empty);

            newTaskSetViewModel.ScheduleViewModel.RemoveAfterWiping = false;

            MainViewModel.UpdateTaskSetViewModelFrom(newTaskSetViewModel);

            MainViewModel.RaisePropertyChanged("TaskSetViewModels");
            MainViewModel.RaisePropertyChanged("TaskSetViewModelsView");
            MainViewModel.TaskSetViewModelsView.Refresh();

            if (Utils.ShowWindowTaskSetEdit(newTaskSetViewModel, true, false, Owner, false))
            {
                newTaskSetViewModel.IsUserModified = true;

                MainViewModel.UpdateTaskSetViewModelFrom(newTaskSetViewModel);
            }
            else
            {
                MainViewModel.RemoveTaskSetViewModel(newTaskSetViewModel);
            }

            Close();

            return true;
        }

        /// <summary>
        /// Returns false, leaving the window open, when the base check fails or the SSD warning is
        /// declined.
        /// </summary>
        protected override bool Start()
        {
            if (!base.Start()) return false;

            var newTaskSetViewModel = CreateShortcutTaskSetViewModel(string.Empty);

            if (MainViewModel.AppSettingsViewModel.ShowSsdWarning)
            {
                var ssdDrivesNotFreeSpaceWiped = newTaskSetViewModel.SsdDrivesNotFreeSpaceWiped;
                if (ssdDrivesNotFreeSpaceWiped.Count > 0)
                {
                    var text = string.Empty;
                    foreach (var volumeViewModel in ssdDrivesNotFreeSpaceWiped)
                    {
                        text += "(" + volumeViewModel.MountPoint;
                        
                        text += "), ";
                    }
                    // Each mount point is wrapped as "(X), " and the last two characters drop the
                    // trailing separator. For C: and D: the text becomes "(C:), (D:)", then a
                    // space and DisplayString.Drives.
                    text = text.Substring(0, text.Length - 2);

                    text += " " + (ssdDrivesNotFreeSpaceWiped.Count > 1 ? DisplayString.Drives : DisplayString.Drive);

                    var dialogResult = (new WindowWarningSsd(text, string.Format(DisplayString.WarningSsdDetected2, text, DisplayString.WipeFreeSpace))).ShowDialog();
                    // Closing the dialog with no result or with false cancels the start.
                    if (dialogResult == null || false == dialogResult.Value) return false;
                }                

            }
            
            //showing from shorcut does not prompt for remove after wiping
            newTaskSetViewModel.ScheduleViewModel.RemoveAfterWiping = true;

            // The update runs under CommonUtils.SetCurrentThreadUICulture(null), and the finally
            // block restores the saved culture even if the update throws. Such exceptions are only
            // logged, so saving still follows.
            CultureInfo oldInvariantCulture = Thread.CurrentThread.CurrentUICulture;

            try
            {
                CommonUtils.SetCurrentThreadUICulture(null);
                MainViewModel.UpdateTaskSetViewModelFrom(newTaskSetViewModel);
                
                MainViewModel.RaisePropertyChanged("TaskSetViewModels");
                MainViewModel.RaisePropertyChanged("TaskSetViewModelsView");
                MainViewModel.TaskSetViewModelsView.Refresh();
            }
            catch (Exception e)
            {
                Logger.Instance.Log(e);
            }
            finally
            {
                CommonUtils.SetCurrentThreadUICulture(oldInvariantCulture);
            }


            // Takes the ScrollViewer inside the task-set list's first template child, a Border,
            // and scrolls the list back to the top. Nothing scrolls if that child is not a
            // ScrollViewer.
            var sv = VisualTreeHelper.GetChild((Border)VisualTreeHelper.GetChild(_mainWindow.ListViewTaskSets, 0), 0) as ScrollViewer;
            if(sv != null) sv.ScrollToVerticalOffset(0.0);
            
            // Close sits in finally, so the window closes even when SaveTaskSet throws, and the
            // exception still reaches the caller. Closing also restores the earlier selected task
            // set through the base OnClosed.
            try
            {
                MainViewModel.SaveTaskSet(newTaskSetViewModel);
            }
            finally
            {
                Close();
            }
            return true;
        }

        private void ButtonAdvanced_Click(object sender, RoutedEventArgs e)
        {
            OpenAdvancedWindow();
        }

        private void ButtonStart_Click(object sender, RoutedEventArgs e)
        {
            Start();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Suppresses the menu by marking the event handled unless a row is selected, it has
        /// sub-elements and the first sub-element's name is an absolute path. Later sub-elements
        /// are not checked.
        /// </summary>
        private void MenuItem_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var dataGrid = DataGridElements.SelectedItem as TreeViewElementViewModel;
            if (dataGrid == null || dataGrid.SubElements.Count == 0 || false == PathUtils.IsAbsolutePath(dataGrid.SubElements[0].Name))
            {
                e.Handled = true;
            }
        }


        /// <summary>
        /// Opens one Explorer window per sub-element of the selected row. Trailing asterisks are
        /// removed before the directory is taken, so "C:\Temp\*" yields "C:\Temp". A missing folder
        /// is replaced by its first existing parent, and a null result is skipped. The 200 ms pause
        /// spaces the launches, and failures are logged.
        /// </summary>
        private void MenuItemViewSubElement_Click(object sender, RoutedEventArgs e)
        {
            CultureInfo oldInvariantCulture = Thread.CurrentThread.CurrentUICulture;

            try
            {
                CommonUtils.SetCurrentThreadUICulture(null);

                var presentSelected = DataGridElements.SelectedItem as TreeViewElementViewModel;
                if (presentSelected.SubElements.Count > 0)
                {
                    foreach (var subElement in presentSelected.SubElements)
                    {
                        var path = Path.GetDirectoryName(subElement.Name.TrimEnd('*'));
                        if (!Directory.Exists(path))
                        {
                            path = PathUtils.GetFirstExistingParentDirectory(path);
                        }

                        if (path != null)
                        {
                            PathUtils.ExecuteCommandLine("explorer \"" + path + "\"", "");                            
                            Thread.Sleep(200);
                        }                        
                    }                    
                }

                return;
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(ex);
            }
            finally
            {
                CommonUtils.SetCurrentThreadUICulture(oldInvariantCulture);
            }
        }

        /// <summary>
        /// Copies the checkbox state to the row's element, then to the shortcut with the same Id,
        /// where null counts as unchecked. The notifications make the bound size, file and time
        /// totals recompute.
        /// </summary>
        private void CheckBoxChecked_Click(object sender, RoutedEventArgs e)
        {
            var senderElement = (sender as CheckBox).DataContext as TreeViewElementViewModel;
            senderElement.IsChecked = (sender as CheckBox).IsChecked;

            var historyElement = HistoryViewModel.Shortcuts.FirstOrDefault(sh => sh.Id == senderElement.Id);
            if (historyElement == null) return;

            historyElement.IsChecked = senderElement.IsChecked == true;

            HistoryViewModel.RaisePropertyChanged("SizeMb");
            HistoryViewModel.RaisePropertyChanged("Files");
            ViewModel.RaisePropertyChanged("EstimatedTimeDisplay");

        }

        private void TheWindowGroupShortcutHistory_KeyDown(object sender, KeyEventArgs e)
        {
        }
    }
}
