/*
 * Builds the WPF view models for wiping task sets from the data-layer task sets held by the main
 * view model's model, and fills new or shortcut-created task sets with default schedules and
 * options. A stored task set is usually laid over a blank template: CreateOriginalTaskSetViewModel
 * builds that template from the user's history task set with every task turned off and unchecked.
 * CreateActualTaskSetViewModel builds a second view model straight from the stored set, and its
 * task children are then merged into the template. CreateActualTaskSetViewModel maps each
 * data-layer task to a child view model by task type. Services are looked up in SimpleIoc's
 * default container each time they are used, and several steps go through the application
 * dispatcher's synchronous Invoke so that they run on the UI thread.
 */
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;
using static Jalsalio.UI.BCWipe.Shared.BCWipe.View.BCWipe8Window;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Search;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Shortcuts;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Task;
using Jalsalio.UI.Resources.Strings.Localization;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows.Diagnostics;
using Jalsalio.UI.UserControls.ViewModel;
using Jalsalio.UI.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using DalTask = Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks.Task;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel
{
    public class TaskSetUtils
    {
        /// <summary>
        /// Looked up in the SimpleIoc default container on every access, so it always returns
        /// whatever instance is registered at the time of the call.
        /// </summary>
        private static DisplayString DisplayString
        {
            get
            {
                return SimpleIoc.Default.GetInstance<DisplayString>();
            }
        }
        /// <summary>
        /// Looked up the same way; most methods below use it for the computer state, fresh
        /// view-model ids, app settings and the master drive list.
        /// </summary>
        private static BCWipeMainViewModel MainViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<BCWipeMainViewModel>();
            }
        }

        /// <summary>
        /// Builds the view model for a stored task set. If the user has a history task set, the
        /// result is its blank template with the stored set's values copied on top. Otherwise the
        /// view model is built directly from the stored set. Returns null when the owning user
        /// cannot be resolved, or when an exception happens after the application has exited; any
        /// other exception is rethrown wrapped.
        /// </summary>
        public static TaskSetViewModel CreateTaskSetViewModel(TaskSet taskSet, string userId = null)
        {
            // Saved so that the finally block can put back the thread's UI culture on every exit
            // path.
            var currentSysCulture = Thread.CurrentThread.CurrentUICulture;

            try
            {
                // Task set names in VM are localized according to system culture
                Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);

                // Assigned inside the dispatcher delegate; Invoke is synchronous, so the value is
                // ready when it returns.
                TaskSetViewModel resultTaskSetVM = null;
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                delegate(){ resultTaskSetVM = CreateOriginalTaskSetViewModel(userId); }));

                // A null template means the user has no history task set, and the else branch
                // builds the view model from the stored set alone.
                if (resultTaskSetVM != null)
                {
                    // syncing data changed from NavigationLink
                    resultTaskSetVM.Id = taskSet.Id;
                    resultTaskSetVM.AssignedDate = taskSet.AssignedDate;
                    // Only a non-null DisplayName replaces the template name; OriginalName then
                    // copies whichever name is kept.
                    if (taskSet.DisplayName != null)
                    {
                        resultTaskSetVM.Name = taskSet.DisplayName;
                    }
                    resultTaskSetVM.OriginalName = resultTaskSetVM.Name;
                    // Missing size and file count become 0.
                    resultTaskSetVM.Size = taskSet.Size ?? 0;
                    // The modulo changes only the value int.MaxValue, which becomes 0; every other
                    // int, negatives included, passes through unchanged.
                    resultTaskSetVM.FilesCount = ((int)(taskSet.FilesCount ?? 0)) % int.MaxValue;
                    // Without stored options, a default options view model bound to this task set
                    // is used instead.
                    resultTaskSetVM.OptionsViewModel = taskSet.Options != null ?
                        new TaskSetOptionsViewModel(taskSet.Options, resultTaskSetVM) : new TaskSetOptionsViewModel(resultTaskSetVM);
                    resultTaskSetVM.ScheduleViewModel = taskSet.Schedule != null ?
                        new ScheduleViewModel(taskSet.Schedule, resultTaskSetVM, null) : new ScheduleViewModel(resultTaskSetVM, null);
                    // The schedule gets a fresh id from the main view model's counter.
                    resultTaskSetVM.ScheduleViewModel.ViewModelId = MainViewModel.GetNewViewModelId();
                    if (taskSet.Schedule != null)
                    {
                        resultTaskSetVM.NextExecutionTime = taskSet.Schedule.NextExecutionTime;
                        // Read only after NextExecutionTime has been assigned, so the fixed text
                        // follows the stored schedule and not the template's.
                        resultTaskSetVM.NextExecutionTimeFixed = resultTaskSetVM.NextExecutionTimeDisplay;
                    }
                    // Tasks are merged only when the stored set has any; with none, the template's
                    // children stay turned off.
                    if (taskSet.Tasks != null && taskSet.Tasks.Count > 0)
                    {
                        User taskSetUser = null;

                        // The owner is the Parent when that is a User; a Parent of another type
                        // gives null through the as cast. Without a Parent, the current user is
                        // used. A null owner makes the method return null, and the finally block
                        // still restores the culture.
                        if (taskSet.Parent != null)
                        {
                            taskSetUser = taskSet.Parent as User;
                        }
                        else
                        {
                            taskSetUser = MainViewModel.Model.ComputerState.CurrentUser;
                        }

                        if (taskSetUser == null)
                        {
                            return null;
                        }

                        TaskSetViewModel actualTaskSetVM = null;

                        // This second view model is used only as a source for the merges below.
                        // The owner's id is passed as originalUserId.
                        Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                delegate(){ actualTaskSetVM = CreateActualTaskSetViewModel(taskSet.Id, null, true, userId, taskSetUser.Id); }));

                        // History tasks are merged first, then the delete-with-wiping entries,
                        // then the physical disk volumes. Each of these writes into the template's
                        // existing children.
                        HistoryUtils.AddTaskSetHistoryTasksViewModels(resultTaskSetVM, actualTaskSetVM);
                        AddTaskSetDeleteWithWipingTaskViewModel(resultTaskSetVM, actualTaskSetVM);

                        resultTaskSetVM.PhysicalDiskVolumesViewModel.UpdateFrom(actualTaskSetVM.PhysicalDiskVolumesViewModel, false);
                    }

                    // Status is set on the UI thread, while StatusDisplay just below is set on the
                    // calling thread.
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                delegate(){ resultTaskSetVM.Status = taskSet.Status; }));

                    // Gives the localized last-status text, a space, and the last status time in
                    // the "g" format. When there is no time, the text ends with a trailing space.
                    resultTaskSetVM.StatusDisplay = DisplayString.GetLocalizedSingleString(taskSet.LastStatusStatusString) + " " +
                        (taskSet.LastStatusDateTime.HasValue ? taskSet.LastStatusDateTime.Value.ToString("g") : string.Empty);
                }
                else
                {
                    // Fallback path: the view model comes entirely from the stored set, with no
                    // originalUserId.
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                delegate(){ resultTaskSetVM = CreateActualTaskSetViewModel(taskSet.Id, null, true, userId); }));
                    resultTaskSetVM.OptionsViewModel = taskSet.Options != null ?
                        new TaskSetOptionsViewModel(taskSet.Options, resultTaskSetVM) : new TaskSetOptionsViewModel(resultTaskSetVM);
                    // Unlike the template branch, this always uses the three-argument constructor,
                    // even when Schedule is null.
                    resultTaskSetVM.ScheduleViewModel = new ScheduleViewModel(taskSet.Schedule, resultTaskSetVM, null);
                    if (taskSet.Schedule != null)
                    {
                        resultTaskSetVM.NextExecutionTime = taskSet.Schedule.NextExecutionTime;
                    }
                    else
                    {
                        // A set without a schedule is shown as run as soon as possible. The change
                        // notifications are raised by hand so that bound views refresh IsAsap and
                        // both next-execution texts.
                        resultTaskSetVM.ScheduleViewModel.IsAsap = true;
                        resultTaskSetVM.ScheduleViewModel.RaisePropertyChanged("IsAsap");
                        resultTaskSetVM.RaisePropertyChanged("NextExecutionTimeDisplay");
                        resultTaskSetVM.RaisePropertyChanged("NextExecutionTimeFixed");
                    }
                }

                // Progress and its display text are updated together on the UI thread.
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                delegate()
                {
                    resultTaskSetVM.ProgressPercent = taskSet.MetaPercent;
                    resultTaskSetVM.RaisePropertyChanged("ProgressPercent");
                    resultTaskSetVM.RaisePropertyChanged("ProgressPercentDisplay");
                }));

                // Marked initialized only after every part above has been set, on both branches.
                resultTaskSetVM.IsDataInitialized = true;
                return resultTaskSetVM;
            }
            catch (Exception ex)
            {
                // Every failure is logged first. A null Application.Current means the app has shut
                // down, and null is returned. Otherwise the error is rethrown as an
                // InvalidOperationException that names the task set id and keeps the original
                // exception as its inner exception.
                DebugLogger.Instance.Log(ex);

                // Application is not running
                if (Application.Current == null)
                {
                    DebugLogger.Instance.Log("Application has already exited");

                    return null;
                }
                throw new InvalidOperationException(
                    string.Format("View model cannot be created from the current task set ID={0} state", taskSet.Id), ex);
            }
            finally
            {
                // Runs on every exit, including the early null returns inside the try block.
                Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(currentSysCulture);
            }
        }

        /// <summary>
        /// Builds a task set view model directly from data-layer data. The task set is ts when it
        /// is given; otherwise it is looked up by taskSetId on the user. Returns null when the user
        /// or the task set cannot be found. Every task in the set becomes a turned-on child view
        /// model matching its type. Delete-with-wiping and physical-disk children are always
        /// present afterwards.
        /// </summary>
        public static TaskSetViewModel CreateActualTaskSetViewModel(long taskSetId, TaskSet ts, bool addToViewModels = false, string userId = null, string originalUserId = null)
        {
            TaskSetViewModel resultTaskSetVM = null;

            var computerState = MainViewModel.Model;

            User user = null;
            // A null userId selects the current user of the computer state.
            if (userId == null)
            {
                user = computerState.ComputerState.CurrentUser;
            }
            else
            {
                user = computerState.ComputerState.GetUser(userId);
            }

            if (user == null)
            {
                resultTaskSetVM = null;
                return resultTaskSetVM;
            }

            User originalUser = null;
            if (originalUserId == null)
            {
                originalUser = computerState.ComputerState.CurrentUser;
            }
            else
            {
                originalUser = computerState.ComputerState.GetUser(originalUserId);
            }

            TaskSet taskSet = ts;
            // A ts argument takes precedence; taskSetId is used only when ts is null.
            if (taskSet == null)
            {
                taskSet = user.GetTaskSet(taskSetId);
            }

            if (taskSet != null)
            {
                string taskSetUserDisplay = string.Empty;

                // The owner label is the current Windows user's name when the user's id equals the
                // current user SID. The literal ids "Local" and "System" get localized labels, and
                // any other user shows the raw userId argument.
                if (user.Id == UserIdentities.GetCurrentUserSID())
                {
                    taskSetUserDisplay = UserIdentities.GetCurrentUserName();
                }
                else if (user.Id == "Local")
                {
                    taskSetUserDisplay = DisplayString.LocalUser;
                }
                else if (user.Id == "System")
                {
                    taskSetUserDisplay = DisplayString.SystemUser;
                }
                else
                {
                    taskSetUserDisplay = userId;
                }

                // StatusDisplay uses the last-status text and time only when LastStatusDisplay is
                // non-null; otherwise it uses the default text for the status. IsOfCurrentUser is
                // true when no userId was passed, when there is no current user, or when the ids
                // match after ToUpper. For example, "s-1-5-21" and "S-1-5-21" both become
                // "S-1-5-21" and match.
                resultTaskSetVM = new TaskSetViewModel
                {
                    Id = taskSet.Id,
                    Name = taskSet.DisplayName,
                    OriginalName = taskSet.DisplayName,
                    UserDisplay = taskSetUserDisplay,
                    UserSID = user.Id,
                    Status = taskSet.Status,
                    StatusDisplay = taskSet.LastStatusDisplay != null ? DisplayString.GetLocalizedSingleString(taskSet.LastStatusStatusString) + " " + (taskSet.LastStatusDateTime.HasValue ? taskSet.LastStatusDateTime.Value.ToString("g") : string.Empty): TaskSetViewModel.GetTaskSetStatusDisplayDefault(taskSet.Status),
                    Size = taskSet.Size ?? 0,
                    FilesCount = ((int)(taskSet.FilesCount ?? 0)) % int.MaxValue,
                    IsOfCurrentUser = (userId == null || computerState.ComputerState.CurrentUser == null || user.Id.ToUpper() == computerState.ComputerState.CurrentUser.Id.ToUpper()),
                };

                var tsVM = resultTaskSetVM;

                if (taskSet.Schedule != null)
                {
                    // Without a schedule, NextExecutionTimeFixed is left unset.
                    tsVM.NextExecutionTimeFixed = taskSet.Schedule.NextExecutionTime.ToString("g");
                }

                // The constructor may receive null Options. The scheme name is then always set
                // explicitly, falling back to the default scheme when the options or their scheme
                // name are null.
                tsVM.OptionsViewModel = new TaskSetOptionsViewModel(taskSet.Options, tsVM);

                if (taskSet.Options != null)
                {
                    if (taskSet.Options.WipeSchemeName != null)
                    {
                        tsVM.OptionsViewModel.SelectedWipingSchemeName = taskSet.Options.WipeSchemeName;
                    }
                    else
                    {
                        tsVM.OptionsViewModel.SelectedWipingSchemeName = AppSettingsViewModel.WipingSchemeNameDefault;
                    }
                }
                else
                {
                    tsVM.OptionsViewModel.SelectedWipingSchemeName = AppSettingsViewModel.WipingSchemeNameDefault;
                }

                // Each task replaces the child of its type, so a later task of the same type
                // overwrites an earlier one; types without a case are ignored.
                foreach (DalTask t in taskSet.Tasks)
                {
                    switch (t.Type)
                    {
                        case DalTask.TaskType.WipeLocalHistory:
                            tsVM.LocalHistoryViewModel = HistoryUtils.CreateHistoryTaskViewModel(t, tsVM);
                            tsVM.LocalHistoryViewModel.IsTurnedOn = true;
                            break;

                        case DalTask.TaskType.WipeInternetHistory:
                            tsVM.InternetHistoryViewModel = HistoryUtils.CreateHistoryTaskViewModel(t, tsVM);
                            tsVM.InternetHistoryViewModel.IsTurnedOn = true;
                            // Each internet-history sub-element is checked exactly when it has
                            // details, and is marked as not a leaf.
                            foreach (var element in tsVM.InternetHistoryViewModel.Elements)
                            {
                                foreach (var subElement in element.SubElements)
                                {
                                    subElement.IsChecked = subElement.HasDetails;
                                    subElement.IsLeaf = false;
                                }
                            }
                            break;

                        case DalTask.TaskType.DeleteWithWiping:
                            tsVM.DeleteWithWipingViewModel = CreateFilesTaskViewModel(t, tsVM);
                            tsVM.DeleteWithWipingViewModel.TaskType = DalTask.TaskType.DeleteWithWiping;
                            tsVM.DeleteWithWipingViewModel.IsTurnedOn = true;
                            break;

                        case DalTask.TaskType.WipeFreeSpace:
                            tsVM.WipeFreeSpaceViewModel = HistoryUtils.CreateVolumesHistoryTaskViewModel(t, tsVM);
                            tsVM.WipeFreeSpaceViewModel.IsTurnedOn = true;

                            // Must come after the free-space child is assigned, because the main
                            // view model synchronizes that child's sub-elements from the task
                            // set's options.
                            MainViewModel.SynchronizeWFSSubElementsFromOptions(tsVM);
                            break;

                        case DalTask.TaskType.PhysicalDiskVolumes:
                            {
                                // When Elements is null, the list stays empty but non-null.
                                // CreatePhysicalDiskTaskViewModel then marks every remaining disk
                                // with the error suffix, because none is listed.
                                IList<string> elementIds = new List<string>();
                                if (t.Elements != null)
                                {
                                    foreach (TaskElement te in t.Elements)
                                    {
                                        elementIds.Add(te.Id);
                                    }
                                }
                                AddPhysicalDiskTaskViewModel(tsVM, elementIds, t.DisplayName);
                                tsVM.PhysicalDiskVolumesViewModel.IsTurnedOn = true;
                                // Removes only the first element whose id is not in the task's
                                // list. Any other unlisted disks stay and keep the error suffix.
                                tsVM.PhysicalDiskVolumesViewModel.CustomRecordsTreeViewModel.Elements.Remove(tsVM.PhysicalDiskVolumesViewModel.CustomRecordsTreeViewModel.Elements.FirstOrDefault((TreeViewElementViewModel e) => !elementIds.Contains(e.Id)));
                                // This replaces the options view model assigned from the stored
                                // options above with recent or shortcut options, then turns off
                                // the four physical-disk switches.
                                InitializeShortcutOptionsPhysicalDisk(tsVM);
                            }
                            break;

                        default:
                            break;
                    }
                }

                // A set without a delete-with-wiping task still gets an empty, turned-off child.
                // AddTaskSetDeleteWithWipingTaskViewModel and CreateOriginalTaskSetViewModel both
                // read this child without a null check.
                if (tsVM.DeleteWithWipingViewModel == null)
                {
                    tsVM.DeleteWithWipingViewModel = CreateEmptyFilesTaskViewModel(DalTask.TaskType.DeleteWithWiping);
                    tsVM.DeleteWithWipingViewModel.TaskSetViewModel = tsVM;
                    tsVM.DeleteWithWipingViewModel.TaskType = DalTask.TaskType.DeleteWithWiping;
                    tsVM.DeleteWithWipingViewModel.IsTurnedOn = false;
                }

                // With no physical disk task, the child is built from a null list, so no disk gets
                // the error suffix. As above, the options are replaced by shortcut options.
                if (tsVM.PhysicalDiskVolumesViewModel == null)
                {
                    AddPhysicalDiskTaskViewModel(tsVM, null, string.Empty);
                    InitializeShortcutOptionsPhysicalDisk(tsVM);
                }
            }

            return resultTaskSetVM;
        }

        /// <summary>
        /// Applies the shortcut options, then the free-space switches: skipped list on, directory
        /// slack on, file slack off, MFT records on.
        /// </summary>
        public static void InitializeShortcutOptionsWipeFreeSpace(TaskSetViewModel taskSetViewModel)
        {
            InitializeShortcutOptions(taskSetViewModel);
            taskSetViewModel.OptionsViewModel.SetUseSkippedList(true);
            taskSetViewModel.OptionsViewModel.SetWipeDirectorySlacks(true);
            taskSetViewModel.OptionsViewModel.SetWipeFileSlacks(false);
            taskSetViewModel.OptionsViewModel.SetWipeNtfsMftRecords(true);
        }

        /// <summary>
        /// Applies the shortcut options, then turns off all four switches that the free-space
        /// variant sets.
        /// </summary>
        public static void InitializeShortcutOptionsPhysicalDisk(TaskSetViewModel taskSetViewModel)
        {
            InitializeShortcutOptions(taskSetViewModel);
            taskSetViewModel.OptionsViewModel.SetUseSkippedList(false);
            taskSetViewModel.OptionsViewModel.SetWipeDirectorySlacks(false);
            taskSetViewModel.OptionsViewModel.SetWipeFileSlacks(false);
            taskSetViewModel.OptionsViewModel.SetWipeNtfsMftRecords(false);
        }

        /// <summary>
        /// TaskSetViewModels
        /// </summary>
        /// <param name="userId">The userId whose TaskSetUserHistory is taken as a template</param>
        /// <returns>TaskSetViewModel</returns>
        public static TaskSetViewModel CreateTaskSetViewModel(string userId = null)
        {
            // Creates a new, unsaved task set from the user's history template. The fresh id is
            // taken before the template is built. A null userId means the current user, so a
            // current user must exist. Returns null when the user has no history task set.
            var computerState = MainViewModel.Model;
            long newViewModelId = MainViewModel.GetNewViewModelId();

            if (userId == null)
            {
                userId = computerState.ComputerState.CurrentUser.Id;
            }

            TaskSetViewModel tsVM = CreateOriginalTaskSetViewModel(userId);
            if (tsVM == null)
            {
                return null;
            }

            // The same fresh counter value serves as both the task set Id and the ViewModelId.
            tsVM.Id = tsVM.ViewModelId = newViewModelId;

            tsVM.Name = string.Empty;

            // The template's schedule and options are discarded. The options are reset to their
            // defaults, with the skipped list on and the default wiping scheme.
            tsVM.ScheduleViewModel = new ScheduleViewModel(tsVM, null);

            tsVM.OptionsViewModel = new TaskSetOptionsViewModel(tsVM);
            tsVM.OptionsViewModel.UseSkippedList = true;
            tsVM.OptionsViewModel.SelectedWipingSchemeName = AppSettingsViewModel.WipingSchemeNameDefault;

            return tsVM;
        }

        /// <summary>
        /// Creates an empty file search view model for a user.
        /// </summary>
        public static FileSearchViewModel CreateFileSearchViewModel(string userId = null, TaskManagerServiceModel serviceModel = null)
        {
            // When a serviceModel is passed, this fixed id is used and the main view model's
            // counter is left untouched. Otherwise both the model and a fresh id come from the
            // main view model.
            long newViewModelId = 1021L;
            if(serviceModel == null)
            {
                serviceModel = MainViewModel.Model;
                newViewModelId = MainViewModel.GetNewViewModelId();
            }

            if (userId == null)
            {
                userId = serviceModel.ComputerState.CurrentUser.Id;
            }

            FileSearchViewModel fsVM = new FileSearchViewModel();
            fsVM.Id = fsVM.ViewModelId = newViewModelId;
            fsVM.Name = string.Empty;
            fsVM.UserSID = userId;

            return fsVM;
        }

        /// <summary>
        /// Creates instance of FilesTaskViewModel from Task instance, which DOES NOT contain these viewModel specific attributes: InitializeFilesGridView, AssignNewFilesEntry, AddFileEntry, RemoveFile, RemoveSelectedFilesEntries
        /// </summary>
        /// <param name="task">The Task object from which new FilesTaskViewModel will be constructed</param>
        /// <returns>new FilesTaskViewModel object</returns>
        public static FilesTaskViewModel CreateFilesTaskViewModel(DalTask task, TaskSetViewModel taskSetViewModel = null)
        {
            // Each element becomes one FilesEntry, labelled with its DisplayName or with its Id
            // when DisplayName is null, and keeping its Id and Checked state. Only the first Files
            // item supplies the folder, includes and excludes; any further items are ignored.
            ElementsTask taskElements = new ElementsTask(task);
            FilesTaskViewModel filesTaskViewModel = new FilesTaskViewModel()
            {
                TaskType = task.Type
            };

            // Stays null when the caller passes no task set.
            filesTaskViewModel.TaskSetViewModel = taskSetViewModel;
            if (taskElements.Elements != null && taskElements.Elements.Count > 0)
            {
                foreach (TaskElement element in taskElements.Elements)
                {
                    FilesEntry filesEntry = new FilesEntry(element.DisplayName != null ? element.DisplayName: element.Id) { Id = element.Id, IsChecked = element.Checked };
                    if (element.Files != null && element.Files.Count > 0)
                    {
                        filesEntry.Folder = element.Files[0].Folder;
                        if (element.Files[0].Includes != null)
                        {
                            foreach (var file in element.Files[0].Includes)
                            {
                                filesEntry.Includes.Add(file);
                            }
                        }
                        if (element.Files[0].Excludes != null)
                        {
                            foreach (var file in element.Files[0].Excludes)
                            {
                                filesEntry.Excludes.Add(file);
                            }
                        }
                    }
                    // Entries are added through AddFileEntry in the task's element order.
                    filesTaskViewModel.AddFileEntry(filesEntry);
                }
            }

            return filesTaskViewModel;
        }

        /// <summary>
        /// Starts from a copy of the main view model's drive list, turned off, and keeps only the
        /// drives that are checked in that list. When diskNumberStrs is given, kept drives that are
        /// missing from it are renamed with an error suffix instead of being removed.
        /// </summary>
        public static DriveElementsTaskViewModel CreatePhysicalDiskTaskViewModel(IList<string> diskNumberStrs, string userSid, string name)
        {
            var physicalDiskVM = new DriveElementsTaskViewModel();

            physicalDiskVM.UpdateFrom(MainViewModel.DriveElementsViewModel, true);
            physicalDiskVM.IsTurnedOn = false;
            physicalDiskVM.TaskType = DalTask.TaskType.PhysicalDiskVolumes;

            // Collect ids of unchecked elements
            IList<string> ssdIds = new List<string>();

            foreach (var el in physicalDiskVM.CustomRecordsTreeViewModel.Elements)
            {
                // A null (indeterminate) IsChecked counts as unchecked, so that drive is removed
                // too.
                if (el.IsChecked != null && el.IsChecked.Value)
                {
                    continue;
                }
                ssdIds.Add(el.Id);
            }

            // Removal is done in a separate pass because removing inside the loop above would
            // modify the collection while it is being enumerated.
            foreach (string nonSsdId in ssdIds)
            {
                physicalDiskVM.CustomRecordsTreeViewModel.Elements.Remove(
                physicalDiskVM.CustomRecordsTreeViewModel.Elements.FirstOrDefault(e => e.Id == nonSsdId));
            }

            if (diskNumberStrs != null)
            {
                // Marks disks that are not in the given list as erroneous
                IList<string> idsToRemove = new List<string>();
                foreach (var el in physicalDiskVM.CustomRecordsTreeViewModel.Elements)
                {
                    if (!diskNumberStrs.Contains(el.Id))
                    {
                        idsToRemove.Add(el.Id);
                    }
                }

                // For example, with the list ["1"] and remaining drive ids "0" and "1", only drive
                // "0" is renamed, to its old name followed by " [", the localized error text and
                // "]".
                IList<TreeViewElementViewModel> elToRemove = new List<TreeViewElementViewModel>(physicalDiskVM.CustomRecordsTreeViewModel.Elements.Where(
                         el => idsToRemove.Contains(el.Id)));

                foreach (var el in elToRemove)
                {
                    el.Name = el.Name + " [" + DisplayString.Error + "]";
                }
            }

            return physicalDiskVM;
        }

        /// <summary>
        /// Replaces the task set's physical-disk child and returns the same task set. Every kept
        /// drive gets a new SSD icon image and tooltip. The tooltip needs the registered
        /// DisplayString to be a DisplayStringBCWipe8; with any other type, the as cast gives null
        /// and the property access throws.
        /// </summary>
        public static TaskSetViewModel AddPhysicalDiskTaskViewModel(TaskSetViewModel taskSetViewModel, IList<string> diskNumberStrs, string name)
        {
            taskSetViewModel.PhysicalDiskVolumesViewModel = CreatePhysicalDiskTaskViewModel(diskNumberStrs, taskSetViewModel.UserSID, name);

            if (taskSetViewModel.PhysicalDiskVolumesViewModel == null)
            {
                return null;   
            }

            foreach (var el in taskSetViewModel.PhysicalDiskVolumesViewModel.CustomRecordsTreeViewModel.Elements)
            {
                el.Icon = new BitmapImage(new Uri(ImagePaths.SsdIcon));
                el.IconTooltip = (DisplayString as DisplayStringBCWipe8).Ssd;
            }


            taskSetViewModel.PhysicalDiskVolumesViewModel.TaskType = DalTask.TaskType.PhysicalDiskVolumes;

            return taskSetViewModel;
        }

        /// <summary>
        /// Creates instance of TaskSetViewModel of running TaskSet, whose element properties are assigned
        /// with information about elements of current user history TaskSetViewModel
        /// </summary>
        /// <returns>new TaskSetViewModel object</returns>
        public static TaskSetViewModel CreateOriginalTaskSetViewModel(string userId)
        {
            // The user must exist, because the result of GetUser is dereferenced directly. The
            // history set is built with addToViewModels false.
            User user = MainViewModel.Model.ComputerState.GetUser(userId);
            TaskSet tsUserHistory = user.TaskSetUserHistory;
            if (tsUserHistory == null)
            {
                return null;
            }

            TaskSetViewModel tsVM = null;

            tsVM = CreateActualTaskSetViewModel(tsUserHistory.Id, tsUserHistory, false, userId);

            // The Task history already has it's TaskSetViewModels created (from last creation of all TaskSets),
            // we need to reassign the new info and assign the new ones to the inherited History TaskSet
            tsVM.UserSID = userId;
            if (user.Id == UserIdentities.GetCurrentUserSID())
            {
                tsVM.UserDisplay = UserIdentities.GetCurrentUserName();
            }
            else if (user.Id == "Local")
            {
                tsVM.UserDisplay = DisplayString.LocalUser;
            }
            else if (user.Id == "System")
            {
                tsVM.UserDisplay = DisplayString.SystemUser;
            }
            else
            {
                tsVM.UserDisplay = userId;
            }

            // All five children are dereferenced here. The delete-with-wiping and physical-disk
            // children always exist; the local history, internet history and free-space children
            // must come from tasks in the history set.
            tsVM.LocalHistoryViewModel.IsTurnedOn = false;
            tsVM.InternetHistoryViewModel.IsTurnedOn = false;
            tsVM.DeleteWithWipingViewModel.IsTurnedOn = false;
            tsVM.WipeFreeSpaceViewModel.IsTurnedOn = false;
            tsVM.PhysicalDiskVolumesViewModel.IsTurnedOn = false;

            // Clears every element and sub-element of both history trees, so the template starts
            // with nothing selected.
            foreach (TreeViewElementViewModel el in tsVM.LocalHistoryViewModel.RecordsTreeViewModel.Elements)
            {
                el.IsChecked = false;
                foreach (TreeViewSubElementViewModel sel in el.SubElements)
                {
                    sel.IsChecked = false;
                }
            }

            foreach (TreeViewElementViewModel el in tsVM.InternetHistoryViewModel.RecordsTreeViewModel.Elements)
            {
                el.IsChecked = false;
                foreach (TreeViewSubElementViewModel sel in el.SubElements)
                {
                    sel.IsChecked = false;
                }
            }

            // Free-space elements are cleared through IsCheckedOnly rather than IsChecked, and
            // each sub-element is then set separately.
            foreach (TreeViewElementViewModel el in tsVM.WipeFreeSpaceViewModel.RecordsTreeViewModel.Elements)
            {
                el.IsCheckedOnly = false;
                foreach (var sel in el.SubElements)
                {
                    sel.IsChecked = sel.Id == "space"; // free space id is checked, volume names are not
                }
            }

            return tsVM;
        }

        /// <summary>
        /// Creates an empty FilesTaskViewModel of the given task type
        /// </summary>
        /// <param name="taskType">The task type of the new FilesTaskViewModel</param>
        /// <returns>new FilesTaskViewModel object</returns>
        public static FilesTaskViewModel CreateEmptyFilesTaskViewModel(DalTask.TaskType taskType)
        {
            // Only DeleteWithWiping is accepted; any other type throws after the object has been
            // built, so it is never returned.
            FilesTaskViewModel filesTaskViewModel = new FilesTaskViewModel()
            {
                IsTurnedOn = false,
                TaskType = taskType
            };

            if (taskType != DalTask.TaskType.DeleteWithWiping)
            {
                throw new InvalidOperationException(string.Format("Task type {0} is not intended for creating files task view model.", taskType));
            }

            return filesTaskViewModel;
        }

        /// <summary>
        /// Merges the stored set's delete-with-wiping child into the template's: task type, on
        /// state, parent link and entries. An entry missing by id from the template is added as the
        /// same FilesEntry object taken from actualVM. An entry that already exists takes its Value
        /// and IsChecked. Entries only in the template are kept.
        /// </summary>
        public static void AddTaskSetDeleteWithWipingTaskViewModel(TaskSetViewModel resultVM, TaskSetViewModel actualVM)
        {
            resultVM.DeleteWithWipingViewModel.IsTurnedOn = false;

            if (resultVM.DeleteWithWipingViewModel != null)
            {
                resultVM.DeleteWithWipingViewModel.TaskType = actualVM.DeleteWithWipingViewModel.TaskType;
                resultVM.DeleteWithWipingViewModel.IsTurnedOn = actualVM.DeleteWithWipingViewModel.IsTurnedOn;
                resultVM.DeleteWithWipingViewModel.TaskSetViewModel = resultVM;
                // Raised explicitly after IsTurnedOn changes so that bindings on IsDataVisible
                // refresh.
                resultVM.DeleteWithWipingViewModel.RaisePropertyChanged("IsDataVisible");
                FilesEntry foundFilesEntry = null;
                foreach (FilesEntry actualFE in actualVM.DeleteWithWipingViewModel.FilesEntries)
                {
                    foundFilesEntry = resultVM.DeleteWithWipingViewModel.GetFilesEntry(actualFE.Id);
                    if (foundFilesEntry == null)
                    {
                        resultVM.DeleteWithWipingViewModel.AddFileEntry(actualFE);
                    }
                    else
                    {
                        foundFilesEntry.Value = actualFE.Value;
                        foundFilesEntry.IsChecked = actualFE.IsChecked;
                    }
                }
            }
        }

        /// <summary>
        /// Creates a displayed task set for a shortcut from the user's history template, returning
        /// null when there is no template. OriginalName holds the localized "task being added" text
        /// instead of the name.
        /// </summary>
        public static TaskSetViewModel CreateShortcutEmptyTaskSetViewModel(string name, string userId, TaskManagerServiceModel serviceModel = null)
        {
            TaskSetViewModel tsViewModel = CreateTaskSetViewModel(userId);
            if (tsViewModel == null)
            {
                return null;
            }
            // Name must be set before InitializeShortcutOptions, which builds the log file name
            // from it.
            tsViewModel.Name = name;
            tsViewModel.OriginalName = DisplayString.TaskBeingAdded;
            tsViewModel.IsDisplayed = true;

            InitializeShortcutSchedule(tsViewModel);
            InitializeShortcutOptions(tsViewModel);

            return tsViewModel;
        }

        /// <summary>
        /// Shortcut sets run as soon as possible and are removed after wiping; the date is only a
        /// default for when the user switches to a scheduled run.
        /// </summary>
        public static void InitializeShortcutSchedule(TaskSetViewModel taskSetViewModel)
        {
            taskSetViewModel.ScheduleViewModel.IsAsap = true;
            taskSetViewModel.ScheduleViewModel.RemoveAfterWiping = true;
            taskSetViewModel.ScheduleViewModel.DateTime = DateTime.Now.AddDays(1); // set default day to tomorrow
        }

        /// <summary>
        /// Builds options that are not linked to any task set. Last-pass verification and logging
        /// follow the app settings, and MFT records and the NTFS transaction log are always off.
        /// </summary>
        public static TaskSetOptionsViewModel CreateShortcutOptionsViewModel(bool forWipeFreeSpace)
        {
            TaskSetOptionsViewModel tsoVM = new TaskSetOptionsViewModel();
            // default options value

            tsoVM.VerifyLastPass = MainViewModel.AppSettingsViewModel.VerifyLastPassShortcut;
            tsoVM.WipeNtfsMftRecords = false;
            tsoVM.WipeNtfsTransactionLogFile = false;
            tsoVM.WriteLog = MainViewModel.AppSettingsViewModel.WriteLogFilesByDefault;
            // For example, true turns on both slack switches and the skipped list; false turns all
            // three off.
            if (forWipeFreeSpace)
            {
                tsoVM.SetWipeDirectorySlacks(true);
                tsoVM.SetWipeFileSlacks(true);
                tsoVM.UseSkippedList = true;
            }
            else
            {
                tsoVM.SetWipeDirectorySlacks(false);
                tsoVM.SetWipeFileSlacks(false);
                tsoVM.UseSkippedList = false;
            }

            // The shortcut scheme from app settings is used when set; otherwise the default
            // scheme.
            if (MainViewModel.AppSettingsViewModel.WipingSchemeNameShortcut != null)
            {
                tsoVM.SelectedWipingSchemeName = MainViewModel.AppSettingsViewModel.WipingSchemeNameShortcut;
            }
            else
            {
                tsoVM.SelectedWipingSchemeName = AppSettingsViewModel.WipingSchemeNameDefault;
            }

            return tsoVM;
        }

        /// <summary>
        /// Replaces the task set's options view model, sets its log file path, and notifies the
        /// estimated time display.
        /// </summary>
        public static void InitializeShortcutOptions(TaskSetViewModel taskSetViewModel)
        {
            // A copy of the most recent wiping options is used when present, but the scheme is
            // always reset to the shortcut scheme, or the default when none is set.
            Recent recent = SimpleIoc.Default.GetInstance<Recent>();

            // The recent options are copied into a new options view model rather than shared.
            if (recent.WipingOptions != null)
            {
                taskSetViewModel.OptionsViewModel = new TaskSetOptionsViewModel();
                taskSetViewModel.OptionsViewModel.UpdateFrom(recent.WipingOptions);
                if (MainViewModel.AppSettingsViewModel.WipingSchemeNameShortcut != null)
                {
                    taskSetViewModel.OptionsViewModel.SelectedWipingSchemeName = MainViewModel.AppSettingsViewModel.WipingSchemeNameShortcut;
                }
                else
                {
                    taskSetViewModel.OptionsViewModel.SelectedWipingSchemeName = AppSettingsViewModel.WipingSchemeNameDefault;
                }
            }
            else
            {
                taskSetViewModel.OptionsViewModel = CreateShortcutOptionsViewModel(false);
            }

            // Requires a non-null Name. Characters that are invalid in file names are dropped by
            // splitting on them and joining the parts. For example, the name "a/b:c" becomes
            // "abc.log" inside the recent log directory.
            if (!string.IsNullOrEmpty(recent.TaskSetLogDirectoryPath))
            {
                taskSetViewModel.OptionsViewModel.LogFilePath = System.IO.Path.Combine(recent.TaskSetLogDirectoryPath, string.Concat(taskSetViewModel.Name.Split(System.IO.Path.GetInvalidFileNameChars())) + ".log");
            }
            else
            {
                // The options are linked back to the task set before AssignLogFile is called.
                taskSetViewModel.OptionsViewModel.TaskSetViewModel = taskSetViewModel;
                taskSetViewModel.OptionsViewModel.AssignLogFile();
            }

            // Raised because the options that the estimate depends on have just been replaced.
            taskSetViewModel.RaisePropertyChanged("EstimatedTimeDisplay");
        }

        /// <summary>
        /// Builds a shortcut task set from the selected history elements. It first clears all
        /// free-space elements, then turns on the matching child for each visible element and
        /// checks it. Shortcuts that cannot be found are logged and skipped, as are task types
        /// other than local history, internet history and free space.
        /// </summary>
        public static TaskSetViewModel CreateHistoryShortcutTaskSetViewModel(HistoryShortcutViewModel historyShortcutViewModel, string name, string userId, TaskManagerServiceModel serviceModel = null)
        {
            TaskSetViewModel tsViewModel = CreateShortcutEmptyTaskSetViewModel(name, userId, serviceModel);
            if (tsViewModel == null)
            {
                return null;
            }

            foreach (TreeViewElementViewModel el in tsViewModel.WipeFreeSpaceViewModel.Elements)
            {
                el.IsChecked = false;
                el.IsCheckedOnly = false;
            }

            if (historyShortcutViewModel.Elements != null)
            {
                foreach (TreeViewElementViewModel el in historyShortcutViewModel.VisibleTaskHistoryElements)
                {
                    // Only an explicit false skips the element; a null (indeterminate) IsChecked
                    // counts as selected.
                    if (el.IsChecked != null && !el.IsChecked.Value)
                    {
                        continue;
                    }

                    ElementsTaskViewModel elementsTaskViewModel = null;

                    HistoryShortcutViewModel foundHistoryShortcutViewModel = historyShortcutViewModel.GetShortcut(el.Id);
                    if (foundHistoryShortcutViewModel != null)
                    {
                        switch (foundHistoryShortcutViewModel.TaskType)
                        {
                            case DalTask.TaskType.WipeLocalHistory:
                                elementsTaskViewModel = tsViewModel.LocalHistoryViewModel;
                                break;
                            case DalTask.TaskType.WipeInternetHistory:
                                elementsTaskViewModel = tsViewModel.InternetHistoryViewModel;
                                break;
                            case DalTask.TaskType.WipeFreeSpace:
                                elementsTaskViewModel = tsViewModel.WipeFreeSpaceViewModel;
                                break;
                            // The continue moves on to the next history element, so unsupported
                            // task types change nothing.
                            default:
                                // Other tasks not supported
                                continue;
                        }

                        elementsTaskViewModel.IsTurnedOn = true;
                    }
                    else
                    {
                        DebugLogger.Instance.Log("Shortcut with id = " + el.Id + " not found");
                        continue;
                    }

                    // Matched by id in the chosen child's tree. The found element is used without
                    // a null check, so the id must exist in that tree.
                    TreeViewElementViewModel foundEl = elementsTaskViewModel.RecordsTreeViewModel.Elements.FirstOrDefault(
                        element => element.Id == el.Id);

                    // Special treatment for local history - it does not have any subelements
                    if (foundHistoryShortcutViewModel.TaskType == DalTask.TaskType.WipeLocalHistory)
                    {
                        foundEl.IsChecked = true;
                    }
                    // Special treatment for internet history - it's subelements are handled individually

                    else if (foundHistoryShortcutViewModel.TaskType == DalTask.TaskType.WipeInternetHistory)
                    {
                        // Sub-elements are matched by id and can only be turned on, never cleared.
                        // Ids that are missing from the target are ignored, and the element itself
                        // is not checked here.
                        foreach (var sel in el.SubElements)
                        {
                            TreeViewSubElementViewModel foundSel = foundEl.SubElements.FirstOrDefault(
                                subElement => subElement.Id == sel.Id);

                            if (foundSel != null)
                            {
                                if (sel.IsChecked)
                                {
                                    foundSel.IsChecked = true;
                                }
                            }
                        }
                    }
                    else if (foundHistoryShortcutViewModel.TaskType == DalTask.TaskType.WipeFreeSpace)
                    {
                        foundEl.IsChecked = true;
                    }
                }
            }

            return tsViewModel;
        }
    }
}
