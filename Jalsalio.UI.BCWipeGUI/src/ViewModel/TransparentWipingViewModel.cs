/*
 * Holds the settings and state behind a transparent wiping screen: the on and pause flags, log and
 * verification options, a wipe level, and four file lists (default, common, system, antivirus).
 * The common list is the working one: the predefined-list methods rebuild it from the default list
 * and add or remove the system and antivirus lists, and the two IsList...Included checks test
 * whether those lists are already contained in it. IsTurnedOn and IsPaused keep each other
 * consistent, and State turns them into a display string. StartEditMode and EndEditMode tell the
 * service model that editing of the transparent wiping task set begins or ends, and do nothing
 * when that state is missing.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipeGUI.Model.DAL.Task;
using Jalsalio.UI.MVVM.ViewModel;
using System.Collections.Generic;

namespace Jalsalio.UI.BCWipeGUI.ViewModel
{
    public class TransparentWipingViewModel : GalaSoft.MvvmLight.ViewModelBase, ITurnableOn
    {
        /// <summary>
        /// Both the IsTurnedOn and IsPaused setters keep this flag false whenever the feature is
        /// off.
        /// </summary>
        private bool _isPaused = false;
        private bool _isTurnedOn;
        public DisplayString DisplayString
        {
            get;
            private set;
        }

        public TransparentWipingViewModel()
        {
            // Resolved from the container at construction, so DisplayString must be registered
            // before this view model is created.
            DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();

            // Each list starts as a new, separate instance, so the four lists can be filled
            // independently.
            FileListViewModelDefault = new FileListViewModel();
            FileListViewModelCommon = new FileListViewModel();
            FileListViewModelAntivirus = new FileListViewModel();
            FileListViewModelSystem = new FileListViewModel();
        }

        public void SetPredefinedFileListDefault()
        {
            // Replaces the common list object, so any Append or Remove calls must come after this
            // one to take effect on the new list.
            FileListViewModelCommon = FileListViewModelDefault.Clone();
        }

        public void AppendPredefinedFileListSystem()
        {
            FileListViewModelCommon.Append(FileListViewModelSystem);
        }

        public void RemovePredefinedFileListSystem()
        {
            FileListViewModelCommon.Remove(FileListViewModelSystem);
        }

        public void AppendPredefinedFileListAntivirus()
        {
            FileListViewModelCommon.Append(FileListViewModelAntivirus);
        }

        public void RemovePredefinedFileListAntivirus()
        {
            FileListViewModelCommon.Remove(FileListViewModelAntivirus);
        }

        /// <summary>
        /// Returns true at once for the two levels that exclude system files. It returns false when
        /// all four system collections are empty, so an empty list never counts as included.
        /// Otherwise it returns true only if every entry of each system collection is found in the
        /// matching common collection. For example, system FilesIncluded {a, b} against common {a}
        /// returns false at b.
        /// </summary>
        public bool IsListSystemIncluded()
        {
        
            if (WipeLevel == WipeLevel.ExcludeSystem || WipeLevel == WipeLevel.ExcludeSystemAndAntivirus)
            {
                return true;
            }
            if (FileListViewModelSystem.FilesIncluded.Count == 0)
            {
                if (FileListViewModelSystem.FilesExcluded.Count == 0)
                {
                    if (FileListViewModelSystem.AppsIncluded.Count == 0)
                    {
                        if (FileListViewModelSystem.AppsExcluded.Count == 0)
                        {
                            return false;
                        }
                    }
                }
            }
            // Each loop stops at the first entry missing from the common list; the comparison is
            // exact string membership.
            foreach (string t in FileListViewModelSystem.FilesIncluded)
            {
                if ((FileListViewModelCommon.FilesIncluded.Contains(t) ? false : true))
                {
                    return false;
                }
            }
            foreach (string s in FileListViewModelSystem.FilesExcluded)
            {
                if ((FileListViewModelCommon.FilesExcluded.Contains(s) ? false : true))
                {
                    return false;
                }
            }
            foreach (string t1 in FileListViewModelSystem.AppsIncluded)
            {
                if ((FileListViewModelCommon.AppsIncluded.Contains(t1) ? false : true))
                {
                    return false;
                }
            }
			foreach (string s in FileListViewModelSystem.AppsExcluded) 
			{
				if ((FileListViewModelCommon.AppsExcluded.Contains(s) ? false : true)) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same steps as IsListSystemIncluded, applied to the antivirus list, with ExcludeAntivirus
        /// and ExcludeSystemAndAntivirus as the shortcut levels.
        /// </summary>
        public bool IsListAntivirusIncluded()
        {
            if (WipeLevel == WipeLevel.ExcludeAntivirus || WipeLevel == WipeLevel.ExcludeSystemAndAntivirus)
            {
                return true;
            }
			if (FileListViewModelAntivirus.FilesIncluded.Count == 0) 
			{
				if (FileListViewModelAntivirus.FilesExcluded.Count == 0) 
				{
					if (FileListViewModelAntivirus.AppsIncluded.Count == 0) 
					{
						if (FileListViewModelAntivirus.AppsExcluded.Count == 0) 
						{
							return false;
						}
					}
				}
			}
            foreach (string t in FileListViewModelAntivirus.FilesIncluded)
            {
                if ((FileListViewModelCommon.FilesIncluded.Contains(t) ? false : true))
                {
                    return false;
                }
            }
            foreach (string s in FileListViewModelAntivirus.FilesExcluded)
            {
                if ((FileListViewModelCommon.FilesExcluded.Contains(s) ? false : true))
                {
                    return false;
                }
            }
            foreach (string t1 in FileListViewModelAntivirus.AppsIncluded)
            {
                if ((FileListViewModelCommon.AppsIncluded.Contains(t1) ? false : true))
                {
                    return false;
                }
            }
			foreach (string s in FileListViewModelAntivirus.AppsExcluded) 
			{
				if ((FileListViewModelCommon.AppsExcluded.Contains(s) ? false : true)) {
                    return false;
                }
            }
            return true;
        }

        public MainViewModel MainViewModel { get; set; }
        public bool IsReady { get; set; }

        public bool IsReadyAndNotJcmManaged
        {
            get
            {
                // Because && short-circuits, MainViewModel is read only when IsReady is true, so
                // it must be set before IsReady becomes true.
                return IsReady && !MainViewModel.IsJcmManaged;
            }
        }

        public bool IsUserModified { get; set; } = false;

        public bool IsTurnedOn
        {
            get
            {
                return _isTurnedOn;
            }
            set
            {
                _isTurnedOn = value;
                // Turning off also clears the pause, so a switched-off feature can never report
                // Paused.
                if (!_isTurnedOn)
                {
                    _isPaused = false;
                }
            }
        }

        public bool IsTurnedOnOriginal { get; set; }

        public bool IsRestartWarningShown
        {
            get
            {
                // True while the current on state differs from the stored original; setting
                // IsTurnedOnOriginal to IsTurnedOn clears it.
                return (IsTurnedOn != IsTurnedOnOriginal);
            }
        }

        public bool IsPaused {
            get {
                return _isPaused;
            }
            set {
                // A pause requested while off is ignored and stored as false.
                _isPaused = (IsTurnedOn) ? value : false;
            }
        }

        public string State
        {
            get
            {
                // Pause is tested first; since a pause implies on, this order shows Paused rather
                // than On.
                if (IsPaused)
                {
                    return DisplayString.Paused;
                }
                else if (!IsTurnedOn)
                {
                    return DisplayString.Off;
                }
                else
                {
                    return DisplayString.On;
                }
            }
        }
        public bool ExceptionsEdited { get; set; } = false;

        public bool ShowSystrayIcon { get; set; }

        public bool VerifyLastPass { get; set; } = false;

        public bool WriteLog { get; set; } = false;
        public bool IsViewLogEnabled { get; set; } = false;
        public string LogFilePath { get; set; } = string.Empty;

        public string WipingSchemeName { get; set; } = null;

        public int ExceptionsCount
        {
            get
            {
                // Counts only the exclusions of the common list; 2 excluded apps and 3 excluded
                // files give 5.
                return FileListViewModelCommon.AppsExcluded.Count + FileListViewModelCommon.FilesExcluded.Count;
            }
        }

        public WipeLevel WipeLevel
        {
            get
            {
                return _WipeLevel;
            }
            set
            {
                _WipeLevel = value;
            }
        }
        /// <summary>
        /// UseManual matches neither shortcut in the IsList...Included checks, so by default those
        /// checks compare list contents.
        /// </summary>
        private WipeLevel _WipeLevel = WipeLevel.UseManual;

        public FileListViewModel FileListViewModelDefault { get; set; }
        public FileListViewModel FileListViewModelCommon { get; set; }
        public FileListViewModel FileListViewModelSystem { get; set; }
        public FileListViewModel FileListViewModelAntivirus { get; set; }

        public void StartEditMode()
        {
            // MainViewModel comes from the container here, not from the MainViewModel property, so
            // this works even when that property is unset.
            var mainViewModel = SimpleIoc.Default.GetInstance<MainViewModel>();
            // If the service model, computer state or task set is missing, no event is sent and
            // the call returns silently.
            if ((mainViewModel.ServiceModel == null)
                || (mainViewModel.ServiceModel.ComputerState == null)
                || (mainViewModel.ServiceModel.ComputerState.TaskSetTransparentWiping == null))
            {
                return;
            }

            // The event carries this view's id and the task set id, so EndEditMode must use the
            // same pair to end it.
            mainViewModel.ServiceModel.SendEditModeOnEvent(mainViewModel.ViewModelId,
                mainViewModel.ServiceModel.ComputerState.TaskSetTransparentWiping.Id);
        }

        public void EndEditMode()
        {
            // Same null guard and container lookup as StartEditMode, so both events are either
            // sent or skipped under the same conditions.
            var mainViewModel = SimpleIoc.Default.GetInstance<MainViewModel>();
            if ((mainViewModel.ServiceModel == null)
                || (mainViewModel.ServiceModel.ComputerState == null)
                || (mainViewModel.ServiceModel.ComputerState.TaskSetTransparentWiping == null))
            {
                return;
            }

            mainViewModel.ServiceModel.SendEditModeOffEvent(mainViewModel.ViewModelId,
                mainViewModel.ServiceModel.ComputerState.TaskSetTransparentWiping.Id);
        }
    }
}
