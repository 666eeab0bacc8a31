/*
 * Holds the state of one task in a task set whose work is a list of tree elements: records in one
 * tree and custom registry keys in another. It reacts to service messages through ProcessObject:
 * TaskState messages update the task status and the complete and in-progress flags of elements and
 * sub-elements, and Progress messages update the percent. Status, ProgressPercent, the two trees
 * and CheckedItemsView are shared by these paths. CheckedItemsView is rebuilt by
 * InitCheckedItemsView, which runs when a Started state arrives and in UpdateFrom, and the
 * Finished branch walks whatever view was built last. The class also copies state from another
 * instance, estimates run time, and lists the SSD volumes the checked items touch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Data;
using GalaSoft.MvvmLight;
using Jalsalio.UI.BCWipeGUI.Model.DAL;
using Jalsalio.UI.BCWipeGUI.Model.DAL.Task;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.UserControls.ViewModel;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows;
using CommonUtils = Jalsalio.UI.Utils.CommonUtils;

namespace Jalsalio.UI.BCWipeGUI.ViewModel.Task
{
    public class ElementsTaskViewModel : GalaSoft.MvvmLight.ViewModelBase, ITaskViewModel, ITurnableOn, IRebinding
    {
        /// <summary>
        /// Marker value: UpdateFrom does not copy a source percent equal to it. The ProgressPercent
        /// setter already rejects it, because it rejects every value that is not above zero.
        /// </summary>
        private const int PercentInternal = -1;

        public DisplayString DisplayString { get; private set; }

        private MainViewModel MainViewModel { get; set; }

        public TaskSetViewModel TaskSetViewModel { get; set; }

        public long TaskSetId { get; set; } = -1;

        public long TaskId { get; set; }

        /// <summary>
        /// For Undefined and any other type not listed in TasksBefore, SetAllPreviousTasksFinished
        /// does nothing.
        /// </summary>
        public TaskType TaskType { get; set; } = TaskType.Undefined;

        /// <summary>
        /// Only SearchRegistryHistory sets this to true, and it raises the change by hand because
        /// the auto-property raises no notification itself; nothing in this class clears it.
        /// </summary>
        public bool IsBusy1 { get; set; }

        private bool _isTurnedOn;
        /// <summary>
        /// The setter raises no change for IsTurnedOn or for the IsPending, IsRunning and
        /// IsComplete properties that depend on it. It only tells the owning task set to refresh
        /// control enablement, emptiness and the estimated-time display.
        /// </summary>
        public bool IsTurnedOn
        {
            get
            {
                return _isTurnedOn;
            }
            set
            {
                _isTurnedOn = value;

                TaskSetViewModel?.OptionsViewModel?.RaiseControlsEnabled();
                TaskSetViewModel?.RaisePropertyChanged("IsNotEmpty");
                TaskSetViewModel?.RaisePropertyChanged("EstimatedTimeDisplay");
                TaskSetViewModel?.RaisePropertyChanged("IsEstimatedTimeShown");
            }
        }

        public bool IsTurnedOnOriginal { get; set; }

        /// <summary>
        /// True only when the current switch differs from the stored original, e.g. original false
        /// and now turned on. No change notification is raised for it here.
        /// </summary>
        public bool IsRestartWarningShown
        {
            get
            {
                return IsTurnedOn != IsTurnedOnOriginal;
            }
        }

        /// <summary>
        /// Marks every element of both trees as initialized, records first and then custom keys.
        /// </summary>
        public void Initialize()
        {
            InitializeElements(Elements);
        }

        private void InitializeElements(IEnumerable<TreeViewElementViewModel> elements)
        {
            // The concatenated enumerable is copied into a list so the loop can index it; Count()
            // walks the concatenation again to get the bound.
            IList<TreeViewElementViewModel> taskElements = new List<TreeViewElementViewModel>(elements);

            for (int i = 0; i < elements.Count(); i++)
            {
                taskElements[i].IsInitialized = true;
            }
        }

        #region SelectAll/CheckAll

        public string SelectAllText
        {
            get
            {
                return DisplayString.SelectAll;
            }
        }

        /// <summary>
        /// Looks only at the records tree. If no element there is checked or indeterminate
        /// (IsChecked null), the tooltip offers to check all items; otherwise it offers to uncheck
        /// all.
        /// </summary>
        public string SelectAllTooltip
        {
            get
            {
                if (!RecordsTreeViewModel.Elements.Any(element => !element.IsChecked.HasValue || element.IsChecked.Value))
                    return DisplayString.CheckAllItems;
                else
                    return DisplayString.UncheckAllItems;
            }
        }
        #endregion

        /// <summary>
        /// Built lazily on each read, with records first and custom keys after. This order decides
        /// which element ProcessObject marks as in progress first.
        /// </summary>
        public IEnumerable<TreeViewElementViewModel> Elements
        {
            get
            {
                return RecordsTreeViewModel.Elements.Concat(CustomRegKeysTreeViewModel.Elements);
            }
        }

        /// <summary>
        /// Replaced with a new view on every InitCheckedItemsView call. The constructor reads it
        /// before any assignment, so the two TreeViewModel constructors receive null.
        /// </summary>
        public ICollectionView CheckedItemsView { get; set; }

        private double _progressPercent;
        /// <summary>
        /// Accepts only values above zero. Assigning 0 or -1 leaves the stored value as it was,
        /// e.g. 42.5 stays 42.5, so ClearProgressPercent is the only way back to zero.
        /// </summary>
        public double ProgressPercent
        {
            get
            {
                return _progressPercent;
            }
            set
            {
                if (value != PercentInternal && value > 0)
                {
                    _progressPercent = value;
                    RaisePropertyChanged("ProgressPercent");
                    RaisePropertyChanged("ProgressPercentDisplay");
                }
            }
        }

        /// <summary>
        /// Truncates toward zero, e.g. 99.9 shows as 99.
        /// </summary>
        public int ProgressPercentDisplay
        {
            get
            {
                return (int)ProgressPercent;
            }
        }

        /// <summary>
        /// Writes the field directly to get around the setter's rule that rejects zero.
        /// </summary>
        public void ClearProgressPercent()
        {
            _progressPercent = 0;
            RaisePropertyChanged("ProgressPercent");
            RaisePropertyChanged("ProgressPercentDisplay");
        }

        private TaskStatus _status;
        /// <summary>
        /// Every accepted assignment sets IsCompleteDisplayed, even when the value does not change.
        /// Finished also marks the tasks that come before this one as finished, and the derived
        /// state properties are raised afterward.
        /// </summary>
        public TaskStatus Status
        {
            get
            {
                return _status;
            }
            set
            {
                // Drops a move from Started back to NoStatus, so a late empty status cannot reset
                // a task that is running. Every other move, including Finished to NoStatus, goes
                // through.
                if (_status == TaskStatus.Started && value == TaskStatus.NoStatus)
                {
                    return;
                }
                
                IsCompleteDisplayed = true;
                _status = value;
                if (_status == TaskStatus.Started)
                {
                    // This assignment has no effect, because the ProgressPercent setter ignores
                    // zero; an earlier percent stays until ClearProgressPercent is called.
                    ProgressPercent = 0;
                }
                else if (_status == TaskStatus.Finished)
                {
                    SetAllPreviousTasksFinished();
                }

                RaisePropertyChanged("ProgressPercent");
                RaisePropertyChanged("ProgressPercentDisplay");
                RaisePropertyChanged("IsPending");
                RaisePropertyChanged("IsRunning");
                RaisePropertyChanged("IsComplete");
                RaisePropertyChanged("IsPercentValid");
            }
        }

        /// <summary>
        /// Set to true by the Status setter and never reset in this class.
        /// </summary>
        public bool IsCompleteDisplayed { get; set; }

        /// <summary>
        /// The state flags are all false while the task is turned off, whatever Status holds.
        /// </summary>
        public bool IsPending
        {
            get
            {
                return IsTurnedOn && Status == TaskStatus.NoStatus;
            }
        }

        public bool IsRunning
        {
            get
            {
                return IsTurnedOn && Status == TaskStatus.Started;
            }
        }

        /// <summary>
        /// Same condition as IsRunning; a view binds to it separately.
        /// </summary>
        public bool IsPercentValid
        {
            get
            {
                return IsTurnedOn && Status == TaskStatus.Started;
            }
        }

        public bool IsComplete
        {
            get
            {
                return IsTurnedOn && Status == TaskStatus.Finished;
            }
        }

        /// <summary>
        /// Walks the sub-elements in order and marks each one complete until it reaches the one
        /// with the given Id. That one and every later sibling are left as they are. If no Id
        /// matches, every sub-element is marked complete.
        /// </summary>
        public void SetAllPreviousSubElementsComplete(TreeViewElementViewModel currentElement, TreeViewSubElementViewModel subElement)
        {
            foreach (var item in currentElement.SubElements)
            {
                if (item.Id == subElement.Id)
                    return;
                item.IsComplete = true;
                item.RaisePropertyChanged("IsComplete");
            }
        }

        /// <summary>
        /// Same prefix rule as for sub-elements, but it only walks the records tree. For an element
        /// from the custom-key tree no Id matches there, so every records element is marked
        /// complete.
        /// </summary>
        public void SetAllPreviousElementsComplete(TreeViewElementViewModel element)
        {
            foreach (var item in RecordsTreeViewModel.Elements)
            {
                if (item.Id == element.Id)
                    return;
                item.IsComplete = true;
                item.RaisePropertyChanged("IsComplete");
            }
        }

        /// <summary>
        /// Each earlier task is set to Finished through its own Status setter, which in turn marks
        /// the tasks before that one. Null entries, such as a task view model not yet set on the
        /// task set, are skipped.
        /// </summary>
        public void SetAllPreviousTasksFinished()
        {
            ITaskViewModel[] tasksViewModels = TasksBefore();
            if (tasksViewModels == null)
            {
                return;
            }

            foreach (ITaskViewModel tvm in tasksViewModels)
            {
                if (tvm != null)
                {
                    tvm.Status = TaskStatus.Finished;
                }
            }
        }

        /// <summary>
        /// Encodes a fixed order: local history, internet history, delete with wiping, free space.
        /// For example, WipeFreeSpace returns those three predecessors, WipeLocalHistory returns an
        /// empty array, and any other type returns null.
        /// </summary>
        private ITaskViewModel[] TasksBefore()
        {
            switch (TaskType)
            {
                case TaskType.WipeLocalHistory:
                    return new ITaskViewModel[0];
                case TaskType.WipeInternetHistory:
                    return new ITaskViewModel[] { TaskSetViewModel.LocalHistoryViewModel };
                case TaskType.DeleteWithWiping:
                    return new ITaskViewModel[] { TaskSetViewModel.LocalHistoryViewModel, TaskSetViewModel.InternetHistoryViewModel };
                case TaskType.WipeFreeSpace:
                    return new ITaskViewModel[] { TaskSetViewModel.LocalHistoryViewModel, TaskSetViewModel.InternetHistoryViewModel, TaskSetViewModel.DeleteWithWipingViewModel };
                default:
                    return null;
            }
        }

        /// <summary>
        /// Looks for the task whose Id equals TaskId and which is an elements task. It returns the
        /// first element of that task that exists in the records tree, or else in the custom-key
        /// tree. Returns null when nothing matches.
        /// </summary>
        private TreeViewElementViewModel GetTreeViewElementById(IList<Model.DAL.Task.Task> tasks)
        {
            foreach (Model.DAL.Task.Task task in tasks)
            {
                if (task.Id == TaskId && task.IsElementsTask)
                {
                    Model.DAL.Task.ElementsTask elementsTask = new Model.DAL.Task.ElementsTask(task);
                    if (elementsTask.Elements.Count > 0)
                    {
                        foreach (Model.DAL.Task.TaskElement element in elementsTask.Elements)
                        {
                            TreeViewElementViewModel taskElementori = RecordsTreeViewModel.Elements.FirstOrDefault(taskElement => taskElement.Id == element.Id);
                            if (taskElementori == null)
                            {
                                taskElementori = CustomRegKeysTreeViewModel.Elements.FirstOrDefault(taskElement => taskElement.Id == element.Id);
                            }

                            if (taskElementori != null)
                            {
                                return taskElementori;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Only message elements with the searched element's Id and at least one sub-element are
        /// considered. It returns the first of their sub-elements that also exists under the
        /// searched tree element, matched by Id.
        /// </summary>
        private TreeViewSubElementViewModel GetTreeViewSubElementById(IList<Model.DAL.Task.TaskElement> elements, TreeViewElementViewModel searched)
        {
            foreach (Model.DAL.Task.TaskElement element in elements)
            {
                if (element.Id == searched.Id && element.SubElements.Count > 0)
                {
                    foreach (Model.DAL.Task.TaskSubElement subElement in element.SubElements)
                    {
                        TreeViewSubElementViewModel taskSubElementori = searched.SubElements.FirstOrDefault(taskSubElement => taskSubElement.Id == subElement.Id);
                        if (taskSubElementori != null)
                        {
                            return taskSubElementori;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Handles the two message kinds. A TaskState changes the task status and then the progress
        /// of a single element or sub-element, taken from the first meta element. A Progress
        /// message sets the percent for the entry whose Id is TaskId.
        /// </summary>
        public void ProcessObject(BCWipeJsonDalObject tmjo)
        {
            if (tmjo is Model.DAL.Task.TaskState)
            {
                Model.DAL.Task.TaskState ts = tmjo as Model.DAL.Task.TaskState;
                // A NoStatus state skips the task-level handling but still goes on to the
                // meta-element handling below.
                if (ts.Status != TaskStatus.NoStatus)
                {
                    Status = ts.Status;
                    // Runs for every status except NoStatus, so a Started state also marks the
                    // earlier tasks finished, not only a Finished one.
                    SetAllPreviousTasksFinished();
                    
                    RaisePropertyChanged("IsPending");
                    RaisePropertyChanged("IsRunning");
                    RaisePropertyChanged("IsComplete");

                    if (ts.Status == TaskStatus.Started)
                    {
                        // Has no effect because the setter rejects zero; the raises that follow
                        // still refresh the bindings.
                        ProgressPercent = 0;
                        RaisePropertyChanged("ProgressPercent");
                        RaisePropertyChanged("ProgressPercentDisplay");
                        TreeViewElementViewModel treeElement = null;

                        // The view is rebuilt so its filter reflects the current check marks.
                        // Every checked element then has its flags cleared before the run starts.
                        // Sub-element flags are cleared without raising change notifications.
                        InitCheckedItemsView(Elements);
                        foreach (TreeViewElementViewModel element in CheckedItemsView)
                        {
                            element.IsComplete = false;
                            element.IsInProgress = false;
                            foreach (TreeViewSubElementViewModel subElement in element.SubElements)
                            {
                                subElement.IsComplete = false;
                            }
                        }
                        // ICollectionView is only a non-generic enumerable, so the first visible
                        // element is taken with a loop that breaks after one item. Records come
                        // first, so a checked record wins over a custom key.
                        foreach (var element in CheckedItemsView)
                        {
                            treeElement = (TreeViewElementViewModel)element;
                            break;
                        }
                        if (treeElement != null)
                        {
                            treeElement.IsInProgress = true;
                            treeElement.RaisePropertyChanged("IsInProgress");
                            RaisePropertyChanged("CheckedItemsView");
                        }
                    }
                    else if (ts.Status == TaskStatus.Finished)
                    {
                        // Relies on the view built by the Started branch or by UpdateFrom. It
                        // clears the in-progress flag without raising a notification.
                        foreach (TreeViewElementViewModel element in CheckedItemsView)
                        {
                            element.IsInProgress = false;
                        }
                    }
                }
                // Only the first meta element is examined. The element-level status is checked
                // first, Finished and then Started, and only for any other element status are the
                // sub-elements read. Each branch wraps the message in a one-item task list so
                // GetTreeViewElementById can be reused.
                if (ts.MetaElements != null && ts.MetaElements.Count > 0)
                {
                    if (ts.MetaElements[0].Status == TaskStatus.Finished)
                    {
                        IList<Model.DAL.Task.Task> tasks = new List<Model.DAL.Task.Task>();
                        tasks.Add(new Model.DAL.Task.ElementsTask { Type = ts.TaskType, Elements = ts.MetaElements });
                        TreeViewElementViewModel taskElement = GetTreeViewElementById(tasks);
                        if (taskElement != null)
                        {
                            // Earlier records elements are marked complete before this one is
                            // marked finished, so the tree shows a continuous run of finished
                            // items.
                            SetAllPreviousElementsComplete(taskElement);
                            taskElement.IsInProgress = false;
                            taskElement.IsComplete = true;
                            taskElement.RaisePropertyChanged("IsComplete");
                            taskElement.RaisePropertyChanged("IsInProgress");
                            return;
                        }
                    }
                    else if (ts.MetaElements[0].Status == TaskStatus.Started)
                    {
                        IList<Model.DAL.Task.Task> tasks = new List<Model.DAL.Task.Task>();
                        tasks.Add(new Model.DAL.Task.ElementsTask { Type = ts.TaskType, Elements = ts.MetaElements });
                        TreeViewElementViewModel taskElement = GetTreeViewElementById(tasks);
                        if (taskElement != null)
                        {
                            SetAllPreviousElementsComplete(taskElement);
                            taskElement.IsInProgress = true;
                            taskElement.IsComplete = false;
                            taskElement.RaisePropertyChanged("IsComplete");
                            taskElement.RaisePropertyChanged("IsInProgress");
                            return;
                        }
                    }
                    else if (ts.MetaElements[0].SubElements != null && ts.MetaElements[0].SubElements.Count > 0)
                    {
                        IList<Model.DAL.Task.Task> tasks = new List<Model.DAL.Task.Task>();
                        tasks.Add(new Model.DAL.Task.ElementsTask { Type = ts.TaskType, Elements = ts.MetaElements });
                        TreeViewElementViewModel taskElement = GetTreeViewElementById(tasks);
                        // Wraps the same task again to reach its typed element list, whose first
                        // entry carries the sub-element status.
                        Model.DAL.Task.ElementsTask elementsTask = new Model.DAL.Task.ElementsTask(tasks[0]);
                        if (taskElement != null && elementsTask.Elements[0].SubElements != null && elementsTask.Elements[0].SubElements.Count > 0)
                        {
                            // Earlier siblings are marked complete only when the sub-element is
                            // found; the status comes from the first sub-element of the message.
                            TreeViewSubElementViewModel taskSubElement = GetTreeViewSubElementById(elementsTask.Elements, taskElement);
                            if (taskSubElement != null)
                                SetAllPreviousSubElementsComplete(taskElement, taskSubElement);
                            if (elementsTask.Elements[0].SubElements[0].Status == TaskStatus.Finished)
                            {
                                if (taskSubElement != null)
                                {
                                    taskSubElement.IsComplete = true;
                                    taskSubElement.RaisePropertyChanged("IsComplete");
                                    taskSubElement.IsInProgress = false;
                                    taskSubElement.RaisePropertyChanged("IsInProgress");
                                    return;
                                }
                            }
                            else if (elementsTask.Elements[0].SubElements[0].Status == TaskStatus.Started)
                            {
                                if (taskSubElement != null)
                                {
                                    // The parent element is flagged in progress without a change
                                    // notification of its own.
                                    taskSubElement.Element.IsInProgress = true;
                                    taskSubElement.IsComplete = false;
                                    taskSubElement.RaisePropertyChanged("IsComplete");
                                    taskSubElement.IsInProgress = true;
                                    taskSubElement.RaisePropertyChanged("IsInProgress");
                                    return;
                                }
                            }
                        }
                    }
                }
            }
            else if (tmjo is Progress)
            {
                // The UI culture is switched for the duration of the update and restored in
                // finally, even if an exception is logged along the way. Exceptions are logged and
                // not rethrown.
                var currentCulture = Thread.CurrentThread.CurrentUICulture;
                try
                {
                    CommonUtils.SetCurrentThreadUICulture();

                    Progress prog = tmjo as Progress;
                    foreach (Model.DAL.Task.Task task in prog.Tasks)
                    {
                        if (task.Id == TaskId)
                        {
                            // The percent is set before Status on purpose: the Status setter's
                            // reset to zero is ignored, so e.g. 37 stays 37 after Status becomes
                            // Started. A Percent of zero or below leaves the old value.
                            ProgressPercent = (double)task.Percent;
                            Status = TaskStatus.Started;

                            RaisePropertyChanged("IsPending");
                            RaisePropertyChanged("IsRunning");
                            RaisePropertyChanged("ProgressPercent");
                            RaisePropertyChanged("ProgressPercentDisplay");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Log(ex);
                }
                finally
                {
                    CommonUtils.SetCurrentThreadUICulture(currentCulture);
                }
            }
        }

        /// <summary>
        /// These initializers run before the constructor body, which then replaces both trees.
        /// </summary>
        public TreeViewModel RecordsTreeViewModel { get; set; } = new TreeViewModel();

        public TreeViewModel CustomRegKeysTreeViewModel { get; set; } = new TreeViewModel();

        /// <summary>
        /// DisplayString and MainViewModel must be registered in the default SimpleIoc container
        /// before an instance is created.
        /// </summary>
        public ElementsTaskViewModel()
        {
            DisplayString = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<DisplayString>();

            MainViewModel = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<MainViewModel>();

            RecordsTreeViewModel = new TreeViewModel(CheckedItemsView);
            CustomRegKeysTreeViewModel = new TreeViewModel(CheckedItemsView);
        }

        /// <summary>
        /// The property that RaiseViewsRebindDataContexts announces as changed; subclasses may name
        /// another one.
        /// </summary>
        public virtual string ViewRebindingPropertyName {
            get
            {
                return "Focusable";
            }
        }

        /// <summary>
        /// Does nothing without a task set. It flags the view model as busy and asks the service
        /// for a registry history search for this view model and task set. OperationInProgress on
        /// the main view model is raised in finally whether or not sending fails.
        /// </summary>
        public void SearchRegistryHistory()
        {
            if (TaskSetViewModel != null)
            {
                var currentCulture = Thread.CurrentThread.CurrentUICulture;
                try
                {
                    CommonUtils.SetCurrentThreadUICulture();
                    IsBusy1 = true;
                    RaisePropertyChanged("IsBusy1");
                    MainViewModel.ServiceModel.SendSearchRegistryHistoryEvent(MainViewModel.ViewModelId, TaskSetViewModel.Id);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Log(ex);
                }
                finally
                {
                    MainViewModel.RaisePropertyChanged("OperationInProgress");
                    CommonUtils.SetCurrentThreadUICulture(currentCulture);
                }
            }
        }

        /// <summary>
        /// Groups entries under a top-level element whose Name equals the sub-element's
        /// DisplayName. When several match, the last one found wins. A new group gets the
        /// sub-element's Id, is checked, and is inserted at the front, so the newest group is
        /// listed first.
        /// </summary>
        public void AddCustomRegistryKey(Model.DAL.Task.TaskSubElement subElement)
        {
            TreeViewElementViewModel parentElement = null;

            foreach (TreeViewElementViewModel element in CustomRegKeysTreeViewModel.Elements)
            {
                if (element.Name == subElement.DisplayName)
                {
                    parentElement = element;
                }
            }

            if (parentElement == null)
            {
                parentElement = new TreeViewElementViewModel
                {
                    Id = subElement.Id,
                    Name = subElement.DisplayName,
                    Stat1 = subElement.Size == 0 || !subElement.Size.HasValue ? string.Empty :
                        StringUtils.MegabytesToString((double)subElement.Size.Value / ByteUtils.BytesInMegabyte,
                            DisplayString.BytesShort, DisplayString.KilobytesShort, DisplayString.MegabytesShort, DisplayString.GigabytesShort, DisplayString.TerabytesShort),
                    Stat2 = subElement.FilesCount == 0 || !subElement.FilesCount.HasValue ? string.Empty :
                        StringUtils.UnitsToString(subElement.FilesCount.Value,
                            DisplayString.Item, DisplayString.Items),
                    IsChecked = true,
                    Tree = CustomRegKeysTreeViewModel
                };
                CustomRegKeysTreeViewModel.Elements.Insert(0, parentElement);
                CustomRegKeysTreeViewModel.RaisePropertyChanged("Elements");
                RaisePropertyChanged("CustomRegKeysTreeViewModel");
            }

            TreeViewSubElementViewModel parentSubElement = null;
            foreach (TreeViewSubElementViewModel ise in parentElement.SubElements)
            {
                // An existing leaf matches on the first registry key name or the first file's
                // display string, depending on which data the sub-element has.
                if ((subElement.HasRegKeys && ise.Name == subElement.RegKeys[0].Name) || (subElement.HasFiles && ise.Name == subElement.Files[0].StringRepresentationDisplay))
                {
                    parentSubElement = ise;
                }
            }

            // Add subsubelement if subelement doesn't exist
            if (parentSubElement == null)
            {
                // When the sub-element has both registry keys and files, two leaves are added, and
                // parentSubElement ends up as the file leaf.
                if (subElement.HasRegKeys)
                {
                    parentSubElement = new TreeViewSubElementViewModel
                    {
                        Element = parentElement,
                        Name = subElement.RegKeys[0].Name,
                        IsChecked = false,
                        IsLeaf = true
                    };
                    parentElement.SubElements.Add(parentSubElement);
                }

                if (subElement.HasFiles)
                {
                    parentSubElement = new TreeViewSubElementViewModel
                    {
                        Element = parentElement,
                        Name = subElement.Files[0].StringRepresentationDisplay,
                        IsChecked = false,
                        IsLeaf = true
                    };
                    parentElement.SubElements.Add(parentSubElement);
                }
            }
        }

        /// <summary>
        /// Groups by the key text; a new group gets no Id and blank stats, and is inserted at the
        /// front. Unlike the other overload it raises no change notifications, so callers refresh
        /// bindings themselves. Sub-elements are matched by name, and duplicates are not added.
        /// </summary>
        public void AddCustomRegistryKey(string key, string name, string value = "")
        {
            // Add elementviewmodel with 1st higher hierarchical level if it doesn't exists
            TreeViewElementViewModel parentElement = null;
            foreach (TreeViewElementViewModel regKeysElement in CustomRegKeysTreeViewModel.Elements)
            {
                if (regKeysElement.Name == key)
                {
                    parentElement = regKeysElement;
                }
            }

            if (parentElement == null)
            {
                parentElement = new TreeViewElementViewModel
                {
                    Name = key,
                    IsChecked = true,
                    Stat1 = string.Empty,
                    Stat2 = string.Empty,
                    Tree = CustomRegKeysTreeViewModel
                };
                CustomRegKeysTreeViewModel.Elements.Insert(0, parentElement);
            }

            TreeViewSubElementViewModel parentSubElement = null;
            foreach (TreeViewSubElementViewModel ise in parentElement.SubElements)
            {
                if (ise.Name == name)
                {
                    parentSubElement = ise;
                }
            }

            // Add subsubelement if subelement doesn't exist
            if(parentSubElement == null)
            {
                parentSubElement = new TreeViewSubElementViewModel
                {
                    Element = parentElement,
                    Name = name,
                    IsChecked = false,
                    IsLeaf = true
                };
                // A non-empty value is stored as the sub-element's only detail, and the
                // sub-element stops being a leaf. SsdDrivesAffected then checks that detail
                // instead of the name.
                if(!string.IsNullOrEmpty(value))
                {
                    parentSubElement.Details = new System.Collections.ObjectModel.ObservableCollection<string>();
                    parentSubElement.Details.Add(value);
                    parentSubElement.IsLeaf = false;
                }
                parentElement.SubElements.Add(parentSubElement);
            }
        }

        public bool ViewRebindingProperty
        {
            get;
            set;
        }

        /// <summary>
        /// Announces a change of the property named by ViewRebindingPropertyName, e.g. Focusable.
        /// </summary>
        public void RaiseViewsRebindDataContexts()
        {
            RaisePropertyChanged(ViewRebindingPropertyName);
        }

        /// <summary>
        /// Copies the switch, progress, status, ids, owning set and type from another instance. The
        /// record check marks are merged by Id unless preserveCheckedElements is set. Custom keys
        /// are always merged, and missing ones are added as copies. Finally the checked view is
        /// rebuilt over both trees.
        /// </summary>
        public virtual void UpdateFrom(ElementsTaskViewModel viewModel, bool preserveCheckedElements = false)
        {
            IsTurnedOn = viewModel.IsTurnedOn;

            // A source percent of zero or below keeps the current value, because the setter
            // rejects it as well.
            if (viewModel.ProgressPercent != PercentInternal)
            {
                ProgressPercent = viewModel.ProgressPercent;
            }
            // Goes through the Status setter, so the Started-to-NoStatus guard applies, and a
            // Finished source marks the earlier tasks finished.
            Status = viewModel.Status;

            TaskId = viewModel.TaskId;
            TaskSetViewModel = viewModel.TaskSetViewModel;
            TaskType = viewModel.TaskType;

            // Source elements without a matching Id in this records tree are ignored; the records
            // tree is never extended here.
            if (!preserveCheckedElements)
            {
                foreach (TreeViewElementViewModel sourceElement in viewModel.RecordsTreeViewModel.Elements)
                {
                    TreeViewElementViewModel el = RecordsTreeViewModel.Elements.FirstOrDefault<TreeViewElementViewModel>(
                            taskElement => taskElement.Id == sourceElement.Id);
                    if (el != null)
                    {
                        el.IsInitialized = sourceElement.IsInitialized;
                        el.Name = sourceElement.Name;

                        // A definite check state is copied whole. An indeterminate (null) one is
                        // rebuilt from the matching sub-elements one by one.
                        if (sourceElement.IsChecked != null)
                        {
                            // Exact type test: only a VolumeElementsTaskViewModel itself, not a
                            // subclass of it, copies IsCheckedOnly in place of IsChecked.
                            if (GetType() == typeof(VolumeElementsTaskViewModel))
                            {
                                el.IsCheckedOnly = sourceElement.IsCheckedOnly;
                            }
                            else
                            {
                                el.IsChecked = sourceElement.IsChecked.Value;
                            }
                        }
                        else
                            foreach (TreeViewSubElementViewModel sourceSubElement in sourceElement.SubElements)
                            {
                                TreeViewSubElementViewModel ise = el.SubElements.FirstOrDefault<TreeViewSubElementViewModel>(
                                        sel => sel.Id == sourceSubElement.Id);
                                if (ise != null)
                                {
                                    bool isChecked = sourceSubElement.IsChecked;
                                    ise.IsChecked = false; // need to call this to update parent element
                                    if (isChecked)
                                    {
                                        ise.IsChecked = true;
                                    }
                                }
                            }
                    }
                }
            }

            // Custom-key merging only adds check marks: an element or sub-element checked in the
            // source becomes checked here, and nothing checked here is cleared.
            foreach (TreeViewElementViewModel sourceElement in viewModel.CustomRegKeysTreeViewModel.Elements)
            {
                TreeViewElementViewModel el = CustomRegKeysTreeViewModel.Elements.FirstOrDefault<TreeViewElementViewModel>(
                    elElement => elElement.Id == sourceElement.Id);
                if (el == null)
                {
                    // The copy is attached to this instance's tree so its check changes update
                    // this tree rather than the source's.
                    TreeViewElementViewModel regElement = new TreeViewElementViewModel(sourceElement);
                    regElement.Tree = CustomRegKeysTreeViewModel;
                    CustomRegKeysTreeViewModel.Elements.Add(regElement);
                }
                else
                {
                    if (sourceElement.IsChecked != null)
                    {
                        if (sourceElement.IsChecked.Value)
                        {
                            el.IsChecked = true;
                        }
                    }
                    else
                        foreach (TreeViewSubElementViewModel sourceSubElement in sourceElement.SubElements)
                        {
                            TreeViewSubElementViewModel ise = el.SubElements.FirstOrDefault<TreeViewSubElementViewModel>(
                                sel => sel.Id == sourceSubElement.Id);
                            if (ise != null && sourceSubElement.IsChecked)
                            {
                                ise.IsChecked = true;
                            }
                        }
                }
            }

            // Raised on the source's custom-key tree, not on this instance's.
            viewModel.CustomRegKeysTreeViewModel.RaisePropertyChanged("IsEmpty");

            InitCheckedItemsView(RecordsTreeViewModel.Elements.Concat(CustomRegKeysTreeViewModel.Elements));

            CheckedItemsView?.Refresh();
        }

        /// <summary>
        /// Keeps elements that are checked or indeterminate. Then, for each element that passes, it
        /// builds and refreshes that element's own filtered view of sub-elements. The source is not
        /// a list, so the view enumerates it anew on each refresh.
        /// </summary>
        public virtual void InitCheckedItemsView(IEnumerable<TreeViewElementViewModel> source)
        {
            CheckedItemsView = new CollectionViewSource { Source = source }.View;
            CheckedItemsView.Filter = (obj) =>
            {
                return (obj as TreeViewElementViewModel).IsChecked == null || (obj as TreeViewElementViewModel).IsChecked.Value;
            };

            foreach (TreeViewElementViewModel tev in CheckedItemsView)
            {
                tev.InitCheckedItemsView(tev.SubElements);
                tev.CheckedItemsView.Refresh();
                tev.RaisePropertyChanged("CheckedItemsView");
            }
        }

        /// <summary>
        /// Sums the per-element estimates of checked and indeterminate elements in both trees; with
        /// nothing selected it returns zero.
        /// </summary>
        public virtual TimeSpan EstimatedTime
        {
            get
            {
                TimeSpan ts = new TimeSpan(0);

                foreach (TreeViewElementViewModel el in Elements)
                {
                    if (el.IsChecked == null || el.IsChecked.Value)
                    {
                        ts += el.EstimatedTime;
                    }
                }

                return ts;
            }
        }

        /// <summary>
        /// Finds the selected wiping scheme by name, first among the current user's schemes and
        /// then the local user's. The base estimate is multiplied by the scheme's pass count, e.g.
        /// 90 seconds with 3 passes gives 270 seconds. With no name selected or no scheme found,
        /// the base estimate is returned unchanged. CurrentUser is read without a null check, so it
        /// must be present whenever a name is selected.
        /// </summary>
        public TimeSpan EffectiveEstimatedTime
        {
            get
            {
                if (TaskSetViewModel != null && TaskSetViewModel.OptionsViewModel != null
                    && !String.IsNullOrEmpty(TaskSetViewModel.OptionsViewModel.SelectedWipingSchemeName))
                {
                    WipingScheme ws = null;
                    if (MainViewModel.ServiceModel.ComputerState.CurrentUser.WipingSchemes != null)
                    {
                        ws = MainViewModel.ServiceModel.ComputerState.CurrentUser.WipingSchemes.FirstOrDefault(wipingScheme => wipingScheme.Name == TaskSetViewModel.OptionsViewModel.SelectedWipingSchemeName);
                    }
                    if (ws == null)
                    {
                        if (MainViewModel.ServiceModel.ComputerState.LocalUser != null)
                            if (MainViewModel.ServiceModel.ComputerState.LocalUser.WipingSchemes != null)
                            {
                                ws = MainViewModel.ServiceModel.ComputerState.LocalUser.WipingSchemes
                                    .FirstOrDefault(wipingScheme => wipingScheme.Name == TaskSetViewModel.OptionsViewModel.SelectedWipingSchemeName);
                            }
                    }
                    if (ws != null)
                    {
                        return TimeSpan.FromTicks(EstimatedTime.Ticks * ws.Passes.Count);
                    }
                }
                return EstimatedTime;
            }
        }

        public string EstimatedTimeDisplay
        {
            get
            {
                // Formats the estimate that includes the pass count, using localized unit labels.
                return StringUtils.TimeSpanToString(EffectiveEstimatedTime, DisplayString.MillisecondsShort, DisplayString.SecondsShort,
                        DisplayString.MinutesShort, DisplayString.HoursShort, DisplayString.DaysShort);
            }
        }

        public bool IsEstimatedTimeShown
        {
            get
            {
                // Shown only when the task is on and the base estimate is at least one
                // millisecond; the pass count does not affect visibility.
                return IsTurnedOn && EstimatedTime >= new TimeSpan(0, 0, 0, 0, 1);
            }
        }

        /// <summary>
        /// Lists each SSD volume at most once, in MainViewModel.VolumeViewModels order, when a path
        /// from a checked or indeterminate element begins with the volume's Path. For example, a
        /// volume path of D:\ matches an entry named D:\Data. Leaf sub-elements count even when
        /// unchecked, and non-leaf ones only when checked.
        /// </summary>
        public IList<Jalsalio.UI.BCWipeGUI.ViewModel.Volume.VolumeViewModel> SsdDrivesAffected
        {
            get
            {
                IList<Jalsalio.UI.BCWipeGUI.ViewModel.Volume.VolumeViewModel> result = new List<Jalsalio.UI.BCWipeGUI.ViewModel.Volume.VolumeViewModel>();
                foreach (Jalsalio.UI.BCWipeGUI.ViewModel.Volume.VolumeViewModel volumeViewModel in MainViewModel.VolumeViewModels.Where(vol => vol.IsSsd))
                {
                    foreach (TreeViewElementViewModel element in Elements.Where(el => el.IsChecked == null || el.IsChecked.Value))
                    {
                        if (element.HasSubElements)
                        {
                            foreach (TreeViewSubElementViewModel subElement in element.SubElements.Where(subEl => subEl.IsLeaf || subEl.IsChecked))
                            {
                                if (subElement.IsLeaf)
                                {
                                    if (subElement.Name.StartsWith(volumeViewModel.Path) && !result.Contains(volumeViewModel))
                                    {
                                        result.Add(volumeViewModel);
                                    }
                                }
                                else
                                {
                                    // A non-leaf sub-element is judged by its detail paths when it
                                    // has details, and otherwise by its own name.
                                    if (subElement.Details != null)
                                    {
                                        foreach (string path in subElement.Details)
                                        {
                                            if (path.StartsWith(volumeViewModel.Path) && !result.Contains(volumeViewModel))
                                            {
                                                result.Add(volumeViewModel);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (subElement.Name.StartsWith(volumeViewModel.Path) && !result.Contains(volumeViewModel))
                                        {
                                            result.Add(volumeViewModel);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return result;
            }
        }
    }
}
