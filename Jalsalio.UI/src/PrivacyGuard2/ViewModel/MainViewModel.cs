/*
 * Main window view model for the privacy tool. It builds on the shared privacy-guard base, loads
 * the model when constructed, and exposes two commands that apply a preset privacy state. It keeps
 * the taskbar progress, the taskbar text and the commands' availability in step with the privacy
 * state. Each object the model receives refreshes those bindings. Another instance can announce a
 * privacy update through a watched registry value; this instance then re-requests the state on the
 * UI dispatcher and clears the trigger. The Apply*Fully methods follow one order: set the target
 * state, save it, wait TimeoutSavePrivacyState, request the stored state back and save it as
 * recent.
 */
using Jalsalio.UI.BCWipe.Shared;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Utils;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel;
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.ViewModel;
using Jalsalio.UI.BCWipe.Shared.Utils;
using Jalsalio.UI.MVVM.View;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.UserControls.ViewModel.ListEntry;
using Jalsalio.UI.Utils.Exceptions;
using Jalsalio.UI.Windows;
using Jalsalio.UI.Windows.Diagnostics;
using Jalsalio.UI.WPF;
using Jalsalio.UI.WPF.Application;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Management;
using System.Threading;
using System.Windows;
using System.Windows.Shell;
using System.Windows.Threading;

namespace Jalsalio.UI.PrivacyGuard2.ViewModel
{
    public class MainViewModel : PrivacyGuardMainViewModel
    {
        /// <summary>
        /// Interval in milliseconds for the periodic timer, which is created only when the app
        /// starts with normal behaviour.
        /// </summary>
        private const int PeriodicalTasksTimeoutMs = 5000;

        /// <summary>
        /// Stays null unless startup behaviour is Normal. The constructor creates it disabled, and
        /// no code here enables it.
        /// </summary>
        private System.Timers.Timer _periodicalTasksTimer;

        public ObservableCollection<LocalizationListEntry> Localizations { get; set; } = new ObservableCollection<LocalizationListEntry>();

        /// <summary>
        /// Hides the base property and casts it with as, so it yields null if the base display
        /// string is not a DisplayStringPrivacyGuard2.
        /// </summary>
        public new DisplayStringPrivacyGuard2 DisplayString
            => base.DisplayString as DisplayStringPrivacyGuard2;

        public GalaSoft.MvvmLight.CommandWpf.RelayCommand CommandApplyJalsalioRecommended { get; private set; }
        public GalaSoft.MvvmLight.CommandWpf.RelayCommand CommandApplyFullPrivacy { get; private set; }

        public LocalizationListEntry SelectedLocalization;

        /// <summary>
        /// False until the first privacy state has been received. The commands and the taskbar text
        /// use the same null test.
        /// </summary>
        public bool IsPrivacyStateValid
            => PrivacyStateViewModel != null;

        public new TaskbarItemProgressState TaskbarItemProgressState
        {
            get
            {
                var result = TaskbarItemProgressState.None;
                // Full privacy takes precedence over recommended. A state that is both maps to
                // Paused, a recommended-only state maps to Normal, and any other state or no state
                // maps to None.
                if(PrivacyStateViewModel == null)
                    return result;
                else if (PrivacyStateViewModel != null && PrivacyStateViewModel.IsOfFullPrivacy)
                    return TaskbarItemProgressState.Paused;
                else if (PrivacyStateViewModel != null && PrivacyStateViewModel.IsAsRecommended)
                    return TaskbarItemProgressState.Normal;
                else
                    return result;
            }
        }

        /// <summary>
        /// Until the first privacy state arrives this shows the collecting text. After that it
        /// shows the percentage, for example "80% of Jalsalio recommended settings with full
        /// privacy".
        /// </summary>
        public new string TaskbarItemDescription
        {
            get
            {
                if (PrivacyStateViewModel == null)
                    return DisplayString.CollectingInfo;
                // PrivacyLevelPercent comes from the base class. The text is rebuilt on each read
                // and is re-announced whenever the model receives an object.
                string result = $"{PrivacyLevelPercent}% of Jalsalio recommended settings";
                if (PrivacyStateViewModel.IsOfFullPrivacy)
                    result += " with full privacy";
                return result;
            }
        }

        public MainViewModel()
            :base()
        {
            // In the designer no model or commands are created, so both command properties stay
            // null.
            if (IsInDesignMode)
                return;

            // When the app was started to restore the original state, the model is initialized
            // without BCWipe functionality, so no service connection is attempted.
            bool instantiateBCWipeFunctionality = (Application.Current as App).BehaviourAtStartup != App.StartupBehaviour.RestoreOriginal;
            // If initialization returns false, the constructor stops early and leaves the
            // commands, the ObjectReceived subscription, the registry watch and the timer unset.
            if (!InitializeModel(Utils.Application.DirectoryPath, instantiateBCWipeFunctionality))
                return;
            // Can-execute is false while no state is known. Otherwise it is true only when the
            // current state is not already the recommended one.
            CommandApplyJalsalioRecommended = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(
                CommandApplyJalsalioRecommended_Execute,
                () => PrivacyStateViewModel != null ?
                        !PrivacyStateViewModel.IsAsRecommended
                        : false,
                false
                );

            // Can-execute is false while no state is known, and true only when the current state
            // is not already full privacy.
            CommandApplyFullPrivacy = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(
                CommandApplyFullPrivacy_Execute,
                () => PrivacyStateViewModel != null ?
                        !PrivacyStateViewModel.IsOfFullPrivacy
                        : false,
                false
                );

            // Every object the model receives refreshes the taskbar bindings and re-evaluates both
            // commands.
            Model.ObjectReceived += MainViewModel_ObjectReceived;

            // Register for privacy changed event
            if (RegistryBase.ValueExists("Software\\Jalsalio\\BCWipe\\Triggers", "PrivacyUpdated", RegistryHive.CurrentUser, RegistryView.Registry64))
                Management.AddEventHandler_RegistryValueChanged("Software\\Jalsalio\\BCWipe\\Triggers", "PrivacyUpdated", OnRegistryKeyTriggersValuePrivacyUpdatedChanged);

            // The periodic timer is created only for normal startup and is left disabled.
            if ((Application.Current as App).BehaviourAtStartup == App.StartupBehaviour.Normal)
            {
                _periodicalTasksTimer = new System.Timers.Timer(PeriodicalTasksTimeoutMs);
                _periodicalTasksTimer.Elapsed += _periodicalTasksTimer_Elapsed;
                _periodicalTasksTimer.Enabled = false;
            }
        }

        /// <summary>
        /// Runs when the watched PrivacyUpdated value changes. A trigger written by this same
        /// instance is ignored by comparing the stored last instance id with this app's InstanceId.
        /// If reading the id fails, the id stays null.
        /// </summary>
        private void OnRegistryKeyTriggersValuePrivacyUpdatedChanged(object sender, EventArrivedEventArgs args)
        {
            DebugLogger.Instance.Log("Triggers key privacy updated value changed event handler executing");

            // Don't do anything if the trigger was sent from same instance
            string lastAppInstanceId = null;
            DebugLogger.Instance.Try(() => { 
                lastAppInstanceId = BCWipeRegistry.Triggers.ReadLastAppInstanceID();
            });
            if (lastAppInstanceId == (Application.Current as UIApp).InstanceId)
                return;

            // We need the dispatcher here because of access to the privacy state view model
            Application.Current?.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
            {
                // The Try lambdas capture value and readSuccess. Only the error handler clears
                // readSuccess, so the branch below can tell a failed read apart from a value that
                // is genuinely false.
                bool value = false;
                bool readSuccess = true;
                DebugLogger.Instance.Try(() =>
                {
                    value = BCWipeRegistry.Triggers.ReadPrivacyUpdated();
                }, (ex) =>
                {
                    readSuccess = false;
                    return true;    // Just log
                });

                if (!readSuccess)
                {
                    DebugLogger.Instance.Log("Failed to read triggers key privacy updated value");
                }
                else if (value)
                {
                    // When the trigger is set, the state is re-requested and a change is raised.
                    // If the new state is flagged as recently changed, that flag is cleared and
                    // the state's properties are re-raised.
                    RequestPrivacyState();
                    RaisePropertyChanged("PrivacyGuardMainViewModel");
                    if (PrivacyStateViewModel.IsRecentlyChanged)
                    {
                        PrivacyStateViewModel.SetNotRecentlyChanged();
                        PrivacyStateViewModel.RaisePropertiesChanged();
                    }
                }
                else
                {
                    DebugLogger.Instance.Log("Trigger key privacy updated value changed to false");
                }

                // The trigger is cleared in every branch, including after a failed read, so the
                // next change starts from false.
                BCWipeRegistry.Triggers.ClearPrivacyUpdated();
            }));
        }

        /// <summary>
        /// The received object itself is not used. The handler only re-announces the derived
        /// taskbar properties and re-evaluates both commands, which read the current
        /// PrivacyStateViewModel.
        /// </summary>
        private void MainViewModel_ObjectReceived(BCWipeFamilyJsonDalObject obj)
        {
            RaisePropertyChanged("TaskbarItemProgressState");
            RaisePropertyChanged("TaskbarItemDescription");
            CommandApplyJalsalioRecommended.RaiseCanExecuteChanged();
            CommandApplyFullPrivacy.RaiseCanExecuteChanged();
        }


        private void _periodicalTasksTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
        }

        /// <summary>
        /// Takes this view model's lock and then the model's lock, in that order, around the whole
        /// apply sequence. The finally block refreshes all bindings and this command's availability
        /// even when applying throws.
        /// </summary>
        private void CommandApplyJalsalioRecommended_Execute()
        {
            try
            {
                Lock(() =>
                {
                    Model.Lock(() =>
                    {
                        ApplyJalsalioRecommendedFully();
                    });
                });
            }
            finally
            {
                RaisePropertiesChanged();
                CommandApplyJalsalioRecommended.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Uses the same lock order and refresh as the recommended command, but re-evaluates only
        /// the full-privacy command.
        /// </summary>
        public void CommandApplyFullPrivacy_Execute()
        {
            try
            {
                Lock(() =>
                {
                    Model.Lock(() =>
                    {
                        ApplyFullPrivacyFully();
                    });
                });
            }
            finally
            {
                RaisePropertiesChanged();
                CommandApplyFullPrivacy.RaiseCanExecuteChanged();
            }
        }


        /// <summary>
        /// Returns false only when the base initialization returns false. A SoftwareException from
        /// the base is logged. If it wraps another SoftwareException, a message box reports either
        /// a missing DLL or a corrupt installation, depending on the innermost exception. In every
        /// case of this exception the process then exits with code 0.
        /// </summary>
        public override bool InitializeModel(string directoryPathPrivacyGuard, bool instantiateBCWipeFunctionality = true)
        {
            try
            {
                if (!base.InitializeModel(directoryPathPrivacyGuard, instantiateBCWipeFunctionality))
                    // User canceled
                    return false;
            }
            catch (SoftwareException ex)
            {
                DebugLogger.Instance.Log(ex);
                if (ex.InnerException != null && ex.InnerException.GetType() == typeof(SoftwareException))
                {
                    if (ex.InnerException.InnerException.GetType() == typeof(DllNotFoundException))
                    {
                        MessageBox.Show(
                            string.Format(
                                $"{DisplayString.FileIsMissing}. {string.Format(((Jalsalio.UI.Resources.Strings.DisplayString)DisplayString).ReinstallSoftware, DisplayString.PrivacyGuard1)}",
                                BCWipeSharedSoftware.FileNamePrivacyGuardDll),
                            DisplayString.PrivacyGuard,
                            MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else
                    {
                        MessageBox.Show(
                            $"{((Jalsalio.UI.Resources.Strings.DisplayString)DisplayString).ErrorSoftwareInstallationIsCorrupt} {string.Format(((Jalsalio.UI.Resources.Strings.DisplayString)DisplayString).ReinstallSoftware, DisplayString.PrivacyGuard1)}",
                        DisplayString.PrivacyGuard, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }

                Environment.Exit(0);
            }

            // A service connection is attempted only when BCWipe functionality is requested, the
            // BCWipe service is installed and no other privacy guard process is already running.
            if (instantiateBCWipeFunctionality
                && BCWipeSharedSoftware.IsInstalledBCWipeService
                && !SingleInstanceUIApp.IsAlreadyRunning(BCWipeSharedSoftware.ProcessNamePrivacyGuard))
            {
                try
                {
                    ServiceModel = new TaskManagerServiceModel(TaskManagerServiceModel.DataReceiveMechanism.AnonymousPipe, false, true);
                    // A pipe worker error is turned into a SystemException thrown from inside this
                    // event handler.
                    ServiceModel.PipeWorkerError += (errorArgs) =>
                    {
                        throw new SystemException("Cannot connect to BCWipe Task Manager service");
                    };
                }
                // Catch unadministrative instance of Privacy Guard, in that case the server will not create pipe
                catch (IOException ex)
                {
                    // The IOException is not rethrown. An information message is shown on the main
                    // window, ServiceModel is not assigned, and initialization still returns true.
                    DebugLogger.Instance.Log(ex);
                    var viewMessage = new ViewMessage();
                    viewMessage.Text = "BCWipe engine is not in a correct working state. Please reboot your computer to have wiping possibility.";
                    viewMessage.Kind = ViewMessage.MessageKind.Information;
                    (Application.Current.MainWindow as IMainView).ShowSimpleMessage(viewMessage, null);
                }
            }

            return true;
        }


        public void UpdateFrom(IViewModel viewModel, bool preserveOriginalInfo)
        {
            // Hands a NotImplementedException to AppDispatcherThread.Throw, since this view model
            // is not meant to be updated from another one.
            AppDispatcherThread.Throw(new NotImplementedException("Main view model is not intended to be updatable"));
        }

        public IViewModel Clone()
        {
            // Hands a NotImplementedException to AppDispatcherThread.Throw; the null that follows
            // is only reached if that call returns.
            AppDispatcherThread.Throw(new NotImplementedException("Main view model is not intended to be cloneable"));
            return null;
        }

        /// <summary>
        /// Sets the recommended state and saves it with checkRecommendedOnly. It then blocks the
        /// calling thread for TimeoutSavePrivacyState before requesting the stored state back and
        /// recording it as recent. When called from the command, all of this runs under both locks.
        /// </summary>
        public void ApplyJalsalioRecommendedFully()
        {
            SetJalsalioRecommendedPrivacyState();
            // Save with confirmation
            SavePrivacyState(updateSavedRecent: true, checkRecommendedOnly: true);
            // NOTE Give it time to store new privacy state.
            Thread.Sleep(TimeoutSavePrivacyState);
            RequestPrivacyState();
            SaveRecentPrivacyState();
        }

        /// <summary>
        /// Follows the same sequence as the recommended variant, but the save runs without
        /// checkRecommendedOnly.
        /// </summary>
        public void ApplyFullPrivacyFully()
        {
            SetFullPrivacyPrivacyState();
            // Save with confirmation
            SavePrivacyState(updateSavedRecent: true);
            // NOTE Give it time to store new privacy state.
            Thread.Sleep(TimeoutSavePrivacyState);
            RequestPrivacyState();
            SaveRecentPrivacyState();
        }

        /// <summary>
        /// With withConfirmation false it only sets and saves the original state. The wait, the
        /// re-request and the recent save are skipped.
        /// </summary>
        public void ApplyOriginalFully(bool withConfirmation = true)
        {
            SetOriginalPrivacyState();

            SavePrivacyState(updateSavedRecent: true);

            if (withConfirmation)
            {
                Thread.Sleep(TimeoutSavePrivacyState);
                RequestPrivacyState();
                SaveRecentPrivacyState();
            }
        }

        /// <summary>
        /// Restores the recent state and saves it with updateSavedRecent false. When the BCWipe GUI
        /// is installed, it also calls BCWipeServiceTriggerOffPGNotification, and that call's
        /// failures are only logged.
        /// </summary>
        public void ApplyRecentFully(bool withConfirmation = true)
        {
            SetRecentPrivacyState();

            SavePrivacyState(updateSavedRecent: false);

            // Privacy Guard 2 action
            if (BCWipeSharedSoftware.IsInstalledBCWipeGui)
            {
                DebugLogger.Instance.Try(() => {
                    BCWipeServiceTriggerOffPGNotification();
                });
            }

            if (withConfirmation)
            {
                Thread.Sleep(TimeoutSavePrivacyState);
                RequestPrivacyState();
                SaveRecentPrivacyState();
            }
        }

        


        /// <summary>
        /// Save modified privacy state.
        /// </summary>
        /// <returns>Result of saving new privacy state.</returns>
        public override bool SavePrivacyState(bool updateSavedRecent = true, bool checkRecommendedOnly = false)
        {
            // The base save runs inside Try, so an exception leaves result false and is treated
            // like a failed save. An error message is shown on the main window, itself inside Try,
            // and false is returned.
            bool result = false;
            DebugLogger.Instance.Try(() =>
            {
                result = base.SavePrivacyState(updateSavedRecent, checkRecommendedOnly);
            });

            if (!result)
            {
                // Failed saving new privacy state
                DebugLogger.Instance.Try(() =>
                {
                    var message = new ViewMessage();
                    message.Text = "Failed saving privacy state.";
                    message.Kind = ViewMessage.MessageKind.Error;
                    (Application.Current.MainWindow as IMainView).ShowSimpleMessage(message, null);
                });
            }

            return result;
        }

        public void SaveGroupElement(string categoryId, string groupId, string elementId)
        {
            // Packs the three ids into a list in category, group, element order for
            // SaveGroupElementConfirmed.
            SaveGroupElementConfirmed(new List<string> { categoryId, groupId, elementId });
        }

        public void SaveGroupElement(GroupElementViewModel elementViewModel)
        {
            // A missing group or category is logged and thrown as an ArgumentException naming the
            // missing path, before any save starts.
            if (elementViewModel.Group == null)
            {
                var ex = new ArgumentException("elementViewModel.Group");
                DebugLogger.Instance.Log(ex);
                throw ex;
            }

            if (elementViewModel.Group.Category == null)
            {
                var ex = new ArgumentException("elementViewModel.Group.Category");
                DebugLogger.Instance.Log(ex);
                throw ex;
            }

            SaveGroupElement(elementViewModel.Group.Category.Id, elementViewModel.Group.Id, elementViewModel.Id);
        }
    }
}
