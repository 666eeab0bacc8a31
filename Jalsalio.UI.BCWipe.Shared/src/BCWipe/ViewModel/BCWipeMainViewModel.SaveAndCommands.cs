/*
 * Holds the save and command handlers of the main view model: each user action converts a view
 * model into its Model.DAL object, hands it to Model through a Send call, then updates view-model
 * state and raises OperationInProgress. Most send paths save the thread's UI culture, set it to
 * null around the call and restore the saved value in finally. The Can methods gate the commands
 * on license validity, a selected job, current-user ownership and task-set status. The
 * notification members read records through BCWipeRegistry.Notifications, build at most
 * NotificationsMaxDisplayedCount view models and mirror the unread flag to the registry.
 */
namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel {
	using System;
	using System.Linq;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using GalaSoft.MvvmLight;
	using Jalsalio.UI.MVVM.ViewModel;
	using Jalsalio.UI.Utils;
	using Jalsalio.UI.UserControls;
	using Jalsalio.UI.Windows.Diagnostics;
	using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Task;
	using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Volume;
	using Jalsalio.UI.BCWipe.Shared.BCWipe.Model;
	using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;
	using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;
	using Jalsalio.UI.BCWipe.Shared.Utils;
	using Jalsalio.UI.BCWipe.Shared.BCWipe.Utils;
	using System.Windows;
	using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Notifications;
	using Jalsalio.UI.Windows;
	using System.Threading;
	using System.Globalization;


	public partial class BCWipeMainViewModel : BaseMainViewModel, IViewModel {
		/// <summary>
		/// Save a modified and already existing Task set. Need to update Model.DAL object and send it to output event queue
		/// </summary>
		/// <param name="taskSetViewModel"></param>
		public void SaveTaskSet(TaskSetViewModel taskSetViewModel) {
			// The whole save runs inside this view model's Lock, and the send itself also runs
			// inside Model.Lock, so the two locks are taken in that order.
			Lock(delegate {
				CultureInfo originalCulture = Thread.CurrentThread.CurrentUICulture;	// To invoke methods in BCWipe.dll
				try {
					Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);                          // To change it in BCWipe

					// The explicit conversion produces the DAL TaskSet that is sent. Its Id is
					// used again below to find the selection after the refresh.
					TaskSet savedTaskSet = (TaskSet)taskSetViewModel;
					Model.Lock(delegate {
						Model.SendSaveTaskSet(ViewModelId, savedTaskSet);
					});
					IEnumerable<TaskSet> taskSets = Model.ComputerState.CurrentUser.TaskSets;
					// After the refresh, the selection is looked up again by the saved Id. If no
					// job has that Id, SelectedJobViewModel becomes null.
					UpdateViewModelsTaskSet();
					this.SelectedJobViewModel = JobViewModels.FirstOrDefault(delegate (JobViewModel tsvm) { return tsvm.Id == savedTaskSet.Id; });
					// After a successful send, the current Name becomes the baseline in
					// OriginalName and the status is reset to NoStatus. Status and StatusDisplay
					// notifications are raised explicitly.
					taskSetViewModel.OriginalName = taskSetViewModel.Name;
					taskSetViewModel.Status = TaskSetStatus.NoStatus;
					taskSetViewModel.RaisePropertyChanged("Status");
					taskSetViewModel.RaisePropertyChanged("StatusDisplay");
				}
				catch (Exception exception) {
					// Any failure in the conversion, send or refresh is logged and shown as a
					// generic Save error. It is not rethrown to the caller.
					DebugLogger.Instance.Log(exception);
					RaiseViewActionNeeded(new ViewActionEventArgs(new ViewMessage(string.Format(DisplayString.ErrorActionCouldNotBeProcessed, DisplayString.Save), ViewMessage.MessageKind.Error),
							ViewBehavior.ShowMessage));
				}
				finally {
					// Runs on success and failure alike. It notifies OperationInProgress and puts
					// back the culture captured before the save.
					RaisePropertyChanged("OperationInProgress");
					Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(originalCulture);
				}
			});
		}

		/// <summary>
		/// Call BCWipe event to save reserved space. Update read only ModelDAL entry afterwards.
		/// </summary>
		/// <param name="volumeViewModel"></param>
		private void SaveReservedSpaceInternal(VolumeViewModel volumeViewModel) {
			// Takes no lock itself, so callers must supply one: SaveReservedSpace uses this view
			// model's Lock and SaveReservedSpaces uses Model.Lock. The single volume is wrapped in
			// a one-element list for SendEventReservedSpace.
			CultureInfo originalCulture = Thread.CurrentThread.CurrentUICulture;	// To invoke methods in BCWipe.dll
			try {
				Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);                    // To change it in BCWipe
				Model.SendEventReservedSpace(ViewModelId, new List<Model.DAL.Volume>() { (Model.DAL.Volume)volumeViewModel });
				// Pauses 50 ms between the send and the local model update. In SaveReservedSpaces
				// the pause applies per volume, so four volumes add at least 200 ms.
				System.Threading.Thread.Sleep(50);
				// Updates the matching entry in Model.ComputerState.Volumes locally to mirror what
				// was just sent, rather than reading it back.
				UpdateModelVolumeReservedSpaceThresholdFrom(volumeViewModel);
			}
			catch (Exception exception) {
				DebugLogger.Instance.Log(exception);
				RaiseViewActionNeeded(new ViewActionEventArgs(new ViewMessage(string.Format(DisplayString.ErrorActionCouldNotBeProcessed, DisplayString.Save), ViewMessage.MessageKind.Error),
						ViewBehavior.ShowMessage));
			}
			finally {
				RaisePropertyChanged("OperationInProgress");
				Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(originalCulture);
			}
		}

		public void SaveReservedSpace(VolumeViewModel volumeViewModel) {
			Lock(delegate {
				SaveReservedSpaceInternal(volumeViewModel);
			});
		}

		/// <summary>
		/// One lock covers the whole batch. Because SaveReservedSpaceInternal catches its own
		/// exceptions, a failing volume shows the error message and the loop goes on to the next
		/// volume.
		/// </summary>
		public void SaveReservedSpaces(IList<VolumeViewModel> volumeViewModels) {
			Model.Lock(delegate {
				foreach (VolumeViewModel vm in volumeViewModels) {
					SaveReservedSpaceInternal(vm);
				}

			});
		}

		/// <summary>
		/// Takes no lock. Only the system part of the settings, from GetSystemAppSettings, is sent.
		/// </summary>
		public void SaveAppSettingsSystem() {
			CultureInfo originalCulture = Thread.CurrentThread.CurrentUICulture;	// To invoke methods in BCWipe.dll
			try {
				Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);                    // To change it in BCWipe
				AppSettings savedAppSettings = (AppSettings)AppSettingsViewModel;
				Model.SendEventAppSettingsSystemSave(ViewModelId, savedAppSettings.GetSystemAppSettings());
				// Clearing the cached system settings means the model no longer holds the pre-save
				// copy.
				Model.AppSettingsSystem = null; // Force refresh
			}
			catch (Exception exception) {
				DebugLogger.Instance.Log(exception);
				RaiseViewActionNeeded(new ViewActionEventArgs(new ViewMessage(string.Format(DisplayString.ErrorActionCouldNotBeProcessed, DisplayString.Save), ViewMessage.MessageKind.Error),
						ViewBehavior.ShowMessage));
			}
			finally {
				RaisePropertyChanged("OperationInProgress");
				Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(originalCulture);
			}
		}

		public void SaveAppSettingsUser() {
			CultureInfo originalCulture = Thread.CurrentThread.CurrentUICulture;    // To invoke methods in BCWipe.dll
			try {
				Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);            // To change it in BCWipe
				AppSettings savedAppSettings = (AppSettings)AppSettingsViewModel;
				Model.SendEventAppSettingsUserSave(ViewModelId, savedAppSettings.GetUserAppSettings());
				// If the system settings are null, for example right after SaveAppSettingsSystem,
				// a default AppSettings is put in place before the user cache is cleared. Calling
				// the system save and then the user save leaves AppSettingsSystem as a new default
				// instance and AppSettingsUser null.
				if (Model.AppSettingsSystem == null) {
					Model.AppSettingsSystem = new AppSettings();
				}
				Model.AppSettingsUser = null; // Force refresh
			}
			catch (Exception exception) {
				DebugLogger.Instance.Log(exception);
				RaiseViewActionNeeded(new ViewActionEventArgs(new ViewMessage(string.Format(DisplayString.ErrorActionCouldNotBeProcessed, DisplayString.Save), ViewMessage.MessageKind.Error),
						ViewBehavior.ShowMessage));
			}
			finally {
				RaisePropertyChanged("OperationInProgress");
				Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(originalCulture);
			}
		}

		/// <summary>
		/// Linear search by exact Path equality. Only the first match is updated before returning.
		/// If nothing matches, nothing changes.
		/// </summary>
		public void UpdateModelVolumeReservedSpaceThresholdFrom(VolumeViewModel volumeViewModel) {
			foreach (Model.DAL.Volume volume in Model.ComputerState.Volumes) {
				if (volume.Path == volumeViewModel.Path) {
					if (volumeViewModel.IsReservedSpaceDisabled) {
						// A disabled reserved space is stored as -1. Otherwise the megabyte value
						// times ByteUtils.BytesInMegabyte is cast to long, which drops any
						// fractional byte.
						volume.ThresholdSize = -1;
					}
					else {
						volume.ThresholdSize = (long)(volumeViewModel.ThresholdSizeMb * ByteUtils.BytesInMegabyte);
					}
					return;
				}
			}
		}
		#region Commands

		/// <summary>
		/// The command properties are get-only, so they can only be assigned in a constructor or
		/// initializer. Two RelayCommand types from different libraries are used side by side.
		/// </summary>
		public GalaSoft.MvvmLight.CommandWpf.RelayCommand CommandEnterLicense { get; }

		public GalaSoft.MvvmLight.CommandWpf.RelayCommand CommandRefresh { get; }

		public UserControls.RelayCommand CommandSaveSelectedTaskSet { get; }
		public UserControls.RelayCommand CommandViewTaskSet { get; }
		public UserControls.RelayCommand CommandCreateSelectedTaskSetCopy { get; }
		public UserControls.RelayCommand CommandStartSelectedTaskSet { get; }
		public UserControls.RelayCommand CommandStopSelectedTaskSet { get; }
		public UserControls.RelayCommand CommandViewLogSelectedTaskSet { get; }
		public UserControls.RelayCommand CommandDeleteSelectedTaskSet { get; }

		#endregion Commands



		#region Parsing VM changes and sending events to BCWipe - System partition / pagefile - related code


		/// <summary>
		/// Sends a CheckSystemRestore event for each affected mount point that matches a Volume's
		/// MountPoint. Unmatched mount points are skipped but stay in the returned list, which is
		/// the same instance as DrivesAffected. A null or empty list is returned without any event.
		/// </summary>
		public IList<string> RequestAffectedVolumesSystemRestoreState(TaskSetViewModel taskSetViewModel) {
			IList<string> affectedVolumes = taskSetViewModel.DrivesAffected;
			// Calls BCWipe library
			if (affectedVolumes != null && affectedVolumes.Count > 0) {
				// Check each volume for
				foreach (string volumeMountPoint in affectedVolumes) {
					// Matching uses string ==, an ordinal, case-sensitive comparison.
					Model.DAL.Volume volumeDal = Model.ComputerState.Volumes.FirstOrDefault(v => v.MountPoint == volumeMountPoint);
					if (volumeDal != null) {
						Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.CheckSystemRestore systemRestoreEvent = new Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.CheckSystemRestore(volumeMountPoint);
						Model.SendEventCheckSystemRestore(ViewModelId, systemRestoreEvent);
					}
				}
			}
			return affectedVolumes;
		}

		public virtual void SaveSelectedTaskSet(object parameter) {
			// When manual runs are prevented, the selected job view model is removed instead of
			// saved, so its edits are discarded.
			if (IsJcmManaged) {
				ApplyRegistryJcmFlags();
				if (IsJcmPreventedClientUIManualRun) {
					RaiseViewMessageNeededError(DisplayString.ErrorLocalUserWipingPreventedJcm);
					RemoveJobViewModel(SelectedTaskSetViewModel);
					return;
				}
			}

			CultureInfo originalCulture = Thread.CurrentThread.CurrentUICulture;  // To invoke methods in BCWipe.dll
			try {
				// SaveTaskSet saves and restores the culture again on its own. Its finally
				// restores null, and this outer finally then restores the original culture.
				Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);  // To change it in BCWipe
				SelectedJobViewModel.IsUserModified = true;
				SaveTaskSet(SelectedTaskSetViewModel);
			}
			catch (Exception exception) {
				DebugLogger.Instance.Log(exception);
				RaiseViewActionNeeded(new ViewActionEventArgs(new ViewMessage(string.Format(DisplayString.ErrorActionCouldNotBeProcessed, DisplayString.Save), ViewMessage.MessageKind.Error),
						ViewBehavior.ShowMessage));
			}
			finally {
				RaisePropertyChanged("OperationInProgress");
				Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(originalCulture);
			}
		}

		public virtual bool CanSaveSelectedTaskSet(object parameter) {
			// The parameter is treated as the list of selected items. Null or exactly one item
			// passes, and two selected items disable Save. Saving also requires an editable,
			// user-modified task set of the current user that is not Started.
			if (IsLicenseValid && SelectedJobViewModel != null && (parameter == null || ((IList)parameter).Count == 1)) {
				if (SelectedJobViewModel.IsOfCurrentUser && SelectedJobViewModel.IsEditable && SelectedJobViewModel.IsUserModified) {
					if (SelectedJobViewModel is TaskSetViewModel taskSetViewModel) {
						return taskSetViewModel.Status != TaskSetStatus.Started;
					}
				}
			}
			return false;
		}

		public void DeleteSelectedTaskSets(object p) {
			// Only a RelayCommandParameter whose Data is an IList is acted on. Each item is cast
			// to TaskSetViewModel while its Id is collected.
			if (p is RelayCommandParameter parameter && SelectedJobViewModel != null && parameter.Data != null) {
				if (parameter.Data is IList selectedItems) {
					int i = 0;
					// Ids are copied into an array first, so the sends do not depend on the
					// selection list while it may change.
					long[] selectedIds = new long[selectedItems.Count];
					foreach (TaskSetViewModel item in selectedItems) {
						selectedIds[i++] = item.Id;
					}
					CultureInfo originalCulture = Thread.CurrentThread.CurrentUICulture;  // To invoke methods in BCWipe.dll
					try {
						Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);  // To change it in BCWipe
						foreach (long id in selectedIds) {
							// Deletes are sent one by one with 100 ms between them, so three
							// selected sets take at least 300 ms. The try wraps the loop, so the
							// first failure is logged without a message and stops the remaining
							// deletes.
							Model.SendDeleteTaskSet(ViewModelId, id);
							System.Threading.Thread.Sleep(100);
						}
					}
					catch (Exception exception) {
						DebugLogger.Instance.Log(exception);
					}
					finally {
						Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(originalCulture);
						RaisePropertyChanged("OperationInProgress");
					}
				}
			}
		}

		public bool CanDeleteSelectedTaskSet(object parameter) {
			// Checks only SelectedJobViewModel, not every selected item. A job that is not a
			// TaskSetViewModel, or one that is Started or Paused, cannot be deleted.
			if (IsLicenseValid && SelectedJobViewModel != null && SelectedJobViewModel.IsOfCurrentUser && SelectedJobViewModel.IsDeletable) {
				TaskSetViewModel taskSetViewModel = SelectedJobViewModel as TaskSetViewModel;
				return (taskSetViewModel != null && taskSetViewModel.Status != TaskSetStatus.Started &&
						taskSetViewModel.Status != TaskSetStatus.Paused);
			}
			return false;
		}

		public bool CanViewTaskSet(object parameter) {
			if (IsLicenseValid && SelectedJobViewModel != null && SelectedJobViewModel.IsNotEmpty && SelectedJobViewModel.IsViewable && SelectedJobViewModel is TaskSetViewModel taskSetViewModel) {
				// The selected set must also still be present in JobViewModels by Id.
				return JobViewModels.FirstOrDefault(delegate (JobViewModel tsvm) { return tsvm.Id == taskSetViewModel.Id; }) != null;
			}
			return false;
		}

		public void CreateSelectedTaskSetCopy(object parameter) {
			if (SelectedJobViewModel != null) {
				// The clone gets a fresh Id from the current user and a display name with a
				// suffix; "Weekly" becomes "Weekly - " followed by DisplayString.Copy. No culture
				// swap happens here.
				TaskSet copyTaskSet = ((TaskSet)SelectedTaskSetViewModel).Clone();
				copyTaskSet.Id = Model.ComputerState.CurrentUser.GetNewTaskSetId();
				copyTaskSet.DisplayName = copyTaskSet.DisplayName + " - " + DisplayString.Copy;
				DebugLogger.Instance.Try(delegate {
					Model.Lock(delegate {
						Model.SendSaveTaskSet(ViewModelId, copyTaskSet);
					});
				},null, delegate () {
					RaisePropertyChanged("OperationInProgress");
				});
			}
		}

		public bool CanCreateSelectedTaskSetCopy(object parameter) {
			if (IsLicenseValid && SelectedJobViewModel != null && SelectedJobViewModel.IsNotEmpty && (parameter == null || ((IList)parameter).Count == 1)) {
				if (SelectedJobViewModel.IsOfCurrentUser) {
					if (SelectedJobViewModel is TaskSetViewModel taskSetViewModel) {
						// Copying is refused when any turned-on task is of type
						// PhysicalDiskVolumes, or when the set is Started or Paused.
						return !taskSetViewModel.Tasks.Any(delegate (ITaskViewModel task) { return task.IsTurnedOn && task.TaskType == BCWipe.Model.DAL.Tasks.Task.TaskType.PhysicalDiskVolumes; }) &&
								taskSetViewModel.Status != TaskSetStatus.Started && taskSetViewModel.Status != TaskSetStatus.Paused;
					}
				}
			}
			return false;
		}

		public void StartTaskSet(long taskSetId) {
			// If no job has this Id, or the job is not a TaskSetViewModel, taskSetVM is null. The
			// start event is still sent, but no status is touched.
			TaskSetViewModel taskSetVM = JobViewModels.FirstOrDefault(vm => vm.Id == taskSetId) as TaskSetViewModel;
			if (IsJcmManaged) {
				ApplyRegistryJcmFlags();
				if (IsJcmPreventedClientUIManualRun) {
					RaiseViewMessageNeededError(DisplayString.ErrorLocalUserWipingPreventedJcm);
					return;
				}
			}
			// Completion flags are cleared before the start, and the status is reset to NoStatus
			// before the send so earlier statuses are not shown.
			taskSetVM?.ClearAllIsComplete();
			DebugLogger.Instance.Try(delegate {
				// Don't show NF_Interrupted and such statuses, which are not needed at the moment
				if (taskSetVM != null) {
					taskSetVM.Status = TaskSetStatus.NoStatus;
					taskSetVM.RaisePropertyChanged("Status");
				}
				Model.SendEventStartTaskSet(ViewModelId, taskSetId);
				if (taskSetVM != null) {
					UpdateTaskSetsCollectionView();
				}
			}, delegate (Exception ex) {
				// On failure the status becomes Error. This handler returns true, like the
				// non-security branch of the other handlers in this class.
				if (taskSetVM != null) {
					taskSetVM.Status = TaskSetStatus.Error;
				}
				return true;
			}, delegate () {
				RaisePropertyChanged("OperationInProgress");
			});
			// Raised after the Try whatever the outcome, so either NoStatus or Error reaches the
			// view.
			taskSetVM?.RaisePropertyChanged("StatusDisplay");
		}

		/// <summary>
		/// View-initiated command.
		/// </summary>
		/// <param name="notUsedParameter">Not used.</param>
		public void StartSelectedTaskSet(object notUsedParameter) {
			if (SelectedJobViewModel != null) {
				StartTaskSet(SelectedJobViewModel.Id);
			}
		}

		public bool CanStartSelectedTaskSet(object parameter) {
			// A set with unsaved user edits cannot be started and must be saved first. IsStartable
			// decides the rest.
			if (IsLicenseValid && SelectedJobViewModel != null && SelectedJobViewModel.IsOfCurrentUser && !SelectedJobViewModel.IsUserModified && (parameter == null || ((IList)parameter).Count == 1)) {
				return SelectedJobViewModel.IsStartable;
			}
			return false;
		}

		public void StopSelectedTaskSet(object parameter) {
			if (SelectedJobViewModel != null) {
				if (IsJcmManaged) {
					ApplyRegistryJcmFlags();
					if (IsJcmPreventedClientUIManualRun) {
						RaiseViewMessageNeededError(DisplayString.ErrorLocalUserWipingPreventedJcm);
						return;
					}
				}
				CultureInfo originalCulture = Thread.CurrentThread.CurrentUICulture;  // To invoke methods in BCWipe.dll
				try {
					Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);  // To change it in BCWipe
					// The stop is sent only if the current user owns a task set with this Id;
					// otherwise nothing happens. The return inside try still runs the finally
					// block.
					if (Model.ComputerState.CurrentUser.GetTaskSet(SelectedJobViewModel.Id) != null) {
						SelectedTaskSetViewModel.Status = TaskSetStatus.NoStatus;
						SelectedJobViewModel.RaisePropertyChanged("Status");
						SelectedJobViewModel.RaisePropertyChanged("StatusDisplay");
						Model.SendEventStopTaskSet(ViewModelId, SelectedJobViewModel.Id);
						return;
					}
				}
				catch (Exception exception) {
					// A failure marks the selected set as Error and is only logged, with no
					// message to the user.
					SelectedTaskSetViewModel.Status = TaskSetStatus.Error;
					DebugLogger.Instance.Log(exception);
				}
				finally {
					RaisePropertyChanged("OperationInProgress");
					Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(originalCulture);
				}
			}
		}

		public bool CanStopSelectedTaskSet(object parameter) {
			if (IsLicenseValid && SelectedJobViewModel != null && SelectedJobViewModel.IsOfCurrentUser && (parameter == null || ((IList)parameter).Count == 1)) {
				return SelectedJobViewModel.IsStoppable;
			}
			return false;
		}

		public void ViewLogSelectedTaskSet(object parameter) {
			if (SelectedJobViewModel != null) {
				// An empty or null log path shows a warning instead of opening a file.
				if (!string.IsNullOrEmpty(SelectedTaskSetViewModel.OptionsViewModel.LogFilePath)) {
					ApplicationInstanceManager.ViewLogFile(SelectedTaskSetViewModel.OptionsViewModel.LogFilePath);
					return;
				}
				RaiseViewMessageNeededWarning(DisplayString.ErrorLogFileNotDefined);
			}
		}

		public bool CanViewLogSelectedTaskSet(object parameter) {
			if (IsLicenseValid && SelectedJobViewModel != null && (parameter == null || ((IList)parameter).Count == 1)) {
				// Enabled only when logging is turned on and a log path is set, and at most one
				// item is selected.
				if (SelectedTaskSetViewModel.OptionsViewModel != null && SelectedTaskSetViewModel.OptionsViewModel.WriteLog) {
					return !string.IsNullOrEmpty(SelectedTaskSetViewModel.OptionsViewModel.LogFilePath);
				}
			}
			return false;
		}

		/// <summary>
		/// Get task sets by name
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public IList<TaskSetViewModel> GetTaskSetViewModelsByName(string name) {
			// Exact, case-sensitive name match. Every job is cast to TaskSetViewModel during the
			// loop. With no match the result is an empty list, not null.
			IList<TaskSetViewModel> foundTaskSets = new List<TaskSetViewModel>();
			foreach (TaskSetViewModel tsvm in JobViewModels) {
				if (tsvm.Name == name) {
					foundTaskSets.Add(tsvm);
				}
			}
			return foundTaskSets;
		}

		#endregion //Parsing VM changes and sending events to BCWipe - System partition / pagefile - related code

		#region Notifications

		/// <summary>
		/// Indicates if any unread notification is stored. Also main menu item bell is animated (currently implemented).
		/// Auto-saves when no registry exception. Must try-catch when binded !!
		/// Limitation: does not extend to 32bit BCWipe processess when writting (more than 1 item when single Sentinel instance)
		/// </summary>
		public bool IsAnyNotificationUnread {
			get {
				return _isAnyNotificationUnread;
			}
			set {
				// The field is set before the registry write, so it keeps the new value even if
				// the write fails. Only a SystemException of that exact type wrapping a
				// SecurityException is logged here and shown as a write error.
				_isAnyNotificationUnread = value;
				DebugLogger.Instance.Try(delegate {
					BCWipeRegistry.Notifications.WriteUnreadFlag(IsAnyNotificationUnread);
				}, exception => {
					if ((exception.GetType() == typeof(SystemException)) && (exception.InnerException != null) && (exception.InnerException.GetType() == typeof(System.Security.SecurityException))) {
						DebugLogger.Instance.Log(exception);
						RaiseViewMessageNeededError(DisplayString.ErrorRegistryFailedWrite);
						return false;
					}
					return true;
				});
			}
		}

		public ObservableCollection<NotificationViewModel> NotificationViewModels {
			get {
				return _notificationViewModels;
			}
			set {
				_notificationViewModels = value;
			}
		}

		private NotificationViewModel CreateCorruptedNotificationViewModel(Notification notification) {
			DebugLogger.Instance.Log("Creating error notification view model");
			// A record that could not be read keeps its Id and Date, gets the read-error text and
			// is given the fixed type argument -101.
			return new NotificationViewModel(notification.Id, notification.Date, DisplayString.ErrorReadNotification, -101);
		}

		public void UpdateViewModelsNotification() {
			try {
				// Reading happens before Clear, so if the read throws, the existing view models
				// stay in place.
				IList<Notification> notifications = BCWipeRegistry.Notifications.ReadAllSorted();
				NotificationViewModels.Clear();
				int i = 0;
				foreach (Notification notification in notifications) {
					if (notification.IsCorrupted) {
						NotificationViewModels.Add(CreateCorruptedNotificationViewModel(notification));
					}
					else {
						NotificationViewModel notificationViewModel = new NotificationViewModel(notification);
						// A saving-state type maps to Restore, a wiping type maps to Wipe, and any
						// other type maps to Undefined. Each entry then gets a command view model
						// built from its type.
						if (NotificationViewModel.IsTypePGStateSaving(notification.TypeId)) {
							notificationViewModel.DefaultCommandType = NotificationCommandType.Restore;
						}
						else {
							if (NotificationViewModel.IsTypeBCWipeWiping(notification.TypeId)) {
								notificationViewModel.DefaultCommandType = NotificationCommandType.Wipe;
							}
							else {
								notificationViewModel.DefaultCommandType = NotificationCommandType.Undefined;
							}
						}
						// Set always (no type can mean undefined)
						notificationViewModel.Command1ViewModel = new NotificationCommandViewModel((long)notification.TypeId, notificationViewModel, notificationViewModel.DefaultCommandType);
						NotificationViewModels.Add(notificationViewModel);
					}
					// Corrupted records count toward the cap too. With a cap of 10 and 15 records,
					// only the first 10 sorted records are shown.
					i++;
					if (i >= NotificationsMaxDisplayedCount) {
						break;
					}
				}
				// Update only when list of notification contains something read (otherwise fast refresh causes constantly querying and writing registry keys, which could obstruct BCWipe use)
				if (notifications.Count > 0) {
					DebugLogger.Instance.Try(delegate {
						// The field is assigned directly, bypassing the property setter, so
						// reading the flag never writes it back to the registry.
						_isAnyNotificationUnread = BCWipeRegistry.Notifications.ReadUnreadFlag();
					}, exception => {
						if ((exception.GetType() == typeof(SystemException)) && (exception.InnerException != null) && (exception.InnerException.GetType() == typeof(System.Security.SecurityException))) {
							// A security failure on reading shows a modal message box directly,
							// rather than going through the view-message event.
							System.Windows.MessageBox.Show(DisplayString.ErrorRegistryFailedRead, DisplayString.BCWipe, MessageBoxButton.OK, MessageBoxImage.Error);
							return false;
						}
						return true;
					});
				}
			}
			catch (Exception exception) {
				DebugLogger.Instance.Log(exception);
			}
		}

		public void ActivateNotificationRegistryRecord(Notification notification, bool active = true) {
			DebugLogger.Instance.Try(delegate {
				// The notification Id is passed as its string form. The active flag defaults to
				// true, and false is passed to deactivate the record.
				BCWipeRegistry.Notifications.Activate(string.Format("{0}", notification.Id), active);
			}, exception => {
				if ((exception.GetType() == typeof(SystemException)) && ((exception.InnerException != null) && (exception.InnerException.GetType() == typeof(System.Security.SecurityException)))) {
					RaiseViewMessageNeededError(DisplayString.ErrorRegistryFailedWrite);
					return false;
				}
				return true;
			});
		}

		#endregion Notifications

	}
}
