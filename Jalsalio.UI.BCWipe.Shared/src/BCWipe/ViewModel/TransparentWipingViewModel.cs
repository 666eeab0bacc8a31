/*
 * Holds the state of the transparent wiping settings screen: the on, paused and restart-warning
 * flags, the wipe level, the logging options, and four file lists that feed one editable list. The
 * Default, System and Antivirus lists are sources, and Common is the list being edited. Common is
 * reset from a clone of Default, then grown or trimmed by merging the System or Antivirus list
 * into it. IsListSystemIncluded and IsListAntivirusIncluded report whether a source list is fully
 * present in Common or implied by the wipe level. Starting and ending edit mode is reported to the
 * model of the main view model resolved from SimpleIoc, and the remaining IViewModel members throw
 * NotSupportedException.
 */
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;
using Jalsalio.UI.MVVM.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel
{
    /// <summary>
    /// ViewModel for Transparent wiping settings
    /// </summary>
    public class TransparentWipingViewModel : Jalsalio.UI.MVVM.ViewModel.ViewModelBase, IViewModel, ITurnableOn
    {
        private bool _isPaused;
        private bool _isTurnedOn;
        private bool _isReady;
        private string _WipingSchemeName;
        /// <summary>
        /// Starts at UseManual, so IsListSystemIncluded and IsListAntivirusIncluded compare list
        /// contents until another level is set.
        /// </summary>
        private WipeLevel _WipeLevel = BCWipe.Model.DAL.Tasks.WipeLevel.UseManual;
        public DisplayString DisplayString { get; private set; }
        public BCWipeMainViewModel MainViewModel { get; set; }
        public ViewBindables ViewBindables { get; set; }
        public bool IsReady
        {
            get { return _isReady; }
            set { _isReady = value; }
        }
        public bool IsUserModified { get; set; }
        /// <summary>
        /// Turning off also clears the paused flag, which keeps the rule that a paused view model
        /// is always turned on.
        /// </summary>
        public bool IsTurnedOn
        {
            get { return _isTurnedOn; }
            set
            {
                _isTurnedOn = value;
                if (!_isTurnedOn)
                {
                    _isPaused = false;
                }
            }
        }
        public bool IsTurnedOnOriginal { get; set; }
        /// <summary>
        /// True whenever the current on state differs from IsTurnedOnOriginal; for example,
        /// original false and current true gives true. Setting IsTurnedOn back to the original
        /// value gives false again.
        /// </summary>
        public bool IsRestartWarningShown
        {
            get { return IsTurnedOn != IsTurnedOnOriginal; }
        }
        public bool IsPaused
        {
            get { return _isPaused; }
            // A pause request made while turned off is stored as false. When restoring saved
            // state, set IsTurnedOn before IsPaused, or the pause is lost.
            set { _isPaused = IsTurnedOn ? value : false; }
        }
        public string State
        {
            get
            {
                // Paused is checked first; since it can only be true while turned on, the three
                // results never overlap.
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
        public string LogFilePath { get; set; } = string.Empty;

        public bool ExceptionsEdited { get; set; }
        public bool ShowSystrayIcon { get; set; }
        public bool VerifyLastPass { get; set; }
        public bool WriteLog { get; set; }
        public bool IsViewLogEnabled { get; set; } = false;
        public string WipingSchemeName
        {
            get { return _WipingSchemeName; }
            set { _WipingSchemeName = value; }
        }
        /// <summary>
        /// Counts only the exclusions in the Common list, apps plus files; for example, 2 excluded
        /// apps and 3 excluded files give 5. Included entries do not count.
        /// </summary>
        public int ExceptionsCount
        {
            get
            {
                return FileListViewModelCommon.AppsExcluded.Count + FileListViewModelCommon.FilesExcluded.Count;
            }
        }
        public WipeLevel WipeLevel
        {
            get { return _WipeLevel; }
            set { _WipeLevel = value; }
        }

        public FileListViewModel FileListViewModelDefault { get; set; }
        public FileListViewModel FileListViewModelCommon { get; set; }
        public FileListViewModel FileListViewModelSystem { get; set; }
        public FileListViewModel FileListViewModelAntivirus { get; set; }

        /// <summary>
        /// DisplayString must already be registered in SimpleIoc.Default before this constructor
        /// runs; each of the four lists gets its own FileListViewModel instance.
        /// </summary>
        public TransparentWipingViewModel()
        {
            DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();
            FileListViewModelDefault = new FileListViewModel();
            FileListViewModelCommon = new FileListViewModel();
            FileListViewModelAntivirus = new FileListViewModel();
            FileListViewModelSystem = new FileListViewModel();
        }
        /// <summary>
        /// Replaces the Common instance with a clone of Default, which drops earlier edits and any
        /// System or Antivirus entries merged in; merge them again afterwards if they are needed.
        /// </summary>
        public void SetPredefinedFileListDefault()
        {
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
        /// A level that excludes system files returns true without looking at the lists. Otherwise
        /// an all-empty System list returns false. A non-empty one returns true only when each of
        /// its four lists is a subset of the matching list in Common, so a single missing entry
        /// gives false.
        /// </summary>
        public bool IsListSystemIncluded()
        {
            if (WipeLevel == WipeLevel.ExcludeSystem ||
                WipeLevel == WipeLevel.ExcludeSystemAndAntivirus)
            {
                return true;
            }
            if (FileListViewModelSystem.FilesIncluded.Count == 0 &&
                FileListViewModelSystem.FilesExcluded.Count == 0 &&
                FileListViewModelSystem.AppsIncluded.Count == 0 &&
                FileListViewModelSystem.AppsExcluded.Count == 0)
            {
                return false;
            }
            foreach (string fileIncluded in FileListViewModelSystem.FilesIncluded)
            {
                if (!FileListViewModelCommon.FilesIncluded.Contains(fileIncluded))
                {
                    return false;
                }
            }
            foreach (string fileExcluded in FileListViewModelSystem.FilesExcluded)
            {
                if (!FileListViewModelCommon.FilesExcluded.Contains(fileExcluded))
                {
                    return false;
                }
            }
            foreach (string appIncluded in FileListViewModelSystem.AppsIncluded)
            {
                if (!FileListViewModelCommon.AppsIncluded.Contains(appIncluded))
                {
                    return false;
                }
            }
            foreach (string appExcluded in FileListViewModelSystem.AppsExcluded)
            {
                if (!FileListViewModelCommon.AppsExcluded.Contains(appExcluded))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Same test as IsListSystemIncluded, applied to the Antivirus list and the antivirus
        /// exclusion levels; ExcludeSystemAndAntivirus counts for both checks.
        /// </summary>
        public bool IsListAntivirusIncluded()
        {
            if (WipeLevel == WipeLevel.ExcludeAntivirus ||
                WipeLevel == WipeLevel.ExcludeSystemAndAntivirus)
            {
                return true;
            }
            if (FileListViewModelAntivirus.FilesIncluded.Count == 0 &&
                FileListViewModelAntivirus.FilesExcluded.Count == 0 &&
                FileListViewModelAntivirus.AppsIncluded.Count == 0 &&
                FileListViewModelAntivirus.AppsExcluded.Count == 0)
            {
                return false;
            }
            foreach (string fileIncluded in FileListViewModelAntivirus.FilesIncluded)
            {
                if (!FileListViewModelCommon.FilesIncluded.Contains(fileIncluded))
                {
                    return false;
                }
            }
            foreach (string fileExcluded in FileListViewModelAntivirus.FilesExcluded)
            {
                if (!FileListViewModelCommon.FilesExcluded.Contains(fileExcluded))
                {
                    return false;
                }
            }
            foreach (string appIncluded in FileListViewModelAntivirus.AppsIncluded)
            {
                if (!FileListViewModelCommon.AppsIncluded.Contains(appIncluded))
                {
                    return false;
                }
            }
            foreach (string appExcluded in FileListViewModelAntivirus.AppsExcluded)
            {
                if (!FileListViewModelCommon.AppsExcluded.Contains(appExcluded))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Resolves the main view model from SimpleIoc rather than using the MainViewModel
        /// property. Does nothing when the model, its computer state or the transparent wiping task
        /// set is missing; otherwise sends an edit-mode-on event carrying that view model's id and
        /// the task set id. EndEditMode sends the matching off event under the same checks.
        /// </summary>
        public void StartEditMode()
        {
            BCWipeMainViewModel modelMainVM = SimpleIoc.Default.GetInstance<BCWipeMainViewModel>();
            if (modelMainVM.Model == null || modelMainVM.Model.ComputerState == null || modelMainVM.Model.ComputerState.TaskSetTransparentWiping == null)
            {
                return;
            }
            modelMainVM.Model.SendEventEditModeOn(modelMainVM.ViewModelId, modelMainVM.Model.ComputerState.TaskSetTransparentWiping.Id);
        }
        public void EndEditMode()
        {
            BCWipeMainViewModel modelMainVM = SimpleIoc.Default.GetInstance<BCWipeMainViewModel>();
            if (modelMainVM.Model == null || modelMainVM.Model.ComputerState == null || modelMainVM.Model.ComputerState.TaskSetTransparentWiping == null)
            {
                return;
            }
            modelMainVM.Model.SendEventEditModeOff(modelMainVM.ViewModelId, modelMainVM.Model.ComputerState.TaskSetTransparentWiping.Id);
        }

        /// <summary>
        /// This member and the IViewModel members after it throw NotSupportedException, so code
        /// handling this object through IViewModel must not call them; ViewModelId throws on both
        /// get and set.
        /// </summary>
        public void UpdateFrom(IViewModel viewModel, bool preserveOriginalInfo = false)
        {
            throw new NotSupportedException();
        }
        public void ProcessDalObject(MVVM.Model.DAL.DalObject dalObject)
        {
            throw new NotSupportedException();
        }
        public long ViewModelId
        {
            get
            {
                throw new NotSupportedException();
            }

            set
            {
                throw new NotSupportedException();
            }
        }
        public void RaisePropertiesChanged()
        {
            throw new NotSupportedException();
        }
        public IViewModel Clone()
        {
            throw new NotSupportedException();
        }
        public void ApplyRecentValues()
        {
            throw new NotSupportedException();
        }
    }
}
