/*
 * Holds the wipe options for one task set: the wiping scheme, last-pass verification, NTFS
 * metadata, file and directory slack, a skipped-path list and a log file path. It converts these
 * to and from TaskSetOptions through the options constructor and the explicit operator, and Clone
 * round-trips through both. Most setters end by raising EstimatedTimeDisplay on the owning
 * TaskSetViewModel, and the slack setters also check or uncheck matching sub-nodes in that owner's
 * WipeFreeSpaceViewModel tree. Whether the slack options are enabled is read live from the owner's
 * physical-disk and free-space view models, so RaiseControlsEnabled has to be called after those
 * change. The constructors that take an owner run InitializeDefault before storing it, which needs
 * Recent and BCWipeMainViewModel registered in SimpleIoc.
 */
namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Task {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Ioc;
    using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;
    using Jalsalio.UI.MVVM.Model.DAL;
    using Jalsalio.UI.MVVM.ViewModel;
    using Jalsalio.UI.UserControls.ViewModel;

    public class TaskSetOptionsViewModel : Jalsalio.UI.MVVM.ViewModel.ViewModelBase, IViewModel {
        #region Private Fields

        /// <summary>
        /// Resolved entry for the selected scheme name; it keeps its previous value when a name
        /// matches no entry.
        /// </summary>
        private WipingSchemeEntry _selectedWipingSchemeEntry;
        private bool _VerifyLastPass;
        /// <summary>
        /// Owning task set; it is the target of the estimate notices and the source of the enabled
        /// states, and while it is null those notices and tree updates are skipped.
        /// </summary>
        private TaskSetViewModel _TaskSetViewModel;

        #endregion

        #region Public Properties

        public ViewBindables ViewBindables {
            get;
            set;
        }

        /// <summary>
        /// Both lookups go to the SimpleIoc container on each access, so a type that is not
        /// registered fails at the point of use.
        /// </summary>
        public DisplayString DisplayString => SimpleIoc.Default.GetInstance<DisplayString>();

        public BCWipeMainViewModel MainViewModel => SimpleIoc.Default.GetInstance<BCWipeMainViewModel>();

        public IList<WipingSchemeEntry> WipingSchemeEntries => MainViewModel.WipingSchemeEntries;

        /// <summary>
        /// Stores the name first, then resolves the entry by exact, case-sensitive name; the first
        /// match wins and ends the search. If MainViewModel is null the name is kept but the entry
        /// is not updated.
        /// </summary>
        public string SelectedWipingSchemeName {
            get {
                return _selectedWipingSchemeName;
            }

            set {
                _selectedWipingSchemeName = value;

				if (MainViewModel == null) {
					return;
				}

                foreach (var wipingSchemeEntry in MainViewModel.WipingSchemeEntries) {
                    if (wipingSchemeEntry.Name == value) {
                        _selectedWipingSchemeEntry = wipingSchemeEntry;
                        TaskSetViewModel?.RaisePropertyChanged("EstimatedTimeDisplay");
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Setting the entry also routes its name through SelectedWipingSchemeName, which searches
        /// again. If two entries share a name, the first one in the list ends up selected. A null
        /// entry sets a null name.
        /// </summary>
        public WipingSchemeEntry SelectedWipingSchemeEntry {
            get {
                return _selectedWipingSchemeEntry;
            }

            set {
                _selectedWipingSchemeEntry = value;
                SelectedWipingSchemeName = value?.Name;
                TaskSetViewModel?.RaisePropertyChanged("EstimatedTimeDisplay");
            }
        }

        public bool VerifyLastPass {
            get {
                return _VerifyLastPass;
            }

            set {
                _VerifyLastPass = value;
                TaskSetViewModel?.RaisePropertyChanged("EstimatedTimeDisplay");
            }
        }

        public bool _wipeNtfsMftRecords;
        /// <summary>
        /// IsMftRecordsEnabled is constant true, so the getter returns the stored flag.
        /// </summary>
        public bool WipeNtfsMftRecords {
            get {
                return IsMftRecordsEnabled && _wipeNtfsMftRecords;
            }

            set {
                _wipeNtfsMftRecords = value;
                TaskSetViewModel?.RaisePropertyChanged("EstimatedTimeDisplay");
            }
        }

        public bool IsMftRecordsEnabled {
            get {
                return true;
            }
        }

        public bool _wipeNtfsTransactionLogFile;
        public bool WipeNtfsTransactionLogFile {
            get {
                return _wipeNtfsTransactionLogFile;
            }

            set {
                _wipeNtfsTransactionLogFile = value;
                TaskSetViewModel?.RaisePropertyChanged("EstimatedTimeDisplay");
            }
        }

        public bool _wipeFileSlacks;
        /// <summary>
        /// Returns true whenever file slack is not enabled, whatever the stored flag is. For
        /// example, with no owner IsFileSlacksEnabled is false, so this returns true even when
        /// _wipeFileSlacks is false.
        /// </summary>
        public bool GetWipeFileSlacks() {
            return _wipeFileSlacks || !IsFileSlacksEnabled;
        }
        [Obsolete("Do not use setter for raw data - use SetWipeFileSlacks function instead. Property called from external code is for display only")]
        public bool WipeFileSlacks {
            get {
                return _wipeFileSlacks || !IsFileSlacksEnabled;
            }

            // Besides storing the value, the setter syncs the "fileSlacks" tree nodes and couples
            // UseSkippedList to slack wiping. Turning file slack on always turns the skipped list
            // on. Turning it off clears the skipped list only if directory slack is also off,
            // because that option still uses the list.
            set {
                _wipeFileSlacks = value;
                CheckFileSlacksSubElements(_wipeFileSlacks);

                if (_wipeFileSlacks == true) {
                    UseSkippedList = true;
                    RaisePropertyChanged("UseSkippedList");
                } else if (_wipeDirectorySlacks == false) {
                    UseSkippedList = false;
                    RaisePropertyChanged("UseSkippedList");
                }

                TaskSetViewModel?.RaisePropertyChanged("EstimatedTimeDisplay");
            }
        }

        /// <summary>
        /// Goes through InternalWipeFileSlacks, so unlike the WipeFileSlacks setter it leaves
        /// UseSkippedList untouched.
        /// </summary>
        public void SetWipeFileSlacks(bool wipeFileSlacks) {
            InternalWipeFileSlacks = wipeFileSlacks;
            RaisePropertyChanged("WipeFileSlacks");
            RefreshWfsEstimatedTime();
        }

        public void SetWipeDirectorySlacks(bool wipeDirectorySlacks) {
            InternalWipeDirectorySlacks = wipeDirectorySlacks;
            RaisePropertyChanged("WipeDirectorySlacks");
            RefreshWfsEstimatedTime();
        }

        public void SetWipeNtfsMftRecords(bool wipeNtfsMftRecords) {
            WipeNtfsMftRecords = wipeNtfsMftRecords;
            RaisePropertyChanged("WipeNtfsMftRecords");
            RefreshWfsEstimatedTime();
        }

        public void SetUseSkippedList(bool useSkippedList) {
            UseSkippedList = useSkippedList;
            RaisePropertyChanged("UseSkippedList");
            RefreshWfsEstimatedTime();
        }

        public void SetWriteLog(bool writeLog) {
            WriteLog = writeLog;
            RaisePropertyChanged("WriteLog");
            RefreshWfsEstimatedTime();
        }

        /// <summary>
        /// Both notices are raised only when the owner has a WipeFreeSpaceViewModel. Without one,
        /// the owner's own EstimatedTimeDisplay is not refreshed here either.
        /// </summary>
        public void RefreshWfsEstimatedTime() {
            if (TaskSetViewModel != null) {
                if (TaskSetViewModel.WipeFreeSpaceViewModel != null) {
                    TaskSetViewModel.WipeFreeSpaceViewModel.RaisePropertyChanged("EstimatedTimeDisplay");
                    TaskSetViewModel.RaisePropertyChanged("EstimatedTimeDisplay");
                }
            }
        }

        /// <summary>
        /// For each top-level tree element, sets its "fileSlacks" sub-node to the given state. It
        /// saves the element's IsCheckedOnly first and writes it back afterwards, so any change
        /// that checking the child makes to the parent's own flag is undone. Elements without that
        /// sub-node are left as they were.
        /// </summary>
        public void CheckFileSlacksSubElements(bool check) {
            if (TaskSetViewModel != null) {
                var defaultElement = TaskSetViewModel.WipeFreeSpaceViewModel;
                if (defaultElement != null && defaultElement.Elements != null) {
                    foreach (TreeViewElementViewModel element in defaultElement.Elements) {
                        bool partingValue = element.IsCheckedOnly;
                        TreeViewSubElementViewModel fileSlackNode = element.SubElements.FirstOrDefault(subElement => subElement.Id == "fileSlacks");
                        if (fileSlackNode != null) {
                            fileSlackNode.IsChecked = check;
                        }
                        element.IsCheckedOnly = partingValue;
                    }
                }
            }
        }

        /// <summary>
        /// Same save-and-restore pattern as CheckFileSlacksSubElements, applied to the
        /// "directoryNodes" sub-node.
        /// </summary>
        public void CheckDirectorySlacksSubElements(bool check) {
            if (TaskSetViewModel != null) {
                var defaultElement = TaskSetViewModel.WipeFreeSpaceViewModel;
                if (defaultElement != null && defaultElement.Elements != null) {
                    foreach (TreeViewElementViewModel element in defaultElement.Elements) {
                        bool partingValue = element.IsCheckedOnly;
                        TreeViewSubElementViewModel directoryNodesElement = element.SubElements.FirstOrDefault(subElement => subElement.Id == "directoryNodes");
                        if (directoryNodesElement != null) {
                            directoryNodesElement.IsChecked = check;
                        }
                        element.IsCheckedOnly = partingValue;
                    }
                }
            }
        }

        /// <summary>
        /// Raw flag without the enabled rule. Its setter syncs the tree and refreshes the estimate
        /// but does not touch UseSkippedList, which is why constructors and UpdateFrom use it to
        /// load stored values.
        /// </summary>
        public bool InternalWipeFileSlacks {
            get {
                return _wipeFileSlacks;
            }

            set {
                _wipeFileSlacks = value;
                CheckFileSlacksSubElements(_wipeFileSlacks);
                RefreshWfsEstimatedTime();
            }
        }

        /// <summary>
        /// Disabled while the physical-disk volumes view is turned on, or when there is no owner or
        /// no free-space view model; otherwise it follows the free-space view model's IsTurnedOn.
        /// </summary>
        public bool IsFileSlacksEnabled {
            get {
                if (TaskSetViewModel?.PhysicalDiskVolumesViewModel != null) {
                    if (TaskSetViewModel.PhysicalDiskVolumesViewModel.IsTurnedOn == true) {
                        return false;
                    }
                }

                if (TaskSetViewModel == null) {
                    return false;
                }

                if (TaskSetViewModel.WipeFreeSpaceViewModel != null) {
                    return TaskSetViewModel.WipeFreeSpaceViewModel.IsTurnedOn;
                }
                return false;
            }
        }

        public bool _wipeDirectorySlacks;
        /// <summary>
        /// Unlike file slack, this is an AND: a disabled option reports false whatever the stored
        /// flag is.
        /// </summary>
        public bool GetWipeDirectorySlacks() {
            return IsDirectorySlacksEnabled && _wipeDirectorySlacks;
        }
        [Obsolete("Do not use setter for raw data - use SetWipeDirectorySlacks function instead. Property called from external code is for display only")]
        public bool WipeDirectorySlacks {
            get {
                return IsDirectorySlacksEnabled && _wipeDirectorySlacks;
            }

            // Only clears UseSkippedList, and only when both slack flags are off. Turning
            // directory slack on does not turn the list on.
            set {
                _wipeDirectorySlacks = value;
                CheckDirectorySlacksSubElements(_wipeDirectorySlacks);

                if (_wipeDirectorySlacks == false && _wipeFileSlacks == false) {
                    UseSkippedList = false;
                    RaisePropertyChanged("UseSkippedList");
                }

                TaskSetViewModel?.RaisePropertyChanged("EstimatedTimeDisplay");
            }
        }

        public bool InternalWipeDirectorySlacks {
            get {
                return _wipeDirectorySlacks;
            }

            set {
                _wipeDirectorySlacks = value;
                CheckDirectorySlacksSubElements(_wipeDirectorySlacks);

                RefreshWfsEstimatedTime();
            }
        }

        /// <summary>
        /// Disabled only while the physical-disk volumes view is turned on; with no owner it
        /// reports true.
        /// </summary>
        public bool IsDirectorySlacksEnabled {
            get {
                if (TaskSetViewModel?.PhysicalDiskVolumesViewModel != null) {
                    if (TaskSetViewModel.PhysicalDiskVolumesViewModel.IsTurnedOn == true) {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// The slack and MFT getters depend on the owner's state, so each value is re-notified
        /// together with its enabled flag. The view can then re-read both after the owner's views
        /// are toggled.
        /// </summary>
        public void RaiseControlsEnabled() {
            RaisePropertyChanged("WipeNtfsMftRecords");
            RaisePropertyChanged("IsMftRecordsEnabled");

            RaisePropertyChanged("WipeFileSlacks");
            RaisePropertyChanged("IsFileSlacksEnabled");

            RaisePropertyChanged("WipeDirectorySlacks");
            RaisePropertyChanged("IsDirectorySlacksEnabled");

            RaisePropertyChanged("IsViewLogEnabled");
        }

        public bool _writeLog = true;

        public bool _useSkippedList;
        public bool UseSkippedList {
            get {
                return _useSkippedList;
            }

            set {
                _useSkippedList = value;
            }
        }

        /// <summary>
        /// Joins the entries with "\n" and drops the final separator, so ["a","b"] becomes "a\nb"
        /// and an empty list becomes "".
        /// </summary>
        public string SkippedListStr {
            get {
                string skippedListStr = string.Empty;
                foreach (var skippedElement in SkippedList) {
                    skippedListStr += skippedElement;
                    skippedListStr += "\n";
                }

                if (skippedListStr.Length > 0) {
                    skippedListStr = skippedListStr.Substring(0, skippedListStr.Length - 1);
                }

                return skippedListStr;
            }

            // Null or empty clears the list. Otherwise trailing '\r' and then trailing '\n' are
            // trimmed, the text is split on '\n', and a trailing '\r' is cut from each line, so
            // CRLF input works. For example, "a\r\nb\r\n" becomes "a\r\nb\r", then ["a\r","b\r"],
            // then ["a","b"]. Blank lines in the middle remain as empty entries.
            set {
                if (string.IsNullOrEmpty(value)) {
                    SkippedList.Clear();
                    return;
                }

                string[] skippedElements = value.TrimEnd('\r').TrimEnd('\n').Split('\n');
                SkippedList.Clear();
                foreach (var skippedElement in skippedElements) {
                    SkippedList.Add(skippedElement.TrimEnd('\r'));
                }
            }
        }

        /// <summary>
        /// The getter and setter work on whichever list instance is assigned, and Clear and Add
        /// change that instance in place.
        /// </summary>
        public IList<string> SkippedList { get; set; } = new List<string>();

        public bool WriteLog {
            get {
                return _writeLog;
            }

            set {
                _writeLog = value;
            }
        }

        public string _LogFilePath = string.Empty;

        public string LogFilePath {
            get {
                return _LogFilePath;
            }

            // Cleans up the file-name part of the path. A null value, or one with no '\\' or '/',
            // is stored as given. Invalid file-name characters are removed only when the name
            // contains one; on Windows "C:\logs\a:b.log" becomes "C:\logs\ab.log".
            set {
                _LogFilePath = value;
                if (_LogFilePath != null) {
                    int startIndex = _LogFilePath.LastIndexOf('\\');
                    if (startIndex < 0) {
                        startIndex = _LogFilePath.LastIndexOf('/');
                    }
                    if (startIndex < 0) {
                        return;
                    }

                    string fileName = _LogFilePath.Substring(startIndex + 1);
                    string filePath = _LogFilePath.Substring(0, startIndex);

                    // For a name starting with '.', the split point moves back to the previous
                    // separator, so the parent folder becomes part of the name. On Windows
                    // "C:\logs\.log" gives the name "logs\.log"; that contains the invalid '\\',
                    // so the rebuilt path is "C:\" plus "logs.log", which is "C:\logs.log".
                    if (fileName.StartsWith(".")) {
                        startIndex = filePath.Substring(0, filePath.Length - 1).LastIndexOf('\\');
                        if (startIndex < 0) {
                            startIndex = filePath.LastIndexOf('/');
                        }

                        fileName = _LogFilePath.Substring(startIndex + 1);
                    }

                    string fileNameCopy = fileName;
                    fileNameCopy = fileNameCopy.Replace($"{'\\'}", string.Empty);
                    fileNameCopy = fileNameCopy.Replace($"{'/'}", string.Empty);
                    if (fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) {
                        foreach (char c in Path.GetInvalidFileNameChars()) {
                            fileNameCopy = fileNameCopy.Replace($"{c}", string.Empty);
                        }
                        _LogFilePath = _LogFilePath.Substring(0, startIndex + 1) + fileNameCopy;
                    }

                    // Paths longer than 260 characters are cut to 256 and given ".txt", which
                    // gives exactly 260. For example, a 300-character path keeps its first 256
                    // characters plus ".txt".
                    if (_LogFilePath.Length > 260) {
                        _LogFilePath = _LogFilePath.Substring(0, 256) + ".txt";
                    }
                }
            }
        }

        public bool IsViewLogEnabled { get; set; } = true;

        public TaskSetViewModel TaskSetViewModel {
            get {
                return _TaskSetViewModel;
            }

            set {
                _TaskSetViewModel = value;
            }
        }

        #endregion

        #region IViewModel Implementation

        /// <summary>
        /// Throws NotImplementedException on every get or set.
        /// </summary>
        public long ViewModelId {
            get {
                throw new NotImplementedException();
            }

            set {
                throw new NotImplementedException();
            }
        }

        #endregion

        #region Public Constructors

        /// <summary>
        /// Skips InitializeDefault, so Recent stays null, WriteLog keeps its field default true and
        /// the scheme name keeps "One random pass".
        /// </summary>
        public TaskSetOptionsViewModel() {
        }

        /// <summary>
        /// InitializeDefault runs while TaskSetViewModel is still null, so its slack setters do not
        /// touch any tree.
        /// </summary>
        public TaskSetOptionsViewModel(TaskSetViewModel taskSetViewModel) {
            InitializeDefault();
            TaskSetViewModel = taskSetViewModel;
        }

        /// <summary>
        /// The order matters: defaults first, then the owner, so the Internal slack setters below
        /// do sync the owner's tree. A null options object leaves the defaults in place.
        /// </summary>
        public TaskSetOptionsViewModel(TaskSetOptions options, TaskSetViewModel taskSetViewModel) {
            InitializeDefault();

            TaskSetViewModel = taskSetViewModel;

            if (options == null) {
                return;
            }

            SelectedWipingSchemeName = (options.WipeSchemeName != null ? options.WipeSchemeName : AppSettingsViewModel.WipingSchemeNameDefault);
            // Each nullable flag is read as "== true", so null means false for these.
            // UseSkippedList and the two slack flags treat null as true instead.
            VerifyLastPass = options.VerifyLastPass == true;
            LogFilePath = options.LogFilePath;
            InternalWipeDirectorySlacks = options.WipeDirectorySlacks == true;
            InternalWipeFileSlacks = options.WipeFileSlacks == true;
            WipeNtfsMftRecords = options.WipeNtfsMftRecords == true;
            WipeNtfsTransactionLogFile = options.WipeNtfsTransactionLogFile == true;
            WriteLog = options.WriteLog == true;
            UseSkippedList = options.UseSkippedList == null ? true : (bool)options.UseSkippedList;

            // These calls reapply the slack flags with null read as true, which overrides the
            // false set a few lines above. For example, WipeFileSlacks null is first set to false
            // and then to true.
            SetWipeDirectorySlacks(options.WipeDirectorySlacks == null ? true : (bool)options.WipeDirectorySlacks);
            SetWipeFileSlacks(options.WipeFileSlacks == null ? true : (bool)options.WipeFileSlacks);

            // Stored entries are appended to the fresh list from the initializer. A null stored
            // list means the list is copied from the recent wiping options instead.
            if (options.SkippedList != null) {
                foreach (var skippedElement in options.SkippedList) {
                    SkippedList.Add(skippedElement);
                }
            } else {
                SkippedList = new List<string>(Recent.WipingOptions.SkippedList);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Resolves Recent and sets WriteLog from the user setting WriteLogFilesByDefault (null
        /// counts as false), or to true when there are no user settings. It then turns both slack
        /// flags on. With no owner, GetWipeFileSlacks returns true anyway, so UseSkippedList ends
        /// up true. MainViewModel.Model must be non-null here.
        /// </summary>
        public void InitializeDefault() {
            Recent = SimpleIoc.Default.GetInstance<Recent>();

            if (MainViewModel.Model.AppSettingsUser != null) {
                WriteLog = MainViewModel.Model.AppSettingsUser.WriteLogFilesByDefault == true;
            } else {
                WriteLog = true;
            }
            RaisePropertyChanged("WriteLog");

            SetWipeFileSlacks(true);
            RaisePropertyChanged("WipeFileSlacks");

            SetWipeDirectorySlacks(true);
            RaisePropertyChanged("WipeDirectorySlacks");

            UseSkippedList = GetWipeFileSlacks() || GetWipeDirectorySlacks();
            RaisePropertyChanged("UseSkippedList");
        }

        /// <summary>
        /// Exact, case-sensitive match against two scheme names.
        /// </summary>
        public static bool IsDemoWipingScheme(string wipingSchemeName) {
            return wipingSchemeName == "One random pass"
            || wipingSchemeName == "British HMG IS5 (Baseline)";
        }

        /// <summary>
        /// Setting the name already resolves the entry. The repeated search runs only when there is
        /// an owner, and every path ends by raising the estimate notice once on the owner.
        /// </summary>
        public void SelectWipingSchemeEntry(string name) {
            SelectedWipingSchemeName = name;

			if (TaskSetViewModel != null) {
                foreach (var wipingSchemeEntry in MainViewModel.WipingSchemeEntries) {
                    if (wipingSchemeEntry.Name == SelectedWipingSchemeName) {
                        _selectedWipingSchemeEntry = wipingSchemeEntry;
                        TaskSetViewModel?.RaisePropertyChanged("EstimatedTimeDisplay");
                        return;
                    }
                }
            }

            TaskSetViewModel?.RaisePropertyChanged("EstimatedTimeDisplay");
        }

        /// <summary>
        /// Counts the task sets that MainViewModel returns for this name.
        /// </summary>
        private int CountOfViewModelsByName(string name) {
            return MainViewModel.GetTaskSetViewModelsByName(name).Count;
        }

        /// <summary>
        /// Builds the name from the task name, or from the localized task label plus the short date
        /// when the name is empty. Invalid characters are removed by splitting on them and
        /// concatenating, so "Daily/Wipe" becomes "DailyWipe.log". The path goes under
        /// LogsLocation, or the default user log path when that is empty, and '/' is then turned
        /// into '\\'. Each assignment passes through the LogFilePath setter. TaskSetViewModel must
        /// be set when WriteLog is true.
        /// </summary>
        public void AssignLogFile() {
            if (WriteLog) {
                string name = string.Empty;
                if (string.IsNullOrEmpty(TaskSetViewModel.Name)) {
                    name = $"{DisplayString.WipingTask} - {DateTime.Now.ToShortDateString()}";
                } else {
                    name = TaskSetViewModel.Name;
                }

                name = string.Concat(name.Split(Path.GetInvalidFileNameChars())) + ".log";

                if (string.IsNullOrEmpty(MainViewModel.AppSettingsViewModel.LogsLocation)) {
                    LogFilePath = Path.Combine(AppSettingsViewModel.DefaultUserLogPath, name);
                } else {
                    LogFilePath = Path.Combine(MainViewModel.AppSettingsViewModel.LogsLocation, name);
                }

                LogFilePath = LogFilePath?.Replace("/", @"\");

            } else {
                LogFilePath = string.Empty;
            }

            RaisePropertyChanged("LogFilePath");
            IsViewLogEnabled = true;
        }

        #endregion

        #region IViewModel Implementation

        /// <summary>
        /// Copies settings only from another TaskSetOptionsViewModel; any other type is ignored.
        /// The scheme is selected while this instance still holds its own owner, so that owner gets
        /// the estimate notice, and the later setters use the copied owner. The raw slack flags are
        /// copied through the Internal setters so the UseSkippedList value copied just before is
        /// kept. SkippedList is copied into a new list, so the two instances do not share it.
        /// </summary>
        public void UpdateFrom(IViewModel viewModel, bool preserveCheckedElements = false) {
            if (viewModel is TaskSetOptionsViewModel taskSetOptionsViewModel) {
                SelectWipingSchemeEntry(taskSetOptionsViewModel.SelectedWipingSchemeName);
                TaskSetViewModel = taskSetOptionsViewModel.TaskSetViewModel;
                UseSkippedList = taskSetOptionsViewModel.UseSkippedList;
                VerifyLastPass = taskSetOptionsViewModel.VerifyLastPass;

                InternalWipeDirectorySlacks = taskSetOptionsViewModel.InternalWipeDirectorySlacks;
                InternalWipeFileSlacks = taskSetOptionsViewModel.InternalWipeFileSlacks;
                WipeNtfsMftRecords = taskSetOptionsViewModel.WipeNtfsMftRecords;
                WipeNtfsTransactionLogFile = taskSetOptionsViewModel.WipeNtfsTransactionLogFile;
                WriteLog = taskSetOptionsViewModel.WriteLog;
                LogFilePath = taskSetOptionsViewModel.LogFilePath;
                IsViewLogEnabled = taskSetOptionsViewModel.IsViewLogEnabled;
                SkippedList = new List<string>(taskSetOptionsViewModel.SkippedList);

            }
        }

        /// <summary>
        /// Set only by InitializeDefault.
        /// </summary>
        public Recent Recent {
            get;
            private set;
        }

        /// <summary>
        /// The scheme name starts as "One random pass" until a setter or constructor changes it.
        /// </summary>
        private string _selectedWipingSchemeName {
            get;
            set;
        } = "One random pass";

        /// <summary>
        /// These IViewModel members throw NotImplementedException on every call.
        /// </summary>
        public void ApplyRecentValues() {
            throw new NotImplementedException();
        }

        public void ProcessDalObject(DalObject tmjo) {
            throw new NotImplementedException();
        }

        public void SaveSettings() {
            throw new NotImplementedException();
        }

        public void RestoreSettings() {
            throw new NotImplementedException();
        }

        public void RaisePropertiesChanged() {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Round-trips through the explicit operator, so the copy starts from the displayed slack
        /// values rather than the raw flags. An empty skipped list becomes null and is then
        /// replaced by the recent skipped list.
        /// </summary>
        public IViewModel Clone() {
            return new TaskSetOptionsViewModel((TaskSetOptions)this, TaskSetViewModel);
        }

        #endregion

        /// <summary>
        /// Stores the displayed values: WipeFileSlacks reads true when file slack is disabled, and
        /// WipeDirectorySlacks reads false when directory slack is disabled. LogFilePath is stored
        /// only when logging is on, otherwise null.
        /// </summary>
        public static explicit operator TaskSetOptions(TaskSetOptionsViewModel viewModel) {
            var returnValue = new TaskSetOptions {
                WipeSchemeName = viewModel.SelectedWipingSchemeName,
                VerifyLastPass = viewModel.VerifyLastPass,

                WipeDirectorySlacks = viewModel.WipeDirectorySlacks,
                WipeFileSlacks = viewModel.WipeFileSlacks,
                UseSkippedList = viewModel.UseSkippedList,

                WipeNtfsMftRecords = viewModel.WipeNtfsMftRecords,
                WipeNtfsTransactionLogFile = viewModel.WipeNtfsTransactionLogFile,
                WriteLog = viewModel.WriteLog,
                LogFilePath = viewModel.WriteLog ? viewModel.LogFilePath : null
            };

            // An empty list leaves SkippedList unset on the result rather than storing an empty
            // list.
            if (viewModel.SkippedList.Count > 0) {
                returnValue.SkippedList = new List<string>();
                foreach (var skippedElement in viewModel.SkippedList) {
                    returnValue.SkippedList.Add(skippedElement);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Five scheme names map to one result and one name maps to another. Every other name,
        /// including null, maps to "One random pass".
        /// </summary>
        public static string GetCorrespondingJalsalioWipingSchemeName(string wipingSchemeName) {
            switch (wipingSchemeName) {
                case "NIST 800-88-1":
                case "NIST 800-88-2":
                case "NIST 800-88-3":
                case "U.S. DoD 5220.22-M(E)":
                case "DoE M 205.1-2 (U.S. Department of Energy)":
                    return "Jalsalio SSD";
                case "U.S. DoD 5220.22-M(ECE)":
                    return "Jalsalio HDD";
                default:
                    return "One random pass";
            }
        }
    }
}
