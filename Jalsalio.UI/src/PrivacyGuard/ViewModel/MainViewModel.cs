/*
 * Provides the main window's view model for the privacy settings UI and the locator that wires it
 * into the SimpleIoc container. Construction takes shared DisplayString and Recent instances from
 * the container, initializes the privacy model from the assembly folder (plus the wipe service
 * connection when allowed and installed), then builds two commands whose availability depends on
 * the current privacy state. Every object the model receives refreshes the taskbar bindings and
 * command availability. Apply operations take the model lock before the UI lock, then set a state,
 * save it, pause and request the new state; save and request failures are reported in warning
 * message boxes.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Windows.Shell;
using Microsoft.Win32;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipe.Shared;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard;
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model;
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.ViewModel;
using Jalsalio.UI.MVVM.View;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.MVVM.Model;
using Jalsalio.UI.MVVM.Model.DAL;
using Jalsalio.UI.PrivacyGuard.Utils;
using Jalsalio.UI.PrivacyGuard.View;
using Jalsalio.UI.Resources;
using Jalsalio.UI.Resources.Localization;
using Jalsalio.UI.UserControls;
using Jalsalio.UI.UserControls.ViewModel;
using Jalsalio.UI.UserControls.ViewModel.ListEntry;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows;

namespace Jalsalio.UI.PrivacyGuard.ViewModel
{
    /// <summary>
    /// This class contains properties that a View can data bind to.
    /// <para>
    /// See http://www.galasoft.ch/mvvm
    /// </para>
    /// </summary>
    public class MainViewModel : PrivacyGuardMainViewModel, IViewModel
    {
        #region Constants

        /// <summary>
        /// Name of the first list entry, which stands for using no translation file; the entry gets
        /// no file path.
        /// </summary>
        private const string NoLocalizationName = "English";
        /// <summary>
        /// Timer interval in milliseconds: 5000 ms is a tick every 5 seconds.
        /// </summary>
        private const int PeriodicalTasksTimeoutMs = 5000;

        private const string RegistryValueNameWindowMainLeft    = "WindowMainLeft";
        private const string RegistryValueNameWindowMainTop     = "WindowMainTop";
        private const string RegistryValueNameWindowMainWidth   = "WindowMainWidth";
        private const string RegistryValueNameWindowMainHeight  = "WindowMainHeight";
        private const string RegistryValueNameJcmFlags          = "JCM_flags";

        #endregion

        #region Variables/members

        /// <summary>
        /// Created only when startup behaviour is LeaveFinal, and created disabled; otherwise it
        /// stays null, so any code touching it must check for null.
        /// </summary>
        private System.Timers.Timer _periodicalTasksTimer = null;

        /// <summary>
        /// A public field rather than a property, so assigning it raises no PropertyChanged
        /// notification.
        /// </summary>
        public LocalizationListEntry SelectedLocalization;

        #endregion

        #region Properties

        public long ViewModelId { get; set; } = 1;

        public DisplayString DisplayString { get; private set; }

        public Recent Recent { get; private set; }

        public ObservableCollection<LocalizationListEntry> Localizations { get; set; } = new ObservableCollection<LocalizationListEntry>();

        public RelayCommand CommandApplyJalsalioRecommended { get; private set; } = null;
        public RelayCommand CommandApplyFullPrivacy { get; private set; } = null;

        public bool IsPrivacyStateValid
        {
            get { return this.PrivacyStateViewModel != null; }
        }
        public TaskbarItemProgressState TaskbarItemProgressState
        {
            get
            {
                // Full privacy maps to Paused, recommended-only to Normal, and everything else,
                // including no state, to None. Full privacy is tested first, so a state that is
                // both full and recommended shows Paused.
                return this.PrivacyStateViewModel == null
                    ? TaskbarItemProgressState.None
                    : (this.PrivacyStateViewModel != null && this.PrivacyStateViewModel.IsOfFullPrivacy)
                        ? TaskbarItemProgressState.Paused
                        : (this.PrivacyStateViewModel != null && this.PrivacyStateViewModel.IsAsRecommended)
                            ? TaskbarItemProgressState.Normal
                            : TaskbarItemProgressState.None;
            }
        }
        public string TaskbarItemDescription
        {
            get
            {
                // PrivacyLevelPercent is inserted as is, for example 75 gives "Current settings
                // match 75% of Jalsalio recommended settings".
                var basicDescription = string.Format("Current settings match {0}% of Jalsalio recommended settings", this.PrivacyLevelPercent);
                // The suffix is added only for full privacy, e.g. 100 gives "Current settings
                // match 100% of ... recommended settings - full privacy applied".
                if (this.PrivacyStateViewModel != null && this.PrivacyStateViewModel.IsOfFullPrivacy)
                    return basicDescription + " - full privacy applied";
                return basicDescription;
            }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Initializes a new instance of the MainViewModel class.
        /// </summary>
        public MainViewModel()
             : base()
        {
            // Both instances come from SimpleIoc, so they must already be registered; the
            // locator's constructor does this before MainViewModel is resolved.
            DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();
            this.Recent = SimpleIoc.Default.GetInstance<Recent>();

            // Subscribed before the design-mode check, so the handler is attached in the designer
            // too.
            PropertyChanged += MainViewModel_PropertyChanged;

            if (IsInDesignMode)
                return;

            // The wipe service connection is skipped when the app starts with RestoreOriginal. If
            // InitializeModel fails, the constructor returns here and leaves both commands null
            // with no ObjectReceived subscription.
            var enterOriginalStateIfNeeded = ((System.Windows.Application.Current as App).BehaviourAtStartup != App.StartupBehaviour.RestoreOriginal);
            if (!InitializeModel(Utils.Application.DirectoryPathPrivacyGuard, enterOriginalStateIfNeeded)) return;

            // Each command can run only while a state exists and differs from its target state.
            // The third argument is MvvmLight's keepTargetAlive flag, set to false.
            this.CommandApplyJalsalioRecommended = new RelayCommand(CommandApplyJalsalioRecommended_Execute,
                () => this.PrivacyStateViewModel != null ? !this.PrivacyStateViewModel.IsAsRecommended : false,
                false);
            this.CommandApplyFullPrivacy = new RelayCommand(CommandApplyFullPrivacy_Execute,
                () => this.PrivacyStateViewModel != null ? !this.PrivacyStateViewModel.IsOfFullPrivacy : false,
                false);

            // Subscribed only after both commands exist, because the handler calls
            // RaiseCanExecuteChanged on each of them.
            this.PrivacyGuardModel.ObjectReceived += PrivacyGuardModel_ObjectReceived;

            // Initialize periodical updates
            if ((System.Windows.Application.Current as App).BehaviourAtStartup == App.StartupBehaviour.LeaveFinal)
            {
                // System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread.
                // It does not tick until Enabled is set to true.
                _periodicalTasksTimer = new System.Timers.Timer(PeriodicalTasksTimeoutMs);
                _periodicalTasksTimer.Elapsed += _periodicalTasksTimer_Elapsed;
                _periodicalTasksTimer.Enabled = false;
            }
        }
        
        #endregion

        #region Events processing

        /// <summary>
        /// Runs for each received object. The strings must match the property names exactly, or the
        /// WPF taskbar bindings will not refresh.
        /// </summary>
        private void PrivacyGuardModel_ObjectReceived(BCWipeJsonDalObject obj)
        {
            RaisePropertyChanged("TaskbarItemProgressState");
            RaisePropertyChanged("TaskbarItemDescription");

            this.CommandApplyJalsalioRecommended.RaiseCanExecuteChanged();
            this.CommandApplyFullPrivacy.RaiseCanExecuteChanged();
        }

        private void _periodicalTasksTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
        }

        private void MainViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        #endregion

        #region Commands processing

        void CommandApplyJalsalioRecommended_Execute()
        {
            try
            {
                // Takes ModelLock before UILock, the same order as the other command, which keeps
                // two threads from each holding one lock while waiting for the other. The finally
                // block refreshes CanExecute even when applying throws.
                Multithreading.Lock(PrivacyGuardModel.ModelLock, () =>
                {
                    Multithreading.Lock(UILock, () =>
                    {
                        ApplyJalsalioRecommendedFully();
                    }, "UILock");
                }, "ModelLock");
            }
            finally
            {
                this.CommandApplyJalsalioRecommended.RaiseCanExecuteChanged();
            }
        }

        public void CommandApplyFullPrivacy_Execute()
        {
            try
            {
                Multithreading.Lock(PrivacyGuardModel.ModelLock, () =>
                {
                    Multithreading.Lock(UILock, () =>
                    {
                        ApplyFullPrivacyFully();
                    }, "UILock");
                }, "ModelLock");
            }
            finally
            {
                this.CommandApplyFullPrivacy.RaiseCanExecuteChanged();
            }
        }
        
        #endregion
        
        #region Initialization methods

        /// <summary>
        /// A failed base initialization returns false without touching the service. The service
        /// model is created only when requested and the wipe software is installed; an IOException
        /// is logged and shown, yet true is still returned, so the UI works without wiping.
        /// </summary>
        public override bool InitializeModel(string directoryPathPrivacyGuard, bool instantiateBCWipeFunctionality = true)
        {
            if (!base.InitializeModel(directoryPathPrivacyGuard))
                return false;
            if (instantiateBCWipeFunctionality && SoftwareUtils.IsBCWipeInstalled)
            {
                try
                {
                    this.ServiceModel = new ServiceModel(true, true);
                    // Any pipe worker error becomes a SystemException thrown on whichever thread
                    // raises the event.
                    this.ServiceModel.PipeWorkerError += errorArgs => { throw new SystemException("Cannot connect to Task Manager service"); };
                }
                catch (IOException ioEx)
                {
                    Logger.Instance.Log(ioEx);
                    View.MessageBox.Show("BCWipe engine is not in a correct working state. Please reboot your computer to have wiping possibility.",
                        MessageBoxImage.Error);
                }
            }
            return true;
        }

        #endregion

        #region Interface IViewModel implementation

        void IViewModel.ProcessObject(DalObject dalObject)
        {
            base.ProcessObject(dalObject);
        }

        void IViewModel.RaisePropertiesChanged()
        {
            RaisePropertiesChanged();
        }

        /// <summary>
        /// Both members always pass a NotImplementedException to ThrowInUIThread; Clone then
        /// returns null.
        /// </summary>
        public void UpdateFrom(IViewModel viewModel, bool preserveOriginalInfo)
        {
            Jalsalio.UI.MVVM.View.Utils.ThrowInUIThread(new NotImplementedException("Main view model is not intended to be updatable"));
        }

        public IViewModel Clone()
        {
            Jalsalio.UI.MVVM.View.Utils.ThrowInUIThread(new NotImplementedException("Main view model is not intended to be cloneable"));
            return null;
        }

        #endregion

        #region Methods

        public void UpdateLocalizationEntriesList()
        {
            // Rebuilds the list under UILock: it clears the list, adds the no-translation entry
            // first, then adds one entry per subfolder of the translations folder. If that folder
            // cannot be resolved, only the first entry remains.
            Multithreading.Lock(UILock, () =>
            {
                this.Localizations.Clear();
                this.Localizations.Add(new LocalizationListEntry { Name = NoLocalizationName });
                RaisePropertyChanged("Localizations");
                DirectoryInfo directoryPathAppTranslations;
                try { directoryPathAppTranslations = Utils.Application.DirectoryPathAppTranslations; }
                catch (DirectoryNotFoundException dnfEx)
                {
                    Logger.Instance.Log(dnfEx);
                    return;
                }
                try
                {
                    // A FileNotFoundException, IOException or MissingMemberException ends the loop
                    // early; entries already added stay, but the second notification is skipped.
                    foreach (var localizationDirInfo in directoryPathAppTranslations.EnumerateDirectories())
                    {
                        // Throws FileNotFoundException when a subfolder has neither language file,
                        // which stops enumeration for all remaining subfolders.
                        var localizationFilePath = PrivacyGuard.Utils.Application.GetLocalizationFilePath(localizationDirInfo.Name);

                        var displayString = new DisplayString();
                        StringLocalizer.ReadLocalizationProperties(displayString, localizationFilePath);
                        // The display name comes from DisplayString.ToString() after the file's
                        // properties have been read into it.
                        var entry = new LocalizationListEntry(localizationFilePath) { Name = displayString.ToString() };
                        entry.TranslatingDate = displayString.TranslatingDate;
                        entry.TranslatorEmail = displayString.TranslatorEmail;
                        entry.TranslatorName = displayString.TranslatorName;
                        entry.TranslatorWebPage = displayString.TranslatorWeb;

                        this.Localizations.Add(entry);
                    }
                    RaisePropertyChanged("Localizations");
                }
                catch (FileNotFoundException fnfEx) { Logger.Instance.Log(fnfEx); }
                catch (IOException ioEx) { Logger.Instance.Log(ioEx); }
                catch (MissingMemberException mmEx) { Logger.Instance.Log(mmEx); }
            }, "UILock");
        }

        /// <summary>
        /// Order is set, save, fixed 100 ms sleep, then request. On the command path this sleep
        /// runs while both ModelLock and UILock are held.
        /// </summary>
        public void ApplyJalsalioRecommendedFully()
        {
            SetJalsalioRecommendedPrivacyState();
            SavePrivacyState();
            Thread.Sleep(100);
            RequestPrivacyState();
        }

        public void ApplyFullPrivacyFully()
        {
            SetFullPrivacyPrivacyState();
            SavePrivacyState();
            Thread.Sleep(100);
            RequestPrivacyState();
        }

        /// <summary>
        /// With needRequest false the method returns right after saving, without the pause or a
        /// state request.
        /// </summary>
        public void ApplyOriginalFully(bool needRequest = true)
        {
            SetOriginalPrivacyState();
            SavePrivacyState();
            if (needRequest)
            {
                Thread.Sleep(100);
                RequestPrivacyState();
            }
        }

        /// <summary>
        /// Wraps the base call in Logger.Try; an exception produces a warning box, and the handler
        /// returns true.
        /// </summary>
        public override void RequestPrivacyState()
        {
            Logger.Instance.Try
            (
                () => { base.RequestPrivacyState(); },
                ex => { View.MessageBox.Show("Failed retrieving current privacy state.", MessageBoxImage.Warning); return true; }
            );
        }

        /// <summary>
        /// Same wrapping as RequestPrivacyState, with a save-specific warning text.
        /// </summary>
        public override void SavePrivacyState()
        {
            Logger.Instance.Try
            (
                () => { base.SavePrivacyState(); },
                ex => { View.MessageBox.Show("Failed saving current privacy state.", MessageBoxImage.Warning); return true; }
            );
        }

        public override void SaveGroupElement(IList<string> hierarchyIds)
        {
            // Set only when the base save completes; a failed save shows a warning and returns
            // without refreshing.
            var saveSucceeded = false;
            Logger.Instance.Try
            (
                () => { base.SaveGroupElement(hierarchyIds); saveSucceeded = true; },
                ex => { View.MessageBox.Show("Failed saving privacy setting.", MessageBoxImage.Warning); return true; }
            );
            if (!saveSucceeded) return;
            // After a 500 ms pause, the state for the current user's SID is fetched under
            // ModelLock, and refresh errors are shown with their message.
            Thread.Sleep(500);
            Multithreading.Lock(PrivacyGuardModel.ModelLock, () =>
            {
                Logger.Instance.Try
                (
                    () => { this.PrivacyGuardModel.GetPrivacyState(UserUtils.GetCurrentUserSID()); },
                    ex => { View.MessageBox.Show(string.Format("Failed updating displayed privacy state: {0}", ex.Message), MessageBoxImage.Warning); return true; }
                );
            }, "ModelLock");
        }

        /// <summary>
        /// Builds the hierarchy as [category, group, element] in that order and runs the save
        /// through ExecuteThrowingInUI.
        /// </summary>
        public void SaveGroupElement(string categoryId, string groupId, string elementId)
        {
            Jalsalio.UI.MVVM.View.Utils.ExecuteThrowingInUI(() =>
            {
                this.SaveGroupElement(new List<string> { categoryId, groupId, elementId });
            });
        }

        /// <summary>
        /// A missing Group or Category is logged and thrown as an ArgumentException whose message
        /// is the path of the missing member.
        /// </summary>
        public void SaveGroupElement(GroupElementViewModel elementViewModel)
        {
            if (elementViewModel.Group == null)
            {
                var ex = new ArgumentException("elementViewModel.Group");
                Logger.Instance.Log(ex);
                throw ex;
            }

            if (elementViewModel.Group.Category == null)
            {
                var ex = new ArgumentException("elementViewModel.Group.Category");
                Logger.Instance.Log(ex);
                throw ex;
            }

            SaveGroupElement(elementViewModel.Group.Category.Id,
                elementViewModel.Group.Id,
                elementViewModel.Id);
        }

        #endregion

    }

    /// <summary>
    /// Holds no state; it is registered in the container and resolved by MainViewModel.
    /// </summary>
    public class Recent
    {
        public Recent()
        {
        }
    }

    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class PrivacyGuardViewModelLocator : Locator
    {
        #region Variables (dependency injection objects)

        public DisplayString DisplayString;

        #endregion

        #region Initialization

        /// <summary>
        /// Initializes a new instance of the PrivacyGuardViewModelLocator class.
        /// </summary>
        public PrivacyGuardViewModelLocator()
            : base()
        { /* Invokes base constructor */
            // Registrations happen only outside the designer. The single instance in the
            // DisplayString field is returned for both DisplayString registrations.
            if (!ViewModelBase.IsInDesignModeStatic)
            {
                DisplayString = new DisplayString();
                SimpleIoc.Default.Register<DisplayString>(() => { return DisplayString; });
                SimpleIoc.Default.Register<Jalsalio.UI.Resources.DisplayString>(() => DisplayString);

                // view models

                SimpleIoc.Default.Register<MainViewModel>();
                // The base view model types resolve through the MainViewModel property, which uses
                // the default SimpleIoc registration, so all three types yield the same cached
                // instance.
                SimpleIoc.Default.Register<PrivacyGuardMainViewModel>(() => MainViewModel);
                SimpleIoc.Default.Register<BaseMainViewModel>(() => MainViewModel);

                SimpleIoc.Default.Register<Recent>();
            }
        }

        #endregion

        #region Properties

        public MainViewModel MainViewModel
        {
            get
            {
                try
                {
                    // If resolution fails, the exception is shown, Shutdown is queued on the
                    // dispatcher at Normal priority, and null is returned, so callers of this
                    // property can get null.
                    return(CommonServiceLocator.ServiceLocator.Current.GetInstance<MainViewModel>());
                }
                catch (Exception ex)
                {
                    View.MessageBox.Show("Unhandled exception was thrown:\n\n"+ex.ToString(), MessageBoxImage.Error);
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
                    {
                        System.Windows.Application.Current.Shutdown(); }));
                }
                return null;
            }
        }

        #endregion
    }
}
