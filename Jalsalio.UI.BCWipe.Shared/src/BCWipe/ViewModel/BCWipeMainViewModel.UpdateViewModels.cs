/*
 * Refreshes the main view model's derived collections and selections from the model's computer
 * state and settings. The drive tree is rebuilt by merging freshly created drive elements and
 * sorting them; the active SSD notification drive is then restored by disk number or picked from
 * the checked drives. History shortcuts are rebuilt from the current user's task sets, and wiping
 * scheme entries are reloaded from the current and local users while each job keeps its selected
 * scheme by position. Most of the work is marshalled through Application.Current's dispatcher and
 * skipped when there is no Application. Change notifications are raised after collections or
 * instances are replaced, so bound views pick up the new objects.
 */
using GalaSoft.MvvmLight;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Notifications;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Notifications;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Shortcuts;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Task;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Volume;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.UserControls.ViewModel;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows.Diagnostics;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel
{
    public partial class BCWipeMainViewModel : BaseMainViewModel, IViewModel
    {
        /// <summary>
        /// The updateUserDefinedSettings flag decides whether the user-controlled IsFlagged state
        /// is taken from the newly created elements or kept from the merged ones.
        /// </summary>
        public void UpdateViewModelsDrive(bool updateUserDefinedSettings = false)
        {
            if (SsdManagerViewModel != null)
            {
                // Invoke runs the whole update synchronously on the UI thread; when
                // Application.Current is null nothing in this method runs.
                Application.Current?.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    // Save the oldActiveSsdDrive Disk Number
                    int? oldActiveSsdDiskNumber = AppSettingsViewModel.NotificationTypeViewModels.SsdDriveActive?.DiskNumber;

                    // A new instance is created on every call, so the merge, the sorting and the
                    // SsdsView check below all act on this object, not on the previous one.
                    DriveElementsViewModel = new DriveElementsTaskViewModel();

                    if (Model.ComputerState.Drives != null)
                    {
                        // Create elements.
                        if (VolumeViewModels != null)
                        {
                            // New tree elements are built from the model's drives, using the
                            // existing volume view models.
                            IList<TreeViewElementViewModel> creatingElementViewModelsList = VolumeUtils.CreateDriveTreeViewElementViewModels(Model.ComputerState.Drives, VolumeViewModels);

                            IList<TreeViewElementViewModel> driveElementViewModelsList = null;
                            // Elements are paired by the second lambda, which matches on Id. For
                            // each pair the first lambda copies state from the freshly created
                            // element (driveElement2) onto the retained one (driveElement1).
                            driveElementViewModelsList = Collections<TreeViewElementViewModel, int>.UpdatedConcatenateComplexType(DriveElementsViewModel.CustomRecordsTreeViewModel.Elements,
                                creatingElementViewModelsList, (driveElement1, driveElement2) =>
                                {
                                    // IsFlagged reflects user choice, so it is overwritten only
                                    // when the caller asks for user-defined settings to be
                                    // refreshed.
                                    if (updateUserDefinedSettings == true)
                                    {
                                        driveElement1.IsFlagged = driveElement2.IsFlagged;
                                    }

                                    // Validity always follows the freshly computed element.
                                    driveElement1.IsValid = driveElement2.IsValid;

                                    // Sub-elements are matched by Id and only their Details are
                                    // copied. Sub-elements that exist only on driveElement2 are
                                    // not added here.
                                    foreach (TreeViewSubElementViewModel volumeSubElement1 in driveElement1.SubElements)
                                    {
                                        TreeViewSubElementViewModel volumeSubElement2 =
                                            driveElement2.SubElements.FirstOrDefault(se => se.Id == volumeSubElement1.Id);
                                        if (volumeSubElement2 != null)
                                        {
                                            volumeSubElement1.Details = volumeSubElement2.Details;
                                        }
                                    }
                                },
                                (driveElement1, driveElement2) => (driveElement1.Id == driveElement2.Id));
                            DebugLogger.Instance.Log(string.Format("driveElementViewModelsList.Count = {0}", driveElementViewModelsList.Count), DebugLogger.DebugCategory.Information);

                            // The list is cleared and refilled in ascending Tag order. For
                            // example, elements with Tags 2, 0, 1 are added as 0, 1, 2.
                            DriveElementsViewModel.CustomRecordsTreeViewModel.Elements.Clear();
                            foreach (var driveElement in driveElementViewModelsList.OrderBy(element => element.Tag).ToList())
                            {
                                DriveElementsViewModel.CustomRecordsTreeViewModel.Elements.Add(driveElement);
                            }
                            
                            // The flag getter and setter functions are bound again after the
                            // element instances have been replaced.
                            DriveElementsViewModel.UpdateElementsIsFlaggedFunctions(DriveElementsViewModel.ElementGetIsFlagged, DriveElementsViewModel.ElementSetIsFlagged);

                            // Update VolumeViewModels
                            UpdateViewModelsVolumeFromDrives();
                        }
                    }

                    // Populate SsdsView
                    if (DriveElementsViewModel.SsdsView == null)
                    {
                        // SsdsView is built only while it is null, from the elements now in the
                        // tree, and the change is announced by hand.
                        DriveElementsViewModel.InitSsdsView(DriveElementsViewModel.CustomRecordsTreeViewModel.Elements);
                        DriveElementsViewModel.RaisePropertyChanged("SsdsView");
                    }

                    NotificationTypeDriveViewModel activeSsdDriveViewModel = null;

                    // Update ssdViewModelActive
                    if (oldActiveSsdDiskNumber != null)
                    {
                        // The previously active SSD is kept if a drive with the same disk number
                        // still exists among the notification SSD drives.
                        activeSsdDriveViewModel = AppSettingsViewModel.NotificationTypeViewModels.SsdDrives.FirstOrDefault(ssd => ssd.DiskNumber == (int)oldActiveSsdDiskNumber);
                    }

                    // First use selected volumes.
                    if (activeSsdDriveViewModel == null && DriveElementsViewModel.Elements.Count() > 0)
                    {
                        // Only elements with IsChecked == true count; unchecked and indeterminate
                        // (null) elements are ignored.
                        IEnumerable<TreeViewElementViewModel> checkedDriveElements = DriveElementsViewModel.Elements.Where(e => e.IsChecked.HasValue == true && e.IsChecked.Value == true);
                        // The value -1 is used when nothing is checked. In that case the lookup
                        // below finds a drive only if one has DiskNumber -1.
                        int minSsdDiskNumber = -1;
                        if (checkedDriveElements.Count() > 0)
                        {
                            // The smallest checked Tag, cast to int, is used as the disk number.
                            // For example, checked drives with Tags 3 and 1 give 1.
                            minSsdDiskNumber = (int)checkedDriveElements.Min(element => element.Tag);
                        }
                        activeSsdDriveViewModel = AppSettingsViewModel.NotificationTypeViewModels.SsdDrives.FirstOrDefault(ssd => ssd.DiskNumber == minSsdDiskNumber);
                    }

                    // This is assigned even when no drive was found, which sets the active SSD to
                    // null.
                    AppSettingsViewModel.NotificationTypeViewModels.SsdDriveActive = activeSsdDriveViewModel;

                    // Raise Changed events
                    if (!SsdManagerViewModel.IsBeingEdited)
                    {
                        // While the SSD manager is being edited, bound views are not told about
                        // the new DriveElementsViewModel.
                        RaisePropertyChanged("DriveElementsViewModel");
                    }
                }));
            }
        }

        /// <summary>
        /// Sometimes ssd folders in Free Space wiping may be wrongly overwritten to enable feature. Use this.
        /// </summary>
        public void SynchronizeWFSSubElementsFromOptions(TaskSetViewModel taskSetVM)
        {
            // Sub-elements are only ever unchecked here, never checked. "fileSlacks" follows
            // WipeFileSlacks and "directoryNodes" follows WipeDirectorySlacks; any other Id is
            // left unchanged.
            if (taskSetVM.WipeFreeSpaceViewModel != null)
            {
                foreach (TreeViewElementViewModel elementViewModel in taskSetVM.WipeFreeSpaceViewModel.Elements)
                {
                    foreach (TreeViewSubElementViewModel subElementViewModel in elementViewModel.SubElements)
                    {
                        // With no options view model, no sub-element is changed.
                        if (taskSetVM.OptionsViewModel != null)
                        {
                            if (!taskSetVM.OptionsViewModel.WipeFileSlacks && subElementViewModel.Id == "fileSlacks")
                            {
                                subElementViewModel.IsChecked = false;
                            }
                            if (!taskSetVM.OptionsViewModel.WipeDirectorySlacks && subElementViewModel.Id == "directoryNodes")
                            {
                                subElementViewModel.IsChecked = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The collection is replaced on every call, so earlier shortcuts are dropped even when the
        /// user or the task is missing.
        /// </summary>
        public void UpdateViewModelsShortcutInternetHistory()
        {
            ShortcutInternetHistoryViewModels = new ObservableCollection<HistoryShortcutViewModel>();

            User user = Model.ComputerState.CurrentUser;
            // TaskSets is checked, but only the user history task set is read.
            if (user != null && user.TaskSets != null && user.TaskSetUserHistory != null)
            {
                // The task set is indexed by task type. If it has no internet history task, the
                // method returns before raising any notifications, and bound views are not told
                // about the new, empty collection.
                BCWipe.Model.DAL.Tasks.Task internetHistoryTask = user.TaskSetUserHistory[BCWipe.Model.DAL.Tasks.Task.TaskType.WipeInternetHistory];
                if (internetHistoryTask == null) { return; }

                ElementsTask elemenstTask = new ElementsTask(internetHistoryTask);
                if (elemenstTask.Elements != null)
                {
                    foreach (TaskElement taskElement in elemenstTask.Elements)
                    {
                        // One shortcut is made per task element, and the element's Id is kept as
                        // the Tag.
                        HistoryShortcutViewModel internetHistoryViewModel = new HistoryShortcutViewModel()
                        {
                            Name = taskElement.DisplayName,
                            Icon = HistoryUtils.GetInternetHistoryIcon(taskElement.DisplayName),
                            ActionsText = DisplayString.Wipe,
                            Tag = taskElement.Id,
                            TaskType = BCWipe.Model.DAL.Tasks.Task.TaskType.WipeInternetHistory
                        };
                        IList<TreeViewElementViewModel> elements = internetHistoryViewModel.Elements;
                        // One child element holds the statistics: Stat1 is the size and Stat2 is
                        // the file count, each 0 when the task element has no value.
                        elements.Add(new TreeViewElementViewModel()
                        {
                            IsChecked = true,
                            Stat1 = taskElement.Size ?? 0d,
                            Stat2 = taskElement.FilesCount ?? 0
                        });

                        // Each add is marshalled to the UI thread on its own. Without an
                        // Application the collection stays empty.
                        Application.Current?.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            ShortcutInternetHistoryViewModels.Add(internetHistoryViewModel);
                        }));
                    }
                    // This notification is raised only when the task has elements; the
                    // ViewBindables notifications below are raised in either case.
                    base.RaisePropertyChanged("ShortcutInternetHistoryViewModels");
                }

                // Update Shortcuts Tab
                RaisePropertyChanged("ViewBindables.ShortcutInternetHistoryViewModels");
                RaisePropertyChanged("ViewBindables.ShortcutInternetHistoryRows");
                RaisePropertyChanged("ViewBindables.ShortcutInternetHistoryTotalHeight");
            }
        }

        /// <summary>
        /// Scans the user's task sets for a local history task. Only the first task set that has
        /// one is processed, because the loop breaks after it.
        /// </summary>
        public void UpdateViewModelsShortcutLocalHistory()
        {
            ShortcutLocalHistoryViewModels = new ObservableCollection<HistoryShortcutViewModel>();

            User user = Model.ComputerState.CurrentUser;
            if (user != null && user.TaskSets != null)
            {
                foreach (TaskSet taskSet in user.TaskSets)
                {
                    BCWipe.Model.DAL.Tasks.Task localHistoryTask = taskSet[BCWipe.Model.DAL.Tasks.Task.TaskType.WipeLocalHistory];
                    if (localHistoryTask != null)
                    {
                        ElementsTask elemenstTask = new ElementsTask(localHistoryTask);

                        // Without an Application nothing is added and no notification is raised,
                        // but the loop still stops at the break below.
                        if (Application.Current != null)
                        {
                            if (elemenstTask.Elements != null)
                            {
                                // The "other" shortcut groups every non-essential element under a
                                // single entry.
                                HistoryShortcutViewModel otherViewModel = new HistoryShortcutViewModel()
                                {
                                    Id = "other",
                                    Name = DisplayString.OtherHistory,
                                    Icon = Enums.Icon.Other,
                                    ActionsText = DisplayString.Wipe
                                };
                                foreach (TaskElement taskElement in elemenstTask.Elements)
                                {
                                    HistoryShortcutViewModel localHistoryViewModel = new HistoryShortcutViewModel()
                                    {
                                        Id = taskElement.Id,
                                        Name = taskElement.DisplayName,
                                        Icon = HistoryUtils.GetLocalHistoryIcon(taskElement.DisplayName),
                                        ActionsText = DisplayString.Wipe,
                                        Tag = taskElement.Id,
                                        TaskType = BCWipe.Model.DAL.Tasks.Task.TaskType.WipeLocalHistory
                                    };

                                    // Essential elements are shown directly as their own
                                    // shortcuts; all other elements are only collected under
                                    // otherViewModel.
                                    if (HistoryShortcutViewModel.IsEssential(taskElement))
                                    {
                                        IList<TreeViewElementViewModel> elements = localHistoryViewModel.Elements;
                                        elements.Add(new TreeViewElementViewModel()
                                        {
                                            IsChecked = true,
                                            Stat1 = taskElement.Size ?? 0d,
                                            Stat2 = taskElement.FilesCount ?? 0
                                        });

                                        // Display the Essential shortcuts
                                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                        {
                                            ShortcutLocalHistoryViewModels.Add(localHistoryViewModel);
                                        }));
                                    }
                                    else
                                    {
                                        // These elements get the same single statistics child as
                                        // essential ones, so the group entry can show their sizes
                                        // and file counts.
                                        IList<TreeViewElementViewModel> elements = localHistoryViewModel.Elements;
                                        elements.Add(new TreeViewElementViewModel()
                                        {
                                            IsChecked = true,
                                            Stat1 = taskElement.Size ?? 0d,
                                            Stat2 = taskElement.FilesCount ?? 0
                                        });

                                        otherViewModel.Shortcuts.Add(localHistoryViewModel);
                                    }
                                }

                                // Raise the Other only once, after all children are added
                                if (otherViewModel.Shortcuts.Count > 1)
                                {
                                    // "Other" is added only when it holds at least two children.
                                    // With exactly one non-essential element, neither that element
                                    // nor "Other" is added to the list.
                                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                    {
                                        ShortcutLocalHistoryViewModels.Add(otherViewModel);
                                    }));
                                }
                            }

                            // Raised once after all adds, whether or not the task had elements.
                            base.RaisePropertyChanged("ShortcutLocalHistoryViewModels");
                        }
                        break; // Incorrect DAL: There should be exactly one localHistoryTask.
                    }
                }
            }
        }

        //
        // Notification Settings
        //

        public SsdManagerViewModel SsdManagerViewModel { get; set; }

        /// <summary>
        /// Returns false until AppSettingsViewModel exists. After that it is true when at least one
        /// SSD drive is known to the notification settings.
        /// </summary>
        public bool IsSsdManagerEnabled
        {
            get
            {
                if (AppSettingsViewModel == null) { return false; }
                return AppSettingsViewModel.NotificationTypeViewModels.SsdDrives.Count > 0;
            }
        }

        public bool IsSsdPresent
        {
            // Drives whose Ssd value is null count as non-SSD.
            get { return Model.ComputerState.Drives.Any(drive => drive.Ssd.HasValue == true && drive.Ssd.Value == true); }
        }

        /// <summary>
        /// If the Manager is configured on at least one SSD., and that SSD is present and indeed it is an SSD.
        /// </summary>
        public bool IsSsdManagerTurnedOn
        {
            // A notification type turns the manager on only if both hold: one of its volume paths
            // maps to a volume that is on an SSD and not invalid, and at least one trigger's
            // CheckState is true.
            get
            {
                foreach (NotificationType notificationType in Model.AppSettingsUser.NotificationTypes.VolumesOnSsd)
                {
                    bool containsVolumeOnSsd = false;
                    if (notificationType.SsdVolumePaths != null)
                    {
                        foreach (string volumePath in notificationType.SsdVolumePaths)
                        {
                            // The match is by substring: the first volume whose mount point
                            // appears anywhere in the path is taken. For example, the path
                            // "C:\data" matches mount point "C:\".
                            VolumeViewModel ssdVolumeVM = VolumeViewModels.FirstOrDefault(volumeVM => volumePath.Contains(volumeVM.MountPoint));
                            if (ssdVolumeVM != null && ssdVolumeVM.IsOnSsd && !ssdVolumeVM.IsInvalid) { containsVolumeOnSsd = true; break; }
                        }
                    }
                    if (containsVolumeOnSsd)
                    {
                        // Triggers whose CheckState is null or false do not count.
                        if (notificationType.Triggers.Any(trigger => trigger.Value.CheckState.HasValue == true && trigger.Value.CheckState.Value == true)) { return true; }
                    }
                }
                return false;
            }
        }

        //
        // Transparent Wiping
        //

        public TransparentWipingViewModel TransparentWipingViewModel { get; set; }

        /// <summary>
        /// Rebuilds the wiping scheme list, then restores each job's and transparent wiping's
        /// selection by name. The names are saved before the list is cleared because the entries
        /// are rebuilt as new objects.
        /// </summary>
        public void UpdateEntriesWipingScheme()
        {
            Application.Current?.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                try
                {
                    // Save current WipingScheme
                    IList<string> previousJobViewModelsWipingSchemeNames = new List<string>();
                    // One name is saved per job, in job order, with an empty string when a job has
                    // no options. This keeps the indices aligned with JobViewModels for the
                    // restore loop.
                    foreach (TaskSetViewModel taskSetVM in JobViewModels)
                    {
                        previousJobViewModelsWipingSchemeNames.Add(taskSetVM.OptionsViewModel == null ? string.Empty : taskSetVM.OptionsViewModel.SelectedWipingSchemeName);
                    }
                    string previousTransparentWipingSchemeName = TransparentWipingViewModel.WipingSchemeName;

                    // Refresh
                    WipingSchemeEntries.Clear();

                    // Current user schemes are loaded only when the DAL was initialized by the
                    // service, and they come first in the list.
                    if (Model.IsDalInitializedByService && Model.ComputerState.CurrentUser.WipingSchemes != null)
                    {
                        foreach (WipingScheme scheme in Model.ComputerState.CurrentUser.WipingSchemes)
                        {
                            WipingSchemeEntry entry = new WipingSchemeEntry(scheme.Name);
                            if (scheme.Passes != null)
                            {
                                foreach (string pass in scheme.Passes)
                                {
                                    entry.Passes.Add(pass);
                                }
                            }
                            WipingSchemeEntries.Add(entry);
                        }
                    }

                    // Local user schemes are appended after the current user's.
                    if (Model.ComputerState.LocalUser != null && Model.ComputerState.LocalUser.WipingSchemes != null)
                    {
                        foreach (WipingScheme scheme in Model.ComputerState.LocalUser.WipingSchemes)
                        {
                            WipingSchemeEntry entry = new WipingSchemeEntry(scheme.Name);
                            if (scheme.Passes != null)
                            {
                                foreach (string pass in scheme.Passes)
                                {
                                    entry.Passes.Add(pass);
                                }
                            }
                            WipingSchemeEntries.Add(entry);
                        }
                    }

                    // Reselect
                    TransparentWipingViewModel.WipingSchemeName = previousTransparentWipingSchemeName;
                    TransparentWipingViewModel.RaisePropertyChanged("WipingSchemeName");
                    // i pairs each job with the name saved at the same position. For example,
                    // saved names [A, B, ""] give the first job A, the second B and the third "".
                    int i = 0;
                    foreach (TaskSetViewModel taskSetVM in JobViewModels)
                    {
                        // Jobs beyond the number of saved names are not reselected.
                        if (i <= previousJobViewModelsWipingSchemeNames.Count - 1)
                        {
                            taskSetVM.OptionsViewModel?.SelectWipingSchemeEntry(previousJobViewModelsWipingSchemeNames[i]);
                            taskSetVM.OptionsViewModel?.RaisePropertyChanged("SelectedWipingSchemeName");
                            i++;
                        }
                    }
                }
                catch (Exception)
                {
                    // The exception is rethrown unchanged, so it propagates out of
                    // Dispatcher.Invoke to the caller.
                    throw;
                }
            }));
        }

        public void FinalizeUpdateTransparentWiping()
        {
            // IsReady is set and announced on the child view model before the main view model
            // announces the property.
            TransparentWipingViewModel.IsReady = true;
            TransparentWipingViewModel.RaisePropertyChanged("IsReady");

            // These are not updated otherwise.
            RaisePropertyChanged("TransparentWipingViewModel");
        }

        /// <summary>
        /// Sets the shortcut wiping scheme from the system settings. It falls back to the default
        /// name when the settings or their name are null; an empty name is used as it is.
        /// </summary>
        public void UpdateViewModelAppSettingsSystem()
        {
            BCWipe.Model.DAL.AppSettings sysSettings = Model.AppSettingsSystem;
            if (sysSettings != null && sysSettings.WipingSchemeNameShortcut != null)
            {
                AppSettingsViewModel.WipingSchemeNameShortcut = sysSettings.WipingSchemeNameShortcut;
            }
            else
            {
                AppSettingsViewModel.WipingSchemeNameShortcut = ViewModel.AppSettingsViewModel.WipingSchemeNameDefault;
            }
            // Announced on AppSettingsViewModel so that its own bindings refresh.
            AppSettingsViewModel.RaisePropertyChanged("WipingSchemeNameShortcut");
        }
    }
}
