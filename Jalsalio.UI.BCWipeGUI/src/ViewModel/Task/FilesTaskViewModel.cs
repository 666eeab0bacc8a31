/*
 * Keeps the state of one files task in a task set: its FilesEntry list, its on/off switch, its
 * status and its progress percent. Initialize checks every entry and sends the entries' folders
 * and filters to the service for time estimation. The checked entries' estimates are summed and
 * scaled by the selected wiping scheme's pass count. Service objects pass through ProcessObject,
 * which updates the status, the percent and per-entry completion. UpdateFrom copies another
 * instance's state and keeps the existing check marks. MainViewModel is resolved in the
 * constructor, while TaskSetViewModel must be assigned before estimates are requested.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Threading;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Jalsalio.UI.Shared;
using Jalsalio.UI.Shared.BCWipe;
using System.Threading;
using Jalsalio.UI.Shared.BCWipe.Model.DAL;
using CommonUtils = Jalsalio.UI.Utils.CommonUtils;

namespace Jalsalio.UI.BCWipeGUI.ViewModel.Task
{
    public class FilesTaskViewModel : GalaSoft.MvvmLight.ViewModelBase, ITaskViewModel, ITurnableOn, IRebinding
    {
        public FilesTaskViewModel()
        {
            DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();
            MainViewModel = SimpleIoc.Default.GetInstance<MainViewModel>();
            // The collection exists from construction, so AddFileEntry and the estimate properties
            // work before any entries arrive.
            FilesEntries = new ObservableCollection<FilesEntry>();
        }
        public DisplayString DisplayString { get; set; }
        public long TaskId
        {
            get { return _TaskId; }
            set { _TaskId = value; }
        }
        private long _TaskId;
        public long TaskSetId { get; set; } = -1L;
        private bool _isTurnedOn;
        /// <summary>
        /// Changing the switch tells the owning task set, if one is set, that its enabled controls,
        /// emptiness and estimate display may have changed. This view model raises no change of its
        /// own here.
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
                if (TaskSetViewModel != null)
                {
                    TaskSetViewModel.OptionsViewModel?.RaiseControlsEnabled();
                    TaskSetViewModel?.RaisePropertyChanged("IsNotEmpty");
                    TaskSetViewModel?.RaisePropertyChanged("EstimatedTimeDisplay");
                    TaskSetViewModel?.RaisePropertyChanged("IsEstimatedTimeShown");
                }
            }
        }
        public bool IsTurnedOnOriginal { get; set; }
        /// <summary>
        /// True whenever IsTurnedOn no longer equals IsTurnedOnOriginal.
        /// </summary>
        public bool IsRestartWarningShown
        {
            get { return !(IsTurnedOn == IsTurnedOnOriginal); }
        }
        private MainViewModel MainViewModel { get; set; }
        public TaskSetViewModel TaskSetViewModel { get; set; }
        public Model.DAL.Task.TaskType TaskType { get; set; } = Model.DAL.Task.TaskType.Undefined;
        public ObservableCollection<FilesEntry> FilesEntries { get; set; }
        public void AddFileEntry(FilesEntry entry)
        {
            FilesEntries.Add(entry);
        }
        public FilesEntry SelectedFilesEntry { get; set; }
        public void Initialize()
        {
            InitializeFileEntries(FilesEntries);
            RequestElementsEstimatedTime(new List<FilesEntry>(FilesEntries));
        }

        /// <summary>
        /// The copied list holds the same FilesEntry references, so setting IsChecked through it
        /// checks every entry in the collection.
        /// </summary>
        private void InitializeFileEntries(ObservableCollection<FilesEntry> fileEntries)
        {
            IList<FilesEntry> list = new List<FilesEntry>(fileEntries);
            for (int i = 0; i < fileEntries.Count(); i++)
                list[i].IsChecked = true;
        }

        /// <summary>
        /// Only checked entries are summed, so unchecking an entry drops its estimate from the
        /// total.
        /// </summary>
        public TimeSpan EstimatedTime
        {
            get
            {
                TimeSpan result = TimeSpan.Zero;
                foreach (FilesEntry entry in FilesEntries.Where(fe => fe.IsChecked))
                    result += entry.EstimatedTime;
                return result;
            }
        }
        /// <summary>
        /// The selected scheme name is looked up among the current user's schemes first, then among
        /// the local user's. If no scheme matches, the unscaled sum is returned. Example: 90
        /// seconds of checked entries with a three-pass scheme gives 270 seconds.
        /// </summary>
        public TimeSpan EffectiveEstimatedTime
        {
            get
            {
                TimeSpan time = EstimatedTime;
                // multiply by pass number
                if (TaskSetViewModel != null && TaskSetViewModel.OptionsViewModel != null && !String.IsNullOrEmpty(TaskSetViewModel.OptionsViewModel.SelectedWipingSchemeName))
                {
                    Model.DAL.WipingScheme wipingScheme = null;
                    if (MainViewModel.ServiceModel.ComputerState.CurrentUser.WipingSchemes != null)
                        wipingScheme = MainViewModel.ServiceModel.ComputerState.CurrentUser.WipingSchemes.FirstOrDefault<Model.DAL.WipingScheme>(ws => ws.Name == TaskSetViewModel.OptionsViewModel.SelectedWipingSchemeName);
                    if (wipingScheme == null && MainViewModel.ServiceModel.ComputerState.LocalUser != null && MainViewModel.ServiceModel.ComputerState.LocalUser.WipingSchemes != null)
                        wipingScheme = MainViewModel.ServiceModel.ComputerState.LocalUser.WipingSchemes.FirstOrDefault<Model.DAL.WipingScheme>(ws => ws.Name == TaskSetViewModel.OptionsViewModel.SelectedWipingSchemeName);
                    if (wipingScheme != null)
                        time = TimeSpan.FromTicks(EstimatedTime.Ticks * wipingScheme.Passes.Count);
                }
                return time;
            }
        }
        public string EstimatedTimeDisplay
        {
            get { return StringUtils.TimeSpanToString(EffectiveEstimatedTime, DisplayString.MillisecondsShort, DisplayString.SecondsShort, DisplayString.MinutesShort, DisplayString.HoursShort, DisplayString.DaysShort); }
        }
        public bool IsEstimatedTimeShown
        {
            // The estimate is shown when the task is on, or when the unscaled estimate is at least
            // one millisecond even with the task off.
            get { return IsTurnedOn || EstimatedTime >= new TimeSpan(0, 0, 0, 0, 1); }
        }
        /// <summary>
        /// RaiseViewsRebindDataContexts raises a change for this name, and subclasses can override
        /// it to pick another property.
        /// </summary>
        public virtual string ViewRebindingPropertyName
        {
            get { return "Focusable"; }
        }
        public bool ViewRebindingProperty { get; set; } // just used for rebinding

        #region Progress, status
        private const int PercentInternal = -1;
        private double _progressPercent;
        public double ProgressPercent
        {
            get { return _progressPercent; }
            // Zero and negative values leave the stored percent unchanged, so this setter never
            // lowers progress to zero. ClearProgressPercent resets it to 0 instead.
            set
            {
                // Wipe mode sends TaskSetProgress.Percents as double.MaxValue and Task.Percent as 0 when status is TaskSetProgress.Processing 
                // In this case we do not have any percent information
                if (value != PercentInternal && value > 0)
                {
                    _progressPercent = value;
                    RaisePropertyChanged("ProgressPercent");
                    RaisePropertyChanged("ProgressPercentDisplay");
                }
            }
        }
        /// <summary>
        /// The cast truncates, so 99.9 shows as 99.
        /// </summary>
        public int ProgressPercentDisplay
        {
            get { return (int)ProgressPercent; }
        }
        public void ClearProgressPercent()
        {
            _progressPercent = 0;
            RaisePropertyChanged("ProgressPercent");
            RaisePropertyChanged("ProgressPercentDisplay");
        }
        private Model.DAL.Task.TaskStatus _status;
        public Model.DAL.Task.TaskStatus Status
        {
            get { return _status; }
            // Any accepted status marks completion as displayable. Finished writes 100 straight
            // into the field, bypassing the ProgressPercent filter. The dependent flags are raised
            // afterwards so that bindings see the new values together.
            set
            {
                // ignore a reset to no status while the task is running
                if (_status == Model.DAL.Task.TaskStatus.Started && value == Model.DAL.Task.TaskStatus.NoStatus) return;

                IsCompleteDisplayed = true; 
                _status = value;
                if (_status == Model.DAL.Task.TaskStatus.Finished)
                    _progressPercent = 100;
                RaisePropertyChanged("ProgressPercent");
                RaisePropertyChanged("ProgressPercentDisplay");
                RaisePropertyChanged("IsPending");
                RaisePropertyChanged("IsRunning");
                RaisePropertyChanged("IsComplete");
                RaisePropertyChanged("IsPercentValid");
            }
        }

        public bool IsCompleteDisplayed { get; set; }

        public bool IsPending
        {
            get { return IsTurnedOn && Status == Model.DAL.Task.TaskStatus.NoStatus; }
        }
        public bool IsRunning
        {
            get { return IsTurnedOn && Status == Model.DAL.Task.TaskStatus.Started; }
        }
        /// <summary>
        /// Uses the same test as IsRunning: a percent is meaningful only while the task is on and
        /// Started.
        /// </summary>
        public bool IsPercentValid
        {
            get { return IsTurnedOn && Status == Model.DAL.Task.TaskStatus.Started; }
        }
        /// <summary>
        /// Also requires IsCompleteDisplayed, which only the Status setter turns on.
        /// </summary>
        public bool IsComplete
        {
            get { return IsTurnedOn && Status == Model.DAL.Task.TaskStatus.Finished && IsCompleteDisplayed; }
        }
        /// <summary>
        /// Handles two kinds of service objects. A TaskState with a real status updates Status, and
        /// NoStatus is skipped here so it cannot clear the current status. When the first meta
        /// element reports Finished, the meta elements are wrapped in an ElementsTask so
        /// GetFilesEntryById can find the matching entry and mark it complete. A Progress object
        /// supplies the percent of the first task whose Id equals TaskId.
        /// </summary>
        public void ProcessObject(BCWipeJsonDalObject tmjo)
        {
            Model.DAL.Task.TaskState taskState;
            Model.DAL.Progress progress;

            if ((taskState = tmjo as Model.DAL.Task.TaskState) != null)
            {
                if (taskState.Status != Model.DAL.Task.TaskStatus.NoStatus)
                {
                    Status = taskState.Status;
                    RaisePropertyChanged("IsPending");
                    RaisePropertyChanged("IsComplete");
                }
                if (taskState.MetaElements != null && taskState.MetaElements.Count > 0)
                {
                    if (taskState.MetaElements[0].Status == Model.DAL.Task.TaskStatus.Finished)
                    {
                        IList<Model.DAL.Task.Task> tasks = new List<Model.DAL.Task.Task>();
                        tasks.Add(new Model.DAL.Task.ElementsTask()
                        {
                            Type = taskState.TaskType,
                            Elements = taskState.MetaElements,
                        });
                        FilesEntry entry = GetFilesEntryById(tasks);
                        if (entry != null)
                        {
                            entry.IsComplete = true;
                            // The entry's IsComplete setter raises nothing, so its view is
                            // notified here.
                            entry.RaisePropertyChanged("IsComplete");
                            entry.RaisePropertyChanged("IsInProgress");
                        }
                    }
                }
            }
            else if ((progress = tmjo as Model.DAL.Progress) != null)
            {
                // The UI culture is saved and changed through SetCurrentThreadUICulture(null) for
                // the update. It is restored in finally, even when an exception is logged.
                System.Globalization.CultureInfo ci = Thread.CurrentThread.CurrentUICulture;
                try
                {
                    CommonUtils.SetCurrentThreadUICulture(null);
                    foreach (Model.DAL.Task.Task task in progress.Tasks)
                    {
                        if (task.Id == TaskId)
                        {
                            // The value goes through the ProgressPercent filter, so a 0 sent while
                            // processing keeps the last percent.
                            ProgressPercent = (double)task.Percent;
                            RaisePropertyChanged("ProgressPercent");
                            RaisePropertyChanged("ProgressPercentDisplay");
                            RaiseViewsRebindDataContexts();
                            break;
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Instance.Log(e, false);
                }
                finally
                {
                    CommonUtils.SetCurrentThreadUICulture(ci);
                }
            }
        }

        /// <summary>
        /// Only tasks whose Id equals TaskId and that report IsFilesTask are searched. Their
        /// elements are tried in order, and the first FilesEntry whose Id equals an element Id is
        /// returned. Otherwise the result is null.
        /// </summary>
        private FilesEntry GetFilesEntryById(IList<Model.DAL.Task.Task> tasks)
        {
            foreach (Model.DAL.Task.Task task in tasks)
            {
                if (task.Id == TaskId && task.IsFilesTask)
                {
                    Model.DAL.Task.ElementsTask filesTask = new Model.DAL.Task.ElementsTask(task);
                    if (filesTask.Elements.Count > 0)
                    {
                        foreach (Model.DAL.Task.TaskElement element in filesTask.Elements)
                        {
                            FilesEntry entry = FilesEntries.FirstOrDefault(fe => fe.Id == element.Id);
                            if (entry != null)
                                return entry;
                        }
                    }
                }
            }
            return null;
        }
        public void RaiseViewsRebindDataContexts()
        {
            RaisePropertyChanged(ViewRebindingPropertyName);
        }

        #endregion
 
        #region Copy & paste
        /// <summary>
        /// Linear search: with duplicate Ids the first entry wins, and an unknown id gives null.
        /// </summary>
        public FilesEntry GetFilesEntry(string id)
        {
            foreach (FilesEntry entry in FilesEntries)
            {
                if (entry.Id == id)
                    return entry;
            }
            return null;
        }
        /// <summary>
        /// Scalar state is copied through the setters, so the ProgressPercent and Status filters
        /// apply. A source percent of 0 keeps the current percent, and a source NoStatus is ignored
        /// while this task is Started.
        /// </summary>
        public void UpdateFrom(FilesTaskViewModel viewModel)
        {
            IsTurnedOn = viewModel.IsTurnedOn;
            ProgressPercent = viewModel.ProgressPercent;
            Status = viewModel.Status;
            TaskId = viewModel.TaskId;
            TaskSetViewModel = viewModel.TaskSetViewModel;
            TaskType = viewModel.TaskType;

            if (FilesEntries == null)
                FilesEntries = new ObservableCollection<FilesEntry>();

            // create copy of file entries
            IList<FilesEntry> newEntries = new List<FilesEntry>();
            // Each source entry is copied with new Includes and Excludes collections, so later
            // pattern edits in one view model do not reach the other.
            foreach (FilesEntry entry in viewModel.FilesEntries)
            {
                FilesEntry newEntry = new FilesEntry((string)entry.Value) {
                    Folder = entry.Folder,
                    Includes = new ObservableCollection<string>(entry.Includes),
                    Excludes = new ObservableCollection<string>(entry.Excludes),
                    IsChecked = entry.IsChecked,
                    IsComplete = entry.IsComplete,
                    Value = entry.Value,
                };
                newEntries.Add(newEntry);
            }

            // set IsChecked
            foreach (FilesEntry entry in newEntries)
            {
                // Entries are matched by their ToString text. A matched copy takes the existing
                // check mark but is then discarded, so the existing entry stays. Unmatched copies
                // are checked and appended, and entries missing from the source are not removed.
                // Example: existing C:\a unchecked, source C:\a and D:\b; only D:\b is added,
                // checked, and C:\a stays unchecked.
                FilesEntry existingEntry = FilesEntries.FirstOrDefault(existing => existing.ToString() == entry.ToString() /* this compares folder, includes and excludes */);
                if (existingEntry != null)
                    entry.IsChecked = existingEntry.IsChecked;
                else // newly added
                {
                    entry.IsChecked = true;

                    AddFileEntry(entry);
                }
            }
        }
        #endregion

        /// <summary>
        /// Builds one checked TaskElement per entry, each carrying a single Files record copied
        /// from the entry's folder and patterns. All elements go in one estimated-time event tagged
        /// with the task set's ViewModelId. Exceptions, including a null TaskSetViewModel, are
        /// logged rather than thrown.
        /// </summary>
        public void RequestElementsEstimatedTime(IList<FilesEntry> filesEntries)
        {
            CultureInfo ci = Thread.CurrentThread.CurrentUICulture;
            try
            {
                CommonUtils.SetCurrentThreadUICulture(null);
                IList<Model.DAL.Task.TaskElement> taskElements = new List<Model.DAL.Task.TaskElement>();
                foreach (FilesEntry entry in filesEntries)
                {
                    Model.DAL.Task.TaskElement element = new Model.DAL.Task.TaskElement()
                    {
                        Checked = true,
                        DisplayName = entry.DisplayValue,
                        Files = new List<Model.DAL.Files>(),
                        Id = entry.ToString(), // is used to detect it is FilesEntry and get SSD drives
                        Status = Model.DAL.Task.TaskStatus.NoStatus
                    };

                    Model.DAL.Files files = new Model.DAL.Files()
                    {
                        Folder = entry.Folder,
                        Includes = new List<string>(),
                        Excludes = new List<string>()
                    };
                    foreach (string include in entry.Includes)
                    {
                        files.Includes.Add(include);
                    }
                    foreach (string exclude in entry.Excludes)
                    {
                        files.Excludes.Add(exclude);
                    }

                    element.Files.Add(files);
                    taskElements.Add(element);
                }

                MainViewModel.ServiceModel.SendElementEstimatedTimeEvent(TaskSetViewModel.ViewModelId, taskElements);
            }
            catch (Exception e)
            {
                Logger.Instance.Log(e, false);
            }
            finally
            {
                CommonUtils.SetCurrentThreadUICulture(ci);
                // OperationInProgress is raised on the main view model whether or not the send
                // succeeded.
                MainViewModel.RaisePropertyChanged("OperationInProgress");
            }
        }

        /// <summary>
        /// An SSD volume is listed when any entry's folder starts with the volume's Path (a
        /// case-sensitive text prefix). Each volume appears at most once. For example, a volume
        /// with path C:\ matches folder C:\data. All entries are tested, not only the checked ones.
        /// </summary>
        public IList<Volume.VolumeViewModel> SsdDrivesAffected
        {
            get
            {
                IList<Volume.VolumeViewModel> result = new List<Volume.VolumeViewModel>();
                foreach (Volume.VolumeViewModel volume in MainViewModel.VolumeViewModels.Where(vol => vol.IsSsd))
                {
                    foreach (var entry in FilesEntries)
                    {
                        if (entry.Folder.StartsWith(volume.Path) && !result.Contains(volume))
                        {
                            result.Add(volume);
                        }
                    }
                }
                return result;
            }
        }
    }
}
