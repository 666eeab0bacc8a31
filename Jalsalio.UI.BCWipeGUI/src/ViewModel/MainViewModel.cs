using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipeGUI.Model;
using Jalsalio.UI.BCWipeGUI.Model.DAL;
using Jalsalio.UI.BCWipeGUI.Model.DAL.Event;
using Jalsalio.UI.BCWipeGUI.Model.DAL.Task;
using Jalsalio.UI.MVVM.Model;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;
using Jalsalio.UI.BCWipeGUI.View;
using System.Threading;
using System.Linq;
using Jalsalio.UI.BCWipeGUI.ViewModel.History;
using Jalsalio.UI.Resources.Strings.Localization;
using Jalsalio.UI.BCWipeGUI.ViewModel.Volume;
using Jalsalio.UI.BCWipeGUI.ViewModel.Task;
using System.Timers;
using Jalsalio.UI.Shared.DllExports;
using Jalsalio.UI.Shared;
using Jalsalio.UI.Shared.BCWipe.Model.DAL;
using System.Windows.Media;
using System.ComponentModel;
using Jalsalio.UI.UserControls;
using Jalsalio.UI.UserControls.ViewModel;
using System.Windows.Data;
using System.Windows.Threading;
using Jalsalio.UI.UserControls.ViewModel.ListEntry;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using CommonUtils = Jalsalio.UI.Utils.CommonUtils;

namespace Jalsalio.UI.BCWipeGUI.ViewModel
{
    /// <summary>
    /// Implements IViewModel so it can be registered in its own ViewModels collection under a fresh
    /// id, which lets GetViewModelById find it. UpdateFrom, RaisePropertiesChanged, Clone and
    /// ApplyRecentValues throw, so callers must not treat this root view model as something to copy
    /// or merge.
    /// </summary>
    public class MainViewModel : GalaSoft.MvvmLight.ViewModelBase, IViewModel
    {
        /// <summary>
        /// Display name of the entry that UpdateLocalizationEntriesList puts first in Localizations
        /// on each rebuild, the one created with the parameterless constructor and so without a
        /// localization file path.
        /// </summary>
        private const string NoLocalizationName = "English";
        /// <summary>
        /// Lower size bounds for the main window, exposed for the view. The default Width of 1100
        /// and Height of 800 lie above them.
        /// </summary>
        public const int MinWidthWindowMain = 1040;
        public const int MinHeightWindowMain = 570;

        /// <summary>
        /// Value names under the Positions key that RestoreWindowSizeSavedMain reads and
        /// SaveWindowSizeMain writes, one integer per edge or size.
        /// </summary>
        private const string RegistryValueNameWindowMainLeft = "WindowMainLeft";
        private const string RegistryValueNameWindowMainTop = "WindowMainTop";
        private const string RegistryValueNameWindowMainWidth = "WindowMainWidth";
        private const string RegistryValueNameWindowMainHeight = "WindowMainHeight";
        /// <summary>
        /// Read from the local machine hive by ReadRegistryJcmFlags. Bit 0x1 of its integer value
        /// decides IsClientManualRunPrevented, and the value being readable sets
        /// IsJcmRegistryKeysExisting.
        /// </summary>
        private const string RegistryValueNameJcmFlags = "JCM_flags";

        /// <summary>
        /// Milliseconds. The same value is the timer interval, the pause between the log-off and
        /// the log-on in RefreshComputerState, and the pause after each delete request in
        /// DeleteSelectedTaskSets.
        /// </summary>
        private const int PeriodicalTasksTimeout = 100;

        /// <summary>
        /// Created and enabled in the constructor, outside design mode only, with
        /// PeriodicalTasksTimeout as its interval. System.Timers raises Elapsed on a thread-pool
        /// thread, not on the UI thread.
        /// </summary>
        private System.Timers.Timer _periodicalTasksTimer;
        /// <summary>
        /// Does nothing when run. A command built with it gets its enabled state only from the
        /// predicate paired with it.
        /// </summary>
        private readonly Action<object> EmptyCommandBody = (argument) => { };

        /// <summary>
        /// Raised when the preview computer state (the full state answering a log-on that set
        /// _isPreviewComputerStateExpected) has been applied. It starts with an empty handler, so
        /// raising it needs no null check.
        /// </summary>
        public event Action LocalSettingsReceived = () => { };

        private bool _isJcmManagedTheFirstTime = true;

        /// <summary>
        /// Null until the first UpdateViewModelsTaskSet call, which creates the collection together
        /// with its filtered view. Code that enumerates it directly, such as
        /// UpdateEntriesWipingScheme or IsTaskSetStarted, needs that call to have happened, whereas
        /// GetTaskSetViewModelById checks for null.
        /// </summary>
        private ObservableCollection<TaskSetViewModel> _TaskSetViewModels;
        private TaskSetViewModel _SelectedTaskSetViewModel;

        /// <summary>
        /// Set to true by the startup thread once RequestComputerState returns. That method logs
        /// and swallows its own exceptions, so the flag is set even if sending failed.
        /// ServiceModel_PipeWorkerError reads it to tell a lost connection (message only) from a
        /// failed first connection, where it may try to start the service.
        /// </summary>
        public bool IsModelSuccessfullyRequested { get; private set; }

        /// <summary>
        /// Gets unique VM identifier.
        /// </summary>
        public long ViewModelId { get; set; }

        /// <summary>
        /// Follows IsJcmManaged on each read. MainViewModel_PropertyChanged raises this name when
        /// DisplayString changes, so the tooltip follows the chosen language.
        /// </summary>
        public string FlyoutCloseButtonsTooltip
        {
            get
            {
                return IsJcmManaged ? DisplayString.Close : DisplayString.CloseAndSave;
            }
        }

        /// <summary>
        /// Part of IViewModel. The main view model is the root of the ViewModels registry and is
        /// not merged from another instance.
        /// </summary>
        public void UpdateFrom(IViewModel viewModel, bool preserveOriginalInfo)
        {
            throw new NotImplementedException("Main view model is not intended to be updatable");
        }

        /// <summary>
        /// Used to determine that the server has force-exited client.
        /// </summary>
        public bool IsExitForced
        {
            // Reads ServiceModel on each access and raises no change notification of its own, so a
            // binding sees a new value only when something raises this name.
            get
            {
                return ServiceModel.IsServiceExited;
            }
        }

        /// <summary>
        /// Used to determine that the host is managed (a.k.a. Jalsalio Central Manager managed).
        /// </summary>
        public bool IsJcmManaged
        {
            // Reads ServiceModel.ComputerState on each access, so that state must already exist.
            // The WipingSchemeEvent branch of UpdateUIWithServiceObject shows that it can still be
            // null early on.
            get
            {
                return ServiceModel.ComputerState.IsJcmManaged;
            }
        }

        /// <summary>
        /// Used to determine that the host is not managed (a.k.a. Jalsalio Central Manager managed).
        /// </summary>
        public bool IsNotJcmManaged
        {
            get
            {
                return !ServiceModel.ComputerState.IsJcmManaged;
            }
        }

        /// <summary>
        /// Used to determine presence of JCM_flags registry value
        /// on which dependent ClientManualRunPrevented property.
        /// </summary>
        public bool IsJcmRegistryKeysExisting { get; private set; }

        /// <summary>
        /// Used to determine wether IsJcmManaged property and IsJcmRegistryKeysExisting property are both true.
        /// </summary>
        public bool IsJcmManagedAndRegistryKeyExisting
        {
            get
            {
                // Gate used by save, start and stop: only when both are true do they re-read
                // JCM_flags and possibly refuse the action. In the computer state handler it also
                // decides whether the flags are re-read.
                return IsJcmManaged && IsJcmRegistryKeysExisting;
            }
        }

        /// <summary>
        /// Used to determine wether client is prevented from manual tasks run.
        /// </summary>
        public bool IsClientManualRunPrevented { get; set; }

        /// <summary>
        /// Gets view models collection.
        /// </summary>
        public ObservableCollection<IViewModel> ViewModels { get; set; }

        public AppSettingsViewModel AppSettingsViewModel { get; private set; }

        /// <summary>
        /// The transparent wiping, swap file encryption and app settings buttons share one rule:
        /// enabled only after loading has finished and while adding task sets is allowed. None of
        /// the three notifies by itself, so code that changes IsCompletelyLoaded or
        /// EnabilityFlags.AddTaskSet raises all three by name.
        /// </summary>
        public bool IsTransparentWipingToggleButtonEnabled
        {
            get
            {
                return IsCompletelyLoaded && EnabilityFlags.AddTaskSet;
            }
        }

        public bool IsSwapFileEncryptionToggleButtonEnabled
        {
            get
            {
                return IsCompletelyLoaded && EnabilityFlags.AddTaskSet;
            }
        }

        public bool IsAppSettingsButtonEnabled
        {
            get
            {
                return IsCompletelyLoaded && EnabilityFlags.AddTaskSet;
            }
        }

        /// <summary>
        /// Window "last seen" left coordinate
        /// </summary>
        public int Left { get; set; } = 400;

        /// <summary>
        /// Window "last seen" top coordinate
        /// </summary>
        public int Top { get; set; } = 300;

        /// <summary>
        /// Window width.
        /// </summary>
        public int Width { get; set; } = 1100;

        /// <summary>
        /// Window height.
        /// </summary>
        public int Height { get; set; } = 800;

        /// <summary>
        /// Rebuilt by UpdateLocalizationEntriesList. The first entry is the no-file entry named
        /// NoLocalizationName, followed by one entry for each translations subfolder whose header
        /// could be read.
        /// </summary>
        public ObservableCollection<LocalizationListEntry> Localizations { get; set; } = new ObservableCollection<LocalizationListEntry>();

        /// <summary>
        /// A public field, not a property, so assigning it notifies nothing.
        /// ApplyCurrentLocalization raises its name explicitly after a successful load.
        /// </summary>
        public LocalizationListEntry SelectedLocalization;

        /// <summary>
        /// Runs ShowLicenseDialog and has no can-execute predicate, so it stays enabled at all
        /// times.
        /// </summary>
        public GalaSoft.MvvmLight.CommandWpf.RelayCommand CommandEnterLicense { get; }

        public string LicenseDescription { get; set; } = string.Empty;

        /// <summary>
        /// Starts as true, but the constructor sets it to false. UpdateLicenseViewModel later
        /// replaces it with the value the native library reports.
        /// </summary>
        public bool LicenseIsDemo { get; set; } = true;

        /// <summary>
        /// Starts as true until license information arrives. UpdateLicenseViewModel recomputes it
        /// from the Expired flag and the number of days left.
        /// </summary>
        public bool LicenseIsExpired { get; set; } = true;

        public string LicenseLink { get; set; } = "https://order.shareit.com/cart/add?vendorid=VENDOR_ID&PRODUCT%5BPRODUCT_ID%5D=1&cartcoupon=1&backlink=https%3A//www.jalsalio.example/online-shop/";

        public string LicenseLinkText { get; set; } = "Go to Jalsalio’s Store.";

        /// <summary>
        /// Auto-property without notification, so each writer raises the name itself.
        /// RequestComputerState clears it when a log-on is sent, and handling a computer state sets
        /// it again. It gates CommandRefresh and the three button properties.
        /// </summary>
        public bool IsCompletelyLoaded { get; set; }

        /// <summary>
        /// Taken inside ServiceModel.ModelLock by UpdateUIWithServiceObject, and on its own by
        /// UpdateVolumeReservedSpaceThresholdSize. Any new code that needs both locks must take
        /// them in that same order, or two threads can deadlock.
        /// </summary>
        public object UILock = new object();

        private object _lastNewViewModelIdLock = new object();
        /// <summary>
        /// GetNewViewModelId increments before returning, so the first id handed out (the
        /// constructor's, for this instance) is 1001. A value of 0 marks a view model without an id
        /// in UpdateTaskSetViewModelFrom.
        /// </summary>
        private long _lastNewViewModelId = 1000;

        #region TRANSPARENT_WIPING

        public double VolumesOpacity { get; set; } = 1.0;

        /// <summary>
        /// Refilled on the dispatcher by UpdateEntriesWipingScheme, with the current user's schemes
        /// first and the local user's after them, each holding its pass names.
        /// </summary>
        public ObservableCollection<WipingSchemeEntry> WipingSchemeEntries { get; set; } = new ObservableCollection<WipingSchemeEntry>();

        #endregion TRANSPARENT_WIPING

        #region CONSTRUCTOR_AND_INITIALIZATION

        /// <summary>
        /// Order matters here. The shared DisplayString, EnabilityFlags and Recent come first
        /// because ServiceModel is built from DisplayString. ViewModels must exist before
        /// GetNewViewModelId locks on it. AppSettingsViewModel must be set before
        /// UpdateLocalizationEntriesList writes to it. The model must exist before the background
        /// log-on thread starts. In the designer only the container lookups and the
        /// property-changed hook run.
        /// </summary>
        public MainViewModel() : base()
        {
            DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();
            EnabilityFlags = SimpleIoc.Default.GetInstance<EnabilityFlags>();
            Recent = SimpleIoc.Default.GetInstance<Recent>();

            PropertyChanged += MainViewModel_PropertyChanged;

            if (!IsInDesignMode)
            {
                // Reads the flags before any service traffic, so IsJcmRegistryKeysExisting and
                // IsClientManualRunPrevented already hold values when the first computer state is
                // handled.
                ReadRegistryJcmFlags();

                ViewModels = new ObservableCollection<IViewModel>();

                // GetNewViewModelId locks on ViewModels, so the collection is created on the
                // previous line. This instance is then registered so a reply addressed to its id
                // is found by GetViewModelById.
                ViewModelId = GetNewViewModelId();
                ViewModels.Add(this);

                TransparentWipingViewModel = SimpleIoc.Default.GetInstance<TransparentWipingViewModel>();
                TransparentWipingViewModel.MainViewModel = this;

                SwapFileEncryptionViewModel = SimpleIoc.Default.GetInstance<SwapFileEncryptionViewModel>();
                SwapFileEncryptionViewModel.MainViewModel = this;

                AppSettingsViewModel = SimpleIoc.Default.GetInstance<AppSettingsViewModel>();
                AppSettingsViewModel.MainViewModel = this;

                InputBox.DisplayStringStatic = SimpleIoc.Default.GetInstance<DisplayString>();

                // One brush per VolumeSpaceKind for the volume diagram. Free and Available get
                // identical color values. Reserved is drawn with a tiled image repeated every 8 by
                // 8 units instead of a solid color.
                VolumeDiagramBrushes = new Dictionary<VolumeSpaceKind, Brush>();
                VolumeDiagramBrushes.Add(VolumeSpaceKind.Free, new SolidColorBrush(Color.FromRgb(11, 196, 167)));
                VolumeDiagramBrushes.Add(VolumeSpaceKind.InternetHistory, new SolidColorBrush(Color.FromRgb(244, 166, 35)));
                VolumeDiagramBrushes.Add(VolumeSpaceKind.LocalHistory, new SolidColorBrush(Color.FromRgb(233, 112, 65)));
                VolumeDiagramBrushes.Add(VolumeSpaceKind.Used, new SolidColorBrush(Color.FromRgb(1, 147, 219)));
                VolumeDiagramBrushes.Add(VolumeSpaceKind.Available, new SolidColorBrush(Color.FromRgb(11, 196, 167)));
                // The pack URI loads the hatch image from the application's component resources.
                // BitmapImage loads it here, in the constructor, rather than when the diagram is
                // first drawn.
                VolumeDiagramBrushes.Add(VolumeSpaceKind.Reserved, new ImageBrush()
                {
                    ImageSource = new BitmapImage(new Uri("pack://application:,,,/BCWipeGUI;component/View/Images/Hatch.png")),
                    TileMode = TileMode.Tile,
                    ViewportUnits = BrushMappingMode.Absolute,
                    Viewport = new Rect(0, 0, 8, 8),
                });

                // Creates ServiceModel and subscribes to its error and packet events before any
                // request is sent, so the reply to the first log-on cannot arrive without a
                // handler.
                InitializeModel();

                if (ServiceModel != null)
                {
                    // Request for computer state; do it in separate thread becasuse it might take some time (wait for service to start);
                    // this way next commmands will not hang waiting for this call to return.
                    new Thread(new ThreadStart(() =>
                    {
                        RequestComputerState();
                        // Set only after RequestComputerState returns, so a pipe error raised
                        // during this first attempt is treated by ServiceModel_PipeWorkerError as
                        // a failed initial connection.
                        IsModelSuccessfullyRequested = true;
                        RaisePropertyChanged(nameof(OperationInProgress));
                    })).Start();
                }

                // The timer starts after the log-on thread is launched. Its interval is
                // PeriodicalTasksTimeout, 100 ms.
                _periodicalTasksTimer = new System.Timers.Timer(PeriodicalTasksTimeout);
                _periodicalTasksTimer.Elapsed += _periodicalTasksTimer_Elapsed;
                _periodicalTasksTimer.Enabled = true;

                CommandEnterLicense = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(ShowLicenseDialog);
                // CommandRefresh is enabled only while IsCompletelyLoaded is true, so a refresh
                // cannot be started while a state is still expected.
                CommandRefresh = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(RefreshComputerState, () => IsCompletelyLoaded);
                CommandViewTaskSet = new RelayCommand(EmptyCommandBody, CanViewTaskSet);
                CommandCreateSelectedTaskSetCopy = new RelayCommand(EmptyCommandBody, CanCreateSelectedTaskSetCopy);
                // The task set commands receive the selected rows as their parameter. Several
                // predicates accept it only when it is null or an IList with exactly one item,
                // which limits those commands to a single selected task set.
                CommandSaveSelectedTaskSet = new RelayCommand(SaveSelectedTaskSet, CanSaveSelectedTaskSet);
                CommandStartSelectedTaskSet = new RelayCommand(StartSelectedTaskSet, CanStartSelectedTaskSet);
                CommandStopSelectedTaskSet = new RelayCommand(EmptyCommandBody, CanStopSelectedTaskSet);
                CommandViewLogSelectedTaskSet = new RelayCommand(ViewLogSelectedTaskSet, CanViewLogSelectedTaskSet);
                CommandDeleteSelectedTaskSet = new RelayCommand(DeleteSelectedTaskSets, CanDeleteSelectedTaskSet);

                // Overrides the property's initial true before any license information has been
                // read.
                LicenseIsDemo = false;

                // Builds the language list at once. This call writes
                // AppSettingsViewModel.IsLocalizationDisplayed, which is why AppSettingsViewModel
                // is assigned above.
                UpdateLocalizationEntriesList();
            }
        }

        /// <summary>
        /// Initializes license UI properties.
        /// </summary>
        public void InitializeLicenseDisplay()
        {
            LicenseButtonText = DisplayString.Register;
            LicenseHeading = DisplayString.NotLicensed;
        }

        #endregion CONSTRUCTOR_AND_INITIALIZATION

        #region EVENT_HANDLING

        /// <summary>
        /// Acts only when DisplayString itself is raised, which ApplyCurrentLocalization does after
        /// loading a dictionary. The texts that volume and task set view models derive from
        /// DisplayString are raised again, the license texts are rebuilt through
        /// ApplyCurrentLicense, and the three child view models re-read their DisplayString.
        /// </summary>
        private void MainViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(DisplayString))
            {
                // Update display statistics in volume viewmodels
                if (VolumeViewModels != null)
                {
                    foreach (var vmItem in VolumeViewModels)
                    {
                        // Items are cast to ObservableObject to reach its public
                        // RaisePropertyChanged. The cast throws if an item does not derive from
                        // it.
                        ObservableObject vmBase = (ObservableObject)vmItem;
                        vmBase.RaisePropertyChanged(nameof(vmItem.DisplayStatUsedSpace));
                        vmBase.RaisePropertyChanged(nameof(vmItem.DisplayStatInternetHistory));
                        vmBase.RaisePropertyChanged(nameof(vmItem.DisplayStatLocalHistory));
                        vmBase.RaisePropertyChanged(nameof(vmItem.DisplayStatFreeSpace));
                        vmBase.RaisePropertyChanged(nameof(vmItem.DisplayStatReservedSpace));
                        vmBase.RaisePropertyChanged(nameof(vmItem.DisplaySize));
                    }
                }

                if (TaskSetViewModels != null)
                {
                    foreach (var tsvmItem in TaskSetViewModels)
                    {
                        ObservableObject tsvmBase = (ObservableObject)tsvmItem;
                        tsvmBase.RaisePropertyChanged(nameof(tsvmItem.ScheduleViewModel));
                        tsvmBase.RaisePropertyChanged(nameof(tsvmItem.StatusDisplay));
                    }
                }

                // Reads license information from the native library again, so license texts that
                // fall back to DisplayString values are rebuilt in the new language. Failures
                // inside ApplyCurrentLicense end the process.
                ApplyCurrentLicense();

                // The child view models expose their own DisplayString property, so each is told
                // separately that its strings changed.
                AppSettingsViewModel.RaisePropertyChanged(nameof(AppSettingsViewModel.DisplayString));
                TransparentWipingViewModel.RaisePropertyChanged(nameof(TransparentWipingViewModel.DisplayString));
                SwapFileEncryptionViewModel.RaisePropertyChanged(nameof(SwapFileEncryptionViewModel.DisplayString));

                RaisePropertyChanged(nameof(FlyoutCloseButtonsTooltip));
            }
        }

        #endregion EVENT_HANDLING

        #region LOCALIZATION

        /// <summary>
        /// Runs in three guarded stages, each restoring the thread UI culture in a finally block:
        /// check that the translations directory is reachable, read the chosen folder from the
        /// registry, then load that folder's dictionary into DisplayString. An unreachable
        /// directory or an empty registry value selects the entry whose Path is "NO_LOCALIZATION",
        /// or null if Localizations has no such entry. A registry failure or a missing file leaves
        /// the current strings as they are.
        /// </summary>
        public void ApplyCurrentLocalization()
        {
            var prevCultureInfo = Thread.CurrentThread.CurrentUICulture;

            try
            {
                // running under LocalSystem user will raise DirectoryNotFoundException
                var translationsDirectory = Utils.AppTranslationsDirectory;
            }
            catch (DirectoryNotFoundException ex)
            {
                Logger.Instance.Log(ex, false);

                // Translations folder does not exist or is not accessible.
                // Don't show an error message, just select English as current localization.
                SelectedLocalization = Localizations.FirstOrDefault(entry => entry.Path == "NO_LOCALIZATION");
                // Informs the settings view of the selection change before hiding the language
                // picker.
                AppSettingsViewModel.RaisePropertyChanged(nameof(AppSettingsViewModel.IsLocalized));

                // Hides the language picker when translations cannot be reached, for example when
                // running under an account that has no such directory.
                AppSettingsViewModel.IsLocalizationDisplayed = false;
                AppSettingsViewModel.RaisePropertyChanged(nameof(AppSettingsViewModel.IsLocalizationDisplayed));
                return;
            }
            finally
            {
                CommonUtils.SetCurrentThreadUICulture(prevCultureInfo);
            }

            // Shown again each time the directory check succeeds, so a later successful check
            // undoes a hide from an earlier one.
            AppSettingsViewModel.IsLocalizationDisplayed = true;
            AppSettingsViewModel.RaisePropertyChanged(nameof(AppSettingsViewModel.IsLocalizationDisplayed));

            string localFilePath = null;

            prevCultureInfo = Thread.CurrentThread.CurrentUICulture;
            try
            {
                CommonUtils.SetCurrentThreadUICulture(null);
                // The value is passed to Utils.GetLocalizationFilePath, the same call that
                // UpdateLocalizationEntriesList makes with a translations subfolder name. An empty
                // value means no translation was chosen.
                localFilePath = RegistryUtils.GetValueDataString("Software\\Jalsalio\\BCWipe", "TranslationFolder");
                if (string.IsNullOrEmpty(localFilePath))
                {
                    SelectedLocalization = Localizations.FirstOrDefault(entry => entry.Path == "NO_LOCALIZATION");

                    AppSettingsViewModel.RaisePropertyChanged(nameof(AppSettingsViewModel.IsLocalized));
                    return;
                }
            }
            catch (ArgumentException)
            {
                // RegistryUtils reports a missing key or value with ArgumentException here. That
                // case, and any other failure below, returns without touching DisplayString.
                Logger.Instance.Log("Registry key HKEY_CURRENT_USER\\Software\\Jalsalio\\BCWipe value TranslationFolder does not exist - considering translations folder cannot be read");
                return;
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(ex, false);
                return;
            }
            finally
            {
                CommonUtils.SetCurrentThreadUICulture(prevCultureInfo);
            }

            prevCultureInfo = Thread.CurrentThread.CurrentUICulture;

            try
            {
                string localizationFilePath = null;
                try
                {
                    // Turns the stored folder into the path of its localization file.
                    // FileNotFoundException means the folder or file is gone, and the user gets a
                    // message instead of a silent fallback.
                    localizationFilePath = Utils.GetLocalizationFilePath(localFilePath);
                }
                catch (FileNotFoundException ex)
                {
                    Logger.Instance.Log(ex, false);

                    System.Windows.MessageBox.Show(
                        "Error applying current selected localization. Localization file does not exist.",
                        DisplayString.NotLocalize_BCWipe,
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                    return;
                }
                Dictionary dictionary = null;
                try
                {
                    // Order of steps: apply the dictionary to DisplayString and raise it, which
                    // triggers MainViewModel_PropertyChanged; read the file's header properties,
                    // including the help file name; select the matching list entry; then localize
                    // the nested EntityNames strings from the same dictionary.
                    dictionary = StringLocalizer.LoadLocalizationFile(localizationFilePath);

                    StringLocalizer.LocalizeUsingLoadedDictionary(DisplayString, dictionary);
                    RaisePropertyChanged(nameof(DisplayString));

                    StringLocalizer.ReadLocalizationProperties(DisplayString, localizationFilePath);
                    // The help file name comes from the translation's header, so help opens in the
                    // chosen language when the translation names one.
                    HelpUtils.MainAppHelpFileName = DisplayString.HelpFile;

                    SelectedLocalization = Localizations.FirstOrDefault(entry => entry.Path == localizationFilePath);
                    RaisePropertyChanged(nameof(SelectedLocalization));

                    // Cast through object so it compiles whatever EntityNames is declared as. If
                    // the runtime type is not a LocalizableString, the InvalidCastException lands
                    // in the general catch below.
                    StringLocalizer.LocalizeUsingLoadedDictionary((LocalizableString)(object)DisplayString.EntityNames, dictionary);
                    RaisePropertyChanged("DisplayString.EntityNames");

                    AppSettingsViewModel.RaisePropertyChanged(nameof(AppSettingsViewModel.IsLocalized));
                }
                catch (DllNotFoundException dllnfex)
                {
                    Logger.Instance.Log(dllnfex, false);

                    System.Windows.MessageBox.Show(
                        "Error applying current selected localization. " + dllnfex.Message,
                        DisplayString.NotLocalize_BCWipe,
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                    return;
                }
                catch (Exception ex)
                {
                    Logger.Instance.Log(ex, false);

                    System.Windows.MessageBox.Show(
                        "Error applying current selected localization.",
                        DisplayString.NotLocalize_BCWipe,
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                }
                finally
                {
                    // Runs whether or not applying succeeded, but only when loading returned a
                    // dictionary, so the loaded dictionary is reset once it has been used.
                    if (dictionary != null)
                    {
                        StringLocalizer.ResetLocalizationDictionary(dictionary);
                    }
                }
            }
            catch (FileNotFoundException)
            {
                // Reached only by exceptions that the inner handlers do not take, for example a
                // MissingMemberException from GetLocalizationFilePath, or an exception thrown by
                // ResetLocalizationDictionary in the inner finally block.
                System.Windows.MessageBox.Show(
                    "Error applying current selected localization.\n\nThe software is not properly installed.",
                    DisplayString.NotLocalize_BCWipe,
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
            }
            catch (MissingMemberException)
            {
                System.Windows.MessageBox.Show(
                    "Error applying current selected localization.\n\nThe software is not properly installed. Make sure you use the most recent software version provided.",
                    DisplayString.NotLocalize_BCWipe,
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
            }
            finally
            {
                CommonUtils.SetCurrentThreadUICulture(prevCultureInfo);
            }
        }

        /// <summary>
        /// Rebuilds Localizations from scratch: the fixed first entry, then one entry per subfolder
        /// of the translations directory, named and credited from that folder's localization file
        /// header. A missing directory stops after the first entry and hides the picker. A file,
        /// I/O or missing-member error ends the scan at that folder and keeps the entries added so
        /// far.
        /// </summary>
        public void UpdateLocalizationEntriesList()
        {
            // Clearing first means a second call replaces the list instead of appending duplicates
            // of each translation.
            Localizations.Clear();
            Localizations.Add(new LocalizationListEntry()
            {
                Name = NoLocalizationName
            });
            RaisePropertyChanged(nameof(Localizations));

            DirectoryInfo directory = null;
            try
            {
                directory = Utils.AppTranslationsDirectory;
            }
            catch (DirectoryNotFoundException ex)
            {
                Logger.Instance.Log(ex, false);
                //// The directory is not existing, so the UI must remain disabled
                AppSettingsViewModel.IsLocalizationDisplayed = false;
                AppSettingsViewModel.RaisePropertyChanged(nameof(AppSettingsViewModel.IsLocalizationDisplayed));
                return;
            }
            // Shows the picker because the directory exists, even if it has no subfolders and the
            // list holds only the fixed entry.
            AppSettingsViewModel.IsLocalizationDisplayed = true;
            AppSettingsViewModel.RaisePropertyChanged(nameof(AppSettingsViewModel.IsLocalizationDisplayed));

            try
            {
                // Each subfolder is handled as one translation. A temporary DisplayString is used
                // only to read the header, so the live strings are not touched while scanning.
                foreach (var di in directory.EnumerateDirectories())
                {
                    var localizationFilePath = Utils.GetLocalizationFilePath(di.Name);
                    var translationDisplayString = new DisplayString();
                    StringLocalizer.ReadLocalizationProperties(translationDisplayString, localizationFilePath);

                    var localizationEntry = new LocalizationListEntry(localizationFilePath);
                    localizationEntry.Name = translationDisplayString.ToString();

                    localizationEntry.TranslatingDate = translationDisplayString.TranslatingDate;
                    localizationEntry.TranslatorEmail = translationDisplayString.TranslatorEmail;
                    localizationEntry.TranslatorName = translationDisplayString.TranslatorName;
                    localizationEntry.TranslatorWebPage = translationDisplayString.TranslatorWeb;

                    Localizations.Add(localizationEntry);
                }
                RaisePropertyChanged(nameof(Localizations));
            }
            catch (FileNotFoundException ex)
            {
                Logger.Instance.Log(ex, false);
            }
            catch (IOException ex)
            {
                Logger.Instance.Log(ex, false);
            }
            catch (MissingMemberException ex)
            {
                Logger.Instance.Log(ex, false);
            }
        }

        /// <summary>
        /// Writes the value that ApplyCurrentLocalization reads back on its next call. Any failure
        /// is only logged, so the caller gets no error.
        /// </summary>
        public void SaveSelectedLocalizationPath(string path)
        {
            var prevCultureInfo = Thread.CurrentThread.CurrentUICulture;

            try
            {
                CommonUtils.SetCurrentThreadUICulture(null);

                // The culture is switched for the registry write, as around service calls, and
                // restored in finally even when the write throws.
                RegistryUtils.SetValueDataStringRegistry64("Software\\Jalsalio\\BCWipe", "TranslationFolder", path);
            }
            catch (Exception ex)
            {
                Logger.Instance.Log("Failed to save selected localization. " + ex.Message);
            }
            finally
            {
                CommonUtils.SetCurrentThreadUICulture(prevCultureInfo);
            }
        }

        #endregion LOCALIZATION

        #region INTERRUPTION_CONTROL

        private void _periodicalTasksTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
        }

        #endregion INTERRUPTION_CONTROL

        public int ShortcutVolumesRows
        {
            get
            {
                // Integer division by 4: 9 volumes give 2 rows and 3 give 0. Throws if
                // VolumeViewModels has not been created yet.
                return VolumeViewModels.Count / 4;
            }
        }

        public int ShortcutInternetHistoryRows
        {
            get
            {
                // Integer division by 5, as for volumes: 12 shortcuts give 2 rows and 4 give 0.
                // The local history rows below follow the same rule.
                return ShortcutInternetHistoryViewModels.Count / 5;
            }
        }

        public int ShortcutLocalHistoryRows
        {
            get
            {
                return ShortcutLocalHistoryViewModels.Count / 5;
            }
        }

        #region MODEL_HANDLING

        /// <summary>
        /// Created by InitializeModel in the constructor and null only in design mode, which is why
        /// the constructor checks it before starting the log-on thread.
        /// </summary>
        public ServiceModel ServiceModel { get; set; }

        /// <summary>
        /// Creates new model and subscribes to its events.
        /// </summary>
        public void InitializeModel()
        {
            // Each call builds a new model and subscribes this instance to it. A model built
            // earlier keeps its own subscriptions to these handlers.
            ServiceModel = new ServiceModel(DisplayString);
            ServiceModel.PipeWorkerError += ServiceModel_PipeWorkerError;
            ServiceModel.PacketReceived += ServiceModel_PacketReceived;
        }

        /// <summary>
        /// Name of the request that ServiceModel.RequestTracker currently waits on, or an empty
        /// string. It has no notification of its own, so the send methods raise it by name after
        /// sending and each received packet raises it first.
        /// </summary>
        public string OperationInProgress
        {
            get
            {
                if (ServiceModel.RequestTracker.CurrentRequest != null)
                {
                    return ServiceModel.RequestTracker.CurrentRequest.Name;
                }

                return string.Empty;
            }
        }

        // Sendings:
        /// <summary>
        /// Used when flag for preview is set
        /// </summary>
        bool _isPreviewComputerStateExpected = false;

        /// <summary>
        /// Sends the log-on that makes the service answer with a full computer state, and marks
        /// that answer as the preview so UpdateUIWithServiceObject runs its first-load branch
        /// (license, flyouts, task sets). Adding task sets, the three buttons and
        /// IsCompletelyLoaded stay off until that answer is handled. The notifications sit in
        /// finally, so the UI reflects this even when sending throws.
        /// </summary>
        public void RequestComputerState()
        {
            CultureInfo prevCultureInfo = Thread.CurrentThread.CurrentUICulture;
            try
            {
                CommonUtils.SetCurrentThreadUICulture(null);
                // Set before sending, so a quick reply handled on another thread cannot be taken
                // for a non-preview state.
                _isPreviewComputerStateExpected = true;
                ServiceModel.SendStatusLogOnEvent(ViewModelId);
                EnabilityFlags.AddTaskSet = false;
                IsCompletelyLoaded = false;
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(ex, false);
            }
            finally
            {
                // EnabilityFlags is raised as a whole object, so bindings re-read each of its
                // flags.
                RaisePropertyChanged(nameof(EnabilityFlags));
                RaisePropertyChanged(nameof(OperationInProgress));
                RaisePropertyChanged(nameof(IsCompletelyLoaded));
                RaisePropertyChanged(nameof(IsTransparentWipingToggleButtonEnabled));
                RaisePropertyChanged(nameof(IsSwapFileEncryptionToggleButtonEnabled));
                RaisePropertyChanged(nameof(IsAppSettingsButtonEnabled));

                CommonUtils.SetCurrentThreadUICulture(prevCultureInfo);
            }
        }

        public void RequestWipingSchemes()
        {
            // Marks the transparent wiping flyout as not ready before sending. Handling the
            // WipingSchemeEvent reply marks it ready again.
            TransparentWipingViewModel.IsReady = false;
            TransparentWipingViewModel.RaisePropertyChanged(nameof(TransparentWipingViewModel.IsReady));
            TransparentWipingViewModel.RaisePropertyChanged(nameof(TransparentWipingViewModel.IsReadyAndNotJcmManaged));

            CultureInfo prevCultureInfo = Thread.CurrentThread.CurrentUICulture;
            try
            {
                CommonUtils.SetCurrentThreadUICulture(null);

                // Called from the AppSettingsValues branch of UpdateUIWithServiceObject, so
                // schemes are requested only after app settings have arrived.
                ServiceModel.SendRequestWipingSchemes(ViewModelId);
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(ex, false);
            }
            finally
            {
                CommonUtils.SetCurrentThreadUICulture(prevCultureInfo);

                RaisePropertyChanged(nameof(OperationInProgress));
            }
        }

        public void RequestAppSettings()
        {
            // Uses AppSettingsViewModel's id for the request, not this instance's id. Settings
            // changes stay disabled until the AppSettingsValues event turns ChangeAppSettings back
            // on.
            CultureInfo prevCultureInfo = Thread.CurrentThread.CurrentUICulture;
            try
            {
                CommonUtils.SetCurrentThreadUICulture(null);
                // If this send throws, ChangeAppSettings is not cleared, because the next line is
                // skipped.
                ServiceModel.SendAppSettingsGetEvent(AppSettingsViewModel.ViewModelId);
                EnabilityFlags.ChangeAppSettings = false;
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(ex, false);
            }
            finally
            {
                CommonUtils.SetCurrentThreadUICulture(prevCultureInfo);

                RaisePropertyChanged(nameof(OperationInProgress));
            }
        }

        public void TerminateStatusLog()
        {
            // When the app was opened directly into the transparent wiping flyout, the log-off is
            // addressed with the id of the local user's first transparent wiping task set instead
            // of this view model's id. Nothing is sent if the local user has no such task set.
            if (StartupWindow == StartupWindow.TransparentWipingFlyout)
            {
                TaskSet[] taskSets = ServiceModel.ComputerState.LocalUser.GetTaskSets(TaskType.TransparentWiping);
                if (taskSets != null && taskSets.Length > 0)
                {
                    TaskSet taskSet = taskSets[0];
                    taskSet.GetTask(TaskType.TransparentWiping);

                    CultureInfo prevCultureInfo = Thread.CurrentThread.CurrentUICulture;
                    try
                    {
                        CommonUtils.SetCurrentThreadUICulture(null);
                        // -1 is passed as the second argument in both branches of this method and
                        // in RefreshComputerState.
                        ServiceModel.SendStatusLogOffEvent(taskSet.Id, -1);
                    }
                    catch (Exception ex)
                    {
                        Logger.Instance.Log(ex, false);
                    }
                    finally
                    {
                        RaisePropertyChanged(nameof(OperationInProgress));

                        CommonUtils.SetCurrentThreadUICulture(prevCultureInfo);
                    }
                }
            }
            else
            {
                CultureInfo prevCultureInfo = Thread.CurrentThread.CurrentUICulture;
                try
                {
                    CommonUtils.SetCurrentThreadUICulture(null);
                    ServiceModel.SendStatusLogOffEvent(ViewModelId, -1);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Log(ex, false);
                }
                finally
                {
                    RaisePropertyChanged(nameof(OperationInProgress));

                    CommonUtils.SetCurrentThreadUICulture(prevCultureInfo);
                }
            }
        }

        /// <summary>
        /// Chooses a reaction to a pipe failure. A connect error after the first request went
        /// through is only reported. A connect error before it, with the skip flag absent and a
        /// preview expected, tries to get the service running. A connect error in any other case is
        /// reported with its message. Any non-connect error is reported as the service not
        /// starting.
        /// </summary>
        private void ServiceModel_PipeWorkerError(PipeWorkerErrorEventArgs error)
        {
            // Only connection errors reach the start-the-service logic. Any other pipe error falls
            // through to the message at the end.
            if (error.Object is PipeConnectErrorEventArgs e)
            {
                if (IsModelSuccessfullyRequested)
                {
                    // Connection succeed earlier, client established connection and we are trying to reconnect but failed.
                    View.MessageBox.Show($"{DisplayString.ErrorCommunicatingService} {e.Message}", MessageBoxImage.Hand);
                    return;
                }

                // Connection not succeed; client has not yet established connection.
                // "Skip "BCWipe Service" service start if not present" is not set up in the registry (enabled if set and value is 1), and
                // service has not responsed
                bool registryValueSkipServiceStart = false;
                try
                {
                    // Read as binary from the local machine hive. A non-empty value whose bytes
                    // ByteUtils.ToInt turns into a positive integer disables the automatic start.
                    // A missing value throws ArgumentException and leaves the flag false.
                    byte[] registryValueSkipServiceStartBytes = RegistryUtils.GetValueDataBinary("SOFTWARE\\WOW6432Node\\Jalsalio\\BCWipe\\Service\\Debug", "SkipServiceStart", Microsoft.Win32.RegistryHive.LocalMachine);
                    if (registryValueSkipServiceStartBytes.Length > 0)
                    {
                        registryValueSkipServiceStart = ByteUtils.ToInt(registryValueSkipServiceStartBytes) > 0;
                    }
                }
                catch (ArgumentException)
                {
                    // Ignore exceptions
                }

                // A start is attempted only when a preview state is still expected, which is the
                // case from the startup log-on until its answer is handled.
                if (!registryValueSkipServiceStart && _isPreviewComputerStateExpected)
                {
                    // An administrator can start the service in this process. Any other user
                    // instead gets an elevated copy of this executable, and this process exits.
                    if (UserUtils.HasCurrentUserAdminRole())
                    {
                        try
                        {
                            // Start service
                            PathUtils.ExecuteCommandLine("net start BCWipeSvc", string.Empty);
                        }
                        catch
                        {
                            View.MessageBox.Show(DisplayString.ErrorBCWipeServiceCouldNotStart, MessageBoxImage.Hand);
                            Environment.Exit(0);
                        }

                        // Queued on the dispatcher: it sleeps one second on the UI thread, then
                        // sends the log-on again, which sets the preview flag anew.
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            // Wait for service to start
                            Thread.Sleep(1000);
                            RequestComputerState();
                        }));
                        return;
                    }

                    // Try to start executable as administrator
                    if (!UserUtils.StartRunApplicationAsAdministrator(Assembly.GetExecutingAssembly().Location, string.Empty))
                    {
                        Logger.Instance.Log($"Failed to start file {Assembly.GetExecutingAssembly().Location} as administrator");
                        View.MessageBox.Show(DisplayString.ErrorBCWipeServiceCouldNotStart, MessageBoxImage.Hand);
                    }
                    Environment.Exit(0);
                    return;
                }

                // Service has been started by hand
                View.MessageBox.Show($"{DisplayString.ErrorCommunicatingService} {e.Message}", MessageBoxImage.Hand);
                return;
            }

            // Service not started
            View.MessageBox.Show(DisplayString.ErrorBCWipeServiceCouldNotStart, MessageBoxImage.Hand);
        }

        public void ProcessDalObject(MVVM.Model.DAL.DalObject tmjo)
        {
        }

        /// <summary>
        /// Replaces the view with a new one over TaskSetViewModels, synchronously on the UI thread,
        /// so callers can use TaskSetViewModelsView as soon as this returns. The filter shows only
        /// displayed, non-deleted task sets and hides the transparent wiping and swap file
        /// encryption sets by id. Rows are sorted by AssignedDate, newest first.
        /// </summary>
        private void ReinitTaskSetViewModelsView()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                TaskSetViewModelsView = new CollectionViewSource() { Source = TaskSetViewModels }.View;
                TaskSetViewModelsView.Filter = obj =>
                {
                    if (obj is TaskSetViewModel taskSetVM)
                    {
                        // With the ?. lookups, a missing transparent wiping or swap file
                        // encryption task set makes the right-hand side null, and a task set Id
                        // never equals null, so that rule hides nothing. A hidden editing copy
                        // fails IsDisplayed and is filtered out.
                        return taskSetVM.IsDisplayed
                            && taskSetVM.Status != TaskSetStatus.Deleted
                            && taskSetVM.Id != ServiceModel.ComputerState.TaskSetTransparentWiping?.Id
                            && taskSetVM.Id != ServiceModel.ComputerState.TaskSetSwapFileEncryption?.Id;
                    }

                    return false;
                };
                // SortDescription names the property by string, so renaming AssignedDate on
                // TaskSetViewModel silently breaks the sort.
                TaskSetViewModelsView.SortDescriptions.Add(new SortDescription("AssignedDate", ListSortDirection.Descending));
            }));
        }

        /// <summary>
        /// Flips IsCompletelyLoaded and raises it, then restores it and raises it again. Bindings
        /// see two changes and re-evaluate, while the value ends unchanged.
        /// </summary>
        private void RaiseIsCompletelyLoadedChanged()
        {
            bool isCompletelyLoaded = IsCompletelyLoaded;
            IsCompletelyLoaded = !isCompletelyLoaded;
            RaisePropertyChanged(nameof(IsCompletelyLoaded));
            IsCompletelyLoaded = isCompletelyLoaded;
            RaisePropertyChanged(nameof(IsCompletelyLoaded));
        }

        /// <summary>
        /// Clears the selection and raises it, waits half a second on the calling thread, then
        /// restores the selection and raises it again, so bindings on SelectedTaskSetViewModel see
        /// it change twice. When called from the packet handler, the sleep happens while both locks
        /// are held, so other packets wait.
        /// </summary>
        private void InvokeUIRedraw()
        {
            var taskSetVMBeingViewed = SelectedTaskSetViewModel;
            SelectedTaskSetViewModel = null;
            RaisePropertyChanged(nameof(SelectedTaskSetViewModel));
            // Runs on the calling thread. From UpdateUIWithServiceObject that is a worker thread,
            // not the dispatcher.
            Thread.Sleep(500);
            SelectedTaskSetViewModel = taskSetVMBeingViewed;
            RaisePropertyChanged(nameof(SelectedTaskSetViewModel));
        }

        // Receivings:

        private void ServiceModel_PacketReceived(PacketReceivedEventArgs args)
        {
            // Hands each packet to a new task so the pipe's thread is not held. The tasks then
            // wait on ServiceModel.ModelLock and UILock, and Monitor locks do not guarantee that
            // they run in arrival order. A null args gives a null object, which only refreshes
            // OperationInProgress.
            new System.Threading.Tasks.Task(() => UpdateUIWithServiceObject(args?.Object)).Start();
        }

        /// <summary>
        /// Dispatches one service object by its runtime type, checked in this order: SystemEvent,
        /// Event, ComputerState, WipingSchemeEvent, TaskSetState, TaskState, Progress. Each type is
        /// handled by one branch. An object of any other type only refreshes OperationInProgress.
        /// It runs on a worker thread, so list changes go through the dispatcher.
        /// </summary>
        private void UpdateUIWithServiceObject(BCWipeJsonDalObject obj)
        {
            // The model lock is taken first, then the UI lock. Code that needs both must keep that
            // order.
            lock (ServiceModel.ModelLock)
            {
                lock (UILock)
                {
                    RaisePropertyChanged(nameof(OperationInProgress));

                    if (obj == null)
                    {
                        return;
                    }

                    // Four cases: StopMessage is ignored, Error shows an error, Details shows a
                    // warning or a plain message, and any other status shows the whole event text.
                    if (obj is SystemEvent systemEvent)
                    {
                        if (systemEvent.Status == SystemEventStatus.StopMessage)
                        {
                            return;
                        }

                        // EnabilityFlags.Set and RaiseAll run before the message is shown, so the
                        // buttons disabled by the failed request come back.
                        if (systemEvent.Status == SystemEventStatus.Error)
                        {
                            EnabilityFlags.Set();
                            EnabilityFlags.RaiseAll();
                            View.MessageBox.Show(DisplayString.ErrorTaskManager + ":\n\n" + systemEvent.Message, MessageBoxImage.Exclamation);
                            return;
                        }

                        // Details events flagged as signalling an error reset the flags like an
                        // error and show a warning. Other details events are shown as information
                        // with their raw message.
                        if (systemEvent.Status == SystemEventStatus.Details)
                        {
                            if (systemEvent.IsErrorSignaling)
                            {
                                EnabilityFlags.Set();
                                EnabilityFlags.RaiseAll();
                                View.MessageBox.Show(DisplayString.WarningTaskManager + ":\n\n" + systemEvent.Message, MessageBoxImage.Exclamation);
                                return;
                            }

                            View.MessageBox.Show(systemEvent.Message, MessageBoxImage.Asterisk);
                            return;
                        }

                        View.MessageBox.Show(DisplayString.SystemEventRaised + ":\n\n" + systemEvent.ToString(), MessageBoxImage.Asterisk);
                        return;
                    }

                    if (obj is Event serviceEvent)
                    {
                        // Adds each registry subelement that was found to the selected task set's
                        // local history list, then rebinds that list. The busy flag is cleared
                        // afterwards, so a task set with a local history view model must be
                        // selected when this reply arrives.
                        if (serviceEvent.EventName == EventName.SearchRegistryHistory)
                        {
                            var searchEvent = new SearchRegistryHistoryEvent(serviceEvent);
                            if (SelectedTaskSetViewModel != null && SelectedTaskSetViewModel.LocalHistoryViewModel != null)
                            {
                                foreach (TaskSubElement subElement in searchEvent.SearchRegistryHistory.SubElements)
                                {
                                    SelectedTaskSetViewModel.LocalHistoryViewModel.AddCustomRegistryKey(subElement);
                                }
                                SelectedTaskSetViewModel.LocalHistoryViewModel.RaisePropertyChanged("ViewRebindingProperty");
                            }

                            // This part runs outside the null check above, so it dereferences the
                            // selection whether or not the check passed.
                            SelectedTaskSetViewModel.LocalHistoryViewModel.IsBusy1 = false;
                            SelectedTaskSetViewModel.LocalHistoryViewModel.RaisePropertyChanged(nameof(SelectedTaskSetViewModel.LocalHistoryViewModel.IsBusy1));
                            SelectedTaskSetViewModel.LocalHistoryViewModel.RaiseViewsRebindDataContexts();
                            return;
                        }

                        // EventId is a view model id, looked up in ViewModels, not a task set id.
                        // A reply addressed to a view model that is not a TaskSetViewModel is
                        // dropped. The id is narrowed to int before the lookup.
                        if (serviceEvent.EventName == EventName.NextExecutionTime)
                        {
                            var nextExecutionTimeEvent = new NextExecutionTimeEvent(serviceEvent);
                            IViewModel viewModel = null;
                            // The assignment inside the condition both stores the lookup result
                            // and tests it, so foundVM below comes from the same lookup.
                            if ((viewModel = GetViewModelById((int)nextExecutionTimeEvent.EventId)) != null)
                            {
                                var foundVM = viewModel as TaskSetViewModel;
                                if (foundVM == null)
                                {
                                    return;
                                }

                                foundVM.ScheduleViewModel.IsAsap = false;
                                foundVM.NextExecutionTime = nextExecutionTimeEvent.NextExecutionTimeStructure.Schedule.NextExecutionTime;
                                foundVM.RaisePropertyChanged(nameof(foundVM.NextExecutionTime));
                                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                                {
                                    foundVM.RaisePropertyChanged(nameof(foundVM.NextExecutionTimeDisplay));
                                    foundVM.RaisePropertyChanged(nameof(foundVM.NextExecutionTimeFixed));
                                }));
                                // Uses the general short date and time pattern of this worker
                                // thread's current culture, which can differ from the UI thread's.
                                foundVM.NextExecutionTimeFixed = foundVM.NextExecutionTime.ToString("g");
                                foundVM.RaisePropertyChanged(nameof(foundVM.NextExecutionTimeFixed));
                                foundVM.RaisePropertyChanged(nameof(foundVM.ScheduleViewModel));

                                UpdateTaskSetsCollectionView();
                            }
                            return;
                        }

                        // The values are read from ServiceModel.AppSettings, not from the event.
                        // They are copied into the existing AppSettingsViewModel so its bindings
                        // stay attached. An empty log location falls back to the default user log
                        // path, and settings edits are enabled again.
                        if (serviceEvent.EventName == EventName.AppSettingsValues)
                        {
                            if (ServiceModel.AppSettings != null)
                            {
                                AppSettingsViewModel.UpdateFrom(new AppSettingsViewModel(ServiceModel.AppSettings), false);
                                if (string.IsNullOrEmpty(AppSettingsViewModel.LogsLocation))
                                {
                                    AppSettingsViewModel.LogsLocation = AppSettingsViewModel.DefaultUserLogPath;
                                }
                                EnabilityFlags.ChangeAppSettings = true;
                            }
                            // Wiping schemes are requested whether or not settings were present,
                            // which continues the startup chain.
                            RequestWipingSchemes();
                            return;
                        }

                        // Fills size, item count and estimated time into the delete-with-wiping
                        // entries of the addressed task set view model. Elements without a
                        // matching entry are skipped, and a reply addressed to any other view
                        // model type is ignored.
                        if (serviceEvent.EventName == EventName.ElementEstimatedTime)
                        {
                            var estimatedTimeEvent = new ElementEstimatedTimeEvent(serviceEvent);
                            IViewModel viewModel = null;
                            if ((viewModel = GetViewModelById((int)estimatedTimeEvent.EventId)) != null)
                            {
                                var foundVM = viewModel as TaskSetViewModel;
                                if (foundVM != null)
                                {
                                    foreach (TaskElement taskElement in estimatedTimeEvent.ElementEstimatedTime.Elements)
                                    {
                                        // Matches by comparing ToString of a FilesEntry built from
                                        // the element's first path, so an element and an entry
                                        // match when their text forms are equal. An element with
                                        // no files would make Files[0] throw.
                                        FilesEntry filesEntry = foundVM.DeleteWithWipingViewModel.FilesEntries.FirstOrDefault(entry =>
                                            entry.ToString() == new FilesEntry(taskElement.Files[0]).ToString());
                                        if (filesEntry == null)
                                        {
                                            continue;
                                        }

                                        // Size is in bytes and is divided by
                                        // ByteUtils.BytesInMegabyte before formatting.
                                        // MegabytesToString receives the five unit labels and
                                        // chooses among them.
                                        if (taskElement.Size.HasValue)
                                        {
                                            filesEntry.Stat1 = StringUtils.MegabytesToString(
                                                (double)taskElement.Size.Value / (double)ByteUtils.BytesInMegabyte,
                                                DisplayString.BytesShort,
                                                DisplayString.KilobytesShort,
                                                DisplayString.MegabytesShort,
                                                DisplayString.GigabytesShort,
                                                DisplayString.TerabytesShort);
                                            filesEntry.RaisePropertyChanged(nameof(filesEntry.Stat1));
                                        }

                                        if (taskElement.FilesCount.HasValue)
                                        {
                                            filesEntry.Stat2 = StringUtils.UnitsToString(taskElement.FilesCount.Value, DisplayString.Item, DisplayString.Items);
                                            filesEntry.RaisePropertyChanged(nameof(filesEntry.Stat2));
                                        }

                                        filesEntry.EstimatedTime = taskElement.EstimatedTime;
                                        filesEntry.RaisePropertyChanged(nameof(filesEntry.EstimatedTime));

                                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                                        {
                                            foundVM.DeleteWithWipingViewModel.RaisePropertyChanged(nameof(foundVM.DeleteWithWipingViewModel.IsEstimatedTimeShown));
                                            foundVM.DeleteWithWipingViewModel.RaisePropertyChanged(nameof(foundVM.DeleteWithWipingViewModel.EstimatedTimeDisplay));
                                            foundVM.RaisePropertyChanged(nameof(foundVM.EstimatedTime));
                                            foundVM.RaisePropertyChanged(nameof(foundVM.EstimatedTimeDisplay));
                                        }));
                                    }
                                }
                            }
                        }
                        return;
                    }

                    // Every computer state first rebuilds the volume list. Only a full (EntireAll)
                    // state addressed to this view model updates history shortcuts and task sets,
                    // and a Difference state updates at most one task set. Afterwards, for every
                    // computer state, the add, view and select flags are turned on and the loaded
                    // flag is toggled.
                    if (obj is ComputerState computerState)
                    {
                        try
                        {
                            // The finally block makes sure SetOrdinaryModeVolumes runs even if the
                            // volume rebuild throws.
                            UpdateViewModelsVolume();
                        }
                        finally
                        {
                            SetOrdinaryModeVolumes();
                        }

                        if (computerState.Type == ComputerStateType.EntireAll)
                        {
                            if (computerState.EventId == ViewModelId)
                            {
                                // While the host is managed and the flags value exists, the flags
                                // are read again, so IsClientManualRunPrevented follows registry
                                // changes between states.
                                if (IsJcmManagedAndRegistryKeyExisting)
                                {
                                    if (_isJcmManagedTheFirstTime)
                                    {
                                        _isJcmManagedTheFirstTime = false;
                                    }
                                    ReadRegistryJcmFlags();
                                }
                                else
                                {
                                    _isJcmManagedTheFirstTime = true;
                                }

                                UpdateViewModelsShortcutInternetHistory();
                                UpdateViewModelsShortcutLocalHistory();

                                // A full state with no preview expected is one the service sent
                                // without a new log-on. It marks loading done, asks for app
                                // settings (whose reply asks for wiping schemes), returns a flyout
                                // startup window to Main, and rebuilds task sets.
                                if (!_isPreviewComputerStateExpected)
                                {
                                    IsCompletelyLoaded = true;
                                    RaisePropertyChanged(nameof(IsCompletelyLoaded));
                                    RequestAppSettings();
                                    if (StartupWindow == StartupWindow.TransparentWipingFlyout || StartupWindow == StartupWindow.SwapFileEncryptionFlyout)
                                    {
                                        StartupWindow = StartupWindow.Main;
                                    }
                                    UpdateViewModelsTaskSet();
                                }
                                else
                                {
                                    // First full state after a log-on request: the license is
                                    // read, LocalSettingsReceived listeners run, then task sets
                                    // and both flyouts are rebuilt. The flag is cleared last, so
                                    // the next full state takes the other branch.
                                    ApplyCurrentLicense();
                                    LocalSettingsReceived();
                                    // When the app opened directly into the transparent wiping
                                    // flyout, it is marked not ready here. The
                                    // UpdateViewModelTransparentWiping(true) queued below marks it
                                    // ready again once its data is loaded.
                                    if (StartupWindow == StartupWindow.TransparentWipingFlyout)
                                    {
                                        TransparentWipingViewModel.IsReady = false;
                                        TransparentWipingViewModel.RaisePropertyChanged(nameof(TransparentWipingViewModel.IsReady));
                                        TransparentWipingViewModel.RaisePropertyChanged(nameof(TransparentWipingViewModel.IsReadyAndNotJcmManaged));
                                    }
                                    // Task sets are merged before the flyouts are queued, so the
                                    // filter's transparent wiping and swap file encryption ids
                                    // already come from this state.
                                    UpdateViewModelsTaskSet();
                                    UpdateViewModelTransparentWiping(true);
                                    UpdateViewModelSwapFileEncryption();
                                    RaisePropertyChanged(nameof(IsTransparentWipingToggleButtonEnabled));
                                    RaisePropertyChanged(nameof(IsSwapFileEncryptionToggleButtonEnabled));
                                    RaisePropertyChanged(nameof(IsAppSettingsButtonEnabled));
                                    IsCompletelyLoaded = true;
                                    RaisePropertyChanged(nameof(IsCompletelyLoaded));
                                    _isPreviewComputerStateExpected = false;
                                }
                            }
                        }
                        else if (computerState.Type == ComputerStateType.Difference && computerState.Users != null)
                        {
                            bool isProcessed = false;
                            foreach (var user in computerState.Users)
                            {
                                if (user.TaskSets != null)
                                {
                                    foreach (TaskSet taskSet in user.TaskSets)
                                    {
                                        // Single-task sets are forwarded incrementally; any other
                                        // shape is rebuilt in full through the else branch.
                                        if (taskSet.Tasks != null && taskSet.Tasks.Count == 1)
                                        {
                                            if (taskSet.Tasks[0].IsElementsTask)
                                            {
                                                var elementsTask = new ElementsTask(taskSet.Tasks[0]);
                                                // Example: a single elements task whose one element
                                                // has three subelements is skipped, and the next
                                                // task set is tried. Zero or one subelement is
                                                // forwarded.
                                                if (elementsTask.Elements == null || elementsTask.Elements.Count != 1)
                                                {
                                                    continue;
                                                }

                                                var subElements = elementsTask.Elements[0].SubElements;
                                                if (subElements != null && subElements.Count > 1)
                                                {
                                                    continue;
                                                }

                                                // isProcessed is set even when no view model has
                                                // this task set Id, so the state is dropped without
                                                // trying later task sets.
                                                var taskSetVM = GetTaskSetViewModelById(taskSet.Id);
                                                if (taskSetVM != null)
                                                {
                                                    var taskState = new TaskState()
                                                    {
                                                        TaskSetId = taskSet.Id,
                                                        TaskType = elementsTask.Type,
                                                        MetaElements = elementsTask.Elements
                                                    };

                                                    taskSetVM.ProcessDalObject(taskState);
                                                }
                                                isProcessed = true;
                                                break;
                                            }

                                            if (!taskSet.Tasks[0].IsFilesTask)
                                            {
                                                continue;
                                            }

                                            // A files task is read through ElementsTask as well,
                                            // and is forwarded without the element-count checks
                                            // applied above.
                                            var filesTask = new ElementsTask(taskSet.Tasks[0]);
                                            var filesTaskSetVM = GetTaskSetViewModelById(taskSet.Id);
                                            if (filesTaskSetVM != null)
                                            {
                                                var taskState = new TaskState()
                                                {
                                                    TaskSetId = taskSet.Id,
                                                    TaskType = filesTask.Type,
                                                    MetaElements = filesTask.Elements
                                                };

                                                filesTaskSetVM.ProcessDalObject(taskState);
                                            }
                                            isProcessed = true;
                                            break;
                                        }
                                        else
                                        {
                                            // Task sets of any other shape rebuild the whole list
                                            // and enable adding, viewing and selecting.
                                            UpdateViewModelsTaskSet();
                                            EnabilityFlags.AddTaskSet = true;
                                            EnabilityFlags.ViewSelectedTaskSet = true;
                                            EnabilityFlags.SelectTaskSet = true;
                                            isProcessed = true;
                                            break;
                                        }
                                    }
                                }

                                if (isProcessed)
                                {
                                    break;
                                }
                            }
                        }

                        // Runs for every computer state, including one not addressed to this view
                        // model, after the branches above.
                        EnabilityFlags.AddTaskSet = true;
                        EnabilityFlags.ViewSelectedTaskSet = true;
                        EnabilityFlags.SelectTaskSet = true;
                        EnabilityFlags.RaiseAll();

                        // Hack to update ActionButtons margins
                        IsCompletelyLoaded = false;
                        RaisePropertyChanged(nameof(IsCompletelyLoaded));
                        IsCompletelyLoaded = true;
                        RaisePropertyChanged(nameof(IsCompletelyLoaded));

                        RaisePropertyChanged(nameof(IsTransparentWipingToggleButtonEnabled));
                        RaisePropertyChanged(nameof(IsSwapFileEncryptionToggleButtonEnabled));
                        RaisePropertyChanged(nameof(IsAppSettingsButtonEnabled));
                        return;
                    }

                    // Without a computer state the schemes cannot be placed. The event is dropped
                    // and a log-on is sent; this call does not set the preview flag.
                    if (obj is WipingSchemeEvent)
                    {
                        if (ServiceModel.ComputerState == null)
                        {
                            ServiceModel.SendStatusLogOnEvent(ViewModelId);
                            return;
                        }

                        // Entries are rebuilt before the transparent wiping data is reloaded, so
                        // the scheme it names can be selected from the new list.
                        UpdateEntriesWipingScheme();
                        UpdateViewModelTransparentWiping(true);

                        TransparentWipingViewModel.IsReady = true;
                        TransparentWipingViewModel.RaisePropertyChanged(nameof(TransparentWipingViewModel.IsReady));
                        TransparentWipingViewModel.RaisePropertyChanged(nameof(TransparentWipingViewModel.IsReadyAndNotJcmManaged));

                        // Each task set view model gets the event itself. TaskSetViewModels must
                        // already exist at this point.
                        foreach (var item in TaskSetViewModels)
                        {
                            item.ProcessDalObject(obj);
                        }
                        return;
                    }

                    // First refreshes all task set view models from ComputerState, so a set that
                    // has just arrived has a view model to look up. The state is then forwarded
                    // unless its status is Arrived, followed by status-specific work. The add,
                    // view and select flags are turned on even when no view model matches.
                    if (obj is TaskSetState taskSetState)
                    {
                        TaskSetViewModel taskSetViewModel = null;
                        // This must run before the lookup below, or a newly assigned task set
                        // would not be found.
                        UpdateViewModelsTaskSet();
                        if ((taskSetViewModel = GetTaskSetViewModelById((int)taskSetState.TaskSetId)) != null)
                        {
                            // Arrived states are not forwarded to the view model; only the
                            // branches below react to them.
                            if (taskSetState.Status != TaskSetStatus.Arrived)
                            {
                                taskSetViewModel.ProcessDalObject(taskSetState);
                            }

                            // Once a task set is assigned to a known user, it is added to the
                            // current user's model, unless the service's copy is already there.
                            // Its edits are marked as saved, its date is taken from the event, and
                            // it becomes the selected task set.
                            if (taskSetState.Status == TaskSetStatus.Assigned && ServiceModel.ComputerState.GetUser(taskSetState.UserId) != null)
                            {
                                if (ServiceModel.ComputerState.CurrentUser.GetTaskSet(taskSetState.TaskSetId) == null)
                                    ServiceModel.ComputerState.CurrentUser.AddTaskSet((TaskSet)taskSetViewModel);
                                taskSetViewModel.IsUserModified = false;
                                taskSetViewModel.RaisePropertyChanged(nameof(taskSetViewModel.IsUserModified));
                                taskSetViewModel.OriginalName = taskSetViewModel.Name;
                                taskSetViewModel.RaisePropertyChanged(nameof(taskSetViewModel.OriginalName));
                                taskSetViewModel.AssignedDate = taskSetState.EventDate;
                                taskSetViewModel.RaisePropertyChanged(nameof(taskSetViewModel.AssignedDate));
                                taskSetViewModel.RaisePropertyChanged("IsActionPossible");
                                UpdateTaskSetsCollectionView();
                                SelectedTaskSetViewModel = taskSetViewModel;
                                RaisePropertyChanged(nameof(SelectedTaskSetViewModel));
                                RaiseIsCompletelyLoadedChanged();
                            }

                            // Modified marks the edits as saved, as Assigned does, but leaves the
                            // selection unchanged. The same reset is applied to
                            // SelectedTaskSetViewModel when it has the same ViewModelId.
                            if (taskSetState.Status == TaskSetStatus.Modified)
                            {
                                taskSetViewModel.IsUserModified = false;
                                taskSetViewModel.RaisePropertyChanged(nameof(taskSetViewModel.IsUserModified));
                                taskSetViewModel.OriginalName = taskSetViewModel.Name;
                                taskSetViewModel.RaisePropertyChanged(nameof(taskSetViewModel.OriginalName));
                                taskSetViewModel.RaisePropertyChanged("IsActionPossible");
                                // IsAsap is assigned its current value only so its notification is
                                // raised again.
                                if (taskSetViewModel.ScheduleViewModel.IsAsap)
                                {
                                    taskSetViewModel.ScheduleViewModel.IsAsap = true;
                                    taskSetViewModel.ScheduleViewModel.RaisePropertyChanged(nameof(taskSetViewModel.ScheduleViewModel.IsAsap));
                                }

                                // The selected view model is matched by ViewModelId, which tells
                                // apart instances that share one task set Id.
                                if (SelectedTaskSetViewModel != null && taskSetViewModel.ViewModelId == SelectedTaskSetViewModel.ViewModelId)
                                {
                                    SelectedTaskSetViewModel.IsUserModified = false;
                                    SelectedTaskSetViewModel.RaisePropertyChanged(nameof(SelectedTaskSetViewModel.IsUserModified));
                                    SelectedTaskSetViewModel.RaisePropertyChanged("IsActionPossible");
                                    SelectedTaskSetViewModel.OriginalName = taskSetViewModel.Name;
                                    SelectedTaskSetViewModel.RaisePropertyChanged(nameof(SelectedTaskSetViewModel.OriginalName));
                                }
                                UpdateTaskSetsCollectionView();
                            }
                            else if (taskSetState.Status == TaskSetStatus.Deleted)
                            {
                                // Runs synchronously on the UI thread: the selection is cleared
                                // and the view model is removed. After that the view is rebuilt
                                // and the task set is dropped from the current user's model.
                                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                {
                                    SelectedTaskSetViewModel = null;
                                    RaisePropertyChanged(nameof(SelectedTaskSetViewModel));
                                    RemoveTaskSetViewModel(taskSetViewModel);
                                    RaisePropertyChanged(nameof(TaskSetViewModels));
                                }));
                                ReinitTaskSetViewModelsView();
                                TaskSetViewModelsView.Refresh();
                                RaisePropertyChanged(nameof(TaskSetViewModelsView));
                                EnabilityFlags.SelectTaskSet = true;
                                RemoveTaskSetViewModel(taskSetViewModel);
                                ServiceModel.ComputerState.CurrentUser.RemoveTaskSet(taskSetState.TaskSetId);
                            }
                            else if (taskSetState.Status == TaskSetStatus.Started)
                            {
                                // Started only forces the selection to rebind through
                                // InvokeUIRedraw, which sleeps while the locks are held.
                                InvokeUIRedraw();
                            }
                            else if (taskSetState.Status == TaskSetStatus.Finished)
                            {
                                // A shortcut task set opens a finished window on the UI thread and
                                // is removed from the lists. Every finished task set then
                                // refreshes progress visibility, the delete command and the
                                // selection.
                                if (taskSetViewModel.IsShortcut)
                                {
                                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                    {
                                        new WindowTaskSetFinished(taskSetViewModel).Show();
                                    }));
                                    RemoveTaskSetViewModel(taskSetViewModel);
                                    RaisePropertyChanged(nameof(TaskSetViewModels));
                                }
                                RaisePropertyChanged(nameof(OperationInProgress));
                                taskSetViewModel.RaisePropertyChanged(nameof(taskSetViewModel.IsProgressVisible));
                                RaisePropertyChanged(nameof(CommandDeleteSelectedTaskSet));
                                InvokeUIRedraw();
                            }

                            // Runs outside the locks: it re-raises the loaded flag 300 ms and
                            // again 600 ms after it starts, without waiting for this handler.
                            new System.Threading.Tasks.Task(() =>
                            {
                                Thread.Sleep(300);
                                RaiseIsCompletelyLoadedChanged();
                                Thread.Sleep(300);
                                RaiseIsCompletelyLoadedChanged();
                            }).Start();

                            RaisePropertyChanged(nameof(IsTransparentWipingToggleButtonEnabled));
                            RaisePropertyChanged(nameof(IsSwapFileEncryptionToggleButtonEnabled));
                        }

                        // Runs whether or not a view model matched the state, so the UI actions
                        // are enabled again after any task set reply.
                        EnabilityFlags.AddTaskSet = true;
                        EnabilityFlags.ViewSelectedTaskSet = true;
                        EnabilityFlags.SelectTaskSet = true;
                        return;
                    }

                    // TaskState and Progress objects go straight to the view model with that task
                    // set Id and are dropped when none exists. Each Id is narrowed to int and then
                    // widened again for the lookup.
                    if (obj is TaskState receivedTaskState)
                    {
                        TaskSetViewModel taskSetVM = null;
                        if ((taskSetVM = GetTaskSetViewModelById((int)receivedTaskState.TaskSetId)) != null)
                        {
                            taskSetVM.ProcessDalObject(receivedTaskState);
                        }
                        return;
                    }

                    // Progress is the last type checked, so this branch has no return of its own.
                    if (obj is Progress progress)
                    {
                        TaskSetViewModel taskSetVM = null;
                        if ((taskSetVM = GetTaskSetViewModelById((int)progress.TaskSetId)) != null)
                        {
                            taskSetVM.ProcessDalObject(progress);
                        }
                    }
                }
            }
        }
        #endregion MODEL_HANDLING

        #region SHARED_DATA
        /// <summary>
        /// Matches by task set Id in TaskSetViewModels and by ViewModelId in ViewModels. In
        /// ViewModels the registered instance and its schedule view model are removed at once.
        /// </summary>
        public void RemoveTaskSetViewModel(TaskSetViewModel taskSetViewModel)
        {
            // The removal from TaskSetViewModels is queued with BeginInvoke, so it happens after
            // this method returns and after the ViewModels removal below.
            TaskSetViewModel viewModel = TaskSetViewModels.FirstOrDefault(vm => vm.Id == taskSetViewModel.Id);
            if (viewModel != null)
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => TaskSetViewModels.Remove(viewModel)));
            }

            // ViewModels is searched by ViewModelId, so a view model with the same task set Id but
            // a different ViewModelId stays registered.
            var commonViewModel = ViewModels.FirstOrDefault(vm => vm.ViewModelId == taskSetViewModel.ViewModelId);
            if (commonViewModel != null)
            {
                ViewModels.Remove(commonViewModel);

                // Check if taskview contains a scheduleview
                TaskSetViewModel taskSetModel = commonViewModel as TaskSetViewModel;
                if (taskSetModel != null && taskSetModel.ScheduleViewModel != null)
                {
                    ViewModels.Remove((IViewModel)taskSetModel.ScheduleViewModel);
                }
            }
        }

        /// <summary>
        /// Merges one task set view model into the lists, synchronously on the UI thread. An
        /// unknown Id is registered with ids assigned where they are still 0, and added to the
        /// lists, except for the two sets named transparentWipingTask and swapFileEncryptionTask,
        /// which are never listed. A known Id updates the listed instance in place, so its bindings
        /// stay attached.
        /// </summary>
        public void UpdateTaskSetViewModelFrom(TaskSetViewModel taskSetViewModel, bool substituteGeneralSettings = false)
        {
            if (Application.Current == null)
            {
                return;
            }

            // Invoke blocks until the lambda has run, so callers such as UpdateViewModelsTaskSet
            // can look up the result right after this call.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                if (taskSetViewModel.OptionsViewModel != null)
                {
                    taskSetViewModel.OptionsViewModel.TaskSetViewModel = taskSetViewModel;
                }

                var foundVM = TaskSetViewModels.FirstOrDefault(taskSetVM => taskSetVM.Id == taskSetViewModel.Id);
                // The Id is compared, not the reference, so a freshly built view model for a
                // listed task set updates that listed one.
                if (foundVM == null)
                {
                    if (taskSetViewModel.Name != "transparentWipingTask" &&
                        taskSetViewModel.Name != "swapFileEncryptionTask")
                    {
                        // GetNewViewModelId also locks ViewModels. Monitor locks are re-entrant
                        // for the same thread, so calling it inside this lock does not block.
                        lock (ViewModels)
                        {
                            if (taskSetViewModel.ViewModelId == 0)
                            {
                                taskSetViewModel.ViewModelId = GetNewViewModelId();
                            }

                            ViewModels.Add(taskSetViewModel);

                            if (taskSetViewModel.ScheduleViewModel.ViewModelId == 0)
                            {
                                taskSetViewModel.ScheduleViewModel.ViewModelId = GetNewViewModelId();
                            }

                            ViewModels.Add((IViewModel)taskSetViewModel.ScheduleViewModel);
                        }

                        TaskSetViewModels.Add(taskSetViewModel);
                        taskSetViewModel.UpdateCheckedItemsViews();
                    }
                }
                else
                {
                    // Status and its text are captured before UpdateFrom, because an incoming copy
                    // built from the model may carry no status.
                    var prevStatus = foundVM.Status;
                    var prevStatusDisplay = foundVM.StatusDisplay;

                    foundVM.UpdateFrom(taskSetViewModel, true);

                    // Set General settings from previous task set
                    if (substituteGeneralSettings)
                    {
                        if (foundVM.OptionsViewModel != null && taskSetViewModel.OptionsViewModel != null)
                        {
                            foundVM.OptionsViewModel.SelectedWipingSchemeName = taskSetViewModel.OptionsViewModel.SelectedWipingSchemeName;
                            foundVM.OptionsViewModel.SelectWipingSchemeEntry(foundVM.OptionsViewModel.SelectedWipingSchemeName);
                        }
                    }

                    // Reset task set state to actual state
                    if (prevStatus != TaskSetStatus.NoStatus && taskSetViewModel.Status == TaskSetStatus.NoStatus && foundVM.Status != prevStatus)
                    {
                        // Worked case: the listed set is Started, the new copy has NoStatus and
                        // UpdateFrom set NoStatus, so Started is put back. In the other branch, an
                        // Assigned set gets its earlier status text back unless that text already
                        // contains the localized Assigned text.
                        foundVM.Status = prevStatus;
                        foundVM.RaisePropertyChanged(nameof(foundVM.Status));
                        foundVM.RaisePropertyChanged(nameof(foundVM.StatusDisplay));
                    }
                    else if (foundVM.Status == prevStatus || foundVM.Status == TaskSetStatus.Started)
                    {
                        // Checked after UpdateFrom; the branch is taken when the status stayed the
                        // same or is Started.
                        if (foundVM.Status == TaskSetStatus.Assigned)
                        {
                            // Restore status display
                            if (!prevStatusDisplay.Contains(this.DisplayString.TaskStateAssigned))
                            {
                                foundVM.StatusDisplay = prevStatusDisplay;
                            }

                            foundVM.RaisePropertyChanged(nameof(foundVM.StatusDisplay));
                        }
                    }

                    foundVM.RaisePropertyChanged(nameof(foundVM.ScheduleViewModel));
                    foundVM.RaisePropertyChanged(nameof(foundVM.OptionsViewModel));
                }
            }));
        }

        /// <summary>
        /// Determines whether unsaved changes must be handled before reloading.
        /// </summary>
        public bool CheckDataSavingNeeded(bool silent = false)
        {
            // Returns false for every input, so RefreshComputerState is never stopped by this
            // check.
            return false;
        }

        /// <summary>
        /// Builds a fresh view model for each task set of each user shown and merges it through
        /// UpdateTaskSetViewModelFrom, so listed instances are updated in place. If one task set
        /// cannot be converted (InvalidOperationException), the pass stops at that point and the
        /// view is not refreshed. The selection is restored in every case.
        /// </summary>
        public void UpdateViewModelsTaskSet()
        {
            // Returns before creating TaskSetViewModels when the state has no users, so the
            // collection can still be null afterwards.
            if (ServiceModel.ComputerState.Users == null)
            {
                return;
            }

            // Saved because merging and view rebuilds may change the selection; the finally block
            // puts it back.
            var taskSetVMBeingViewed = SelectedTaskSetViewModel;

            if (TaskSetViewModels == null)
            {
                TaskSetViewModels = new ObservableCollection<TaskSetViewModel>();
                ReinitTaskSetViewModelsView();
            }

            try
            {
                foreach (var user in ServiceModel.ComputerState.Users)
                {
                    // Skipped users: Local, and System unless the host is managed. Users without
                    // task sets are skipped as well.
                    if (user.Id == "Local")
                    {
                        continue;
                    }

                    if (user.Id == "System" && !IsJcmManaged)
                    {
                        continue;
                    }

                    if (user.TaskSets == null)
                    {
                        continue;
                    }

                    foreach (TaskSet item in user.TaskSets)
                    {
                        // Task sets without a display name are skipped, as are those whose
                        // upper-cased display name is USER_HISTORY_TASK, so "user_history_task" is
                        // skipped too.
                        if (item.DisplayName == null || item.DisplayName.ToUpper() == "USER_HISTORY_TASK")
                        {
                            continue;
                        }

                        TaskSetViewModel resultTaskSetVM = null;
                        try
                        {
                            // An InvalidOperationException returns from the whole method, not just
                            // this user, leaving later task sets unmerged.
                            resultTaskSetVM = TaskSetUtils.CreateTaskSetViewModel(item, user.Id);
                        }
                        catch (InvalidOperationException)
                        {
                            return;
                        }
                        if (item.Options == null)
                        {
                            resultTaskSetVM.OptionsViewModel = null;
                        }

                        // Drives the save, delete, start, stop and copy predicates, all of which
                        // require the set to belong to the current user.
                        resultTaskSetVM.IsOfCurrentUser = user.Id == ServiceModel.ComputerState.CurrentUser.Id;
                        UpdateTaskSetViewModelFrom(resultTaskSetVM, true);
                        var foundVM = TaskSetViewModels.FirstOrDefault(vm => vm.Id == resultTaskSetVM.Id);

                        if (foundVM != null)
                        {
                            foundVM.RaisePropertyChanged(nameof(foundVM.ScheduleViewModel));
                        }

                        if (Application.Current != null)
                        {
                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                resultTaskSetVM.RaisePropertyChanged(nameof(resultTaskSetVM.Name));
                                resultTaskSetVM.RaisePropertyChanged(nameof(resultTaskSetVM.Status));
                            }));
                        }
                    }
                }

                RaisePropertyChanged(nameof(TaskSetViewModels));
                UpdateTaskSetsCollectionView();

                if (SelectedTaskSetViewModel != null && SelectedTaskSetViewModel.LocalHistoryViewModel != null)
                {
                    SelectedTaskSetViewModel.LocalHistoryViewModel.RaiseViewsRebindDataContexts();
                }
            }
            finally
            {
                SelectedTaskSetViewModel = taskSetVMBeingViewed;
            }
        }

        /// <summary>
        /// Rebuilds and refreshes the filtered view on the UI thread and keeps the selection. Any
        /// exception is swallowed, so a failed refresh does not end the caller.
        /// </summary>
        public void UpdateTaskSetsCollectionView()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                try
                {
                    var taskSetVMBeingViewed = SelectedTaskSetViewModel;
                    ReinitTaskSetViewModelsView();
                    TaskSetViewModelsView.Refresh();
                    RaisePropertyChanged(nameof(TaskSetViewModelsView));
                    SelectedTaskSetViewModel = taskSetVMBeingViewed;
                    RaisePropertyChanged(nameof(SelectedTaskSetViewModel));
                }
                catch
                {
                    // Ignored
                }
            }));
        }

        /// <summary>
        /// Sends the task set as a model object, then removes the current user's entry with the
        /// same Id. The Assigned branch of the TaskSetState handler adds it back when it is
        /// missing. Errors are only logged.
        /// </summary>
        public void SaveTaskSet(TaskSetViewModel taskSetViewModel)
        {
            CultureInfo prevCultureInfo = Thread.CurrentThread.CurrentUICulture;
            try
            {
                CommonUtils.SetCurrentThreadUICulture(null);
                TaskSet taskSet = (TaskSet)taskSetViewModel;
                ServiceModel.SendSaveTaskSet(ViewModelId, taskSet);

                // The loop breaks right after RemoveTaskSet, so the enumeration does not continue
                // over the changed collection.
                foreach (var oldTaskSet in ServiceModel.ComputerState.CurrentUser.TaskSets)
                {
                    if (taskSet.Id == oldTaskSet.Id)
                    {
                        ServiceModel.ComputerState.CurrentUser.RemoveTaskSet(oldTaskSet.Id);
                        break;
                    }
                }

                // Changes should take effect before Service sends TaskSetState 'Saved' event
                taskSetViewModel.OriginalName = taskSetViewModel.Name;
                taskSetViewModel.Status = TaskSetStatus.NoStatus;
                taskSetViewModel.RaisePropertyChanged(nameof(taskSetViewModel.Status));
                taskSetViewModel.RaisePropertyChanged(nameof(taskSetViewModel.StatusDisplay));
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(ex, false);
            }
            finally
            {
                RaisePropertyChanged(nameof(OperationInProgress));

                CommonUtils.SetCurrentThreadUICulture(prevCultureInfo);
            }
        }

        /// <summary>
        /// Sends the single volume converted to the model type, then re-raises the three
        /// reserved-space properties. ComputerState's own volumes are changed separately by
        /// UpdateVolumeReservedSpaceThresholdSize.
        /// </summary>
        public void SaveReservedSpace(VolumeViewModel volumeViewModel)
        {
            CultureInfo prevCultureInfo = Thread.CurrentThread.CurrentUICulture;
            try
            {
                CommonUtils.SetCurrentThreadUICulture(null);

                // update reserved space at service
                ServiceModel.SendReservedSpaceEvent(ViewModelId, new List<Model.DAL.Volume>() { (Model.DAL.Volume)volumeViewModel });

                // update relevant volumeViewModel's properties
                volumeViewModel.RaisePropertyChanged(nameof(volumeViewModel.ReservedSpaceMb));
                volumeViewModel.RaisePropertyChanged(nameof(volumeViewModel.ReservedSpacePercent));
                volumeViewModel.RaisePropertyChanged(nameof(volumeViewModel.ReservedSpaceToFreeSpacePercent));
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(ex, false);
            }
            finally
            {
                RaisePropertyChanged(nameof(OperationInProgress));

                CommonUtils.SetCurrentThreadUICulture(prevCultureInfo);
            }
        }

        /// <summary>
        /// Sent under AppSettingsViewModel's id, as RequestAppSettings is, with the view model
        /// converted to the AppSettings model type.
        /// </summary>
        public void SaveApplicationSettings()
        {
            CultureInfo prevCultureInfo = Thread.CurrentThread.CurrentUICulture;
            try
            {
                CommonUtils.SetCurrentThreadUICulture(null);

                ServiceModel.SendAppSettingsSaveEvent(AppSettingsViewModel.ViewModelId, (AppSettings)AppSettingsViewModel);
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(ex, false);
            }
            finally
            {
                RaisePropertyChanged(nameof(OperationInProgress));

                CommonUtils.SetCurrentThreadUICulture(prevCultureInfo);
            }
        }

        /// <summary>
        /// Stores the threshold in bytes on the first ComputerState volume whose MountPoint equals
        /// the view model's Path, and does nothing if none matches. Example: 512 MB becomes 512 ×
        /// ByteUtils.BytesInMegabyte. The (long) cast truncates toward zero first. UILock keeps
        /// this from interleaving with a packet being applied.
        /// </summary>
        public void UpdateVolumeReservedSpaceThresholdSize(VolumeViewModel volumeViewModel)
        {
            lock (UILock)
            {
                // update relative Model's (computerState) Volume.ThresholdSize property
                foreach (var volume in ServiceModel.ComputerState.Volumes)
                {
                    if (volume.MountPoint == volumeViewModel.Path)
                    {
                        // -1 is stored as -1 instead of being multiplied into a byte count.
                        if ((long)volumeViewModel.ThresholdSizeMb == -1)
                        {
                            volume.ThresholdSize = -1;
                        }
                        else
                        {
                            volume.ThresholdSize = (long)volumeViewModel.ThresholdSizeMb * ByteUtils.BytesInMegabyte;
                        }
                        return;
                    }
                }
            }
        }
        #endregion SHARED_DATA

        #region LICENSING

        /// <summary>
        /// Applies current license to the text displayed in the status bar
        /// </summary>
        private void ApplyCurrentLicense()
        {
            // Asks the native library to write license JSON into a new temporary file, parses it,
            // and deletes the file in finally. A missing library, any exception, a null result, a
            // missing temp path, an empty file or bad JSON ends the process with exit code 0 after
            // a message or a log entry. On success the parsed license goes to ServiceModel and to
            // the license properties.
            string resultFilePath = null;
            JObject jobj = null;

            CultureInfo prevCultureInfo = Thread.CurrentThread.CurrentUICulture;
            try
            {
                CommonUtils.SetCurrentThreadUICulture(null);

                string tempFilePath = null;
                try
                {
                    // A failure to create the temp file is only logged here. The null check
                    // further down then ends the process.
                    tempFilePath = Path.GetTempFileName();
                }
                catch (IOException ex)
                {
                    Logger.Instance.Log(ex, false);
                }

                object resultCode = null;
                try
                {
                    // InvokeDllFunction calls into the native library, which writes the JSON into
                    // the file at tempFilePath.
                    resultCode = Jalsalio.UI.Windows.Utils.InvokeDllFunction(@"Shared//BCWipe.dll", () =>
                        Shared.DllExports.BCWipe.GetLicenseInfoJson(tempFilePath),
                        DisplayString.ErrorShowingLicenseDialog);
                }
                catch (DllNotFoundException ex)
                {
                    System.Windows.MessageBox.Show(
                        string.Format("{0} {1}",
                            DisplayString.ErrorApplicationComponentMissing,
                             string.Format(DisplayString.WarningFileNotExists, @"Shared//BCWipe.dll")),
                        DisplayString.NotLocalize_BCWipe,
                        MessageBoxButton.OK,
                        MessageBoxImage.Hand);
                    Logger.Instance.Log(ex, false);
                    Environment.Exit(0);
                }
                catch (Exception ex)
                {
                    View.MessageBox.Show(ex.Message, MessageBoxImage.Exclamation);
                    Logger.Instance.Log(ex, false);
                    Environment.Exit(0);
                }

                if (resultCode == null || tempFilePath == null)
                {
                    System.Windows.MessageBox.Show(DisplayString.ErrorLicensing, DisplayString.NotLocalize_BCWipe, MessageBoxButton.OK,
                        MessageBoxImage.Hand);
                    Environment.Exit(0);
                }

                int resultCodeInt = (int)resultCode;
                resultFilePath = tempFilePath;

                // The file is read only after the call returned, and the using block closes it
                // before the finally block deletes it.
                using (StreamReader sr = new StreamReader(resultFilePath))
                {
                    if (sr.EndOfStream)
                    {
                        System.Windows.MessageBox.Show(DisplayString.ErrorLicensing, DisplayString.NotLocalize_BCWipe,
                            MessageBoxButton.OK,
                            MessageBoxImage.Hand);
                        Environment.Exit(0);
                    }
                    jobj = JObject.Parse(sr.ReadToEnd());
                }
            }
            catch (JsonReaderException ex)
            {
                Logger.Instance.Log(ex, false);
                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(ex, false);
                Environment.Exit(0);
            }
            finally
            {
                // resultFilePath is set only after the checks above, so a file created before an
                // early exit path is not deleted by this block.
                if (!string.IsNullOrEmpty(resultFilePath))
                {
                    // Remove temporary file
                    try
                    {
                        File.Delete(resultFilePath);
                    }
                    catch (Exception ex)
                    {
                        Logger.Instance.Log(ex, false);
                    }
                }

                // The license is applied in finally, from whatever JSON was parsed, after the file
                // has been deleted.
                if (jobj != null)
                {
                    LicenseInfo licenseInfo = jobj.ToObject<LicenseInfo>();
                    ServiceModel.SetLicense(licenseInfo);
                    UpdateLicenseViewModel(licenseInfo);
                }

                CommonUtils.SetCurrentThreadUICulture(prevCultureInfo);
            }
        }

        /// <summary>
        /// Starts the registration utility and reloads license information afterwards
        /// </summary>
        public void ShowLicenseDialog()
        {
            // Runs the command-line utility found beside the executing assembly, elevated, with
            // "Registration", and waits for it. If that returns false nothing is read again.
            // Afterwards the license JSON is fetched as in ApplyCurrentLicense, but failures are
            // only logged, so an unreadable result leaves the license display unchanged.
            var appPath = Path.Combine(
                Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName,
                Utils.CommandLineUtilityFileName);

            if (UserUtils.StartRunApplicationAsAdministratorAwait(appPath, "Registration") == false)
            {
                return;
            }

            CultureInfo prevCultureInfo = Thread.CurrentThread.CurrentUICulture;
            object tmpFile = null;
            string tmpFilePath = null;
            JObject jobj = null;
            try
            {
                CommonUtils.SetCurrentThreadUICulture(null);

                // The lambda creates the temp file and ignores a failure of the library call, so
                // an empty or partial file reaches the parser and fails there instead.
                tmpFile = Jalsalio.UI.Windows.Utils.InvokeDllFunction(@"Shared//BCWipe.dll", () =>
                {
                    string rval = null;
                    try
                    {
                        rval = Path.GetTempFileName();
                    }
                    catch (IOException)
                    {
                        return null;
                    }
                    try
                    {
                        Shared.DllExports.BCWipe.GetLicenseInfoJson(rval);
                    }
                    catch
                    {
                        // Ignored
                    }
                    return rval;
                }, DisplayString.ErrorShowingSkippedListEditorDialog);

                if (tmpFile == null)
                {
                    return;
                }

                tmpFilePath = (string)tmpFile;
                using (StreamReader sr = new StreamReader(tmpFilePath))
                {
                    jobj = JObject.Parse(sr.ReadToEnd());
                }
                // Returns from this try still run the finally block, which deletes the file and
                // applies the parsed license.
                return;
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(ex, false);
                return;
            }
            finally
            {
                if (!string.IsNullOrEmpty(tmpFilePath))
                {
                    // Remove temporary file
                    try
                    {
                        File.Delete(tmpFilePath);
                    }
                    catch (Exception ex)
                    {
                        Logger.Instance.Log(ex, false);
                    }
                }

                if (jobj != null)
                {
                    LicenseInfo licenseInfo = jobj.ToObject<LicenseInfo>();
                    ServiceModel.SetLicense(licenseInfo);

                    UpdateLicenseViewModel(licenseInfo);
                }

                CommonUtils.SetCurrentThreadUICulture(prevCultureInfo);
            }
        }

        public string LicenseButtonText { get; set; }
        public int LicenseDaysLeft { get; set; }
        public bool LicenseIsValid
        {
            get
            {
                // Zero or negative days left makes the license invalid, whatever the Expired flag
                // says.
                return LicenseDaysLeft > 0;
            }
        }

        public bool LicenseEnableRegistration { get; set; }
        public string LicenseHeading { get; set; }

        public string LicenseHeadingCaps
        {
            get
            {
                // Example: heading "trial", demo, 12 days left gives CapitalizeStart("trial") + "
                // (12 " + DisplayString.DaysLeft + ")". With 0 days DisplayString.Expired replaces
                // the count, and a non-demo license gets no suffix.
                string daysLeftString = LicenseIsValid ? $"{LicenseDaysLeft} {DisplayString.DaysLeft}" : DisplayString.Expired;
                return StringUtils.CapitalizeStart(LicenseHeading) + (LicenseIsDemo ? $" ({daysLeftString})" : string.Empty);
            }
        }

        public bool LicenseIsLinkShown
        {
            get
            {
                // The store link is shown for demo licenses and for expired ones.
                return LicenseIsDemo || LicenseIsExpired;
            }
        }

        /// <summary>
        /// Updates the view model from license information received from the native DLL
        /// </summary>
        /// <param name="licenseInfo">License information</param>
        public void UpdateLicenseViewModel(LicenseInfo licenseInfo)
        {
            // Copies each field of the license and raises it. The derived LicenseIsValid and
            // LicenseHeadingCaps are raised by name, because they have no notifications of their
            // own.
            LicenseButtonText = licenseInfo.Button;
            RaisePropertyChanged(nameof(LicenseButtonText));

            LicenseDescription = licenseInfo.Description;
            if (licenseInfo.Expired)
            {
                LicenseDescription += " ";
            }
            RaisePropertyChanged(nameof(LicenseDescription));

            LicenseDaysLeft = licenseInfo.DaysLeft;
            RaisePropertyChanged(nameof(LicenseDaysLeft));
            RaisePropertyChanged(nameof(LicenseIsValid));

            LicenseIsDemo = licenseInfo.Demo;
            RaisePropertyChanged(nameof(LicenseIsDemo));

            LicenseEnableRegistration = licenseInfo.EnableRegistration;
            RaisePropertyChanged(nameof(LicenseEnableRegistration));

            // Expired if the flag says so or no days remain: Expired false with DaysLeft 0 still
            // counts as expired.
            LicenseIsExpired = licenseInfo.Expired || !(licenseInfo.DaysLeft > 0);
            RaisePropertyChanged(nameof(LicenseIsExpired));

            LicenseHeading = licenseInfo.Heading;
            RaisePropertyChanged(nameof(LicenseHeading));
            RaisePropertyChanged(nameof(LicenseHeadingCaps));

            // Link and link text fall back to DisplayString values when the license gives none, so
            // they follow the current language.
            LicenseLink = DisplayString.WebPageJalsalio;
            if (!string.IsNullOrEmpty(licenseInfo.Link))
            {
                LicenseLink = licenseInfo.Link;
            }
            RaisePropertyChanged(nameof(LicenseLink));

            LicenseLinkText = DisplayString.GoToJeticosStore;
            if (!string.IsNullOrEmpty(licenseInfo.LinkText))
            {
                LicenseLinkText = licenseInfo.LinkText;
            }
            RaisePropertyChanged(nameof(LicenseLinkText));
        }
        #endregion LICENSING

        #region VOLUMES_AND_HISTORY

        public Brush DefaultBrush
        {
            get
            {
                // Returns a new brush on each read, so two reads never give the same instance.
                return new SolidColorBrush(Colors.Gray);
            }
        }

        /// <summary>
        /// The window the app opened with. A flyout value is set back to Main by the first
        /// non-preview full state, and TerminateStatusLog addresses its log-off differently for the
        /// transparent wiping flyout.
        /// </summary>
        public StartupWindow StartupWindow { get; set; }

        public double VolumeItemHeight
        {
            get
            {
                // Fixed item heights in WPF units for the volume list and, below, the history
                // list.
                return 105;
            }
        }

        public double HistoryItemHeight
        {
            get
            {
                return 151;
            }
        }

        public IDictionary<VolumeSpaceKind, Brush> VolumeDiagramBrushes { get; set; }

        public string TransparentWipingSchemeName { get; set; }

        public ObservableCollection<VolumeViewModel> VolumeViewModels { get; set; }

        public ObservableCollection<ShortcutHistoryViewModel> ShortcutInternetHistoryViewModels { get; set; }

        public ObservableCollection<ShortcutHistoryViewModel> ShortcutLocalHistoryViewModels { get; set; }

        /// <summary>
        /// Locks ViewModels and then the id lock. Ids rise by one per call starting at 1001, so
        /// none repeats within a run, and reaching long.MaxValue throws instead of wrapping.
        /// </summary>
        public long GetNewViewModelId()
        {
            lock (ViewModels)
            {
                lock (_lastNewViewModelIdLock)
                {
                    // The check comes before the increment, so the last value handed out is
                    // long.MaxValue itself.
                    if (_lastNewViewModelId < long.MaxValue)
                    {
                        _lastNewViewModelId++;
                    }
                    else
                    {
                        throw new InvalidOperationException("Too many view models instantiated.");
                    }

                    return _lastNewViewModelId;
                }
            }
        }

        /// <summary>
        /// Searches ViewModels one item at a time under its lock and returns null when no
        /// registered view model has the id.
        /// </summary>
        private IViewModel GetViewModelById(int viewModelId)
        {
            lock (ViewModels)
            {
                foreach (IViewModel viewModel in ViewModels)
                {
                    if (viewModel.ViewModelId == viewModelId)
                    {
                        return viewModel;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Looks up by task set Id, not ViewModelId, and returns the first match. It returns null
        /// when the collection does not exist yet, so reply handlers can call it early.
        /// </summary>
        private TaskSetViewModel GetTaskSetViewModelById(long id)
        {
            if (TaskSetViewModels != null)
            {
                foreach (TaskSetViewModel taskSetViewModel in TaskSetViewModels)
                {
                    if (taskSetViewModel.Id == id)
                    {
                        return taskSetViewModel;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Replaces the whole volume collection on the UI thread with the view models that
        /// VolumeUtils builds. The work is queued, so it runs after this method returns.
        /// </summary>
        public void UpdateViewModelsVolume()
        {
            if (ServiceModel != null && ServiceModel.ComputerState != null && ServiceModel.ComputerState.Volumes != null)
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    VolumeViewModels = new ObservableCollection<VolumeViewModel>();
                    RaisePropertyChanged(nameof(VolumeViewModels));
                    foreach (VolumeViewModel volumeViewModel in (IEnumerable<VolumeViewModel>)VolumeUtils.CreateVolumeViewModels(null))
                    {
                        VolumeViewModels.Add(volumeViewModel);
                    }
                }));
                // This notification goes out before the queued replacement runs. The queued one
                // fires once the new empty collection is set, and its items then arrive through
                // the collection's own change events.
                RaisePropertyChanged(nameof(VolumeViewModels));
            }
        }

        /// <summary>
        /// Unchecks the file slack and directory node subelements of each wipe free space element
        /// when the options turn those off. Nothing is ever checked here, so turning an option on
        /// leaves the subelements as they are. Requires OptionsViewModel to be set.
        /// </summary>
        public void SynchronizeWFSSubElementsFromOptions(TaskSetViewModel taskSetVM)
        {
            if (taskSetVM.WipeFreeSpaceViewModel == null)
            {
                return;
            }

            foreach (TreeViewElementViewModel element in taskSetVM.WipeFreeSpaceViewModel.Elements)
            {
                foreach (TreeViewSubElementViewModel subElement in element.SubElements)
                {
                    if (!taskSetVM.OptionsViewModel.WipeFileSlacks && subElement.Id == "fileSlacks")
                    {
                        subElement.IsChecked = false;
                    }

                    if (!taskSetVM.OptionsViewModel.WipeDirectorySlacks && subElement.Id == "directoryNodes")
                    {
                        subElement.IsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Starts with a new empty collection, then adds one shortcut per element of the current
        /// user's internet history task. Each shortcut holds a single checked tree element with the
        /// size and file count, or 0 when a value is absent.
        /// </summary>
        public void UpdateViewModelsShortcutInternetHistory()
        {
            ShortcutInternetHistoryViewModels = new ObservableCollection<ShortcutHistoryViewModel>();
            var currentUser = ServiceModel.ComputerState.CurrentUser;
            if (currentUser == null || currentUser.TaskSets == null || currentUser.TaskSetUserHistory == null)
            {
                return;
            }

            // Taken from the current user's history task set by task type. A missing task leaves
            // the collection empty.
            var internetHistoryTask = currentUser.TaskSetUserHistory[TaskType.WipeInternetHistory];
            if (internetHistoryTask == null)
            {
                return;
            }

            var elementsTask = new ElementsTask(internetHistoryTask);
            if (elementsTask.Elements != null)
            {
                foreach (TaskElement element in elementsTask.Elements)
                {
                    var internetHistoryViewModel = new ShortcutHistoryViewModel()
                    {
                        Name = element.DisplayName,
                        Icon = HistoryUtils.GetInternetHistoryIcon(element.DisplayName),
                        ActionsText = DisplayString.Wipe,
                        Tag = element.Id
                    };
                    internetHistoryViewModel.TaskHistoryElements.Add(new TreeViewElementViewModel()
                    {
                        IsChecked = true,
                        Stat1 = element.Size.HasValue ? (double)element.Size.Value : 0d,
                        Stat2 = element.FilesCount.HasValue ? element.FilesCount.Value : 0,
                    });

                    // The additions are queued on the dispatcher, so the notification below goes
                    // out first and the bound collection fills afterwards through its change
                    // events.
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        ShortcutInternetHistoryViewModels.Add(internetHistoryViewModel);
                    }));
                }
            }
            RaisePropertyChanged(nameof(ShortcutInternetHistoryViewModels));
        }

        /// <summary>
        /// Builds shortcuts from the local history task of the first current-user task set that has
        /// one, synchronously on the UI thread. The return at the end of the loop body stops after
        /// that task set. Elements that ShortcutHistoryViewModel.IsEssential accepts get their own
        /// shortcut, and the rest are grouped under one "other" shortcut.
        /// </summary>
        public void UpdateViewModelsShortcutLocalHistory()
        {
            ShortcutLocalHistoryViewModels = new ObservableCollection<ShortcutHistoryViewModel>();
            var currentUser = ServiceModel.ComputerState.CurrentUser;
            if (currentUser == null || currentUser.TaskSets == null)
            {
                return;
            }

            foreach (TaskSet taskSet in currentUser.TaskSets)
            {
                var localHistoryTask = taskSet[TaskType.WipeLocalHistory];
                if (localHistoryTask == null)
                {
                    continue;
                }

                var elementsTask = new ElementsTask(localHistoryTask);
                if (Application.Current != null)
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        if (elementsTask.Elements == null)
                        {
                            return;
                        }

                        var otherHistoryViewModel = new ShortcutHistoryViewModel()
                        {
                            Id = "other",
                            Name = DisplayString.OtherHistory,
                            Icon = Icon.Other,
                            ActionsText = DisplayString.Wipe
                        };

                        foreach (TaskElement element in elementsTask.Elements)
                        {
                            var shortcutViewModel = new ShortcutHistoryViewModel()
                            {
                                Id = element.Id,
                                Name = element.DisplayName,
                                Icon = HistoryUtils.GetLocalHistoryIcon(element.DisplayName),
                                ActionsText = DisplayString.Wipe,
                                Tag = element.Id
                            };
                            shortcutViewModel.TaskHistoryElements.Add(new TreeViewElementViewModel()
                            {
                                IsChecked = true,
                                Stat1 = element.Size.HasValue ? (double)element.Size.Value : 0d,
                                Stat2 = element.FilesCount.HasValue ? element.FilesCount.Value : 0,
                            });

                            // Essential elements are listed directly. The rest become children of
                            // the "other" shortcut.
                            if (ShortcutHistoryViewModel.IsEssential(element))
                            {
                                ShortcutLocalHistoryViewModels.Add(shortcutViewModel);
                            }
                            else
                            {
                                otherHistoryViewModel.Shortcuts.Add(shortcutViewModel);
                            }
                        }

                        // The "other" shortcut is shown only when it gathers at least two
                        // elements. Example: 5 essential and 1 other element give 5 shortcuts, and
                        // with 2 others they give 6. A single non-essential element is not shown
                        // at all.
                        if (otherHistoryViewModel.Shortcuts.Count > 1)
                        {
                            ShortcutLocalHistoryViewModels.Add(otherHistoryViewModel);
                        }
                    }));
                    RaisePropertyChanged(nameof(ShortcutLocalHistoryViewModels));
                }
                // Reached after the first task set with a local history task, so later task sets
                // are not read.
                return;
            }
        }

        private void SetOrdinaryModeVolumes()
        {
        }

        #endregion VOLUMES_AND_HISTORY

        #region TRANSPARENT_WIPING_AND_SWAP_FILE_ENCRYPTION

        /// <summary>
        /// Filled from ComputerState by UpdateViewModelTransparentWiping and read back by
        /// SaveTransparentWiping. Its IsReady flag is turned off while a request is pending.
        /// </summary>
        public TransparentWipingViewModel TransparentWipingViewModel { get; set; }

        /// <summary>
        /// Remembers each task set's selected scheme name by position, refills WipingSchemeEntries,
        /// then selects each name again at the same position. Task sets without options store an
        /// empty name, which keeps the positions aligned. Runs synchronously on the UI thread.
        /// </summary>
        public void UpdateEntriesWipingScheme()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                // Captured before the entries are cleared, because clearing may reset each options
                // view model's selection.
                IList<string> selectedSchemeNames = new List<string>();
                foreach (var taskSetVM in TaskSetViewModels)
                {
                    selectedSchemeNames.Add(taskSetVM.OptionsViewModel == null ? string.Empty : taskSetVM.OptionsViewModel.SelectedWipingSchemeName);
                }

                WipingSchemeEntries.Clear();

                // Current user's schemes are added first, then the local user's. A name present in
                // both appears twice.
                if (ServiceModel.ComputerState.CurrentUser != null && ServiceModel.ComputerState.CurrentUser.WipingSchemes != null)
                {
                    foreach (WipingScheme wipingScheme in ServiceModel.ComputerState.CurrentUser.WipingSchemes)
                    {
                        var entry = new WipingSchemeEntry(wipingScheme.Name);
                        if (wipingScheme.Passes != null)
                        {
                            foreach (string pass in wipingScheme.Passes)
                            {
                                entry.Passes.Add(pass);
                            }
                        }
                        WipingSchemeEntries.Add(entry);
                    }
                }

                if (ServiceModel.ComputerState.LocalUser != null && ServiceModel.ComputerState.LocalUser.WipingSchemes != null)
                {
                    foreach (WipingScheme wipingScheme in ServiceModel.ComputerState.LocalUser.WipingSchemes)
                    {
                        var entry = new WipingSchemeEntry(wipingScheme.Name);
                        if (wipingScheme.Passes != null)
                        {
                            foreach (string pass in wipingScheme.Passes)
                            {
                                entry.Passes.Add(pass);
                            }
                        }
                        WipingSchemeEntries.Add(entry);
                    }
                }

                // The list is walked in the same order as above and is not changed in between, so
                // index n pairs the n-th view model with the name it had before.
                int index = 0;
                foreach (var taskSetVM in TaskSetViewModels)
                {
                    if (index <= selectedSchemeNames.Count - 1)
                    {
                        string schemeName = selectedSchemeNames[index++];
                        taskSetVM.OptionsViewModel?.SelectWipingSchemeEntry(schemeName);
                        taskSetVM.OptionsViewModel?.RaisePropertyChanged(nameof(TaskSetOptionsViewModel.SelectedWipingSchemeName));
                    }
                }
            }));
        }

        /// <summary>
        /// Queued on the UI thread. It copies the options and task body of the transparent wiping
        /// task set into TransparentWipingViewModel. Without such a task set it changes nothing
        /// except, when final is true, marking the flyout ready. Errors are shown and logged, and
        /// with final set the flyout is marked ready in any case.
        /// </summary>
        public void UpdateViewModelTransparentWiping(bool final = true)
        {
            if (Application.Current == null)
            {
                return;
            }

            // BeginInvoke returns at once, so callers see the old values until the dispatcher runs
            // this.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                CultureInfo prevCultureInfo = Thread.CurrentThread.CurrentUICulture;
                try
                {
                    CommonUtils.SetCurrentThreadUICulture(null);

                    TaskSet taskSet = ServiceModel.ComputerState.TaskSetTransparentWiping;
                    if (taskSet == null)
                    {
                        return;
                    }

                    // Missing options are replaced by a new TaskSetOptions, so the flyout shows
                    // that type's default values.
                    TaskSetOptions options = taskSet.Options;
                    if (options == null)
                    {
                        options = new TaskSetOptions();
                    }

                    TransparentWipingViewModel.WipingSchemeName = options.WipeSchemeName;
                    TransparentWipingViewModel.RaisePropertyChanged(nameof(TransparentWipingViewModel.WipingSchemeName));
                    TransparentWipingViewModel.WriteLog = options.WriteLog;
                    TransparentWipingViewModel.RaisePropertyChanged(nameof(TransparentWipingViewModel.WriteLog));
                    TransparentWipingViewModel.LogFilePath = options.LogFilePath;
                    TransparentWipingViewModel.RaisePropertyChanged(nameof(TransparentWipingViewModel.LogFilePath));
                    TransparentWipingViewModel.IsViewLogEnabled = !string.IsNullOrEmpty(options.LogFilePath);
                    TransparentWipingViewModel.RaisePropertyChanged(nameof(TransparentWipingViewModel.IsViewLogEnabled));
                    TransparentWipingViewModel.VerifyLastPass = options.VerifyLastPass;
                    TransparentWipingViewModel.RaisePropertyChanged(nameof(TransparentWipingViewModel.VerifyLastPass));

                    var twTask = new TransparentWipingTask(taskSet.GetTask(TaskType.TransparentWiping));
                    if (twTask != null && twTask.Body != null)
                    {
                        // The loaded on/off state is also stored as the original, so
                        // IsRestartWarningShown, raised next, is evaluated against the freshly
                        // loaded value.
                        TransparentWipingViewModel.IsUserModified = false;
                        TransparentWipingViewModel.IsTurnedOn = twTask.Body.Enabled;
                        TransparentWipingViewModel.RaisePropertyChanged(nameof(TransparentWipingViewModel.IsTurnedOn));
                        TransparentWipingViewModel.IsTurnedOnOriginal = TransparentWipingViewModel.IsTurnedOn;
                        TransparentWipingViewModel.RaisePropertyChanged(nameof(TransparentWipingViewModel.IsRestartWarningShown));
                        // A task that is turned off is never shown as paused, whatever the body's
                        // Paused flag holds.
                        TransparentWipingViewModel.IsPaused = TransparentWipingViewModel.IsTurnedOn && twTask.Body.Paused;
                        TransparentWipingViewModel.RaisePropertyChanged(nameof(TransparentWipingViewModel.IsPaused));
                        TransparentWipingViewModel.RaisePropertyChanged(nameof(TransparentWipingViewModel.State));
                        TransparentWipingViewModel.ShowSystrayIcon = twTask.Body.ShowSystrayIcon;
                        TransparentWipingViewModel.RaisePropertyChanged(nameof(TransparentWipingViewModel.ShowSystrayIcon));

                        // The common lists are cleared here because UpdateViewModelFileList only
                        // appends.
                        TransparentWipingViewModel.FileListViewModelCommon.FilesIncluded.Clear();
                        TransparentWipingViewModel.FileListViewModelCommon.FilesExcluded.Clear();
                        TransparentWipingViewModel.FileListViewModelCommon.AppsIncluded.Clear();
                        TransparentWipingViewModel.FileListViewModelCommon.AppsExcluded.Clear();

                        // The common list is rebuilt from the level: All uses the single wildcard
                        // "*" for files and apps; UseManual and the default take only the common
                        // list; the Exclude levels append the antivirus list, the system list or
                        // both. Example: ExcludeSystemAndAntivirus merges the common, system and
                        // antivirus entries into one list.
                        TransparentWipingViewModel.WipeLevel = twTask.Body.WipeLevel;
                        switch (TransparentWipingViewModel.WipeLevel)
                        {
                            case WipeLevel.All:
                                TransparentWipingViewModel.FileListViewModelCommon.FilesIncluded.Add("*");
                                TransparentWipingViewModel.FileListViewModelCommon.AppsIncluded.Add("*");
                                break;
                            case WipeLevel.UseManual:
                                UpdateViewModelFileList(TransparentWipingViewModel.FileListViewModelCommon, twTask.Body.FileListCommon);
                                break;
                            case WipeLevel.ExcludeAntivirus:
                                UpdateViewModelFileList(TransparentWipingViewModel.FileListViewModelCommon, twTask.Body.FileListCommon);
                                UpdateViewModelFileList(TransparentWipingViewModel.FileListViewModelCommon, twTask.Body.FileListAntivirus);
                                break;
                            case WipeLevel.ExcludeSystem:
                                UpdateViewModelFileList(TransparentWipingViewModel.FileListViewModelCommon, twTask.Body.FileListCommon);
                                UpdateViewModelFileList(TransparentWipingViewModel.FileListViewModelCommon, twTask.Body.FileListSystem);
                                break;
                            case WipeLevel.ExcludeSystemAndAntivirus:
                                UpdateViewModelFileList(TransparentWipingViewModel.FileListViewModelCommon, twTask.Body.FileListCommon);
                                UpdateViewModelFileList(TransparentWipingViewModel.FileListViewModelCommon, twTask.Body.FileListSystem);
                                UpdateViewModelFileList(TransparentWipingViewModel.FileListViewModelCommon, twTask.Body.FileListAntivirus);
                                break;
                            default:
                                UpdateViewModelFileList(TransparentWipingViewModel.FileListViewModelCommon, twTask.Body.FileListCommon);
                                break;
                        }

                        // The common list the flyout saves already holds the level's entries, so
                        // each entry is kept once.
                        TransparentWipingViewModel.FileListViewModelCommon.Normalize();

                        // The default, antivirus and system lists are read into new views whatever
                        // the level, so a later update does not add them twice.
                        TransparentWipingViewModel.FileListViewModelDefault = new FileListViewModel();
                        // New instances are created rather than cleared, so views bound to the old
                        // list objects see new lists only through property changes.
                        TransparentWipingViewModel.FileListViewModelAntivirus = new FileListViewModel();
                        TransparentWipingViewModel.FileListViewModelSystem = new FileListViewModel();
                        UpdateViewModelFileList(TransparentWipingViewModel.FileListViewModelDefault, twTask.Body.FileListDefault);
                        UpdateViewModelFileList(TransparentWipingViewModel.FileListViewModelAntivirus, twTask.Body.FileListAntivirus);
                        UpdateViewModelFileList(TransparentWipingViewModel.FileListViewModelSystem, twTask.Body.FileListSystem);
                    }
                }
                catch (Exception ex)
                {
                    View.MessageBox.Show(string.Format("{0}:\n\n{1}", DisplayString.ErrorToUpdateTWData, ex), MessageBoxImage.Exclamation);
                    Logger.Instance.Log(ex, false);
                }
                finally
                {
                    if (final)
                    {
                        TransparentWipingViewModel.IsReady = true;
                        TransparentWipingViewModel.RaisePropertyChanged(nameof(TransparentWipingViewModel.IsReady));
                        TransparentWipingViewModel.RaisePropertyChanged(nameof(TransparentWipingViewModel.IsReadyAndNotJcmManaged));
                    }

                    CommonUtils.SetCurrentThreadUICulture(prevCultureInfo);
                }
            }));
        }

        /// <summary>
        /// Appends the four lists of a model FileList to the matching view model lists and never
        /// clears them; callers clear or create the target first. A null argument or a null list
        /// inside is skipped.
        /// </summary>
        private void UpdateViewModelFileList(FileListViewModel viewModel, FileList fileList)
        {
            if (viewModel == null || fileList == null)
            {
                return;
            }

            if (fileList.FilesIncluded != null)
            {
                foreach (string file in fileList.FilesIncluded)
                {
                    viewModel.FilesIncluded.Add(file);
                }
            }

            if (fileList.FilesExcluded != null)
            {
                foreach (string file in fileList.FilesExcluded)
                {
                    viewModel.FilesExcluded.Add(file);
                }
            }

            if (fileList.AppsIncluded != null)
            {
                foreach (string app in fileList.AppsIncluded)
                {
                    viewModel.AppsIncluded.Add(app);
                }
            }

            if (fileList.AppsExcluded != null)
            {
                foreach (string app in fileList.AppsExcluded)
                {
                    viewModel.AppsExcluded.Add(app);
                }
            }
        }

        /// <summary>
        /// Builds a new task from the flyout's current values and copies only the common file list
        /// into it. It then marks the flyout not ready and sends the task together with a new
        /// options object. OperationInProgress is raised in the Try call's last action.
        /// </summary>
        public void SaveTransparentWiping()
        {
            var twTask = new TransparentWipingTask();
            twTask.DisplayName = DisplayString.TransparentWiping;
            twTask.Body.Enabled = TransparentWipingViewModel.IsTurnedOn;
            twTask.Body.Paused = TransparentWipingViewModel.IsPaused;
            twTask.Body.ShowSystrayIcon = TransparentWipingViewModel.ShowSystrayIcon;
            twTask.Body.WipeLevel = TransparentWipingViewModel.WipeLevel;

            var options = new TaskSetOptions();
            options.VerifyLastPass = TransparentWipingViewModel.VerifyLastPass;
            options.WipeSchemeName = TransparentWipingViewModel.WipingSchemeName;
            options.WriteLog = TransparentWipingViewModel.WriteLog;
            options.LogFilePath = TransparentWipingViewModel.LogFilePath;

            // The task is new, so this covers both a null list and one the constructor already
            // created.
            if (twTask.Body.FileListCommon == null)
            {
                twTask.Body.FileListCommon = new FileList();
            }
            else
            {
                twTask.Body.FileListCommon.Clear();
            }

            var fileListViewModel = TransparentWipingViewModel.FileListViewModelCommon;
            if (fileListViewModel.FilesIncluded != null)
            {
                foreach (string file in fileListViewModel.FilesIncluded)
                {
                    twTask.Body.FileListCommon.AddFilesIncluded(file);
                }
            }

            if (fileListViewModel.FilesExcluded != null)
            {
                foreach (string file in fileListViewModel.FilesExcluded)
                {
                    twTask.Body.FileListCommon.AddFilesExcluded(file);
                }
            }

            if (fileListViewModel.AppsIncluded != null)
            {
                foreach (string app in fileListViewModel.AppsIncluded)
                {
                    twTask.Body.FileListCommon.AddAppsIncluded(app);
                }
            }

            if (fileListViewModel.AppsExcluded != null)
            {
                foreach (string app in fileListViewModel.AppsExcluded)
                {
                    twTask.Body.FileListCommon.AddAppsExcluded(app);
                }
            }

            // The flyout stays not ready until a later transparent wiping update with final set
            // marks it ready.
            TransparentWipingViewModel.IsReady = false;
            TransparentWipingViewModel.RaisePropertyChanged(nameof(TransparentWipingViewModel.IsReady));
            TransparentWipingViewModel.RaisePropertyChanged(nameof(TransparentWipingViewModel.IsReadyAndNotJcmManaged));

            // Logger.Instance.Try runs the send, with no error handler, and the notification
            // lambda as its last argument.
            Logger.Instance.Try(
                () => { ServiceModel.SendSaveTransparentWiping(ViewModelId, twTask, options); },
                null,
                () => { RaisePropertyChanged(nameof(OperationInProgress)); });
        }

        /// <summary>
        /// Filled by UpdateViewModelSwapFileEncryption and read back by SaveSwapFileEncryption.
        /// </summary>
        public SwapFileEncryptionViewModel SwapFileEncryptionViewModel { get; set; }

        /// <summary>
        /// Queued at Background priority, so it runs after pending normal-priority dispatcher work.
        /// It reads the local user's first swap file encryption task set and copies its on/off and
        /// random-on-start flags. It also maps the algorithm to a display name, with unknown values
        /// shown as the Rijndael name. The flyout is marked ready in finally, even when nothing was
        /// found or an error was shown.
        /// </summary>
        public void UpdateViewModelSwapFileEncryption()
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                try
                {
                    if (ServiceModel.ComputerState.LocalUser == null)
                    {
                        return;
                    }

                    // A null array returns early. An empty array makes taskSets[0] throw, which
                    // ends in the error message below.
                    TaskSet[] taskSets = ServiceModel.ComputerState.LocalUser.GetTaskSets(TaskType.SwapFileEncryption);
                    if (taskSets == null)
                    {
                        return;
                    }

                    // Only the first task set returned is read.
                    var task = taskSets[0][TaskType.SwapFileEncryption];
                    if (task == null)
                    {
                        return;
                    }

                    var sfeTask = new SwapFileEncryptionTask(task);
                    if (sfeTask != null && sfeTask.Body != null)
                    {
                        SwapFileEncryptionViewModel.IsTurnedOn = sfeTask.Body.Enabled;
                        SwapFileEncryptionViewModel.RaisePropertyChanged(nameof(SwapFileEncryptionViewModel.IsTurnedOn));
                        SwapFileEncryptionViewModel.IsTurnedOnOriginal = SwapFileEncryptionViewModel.IsTurnedOn;
                        SwapFileEncryptionViewModel.RaisePropertyChanged(nameof(SwapFileEncryptionViewModel.IsTurnedOnOriginal));
                        SwapFileEncryptionViewModel.RaisePropertyChanged(nameof(SwapFileEncryptionViewModel.IsRestartWarningShown));
                        SwapFileEncryptionViewModel.RandomOnStart = sfeTask.Body.RandomOnStart;
                        SwapFileEncryptionViewModel.RaisePropertyChanged(nameof(SwapFileEncryptionViewModel.RandomOnStart));

                        // SaveSwapFileEncryption passes EncryptionAlgorithmName to
                        // JsonUtils.GetEncryptionAlgorithmFromJson to get the algorithm back, so
                        // these texts are its input.
                        switch (sfeTask.Body.EncryptionAlgorithm)
                        {
                            case EncryptionAlgorithm.Blowfish:
                                SwapFileEncryptionViewModel.EncryptionAlgorithmName = "Blowfish 448-bit key";
                                break;
                            case EncryptionAlgorithm.GOST:
                                SwapFileEncryptionViewModel.EncryptionAlgorithmName = "GOST 28147-89 256-bit key";
                                break;
                            case EncryptionAlgorithm.Rijndael:
                                SwapFileEncryptionViewModel.EncryptionAlgorithmName = "Rijndael 256-bit key";
                                break;
                            case EncryptionAlgorithm.Twofish:
                                SwapFileEncryptionViewModel.EncryptionAlgorithmName = "Twofish 256-bit key";
                                break;
                            default:
                                SwapFileEncryptionViewModel.EncryptionAlgorithmName = "Rijndael 256-bit key";
                                break;
                        }
                        SwapFileEncryptionViewModel.RaisePropertyChanged(nameof(SwapFileEncryptionViewModel.EncryptionAlgorithmName));
                    }
                }
                catch (Exception ex)
                {
                    View.MessageBox.Show(string.Format(DisplayString.ErrorFailedToUpdateSfeData, ex, "\n\n"), MessageBoxImage.Exclamation);
                }
                finally
                {
                    // Runs even after the early returns above, so the flyout does not stay in a
                    // loading state.
                    SwapFileEncryptionViewModel.IsReady = true;
                    SwapFileEncryptionViewModel.RaisePropertyChanged(nameof(SwapFileEncryptionViewModel.IsReady));
                    SwapFileEncryptionViewModel.RaisePropertyChanged(nameof(SwapFileEncryptionViewModel.IsReadyAndNotJcmManaged));
                }
            }));
        }

        /// <summary>
        /// Builds a new task from the flyout's values, turning the displayed algorithm name back
        /// into an algorithm, and sends it. OperationInProgress is raised in the Try call's last
        /// action.
        /// </summary>
        public void SaveSwapFileEncryption()
        {
            var sfeTask = new SwapFileEncryptionTask();
            sfeTask.DisplayName = DisplayString.SwapFileEncryption;
            sfeTask.Body.Enabled = SwapFileEncryptionViewModel.IsTurnedOn;
            sfeTask.Body.RandomOnStart = SwapFileEncryptionViewModel.RandomOnStart;
            sfeTask.Body.EncryptionAlgorithm = Model.DAL.JsonUtils.GetEncryptionAlgorithmFromJson(SwapFileEncryptionViewModel.EncryptionAlgorithmName);

            Logger.Instance.Try(
                () => { ServiceModel.SendSaveSwapFileEncryption(ViewModelId, sfeTask); },
                null,
                () => { RaisePropertyChanged(nameof(OperationInProgress)); });
        }

        #endregion TRANSPARENT_WIPING_AND_SWAP_FILE_ENCRYPTION

        #region COMMANDS

        /// <summary>
        /// Gets the "Refresh (State of the computer)" command.
        /// </summary>
        public GalaSoft.MvvmLight.CommandWpf.RelayCommand CommandRefresh { get; }

        /// <summary>
        /// The task set commands below are created in the constructor, each with a can-execute
        /// predicate from this region.
        /// </summary>
        public RelayCommand CommandSaveSelectedTaskSet { get; }

        public RelayCommand CommandViewTaskSet { get; }

        public RelayCommand CommandCreateSelectedTaskSetCopy { get; }

        public RelayCommand CommandStartSelectedTaskSet { get; }

        public RelayCommand CommandStopSelectedTaskSet { get; }

        public RelayCommand CommandViewLogSelectedTaskSet { get; }

        public RelayCommand CommandDeleteSelectedTaskSet { get; }

        /// <summary>
        /// Requests state of the computer and reloads the context.
        /// </summary>
        public virtual void RefreshComputerState()
        {
            // CheckDataSavingNeeded returns false, so the refresh always goes ahead.
            if (CheckDataSavingNeeded())
            {
                return;
            }

            CultureInfo prevCultureInfo = Thread.CurrentThread.CurrentUICulture;
            try
            {
                CommonUtils.SetCurrentThreadUICulture(null);
                RaisePropertyChanged(nameof(IsTransparentWipingToggleButtonEnabled));
                RaisePropertyChanged(nameof(IsSwapFileEncryptionToggleButtonEnabled));
                RaisePropertyChanged(nameof(IsAppSettingsButtonEnabled));
                // Logs off and, after PeriodicalTasksTimeout (100 ms) on the calling thread, logs
                // on again. The answer is then marked as a preview, so the first-load branch runs
                // again.
                ServiceModel.SendStatusLogOffEvent(ViewModelId, -1);
                Thread.Sleep(PeriodicalTasksTimeout);
                ServiceModel.SendStatusLogOnEvent(ViewModelId);
                _isPreviewComputerStateExpected = true;
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(ex, false);
            }
            finally
            {
                RaisePropertyChanged(nameof(OperationInProgress));

                CommonUtils.SetCurrentThreadUICulture(prevCultureInfo);
            }
        }

        /// <summary>
        /// Saves selected task set.
        /// </summary>
        /// <param name="parameter"></param>
        public virtual void SaveSelectedTaskSet(object parameter)
        {
            // On a managed host with the flags value present, the flags are read again first. When
            // manual runs are prevented, the user is told, the selected view model is removed from
            // the lists, and nothing is sent.
            if (IsJcmManagedAndRegistryKeyExisting)
            {
                ReadRegistryJcmFlags();
                if (IsClientManualRunPrevented)
                {
                    View.MessageBox.Show(DisplayString.ErrorLocalUserWipingPreventedJcm, MessageBoxImage.Hand);
                    RemoveTaskSetViewModel(SelectedTaskSetViewModel);
                    return;
                }
            }

            CultureInfo prevCultureInfo = Thread.CurrentThread.CurrentUICulture;
            try
            {
                CommonUtils.SetCurrentThreadUICulture(null);
                // IsUserModified is set to true before sending, and the Assigned or Modified reply
                // sets it back to false.
                SelectedTaskSetViewModel.IsUserModified = true;
                SaveTaskSet(SelectedTaskSetViewModel);
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(ex, false);
            }
            finally
            {
                RaisePropertyChanged(nameof(OperationInProgress));

                CommonUtils.SetCurrentThreadUICulture(prevCultureInfo);
            }
        }

        public virtual bool CanSaveSelectedTaskSet(object parameter)
        {
            // Enabled for exactly one selected row (or no parameter) that belongs to the current
            // user, is editable, is not running and has unsaved edits. Example: a Started set with
            // edits stays disabled until it stops.
            return SelectedTaskSetViewModel != null && (parameter == null || ((IList)parameter).Count == 1) && SelectedTaskSetViewModel.IsOfCurrentUser && SelectedTaskSetViewModel.IsEditable && SelectedTaskSetViewModel.Status != TaskSetStatus.Started && SelectedTaskSetViewModel.IsUserModified;
        }

        /// <summary>
        /// Determines wether task set is started.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool IsTaskSetStarted(long id)
        {
            // Searches TaskSetViewModels, which must already exist, and returns true only for a
            // listed set with this Id whose status is Started.
            foreach (TaskSetViewModel vm in TaskSetViewModels)
            {
                if (vm.Id == id && vm.Status == TaskSetStatus.Started)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Deletes selected task sets.
        /// </summary>
        /// <param name="p"></param>
        public void DeleteSelectedTaskSets(object p)
        {
            // Expects a RelayCommandParameter whose Data is a list of TaskSetViewModel items. Ids
            // are collected first, then one delete request per id is sent. The lists change only
            // when the service answers with Deleted states.
            var data = p as RelayCommandParameter;
            if (data != null && SelectedTaskSetViewModel != null && data.Data != null)
            {
                IList list = data.Data as IList;
                if (list != null)
                {
                    int i = 0;
                    long[] taskSetIds = new long[list.Count];
                    foreach (TaskSetViewModel item in list)
                    {
                        taskSetIds[i++] = item.Id;
                    }

                    EnabilityFlags.AddTaskSet = true;
                    EnabilityFlags.SelectTaskSet = false;
                    EnabilityFlags.ViewSelectedTaskSet = false;

                    CultureInfo prevCultureInfo = Thread.CurrentThread.CurrentUICulture;
                    try
                    {
                        CommonUtils.SetCurrentThreadUICulture(null);
                        foreach (var taskSetId in taskSetIds)
                        {
                            ServiceModel.SendDeleteTaskSet(ViewModelId, taskSetId);
                            // Sleeps after each request on the calling thread: three selected sets
                            // take about 300 ms.
                            Thread.Sleep(PeriodicalTasksTimeout);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Instance.Log(ex, false);
                    }
                    finally
                    {
                        CommonUtils.SetCurrentThreadUICulture(prevCultureInfo);

                        RaisePropertyChanged(nameof(OperationInProgress));
                    }
                }
            }
        }

        /// <summary>
        /// Determines wether selected task sets could be deleted.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public bool CanDeleteSelectedTaskSet(object parameter)
        {
            // No single-row check: several rows may be deleted together, but the editable, running
            // and paused tests look only at SelectedTaskSetViewModel.
            return SelectedTaskSetViewModel != null && SelectedTaskSetViewModel.IsOfCurrentUser && SelectedTaskSetViewModel.IsEditable && SelectedTaskSetViewModel.Status != TaskSetStatus.Started && SelectedTaskSetViewModel.Status != TaskSetStatus.Pause;
        }

        /// <summary>
        /// Determines wether task set could be viewed.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public bool CanViewTaskSet(object parameter)
        {
            // Viewing needs only a selection that reports itself as viewable; ownership and status
            // are not checked.
            return SelectedTaskSetViewModel != null && SelectedTaskSetViewModel.IsViewable;
        }

        /// <summary>
        /// Clones the selected set's model, gives the clone a new id from the current user, appends
        /// " - " and the localized copy text to its name, and sends it as a save. The UI actions
        /// stay disabled until a reply enables them again.
        /// </summary>
        public void CreateSelectedTaskSetCopy(object parameter)
        {
            if (SelectedTaskSetViewModel != null)
            {
                // Create a copy
                TaskSet taskSet = ((TaskSet)SelectedTaskSetViewModel).Clone();

                // The id comes from the model, not from GetNewViewModelId, because it is a task
                // set Id, not a view model id.
                taskSet.Id = ServiceModel.ComputerState.CurrentUser.GetNewTaskSetId();
                taskSet.DisplayName = taskSet.DisplayName + " - " + DisplayString.Copy;

                EnabilityFlags.AddTaskSet = false;
                EnabilityFlags.SelectTaskSet = false;
                EnabilityFlags.ViewSelectedTaskSet = false;

                CultureInfo prevCultureInfo = Thread.CurrentThread.CurrentUICulture;
                try
                {
                    CommonUtils.SetCurrentThreadUICulture(null);
                    ServiceModel.SendSaveTaskSet(ViewModelId, taskSet);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Log(ex, false);
                }
                finally
                {
                    RaisePropertyChanged(nameof(OperationInProgress));

                    CommonUtils.SetCurrentThreadUICulture(prevCultureInfo);
                }
            }
        }

        /// <summary>
        /// Determines wether selected task set copy could be created.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public bool CanCreateSelectedTaskSetCopy(object parameter)
        {
            // Also requires the CreateSelectedTaskSetCopy flag, which this class never sets, so
            // its value comes from the shared EnabilityFlags.
            return SelectedTaskSetViewModel != null && (parameter == null || ((IList)parameter).Count == 1) && EnabilityFlags.CreateSelectedTaskSetCopy && SelectedTaskSetViewModel.IsOfCurrentUser;
        }

        /// <summary>
        /// Starts selected task sets.
        /// </summary>
        /// <param name="parameter"></param>
        public void StartSelectedTaskSet(object parameter)
        {
            // Blocked with a message when JCM_flags prevent manual runs. Otherwise completion
            // marks are cleared, the status becomes NoStatus and the start is sent; the Started
            // state from the service then drives the redraw. If sending throws, the set is marked
            // Error.
            if (SelectedTaskSetViewModel != null)
            {
                if (IsJcmManagedAndRegistryKeyExisting)
                {
                    ReadRegistryJcmFlags();
                    if (IsClientManualRunPrevented)
                    {
                        View.MessageBox.Show(DisplayString.ErrorLocalUserWipingPreventedJcm, MessageBoxImage.Hand);
                        return;
                    }
                }

                EnabilityFlags.AddTaskSet = true;
                EnabilityFlags.SelectTaskSet = true;
                EnabilityFlags.ViewSelectedTaskSet = false;

                // Runs before the status reset, so results of a previous run are cleared before
                // the new start is sent.
                SelectedTaskSetViewModel.ClearAllIsComplete();

                CultureInfo prevCultureInfo = Thread.CurrentThread.CurrentUICulture;

                try
                {
                    CommonUtils.SetCurrentThreadUICulture(null);
                    SelectedTaskSetViewModel.Status = TaskSetStatus.NoStatus;
                    SelectedTaskSetViewModel.RaisePropertyChanged(nameof(SelectedTaskSetViewModel.Status));
                    SelectedTaskSetViewModel.RaisePropertyChanged(nameof(SelectedTaskSetViewModel.StatusDisplay));
                    ServiceModel.SendStartTaskSetEvent(ViewModelId, SelectedTaskSetViewModel.Id);

                    // Restore Icon and Estimated time in the selected view
                    UpdateTaskSetsCollectionView();
                }
                catch (Exception ex)
                {
                    SelectedTaskSetViewModel.Status = TaskSetStatus.Error;
                    SelectedTaskSetViewModel.RaisePropertyChanged(nameof(SelectedTaskSetViewModel.Status));

                    Logger.Instance.Log(ex, false);
                }
                finally
                {
                    RaisePropertyChanged(nameof(OperationInProgress));

                    CommonUtils.SetCurrentThreadUICulture(prevCultureInfo);
                }
            }
        }

        /// <summary>
        /// Determines wether selected task set could be started.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public bool CanStartSelectedTaskSet(object parameter)
        {
            // A set with unsaved edits cannot be started, so it has to be saved first. IsStartable
            // decides the rest.
            return SelectedTaskSetViewModel != null && (parameter == null || ((IList)parameter).Count == 1) && SelectedTaskSetViewModel.IsOfCurrentUser && !SelectedTaskSetViewModel.IsUserModified && SelectedTaskSetViewModel.IsStartable;
        }

        /// <summary>
        /// Stops selected task sets.
        /// </summary>
        /// <param name="parameter"></param>
        public void StopSelectedTaskSet(object parameter)
        {
            // Same JCM_flags gate as starting. The stop is sent only when the current user's model
            // holds the set; otherwise nothing is sent and the status is left alone.
            if (SelectedTaskSetViewModel != null)
            {
                if (IsJcmManagedAndRegistryKeyExisting)
                {
                    ReadRegistryJcmFlags();
                    if (IsClientManualRunPrevented)
                    {
                        View.MessageBox.Show(DisplayString.ErrorLocalUserWipingPreventedJcm, MessageBoxImage.Hand);
                        return;
                    }
                }

                EnabilityFlags.AddTaskSet = true;
                EnabilityFlags.SelectTaskSet = false;
                EnabilityFlags.ViewSelectedTaskSet = false;

                CultureInfo prevCultureInfo = Thread.CurrentThread.CurrentUICulture;
                try
                {
                    CommonUtils.SetCurrentThreadUICulture(null);

                    // Looks the set up in the model, so a view model whose task set is missing
                    // there gets no stop request.
                    TaskSet taskSet = ServiceModel.ComputerState.CurrentUser.GetTaskSet(SelectedTaskSetViewModel.Id);
                    if (taskSet != null)
                    {
                        SelectedTaskSetViewModel.Status = TaskSetStatus.NoStatus;
                        SelectedTaskSetViewModel.RaisePropertyChanged(nameof(SelectedTaskSetViewModel.Status));
                        SelectedTaskSetViewModel.RaisePropertyChanged(nameof(SelectedTaskSetViewModel.StatusDisplay));
                        ServiceModel.SendStopTaskSetEvent(ViewModelId, SelectedTaskSetViewModel.Id);
                    }
                }
                catch (Exception ex)
                {
                    SelectedTaskSetViewModel.Status = TaskSetStatus.Error;
                    Logger.Instance.Log(ex, false);
                }
                finally
                {
                    RaisePropertyChanged(nameof(OperationInProgress));

                    CommonUtils.SetCurrentThreadUICulture(prevCultureInfo);
                }
            }
        }

        /// <summary>
        /// Determines wether selected task set could be stopped.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public bool CanStopSelectedTaskSet(object parameter)
        {
            // Requires a single row of the current user that reports itself stoppable.
            return SelectedTaskSetViewModel != null && (parameter == null || ((IList)parameter).Count == 1) && SelectedTaskSetViewModel.IsOfCurrentUser && SelectedTaskSetViewModel.IsStoppable;
        }

        /// <summary>
        /// Opens the log of the selected task set.
        /// </summary>
        /// <param name="parameter"></param>
        public void ViewLogSelectedTaskSet(object parameter)
        {
            // Starts the log viewer that sits beside the executing assembly, passing the task
            // set's log path. Without a log path a message names the task set entity instead.
            // OptionsViewModel must be set, which CanViewLogSelectedTaskSet checks.
            if (SelectedTaskSetViewModel != null)
            {
                if (!string.IsNullOrEmpty(SelectedTaskSetViewModel.OptionsViewModel.LogFilePath))
                {
                    CultureInfo prevCultureInfo = Thread.CurrentThread.CurrentUICulture;
                    try
                    {
                        CommonUtils.SetCurrentThreadUICulture(null);
                        var progName = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), Utils.LogViewerFileName);
                        // Quotes are removed from the path and both parts are wrapped in quotes,
                        // so a path with spaces such as C:\My Logs\a.log stays one argument.
                        var logFilePath = SelectedTaskSetViewModel.OptionsViewModel.LogFilePath.Replace("\"", string.Empty);
                        PathUtils.ExecuteCommandLine("\"" + progName + "\" " + "\"" + logFilePath + "\"", string.Empty);
                    }
                    catch (Exception ex)
                    {
                        Logger.Instance.Log(ex, false);
                    }
                    finally
                    {
                        CommonUtils.SetCurrentThreadUICulture(prevCultureInfo);
                    }
                }
                else
                {
                    View.MessageBox.Show(string.Format(DisplayString.ErrorLogFileNotDefined, DisplayString.EntityNames.TaskSet), MessageBoxImage.Exclamation);
                }
            }
        }

        /// <summary>
        /// Determines wether log of the selected task set could be opened.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public bool CanViewLogSelectedTaskSet(object parameter)
        {
            // Enabled for one row whose options write a log and name a log file.
            return SelectedTaskSetViewModel != null && (parameter == null || ((IList)parameter).Count == 1) && SelectedTaskSetViewModel.OptionsViewModel != null && SelectedTaskSetViewModel.OptionsViewModel.WriteLog && !string.IsNullOrEmpty(SelectedTaskSetViewModel.OptionsViewModel.LogFilePath);
        }
        #endregion COMMANDS

        #region TASKSET_VIEWMODEL_IN_MAINVIEWMODEL

        /// <summary>
        /// Gets the TaskSetViewModel collection.
        /// </summary>
        public ObservableCollection<TaskSetViewModel> TaskSetViewModels
        {
            get
            {
                return _TaskSetViewModels;
            }
            set
            {
                // Setting it raises nothing and does not rebuild TaskSetViewModelsView;
                // UpdateViewModelsTaskSet calls ReinitTaskSetViewModelsView itself after creating
                // the collection.
                _TaskSetViewModels = value;
            }
        }

        /// <summary>
        /// Gets the TaskSetViewModel collection view.
        /// </summary>
        public ICollectionView TaskSetViewModelsView { get; set; }

        /// <summary>
        /// Gets or sets the SelectedTaskSetViewModel object.
        /// </summary>
        public TaskSetViewModel SelectedTaskSetViewModel
        {
            get
            {
                return _SelectedTaskSetViewModel;
            }
            set
            {
                // A plain field-backed setter: assignments raise nothing, so code that must update
                // bindings raises the name itself. The command predicates read it on each query.
                _SelectedTaskSetViewModel = value;
            }
        }

        /// <summary>
        /// Gets the list of TaskSetViewModels with defined Name property value.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IList<TaskSetViewModel> GetTaskSetViewModelsByName(string name)
        {
            // Exact, case-sensitive comparison with Name. The result is an empty list when nothing
            // matches, and TaskSetViewModels must exist.
            IList<TaskSetViewModel> result = new List<TaskSetViewModel>();
            foreach (TaskSetViewModel taskSetViewModel in TaskSetViewModels)
            {
                if (taskSetViewModel.Name == name)
                {
                    result.Add(taskSetViewModel);
                }
            }
            return result;
        }

        #endregion TASKSET_VIEWMODEL_IN_MAINVIEWMODEL

        #region REGISTRY

        /// <summary>
        /// Reads JCM_flags registry value
        /// and assigns IsClientManualRunPrevented and IsJcmRegistryKeysExisting properties.
        /// </summary>
        public bool ReadRegistryJcmFlags()
        {
            // Reads JCM_flags from the local machine hive as an integer.
            return Logger.Instance.Try(() =>
            {
                int value = RegistryUtils.GetValueDataInt("SOFTWARE\\WOW6432Node\\Jalsalio", RegistryValueNameJcmFlags, Microsoft.Win32.RegistryHive.LocalMachine);
                // Only bit 0x1 counts: a value of 3 prevents manual runs, and 2 does not.
                IsClientManualRunPrevented = (value & 0x1) > 0;
                RaisePropertyChanged(nameof(IsClientManualRunPrevented));
                IsJcmRegistryKeysExisting = true;
                return true;
            },
            ex =>
            {
                // A missing value (ArgumentException) is logged and leaves
                // IsJcmRegistryKeysExisting unchanged, so it stays false unless an earlier read
                // found the value.
                if (ex is ArgumentException)
                {
                    Logger.Instance.Log("Registry key HKEY_LOCAL_MACHINE\\SOFTWARE\\WOW6432Node\\Jalsalio value JCM_flags does not exist - considering JCM flags cannot be read");
                    return false;
                }
                // Any other error clears the existing flag, which turns off the re-read gate in
                // save, start and stop.
                IsJcmRegistryKeysExisting = false;
                return true;
            }, null) != null;
        }

        /// <summary>
        /// Restores Main window size and posision from registry.
        /// </summary>
        public void RestoreWindowSizeSavedMain()
        {
            // Each of the four values is read in its own try, so a missing one (ArgumentException)
            // keeps its default of 400, 300, 1100 or 800 while the others still load.
            CultureInfo prevCultureInfo = Thread.CurrentThread.CurrentUICulture;
            CommonUtils.SetCurrentThreadUICulture(null);
            try
            {
                Left = RegistryUtils.GetValueDataInt("Software\\Jalsalio\\BCWipe\\Positions", RegistryValueNameWindowMainLeft);
                RaisePropertyChanged(nameof(Left));
            }
            catch (ArgumentException ex)
            {
                Logger.Instance.Log(ex, false);
            }

            try
            {
                Top = RegistryUtils.GetValueDataInt("Software\\Jalsalio\\BCWipe\\Positions", RegistryValueNameWindowMainTop);
                RaisePropertyChanged(nameof(Top));
            }
            catch (ArgumentException ex)
            {
                Logger.Instance.Log(ex, false);
            }

            try
            {
                Width = RegistryUtils.GetValueDataInt("Software\\Jalsalio\\BCWipe\\Positions", RegistryValueNameWindowMainWidth);
                RaisePropertyChanged(nameof(Width));
            }
            catch (ArgumentException ex)
            {
                Logger.Instance.Log(ex, false);
            }

            try
            {
                Height = RegistryUtils.GetValueDataInt("Software\\Jalsalio\\BCWipe\\Positions", RegistryValueNameWindowMainHeight);
                RaisePropertyChanged(nameof(Height));
            }
            catch (ArgumentException ex)
            {
                Logger.Instance.Log(ex, false);
            }
            finally
            {
                CommonUtils.SetCurrentThreadUICulture(prevCultureInfo);
            }
        }

        /// <summary>
        /// Saves Main window size and position into registry.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="top"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void SaveWindowSizeMain(int left, int top, int width, int height)
        {
            // Writes the four values separately and logs each failure, so one failed write does
            // not stop the rest.
            CultureInfo prevCultureInfo = Thread.CurrentThread.CurrentUICulture;
            CommonUtils.SetCurrentThreadUICulture(null);
            try
            {
                RegistryUtils.SetValueDataIntRegistry64(
                    "Software\\Jalsalio\\BCWipe\\Positions",
                    RegistryValueNameWindowMainLeft,
                    left);
            }
            catch (Exception ex)
            {
                Logger.Instance.Log("Failed to save main window left registry value. " + ex.Message);
            }

            try
            {
                RegistryUtils.SetValueDataIntRegistry64(
                    "Software\\Jalsalio\\BCWipe\\Positions",
                    RegistryValueNameWindowMainTop,
                    top);
            }
            catch (Exception ex)
            {
                Logger.Instance.Log("Failed to save main window top registry value. " + ex.Message);
            }

            try
            {
                RegistryUtils.SetValueDataIntRegistry64(
                    "Software\\Jalsalio\\BCWipe\\Positions",
                    RegistryValueNameWindowMainWidth,
                    width);
            }
            catch (Exception ex)
            {
                Logger.Instance.Log("Failed to save main window width registry value. " + ex.Message);
            }

            try
            {
                RegistryUtils.SetValueDataIntRegistry64(
                    "Software\\Jalsalio\\BCWipe\\Positions",
                    RegistryValueNameWindowMainHeight,
                    height);
            }
            catch (Exception ex)
            {
                Logger.Instance.Log("Failed to save main window height registry value. " + ex.Message);
            }
            finally
            {
                CommonUtils.SetCurrentThreadUICulture(prevCultureInfo);
            }
        }
        #endregion REGISTRY

        public TaskSetViewModel CreateCleanTaskSetViewModel()
        {
            // Makes a new displayed task set with all four parts turned off, takes its options
            // from Recent when some were remembered, and registers it through
            // UpdateTaskSetViewModelFrom, which assigns ids and adds it to the lists. It returns
            // null, after logging, if registration throws.
            TaskSetViewModel taskSetViewModel = TaskSetUtils.CreateTaskSetViewModel();
            taskSetViewModel.OriginalName = DisplayString.TaskBeingAdded;
            taskSetViewModel.IsDisplayed = true;

            taskSetViewModel.LocalHistoryViewModel.IsTurnedOn = false;
            taskSetViewModel.InternetHistoryViewModel.IsTurnedOn = false;
            taskSetViewModel.DeleteWithWipingViewModel.IsTurnedOn = false;
            taskSetViewModel.WipeFreeSpaceViewModel.IsTurnedOn = false;

            // Recent options are converted to the model type and back, so the new view model gets
            // its own options object tied to itself.
            if (Recent.TaskSetOptionsViewModel != null)
            {
                taskSetViewModel.OptionsViewModel = new TaskSetOptionsViewModel((TaskSetOptions)Recent.TaskSetOptionsViewModel, taskSetViewModel);
            }

            CultureInfo prevCultureInfo = Thread.CurrentThread.CurrentUICulture;
            try
            {
                CommonUtils.SetCurrentThreadUICulture(null);
                // Registered under the switched culture, as in the other model calls of this
                // class.
                UpdateTaskSetViewModelFrom(taskSetViewModel);

                return taskSetViewModel;
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(ex, false);
            }
            finally
            {
                CommonUtils.SetCurrentThreadUICulture(prevCultureInfo);
            }
            return null;
        }

        /// <summary>
        /// A hidden copy of the task set for editing it, registered like any other task set. The
        /// copy keeps the same Id. Each part's back reference is pointed at the copy so edits land
        /// there, and IsTurnedOn is copied explicitly.
        /// </summary>
        public TaskSetViewModel CreateTaskSetViewModelCopy(TaskSetViewModel taskSetViewModel)
        {
            // The copy is registered under a new ViewModelId first and only then given the
            // original's Id, so both share one task set Id while ViewModels tells them apart.
            var copy = CreateCleanTaskSetViewModel();
            copy.UpdateFrom(taskSetViewModel, false);
            copy.IsDisplayed = false;
            UpdateTaskSetsCollectionView();

            // The Id is assigned after registration, so UpdateTaskSetViewModelFrom added the copy
            // as a new entry instead of merging it into the original.
            copy.Id = taskSetViewModel.Id;
            copy.AssignedDate = taskSetViewModel.AssignedDate;
            copy.LocalHistoryViewModel.TaskSetViewModel = copy;
            copy.LocalHistoryViewModel.IsTurnedOn = taskSetViewModel.LocalHistoryViewModel.IsTurnedOn;
            copy.InternetHistoryViewModel.TaskSetViewModel = copy;
            copy.InternetHistoryViewModel.IsTurnedOn = taskSetViewModel.InternetHistoryViewModel.IsTurnedOn;
            copy.DeleteWithWipingViewModel.TaskSetViewModel = copy;
            copy.DeleteWithWipingViewModel.IsTurnedOn = taskSetViewModel.DeleteWithWipingViewModel.IsTurnedOn;
            copy.WipeFreeSpaceViewModel.TaskSetViewModel = copy;
            copy.WipeFreeSpaceViewModel.IsTurnedOn = taskSetViewModel.WipeFreeSpaceViewModel.IsTurnedOn;
            copy.OptionsViewModel.TaskSetViewModel = copy;
            return copy;
        }

        /// <summary>
        /// Ends an edit of a hidden copy: the kept one (the saved copy, or the listed set when the
        /// edit is not accepted) stays listed and selected, the dropped one is taken out of
        /// TaskSetViewModels and ViewModels by reference, with its schedule view model.
        /// RemoveTaskSetViewModel would match the listed set by Id instead.
        /// </summary>
        public void KeepTaskSetViewModel(TaskSetViewModel kept, TaskSetViewModel dropped)
        {
            // Runs on the caller's thread, unlike the queued removal in RemoveTaskSetViewModel.
            // ObservableCollection.Remove returns false for an item it does not hold, so removing
            // something already gone does no harm.
            TaskSetViewModels.Remove(dropped);
            ViewModels.Remove(dropped);
            ViewModels.Remove((IViewModel)dropped.ScheduleViewModel);
            SelectedTaskSetViewModel = kept;
            UpdateTaskSetsCollectionView();
        }

        #region INTERFACE_IVIEWMODEL

        /// <summary>
        /// Shared instance from SimpleIoc, the same object that ServiceModel and InputBox receive.
        /// ApplyCurrentLocalization localizes it in place and then raises this name.
        /// </summary>
        public DisplayString DisplayString { get; private set; }

        /// <summary>
        /// Shared flag set from the container. Reply handlers and commands switch its flags, and
        /// some predicates and button properties read them.
        /// </summary>
        public EnabilityFlags EnabilityFlags { get; private set; }

        /// <summary>
        /// Shared container instance. CreateCleanTaskSetViewModel reads its remembered task set
        /// options.
        /// </summary>
        public Recent Recent { get; private set; }

        public ViewBindables ViewBindables { get; set; }

        public void RaisePropertiesChanged()
        {
            // The remaining IViewModel members throw NotSupportedException, so code that handles
            // IViewModel items generically must not call them on this instance.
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

        #endregion INTERFACE_IVIEWMODEL
    }
}
