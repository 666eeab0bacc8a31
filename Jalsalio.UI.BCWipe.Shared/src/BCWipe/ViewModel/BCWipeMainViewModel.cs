/*
 * Main window view model that connects the settings, SSD manager, transparent wiping and privacy
 * child view models to a service model, and exposes their state for WPF binding. The constructor
 * resolves the children from the SimpleIoc container and points each back at this instance. It
 * then initializes the model, requests computer state synchronously on the UI dispatcher, and only
 * after that builds the commands and applies localization; a setup test run stops right after
 * DisplayString is resolved. The taskbar properties turn the executing task set's status and
 * percent into a taskbar state, a 0-to-1 fraction and a two-line text. A change of DisplayString
 * is passed on to the child view models as property change notifications, so localized text is
 * redrawn.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Timers;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shell;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Utils;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Shortcuts;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Task;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Volume;
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.ViewModel;
using Jalsalio.UI.BCWipe.Shared.Utils;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.UserControls;
using Jalsalio.UI.UserControls.ViewModel.ListEntry;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows.Diagnostics;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel
{
    public partial class BCWipeMainViewModel : BaseMainViewModel, IViewModel
    {
        private const int ServiceStartMaxAttempts = 1;
        private const int NotificationsMaxDisplayedCount = 9;
        private const string NoLocalizationDisplayName = "English";
        private const int TimeoutServiceStartMs = 1000;
        private const int TimeoutViewInitMs = 3000;
        private const int TimeoutLicenseCheckMs = 4000;
        private const int TimeoutMessageShowPipeWorkerErrorMs = 5000;
        private const int TimeoutNotificationsRefreshMs = 40000;
        private const int TimeoutNotificationsMarkReadMs = 2000;
        private const int TimeoutFullAppSettingsReceiveMs = 2000;
        private const int TimeoutRequestWipingSchemesMs = 10000;
        private const int TimeoutBetweenDalObjectProcessingMinMs = 10;

        public const int TimeoutBetweenModelSessionBeginMinMs = 10000;
        public const int TimeoutNotificationFinalizationMs = 27000;

        private TaskManagerServiceModel.DataReceiveMechanism _serviceDataReceiveMechanism = TaskManagerServiceModel.DataReceiveMechanism.Undefined;
        private string _selectedLocalizationKey;
        private int _serviceStartAttempts;
        private bool _isDataAutoRefreshNeeded;

        private bool _isModelSuccessfullyRequested;
        private bool _isPreviewComputerStateExpected = false;

        public Timer PeriodicalTasksTimer;
        public Timer DataRefreshTimer;

        public event Action LocalSettingsReceived = Functions.Empty;
        public event Action PreviewComputerStateReceived = Functions.Empty;
        public event Action FullComputerStateReceived = Functions.Empty;

        private bool _isComputerStateOnlyExpected = true;
        private bool _isJcmManagedTheFirstTime = true;
        /// <summary>
        /// Overwritten on every read of TaskbarItemProgressState, so it holds the state that
        /// property last returned.
        /// </summary>
        private TaskbarItemProgressState _previousTaskbarItemProgressState;
        private bool _isComputerStateLoaded;
        private bool _isWipingSchemeListAvailable;
        private ObservableCollection<JobViewModel> _TaskSetViewModels;
        private JobViewModel _selectedJobViewModel;
        protected bool _isAnyNotificationUnread;
        /// <summary>
        /// Starts at DateTime.MinValue, which lies before any real request time.
        /// </summary>
        public DateTime LastServiceModelSessionBeginRequestTime { get; set; } = DateTime.MinValue;
        public string LicenseDescription { get; set; } = string.Empty;
        public bool LicenseIsDemo { get; set; } = true;
        public bool LicenseIsExpired { get; set; } = true;
        public string LicenseLink { get; set; } = "https://order.shareit.com/cart/add?vendorid=VENDOR_ID&PRODUCT%5BPRODUCT_ID%5D=1&cartcoupon=1&backlink=https%3A//www.store.example/online-shop/";
        public string LicenseLinkText { get; set; } = "Go to Jalsalio’s Store.";
        /// <summary>
        /// Starts one day back, so when the view model is created the last pipe worker error
        /// already lies well in the past.
        /// </summary>
        private DateTime _lastPipeWorkerErrorTime = DateTime.Now.AddDays(-1);
        public int TimeoutStatusLogTerminationMs { get { return 100; } }
        private DateTime _lastWipingSchemesRequestTime = DateTime.MinValue;
        public int TimeoutSaveAppSettingsUserMs { get { return 200; } }
        public long ViewModelId { get; set; }
        private object _lastNewViewModelIdLock = new object();
        private long _lastNewViewModelId = 1000;
        public ViewBindables ViewBindables { get; set; }
        public bool IsComputerStateVisualDataUpdatingInProgress { get; set; }
        public WindowState InitialWindowState { get; set; } = WindowState.Normal;

        /// <summary>
        /// With both the Jcm client and its registry info present the tooltip is just Close,
        /// otherwise CloseAndSave. It is re-raised from MainViewModel_PropertyChanged on every
        /// DisplayString change, because its text comes from the localized strings.
        /// </summary>
        public string FlyoutCloseButtonsTooltip
        {
            get
            {
                return IsJcmManaged ? DisplayString.Close : DisplayString.CloseAndSave;
            }
        }
        public int Left { get; set; } = 100;
        public int Top { get; set; } = 100;
        public int Width { get; set; } = 1129;
        public int Height { get; set; } = 760;

        public Enums.ApplicationView StartupView { get; set; } = Enums.ApplicationView.Main;
        public ObservableCollection<LocalizationListEntry> Localizations { get; set; } = new ObservableCollection<LocalizationListEntry>();
        public LocalizationListEntry CurrentLocalization = new LocalizationListEntry { Name = NoLocalizationDisplayName, Value = "NO_LOCALIZATION" };
        public ObservableCollection<WipingSchemeEntry> WipingSchemeEntries { get; set; } = new ObservableCollection<WipingSchemeEntry>();

        /// <summary>
        /// These four IViewModel members are not supported on the main view model: each throws
        /// NotSupportedException, so callers that treat it as an ordinary IViewModel must not
        /// update, refresh or clone it.
        /// </summary>
        public void UpdateFrom(IViewModel viewModel, bool preserveOriginalInfo)
        {
            throw new NotSupportedException("Main view model is not intended to be updatable");
        }

        public void ApplyRecentValues()
        {
            throw new NotSupportedException();
        }

        public IViewModel Clone()
        {
            throw new NotSupportedException("Main view model is not intended to be cloneable");
        }

        public void RaisePropertiesChanged()
        {
            throw new NotSupportedException();
        }

        public DisplayStringBCWipe8 DisplayString { get; private set; }

        public Recent Recent { get; private set; }

        public bool IsModelExitForced { get { return Model.IsServiceStopped; } }

        private ObservableCollection<NotificationViewModel> _notificationViewModels = new ObservableCollection<NotificationViewModel>();

        /// <summary>
        /// Reads false while Model is null instead of throwing.
        /// </summary>
        private bool IsJcmClientPresent
        {
            get
            {
                return Model != null && Model.IsJcmClientPresent;
            }
        }
        private bool IsJcmRegistryInfoExisting { get; set; }

        /// <summary>
        /// Both the client and its registry info must exist. With either missing,
        /// ApplyCurrentLocalization takes the local localization and the flyout tooltip becomes
        /// CloseAndSave.
        /// </summary>
        public bool IsJcmManaged
        {
            get
            {
                return IsJcmClientPresent && IsJcmRegistryInfoExisting;
            }
        }

        public bool IsJcmPreventedClientUIManualRun { get; set; }

        public bool IsPrivacyControlled { get; set; }
        /// <summary>
        /// Null-safe like IsJcmClientPresent; the availability properties below and the Refresh
        /// command's can-execute all depend on it.
        /// </summary>
        public bool IsLicenseValid
        {
            get
            {
                return Model != null && Model.IsLicenseValid;
            }
        }

        /// <summary>
        /// Maps the executing task set to a taskbar state. No task set gives None, Finished gives
        /// Indeterminate and Paused gives Paused. Error and IsNotStarted both give Error, and any
        /// other status, such as Started, gives Normal.
        /// </summary>
        public TaskbarItemProgressState TaskbarItemProgressState
        {
            get
            {
                // Read once into a local, so every status check below looks at the same task set.
                var exec = ExecutingTaskSetViewModel;
                if (exec == null)
                {
                    _previousTaskbarItemProgressState = TaskbarItemProgressState.None;
                }
                else if (exec.Status == TaskSetStatus.Finished)
                {
                    _previousTaskbarItemProgressState = TaskbarItemProgressState.Indeterminate;
                }
                else if (exec.Status == TaskSetStatus.Paused)
                {
                    _previousTaskbarItemProgressState = TaskbarItemProgressState.Paused;
                }
                else if (exec.Status == TaskSetStatus.Error || exec.Status == TaskSetStatus.IsNotStarted)
                {
                    _previousTaskbarItemProgressState = TaskbarItemProgressState.Error;
                }
                else
                {
                    _previousTaskbarItemProgressState = TaskbarItemProgressState.Normal;
                }
                return _previousTaskbarItemProgressState;
            }
        }
        /// <summary>
        /// Fraction for the taskbar progress bar, from 0 to 1, derived from ProgressPercent on a
        /// 0..100 scale; the checks run in order and the first match wins.
        /// </summary>
        public double TaskbarItemProgress
        {
            get
            {
                var exec = ExecutingTaskSetViewModel;
                if (exec == null)
                {
                    return 0;
                }

                // A finished set shows a full bar even if its percent stopped short, e.g. Finished
                // at 80 gives 1.
                if (exec.Status == TaskSetStatus.Finished && exec.ProgressPercent < 100)
                {
                    return 1;
                }
                // Error and IsNotStarted also fill the bar, which TaskbarItemProgressState shows
                // in its Error state.
                if (exec.Status == TaskSetStatus.Error || exec.Status == TaskSetStatus.IsNotStarted)
                {
                    return 1;
                }
                // Tiny positive progress is raised to a floor: 0.03 percent gives 0.05, five
                // percent of the bar, rather than 0.0003.
                if (exec.ProgressPercent > 0 && exec.ProgressPercent < 0.05)
                {
                    return 0.05;
                }
                // A started set with no progress reported yet also gets the 0.05 floor.
                if (exec.ProgressPercent == 0 && exec.Status == TaskSetStatus.Started)// we don't even know if it has started or not
                {
                    return 0.05;
                }
                // Anything at or above 100 is clamped, e.g. 120 gives 1.
                if (exec.ProgressPercent >= 100)
                {
                    return 1;
                }
                // Negative percent counts as not applicable and gets the same 0.05 floor.
                if (exec.ProgressPercent < 0)//==  STATE_NON_APPLICABLE_DOUBLE
                {
                    return 0.05; //It can never be 0 so we don't see it displays no progress whatsoever
                }

                // Ordinary case: 42.5 percent gives 0.425.
                return exec.ProgressPercent / 100;
            }
        }
        /// <summary>
        /// Same order of checks as TaskbarItemProgress, but a small or zero value on a started set
        /// is not raised to the floor. So 0.03 percent gives 0.0003 and a started set at 0 gives 0.
        /// Finished, Error, IsNotStarted and values of at least 100 still give 1, and a negative
        /// percent still gives 0.05.
        /// </summary>
        public double TaskbarItemProgressPrecise
        {
            get
            {
                var exec = ExecutingTaskSetViewModel;
                if (exec == null)
                {
                    return 0;
                }

                if (exec.Status == TaskSetStatus.Finished && exec.ProgressPercent < 100)
                {
                    return 1;
                }
                if (exec.Status == TaskSetStatus.Error || exec.Status == TaskSetStatus.IsNotStarted)
                {
                    return 1;
                }
                if (exec.ProgressPercent > 0 && exec.ProgressPercent < 0.05)
                {
                    return (double)exec.ProgressPercent / 100;
                }
                if (exec.ProgressPercent == 0 && exec.Status == TaskSetStatus.Started)// we don't even know if it has started or not
                {
                    return (double)exec.ProgressPercent / 100;// Just so that it wouldn't display complete progress
                }
                if (exec.ProgressPercent >= 100)
                {
                    return 1;
                }
                if (exec.ProgressPercent < 0)//==  STATE_NON_APPLICABLE_DOUBLE
                {
                    return 0.05; //It can never be 0 so we don't see it displays no progress whatsoever
                }

                return exec.ProgressPercent / 100;
            }
        }

        /// <summary>
        /// Two lines: the task set name, then the percent truncated by the int cast followed by
        /// DisplayString.Complete1, e.g. 57.9 becomes "57% ". With no executing task set the
        /// NoRunningTask string is returned.
        /// </summary>
        public string TaskbarItemDescription
        {
            get
            {
                if (ExecutingTaskSetViewModel == null)
                {
                    return DisplayString.NoRunningTask;
                }

                return ExecutingTaskSetViewModel.Name + "\n" +
                       (int)ExecutingTaskSetViewModel.ProgressPercent + "% " + DisplayString.Complete1;
            }
        }

        public ObservableCollection<IViewModel> ViewModels { get; set; }
        public AppSettingsViewModel AppSettingsViewModel { get; private set; }

        // Non-essential visuals in the shortcuts panel are initially loaded as invisible
        // These properties tell when essential/non-essential computer state data is loaded
        public bool IsComputerStateLoaded
        {
            get { return _isComputerStateLoaded; }
            set { _isComputerStateLoaded = value; }
        }
        /// <summary>
        /// These features need a valid license and loaded computer state; swap file encryption also
        /// needs IsSwapFileEncryptionEnabled.
        /// </summary>
        public bool IsSsdManagerAvailable { get { return IsLicenseValid && IsComputerStateLoaded; } }
        public bool IsTransparentWipingAvailable { get { return IsLicenseValid && IsComputerStateLoaded; } }
        public bool IsSwapFileEncryptionAvailable { get { return IsLicenseValid && IsComputerStateLoaded && IsSwapFileEncryptionEnabled; } }
        /// <summary>
        /// The setter stores only the raw flag, while the getter also requires a valid license and
        /// loaded computer state, so setting true can still read back false.
        /// </summary>
        public bool IsWipingSchemeListAvailable
        {
            get
            {
                return IsLicenseValid && _isWipingSchemeListAvailable && IsComputerStateLoaded;
            }
            set
            {
                _isWipingSchemeListAvailable = value;
            }
        }

        /// <summary>
        /// Same check as IsWipingSchemeListAvailable, minus the license condition.
        /// </summary>
        public bool IsWipingSchemeListAvailableRegardlessLicense { get { return _isWipingSchemeListAvailable && IsComputerStateLoaded; } }

        public PrivacyGuardMainViewModel PrivacyGuardMainViewModel { get; set; }

        /// <summary>
        /// Brushes for the volume space diagram; Free and Available use the same color but are
        /// separate brush instances.
        /// </summary>
        public readonly Brush BrushVolumeSpaceFree = new SolidColorBrush(Color.FromRgb(11, 196, 167)); //0BC4A7
        public readonly Brush BrushVolumeSpaceInternetHistory = new SolidColorBrush(Color.FromRgb(244, 166, 35)); //F4A623
        public readonly Brush BrushVolumeSpaceLocalHistory = new SolidColorBrush(Color.FromRgb(233, 112, 65)); //E97041
        public readonly Brush BrushVolumeSpaceUsed = new SolidColorBrush(Color.FromRgb(1, 147, 219)); //0193DB
        public readonly Brush BrushVolumeSpaceAvailable = new SolidColorBrush(Color.FromRgb(11, 196, 167)); //0BC4A7
        public readonly Brush BrushVolumeSpaceReserved = new SolidColorBrush(Color.FromRgb(250, 250, 250)); //FAFAFA

        public BCWipeMainViewModel(long viewModelId, bool isForReading = true, bool isTracked = true, bool isPrivacyControlled = true,
            TaskManagerServiceModel.DataReceiveMechanism serviceDataReceiveMechanism = TaskManagerServiceModel.DataReceiveMechanism.Undefined,
            bool isDataAutoRefreshNeeded = false)
        {
            bool isDebugLoggerOn = DebugLogger.IsOn;

            // Resolved before the setup test check, so DisplayString is set even in a setup test
            // run, while Recent, the child view models and the commands stay null.
            DisplayString = SimpleIoc.Default.GetInstance<DisplayStringBCWipe8>();

            _isDataAutoRefreshNeeded = isDataAutoRefreshNeeded;
            _serviceDataReceiveMechanism = serviceDataReceiveMechanism;

            if (IsSetupTest)
            {
                return;
            }

            Recent = SimpleIoc.Default.GetInstance<Recent>();

            // Sends DisplayString changes to MainViewModel_PropertyChanged, which refreshes the
            // localized text on the children.
            PropertyChanged += MainViewModel_PropertyChanged;

            // In the designer nothing below runs, so a design-time instance has no children, model
            // or commands.
            if (!GalaSoft.MvvmLight.ViewModelBase.IsInDesignModeStatic)
            {
                ApplyRegistryJcmFlags();

                // This instance is the first entry, followed by the SSD manager view model. The
                // transparent wiping and settings view models get the back reference but are not
                // added to this list.
                ViewModels = new ObservableCollection<IViewModel>();
                ViewModelId = viewModelId;
                ViewModels.Add(this);

                SsdManagerViewModel = SimpleIoc.Default.GetInstance<SsdManagerViewModel>();
                SsdManagerViewModel.MainViewModel = this;
                ViewModels.Add(SsdManagerViewModel);

                TransparentWipingViewModel = SimpleIoc.Default.GetInstance<TransparentWipingViewModel>();
                TransparentWipingViewModel.MainViewModel = this;

                // MainViewModel is assigned before ApplyRecentValues, so that call already runs
                // with the back reference in place.
                AppSettingsViewModel = SimpleIoc.Default.GetInstance<AppSettingsViewModel>();
                AppSettingsViewModel.MainViewModel = this;
                AppSettingsViewModel.ApplyRecentValues();

                InitializeVolumeBrushes();

                // The app view and service start registry triggers are cleared before the model is
                // initialized.
                BCWipeRegistry.Triggers.ClearAppView();
                BCWipeRegistry.Triggers.ClearServiceStartInitiated();

                InitializeLicenseDisplay();

                // Everything up to the privacy block depends on the model. If InitializeModel
                // returns false, no license refresh, no data request, no commands and no
                // localization are set up here.
                if (InitializeModel(isForReading, isTracked))
                {
                    // This is necessary in case it doesn't become updated as a result of service request - for example if service is unresponsive
                    StartApplyCurrentLicense();

                    if (Model != null)
                    {
                        // The view model id doubles as the model session id; the finalizer ends
                        // the service session with this id.
                        Model.SessionId = viewModelId;
                    }
                    
                    RequestModelDataCritical();

                    CommandEnterLicense = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(ShowLicenseDialog, false);
                    CommandRefresh = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(RefreshComputerState, () => IsLicenseValid && IsComputerStateLoaded, false);
                    CommandViewTaskSet = new RelayCommand(Functions.Empty1Arg, CanViewTaskSet);
                    CommandCreateSelectedTaskSetCopy = new RelayCommand(Functions.Empty1Arg, CanCreateSelectedTaskSetCopy);
                    CommandSaveSelectedTaskSet = new RelayCommand(SaveSelectedTaskSet, CanSaveSelectedTaskSet);
                    CommandStartSelectedTaskSet = new RelayCommand(StartSelectedTaskSet, CanStartSelectedTaskSet);
                    CommandStopSelectedTaskSet = new RelayCommand(Functions.Empty1Arg, CanStopSelectedTaskSet);
                    CommandViewLogSelectedTaskSet = new RelayCommand(ViewLogSelectedTaskSet, CanViewLogSelectedTaskSet);
                    CommandDeleteSelectedTaskSet = new RelayCommand(DeleteSelectedTaskSets, CanDeleteSelectedTaskSet);

                    LicenseButtonText = DisplayString.Register;
                    // A failed read of the localization list is only logged;
                    // ApplyCurrentLocalization still runs.
                    if (!UpdateLocalizationEntriesList())
                    {
                        DebugLogger.Instance.Log("Errors encountered reading localizations list", DebugLogger.LogLevel.Error);
                    }
                    ApplyCurrentLocalization();
                }

                // Privacy control needs both the caller's request and an installed privacy
                // component, and InitializeModel can then turn it off.
                IsPrivacyControlled = isPrivacyControlled && BCWipeSharedSoftware.IsInstalledPrivacyGuard;
                if (IsPrivacyControlled)
                {
                    try
                    {
                        PrivacyGuardMainViewModel = SimpleIoc.Default.GetInstance<PrivacyGuardMainViewModel>();
                        IsPrivacyControlled = PrivacyGuardMainViewModel.InitializeModel(BCWipeSharedSoftware.DirectoryPathPrivacyGuard, true);
                    }
                    catch (Exception ex)
                    {
                        DebugLogger.Instance.Log(ex, false, DebugLogger.LogLevel.Error);
                        IsPrivacyControlled = false;
                        return;
                    }
                    BCWipeRegistry.Triggers.ClearPrivacyUpdated();
                    try
                    {
                        PrivacyGuardMainViewModel.RequestPrivacyState();
                    }
                    catch (InvalidOperationException ex)
                    {
                        DebugLogger.Instance.Log(ex);
                        IsPrivacyControlled = false;
                    }
                    catch (MissingMemberException ex)
                    {
                        PreviewComputerStateReceived += RaiseViewWarningNeededPrivacyGuardCorrupt;
                        DebugLogger.Instance.Log("Privacy Guard:");
                        DebugLogger.Instance.Log(ex);
                        IsPrivacyControlled = false;
                    }
                    finally
                    {
                        PrivacyGuardMainViewModel.RaisePropertyChanged("PrivacyLevelPercent");
                        PrivacyGuardMainViewModel.RaisePropertyChanged("IsPrivacyLevelLow");
                        PrivacyGuardMainViewModel.RaisePropertyChanged("IsPrivacyLevelHigh");
                        PrivacyGuardMainViewModel.RaisePropertyChanged("IsPrivacyLevelMedium");
                        RaisePropertyChanged("PrivacyGuardMainViewModel");
                    }
                }
                RaisePropertyChanged("IsPrivacyControlled");
            }
        }

        /// <summary>
        /// Runs when the instance is finalized. If the model carries a session id, the service
        /// session is ended inside DebugLogger.Instance.Try with SystemException as its type
        /// argument.
        /// </summary>
        ~BCWipeMainViewModel()
        {
            if (Model != null)
            {
                if (Model.SessionId.HasValue)
                {
                    DebugLogger.Instance.Try<SystemException>(() => EndServiceModelSession(Model.SessionId.Value));
                }
            }
        }

        /// <summary>
        /// Unsubscribes itself first, so the warning is queued at most once however often preview
        /// state arrives. BeginInvoke then posts the message to the UI dispatcher without waiting
        /// for it. The message joins three localized strings with spaces, with
        /// DisplayString.PrivacyGuard filled into the ReinstallSoftware format.
        /// </summary>
        private void RaiseViewWarningNeededPrivacyGuardCorrupt()
        {
            DebugLogger.Instance.Log("View warning needed: Privacy Guard installation is corrupt");
            PreviewComputerStateReceived -= RaiseViewWarningNeededPrivacyGuardCorrupt;
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                new Action(() => this.RaiseViewMessageNeeded(new ViewMessage(
                    DisplayString.ErrorSoftwareInstallationIsCorrupt + " " +
                    string.Format(DisplayString.ReinstallSoftware, DisplayString.PrivacyGuard) + " " +
                    DisplayString.WarningPrivacySettingsUnavailable,
                    ViewMessage.MessageKind.Warning,
                    DisplayString.PrivacyGuard, 0))));
        }

        public void InitializeLicenseDisplay()
        {
            LicenseHeading = DisplayString.NotLicensed;
        }

        /// <summary>
        /// Maps each of the six VolumeSpaceKind values listed to its brush; being virtual, it can
        /// be overridden to supply a different color map.
        /// </summary>
        public virtual void InitializeVolumeBrushes()
        {
            VolumeDiagramBrushes = new Dictionary<VolumeSpaceKind, Brush>
            {
                {VolumeSpaceKind.Free, BrushVolumeSpaceFree},
                {VolumeSpaceKind.InternetHistory, BrushVolumeSpaceInternetHistory},
                {VolumeSpaceKind.LocalHistory, BrushVolumeSpaceLocalHistory},
                {VolumeSpaceKind.Used, BrushVolumeSpaceUsed},
                {VolumeSpaceKind.Available, BrushVolumeSpaceAvailable},
                {VolumeSpaceKind.Reserved, BrushVolumeSpaceReserved}
            };
        }

        /// <summary>
        /// A null IsSetupTest reads as false. The cast expects Application.Current to be the UIApp
        /// type and throws InvalidCastException if it is not.
        /// </summary>
        private bool IsSetupTest
        {
            get
            {
                var val = ((UI.WPF.Application.UIApp)Application.Current).IsSetupTest;
                return val != null && (bool)val;
            }
        }

        /// <summary>
        /// Skipped in a setup test because the constructor returned before assigning
        /// AppSettingsViewModel, which SetWipingSchemeNamesLicenseDefault dereferences.
        /// </summary>
        public override void PostRegister()
        {
            if (!IsSetupTest)
            {
                SetWipingSchemeNamesLicenseDefault();
            }
        }

        /// <summary>
        /// Demo is checked before enterprise, so a demo license gets the demo scheme whatever its
        /// edition, and a full non-enterprise license gets the third one. LicenseIsDemo starts
        /// true, so until a license is applied the demo scheme is chosen. The shortcut scheme then
        /// copies the default, the transparent wiping scheme is set to null, and both names and
        /// AppSettingsViewModel are announced through property change notifications.
        /// </summary>
        public void SetWipingSchemeNamesLicenseDefault()
        {
            if (LicenseIsDemo)
            {
                AppSettingsViewModel.WipingSchemeNameDefault = "One random pass";
            }
            else if (LicenseIsEnterprise)
            {
                AppSettingsViewModel.WipingSchemeNameDefault = "U.S. DoD 5220.22-M(E)";
            }
            else
            {
                AppSettingsViewModel.WipingSchemeNameDefault = "Jalsalio SSD";
            }
            AppSettingsViewModel.WipingSchemeNameShortcut = AppSettingsViewModel.WipingSchemeNameDefault;
            if (TransparentWipingViewModel != null)
            {
                TransparentWipingViewModel.WipingSchemeName = null;//empty for now, for consistency with db
            }
            AppSettingsViewModel.RaisePropertyChanged("WipingSchemeNameDefault");
            AppSettingsViewModel.RaisePropertyChanged("WipingSchemeNameShortcut");
            RaisePropertyChanged("AppSettingsViewModel");
        }

        /// <summary>
        /// Acts only on DisplayString changes. Each localized display property on the volume,
        /// internet history, local history and job view models is re-raised so bindings reformat
        /// their text, and then each child view model gets its own DisplayString notification. Null
        /// collections and a missing SSD manager or swap file view model are skipped.
        /// </summary>
        private void MainViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "DisplayString")
            {
                #region ViewModels
                if (VolumeViewModels != null)
                {
                    foreach (var volumeViewModel in VolumeViewModels)
                    {
                        volumeViewModel.RaisePropertyChanged("DisplayUsedSpace");
                        volumeViewModel.RaisePropertyChanged("DisplayInternetHistory");
                        volumeViewModel.RaisePropertyChanged("DisplayReservedSpace");
                        volumeViewModel.RaisePropertyChanged("DisplayReservedSpacePercent");
                        volumeViewModel.RaisePropertyChanged("DisplayStatUsedSpace");
                        volumeViewModel.RaisePropertyChanged("DisplayStatInternetHistory");
                        volumeViewModel.RaisePropertyChanged("DisplayStatLocalHistory");
                        volumeViewModel.RaisePropertyChanged("DisplayStatFreeSpace");
                        volumeViewModel.RaisePropertyChanged("DisplayStatReservedSpace");
                        volumeViewModel.RaisePropertyChanged("DisplaySize");
                    }
                }
                if (ShortcutInternetHistoryViewModels != null)
                {
                    foreach (var browserViewModel in ShortcutInternetHistoryViewModels)
                    {
                        browserViewModel.RaisePropertyChanged("DisplaySize");
                    }
                }
                if (ShortcutLocalHistoryViewModels != null)
                {
                    foreach (var historyViewModel in ShortcutLocalHistoryViewModels)
                    {
                        historyViewModel.RaisePropertyChanged("DisplaySize");
                    }
                }
                if (JobViewModels != null)
                {
                    foreach (var jobViewModel in JobViewModels)
                    {
                        jobViewModel.RaisePropertyChanged("ScheduleViewModel");
                        jobViewModel.RaisePropertyChanged("StatusDisplay");
                    }
                }
                if (SsdManagerViewModel != null)
                {
                    SsdManagerViewModel.RaisePropertyChanged("NotificationNextExecutionTimeDisplay");
                }
                #endregion
                AppSettingsViewModel.RaisePropertyChanged("DisplayString");
                TransparentWipingViewModel.RaisePropertyChanged("DisplayString");
                SwapFileEncryptionViewModel?.RaisePropertyChanged("DisplayString");
                SsdManagerViewModel?.RaisePropertyChanged("DisplayString");
                RaisePropertyChanged("FlyoutCloseButtonsTooltip");
            }
        }

        /// <summary>
        /// Does nothing while Model is null. Otherwise it runs synchronously on the UI dispatcher
        /// at Send, the highest priority, so it returns only after
        /// RequestComputerStateWithPreview(true) has been called.
        /// </summary>
        public void RequestModelDataCritical()
        { 
            if (Model != null)
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
                {
                    RequestComputerStateWithPreview(true);
                    _isModelSuccessfullyRequested = true;//May be non-done by now, but later
                    DebugLogger.Instance.Log("Requested computer state critical");
                    // Bindings re-read OperationInProgress now that a request has been issued.
                    RaisePropertyChanged("OperationInProgress");
                }));
            }
        }

        /// <summary>
        /// The help file name is set on every call. Jcm-managed installs then take their
        /// localization from Jcm, all others from the local definition.
        /// </summary>
        public void ApplyCurrentLocalization()
        {
            HelpUtils.MainAppHelpFileName = "BCWipe.chm";
            if (IsJcmManaged)
            {
                ApplyJcmDefinedLocalization();
            }
            else
            {
                ApplyLocalDefinedLocalization();
            }
        }
    }
}
