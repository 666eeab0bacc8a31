/*
 * Holds one files-wiping task of a task set: its FilesEntry targets, whether it is turned on, and
 * its status, progress and estimated time. Entries are added directly or merged in from another
 * instance by UpdateFrom. RequestElementsEstimatedTime sends them as task elements to the model,
 * and ProcessDalObject applies incoming TaskState and Progress objects to status, progress and
 * per-entry completion. Status and ProgressPercent feed the derived flags IsPending, IsRunning,
 * IsComplete and IsEstimatedTimeShown, which are re-raised whenever those change. Display strings
 * and the main view model come from the SimpleIoc container at construction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;

using Jalsalio.UI.BCWipe.Shared.BCWipe.Model;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;

using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows;
using Jalsalio.UI.Windows.Diagnostics;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;


using TaskStatus = Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks.TaskStatus;

using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Volume;


namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Task
{
    using Task = Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks.Task;

    public class FilesTaskViewModel : Jalsalio.UI.MVVM.ViewModel.ViewModelBase, ITaskViewModel, ITurnableOn, IRebinding
    {
        public DisplayString DisplayString { get; set; }

        private bool _isTurnedOn = false;
        public bool IsTurnedOn
        {
            get { return _isTurnedOn; }
            // The setter raises nothing for this object's own properties; it refreshes the owning
            // task set's enabled controls, emptiness and estimated-time display, which depend on
            // whether this task is on.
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
        /// True when the current on/off state differs from IsTurnedOnOriginal.
        /// </summary>
        public bool IsRestartWarningShown => !(IsTurnedOn == IsTurnedOnOriginal);

        public long TaskSetId { get; set; } = -1;
        public Task.TaskType TaskType { get; set; } = Task.TaskType.Undefined;

        public BCWipeMainViewModel MainViewModel { get; set; }

        public TaskSetViewModel TaskSetViewModel { get; set; }

        /// <summary>
        /// For each entry the drive is the character before the last ':' found at index 1 or later,
        /// e.g. "C:\Data" gives "C:"; an entry without such a colon adds nothing, and several
        /// entries on one drive add it several times.
        /// </summary>
        public IList<string> DrivesAffected
        {
            get
            {
                IList<string> drives = new List<string>();
                foreach (FilesEntry entry in FilesEntries)
                {
                    string drive = null;
                    for (int i = 1; i < entry.Folder.Length; i++)
                    {
                        if (entry.Folder[i] == ':')
                        {
                            drive = string.Concat(entry.Folder[i - 1], ':');
                        }
                    }
                    if (drive != null)
                    {
                        drives.Add(drive);
                    }
                }
                return drives;
            }
        }
        public ObservableCollection<FilesEntry> FilesEntries { get; set; }

        public void AddFileEntry(FilesEntry entry)
        {
            FilesEntries.Add(entry);
        }
        public FilesEntry SelectedFilesEntry { get; set; }


        /// <summary>
        /// Marks every entry checked, then asks the model for estimated times of all entries,
        /// passing a copy of the collection.
        /// </summary>
        public void CheckAllFileEntries()
        {
            CheckAll(FilesEntries);
            RequestElementsEstimatedTime(new List<FilesEntry>(FilesEntries));
        }

        private void CheckAll(ObservableCollection<FilesEntry> fileEntries)
        {
            // The loop sets IsChecked through a snapshot list that holds the same entry objects.
            IList<FilesEntry> clonedEntries = new List<FilesEntry>(fileEntries);
            for (int i = 0; i < fileEntries.Count(); i++)
            {
                clonedEntries[i].IsChecked = true;
            }
        }

        #region Estimated time

        public TimeSpan EstimatedTime
        {
            // Only checked entries contribute; with no checked entries the total is zero.
            get
            {
                TimeSpan estimatedTime = TimeSpan.Zero;
                foreach (FilesEntry entry in FilesEntries.Where(fe => fe.IsChecked))
                {
                    estimatedTime = estimatedTime + entry.EstimatedTime;
                }

                return estimatedTime;
            }
        }

        /// <summary>
        /// EstimatedTime multiplied by the number of wipe passes.
        /// </summary>
        public TimeSpan EffectiveEstimatedTime
        {
            get
            {
                TimeSpan et = EstimatedTime;

                if (TaskSetViewModel != null && TaskSetViewModel.OptionsViewModel != null &&
                    !string.IsNullOrEmpty(TaskSetViewModel.OptionsViewModel.SelectedWipingSchemeName))
                {
                    // The selected scheme is looked up by name among the current user's schemes
                    // first, then the local user's; CurrentUser itself is dereferenced without a
                    // check, so it must be present whenever a scheme name is selected.
                    WipingScheme foundScheme = null;

                    if (MainViewModel.Model.ComputerState.CurrentUser.WipingSchemes != null)
                    {
                        foundScheme = MainViewModel.Model.ComputerState.CurrentUser.WipingSchemes.FirstOrDefault(wipingScheme => wipingScheme.Name == TaskSetViewModel.OptionsViewModel.SelectedWipingSchemeName);
                    }

                    if (foundScheme == null && MainViewModel.Model.ComputerState.LocalUser != null
                        && MainViewModel.Model.ComputerState.LocalUser.WipingSchemes != null)
                    {
                        foundScheme = MainViewModel.Model.ComputerState.LocalUser.WipingSchemes.FirstOrDefault(wipingScheme => wipingScheme.Name == TaskSetViewModel.OptionsViewModel.SelectedWipingSchemeName);
                    }

                    if (foundScheme != null)
                    {
                        // E.g. 90 s estimated with a three-pass scheme gives 270 s; when no scheme
                        // matches, the plain estimate is returned.
                        et = TimeSpan.FromTicks(EstimatedTime.Ticks * foundScheme.Passes.Count);
                    }
                }

                return et;
            }
        }

        /// <summary>
        /// Formats the pass-scaled estimate with the localized short unit names.
        /// </summary>
        public string EstimatedTimeDisplay => StringUtils.TimeSpanToString(EffectiveEstimatedTime, DisplayString.MillisecondsShort, DisplayString.SecondsShort, DisplayString.MinutesShort, DisplayString.HoursShort, DisplayString.DaysShort);
        /// <summary>
        /// The estimate is shown only while the task is on, not running and not complete.
        /// </summary>
        public bool IsEstimatedTimeShown => IsTurnedOn && !IsRunning && !IsComplete;

        #endregion


        public FilesTaskViewModel()
        {
            // Both DisplayString and BCWipeMainViewModel must already be registered in SimpleIoc.
            DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();
            MainViewModel = SimpleIoc.Default.GetInstance<BCWipeMainViewModel>();
            FilesEntries = new ObservableCollection<FilesEntry>();
        }

        
        /// <summary>
        /// RaiseViewsRebindDataContexts raises PropertyChanged under this name so views rebind;
        /// subclasses may override the name.
        /// </summary>
        public virtual string ViewRebindingPropertyName => "Focusable";

        public bool ViewRebindingProperty { get; set; }

        private double _progressPercent = 0;
        private const int PercentInternal = -1;
        public double ProgressPercent
        {
            get => _progressPercent;
            // Values of zero or below, including the -1 marker, are ignored, so progress moves
            // only to positive values; ClearProgressPercent is the only way back to zero.
            set
            {
                if (value != PercentInternal)
                {
                    if (value > 0)
                    {
                        _progressPercent = value;
                        RaisePropertyChanged(nameof(ProgressPercent));
                        RaisePropertyChanged(nameof(ProgressPercentDisplay));
                    }
                }
            }
        }

        /// <summary>
        /// Truncates toward zero, e.g. 99.7 shows as 99.
        /// </summary>
        public int ProgressPercentDisplay => (int)ProgressPercent;

        public void ClearProgressPercent()
        {
            // Writes the field directly to bypass the setter's positive-only rule.
            _progressPercent = 0;

            RaisePropertyChanged(nameof(ProgressPercent));
            RaisePropertyChanged(nameof(ProgressPercentDisplay));
        }



        private TaskStatus _status = TaskStatus.NoStatus;

        /// <summary>
        /// Task status
        /// </summary>
        public TaskStatus Status
        {
            get => _status;
            // A NoStatus arriving while Started is dropped, so a running task is not reset to
            // pending. Every accepted value sets IsCompleteDisplayed, and Finished forces progress
            // to 100 in the field; all derived flags are re-raised afterwards.
            set
            {
                if (_status == TaskStatus.Started && value == TaskStatus.NoStatus)
                {
                    return;
                }

                IsCompleteDisplayed = true;

                _status = value;
                if (_status == TaskStatus.Finished)
                {
                    _progressPercent = 100;
                }

                RaisePropertyChanged(nameof(ProgressPercent));
                RaisePropertyChanged(nameof(ProgressPercentDisplay));
                RaisePropertyChanged(nameof(IsPending));
                RaisePropertyChanged(nameof(IsRunning));
                RaisePropertyChanged(nameof(IsComplete));
                RaisePropertyChanged(nameof(IsPercentValid));
                RaisePropertyChanged(nameof(IsEstimatedTimeShown));
            }
        }

        public bool IsCompleteDisplayed { get; set; }

        /// <summary>
        /// Every derived flag requires IsTurnedOn; IsRunning and IsPercentValid use the same
        /// condition.
        /// </summary>
        public bool IsPending => IsTurnedOn && Status == TaskStatus.NoStatus;

        public bool IsRunning => IsTurnedOn && Status == TaskStatus.Started;

        public bool IsPercentValid => IsTurnedOn && Status == TaskStatus.Started;

        /// <summary>
        /// IsCompleteDisplayed is set only by the Status setter, so IsComplete stays false until a
        /// status has been accepted.
        /// </summary>
        public bool IsComplete => IsTurnedOn && Status == TaskStatus.Finished && IsCompleteDisplayed;


        /// <summary>
        /// Dispatches on the runtime type; objects that are neither TaskState nor Progress are
        /// ignored.
        /// </summary>
        public void ProcessDalObject(BCWipeFamilyJsonDalObject tmjo)
        {
            if (tmjo is TaskState rtmjo)
            {
                // A NoStatus in a TaskState never overwrites the current status here.
                if (rtmjo.Status != TaskStatus.NoStatus)
                {
                    Status = rtmjo.Status;
                    RaisePropertyChanged(nameof(IsPending));
                    RaisePropertyChanged(nameof(IsComplete));
                }
                // Only the first meta element's status is checked; when it is finished, the
                // elements are wrapped in an ElementsTask of the reported type so that
                // GetFilesEntryById can find the entry, which is then flagged complete and
                // notified.
                if (rtmjo.MetaElements != null && rtmjo.MetaElements.Count > 0 &&
                    rtmjo.MetaElements[0].Status == TaskStatus.Finished)
                {
                    IList<Task> elTask = new List<Task>();
                    elTask.Add(new ElementsTask()
                    {
                        Type = rtmjo.TaskType,
                        Elements = rtmjo.MetaElements
                    });
                    FilesEntry entry = GetFilesEntryById(elTask);
                    if (entry != null)
                    {
                        entry.IsComplete = true;
                        entry.RaisePropertyChanged("IsComplete");
                        entry.RaisePropertyChanged("IsInProgress");
                    }
                }
            }
            else if (tmjo is Progress progress)
            {
                // The UI culture is saved, replaced through SetCurrentThreadUICulture(null) while
                // processing, and restored in finally even when an exception occurs.
                CultureInfo oldCi = Thread.CurrentThread.CurrentUICulture;
                try
                {
                    Windows.Utils.SetCurrentThreadUICulture(null);
                    foreach (Task task in progress.Tasks)
                    {
                        // Only the first task with this view model's TaskType is applied;
                        // Percent.Value throws when Percent is null, and that is caught and logged
                        // with progress unchanged.
                        if (task.Type == TaskType)
                        {
                            ProgressPercent = task.Percent.Value;

                            // Notifications are raised even when the setter ignored the value,
                            // then views are asked to rebind.
                            RaisePropertyChanged(nameof(ProgressPercent));
                            RaisePropertyChanged(nameof(ProgressPercentDisplay));
                            RaiseViewsRebindDataContexts();
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    DebugLogger.Instance.Log(ex);
                    // do nothing
                }
                finally
                {
                    Windows.Utils.SetCurrentThreadUICulture(oldCi);
                }
            }
        }

        /// <summary>
        /// Considers only tasks of this TaskType that are files tasks, and returns the first entry
        /// whose Id equals an element Id, checking elements in order; null when none matches.
        /// </summary>
        private FilesEntry GetFilesEntryById(IList<Task> tasks)
        {
            foreach (Task task in tasks)
            {
                if (task.Type == TaskType && task.IsFilesTask)
                {
                    ElementsTask et = new ElementsTask(task);
                    if (et.Elements.Count > 0)
                    {
                        // only one metatarget is passed
                        foreach (TaskElement element in et.Elements)
                        {
                            FilesEntry foundEntry = FilesEntries.FirstOrDefault(entry => entry.Id == element.Id);
                            if (foundEntry != null)
                            {
                                return foundEntry;
                            }
                        }
                    }
                }
            }

            return null;
        }

        

        public void RaiseViewsRebindDataContexts() => RaisePropertyChanged(ViewRebindingPropertyName);

        /// <summary>
        /// Linear search that returns the first entry with the given Id, or null.
        /// </summary>
        public FilesEntry GetFilesEntry(string id)
        {
            foreach (FilesEntry entry in FilesEntries)
            {
                if (entry.Id == id)
                {
                    return entry;
                }
            }

            return null;
        }
        public void UpdateFrom(FilesTaskViewModel viewModel)
        {
            // IsTurnedOn is set before TaskSetViewModel is replaced, so its notifications reach
            // the previously attached task set; ProgressPercent and Status go through their
            // setters, so non-positive progress or a Started-to-NoStatus change is dropped.
            IsTurnedOn = viewModel.IsTurnedOn;
            ProgressPercent = viewModel.ProgressPercent;
            Status = viewModel.Status;
            TaskType = viewModel.TaskType;

            TaskSetViewModel = viewModel.TaskSetViewModel;

            TaskType = viewModel.TaskType;

            if (FilesEntries == null)
            {
                FilesEntries = new ObservableCollection<FilesEntry>();
            }

            IList<FilesEntry> fileEntries = new List<FilesEntry>();
            foreach (FilesEntry entry in viewModel.FilesEntries)
            {
                // Casting Value to string throws InvalidCastException for any other type; the
                // clone gets new pattern collections, so it shares none with the source.
                FilesEntry clone = new FilesEntry((string)entry.Value);

                clone.Folder = entry.Folder;

                clone.Includes = new ObservableCollection<string>(entry.Includes);
                clone.Excludes = new ObservableCollection<string>(entry.Excludes);
                clone.IsChecked = entry.IsChecked;
                clone.IsComplete = entry.IsComplete;
                clone.Value = entry.Value;

                fileEntries.Add(clone);
            }

            foreach (FilesEntry newEntry in fileEntries)
            {
                // Entries are matched by their ToString key; unmatched clones are added checked,
                // matched ones leave the existing entry in place, and entries absent from the
                // source are kept.
                FilesEntry foundEntry = FilesEntries.FirstOrDefault(entry => entry.ToString() == newEntry.ToString());

                if (foundEntry != null)
                {
                    newEntry.IsChecked = foundEntry.IsChecked;
                }
                else
                {
                    newEntry.IsChecked = true;
                    AddFileEntry(newEntry);
                }
            }
        }


        /// <summary>
        /// Builds one element per entry, with Id set to the entry's ToString key and a single Files
        /// copy, and sends them under the task set's ViewModelId. Any exception, including one from
        /// a null TaskSetViewModel, is logged rather than thrown; finally restores the culture and
        /// raises OperationInProgress on the main view model.
        /// </summary>
        public void RequestElementsEstimatedTime(IList<FilesEntry> filesEntries)
        {
            CultureInfo oldCi = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Windows.Utils.SetCurrentThreadUICulture(null);

                IList<TaskElement> elements = new List<TaskElement>();
                foreach (FilesEntry entry in filesEntries)
                {
                    TaskElement element = new TaskElement
                    {
                        Checked = true,
                        DisplayName = entry.DisplayValue,
                        Files = new List<Files>(),
                        Id = entry.ToString(),
                        Status = TaskStatus.NoStatus
                    };
                    Files files = new Files()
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

                    elements.Add(element);
                }

                MainViewModel.Model.SendEventElementEstimatedTime(TaskSetViewModel.ViewModelId, elements);
            }
            catch (Exception ex)
            {
                DebugLogger.Instance.Log(ex);
            }
            finally
            {
                Windows.Utils.SetCurrentThreadUICulture(oldCi);
                MainViewModel.RaisePropertyChanged("OperationInProgress");
            }
        }


        


        /// <summary>
        /// Returns the SSD volumes whose Path is a prefix of some entry folder (case-sensitive
        /// StartsWith), each volume at most once, in VolumeViewModels order.
        /// </summary>
        public IList<VolumeViewModel> SsdDrivesAffected 
        {
            get
            {
                IList<VolumeViewModel> volumes = new List<VolumeViewModel>();

                foreach (VolumeViewModel vol in MainViewModel.VolumeViewModels.Where(vol => vol.IsOnSsd))
                {
                    foreach (FilesEntry entry in FilesEntries)
                    {
                        if (entry.Folder.StartsWith(vol.Path) && !volumes.Contains(vol))
                        {
                            volumes.Add(vol);
                        }
                    }
                }

                return volumes;
            }
        }
    }
}
