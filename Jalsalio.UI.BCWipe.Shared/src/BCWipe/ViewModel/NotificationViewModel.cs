/*
 * Presents one notification in the notification list. It wraps either a stored Notification or a
 * NotificationInfo, and turns its type, trigger, action type and state into display text, icon
 * flags and button visibility. It can also be cast back to a Notification for storage. The State
 * setter drives the rest: each change re-raises the derived visibility and icon properties and may
 * mark the notification as succeeded. Static helpers do three jobs: they read the notification
 * list from the per-user registry key, collect ids of earlier active notifications of the same
 * kind, and build history shortcut trees from the current user's history task set on the WPF
 * dispatcher. Display strings and the main view model are resolved from SimpleIoc.Default, so both
 * must be registered before these members run.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Notifications;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Utils;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Notifications;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Shortcuts;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Volume;
using Jalsalio.UI.MVVM.Model.DAL;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.UserControls.ViewModel;
using Jalsalio.UI.UserControls.ViewModel.ListEntry;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows;
using Jalsalio.UI.Windows.Diagnostics;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel
{
    /// <summary>
    /// Implements IViewModel only in part: UpdateFrom, ApplyRecentValues, ProcessDalObject,
    /// RaisePropertiesChanged and Clone all throw NotSupportedException. Instances are therefore
    /// built by one of the constructors and changed afterwards through their properties.
    /// </summary>
    public class NotificationViewModel : Jalsalio.UI.MVVM.ViewModel.ViewModelBase, IViewModel
    {
        /// <summary>
        /// Path under HKEY_CURRENT_USER. ReadNotificationsFromRegistry checks for it in the 64-bit
        /// registry view and creates it when it is absent.
        /// </summary>
        private const string NotificationsRegistryKey = "Software\\Jalsalio\\BCWipe\\NotificationsAndEvents";
        /// <summary>
        /// TaskSetId value that marks a notification as corrupted. IsCorrupted compares against it,
        /// Text then shows the corrupted message, and the cast to Notification writes a null TaskId
        /// in its place.
        /// </summary>
        private const long CorruptedTaskResultsId = -101;
        private NotificationState _state;
        private NotificationActionType _ActionType;
        /// <summary>
        /// Resolved from the container on every access, not cached, so it always returns whatever
        /// instance is registered at that moment.
        /// </summary>
        public static BCWipeMainViewModel MainViewModel => SimpleIoc.Default.GetInstance<BCWipeMainViewModel>();
        /// <summary>
        /// The four wiping kinds share GetStateDisplayBCWipeWiping and the view-log button.
        /// PrivacyGuard is the only state-saving kind and takes GetStateDisplayPGStateSaving
        /// instead.
        /// </summary>
        public static bool IsTypeBCWipeWiping(NotificationTypeId Type)
            => Type is NotificationTypeId.JunkFiles or NotificationTypeId.BrowserHistory or NotificationTypeId.DirtyFreeSpace or NotificationTypeId.VolumesOnSsd;
        public static bool IsTypePGStateSaving(NotificationTypeId Type)
            => Type is NotificationTypeId.PrivacyGuard;
        /// <summary>
        /// Logoff action types count as both showing commands and showing notifications. While the
        /// trigger is on, they also make free-space and SSD subjects read as scheduled for logoff
        /// or shutdown.
        /// </summary>
        public static bool IsActionTypeByLogoff(NotificationActionType actionType)
            => actionType is NotificationActionType.WipeAtLogoffShutdown or NotificationActionType.WipeFreeSpaceAtLogoff;
        public ViewBindables ViewBindables { get; set; }
        public DisplayStringBCWipe8 DisplayString { get; set; }
        /// <summary>
        /// Kept as a string: the constructors format numeric ids into it, and the exception
        /// messages in the GetStateDisplay methods embed it.
        /// </summary>
        public string Id { get; set; } = "-1";
        public NotificationTypeId Type { get; set; }
        public NotificationTriggerType TriggerType { get; set; }
        /// <summary>
        /// Stays DateTime.MinValue when built from a NotificationInfo, since that constructor never
        /// assigns a date.
        /// </summary>
        public DateTime DateTime { get; set; } = DateTime.MinValue;
        public bool IsSucceeded { get; set; }
        /// <summary>
        /// Each assignment goes through the setter below, even from the constructors. Its side
        /// effects therefore depend on Type having been set first.
        /// </summary>
        public NotificationState State
        {
            get => _state;
            set
            {
                // For a wiping type, success is recorded when either the previous state was
                // TaskFinished or TaskFinishedTriggerOn, or the new state is TriggerOff. For
                // example, TaskFinished followed by TriggerOff sets IsSucceeded, so the subject
                // then reads as completed rather than needed. The test reads _state before it is
                // overwritten, so it sees the old state. It only ever sets true and never clears
                // the flag.
                if (IsOfTypeBCWipeWiping && (_state == NotificationState.TaskFinished || _state == NotificationState.TaskFinishedTriggerOn || value == NotificationState.TriggerOff))
                {
                    IsSucceeded = true;
                    RaisePropertyChanged(nameof(IsSucceeded));
                }
                _state = value;
                // Only change events are raised here. The dependent getters compute from the new
                // _state when the view reads them again.
                RaisePropertyChanged(nameof(IsStartButtonVisible));
                RaisePropertyChanged(nameof(IsViewButtonVisible));
                RaisePropertyChanged(nameof(IsViewLogButtonVisible));
                RaisePropertyChanged("IsDefaultCommandFinished");
                RaisePropertyChanged(nameof(IsIconInfo));
                RaisePropertyChanged(nameof(IsIconUnProcessed));
                RaisePropertyChanged(nameof(IsIconProcessed));
            }
        }
        /// <summary>
        /// Not assigned by any constructor or by AddDefaultCommands, so it stays null unless a
        /// caller sets it.
        /// </summary>
        public NotificationCommandViewModel Command1ViewModel { get; set; }
        public NotificationCommandViewModel Command2ViewModel { get; set; }
        /// <summary>
        /// Formatting is delegated to the display-string object, so the result follows its
        /// localization.
        /// </summary>
        public string DateTimeDisplay => DisplayString.GetDisplayDateTime(DateTime);
        public string LogFilePath { get; set; }
        /// <summary>
        /// Each trigger text is a composite format string. Text appends a period to it and fills
        /// the placeholders with the element id and/or the limit, depending on the type.
        /// </summary>
        public string TriggerIdJFDisplay => TriggerType switch
        {
            NotificationTriggerType.SizeExceeds => DisplayString.TriggerDisplayJFSizeExceeds,
            NotificationTriggerType.FreeSpaceSizeLessThan => DisplayString.TriggerDisplayJFFreeSpace,
            _ => DisplayString.TriggerDisplayJF,
        };
        public string TriggerIdBHDisplay => TriggerType switch
        {
            NotificationTriggerType.SizeExceeds => DisplayString.TriggerDisplayBHSizeExceeds,
            NotificationTriggerType.StopProcessMonitor => StringUtils.CapitalizeStart(DisplayString.TriggerDisplayBHStopProcessMonitor),
            _ => DisplayString.TriggerDisplayBH,
        };
        public string TriggerIdFSDisplay => TriggerType switch
        {
            NotificationTriggerType.SizeExceeds => DisplayString.TriggerDisplayFSNotWipedSizeExceeds,
            _ => DisplayString.TriggerDisplayFS,
        };
        public string TriggerIdPGDisplay => DisplayString.TriggerDisplayFS;
        /// <summary>
        /// The SSD trigger text depends on the trigger kind: a wiped-data size threshold, a
        /// schedule, or the general wording.
        /// </summary>
        public string TriggerIdSsdDisplay => TriggerType switch
        {
            NotificationTriggerType.WipedDataSizeExceeds => DisplayString.TriggerDisplaySsdSizeExceeds,
            NotificationTriggerType.StartTaskBySchedule => DisplayString.TriggerDisplaySsdSchedule,
            _ => DisplayString.TriggerDisplaySsd,
        };
        /// <summary>
        /// Read-only text shown for the notification: a trigger sentence and a state subject joined
        /// by one space, or the corrupted message alone.
        /// </summary>
        public string Text
        {
            get
            {
                string text = string.Empty;
                // A corrupted notification skips the type switch entirely, so even an unsupported
                // Type does not throw here.
                if (IsCorrupted)
                {
                    text = DisplayString.CorruptedNotification;
                }
                else
                {
                    string trigger = string.Empty;
                    string subject = string.Empty;
                    // A missing Limit is replaced by the DefinedValueIn text so the sentence still
                    // reads. With Limit 20 the placeholder receives "20".
                    double? limit = Limit;
                    // Both branches build the same trigger text. The difference between automatic
                    // and manual wording is decided again inside the two GetStateDisplay methods.
                    if (IsOfActionTypeAutomatic)
                    {
                        switch (Type)
                        {
                            case (NotificationTypeId.JunkFiles):
                                trigger = string.Format(TriggerIdJFDisplay + ".", limit.HasValue ? $"{limit.Value}" : DisplayString.DefinedValueIn);
                                subject = GetStateDisplayBCWipeWiping(State).Trim();
                                break;
                            case (NotificationTypeId.BrowserHistory):
                                // Placeholder 0 receives the element id and placeholder 1 the
                                // limit.
                                trigger = string.Format(TriggerIdBHDisplay + ".", ElementId, limit.HasValue ? $"{limit.Value}" : DisplayString.DefinedValueIn);
                                subject = GetStateDisplayBCWipeWiping(State).Trim();
                                break;
                            case (NotificationTypeId.DirtyFreeSpace):
                                // Only the first two characters of ElementId are passed, so
                                // "C:\Users" becomes "C:" and the sentence names the drive. Ids of
                                // two characters or fewer pass through unchanged.
                                trigger = string.Format(TriggerIdFSDisplay + ".", ElementId.Length > 2 ? ElementId.Substring(0, 2) : ElementId, limit.HasValue ? string.Format("{0}", limit.Value) : DisplayString.DefinedValueIn);
                                // Only free-space and SSD subjects pass the logoff flag, so only
                                // they can read as scheduled for logoff or shutdown while the
                                // trigger is on.
                                subject = GetStateDisplayBCWipeWiping(State, IsOfActionTypeByLogoff).Trim();
                                break;
                            case (NotificationTypeId.VolumesOnSsd):
                                // The SSD element id is turned into a disk-number label by
                                // VolumeViewModel before being formatted in.
                                trigger = string.Format(TriggerIdSsdDisplay + ".", VolumeViewModel.GetDiskNumberDisplay(ElementId), limit.HasValue ? $"{limit.Value}" : DisplayString.DefinedValueIn);
                                subject = GetStateDisplayBCWipeWiping(State, IsOfActionTypeByLogoff).Trim();
                                break;
                            case (NotificationTypeId.PrivacyGuard):
                                trigger = DisplayString.TriggerDisplayPG;
                                subject = GetStateDisplayPGStateSaving(State).Trim();
                                break;
                            // Any type outside these five makes reading Text throw
                            // ArgumentException, unless the notification is corrupted.
                            default:
                                throw new ArgumentException("Notification view model type id is not supported");
                        }
                    }
                    else
                    {
                        switch (Type)
                        {
                            case (NotificationTypeId.JunkFiles):
                                trigger = string.Format(TriggerIdJFDisplay + ".", limit.HasValue ? $"{limit.Value}" : DisplayString.DefinedValueIn);
                                subject = GetStateDisplayBCWipeWiping(State).Trim();
                                break;
                            case (NotificationTypeId.BrowserHistory):
                                trigger = string.Format(TriggerIdBHDisplay + ".", ElementId, limit.HasValue ? $"{limit.Value}" : DisplayString.DefinedValueIn);
                                subject = GetStateDisplayBCWipeWiping(State).Trim();
                                break;
                            case (NotificationTypeId.DirtyFreeSpace):
                                trigger = string.Format(TriggerIdFSDisplay + ".", ElementId.Length > 2 ? ElementId.Substring(0, 2) : ElementId, limit.HasValue ? string.Format("{0}", limit.Value) : DisplayString.DefinedValueIn);
                                subject = GetStateDisplayBCWipeWiping(State, IsOfActionTypeByLogoff).Trim();
                                break;
                            case (NotificationTypeId.VolumesOnSsd):
                                trigger = string.Format(TriggerIdSsdDisplay + ".", VolumeViewModel.GetDiskNumberDisplay(ElementId), limit.HasValue ? $"{limit.Value}" : DisplayString.DefinedValueIn);
                                subject = GetStateDisplayBCWipeWiping(State, IsOfActionTypeByLogoff).Trim();
                                break;
                            case (NotificationTypeId.PrivacyGuard):
                                trigger = DisplayString.TriggerDisplayPG;
                                subject = GetStateDisplayPGStateSaving(State).Trim();
                                break;
                            default:
                                throw new ArgumentException("Notification view model type id is not supported");
                        }
                    }

                    // Either part may be empty. A PrivacyGuard TaskFinished that did not succeed,
                    // for instance, gives an empty subject, and the text then ends in the joining
                    // space.
                    text = $"{trigger} {subject}";
                }
                return text;
            }
        }
        /// <summary>
        /// Maps a state to the restoration subject for PrivacyGuard; the automatic and manual
        /// branches differ only in the TriggerOn warning. A finished task that did not succeed, or
        /// TriggerOff without success, gives an empty subject. Any state not listed reads as in
        /// progress.
        /// </summary>
        private string GetStateDisplayPGStateSaving(NotificationState state)
        {
            // Rejects wiping types, whose subjects come from GetStateDisplayBCWipeWiping.
            if (!IsOfTypePGStateSaving)
                throw new InvalidOperationException($"Notification {Id} is not a Privacy Guard state saving notification");

            string text = string.Empty;
            if (IsOfActionTypeAutomatic)
            {
                if (state == NotificationState.TriggerOn)
                    text = DisplayString.WarningPrivacyGuardAuto;
                else if (state == NotificationState.TaskStarted)
                    text = DisplayString.RestorationIsInProgress;
                else if (state == NotificationState.Wipe)
                    text = DisplayString.RestorationIsInProgress;
                else if (state == NotificationState.TaskFinished && IsSucceeded)
                    text = DisplayString.RestorationCompleted;
                else if (state == NotificationState.TaskFinished && !IsSucceeded)
                    text = string.Empty;
                else if (state == NotificationState.TriggerOff)
                    text = IsSucceeded ? DisplayString.RestorationCompleted : string.Empty;
                else
                    text = DisplayString.RestorationIsInProgress;
            }
            else
            {
                if (state == NotificationState.TriggerOn)
                    text = DisplayString.WarningPrivacyGuard;
                else if (state == NotificationState.TaskStarted)
                    text = DisplayString.RestorationIsInProgress;
                else if (state == NotificationState.Wipe)
                    text = DisplayString.RestorationIsInProgress;
                else if (state == NotificationState.TaskFinished && IsSucceeded)
                    text = DisplayString.RestorationCompleted;
                else if (state == NotificationState.TaskFinished && !IsSucceeded)
                    text = string.Empty;
                else if (state == NotificationState.TriggerOff)
                    text = IsSucceeded ? DisplayString.RestorationCompleted : string.Empty;
                else
                    text = DisplayString.RestorationIsInProgress;
            }

            return text;
        }
        /// <summary>
        /// Maps a state to the wiping subject, taking the automatic or the manual warning set from
        /// ActionType. The optional flag only replaces the TriggerOn warning with the
        /// logoff/shutdown text; every other state ignores it.
        /// </summary>
        private string GetStateDisplayBCWipeWiping(NotificationState state, bool scheduledForLogoffShutdown = false)
        {
            if (!IsOfTypeBCWipeWiping)
                throw new InvalidOperationException($"Notification {Id} is not a BCWipe wiping notification");

            string text = string.Empty;
            if (IsOfActionTypeAutomatic)
            {
                if (state == NotificationState.TriggerOn)
                {
                    if (scheduledForLogoffShutdown)
                        text = DisplayString.WipingScheduledForLogoffShutdown;
                    else
                    {
                        switch (Type)
                        {
                            case NotificationTypeId.JunkFiles:
                                text = DisplayString.WarningJunkFilesAuto;
                                break;
                            case NotificationTypeId.BrowserHistory:
                                text = DisplayString.WarningBrowserHistoryAuto;
                                break;
                            case NotificationTypeId.DirtyFreeSpace:
                                text = DisplayString.WarningFreeSpaceAuto;
                                break;
                            case NotificationTypeId.VolumesOnSsd:
                                text = DisplayString.WarningVolumesOnSsdAuto;
                                break;
                            // The generic warning applies only to a type outside the four cases,
                            // which the guard at the top already excludes.
                            default:
                                text = DisplayString.WarningWipingAuto;
                                break;
                        }
                    }
                }
                else if (state == NotificationState.TaskStarted)
                {
                    // SSD volume notifications use the free-space wording for start and
                    // completion; every other wiping type uses the general wording.
                    if (Type == NotificationTypeId.VolumesOnSsd)
                        text = DisplayString.FreeSpaceWipingStarted;
                    else
                        text = DisplayString.WipingStarted;
                }
                else if (state == NotificationState.Wipe)
                    text = DisplayString.WipingIsInProgress;
                else if (state == NotificationState.TaskFinished)
                {
                    if (Type == NotificationTypeId.VolumesOnSsd)
                        text = DisplayString.FreeSpaceWipingCompleted;
                    else
                        text = DisplayString.WipingCompleted;
                }
                else if (state == NotificationState.TaskFinishedTriggerOn)
                {
                    // TaskFinishedTriggerOn means the task ran but the trigger condition still
                    // holds. For a FreeSpaceSizeLessThan trigger, advice to use other means is
                    // appended after ". ".
                    if (TriggerType == NotificationTriggerType.FreeSpaceSizeLessThan)
                        text = DisplayString.WipingHasNoEffect + ". " + DisplayString.UseAnotherMeansFreeSpace;
                    else
                        text = DisplayString.WipingHasNoEffect;
                }
                else if (state == NotificationState.TaskFinishedCancelled)
                    text = DisplayString.TaskCancelled;
                else if (state == NotificationState.TriggerOff)
                    text = IsSucceeded ? DisplayString.WipingCompleted : DisplayString.WipingNeeded;
                else
                    text = DisplayString.WipingIsInProgress;
            }
            else
            {
                if (state == NotificationState.TriggerOn)
                {
                    if (scheduledForLogoffShutdown)
                        text = DisplayString.WipingScheduledForLogoffShutdown;
                    else
                    {
                        switch (Type)
                        {
                            case NotificationTypeId.JunkFiles:
                                text = DisplayString.WarningJunkFiles;
                                break;
                            case NotificationTypeId.BrowserHistory:
                                text = DisplayString.WarningBrowserHistory;
                                break;
                            case NotificationTypeId.DirtyFreeSpace:
                                text = DisplayString.WarningFreeSpace;
                                break;
                            case NotificationTypeId.VolumesOnSsd:
                                text = DisplayString.WarningVolumesOnSsd;
                                break;
                            default:
                                text = DisplayString.WarningWiping;
                                break;
                        }
                    }
                }
                else if (state == NotificationState.TaskStarted)
                {
                    if (Type == NotificationTypeId.VolumesOnSsd)
                        text = DisplayString.FreeSpaceWipingStarted;
                    else
                        text = DisplayString.WipingStarted;
                }
                else if (state == NotificationState.Wipe)
                    text = DisplayString.WipingIsInProgress;
                else if (state == NotificationState.TaskFinished)
                {
                    if (Type == NotificationTypeId.VolumesOnSsd)
                        text = DisplayString.FreeSpaceWipingCompleted;
                    else
                        text = DisplayString.WipingCompleted;
                }
                else if (state == NotificationState.TaskFinishedTriggerOn)
                {
                    if (TriggerType == NotificationTriggerType.FreeSpaceSizeLessThan)
                        text = DisplayString.WipingHasNoEffect + ". " + DisplayString.UseAnotherMeansFreeSpace;
                    else
                        text = DisplayString.WipingHasNoEffect;
                }
                else if (state == NotificationState.TaskFinishedCancelled)
                    text = DisplayString.TaskCancelled;
                else if (state == NotificationState.TriggerOff)
                    text = IsSucceeded ? DisplayString.WipingCompleted : DisplayString.WipingNeeded;
                else
                    text = DisplayString.WipingIsInProgress;
            }

            return text;
        }
        /// <summary>
        /// Fixed value, independent of the notification's type or state.
        /// </summary>
        public string Argument => "ShowNotifications";
        public NotificationCommandType DefaultCommandType { get; set; }
        /// <summary>
        /// Wipe and Restore have their own labels; every other command type, Undefined included,
        /// shows the View label.
        /// </summary>
        public string DefaultCommandTypeDisplay => DefaultCommandType switch
        {
            NotificationCommandType.Wipe => DisplayString.Wipe,
            NotificationCommandType.Restore => DisplayString.Restore,
            _ => DisplayString.View,
        };
        public string Caption { get; set; } = string.Empty;
        public bool IsActive { get; set; } = true;
        public bool IsCommandEnabled { get; set; } = true;
        /// <summary>
        /// Null when the notification has no task; the third constructor leaves it null for the
        /// default taskId of -1.
        /// </summary>
        public long? TaskSetId { get; set; }
        public long ViewModelId { get; set; }
        public bool IsCorrupted => TaskSetId == CorruptedTaskResultsId;
        /// <summary>
        /// TriggerOff is not in this list, so a notification whose trigger has cleared is not
        /// counted as active.
        /// </summary>
        public bool IsOfStateActive => State is NotificationState.TriggerOn or NotificationState.TaskStarted or NotificationState.Wipe or NotificationState.TaskFinished or NotificationState.TaskFinishedTriggerOn or NotificationState.TaskFinishedCancelled;
        public bool IsTaskFinished => State is NotificationState.TaskFinished or NotificationState.TaskFinishedCancelled or NotificationState.TaskFinishedTriggerOn;
        public bool IsOfTypeBCWipeWiping => IsTypeBCWipeWiping(Type);
        public bool IsOfTypePGStateSaving => IsTypePGStateSaving(Type);
        public bool IsOfActionTypeByLogoff => IsActionTypeByLogoff(ActionType);
        /// <summary>
        /// Revert types count as automatic alongside the automatic wipe types, so PrivacyGuard
        /// notifications get the automatic wording for them.
        /// </summary>
        public bool IsOfActionTypeAutomatic => ActionType is NotificationActionType.AutomaticallyWipe or NotificationActionType.NotifyMeAndAutomaticallyWipe or NotificationActionType.Revert or NotificationActionType.RevertAndNotifyMe;
        /// <summary>
        /// Corruption suppresses this icon and forces the info icon in its place.
        /// </summary>
        public bool IsIconUnProcessed => (State == NotificationState.TriggerOn || State == NotificationState.TaskFinishedCancelled) && !IsCorrupted;
        public bool IsIconInfo => State == NotificationState.TaskStarted || State == NotificationState.Wipe || State == NotificationState.TriggerOff || IsCorrupted;
        /// <summary>
        /// A finished task that did not succeed gets none of the three icons. Unprocessed needs
        /// TriggerOn or a cancelled task, and info needs a running state, TriggerOff or corruption.
        /// </summary>
        public bool IsIconProcessed
        {
            get
            {
                if (State == NotificationState.TaskFinished || State == NotificationState.TaskFinishedTriggerOn)
                {
                    if (IsSucceeded)
                        return !IsCorrupted;
                }

                return false;
            }
        }
        /// <summary>
        /// The button is shown only for an active notification, and only when the action type shows
        /// notifications. For TriggerOn the action type must also show commands; a cancelled task
        /// needs no such check. For example, an AutomaticallyWipe notification that was cancelled
        /// keeps the button hidden, because that action type does not show notifications.
        /// </summary>
        public bool IsStartButtonVisible
        {
            get
            {
                if (IsActive)
                {
                    if ((State == NotificationState.TriggerOn && IsOfActionTypeShowingCommands) ||
                        (State == NotificationState.TaskFinishedCancelled))
                        return IsOfActionTypeShowingNotification;
                }
                return false;
            }
        }
        /// <summary>
        /// Only visible while the wipe is running.
        /// </summary>
        public bool IsViewButtonVisible => IsActive && State == NotificationState.Wipe;
        /// <summary>
        /// The view-log button needs four things: a wiping type, a finished state, success, and a
        /// log file that exists. Privacy Guard notifications never show it.
        /// </summary>
        public bool IsViewLogButtonVisible
        {
            get
            {
                if (IsOfTypeBCWipeWiping)
                {
                    if (State == NotificationState.TaskFinished ||
                        State == NotificationState.TaskFinishedTriggerOn ||
                        State == NotificationState.TaskFinishedCancelled)
                        if (IsSucceeded)
                            return IsLogFilePathValid;
                }
                return false;
            }
        }
        public bool IsShowingCommands => IsOfActionTypeShowingNotification || IsViewLogButtonVisible;
        /// <summary>
        /// Touches the file system on every read, so each rebinding of IsViewLogButtonVisible
        /// repeats the existence check.
        /// </summary>
        public bool IsLogFilePathValid => !string.IsNullOrEmpty(LogFilePath) && FileSystem.FileExists(LogFilePath);
        public bool IsOfStateCommand => State == NotificationState.TriggerOn;
        public bool IsOfStateInfo => State is NotificationState.TaskStarted or NotificationState.TaskFinished or NotificationState.TaskFinishedTriggerOn;
        /// <summary>
        /// A plain backing field with no change notification, unlike State. Views bound to
        /// ActionType-derived properties refresh only when the State setter raises them.
        /// </summary>
        public NotificationActionType ActionType
        {
            get => _ActionType;
            set => _ActionType = value;
        }
        /// <summary>
        /// Only NotifyMe and the logoff types show commands; the automatic types with notification
        /// still count as showing the notification.
        /// </summary>
        public bool IsOfActionTypeShowingCommands => ActionType == NotificationActionType.NotifyMe || IsOfActionTypeByLogoff;
        public bool IsOfActionTypeShowingNotification => ActionType == NotificationActionType.NotifyMe ||
                                                         ActionType == NotificationActionType.NotifyMeAndAutomaticallyWipe ||
                                                         ActionType == NotificationActionType.RevertAndNotifyMe ||
                                                         IsOfActionTypeByLogoff;

        /// <summary>
        /// Null means no threshold was stored. Text then substitutes the DefinedValueIn wording.
        /// </summary>
        public double? Limit { get; set; }
        /// <summary>
        /// Defaults to empty so the Length checks in Text and StopWarningText do not throw on a
        /// notification that never received an element id.
        /// </summary>
        public string ElementId { get; set; } = string.Empty;

        /// <summary>
        /// Creates an empty notification with the shared display strings and the placeholder
        /// command; every other value keeps its default.
        /// </summary>
        public NotificationViewModel()
        {
            DisplayString = SimpleIoc.Default.GetInstance<DisplayStringBCWipe8>();
            AddDefaultCommands();
        }
        /// <summary>
        /// Builds a notification from a NotificationInfo. State, TriggerType and DateTime are left
        /// at their defaults, and no commands are added, so Command2ViewModel stays null.
        /// </summary>
        public NotificationViewModel(NotificationInfo notificationInfo)
        {
            DisplayString = SimpleIoc.Default.GetInstance<DisplayStringBCWipe8>();
            Id = notificationInfo.Id;
            // TypeId and ActionType are nullable here. Reading .Value throws
            // InvalidOperationException when either is missing.
            Type = notificationInfo.TypeId!.Value;
            TaskSetId = notificationInfo.TaskId;
            ActionType = notificationInfo.ActionType!.Value;
            ElementId = notificationInfo.ElementId;
            Limit = notificationInfo.Limit;
            Caption = DisplayString.Notification;
            IsSucceeded = false;
            IsActive = true;
            IsCommandEnabled = false;
            LogFilePath = null;
        }
        /// <summary>
        /// Builds a notification from a stored Notification. Type is assigned before State so the
        /// State setter's type check sees the real type. IsSucceeded is assigned after State, so
        /// the stored value overrides anything the setter derived.
        /// </summary>
        public NotificationViewModel(Notification notification)
        {
            DisplayString = SimpleIoc.Default.GetInstance<DisplayStringBCWipe8>();
            Id = $"{notification.Id}";
            DateTime = notification.Date;
            Type = notification.TypeId;
            TriggerType = notification.TriggerId;
            TaskSetId = notification.TaskId;
            State = notification.State;
            ActionType = notification.ActionType;
            ElementId = notification.ElementId;
            Caption = DisplayString.Notification;
            // A missing IsSucceeded, IsActive or IsCommandEnabled is read as true.
            IsSucceeded = notification.IsSucceeded == null || notification.IsSucceeded.Value;
            IsActive = notification.IsActive == null || notification.IsActive.Value;
            Limit = notification.Limit;
            if (notification.IsCommandEnabled == null)
                IsCommandEnabled = true;
            else
                IsCommandEnabled = notification.IsCommandEnabled.Value;
            LogFilePath = notification.LogFilePath;
            AddDefaultCommands();
        }
        /// <summary>
        /// Builds a notification directly from an id and date. It uses its own DisplayStringBCWipe8
        /// instance, localized in place, rather than the container's. It starts in TriggerOn.
        /// </summary>
        public NotificationViewModel(long id, DateTime dateTime, string text = "", long taskId = -1)
        {
            DisplayString = new DisplayStringBCWipe8();
            DisplayString displayString = DisplayString;
            // The instance is passed by reference through a base-typed local, so the localization
            // is applied to the same object held in DisplayString.
            BCWipeSoftware.ApplyCurrentLocalization(ref displayString);
            Id = $"{id}";
            DateTime = dateTime;
            // -1 is the "no task" value and leaves TaskSetId null.
            if (taskId != -1)
                TaskSetId = taskId;
            State = NotificationState.TriggerOn;
            AddDefaultCommands();
        }
        /// <summary>
        /// Copies the stored fields back into a new Notification. Id and DisplayString are not
        /// carried over.
        /// </summary>
        public static explicit operator Notification(NotificationViewModel viewModel)
        {
            Notification notification = new()
            {
                Date = viewModel.DateTime,
                TaskId = viewModel.IsCorrupted ? null : viewModel.TaskSetId,
                TriggerId = viewModel.TriggerType,
                ElementId = viewModel.ElementId,
                TypeId = viewModel.Type,
                State = viewModel.State,
                ActionType = viewModel.ActionType,
                IsSucceeded = viewModel.IsSucceeded,
                IsCommandEnabled = viewModel.IsCommandEnabled,
                LogFilePath = viewModel.LogFilePath,
                IsActive = viewModel.IsActive,
                Limit = viewModel.Limit,
            };
            return notification;
        }
        /// <summary>
        /// Dispatches on Type to the matching static builder. PrivacyGuard, or any other type,
        /// throws InvalidOperationException.
        /// </summary>
        public HistoryShortcutViewModel CreateHistoryShortcutViewModel()
        {
            return Type switch
            {
                NotificationTypeId.BrowserHistory => CreateHistoryShortcutViewModelBrowserHistory(),
                NotificationTypeId.DirtyFreeSpace => CreateHistoryShortcutViewModelFreeSpace(),
                NotificationTypeId.JunkFiles => CreateHistoryShortcutViewModelJunkFiles(),
                NotificationTypeId.VolumesOnSsd => CreateHistoryShortcutViewModelVolumesOnSsd(),
                _ => throw new InvalidOperationException($"History shortcut view model cannot be created for {DateTimeDisplay} notification type {Type}")
            };
        }
        /// <summary>
        /// Builds a "JunkFiles" root whose shortcuts come from two tasks of the current user's
        /// history task set. Local history elements that pass IsLocalHistoryJunkFiles are added
        /// first, then Internet history sub-elements that pass IsInternetHistoryJunkFiles.
        /// </summary>
        public static HistoryShortcutViewModel CreateHistoryShortcutViewModelJunkFiles()
        {
            DisplayStringBCWipe8 displayString = SimpleIoc.Default.GetInstance<DisplayStringBCWipe8>();
            HistoryShortcutViewModel hsViewModel = new()
            {
                Id = "JunkFiles",
                Name = displayString.JunkFiles1,
                Icon = Enums.Icon.Other,
                ActionsText = displayString.Wipe
            };
            TaskSet userHistoryTS = MainViewModel.Model.ComputerState.CurrentUser.TaskSetUserHistory;
            // A missing task yields null. That case is only logged, and the root is returned with
            // fewer or no shortcuts.
            BCWipe.Model.DAL.Tasks.Task task = userHistoryTS[BCWipe.Model.DAL.Tasks.Task.TaskType.WipeLocalHistory];
            if (task == null)
            {
                DebugLogger.Instance.Log("User history task set does not contain wipe local history task", DebugLogger.LogLevel.Warning);
            }
            else
            {
                ElementsTask localHistoryTask = new(task);
                // Dispatcher.Invoke runs the delegate on the UI thread and waits for it, so the
                // shortcuts are filled in before this method returns.
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    if (localHistoryTask.Elements != null)
                    {
                        foreach (TaskElement element in localHistoryTask.Elements)
                        {
                            if (HistoryShortcutViewModel.IsLocalHistoryJunkFiles(element))
                            {
                                HistoryShortcutViewModel sViewModel = new()
                                {
                                    Id = element.Id,
                                    Name = element.DisplayName,
                                    TaskType = BCWipe.Model.DAL.Tasks.Task.TaskType.WipeLocalHistory,
                                    Icon = HistoryUtils.GetLocalHistoryIcon(element.DisplayName),
                                    ActionsText = displayString.Wipe,
                                    Tag = element.Id
                                };
                                // Each shortcut carries one checked tree element. Stat1 holds the
                                // size and Stat2 the file count, with a null becoming 0.
                                sViewModel.Elements.Add(new TreeViewElementViewModel()
                                {
                                    IsChecked = true,
                                    Stat1 = (double)(element.Size ?? 0),
                                    Stat2 = element.FilesCount ?? 0
                                });
                                hsViewModel.Shortcuts.Add(sViewModel);
                            }
                        }
                    }
                }));
            }
            task = userHistoryTS[BCWipe.Model.DAL.Tasks.Task.TaskType.WipeInternetHistory];
            if (task == null)
            {
                DebugLogger.Instance.Log("User history task set does not contain wipe Internet history task", DebugLogger.LogLevel.Warning);
            }
            else
            {
                ElementsTask internetHistoryTask = new(task);
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    // This Internet pass is wrapped in DebugLogger.Try.
                    DebugLogger.Instance.Try(new Action(() =>
                    {
                        if (internetHistoryTask.Elements != null)
                        {
                            foreach (TaskElement element in internetHistoryTask.Elements)
                            {
                                foreach (TaskSubElement taskSubElement in element.SubElements)
                                {
                                    if (HistoryShortcutViewModel.IsInternetHistoryJunkFiles(taskSubElement))
                                    {
                                        HistoryShortcutViewModel sViewModel = new()
                                        {
                                            Id = element.Id + "--" + taskSubElement.Id,
                                            Name = element.DisplayName + " - " + taskSubElement.DisplayName,
                                            TaskType = BCWipe.Model.DAL.Tasks.Task.TaskType.WipeInternetHistory,
                                            Icon = HistoryUtils.GetInternetHistoryIcon(element.DisplayName),
                                            ActionsText = displayString.Wipe,
                                            Tag = element.Id
                                        };
                                        sViewModel.Elements.Add(new TreeViewElementViewModel()
                                        {
                                            IsChecked = true,
                                            Stat1 = (double)(element.Size ?? 0),
                                            Stat2 = element.FilesCount ?? 0
                                        });
                                        hsViewModel.Shortcuts.Add(sViewModel);
                                    }
                                }
                            }
                        }
                    }));
                }));
            }
            return hsViewModel;
        }
        /// <summary>
        /// Builds a "BrowserHistory" root with one shortcut for every Internet history element,
        /// without the junk-file filter.
        /// </summary>
        public static HistoryShortcutViewModel CreateHistoryShortcutViewModelBrowserHistory()
        {
            DisplayStringBCWipe8 displayString = SimpleIoc.Default.GetInstance<DisplayStringBCWipe8>();
            HistoryShortcutViewModel hsViewModel = new()
            {
                Id = "BrowserHistory",
                Name = displayString.BrowserHistory1,
                Icon = Enums.Icon.Other,
                ActionsText = displayString.Wipe
            };
            BCWipe.Model.DAL.Tasks.Task task = MainViewModel.Model.ComputerState.CurrentUser.TaskSetUserHistory[BCWipe.Model.DAL.Tasks.Task.TaskType.WipeInternetHistory];
            if (task == null)
            {
                DebugLogger.Instance.Log("User history task set does not contain wipe Internet history task", DebugLogger.LogLevel.Warning);
            }
            else
            {
                ElementsTask internetHistoryTask = new(task);
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    if (internetHistoryTask.Elements != null)
                    {
                        foreach (TaskElement element in internetHistoryTask.Elements)
                        {
                            HistoryShortcutViewModel sViewModel = new()
                            {
                                Id = element.Id,
                                Name = element.DisplayName,
                                TaskType = BCWipe.Model.DAL.Tasks.Task.TaskType.WipeInternetHistory,
                                Icon = HistoryUtils.GetInternetHistoryIcon(element.DisplayName),
                                ActionsText = displayString.Wipe,
                                Tag = element.Id
                            };
                            sViewModel.Elements.Add(new TreeViewElementViewModel()
                            {
                                IsChecked = true,
                                Stat1 = (double)(element.Size ?? 0),
                                Stat2 = element.FilesCount ?? 0
                            });
                            hsViewModel.Shortcuts.Add(sViewModel);
                        }
                    }
                }));
            }
            return hsViewModel;
        }
        /// <summary>
        /// Builds a "FreeSpace" root with one folder-icon shortcut for every element of the
        /// free-space task.
        /// </summary>
        public static HistoryShortcutViewModel CreateHistoryShortcutViewModelFreeSpace()
        {
            DisplayStringBCWipe8 displayString = SimpleIoc.Default.GetInstance<DisplayStringBCWipe8>();
            HistoryShortcutViewModel hsViewModel = new()
            {
                Id = "FreeSpace",
                Name = displayString.FreeSpace1,
                Icon = Enums.Icon.Ssd,
                ActionsText = displayString.Wipe
            };
            BCWipe.Model.DAL.Tasks.Task task = MainViewModel.Model.ComputerState.CurrentUser.TaskSetUserHistory[BCWipe.Model.DAL.Tasks.Task.TaskType.WipeFreeSpace];
            if (task == null)
            {
                DebugLogger.Instance.Log("User history task set does not contain wipe free space task", DebugLogger.LogLevel.Warning);
            }
            else
            {
                ElementsTask freeSpaceTask = new(task);
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    if (freeSpaceTask.Elements != null)
                    {
                        foreach (TaskElement element in freeSpaceTask.Elements)
                        {
                            HistoryShortcutViewModel sViewModel = new()
                            {
                                Id = element.Id,
                                Name = element.DisplayName,
                                TaskType = BCWipe.Model.DAL.Tasks.Task.TaskType.WipeFreeSpace,
                                Icon = Enums.Icon.Folder,
                                ActionsText = displayString.Wipe,
                                Tag = element.Id
                            };
                            sViewModel.Elements.Add(new TreeViewElementViewModel()
                            {
                                IsChecked = true,
                                Stat1 = (double)(element.Size ?? 0),
                                Stat2 = element.FilesCount ?? 0
                            });
                            hsViewModel.Shortcuts.Add(sViewModel);
                        }
                    }
                }));
            }
            return hsViewModel;
        }
        /// <summary>
        /// Builds a "VolumesOnSsd" root from the same free-space task. Only elements whose drive
        /// the drive list reports as SSD are kept.
        /// </summary>
        public static HistoryShortcutViewModel CreateHistoryShortcutViewModelVolumesOnSsd()
        {
            DisplayStringBCWipe8 displayString = SimpleIoc.Default.GetInstance<DisplayStringBCWipe8>();
            HistoryShortcutViewModel hsViewModel = new()
            {
                Id = "VolumesOnSsd",
                Name = displayString.VolumesOnSsd1,
                Icon = Enums.Icon.Ssd,
                ActionsText = displayString.Wipe
            };
            BCWipe.Model.DAL.Tasks.Task task = MainViewModel.Model.ComputerState.CurrentUser.TaskSetUserHistory[BCWipe.Model.DAL.Tasks.Task.TaskType.WipeFreeSpace];
            if (task == null)
            {
                DebugLogger.Instance.Log("User history task set does not contain wipe free space task", DebugLogger.LogLevel.Warning);
            }
            else
            {
                ElementsTask freeSpaceTask = new(task);
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    if (freeSpaceTask.Elements != null)
                    {
                        foreach (TaskElement element in freeSpaceTask.Elements)
                        {
                            DriveTaskElement driveElement = new(element);
                            // The drive is matched by taking the first entry in the main view
                            // model's drive list with any sub-element whose name contains the
                            // element's drive letter. Elements with no match are skipped.
                            TreeViewElementViewModel driveTaskElement = MainViewModel.DriveElementsViewModel.Elements.FirstOrDefault(dtve => dtve.SubElements.Any(vtve => vtve.Name.Contains(driveElement.DriveLetter)));
                            if (driveTaskElement != null && VolumeViewModel.IsDriveSsd(driveTaskElement))
                            {
                                HistoryShortcutViewModel sViewModel = new()
                                {
                                    Id = driveElement.Id,
                                    Name = driveElement.DisplayName,
                                    TaskType = BCWipe.Model.DAL.Tasks.Task.TaskType.WipeFreeSpace,
                                    Icon = Enums.Icon.Ssd,
                                    ActionsText = displayString.Wipe,
                                    Tag = driveElement.Id
                                };
                                sViewModel.Elements.Add(new TreeViewElementViewModel()
                                {
                                    IsChecked = true,
                                    Stat1 = (double)(driveElement.Size ?? 0),
                                    Stat2 = driveElement.FilesCount ?? 0
                                });
                                hsViewModel.Shortcuts.Add(sViewModel);
                            }
                        }
                    }
                }));
            }
            return hsViewModel;
        }
        /// <summary>
        /// Only Command2ViewModel is created, bound to this notification with an Undefined command
        /// type.
        /// </summary>
        public void AddDefaultCommands()
        {
            Command2ViewModel = new NotificationCommandViewModel(null, this, NotificationCommandType.Undefined);
        }
        /// <summary>
        /// These IViewModel members are not supported and throw whenever called.
        /// </summary>
        public void UpdateFrom(IViewModel viewModel, bool preserveOriginalInfo = false)
        {
            throw new NotSupportedException();
        }
        public void ApplyRecentValues()
        {
            throw new NotSupportedException();
        }
        public void ProcessDalObject(DalObject dalObject)
        {
            throw new NotSupportedException();
        }
        public void RaisePropertiesChanged()
        {
            throw new NotSupportedException();
        }
        public IViewModel Clone()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Collects the JsonDate values of active notifications that share both the type and the
        /// trigger of currentNotification.
        /// </summary>
        public static IList<long> GetActiveSameNotificationsIds(Notification currentNotification)
        {
            IList<long> ids = new List<long>();
            foreach (Notification notification in BCWipeRegistry.Notifications.ReadAllSorted().Reverse())
            {
                // The list from ReadAllSorted is reversed. The loop stops at the first entry whose
                // Date is not earlier than the current notification's.
                if (notification.Date >= currentNotification.Date)
                    break;
                // An entry with no IsActive value counts as active; only an explicit false is
                // skipped.
                if (notification.IsActive.HasValue)
                {
                    if (!notification.IsActive.Value)
                        continue;
                }
                if (notification.TypeId == currentNotification.TypeId && notification.TriggerId == currentNotification.TriggerId)
                    ids.Add(notification.JsonDate!.Value);
            }
            return ids;
        }
        /// <summary>
        /// Same walk as GetActiveSameNotificationsIds, but it matches on type alone, so every
        /// trigger of that type is included.
        /// </summary>
        public static IList<long> GetActivePreviousNotificationsIds(Notification currentNotification)
        {
            IList<long> ids = new List<long>();
            foreach (Notification notification in BCWipeRegistry.Notifications.ReadAllSorted().Reverse())
            {
                if (notification.Date >= currentNotification.Date)
                    break;
                if (notification.IsActive.HasValue)
                {
                    if (!notification.IsActive.Value)
                        continue;
                }
                if (notification.TypeId == currentNotification.TypeId)
                    ids.Add(notification.JsonDate!.Value);
            }
            return ids;
        }
        /// <summary>
        /// Returns the stored notifications when the key exists. Otherwise it creates the key and
        /// returns an empty list.
        /// </summary>
        public static IList<Notification> ReadNotificationsFromRegistry()
        {
            // Assigned only inside the Try delegates, so callers should allow for a null result.
            IList<Notification> existingNotifications = null;
            if (RegistryBase.KeyExists(NotificationsRegistryKey, RegistryHive.CurrentUser, RegistryView.Registry64))
            {
                DebugLogger.Instance.Try(() =>
                {
                    existingNotifications = BCWipeRegistry.Notifications.ReadAllSorted();
                });
            }
            else
            {
                DebugLogger.Instance.Try(() =>
                {
                    // After this first run the key exists, so later calls take the read path.
                    RegistryBase.CreateKey(NotificationsRegistryKey, RegistryHive.CurrentUser);
                    existingNotifications = new List<Notification>();
                });
            }
            return existingNotifications;
        }

        /// <summary>
        /// Warning shown when a finished task leaves its trigger still on. It is filled with the
        /// current threshold from the application settings, not the Limit stored with the
        /// notification.
        /// </summary>
        public string StopWarningText
        {
            get
            {
                switch (Type)
                {
                    case (NotificationTypeId.JunkFiles):
                        if (TriggerType == NotificationTriggerType.SizeExceeds)
                            return string.Format(DisplayString.WarningTaskFinishedTriggerOnJunkFilesSize, MainViewModel.AppSettingsViewModel.NotificationTypeViewModels.JunkFiles.FilesSizeGb);
                        else if (TriggerType == NotificationTriggerType.FreeSpaceSizeLessThan)
                            return string.Format(DisplayString.WarningTaskFinishedTriggerOnJunkFilesSpace, MainViewModel.AppSettingsViewModel.NotificationTypeViewModels.JunkFiles.FreeSpaceGb);
                        // Other junk-file triggers fall through to an empty string.
                        break;
                    case (NotificationTypeId.BrowserHistory):
                        if (TriggerType == NotificationTriggerType.SizeExceeds)
                            return string.Format(DisplayString.WarningTaskFinishedTriggerOnBrowserHistorySize, MainViewModel.AppSettingsViewModel.NotificationTypeViewModels.BrowserHistory.FilesSizeGb);
                        else if (TriggerType == NotificationTriggerType.StopProcessMonitor)
                            return DisplayString.WarningTaskFinishedTriggerOnBrowserHistoryClosed;
                        break;
                    case (NotificationTypeId.DirtyFreeSpace):
                        // The volume entry is found by the drive prefix of ElementId, so "D:\Data"
                        // matches the first entry whose value starts with "D:".
                        CheckedListEntry entry = MainViewModel.AppSettingsViewModel.NotificationTypeViewModels.DirtyFreeSpace.VolumeEntries.FirstOrDefault(e => ((string)e.Value).StartsWith(ElementId.Length > 2 ? ElementId.Substring(0, 2) : ElementId));
                        // With no matching entry, or an entry without Stat, the format string is
                        // returned with its placeholder unfilled.
                        if (entry?.Stat == null)
                            return DisplayString.WarningTaskFinishedTriggerOnDirtyFreeSpace;
                        return string.Format(DisplayString.WarningTaskFinishedTriggerOnDirtyFreeSpace, entry.Stat);
                    case (NotificationTypeId.VolumesOnSsd):
                        if (TriggerType == NotificationTriggerType.SizeExceeds)
                            return string.Format(DisplayString.WarningTaskFinishedTriggerOnSSDSize, MainViewModel.AppSettingsViewModel.NotificationTypeViewModels.SsdDrives.FirstOrDefault(drive => $"{drive.DiskNumber}" == ElementId)?.WipedDataSizeGb);
                        break;
                }
                // Reached for PrivacyGuard and for any trigger combination the cases above do not
                // handle.
                return string.Empty;
            }
        }
    }
}
