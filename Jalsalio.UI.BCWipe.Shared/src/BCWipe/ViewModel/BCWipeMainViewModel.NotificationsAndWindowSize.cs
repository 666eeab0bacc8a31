/*
 * Part of the main view model that links registry notification records with their view models,
 * saves and restores the main window bounds, builds progress text for service requests, and runs a
 * notification's default command. Registry calls are wrapped in DebugLogger.Instance.Try. Its
 * handler lambdas decide, by exception type, whether to show an error to the user, and their bool
 * result is handed back to Try. The window bounds methods read or write four values independently
 * and swap the thread UI culture around those registry calls. MarkNoNotificationsUnread and every
 * other caller of Lock share UILock through Multithreading.Lock.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Notifications;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Utils;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Task;
using Jalsalio.UI.BCWipe.Shared.Utils;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Utils.Exceptions;
using Jalsalio.UI.Windows;
using Jalsalio.UI.Windows.Diagnostics;
using static Jalsalio.UI.Windows.Request;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel
{
    public partial class BCWipeMainViewModel : BaseMainViewModel, IViewModel
    {
#pragma warning disable IDE1006 // Naming Styles

        /// <summary>
        /// Clears a notification's trigger in its registry record; failures are handled by the
        /// handler below instead of reaching the caller directly.
        /// </summary>
        public void TriggerOffNotificationRegistryRecord(Notification notification)
        {
            DebugLogger.Instance.Try(() =>
            {
                BCWipeRegistry.Notifications.TriggerOff(notification);
            }, ex =>
            {
                // Only an exception whose type is exactly SystemException, not a subclass,
                // wrapping exactly a SecurityException shows the registry write error; that branch
                // returns false to Try, and every other exception returns true.
                if (ex.GetType() == typeof(SystemException) && ex.InnerException != null && ex.InnerException.GetType() == typeof(SecurityException))
                {
                    RaiseViewMessageNeededError(DisplayString.ErrorRegistryFailedWrite);
                    return false;
                }

                return true;
            }, logLevel: DebugLogger.LogLevel.Notification);
        }

        /// <summary>
        /// Looks up the view model by Id and, if found, converts it to a Notification and asks the
        /// model to set its trigger state to off on behalf of this view model; an unknown id does
        /// nothing.
        /// </summary>
        public void SaveNotificationTriggerOff(string notificationId)
        {
            var notification = NotificationViewModels.FirstOrDefault(nvm => nvm.Id == notificationId);

            if (notification != null)
            {
                var n = (Notification)notification;

                Model.SendEventSetNotificationTriggerState(ViewModelId, n, false);
            }
        }

        /// <summary>
        /// Removes a notification from the registry and then from NotificationViewModels. The list
        /// entry is kept only when the registry delete fails with something other than
        /// ArgumentException; an ArgumentException still counts as deleted, so the entry is
        /// removed. An unknown id does nothing.
        /// </summary>
        public void DeleteNotificationViewModel(string id)
        {
            var notificationViewModel = NotificationViewModels.FirstOrDefault(nvm => nvm.Id == id);

            if (notificationViewModel != null)
            {
                var deletedFromRegistry = true;

                DebugLogger.Instance.Try(() =>
                {
                    BCWipeRegistry.Notifications.Delete((Notification)notificationViewModel);
                }, ex =>
                {
                    if (!(ex is ArgumentException))
                    {
                        deletedFromRegistry = false;
                    }

                    return true;
                }, logLevel: DebugLogger.LogLevel.Notification);

                if (deletedFromRegistry)
                {
                    NotificationViewModels.Remove(notificationViewModel);
                    RaisePropertyChanged(nameof(NotificationViewModels));
                }
            }
        }

        /// <summary>
        /// Reads the JCM flags from the registry and returns true only when the read and the
        /// property updates complete. Bit 0 of the value sets IsJcmPreventedClientUIManualRun: 5
        /// &amp; 1 = 1 gives true, 4 &amp; 1 = 0 gives false.
        /// </summary>
        public bool ApplyRegistryJcmFlags()
        {
            var success = false;

            DebugLogger.Instance.Try(() =>
            {
                int val = BCWipeRegistry.ReadJcmFlags();

                IsJcmPreventedClientUIManualRun = (val & 1) > 0;
                RaisePropertyChanged("IsClientManualRunPrevented");

                IsJcmRegistryInfoExisting = true;
                success = true;
            }, ex =>
            {
                // A CorruptInstallationException is logged as absent flags and leaves
                // IsJcmRegistryInfoExisting unchanged, while any other failure sets it false; in
                // both cases success stays false and the method returns false.
                if (ex is CorruptInstallationException)
                {
                    DebugLogger.Instance.Log("Registry JCM flags are absent", DebugLogger.LogLevel.Notification);
                    return false;
                }

                IsJcmRegistryInfoExisting = false;
                return true;
            }, logLevel: DebugLogger.LogLevel.Notification);

            return success;
        }

        /// <summary>
        /// Loads left, top, width and height from the registry, each in its own try, so an
        /// ArgumentException only leaves that one value as it was and logs it; other exception
        /// types are not caught here.
        /// </summary>
        public void RestoreWindowSizeSavedMain()
        {
            var culture = Thread.CurrentThread.CurrentUICulture;
            // The thread UI culture is swapped out for the registry reads and put back in the
            // finally that closes the height read.
            Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);

            try
            {
                Left = BCWipeRegistry.ReadWindowMainPositionLeft();
                RaisePropertyChanged(nameof(Left));
            }
            catch (ArgumentException ex)
            {
                DebugLogger.Instance.Log(ex, false, DebugLogger.LogLevel.Notification);
            }

            try
            {
                Top = BCWipeRegistry.ReadWindowMainPositionTop();
                RaisePropertyChanged(nameof(Top));
            }
            catch (ArgumentException ex)
            {
                DebugLogger.Instance.Log(ex, false, DebugLogger.LogLevel.Notification);
            }

            try
            {
                Width = BCWipeRegistry.ReadWindowMainPositionWidth();
                RaisePropertyChanged(nameof(Width));
            }
            catch (ArgumentException ex)
            {
                DebugLogger.Instance.Log(ex, false, DebugLogger.LogLevel.Notification);
            }

            try
            {
                Height = BCWipeRegistry.ReadWindowMainPositionHeight();
                RaisePropertyChanged(nameof(Height));
            }
            catch (ArgumentException ex)
            {
                DebugLogger.Instance.Log(ex, false, DebugLogger.LogLevel.Notification);
            }
            finally
            {
                Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(culture);
            }
        }

        /// <summary>
        /// Writes the four bounds to the registry; each attempt catches every exception and logs
        /// its message, so a failed left write does not stop top, width or height from being
        /// written.
        /// </summary>
        public void SaveWindowSizeMain(int left, int top, int width, int height)
        {
            var culture = Thread.CurrentThread.CurrentUICulture;
            Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);

            try
            {
                BCWipeRegistry.WriteWindowMainPositionLeft(left);
            }
            catch (Exception ex)
            {
                DebugLogger.Instance.Log("Failed to save main window left registry value. " + ex.Message, DebugLogger.LogLevel.Notification);
            }

            try
            {
                BCWipeRegistry.WriteWindowMainPositionTop(top);
            }
            catch (Exception ex)
            {
                DebugLogger.Instance.Log("Failed to save main window top registry value. " + ex.Message, DebugLogger.LogLevel.Notification);
            }

            try
            {
                BCWipeRegistry.WriteWindowMainPositionWidth(width);
            }
            catch (Exception ex)
            {
                DebugLogger.Instance.Log("Failed to save main window width registry value. " + ex.Message, DebugLogger.LogLevel.Notification);
            }

            try
            {
                BCWipeRegistry.WriteWindowMainPositionHeight(height);
            }
            catch (Exception ex)
            {
                DebugLogger.Instance.Log("Failed to save main window height registry value. " + ex.Message, DebugLogger.LogLevel.Notification);
            }
            finally
            {
                Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(culture);
            }
        }

        /// <summary>
        /// Maps an action and entity type to the progress text shown while a request runs. Each
        /// case returns for specific entity types and breaks otherwise, so any unlisted pair, or an
        /// action without a case, falls through to the generic in-progress text with an ellipsis.
        /// For example, Deleting with TaskSet and name "Nightly" gives
        /// string.Format(DeletingEntity, TaskSet, "Nightly").
        /// </summary>
        public string GetOperationString(BCWipeRequest.Action action, BCWipeRequest.EntityType entityType, string entityName)
        {
            switch (action)
            {
                case BCWipeRequest.Action.Calculating:
                    if (entityType == BCWipeRequest.EntityType.EstimatedTime)
                    {
                        return DisplayString.CalculatingEstimatedTime;
                    }

                    if (entityType == BCWipeRequest.EntityType.TaskNextExecutionTime)
                    {
                        return DisplayString.CalculatingTaskNextExecutionTime;
                    }

                    break;

                case BCWipeRequest.Action.Deleting:
                    if (entityType == BCWipeRequest.EntityType.TaskSet)
                    {
                        return string.Format(DisplayString.DeletingEntity, DisplayString.TaskSet, entityName);
                    }

                    break;

                case BCWipeRequest.Action.Requesting:
                    if (entityType == BCWipeRequest.EntityType.ComputerState)
                    {
                        return DisplayString.Requesting + " " + DisplayString.ComputerState;
                    }

                    if (entityType == BCWipeRequest.EntityType.WipingSchemes)
                    {
                        return DisplayString.Requesting + " " + DisplayString.WipingSchemes;
                    }

                    break;

                case BCWipeRequest.Action.Retrieving:
                    if (entityType == BCWipeRequest.EntityType.ComputerState)
                    {
                        return DisplayString.Requesting + " " + DisplayString.ComputerState;
                    }

                    if (entityType == BCWipeRequest.EntityType.ApplicationSettings)
                    {
                        return DisplayString.RetrievingApplicationSettings;
                    }

                    break;

                case BCWipeRequest.Action.Saving:
                    if (entityType == BCWipeRequest.EntityType.ApplicationSettings)
                    {
                        return DisplayString.SavingApplicationSettings;
                    }

                    if (entityType == BCWipeRequest.EntityType.ReservedSpace)
                    {
                        return DisplayString.SavingVolumesReservedSpace;
                    }

                    if (entityType == BCWipeRequest.EntityType.SwapFileEncryption)
                    {
                        return DisplayString.SavingSwapFileEncryption;
                    }

                    if (entityType == BCWipeRequest.EntityType.TaskSet)
                    {
                        return string.Format(DisplayString.SavingEntity, DisplayString.TaskSet, entityName);
                    }

                    if (entityType == BCWipeRequest.EntityType.TransparentWiping)
                    {
                        return DisplayString.SavingTransparentWiping;
                    }

                    if (entityType == BCWipeRequest.EntityType.Notification)
                    {
                        // Unlike the TaskSet cases, entityName is ignored here: the notification
                        // caption goes through UncapitalizeStart and string.Empty fills the name
                        // slot of the format.
                        return string.Format(DisplayString.SavingEntity, DisplayString.Notification.UncapitalizeStart(), string.Empty);
                    }

                    break;

                case BCWipeRequest.Action.Searching:
                    if (entityType == BCWipeRequest.EntityType.RegistryForHistory)
                    {
                        return DisplayString.SearchingRegistryForHistory;
                    }

                    break;
                case BCWipeRequest.Action.Starting:
                    if (entityType == BCWipeRequest.EntityType.TaskSet)
                    {
                        return string.Format(DisplayString.StartingEntity, DisplayString.TaskSet, entityName);
                    }

                    break;
                case BCWipeRequest.Action.Stopping:
                    if (entityType == BCWipeRequest.EntityType.TaskSet)
                    {
                        return string.Format(DisplayString.StoppingEntity, DisplayString.TaskSet, entityName);
                    }

                    break;
            }

            return DisplayString.InProgress + "…";
        }

        /// <summary>
        /// Converts the Action and EntityType of an Information record to the request enums by
        /// cast; a value that matches no case gets the generic in-progress text.
        /// </summary>
        public string GetOperationString(Information info)
        {
            return GetOperationString((BCWipeRequest.Action)info.Action, (BCWipeRequest.EntityType)info.EntityType, info.EntityName);
        }

        /// <summary>
        /// Runs the default action for a notification and returns it when the action was started or
        /// processed, or null when it failed. Two paths exist: when IsOfTypePGStateSaving is true
        /// and the trigger is StateIsChanged, a restore is started; when IsOfTypeBCWipeWiping is
        /// true and the trigger is one of five listed triggers, a task set is built and saved.
        /// Every other type or trigger throws ArgumentException after setting the thread UI culture
        /// to invariant, which is left that way.
        /// </summary>
        public NotificationViewModel ExecuteNotificationDefaultCommand(NotificationViewModel notificationViewModel, bool skipRemoveAfterWiping = false)
        {
            if (notificationViewModel.IsOfTypePGStateSaving)
            {
                if (notificationViewModel.TriggerType == NotificationTriggerType.StateIsChanged)
                {
                    var started = false;

                    DebugLogger.Instance.Try(() =>
                    {
                        started = ApplicationInstanceManager.StartRestoreRecentPrivacy(notificationViewModel.Id, false, true);
                    }, ex =>
                    {
                        // A SoftwareException's message is shown to the user; any exception leaves
                        // started false, so null is returned.
                        if (ex is SoftwareException ex1)
                        {
                            RaiseViewMessageNeededError(ex1.Message);
                        }

                        return true;
                    }, logLevel: DebugLogger.LogLevel.Notification);

                    return started ? notificationViewModel : null;
                }

                Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
                throw new ArgumentException($"Unexpected notification trigger - {notificationViewModel.TriggerType}", "notificationViewModel.TriggerId");
            }

            if (notificationViewModel.IsOfTypeBCWipeWiping)
            {
                if (notificationViewModel.TriggerType == NotificationTriggerType.SizeExceeds ||
                    notificationViewModel.TriggerType == NotificationTriggerType.StopProcessMonitor ||
                    notificationViewModel.TriggerType == NotificationTriggerType.FreeSpaceSizeLessThan ||
                    notificationViewModel.TriggerType == NotificationTriggerType.WipedDataSizeExceeds ||
                    notificationViewModel.TriggerType == NotificationTriggerType.StartTaskBySchedule)
                {
                    // The task set id is required because it becomes the Id of the task set built
                    // below.
                    if (notificationViewModel.TaskSetId == null)
                    {
                        Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
                        throw new ArgumentException("Notification task set id is not specified", "notificationViewModel.TaskId");
                    }

                    var processingSucceeded = false;

                    DebugLogger.Instance.Try(() =>
                    {
                        // Builds the task set from the notification's history shortcut; the action
                        // type is passed only when IsOfActionTypeByLogoff is true, otherwise null.
                        var historyShortcutViewModel = notificationViewModel.CreateHistoryShortcutViewModel();

                        var taskSetViewModel = historyShortcutViewModel.CreateNotificationDefaultCommandTaskSetViewModel(
                            notificationViewModel.Type,
                            notificationViewModel.ElementId,
                            notificationViewModel.IsOfActionTypeByLogoff ? (NotificationActionType?)notificationViewModel.ActionType : null
                        );

                        // A null task set means there is nothing to run: it is logged and counted
                        // as success, so the notification is returned without anything being
                        // saved.
                        if (taskSetViewModel == null)
                        {
                            DebugLogger.Instance.Log("Notification specified or current BCWipe app settings configuration resulted in empty task set, command was not executed", DebugLogger.LogLevel.Notification);
                            processingSucceeded = true;
                            return;
                        }

                        taskSetViewModel.Id = (long)notificationViewModel.TaskSetId;
                        // With skipRemoveAfterWiping left at its default of false, the schedule
                        // gets RemoveAfterWiping set to true.
                        taskSetViewModel.ScheduleViewModel.RemoveAfterWiping = !skipRemoveAfterWiping;

                        // If a TaskSetViewModel with this Id already exists in JobViewModels, only
                        // that one is flagged as modified and the new one is not added. Otherwise
                        // the new one gets a fresh ViewModelId and is added to ViewModels and
                        // JobViewModels on the UI thread; Invoke waits for the add to finish
                        // before the view is rebuilt.
                        var viewModelMatching = JobViewModels.FirstOrDefault(vm => vm.Id == taskSetViewModel.Id);

                        if (viewModelMatching is TaskSetViewModel tsvm)
                        {
                            tsvm.IsUserModified = true;
                            tsvm.RaisePropertyChanged(nameof(tsvm.IsUserModified));
                            tsvm.RaisePropertyChanged("TaskSetViewModels");
                            tsvm.RaisePropertyChanged(nameof(TaskSetViewModelsView));
                        }
                        else
                        {
                            taskSetViewModel.ViewModelId = GetNewViewModelId();

                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                ViewModels.Add(taskSetViewModel);
                                JobViewModels.Add(taskSetViewModel);
                            }));
                        }

                        ReinitTaskSetViewModelsView();
                        TaskSetViewModelsView.Refresh();

                        taskSetViewModel.IsUserModified = true;
                        taskSetViewModel.RaisePropertyChanged(nameof(taskSetViewModel.IsUserModified));
                        taskSetViewModel.RaisePropertyChanged("TaskSetViewModels");
                        taskSetViewModel.RaisePropertyChanged(nameof(TaskSetViewModelsView));
                        taskSetViewModel.ScheduleViewModel.RaisePropertyChanged(nameof(taskSetViewModel.ScheduleViewModel.IsInPast));
                        // Makes WPF re-query CanExecute on commands so bound controls reflect the
                        // modified task set.
                        CommandManager.InvalidateRequerySuggested();

                        // The object saved is always the newly built task set, even when a
                        // matching one already existed; its log file path is then copied to the
                        // notification.
                        SaveTaskSet(taskSetViewModel);

                        notificationViewModel.LogFilePath = taskSetViewModel.OptionsViewModel.LogFilePath;
                        processingSucceeded = true;
                    }, ex =>
                    {
                        // Any failure in the wiping path shows the start-wiping error, logs the
                        // exception and leaves processingSucceeded false, so null is returned.
                        RaiseViewMessageNeededError(DisplayString.ErrorStartWiping);
                        DebugLogger.Instance.Log(ex, true, DebugLogger.LogLevel.Notification);
                        return false;
                    }, logLevel: DebugLogger.LogLevel.Notification);

                    return processingSucceeded ? notificationViewModel : null;
                }

                Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
                throw new ArgumentException($"Unexpected notification trigger - {notificationViewModel.TriggerType}", "notificationViewModel.TriggerId");
            }

            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
            throw new ArgumentException($"Unexpected notification type - {notificationViewModel.Type}", "notificationViewModel.TypeId");
        }

        /// <summary>
        /// Returns at once. A background task waits two seconds and then, under the UI lock, calls
        /// Activate(id, false) in the registry for every notification whose state is TaskStarted or
        /// TaskFinished.
        /// </summary>
        public void MarkNoNotificationsUnread()
        {
            new System.Threading.Tasks.Task(() =>
            {
                Thread.Sleep(2000);

                Lock(() =>
                {
                    DebugLogger.Instance.Try(() =>
                    {
                        foreach (var notification in NotificationViewModels)
                        {
                            if (notification.State == NotificationState.TaskStarted || notification.State == NotificationState.TaskFinished)
                            {
                                BCWipeRegistry.Notifications.Activate(notification.Id, false);
                            }
                        }
                    }, level: DebugLogger.LogLevel.Notification);

                    // The unread flag is cleared through BeginInvoke at ApplicationIdle priority,
                    // so it is set on the UI thread after higher-priority pending work has run.
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                    {
                        IsAnyNotificationUnread = false;
                        RaisePropertyChanged(nameof(IsAnyNotificationUnread));
                    }));
                });
            }).Start();
        }

        /// <summary>
        /// Returns the first notification tied to the given task set whose state is TriggerOn or
        /// TaskFinishedCancelled, or null if there is none; a notification with no task set id
        /// never matches.
        /// </summary>
        public NotificationViewModel GetTaskSetStartNotificationViewModel(long taskSetId)
        {
            return NotificationViewModels.FirstOrDefault(notification
                => (notification.State == NotificationState.TriggerOn || notification.State == NotificationState.TaskFinishedCancelled)
                && notification.TaskSetId == taskSetId);
        }

        /// <summary>
        /// All callers of Lock, including MarkNoNotificationsUnread, serialize on the same UILock
        /// object through Multithreading.Lock.
        /// </summary>
        public override void Lock(Action action)
        {
            Multithreading.Lock(UILock, action, "BCWipe UI lock");
        }
    }
}
