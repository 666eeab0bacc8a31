/*
 * Code-behind for a shortcut window that wipes the local history of one history record. The
 * constructor turns local history on, finds the record whose Id matches the history view model,
 * and checks all of its sub-elements. Start and the Advanced button each build a new task set
 * through CreateShortcutTaskSetViewModel, which copies the window's checkbox choices onto the
 * matching record in that task set. Start shows an optional SSD warning, pushes the task set into
 * MainViewModel under the English UI culture, then selects and saves it and closes. Advanced opens
 * the task set editor, then keeps or removes the task set depending on the result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.BCWipeGUI.ViewModel.History;
using Jalsalio.UI.BCWipeGUI.ViewModel.Task;
using Jalsalio.UI.BCWipeGUI.ViewModel.Volume;
using Jalsalio.UI.UserControls.ViewModel;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows;
using CommonUtils = Jalsalio.UI.Utils.CommonUtils;

namespace Jalsalio.UI.BCWipeGUI.View.Shortcuts
{
    /// <summary>
    /// Interaction logic for WindowWipeLocalHistory.xaml
    /// </summary>
    public partial class WindowWipeLocalHistory : WindowShortcutHistory
    {
        public double ReservedSpaceToFreeSpacePercent { get; set; }

        public WindowWipeLocalHistory(ShortcutHistoryViewModel historyViewModel, TaskSetViewModel taskSetViewModel,
                                           MainWindow mainWindow,
                                           string title) : base(historyViewModel, taskSetViewModel, mainWindow)
        {
            taskSetViewModel.LocalHistoryViewModel.IsTurnedOn = true;
            // CreateShortcutTaskSetViewModel later matches against this element by Id and copies
            // its check states into the task set it builds.
            this.TaskHistoryElement = taskSetViewModel.LocalHistoryViewModel.RecordsTreeViewModel.Elements.FirstOrDefault(element => element.Id == this.HistoryViewModel.Id);

            // Every sub-element starts checked, so by default the whole record is selected.
            foreach (TreeViewSubElementViewModel subElement in this.TaskHistoryElement.SubElements)
            {
                subElement.IsChecked = true;
            }

            Title = title;

            this.InitializeComponent();

            // Raises EstimatedTimeDisplay so the estimate reflects the initial all-checked state.
            this.UpdateEstimatedTime();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // We need to focus after paint, to show the control focused with blue border
            this.ButtonStart.Focus();
        }

        protected override void UpdateEstimatedTime()
        {
            this.ViewModel.RaisePropertyChanged("EstimatedTimeDisplay");
        }

        /// <summary>
        /// The argument is ignored, and the name is built here instead. For a record named X it is
        /// WipeLocalHistory followed by " - X". With no record it is WipeLocalHistory alone.
        /// </summary>
        protected override TaskSetViewModel CreateShortcutTaskSetViewModel(string ignored)
        {
            string displayName = string.Empty;
            if ((null != this.TaskHistoryElement))
            {
                displayName = DisplayString.WipeLocalHistory + " - " + this.TaskHistoryElement.Name;
            }
            else
            {
                displayName = DisplayString.WipeLocalHistory;
            }
            TaskSetViewModel taskSet = base.CreateShortcutTaskSetViewModel(displayName);
            taskSet.LocalHistoryViewModel.IsTurnedOn = true;


            if ((null != this.TaskHistoryElement))
            {
                this.TaskHistoryElement.IsCheckedOnly = true;

                // The new task set has its own tree, so the matching record is found again by Id.
                TreeViewElementViewModel element = taskSet.LocalHistoryViewModel.RecordsTreeViewModel.Elements.FirstOrDefault(e => e.Id == this.TaskHistoryElement.Id);
                if ((element != null))
                {
                    element.IsCheckedOnly = true;

                // This loop sits inside the null check above and runs only when a matching record
                // was found.
                foreach (TreeViewSubElementViewModel subElement in element.SubElements)
                {
                    // Ids are compared when both sides have one; otherwise the match falls back to
                    // the name. For example, a sub-element with a null Id is matched by Name.
                    TreeViewSubElementViewModel subElement1 =
                        this.TaskHistoryElement.SubElements.First(
                            sel =>
                            ((sel.Id != null) && (subElement.Id != null)) ? sel.Id == subElement.Id : sel.Name == subElement.Name);
                    if ((subElement1 != null))
                    {
                        // Carries the user's checkbox choice from the window into the task set
                        // that will actually run.
                        subElement.IsChecked = subElement1.IsChecked;
                    }
                }
                }
            }

            return taskSet;
        }

        /// <summary>
        /// Runs only if the base check passes. The window closes whether the editor is confirmed or
        /// cancelled.
        /// </summary>
        protected override bool OpenAdvancedWindow()
        {
            if (!base.OpenAdvancedWindow())
            {
                return false;
            }

            TaskSetViewModel taskSet = this.CreateShortcutTaskSetViewModel(string.Empty);
            
            // Unlike Start, the task set is kept after wiping, because this path produces a task
            // set the user has edited.
            taskSet.ScheduleViewModel.RemoveAfterWiping = false;

            // The task set is added to the main list before the editor opens, so it must be taken
            // out again if the editor is cancelled.
            this.MainViewModel.UpdateTaskSetViewModelFrom(taskSet, false);

            this.MainViewModel.RaisePropertyChanged("TaskSetViewModels");
            this.MainViewModel.RaisePropertyChanged("TaskSetViewModelsView");
            this.MainViewModel.TaskSetViewModelsView.Refresh();

            if (Utils.ShowWindowTaskSetEdit(taskSet, true, false, this.Owner))
            {
                taskSet.IsUserModified = true;
                this.MainViewModel.UpdateTaskSetViewModelFrom(taskSet, false);
            }
            else
            {
                // The editor was cancelled, so the task set added above is removed again.
                this.MainViewModel.RemoveTaskSetViewModel(taskSet);
            }

            Close();

            return true;
        }

        protected override bool Start()
        {
            if (!base.Start())
            {
                return false;
            }

            TaskSetViewModel taskSet = this.CreateShortcutTaskSetViewModel(string.Empty);

            // The SSD warning appears only when the setting is on and the task set reports SSD
            // drives in SsdDrivesNotFreeSpaceWiped.
            if (this.MainViewModel.AppSettingsViewModel.ShowSsdWarning)
            {
                IList<VolumeViewModel> ssdDrives = taskSet.SsdDrivesNotFreeSpaceWiped;
                if (ssdDrives.Count > 0)
                {
                    // For mount points C:\ and D:\, the loop builds "(C:\), (D:\), ". The
                    // Substring drops the trailing ", ", and the plural Drives text is then
                    // appended after a space.
                    string drives = String.Empty;
                    foreach (VolumeViewModel volumeViewModel in ssdDrives)
                    {
                        drives = drives + "(" + volumeViewModel.MountPoint;
                        drives += "), ";
                    }
                    drives = drives.Substring(0, drives.Length - 2);
                    drives = drives + " " + ((ssdDrives.Count > 1) ? DisplayString.Drives : DisplayString.Drive);

                    bool? okPressed = (new WindowWarningSsd(drives, string.Format(DisplayString.WarningSsdDetected2, drives, DisplayString.WipeFreeSpace))).ShowDialog();

                    // A dialog closed without OK (null or false) aborts Start, and no task set is
                    // added.
                    if (!okPressed.HasValue || !okPressed.Value)
                    {
                        return false;
                    }
                }
            }

            // Unlike the Advanced path, this task set is flagged with RemoveAfterWiping.
            taskSet.ScheduleViewModel.RemoveAfterWiping = true;

            // The finally block restores the saved culture even if the update throws. Exceptions
            // are only logged, so Start still goes on to save and close.
            CultureInfo currentCulture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                // Datagrid filename filters are translated according to selected language.
                // BCWipe.e32 expects English names, so we reset the culture to English to get proper english filter names
                CommonUtils.SetCurrentThreadUICulture(null);

                this.MainViewModel.UpdateTaskSetViewModelFrom(taskSet, false);

                this.MainViewModel.RaisePropertyChanged("TaskSetViewModels");
                this.MainViewModel.RaisePropertyChanged("TaskSetViewModelsView");
                this.MainViewModel.TaskSetViewModelsView.Refresh();
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(ex, false);
            }
            finally
            {
                CommonUtils.SetCurrentThreadUICulture(currentCulture);
            }

            // The ScrollViewer is taken two levels down in the visual tree of ListViewTaskSets.
            // The as-cast leaves it null if the template differs, and scrolling is then skipped.
            ScrollViewer scrollViewer =
                VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(this._mainWindow.ListViewTaskSets, 0),
                                          0) as
                ScrollViewer;
            if (scrollViewer != null)
            {
                scrollViewer.ScrollToVerticalOffset(0);
            }

            // The finally block makes the window close even if saving throws. The exception still
            // propagates after Close.
            try
            {
                this.MainViewModel.SelectedTaskSetViewModel = taskSet;

                this.MainViewModel.CommandSaveSelectedTaskSet.Execute(null);
            }
            finally
            {
                Close();
            }

            return true;
        }

        #region Event handlers

        private void ButtonAdvanced_Click(object sender, RoutedEventArgs e)
        {
            OpenAdvancedWindow();
        }

        private void TheWindowWipeLocalHistory_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void ButtonStart_Click(object sender, RoutedEventArgs e)
        {
            Start();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Opens Explorer at the folder of the selected sub-element. The same English-culture swap
        /// is restored in the finally block, and any exception, including one from having no
        /// selected item, is logged.
        /// </summary>
        private void MenuItemViewSubElement_Click(object sender, RoutedEventArgs e)
        {
            CultureInfo currentCulture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                CommonUtils.SetCurrentThreadUICulture(null);

                TreeViewSubElementViewModel subElement = this.DataGridSubElements.SelectedItem as TreeViewSubElementViewModel;
                // A trailing wildcard is trimmed first. "C:\Temp\*" becomes "C:\Temp\", and
                // GetDirectoryName then gives "C:\Temp".
                string path = Path.GetDirectoryName(subElement.Name.TrimEnd('*'));
                // An empty directory means the entry has no file path, so the first Details entry
                // is used, if there is one.
                if (String.IsNullOrEmpty(path))
                {
                    // Registry
                    if (!subElement.HasDetails)
                    {
                        return;
                    }
                    path = subElement.Details[0];
                }
                if (!PathUtils.IsAbsolutePath(path))
                {
                    return;
                }
                if (!Directory.Exists(path))
                {
                    // Falls back to the nearest parent folder that exists on disk.
                    path = PathUtils.GetFirstExistingParentDirectory(path);
                }
                // Paths containing a quote are skipped, because the path is wrapped in quotes on
                // the command line.
                if (null != path && path.IndexOf('"') < 0)
                {
                    PathUtils.ExecuteCommandLine("explorer \"" + path + "\"", "");
                    Thread.Sleep(200);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(ex, false);
            }
            finally
            {
                CommonUtils.SetCurrentThreadUICulture(currentCulture);
            }
        }

        /// <summary>
        /// Writes the checkbox state to the bound sub-element, treating an indeterminate (null)
        /// state as unchecked. It then refreshes the estimated time display.
        /// </summary>
        private void CheckBoxChecked_Click(object sender, RoutedEventArgs e)
        {
            ((sender as CheckBox).DataContext as TreeViewSubElementViewModel).IsChecked = (sender as CheckBox).IsChecked.HasValue && (sender as CheckBox).IsChecked.Value;
            this.ViewModel.RaisePropertyChanged("EstimatedTimeDisplay");
        }
        #endregion
    }
}
