/*
 * Main view model of the PrivacyGuard GUI, extending PrivacyGuardMainViewModel with taskbar
 * progress values, two commands that apply recommended or full privacy, and handling of a registry
 * trigger. The constructor initializes the model, then creates the commands, subscribes to
 * PrivacyStateUpdated so the taskbar and command states refresh on the dispatcher, and, if the
 * PrivacyUpdated trigger value already exists, watches it for changes written by other app
 * instances. The Apply methods share one order: set the target state, save it, wait
 * TimeoutSavePrivacyState, request the state back and store it as the recent one. A failed save is
 * shown to the main window as a warning.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Shell;
using System.Windows.Threading;
using Microsoft.Win32;
using Jalsalio.UI.BCWipe.Shared;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Utils;
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.ViewModel;
using Jalsalio.UI.BCWipe.Shared.Utils;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.PrivacyGuardGui.Utils;
using Jalsalio.UI.UserControls.ViewModel.ListEntry;
using Jalsalio.UI.Utils.Exceptions;
using Jalsalio.UI.Windows;
using Jalsalio.UI.Windows.Diagnostics;
using static Jalsalio.UI.Windows.RegistryBase;
using Jalsalio.UI.WPF;
using Jalsalio.UI.WPF.Application;
using GalaSoft.MvvmLight.CommandWpf;

namespace Jalsalio.UI.PrivacyGuardGui.ViewModel
{
	public class MainViewModel : PrivacyGuardMainViewModel
	{
		#region --Constants-----
		/// <summary>
		/// Interval of the periodical tasks timer: 5000 ms, that is 5 seconds.
		/// </summary>
		private const int PeriodicalTasksTimeoutMs = 5000;
		#endregion
		#region -------------------- Fields --------------------
		
		/// <summary>
		/// Created only for the ApplyRecommended startup behaviour, and the constructor leaves it
		/// disabled.
		/// </summary>
		private System.Timers.Timer _periodicalTasksTimer;
		/// <summary>
		/// Stays null unless the PrivacyUpdated trigger value existed when the view model was
		/// constructed.
		/// </summary>
		private ValuesWatcher _registryValuesWatcher = null;
		
		public LocalizationListEntry SelectedLocalization;
		#endregion
		
		#region -------------------- Properties --------------------
		#region
		/// <summary>
		/// The as-cast gives null when the base display string is not a DisplayStringPrivacyGuard2.
		/// </summary>
		public new DisplayStringPrivacyGuard2 DisplayString => base.DisplayString as DisplayStringPrivacyGuard2;
		#endregion
		
		public ObservableCollection<LocalizationListEntry> Localizations { get; set; } = new ObservableCollection<LocalizationListEntry>();

	    public RelayCommand CommandApplyJalsalioRecommended { get; private set; }
	    public RelayCommand CommandApplyFullPrivacy { get; private set; }

	    public bool IsPrivacyStateValid => PrivacyStateViewModel != null;

        public TaskbarItemProgressState TaskbarItemProgressState
	    {
	        get
	        {
	            // Full privacy is checked before recommended, so a state that is both shows
	            // Paused, and a state that is neither shows None, the same as a missing state.
	            if (PrivacyStateViewModel == null)
	            {
	                return TaskbarItemProgressState.None;
	            }

	            if (PrivacyStateViewModel != null && PrivacyStateViewModel.IsOfFullPrivacy)
	            {
	                return TaskbarItemProgressState.Paused;
	            }

	            if (PrivacyStateViewModel != null && PrivacyStateViewModel.IsAsRecommended)
	            {
	                return TaskbarItemProgressState.Normal;
	            }

	            return TaskbarItemProgressState.None;
	        }
	    }

        /// <summary>
        /// Until the first privacy state arrives this shows the collecting text instead of a
        /// percentage, for example "80% of Jalsalio recommended settings with full privacy".
        /// </summary>
        public string TaskbarItemDescription
	    {
	        get
	        {
	            if (PrivacyStateViewModel == null)
	            {
	                return DisplayString.CollectingInfo;
	            }

	            string retVal = $"{PrivacyLevelPercent}% of Jalsalio recommended settings";

	            if (PrivacyStateViewModel.IsOfFullPrivacy)
	            {
	                retVal += " with full privacy";
	            }

	            return retVal;
	        }
	    }

        #endregion

        #region -------------------- Construction --------------------

        public MainViewModel()
        {
            // with this flag we define whether the started operation of save/refresh has to be finished
			// in order to execute proper dependencies between PG and BCW services
			// 'false' here means that the operation may be interrupted by other started operation
            bool isBlockedExecution = !(((App) System.Windows.Application.Current).BehaviourAtStartup == App.StartupBehaviour.RestoreOriginal);
			
            // On failure the commands, the state subscription and the watcher are never created,
            // so code using them must allow for null.
            if (!InitializeModel(Utils.Application.DirectoryPath, isBlockedExecution))
            {
	            return;
            }

			// Each command is enabled only while a state is present and has not already reached
			// that command's target, so the handlers refresh CanExecute after applying.
			CommandApplyJalsalioRecommended = new RelayCommand(
				CommandApplyJalsalioRecommended_Execute,
				() => PrivacyStateViewModel != null && !this.PrivacyStateViewModel.IsAsRecommended);
			CommandApplyFullPrivacy = new RelayCommand(
				CommandApplyFullPrivacy_Execute,
				() => PrivacyStateViewModel != null && !this.PrivacyStateViewModel.IsOfFullPrivacy);

			// The handler is queued asynchronously on the current application's dispatcher, and
			// when there is no current application nothing is queued.
			PrivacyStateUpdated += () => System.Windows.Application.Current?.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(MainViewModel_PrivacyStateUpdated));
			
            // The watcher is set up only if the value already exists in the 64-bit view of
            // HKEY_CURRENT_USER; otherwise changes to it go unobserved for the rest of the run.
            if (RegistryBase.ValueExists(
                @"Software\Jalsalio\BCWipe\Triggers",
                "PrivacyUpdated",
                RegistryHive.CurrentUser,
                RegistryView.Registry64))
            {
                _registryValuesWatcher = new ValuesWatcher(new[]
                {
                    new Tuple<string, string>(@"HKEY_CURRENT_USER\Software\Jalsalio\BCWipe\Triggers", "PrivacyUpdated")
                });

                _registryValuesWatcher.ValueChanged += RegistryValuesWatcher_ValueChanged;
            }

            if (((App) System.Windows.Application.Current).BehaviourAtStartup == App.StartupBehaviour.ApplyRecommended)
            {
				_periodicalTasksTimer = new System.Timers.Timer(PeriodicalTasksTimeoutMs);
				_periodicalTasksTimer.Elapsed += _periodicalTasksTimer_Elapsed;
				_periodicalTasksTimer.Enabled = false;
            }
        }

		#endregion
		#region -------------------- Event handlers --------------------

        #region
        /// <summary>
        /// Only a non-empty new value that BCWipeRegistry recognises as a PrivacyUpdated change
        /// starts the refresh, and the handler never reads its two null arguments.
        /// </summary>
        private void RegistryValuesWatcher_ValueChanged(object sender, ValuesWatcher.ValueChangeEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Value.ToString()) && BCWipeRegistry.Triggers.IsValueChangedPrivacyUpdated(e))
            {
                OnRegistryKeyTriggersValuePrivacyUpdatedChanged(null, null);
            }
        }

        /// <summary>
        /// Ignores changes whose last writer ID equals this app's InstanceId. Otherwise it runs
        /// synchronously on the UI thread: it reads PrivacyUpdated, reloads the state when the
        /// value is true, and then clears the flag whether the read failed, returned false or
        /// returned true.
        /// </summary>
        private void OnRegistryKeyTriggersValuePrivacyUpdatedChanged(object sender, object args)
        {
            DebugLogger.Instance.Log($"Triggers key privacy updated value changed event handler executing");

            string lastAppInstanceId = null;
            // If the read fails the ID stays null, and the change is handled as foreign unless
            // this app's InstanceId is also null.
            DebugLogger.Instance.Try(() =>
            {
                lastAppInstanceId = BCWipeRegistry.Triggers.ReadLastAppInstanceID();
            });

            if (lastAppInstanceId == (System.Windows.Application.Current as UIApp).InstanceId)
            {
                // Skip updating from own changes
                return;
            }

            System.Windows.Application.Current?.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                bool privacyUpdated = false;
                bool readSuccess = true;
                // The error callback records the failure, so that a failed read is logged below
                // rather than mistaken for a false value.
                DebugLogger.Instance.Try(() =>
                {
                    privacyUpdated = BCWipeRegistry.Triggers.ReadPrivacyUpdated();
                }, ex =>
                {
                    readSuccess = false;
                    return true;
                }
                );

                if (!readSuccess)
                {
                    DebugLogger.Instance.Log($"Failed to read triggers key privacy updated value");
                }
                else if (privacyUpdated)
                {
                    RequestPrivacyState();

                    RaisePropertyChanged(nameof(PrivacyGuardMainViewModel));

                    // A state reloaded after another instance's change is cleared of its recently
                    // changed mark, and its bindings are refreshed.
                    if (PrivacyStateViewModel.IsRecentlyChanged)
                    {
                        PrivacyStateViewModel.SetNotRecentlyChanged();
                        PrivacyStateViewModel.RaisePropertiesChanged();
                    }
                }
                else
                {
                    DebugLogger.Instance.Log($"Trigger key privacy updated value changed to false");
                }

                BCWipeRegistry.Triggers.ClearPrivacyUpdated();
            }));
        }

        #endregion

        /// <summary>
        /// Each applied privacy state may change the taskbar values and both command states, so
        /// they are refreshed, on the UI thread, once the state is in the view model.
        /// </summary>
        private void MainViewModel_PrivacyStateUpdated()
		{
		    RaisePropertyChanged(nameof(TaskbarItemProgressState));
		    RaisePropertyChanged(nameof(TaskbarItemDescription));
			// The commands are set whenever this runs, because the subscription is made only after
			// they are created.
			CommandApplyJalsalioRecommended.RaiseCanExecuteChanged();
			CommandApplyFullPrivacy.RaiseCanExecuteChanged();
		}
		#region

		private void _periodicalTasksTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
		}
        #endregion
		
		/// <summary>
		/// Takes the view model lock and, nested inside it, the model lock; the finally block
		/// refreshes the properties and the command state even if applying throws.
		/// </summary>
		private void CommandApplyJalsalioRecommended_Execute()
		{
		    try
		    {
		        Lock(() =>
		        {
		            Model.Lock(() => { ApplyJalsalioRecommendedFully(); });
		        });
		    }
		    finally
		    {
		        RaisePropertiesChanged();
		        CommandApplyJalsalioRecommended.RaiseCanExecuteChanged();
		    }
		}
	    /// <summary>
	    /// Same locking and refresh sequence as the recommended command, but applying full privacy.
	    /// </summary>
	    public void CommandApplyFullPrivacy_Execute()
		{
		    try
		    {
		        Lock(() =>
		        {
		            Model.Lock(() => { ApplyFullPrivacyFully(); });
		        });
		    }
		    finally
		    {
		        RaisePropertiesChanged();
		        CommandApplyFullPrivacy.RaiseCanExecuteChanged();
		    }
		}
		#endregion

		#region -------------------- Methods --------------------

		/// <summary>
		/// Wraps base initialization. A false result returns false, while a SoftwareException is
		/// logged, possibly shown to the user, and ends the process with exit code 0.
		/// </summary>
		public override bool InitializeModel(string directoryPathPrivacyGuard, bool instantiateBCWipeFunctionality = true)
        {
            try
            {
                if (!base.InitializeModel(directoryPathPrivacyGuard, instantiateBCWipeFunctionality))
                {
                    return false;
                }
            }
            catch (SoftwareException ex)
            {
                DebugLogger.Instance.Log(ex);

                // A message appears only when the inner exception is itself a SoftwareException. A
                // DllNotFoundException below that gives the missing-file text naming the
                // PrivacyGuard DLL, and any other cause gives the corrupt-installation text.
                if (ex.InnerException != null && ex.InnerException.GetType() == typeof(SoftwareException))
                {
                    if (ex.InnerException.InnerException.GetType() == typeof(DllNotFoundException))
                    {
                        MessageBox.Show(
                            string.Format(
                                $"{DisplayString.FileIsMissing}. {string.Format(DisplayString.ReinstallSoftware, DisplayString.PrivacyGuard1)}",
                                Jalsalio.UI.BCWipe.Shared.DllExports.PrivacyGuard.FileName), DisplayString.PrivacyGuard, MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }
                    else
                    {
                        MessageBox.Show($"{DisplayString.ErrorSoftwareInstallationIsCorrupt} {string.Format(DisplayString.ReinstallSoftware, DisplayString.PrivacyGuard1)}",
                            DisplayString.PrivacyGuard,
                            MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }

                Environment.Exit(0);
            }

            // The state read at the first start is kept as the original one, which the Reset
            // button and the restoreOriginal argument bring back.
            StoreOriginalPrivacyStateIfNeeded();

            // Connects to the Task Manager service only when BCWipe functionality is requested,
            // the service is installed and no PrivacyGuard GUI process is already running.
            if (instantiateBCWipeFunctionality
                && BCWipeSharedSoftware.IsInstalledTaskManagerService
                && !SingleInstanceUIApp.IsAlreadyRunning(BCWipeSharedSoftware.ProcessNamePrivacyGuardGui))
            {
                try
                {
                    ServiceModel = new TaskManagerServiceModel(TaskManagerServiceModel.DataReceiveMechanism.PrivacyGuard, false, true);
                    // Every pipe worker error becomes a SystemException thrown from this event
                    // handler.
                    ServiceModel.PipeWorkerError += (PipeWorkerErrorEventArgs errorArgs) =>
                    {
                        throw new SystemException("Cannot connect to BCWipe Task Manager service");
                    };
                }
                catch (IOException ex)
                {
                    // An IOException while connecting does not stop initialization: it is logged
                    // and shown as an error in the main window, and the method still returns true.
                    DebugLogger.Instance.Log(ex);

                    ((System.Windows.Application.Current.MainWindow as MVVM.View.IMainView)).ShowSimpleMessage(new ViewMessage()
                    {
                        Text =
                            $"BCWipe engine is not in a correct working state. Please reboot your computer to have wiping possibility.",
                        Kind = ViewMessage.MessageKind.Error
                    });
                }
            }
            return true;
        }

        public void UpdateFrom(IViewModel viewModel, bool preserveOriginalInfo)
        {
            // Updating is refused by passing a NotImplementedException to
            // AppDispatcherThread.Throw.
            AppDispatcherThread.Throw(new NotImplementedException("Main view model is not intended to be updatable"));
        }

        public IViewModel Clone()
        {
            // Cloning is refused the same way as updating.
            AppDispatcherThread.Throw(new NotImplementedException("Main view model is not intended to be cloneable"));
            return null;
        }
        /// <summary>
        /// Unlike full privacy, the save passes checkRecommendedOnly as true. The sleep comes
        /// between saving and reading the state back, so that the read follows the save.
        /// </summary>
        public void ApplyJalsalioRecommendedFully()
        {
			SetJalsalioRecommendedPrivacyState();
			SavePrivacyState(true, true);
	        Thread.Sleep(TimeoutSavePrivacyState);
			RequestPrivacyState();
			SaveRecentPrivacyState();
		}
		public void ApplyFullPrivacyFully()
		{
			SetFullPrivacyPrivacyState();
			SavePrivacyState(true);
	        Thread.Sleep(TimeoutSavePrivacyState);
			RequestPrivacyState();
			SaveRecentPrivacyState();
		}
		/// <summary>
		/// With withConfirmation false, only the set and save steps run, and there is no read-back
		/// or recent-state update.
		/// </summary>
		public void ApplyOriginalFully(bool withConfirmation = true)
	    {
			SetOriginalPrivacyState();
			SavePrivacyState(true);
		    if (withConfirmation)
		    {
			    Thread.Sleep(TimeoutSavePrivacyState);
			    RequestPrivacyState();
			    SaveRecentPrivacyState();
		    }
	    }
		/// <summary>
		/// Saves without updating the saved recent state. If the BCWipe GUI is installed it then
		/// notifies the BCWipe service, with that call run inside the logger's Try, before the
		/// optional read-back.
		/// </summary>
		public void ApplyRecentFully(bool withConfirmation = true)
        {
            SetRecentPrivacyState();
            SavePrivacyState(false);

            if (BCWipeSharedSoftware.IsInstalledBCWipeGui)
            {
	            // for both cases of wiping with/without confirmation
				// we have to start BCWipe engine to perform required wiping
				DebugLogger.Instance.Try(() =>
				{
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
		/// The base call runs inside DebugLogger.Instance.Try, and whenever retVal is still false
		/// afterwards a warning is shown in the main window, itself also inside Try.
		/// </summary>
		public override bool SavePrivacyState(bool updateSavedRecent = true, bool checkRecommendedOnly = false)
        {
            bool retVal = false;
            DebugLogger.Instance.Try(() =>
            {
                retVal = base.SavePrivacyState(updateSavedRecent, checkRecommendedOnly);
            });

            if (!retVal)
            {
                DebugLogger.Instance.Try(() =>
                {
	                ((System.Windows.Application.Current.MainWindow as MVVM.View.IMainView)).ShowSimpleMessage(new ViewMessage()
		                { Text = "Failed saving privacy state.", Kind = ViewMessage.MessageKind.Warning });
                });
            }

            return retVal;
        }

	    #region
	    /// <summary>
	    /// The element is identified by a path of category, group and element IDs, in that order.
	    /// </summary>
	    public void SaveGroupElement(string categoryId, string groupId, string elementId)
	    {
		    SaveGroupElementConfirmed(new List<string>() { categoryId, groupId, elementId });
	    }

	    public void SaveGroupElement(GroupElementViewModel elementViewModel)
	    {
		    // The element's Group and the Group's Category must both be set; a missing one is
		    // logged and thrown as an ArgumentException naming that member path.
		    if (elementViewModel.Group == null)
		    {
			    ArgumentException e = new ArgumentException($"{nameof(elementViewModel)}.Group");
			    DebugLogger.Instance.Log(e);
			    throw e;
		    }
		    else if (elementViewModel.Group.Category == null)
		    {
			    ArgumentException e = new ArgumentException($"{nameof(elementViewModel)}.Group.Category");
			    DebugLogger.Instance.Log(e);
			    throw e;
		    }

		    SaveGroupElement(elementViewModel.Group.Category.Id, elementViewModel.Group.Id, elementViewModel.Id);
		}
		#endregion
	    #endregion
	}
}
