/*
 * Holds the wipe options for one task set and exposes them to the task view as bound properties:
 * wiping scheme, last-pass verification, NTFS metadata, file and directory slacks, skipped list
 * and log file. Each instance resolves the shared DisplayString and MainViewModel in Initialize.
 * It is filled from a TaskSetOptions record or copied from another instance through UpdateFrom,
 * and turned back into a record through the explicit operator. Most setters ask the owning
 * TaskSetViewModel to refresh EstimatedTimeDisplay. The slack setters also tick the matching
 * sub-elements of the owner's free-space tree, so the owner must be assigned before those setters
 * run or the tree is left alone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipeGUI.Model.DAL.Task;
using Jalsalio.UI.MVVM.Model;
using Jalsalio.UI.MVVM.ViewModel;

using Jalsalio.UI.UserControls.ViewModel;
using Jalsalio.UI.Utils;

namespace Jalsalio.UI.BCWipeGUI.ViewModel.Task
{
    /// <summary>
    /// View model of the task set options.
    /// </summary>
    public class TaskSetOptionsViewModel : GalaSoft.MvvmLight.ViewModelBase, IViewModel
    {

        #region Public Constants

        /// <summary>
        /// Used as the initial scheme name, as the fallback in SelectWipingSchemeEntry, and as one
        /// of the two names IsDemoWipingScheme accepts.
        /// </summary>
        public const string WipingSchemeNameDefault = "One random pass";

        public const string WipingSchemeNameBritishOnePass = "British HMG IS5 (Baseline)";

        #endregion

        #region Public Properties

        /// <summary>
        /// The display strings.
        /// </summary>
        public DisplayString DisplayString { get; private set; }

        /// <summary>
        /// The main view model.
        /// </summary>
        public MainViewModel MainViewModel { get; set; }

        /// <summary>
        /// The owning task set view model.
        /// </summary>
        public TaskSetViewModel TaskSetViewModel { get; set; }

        /// <summary>
        /// Names of available wiping schemes.
        /// Updated from the <see cref="MainViewModel.WipingSchemeEntries" />.
        /// </summary>
        public IList<WipingSchemeEntry> WipingSchemeEntries
        {
            get
            {
                // Reads straight through to MainViewModel on each get, so Initialize must have run
                // before any binding reads it.
                return MainViewModel.WipingSchemeEntries;
            }
        }

        /// <summary>
        /// Holds the name separately from the entry, so a name with no matching entry can still be
        /// stored and shown.
        /// </summary>
        private string _SelectedWipingSchemeName { get; set; } = WipingSchemeNameDefault;

        /// <summary>
        /// Wiping scheme name. The binding property.
        /// </summary>
        public string SelectedWipingSchemeName
        {
            get
            {
                return _SelectedWipingSchemeName;
            }
            set
            {
                // The name is stored even when no entry matches; in that case the previous entry
                // stays selected and no refresh is raised.
                _SelectedWipingSchemeName = value;
                foreach(var e in MainViewModel.WipingSchemeEntries)
                {
                    if (e.Name == value)
                    {
                        _selectedWipingSchemeEntry = e;
                        TaskSetViewModel?.RaisePropertyChanged("EstimatedTimeDisplay");
                        break;
                    }
                }
            }
        }

        private WipingSchemeEntry _selectedWipingSchemeEntry;

        /// <summary>
        /// Wiping scheme entry.
        /// </summary>
        public WipingSchemeEntry SelectedWipingSchemeEntry
        {
            get
            {
                return _selectedWipingSchemeEntry;
            }
            set
            {
                _selectedWipingSchemeEntry = value;
                // Setting the name looks the entry up again by name. For a null value the name
                // becomes null, nothing matches, and the entry stays null.
                SelectedWipingSchemeName = value?.Name;
                TaskSetViewModel?.RaisePropertyChanged("EstimatedTimeDisplay");
            }
        }

        private bool _VerifyLastPass;

        /// <summary>
        /// Verify last pass. The binding property.
        /// </summary>
        public bool VerifyLastPass
        {
            get
            {
                return _VerifyLastPass;
            }
            set
            {
                _VerifyLastPass = value;
                TaskSetViewModel?.RaisePropertyChanged("EstimatedTimeDisplay");
            }
        }



        /// <summary>
        /// NTFS file system dependent states disabled with NTFS redundant files.
        /// </summary>
        public bool WipeNtfsMftRecords
        {
            get
            {
                // IsMftRecordsEnabled always returns true, so in practice this returns the stored
                // flag.
                return IsMftRecordsEnabled && _wipeNtfsMftRecords;
            }
            set
            {
                _wipeNtfsMftRecords = value;
                TaskSetViewModel?.RaisePropertyChanged("EstimatedTimeDisplay");
            }
        }

        /// <summary>
        /// NTFS MFT record switch visible.
        /// </summary>
        public bool IsMftRecordsEnabled
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// NTFS Transaction Log files.
        /// </summary>
        public bool WipeNtfsTransactionLogFile
        {
            get
            {
                return _wipeNtfsTransactionLogFile;
            }
            set
            {
                _wipeNtfsTransactionLogFile = value;
                TaskSetViewModel?.RaisePropertyChanged("EstimatedTimeDisplay");
            }
        }
        /// <summary>
        /// These public fields are the raw backing values. Reading them skips the enable checks
        /// that the WipeNtfsMftRecords, WipeFileSlacks and WipeDirectorySlacks getters apply.
        /// </summary>
        public bool _wipeNtfsMftRecords;
        public bool _wipeNtfsTransactionLogFile;
        public bool _wipeFileSlacks;
        public bool _wipeDirectorySlacks;



        /// <summary>
        /// The binding property for the TaskView.
        /// It is not used for case that labels are shown as 'checked'
        /// </summary>
        [Obsolete("Do not use setter for raw data - use SetWipeFileSlacks function instead. Property called from external code is for display only")]
        public bool WipeFileSlacks
        {
            // Reports true whenever free-space wiping is off, whatever is stored. With the
            // wipe-free-space view model off or missing and the stored flag false, the getter
            // still returns true.
            get { return _wipeFileSlacks || !IsFileSlacksEnabled; }
            set
            {
                _wipeFileSlacks = value;
                CheckFileSlacksSubElements(_wipeFileSlacks);
                // Turning file slacks on also forces UseSkippedList on and notifies the view.
                // Turning them off leaves UseSkippedList as it was.
                if (_wipeFileSlacks)
                {
                    UseSkippedList = true;
                    RaisePropertyChanged("UseSkippedList");
                }
                TaskSetViewModel?.RaisePropertyChanged("EstimatedTimeDisplay");
            }
        }
        /// <summary>
        /// The aux function when we want to change the Wipe File Slack preference; makes sure the WFS tree elements are properly adjusted
        /// </summary>
        /// <param name="wipeFileSlacks"></param>
        public void SetWipeFileSlacks(bool wipeFileSlacks)
        {

            // Goes through AuxWipeFileSlacks, so the tree sub-elements are updated without forcing
            // UseSkippedList. AuxWipeFileSlacks already refreshes the estimate, so the refresh
            // below runs a second time.
            AuxWipeFileSlacks = wipeFileSlacks;
            RaisePropertyChanged("WipeFileSlacks");
            RefreshWFSEstimatedTime();
        }
        /// <summary>
        /// For correct estimated time display after WFS slack elements change
        /// </summary>
        public void RefreshWFSEstimatedTime()
        {
            // Both view models are refreshed, free-space first, and only when the owner and its
            // free-space view model both exist; otherwise nothing is raised.
            if (TaskSetViewModel != null && TaskSetViewModel.WipeFreeSpaceViewModel != null)
            {
                
                TaskSetViewModel.WipeFreeSpaceViewModel.RaisePropertyChanged("EstimatedTimeDisplay");
                TaskSetViewModel.RaisePropertyChanged("EstimatedTimeDisplay");
            }

        }
        /// <summary>
        /// Only when called from Aux File Slacks
        /// </summary>
        /// <param name="check"></param>
        public void CheckFileSlacksSubElements(bool check)
        {
            if (TaskSetViewModel != null && TaskSetViewModel.WipeFreeSpaceViewModel != null && TaskSetViewModel.WipeFreeSpaceViewModel.Elements != null)
            {
                TreeViewSubElementViewModel fileSlacksElement = null;
                foreach (TreeViewElementViewModel element in TaskSetViewModel.WipeFreeSpaceViewModel.Elements)
                {
                    // IsCheckedOnly is saved before the sub-element is changed and restored after,
                    // so ticking the sub-element leaves the element's own IsCheckedOnly value as
                    // it was.
                    bool backupIsCheckedOnly = element.IsCheckedOnly;
                    // Only the first sub-element with this id is changed. An element without one,
                    // or whose match is not a TreeViewSubElementViewModel, is skipped.
                    fileSlacksElement = element.SubElements.FirstOrDefault(subElement => subElement.Id == "fileSlacks") as TreeViewSubElementViewModel;
                    if (fileSlacksElement != null)
                        fileSlacksElement.IsChecked = check;
                    element.IsCheckedOnly = backupIsCheckedOnly;
                }
            }
        }
        /// <summary>
        /// Only when called from AuxDirectorySlacks'
        /// </summary>
        /// <param name="check"></param>
        public void CheckDirectorySlacksSubElements(bool check)
        {
            if (TaskSetViewModel != null && TaskSetViewModel.WipeFreeSpaceViewModel != null && TaskSetViewModel.WipeFreeSpaceViewModel.Elements != null)
            {
                TreeViewSubElementViewModel directorySlacksElement;
                foreach (TreeViewElementViewModel element in TaskSetViewModel.WipeFreeSpaceViewModel.Elements)
                {
                    bool backupIsCheckedOnly = element.IsCheckedOnly;

                    // Same save-and-restore pattern as CheckFileSlacksSubElements, but it targets
                    // the sub-element with id "directoryNodes".
                    directorySlacksElement = element.SubElements.FirstOrDefault(subElement => subElement.Id == "directoryNodes") as TreeViewSubElementViewModel;
                    if (directorySlacksElement != null)
                        directorySlacksElement.IsChecked = check;
                    element.IsCheckedOnly = backupIsCheckedOnly;
                }
            }
        }
        /// <summary>
        /// Auxiliary WFS property - only used in scenarios where we must check the Slacks alone
        /// Otherwise use SetWipeFileSlacks()
        /// </summary>
        public bool AuxWipeFileSlacks
        {
            get
            {
                return _wipeFileSlacks;
            }
            set
            {
                // Unlike the obsolete WipeFileSlacks setter, this neither forces UseSkippedList
                // nor raises a change for WipeFileSlacks. SetWipeFileSlacks adds that
                // notification.
                _wipeFileSlacks = value;
                CheckFileSlacksSubElements(_wipeFileSlacks);
                RefreshWFSEstimatedTime();
            }
        }

        /// <summary>
        /// Control visible depending on Wipe Free Space.
        /// Attention: Wipe File Slacks is also visible with Wipe Free Space off!
        /// </summary>
        public bool IsFileSlacksEnabled
        {
            get
            {
                // False when there is no owner or no free-space view model, which makes the
                // WipeFileSlacks getter report true.
                return TaskSetViewModel != null
                       && TaskSetViewModel.WipeFreeSpaceViewModel != null
                       && TaskSetViewModel.WipeFreeSpaceViewModel.IsTurnedOn;
            }
        }
        
        /// <summary>
        /// The binding property for the TaskView.
        /// It is not used for case that labels are shown as 'checked'
        /// </summary>
        [Obsolete("Do not use setter for raw data - use SetWipeDirectorySlacks function instead. Property called from external code is for display only")]
        public bool WipeDirectorySlacks
        {
            // IsDirectorySlacksEnabled always returns true, so this returns the stored flag.
            get { return IsDirectorySlacksEnabled && _wipeDirectorySlacks; }
            set
            {
                _wipeDirectorySlacks = value;
                CheckDirectorySlacksSubElements(_wipeDirectorySlacks);
                TaskSetViewModel?.RaisePropertyChanged("EstimatedTimeDisplay");
            }
        }
        /// <summary>
        /// Auxiliary WDS property - only used in scenarios where we must check the DirectorySlacks alone
        /// </summary>
        public bool AuxWipeDirectorySlacks
        {
            get
            {
                return _wipeDirectorySlacks;
            }
            set
            {
                // Pushes the value into the "directoryNodes" sub-elements, then refreshes both
                // estimates.
                _wipeDirectorySlacks = value;
                CheckDirectorySlacksSubElements(_wipeDirectorySlacks);
                RefreshWFSEstimatedTime();
            }
        }

        /// <summary>
        /// Attention: Wipe Directory Slacks is always visible!
        /// </summary>
        public bool IsDirectorySlacksEnabled
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Re-raises every getter that depends on enable state, for use after free-space wiping is
        /// switched on or off, because those getters derive their values and raise nothing by
        /// themselves.
        /// </summary>
        public void RaiseControlsEnabled()
        {
            RaisePropertyChanged("WipeNtfsMftRecords");
            RaisePropertyChanged("IsMftRecordsEnabled");
            RaisePropertyChanged("WipeFileSlacks");
            RaisePropertyChanged("IsFileSlacksEnabled");
            RaisePropertyChanged("WipeDirectorySlacks");
            RaisePropertyChanged("IsDirectorySlacksEnabled");
            RaisePropertyChanged("IsViewLogEnabled");
        }

        /// <summary>
        /// Use skiped list.
        /// </summary>
        public bool UseSkippedList
        {
            get { return _useSkippedList; }
            set
            {
                // Raises no change notification; callers such as the WipeFileSlacks setter raise
                // "UseSkippedList" themselves.
                _useSkippedList = value;
            }
        }
        public bool _useSkippedList = true;

        /// <summary>
        /// Skipped list array of strings.
        /// The binding property.
        /// </summary>
        public IList<string> SkippedList { get; set; } = new List<string>();

        /// <summary>
        /// WriteLog.
        /// </summary>
        public bool WriteLog
        {
            get { return _writeLog; }
            set
            {
                // Raises no change notification; Initialize raises "WriteLog" explicitly after
                // setting it.
                _writeLog = value;
            }

        }
        public bool _writeLog = true;

        /// <summary>
        /// Directory path to the log file.
        /// </summary>
        public string LogFilePath
        {
            get
            {
                return _LogFilePath;
            }
            set
            {
                _LogFilePath = value;

                // Only the file-name part after the last separator is cleaned. A value with no
                // '\\' or '/' is stored exactly as given.
                if (_LogFilePath != null)
                {
                    int iIndex = _LogFilePath.LastIndexOf('\\');
                    if (iIndex < 0)
                    {
                        iIndex = _LogFilePath.LastIndexOf('/');
                    }

                    if (iIndex >= 0)
                    {
                        string szFileName = _LogFilePath.Substring(iIndex + 1);
                        string szPathOnly = _LogFilePath.Substring(0, iIndex);

                        // A file name that is only an extension takes in the parent folder name.
                        // For "C:\logs\.txt" the name ".txt" becomes "logs\.txt", the separator is
                        // stripped, and the stored path becomes "C:\logs.txt".
                        if (szFileName.StartsWith("."))
                        {
                            // The last character of the folder part is dropped before searching
                            // for '\\'. If no '\\' is found, the search falls back to the last '/'
                            // in the full folder part.
                            iIndex = szPathOnly.Substring(0, szPathOnly.Length - 1).LastIndexOf('\\');
                            if (iIndex < 0)
                            {
                                iIndex = szPathOnly.LastIndexOf('/');
                            }

                            szFileName = _LogFilePath.Substring(iIndex + 1);
                        }
                        string szNewFileName = szFileName;

                        // Remove strange characters:
                        szNewFileName = szNewFileName.Replace(string.Format("{0}", '\\'), string.Empty);
                        szNewFileName = szNewFileName.Replace(string.Format("{0}", '/'), string.Empty);
                        // The check runs on the name before separators were stripped. On Windows
                        // both separators are invalid file name characters, so a name that had
                        // them is always rewritten. A name with no invalid characters leaves the
                        // stored path untouched.
                        if (szFileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                        {
                            foreach (char c in Path.GetInvalidFileNameChars())
                            {
                                szNewFileName = szNewFileName.Replace(string.Format("{0}", c), string.Empty);
                            }

                            // Rebuilds the path from the folder part, up to and including the
                            // separator, plus the cleaned name.
                            _LogFilePath = _LogFilePath.Substring(0, iIndex + 1) + szNewFileName;
                        }
                    }
                }
            }
        }
        public string _LogFilePath = string.Empty;

        /// <summary>
        /// Whether the 'View log after Wipe' control is enabled.
        /// </summary>
        public bool IsViewLogEnabled { get; set; } = true;

        #endregion

        #region Public methods

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="taskSetViewModel"></param>
        public TaskSetOptionsViewModel(TaskSetViewModel taskSetViewModel)
        {
            // Initialize runs before the owner is assigned, so notifications raised during it go
            // only to this instance's own listeners.
            Initialize();
            TaskSetViewModel = taskSetViewModel;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public TaskSetOptionsViewModel(TaskSetOptions options, TaskSetViewModel taskSetViewModel)
        {
            Initialize();

            // The owner is set before the options are applied, so the slack setters below update
            // the owner's tree and estimate.
            TaskSetViewModel = taskSetViewModel;

            if (options != null)
            {
                // Sets only the name. An unknown name is kept and leaves the entry null; it does
                // not fall back as SelectWipingSchemeEntry does.
                SelectedWipingSchemeName = options.WipeSchemeName;
                VerifyLastPass = options.VerifyLastPass;
                LogFilePath = options.LogFilePath;
                // The Aux setters are used so loading does not trigger the obsolete WipeFileSlacks
                // side effect of forcing UseSkippedList; UseSkippedList is then taken from the
                // record below.
                AuxWipeDirectorySlacks = options.WipeDirectorySlacks;
                AuxWipeFileSlacks = options.WipeFileSlacks;
                WipeNtfsMftRecords = options.WipeNtfsMftRecords;
                WipeNtfsTransactionLogFile = options.WipeNtfsTransactionLogFile;
                WriteLog = options.WriteLog;

                UseSkippedList = options.UseSkippedList;
                // Entries are appended to the list created by the initializer and are copied only
                // when the skipped list is enabled.
                if (UseSkippedList && options.SkippedList != null)
                {
                    foreach (var skiped in options.SkippedList)
                    {
                        SkippedList.Add(skiped);
                    }
                }
            }
        }

        /// <summary>
        /// Initialize.
        /// </summary>
        void Initialize()
        {
            // Both objects are resolved from the SimpleIoc default container, so they must be
            // registered before any instance is built.
            DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();
            MainViewModel = SimpleIoc.Default.GetInstance<MainViewModel>();
            // A null setting counts as false, so this overrides the field's initial true whenever
            // the setting is not explicitly true.
            WriteLog = (MainViewModel.ServiceModel.AppSettings.WriteLogFilesByDefault != null && (bool)MainViewModel.ServiceModel.AppSettings.WriteLogFilesByDefault);
            RaisePropertyChanged("WriteLog");
        }

        public static bool IsDemoWipingScheme(string wipingSchemeName)
        {
            // An exact, case-sensitive match against the two constant names.
            return (wipingSchemeName == WipingSchemeNameDefault || wipingSchemeName == WipingSchemeNameBritishOnePass);
        }

        /// <summary>
        /// Selects wiping scheme by name.
        /// </summary>
        /// <param name="name">Name.</param>
        public void SelectWipingSchemeEntry(string name)
        {
            // The name setter already searches the entries; the search below repeats it so that a
            // miss can be handled.
            SelectedWipingSchemeName = name;
            foreach (var e in MainViewModel.WipingSchemeEntries)
            {
                if (e.Name == SelectedWipingSchemeName)
                {
                    _selectedWipingSchemeEntry = e;
                    TaskSetViewModel?.RaisePropertyChanged("EstimatedTimeDisplay");
                    return;
                }
            }
            // On a miss the name is reset to the default without looking up the default's entry,
            // and the previously selected entry stays in place.
            _SelectedWipingSchemeName = WipingSchemeNameDefault;
            TaskSetViewModel?.RaisePropertyChanged("EstimatedTimeDisplay");
        }

        /// <summary>
        /// Count of the task set view models by name in the main view model.
        /// </summary>
        /// <returns>The count.</returns>
        int CountOfViewModelsByName(string name)
        {
            // Returns the size of the list MainViewModel builds for this name.
            return MainViewModel.GetTaskSetViewModelsByName(name).Count;
        }

        /// <summary>
        /// Updates the path to the log file if used.
        /// </summary>
        public void AssignLogFile()
        {
            // When logging is on, the owner must be set, because its Name is read without a null
            // check.
            if (WriteLog)
            {
                var logName = string.Empty;
                if (string.IsNullOrEmpty(TaskSetViewModel.Name))
                {
                    // An unnamed task gets the localized task label plus the current short date.
                    // If that date format uses '/', the LogFilePath setter strips the slashes from
                    // the file name.
                    logName = DisplayString.WipingTask + " - " + DateTime.Now.ToShortDateString();
                }
                else
                {
                    logName = TaskSetViewModel.Name;
                }
                logName = logName + ".txt";
                if (string.IsNullOrEmpty(MainViewModel.AppSettingsViewModel.LogsLocation))
                {
                    // An empty logs location in the app settings falls back to the default user
                    // log folder.
                    LogFilePath = Path.Combine(AppSettingsViewModel.DefaultUserLogPath, logName);
                }
                else
                {
                    LogFilePath = Path.Combine(MainViewModel.AppSettingsViewModel.LogsLocation, logName);
                }

                // Runs after the setter has cleaned the file name, so it only turns '/' separators
                // left in the folder part into '\\'.
                LogFilePath = LogFilePath?.Replace(@"/", @"\");
            }
            else
                LogFilePath = string.Empty;
            RaisePropertyChanged("LogFilePath");
            // Always set to true, without a change notification.
            IsViewLogEnabled = true;
        }

        public void UpdateFrom(IViewModel viewModel, bool preserveCheckedElements = false)
        {
            // Any other view model type is ignored.
            if (viewModel is TaskSetOptionsViewModel taskSetOptionsViewModel)
            {
                // properties
                SelectWipingSchemeEntry(taskSetOptionsViewModel.SelectedWipingSchemeName);
                // The owner is taken from the source before the slack setters run, so those
                // setters update the source owner's tree. The scheme selection above still
                // notifies the previous owner.
                TaskSetViewModel = taskSetOptionsViewModel.TaskSetViewModel;
                UseSkippedList = taskSetOptionsViewModel.UseSkippedList;
                VerifyLastPass = taskSetOptionsViewModel.VerifyLastPass;
                AuxWipeDirectorySlacks = taskSetOptionsViewModel.AuxWipeDirectorySlacks;
                AuxWipeFileSlacks = taskSetOptionsViewModel.AuxWipeFileSlacks;
                WipeNtfsMftRecords = taskSetOptionsViewModel.WipeNtfsMftRecords;
                WipeNtfsTransactionLogFile = taskSetOptionsViewModel.WipeNtfsTransactionLogFile;
                WriteLog = taskSetOptionsViewModel.WriteLog;
                // The source path passes through this instance's setter again, so it is cleaned a
                // second time.
                LogFilePath = taskSetOptionsViewModel.LogFilePath;
                IsViewLogEnabled = taskSetOptionsViewModel.IsViewLogEnabled;
            }
        }

        public void ProcessDalObject(MVVM.Model.DAL.DalObject tmjo)
        {
        }

        public void SaveSettings()
        {
        }

        public void RestoreSettings()
        {
        }

        public void RaisePropertiesChanged()
        {
        }

        public long ViewModelId { get; set; }

        public ViewBindables ViewBindables { get; set; }

        public IViewModel Clone()
        {
            // Callers going through IViewModel get NotSupportedException; instances are copied
            // with UpdateFrom instead.
            throw new NotSupportedException();
        }

        public void ApplyRecentValues()
        {
            // Throws NotSupportedException on every call.
            throw new NotSupportedException();
        }

        #endregion

        #region operators

        /// <summary>
        /// Reads the displayed, gated properties rather than the raw fields, so WipeFileSlacks is
        /// written as true whenever free-space wiping is off.
        /// </summary>
        public static explicit operator TaskSetOptions(TaskSetOptionsViewModel viewModel)
        {
            TaskSetOptions taskSetOptions = new TaskSetOptions();
            taskSetOptions.WipeSchemeName             = viewModel.SelectedWipingSchemeName;
            taskSetOptions.VerifyLastPass             = viewModel.VerifyLastPass;
            taskSetOptions.WipeDirectorySlacks        = viewModel.WipeDirectorySlacks;
            taskSetOptions.WipeFileSlacks             = viewModel.WipeFileSlacks;
            taskSetOptions.UseSkippedList             = viewModel.UseSkippedList;
            taskSetOptions.WipeNtfsMftRecords         = viewModel.WipeNtfsMftRecords;
            taskSetOptions.WipeNtfsTransactionLogFile = viewModel.WipeNtfsTransactionLogFile;
            taskSetOptions.WriteLog                   = viewModel.WriteLog;
            // When logging is off the record gets a null path, whatever path is held here.
            taskSetOptions.LogFilePath = viewModel.WriteLog ? viewModel.LogFilePath : null;
            // An empty or disabled list leaves the record's SkippedList unset. Otherwise its
            // entries are copied into a new list owned by the record.
            if (viewModel.UseSkippedList && viewModel.SkippedList.Count > 0)
            {
                taskSetOptions.SkippedList = new List<string>();
                foreach (string skipped in viewModel.SkippedList)
                {
                    taskSetOptions.SkippedList.Add(skipped);
                }
            }

            return taskSetOptions;
        }

        #endregion
    }
}
