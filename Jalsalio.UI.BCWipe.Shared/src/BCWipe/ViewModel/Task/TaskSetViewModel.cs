/*
 * Holds one task set's state in the view-model layer and turns incoming data-layer objects
 * (task-set state, per-task state, progress and wiping-scheme events) into the status, status text
 * and progress that bound views show. Every status change goes through the transition table in
 * IsValidStatusChangeTo, which both ProcessDalObject and the Status setter consult, and each
 * accepted change raises notifications on the five task view models, on this object and on the
 * main view model. UpdateFrom merges another instance into this one without replacing the task
 * view model objects. The explicit conversion to TaskSet builds the data-layer form from the
 * turned-on tasks, and MakeCopy rebuilds a separate view model from that form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Threading;

using Jalsalio.UI.UserControls.ViewModel;
using Jalsalio.UI.Utils;

using JalsalioUI = Jalsalio.UI;
using JalsalioRes = Jalsalio.UI.Resources;

using JalsalioBCWipeDal = Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;
using JalsalioBCWipeMessages = Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Events;
using JalsalioBCWipeSchedule = Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Schedule;
using JalsalioBCWipeTasks = Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;
using JalsalioBCWipeVolume = Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Volume;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Task
{
	/// <summary>
	/// A task set combines up to five task slots (local history, internet history, deletion with
	/// wiping, free-space wiping and physical disk volumes) with a schedule and options. Most
	/// derived values below are sums, ORs or copies taken over those five slots.
	/// </summary>
	public class TaskSetViewModel
					: JobViewModel, JalsalioUI.MVVM.ViewModel.IViewModel
	{
		private string _notificationId;

		public JalsalioUI.MVVM.ViewModel.ViewBindables ViewBindables { get; set; }

		/// <summary>
		/// When false, UpdateFrom puts back each task's own IsTurnedOn after merging, so the
		/// incoming instance cannot switch tasks on or off. When true, the incoming on/off state is
		/// kept.
		/// </summary>
		public bool IsDataInitialized { get; set; }

		/// <summary>
		/// Indicates whether the task set status has been changed due to an error event.
		/// </summary>
		public bool IsStatusChangedToError { get; set; }

		/// <summary>
		/// Decided only by an exact, case-sensitive match of Name against a fixed string. A set
		/// with any other name is not treated as transparent wiping.
		/// </summary>
		public bool IsTransparentWiping
		{
			get { return Name == "transparentWipingTask"; }
		}

		public bool IsSwapFileEncryption
		{
			get { return Name == "swapFileEncryptionTask"; }
		}

		/// <summary>
		/// True when either of the two name-based checks above matches.
		/// </summary>
		public bool IsSpecial
		{
			get { return IsTransparentWiping || IsSwapFileEncryption; }
		}

		public string NotificationId
		{
			get { return _notificationId; }
			set { _notificationId = value; }
		}

		#region Task sets status

		/// <summary>
		/// Transition table keyed on the current Status that says whether a move to the given
		/// status is allowed. Error and Details are accepted from every listed state except
		/// Deleted. Deleted accepts nothing, and Undefined or any status without a case (NoStatus
		/// among them) accepts everything. Example: from Paused, Resumed is allowed but Started is
		/// not.
		/// </summary>
		private bool IsValidStatusChangeTo(JalsalioBCWipeTasks.TaskSetStatus status)
		{
			switch (Status)
			{
				// A newly arrived set can only be assigned, modified, flagged as failed or asked
				// for details. It cannot be queued or started directly.
				case JalsalioBCWipeTasks.TaskSetStatus.Arrived:
					return status == JalsalioBCWipeTasks.TaskSetStatus.Assigned
								|| status == JalsalioBCWipeTasks.TaskSetStatus.Modified
								|| status == JalsalioBCWipeTasks.TaskSetStatus.Error
								|| status == JalsalioBCWipeTasks.TaskSetStatus.Details;

				// Queued and QueuedAsap can switch into each other, start, or report that they did
				// not start. They cannot be paused or finished without starting first.
				case JalsalioBCWipeTasks.TaskSetStatus.Queued:
					return status == JalsalioBCWipeTasks.TaskSetStatus.QueuedAsap
								|| status == JalsalioBCWipeTasks.TaskSetStatus.Started
								|| status == JalsalioBCWipeTasks.TaskSetStatus.IsNotStarted
								|| status == JalsalioBCWipeTasks.TaskSetStatus.Error
								|| status == JalsalioBCWipeTasks.TaskSetStatus.Details;

				case JalsalioBCWipeTasks.TaskSetStatus.QueuedAsap:
					return status == JalsalioBCWipeTasks.TaskSetStatus.Queued
								|| status == JalsalioBCWipeTasks.TaskSetStatus.Started
								|| status == JalsalioBCWipeTasks.TaskSetStatus.IsNotStarted
								|| status == JalsalioBCWipeTasks.TaskSetStatus.Error
								|| status == JalsalioBCWipeTasks.TaskSetStatus.Details;

				// A running set, whether Started or Resumed, can only finish, stop, pause or fail.
				// It cannot go back to a queued or idle state without finishing first.
				case JalsalioBCWipeTasks.TaskSetStatus.Started:
				case JalsalioBCWipeTasks.TaskSetStatus.Resumed:
					return status == JalsalioBCWipeTasks.TaskSetStatus.Finished
								|| status == JalsalioBCWipeTasks.TaskSetStatus.Stopped
								|| status == JalsalioBCWipeTasks.TaskSetStatus.Paused
								|| status == JalsalioBCWipeTasks.TaskSetStatus.Error
								|| status == JalsalioBCWipeTasks.TaskSetStatus.Details;

				// Stopped only leads on to Finished, besides Error and Details. IsStopping reads
				// this state to disable the start/stop button in the meantime.
				case JalsalioBCWipeTasks.TaskSetStatus.Stopped:
					return status == JalsalioBCWipeTasks.TaskSetStatus.Finished
								|| status == JalsalioBCWipeTasks.TaskSetStatus.Error
								|| status == JalsalioBCWipeTasks.TaskSetStatus.Details;

				// Idle states share one list: they can be deleted, edited, queued or started
				// again. Paused and Resumed are not reachable from here.
				case JalsalioBCWipeTasks.TaskSetStatus.Assigned:
				case JalsalioBCWipeTasks.TaskSetStatus.Modified:
				case JalsalioBCWipeTasks.TaskSetStatus.Error:
				case JalsalioBCWipeTasks.TaskSetStatus.IsNotStarted:
				case JalsalioBCWipeTasks.TaskSetStatus.Finished:
				case JalsalioBCWipeTasks.TaskSetStatus.Details:
					return status == JalsalioBCWipeTasks.TaskSetStatus.Deleted
								|| status == JalsalioBCWipeTasks.TaskSetStatus.Modified
								|| status == JalsalioBCWipeTasks.TaskSetStatus.Queued
								|| status == JalsalioBCWipeTasks.TaskSetStatus.QueuedAsap
								|| status == JalsalioBCWipeTasks.TaskSetStatus.Started
								|| status == JalsalioBCWipeTasks.TaskSetStatus.Error
								|| status == JalsalioBCWipeTasks.TaskSetStatus.Details;

				// From Paused the only ways on are Resumed, Deleted, Error and Details.
				case JalsalioBCWipeTasks.TaskSetStatus.Paused:
					return status == JalsalioBCWipeTasks.TaskSetStatus.Deleted
								|| status == JalsalioBCWipeTasks.TaskSetStatus.Resumed
								|| status == JalsalioBCWipeTasks.TaskSetStatus.Error
								|| status == JalsalioBCWipeTasks.TaskSetStatus.Details;

				case JalsalioBCWipeTasks.TaskSetStatus.Deleted:
					return false;

				// With no known current state, for example a new object or after SetNoStatus, any
				// first status is accepted.
				case JalsalioBCWipeTasks.TaskSetStatus.Undefined:
				default:
					return true;
			}
		}

		#endregion

		#region Data

		/// <summary>
		/// Dispatches on the runtime type of the incoming object. A task-set state sets Status and
		/// StatusDisplay, a task state goes to the matching task view model, progress updates
		/// percentages, and a wiping-scheme event reselects the scheme in the options. Each
		/// culture-dependent branch switches the thread's UI culture and restores the saved one in
		/// finally, so localized strings and "g" formatting follow the application language without
		/// leaving the change on the calling thread.
		/// </summary>
		public override void ProcessDalObject(JalsalioUI.MVVM.Model.DAL.DalObject dalObject)
		{
			// Update task set status
			if (dalObject is JalsalioBCWipeTasks.TaskSetState)
			{
				var taskSetState = dalObject as JalsalioBCWipeTasks.TaskSetState;
				// The transition is checked against this set's own Status before the Id test, so a
				// state meant for another set is first filtered by this set's table and then
				// ignored.
				if (IsValidStatusChangeTo(taskSetState.Status))
				{
					var culture = Thread.CurrentThread.CurrentUICulture;
					try
					{
						JalsalioUI.Windows.Utils.SetCurrentThreadUICulture();
						// States for other task sets change nothing here, but the finally block
						// below still raises all the status notifications.
						if (Id == taskSetState.TaskSetId)
						{
							// Continue initializing the tasks with embedded data
							if (taskSetState.Status == JalsalioBCWipeTasks.TaskSetStatus.Undefined)
							{
								// Keep the status display of an already started task set
								if (Status != JalsalioBCWipeTasks.TaskSetStatus.Started)
								{
									// Undefined only refreshes the text from the last recorded
									// status and time, and Status is left unchanged. The text is
									// the localized status word, a space, then the time in the
									// culture's general short "g" pattern. If LastStatusDateTime
									// has no value, .Value throws InvalidOperationException; the
									// catch below logs it and the old text stays.
									StatusDisplay = DisplayString.GetLocalizedSingleString(taskSetState.LastStatusStatusString)
										+ " " + taskSetState.LastStatusDateTime.Value.ToString("g");
								}
							}
							else
							{
								// Task set was deleted
								if (taskSetState.Status == JalsalioBCWipeTasks.TaskSetStatus.Deleted)
								{
									// Deleted only hides the set from the list and tells the
									// binding. Status itself is not assigned here.
									IsDisplayed = false;
									RaisePropertyChanged("IsDisplayed");
								}
								// Task set has been started
								if (taskSetState.Status == JalsalioBCWipeTasks.TaskSetStatus.Started)
								{
									// Started is tested in its own if, outside the else-if chain
									// below. Status is set before StatusDisplay because the
									// StatusDisplay setter judges the text by the current Status.
									// For Started, that setter keeps text without a backslash
									// unless the main view model is updating computer-state
									// visuals.
									Status = JalsalioBCWipeTasks.TaskSetStatus.Started;
									StatusDisplay = DisplayString.GetLocalizedSingleString(taskSetState.LastStatusStatusString)
										+ " " + taskSetState.LastStatusDateTime.Value.ToString("g");
									ClearProgressPercent();
								}
								// Task set has been assigned
								if (taskSetState.Status == JalsalioBCWipeTasks.TaskSetStatus.Assigned)
								{
									// Setting Status first matters in every branch. Outside
									// running states the StatusDisplay setter stores dated text
									// only when IsStatusShouldIncludeDate holds for the new
									// Status, which it does for Assigned, Modified, Finished and
									// Error.
									Status = JalsalioBCWipeTasks.TaskSetStatus.Assigned;

									StatusDisplay = DisplayString.GetLocalizedSingleString(taskSetState.LastStatusStatusString)
										+ " " + taskSetState.LastStatusDateTime.Value.ToString("g");
								}
								// Task set has been modified
								else if (taskSetState.Status == JalsalioBCWipeTasks.TaskSetStatus.Modified)
								{
									Status = JalsalioBCWipeTasks.TaskSetStatus.Modified;

									StatusDisplay = DisplayString.GetLocalizedSingleString(taskSetState.LastStatusStatusString)
										+ " " + taskSetState.LastStatusDateTime.Value.ToString("g");
								}
								// Task set is finished
								else if (taskSetState.Status == JalsalioBCWipeTasks.TaskSetStatus.Finished)
								{
									// The chained assignment is evaluated right to left and resets
									// every task's status to NoStatus before the set itself
									// becomes Finished.
									LocalHistoryViewModel.Status = InternetHistoryViewModel.Status
										= DeleteWithWipingViewModel.Status = WipeFreeSpaceViewModel.Status = PhysicalDiskVolumesViewModel.Status = JalsalioBCWipeTasks.TaskStatus.NoStatus;

									// If the set was Started or Resumed, the Status setter now
									// marks each task Finished again with its completion mark
									// shown, and pauses for a second before switching.
									Status = JalsalioBCWipeTasks.TaskSetStatus.Finished;
									StatusDisplay = DisplayString.GetLocalizedSingleString(taskSetState.LastStatusStatusString)
										+ " " + taskSetState.LastStatusDateTime.Value.ToString("g");
									// PercentUninitialized is also the value the progress branch
									// treats as not started; it is replaced by 0 on the next
									// progress report while running.
									ProgressPercent = JalsalioBCWipeTasks.TaskSet.PercentUninitialized; // It is a trick to avoid displaying the progress bar and percents
								}
								else if (taskSetState.Status == JalsalioBCWipeTasks.TaskSetStatus.Paused)
								{
									Status = JalsalioBCWipeTasks.TaskSetStatus.Paused;
									// With Status now Paused, the setter's last branch applies.
									// That branch stores text only when IsStatusShouldIncludeDate
									// holds, which is not the case for Paused, but the setter
									// still raises its notification.
									StatusDisplay = DisplayString.GetLocalizedSingleString(taskSetState.LastStatusStatusString)
										+ " " + taskSetState.LastStatusDateTime.Value.ToString("g");
								}
								else if (taskSetState.Status == JalsalioBCWipeTasks.TaskSetStatus.Resumed)
								{
									Status = JalsalioBCWipeTasks.TaskSetStatus.Resumed;
									// A fixed running text is used instead of the last status
									// string. The setter keeps it because it has no backslash,
									// unless the computer-state visuals are being updated.
									StatusDisplay = DisplayString.TaskSetRunning;
								}
								else if (taskSetState.Status == JalsalioBCWipeTasks.TaskSetStatus.Error)
								{
									// Error text is kept because IsStatusShouldIncludeDate
									// includes Error.
									Status = JalsalioBCWipeTasks.TaskSetStatus.Error;
									StatusDisplay = DisplayString.GetLocalizedSingleString(taskSetState.LastStatusStatusString) + " "
										+ taskSetState.LastStatusDateTime.Value.ToString("g");
								}
							}
						}
					}
					catch (Exception ex)
					{
						// Exceptions are logged and not rethrown. The finally block still raises
						// the notifications and puts the caller's culture back.
						JalsalioUI.Windows.Diagnostics.DebugLogger.Instance.Log(ex);
					}
					finally
					{
						// These notifications fire for every state object that passed the
						// transition check, including one for another set or one that failed
						// partway. Bindings on status, text, progress visibility and the running
						// and stopping flags re-read their values.
						RaisePropertyChanged("Status");
						RaisePropertyChanged("StatusDisplay");
						RaisePropertyChanged("IsProgressVisible");
						RaisePropertyChanged("IsRunning");
						RaisePropertyChanged("IsStopping");
						// Restores the culture saved before the switch, on success and on failure
						// alike.
						JalsalioUI.Windows.Utils.SetCurrentThreadUICulture(culture);
					}
				}
			}
			// Update task status
			else if (dalObject is JalsalioBCWipeTasks.TaskState)
			{
				// Save current culture and restore it afterwards
				var currentCulture = Thread.CurrentThread.CurrentUICulture;
				try
				{
					JalsalioUI.Windows.Utils.SetCurrentThreadUICulture();
					// Task states are not filtered by Id or by the transition table here. They go
					// straight to the task view model for their TaskType.
					var taskState = dalObject as JalsalioBCWipeTasks.TaskState;
					ITaskViewModel taskViewModel = GetTaskViewModel(taskState.TaskType);
					if (taskViewModel == null)
						taskViewModel = GetTaskViewModel(taskState.TaskType);
					// A task type with no slot, or an empty slot, is dropped. The early return
					// still runs the finally that restores the culture.
					if (taskViewModel == null)
						return;
					// The task view model applies the state to its own status and elements.
					taskViewModel.ProcessDalObject(taskState);

					// Update status if all tasks are complete
					if (Tasks.All(task => (!task.IsTurnedOn) || (task.Status == JalsalioBCWipeTasks.TaskStatus.Finished)))
					{
						// Tasks lists only non-null slots, and the set counts as finished when
						// each of them is either turned off or Finished. With every task turned
						// off, All is true and the set also becomes Finished, as far as the
						// transition table allows.
						Status = JalsalioBCWipeTasks.TaskSetStatus.Finished;
						// The Status setter raises no notification for Status itself except on
						// Error, so it is raised here explicitly.
						RaisePropertyChanged("Status");
					}

					// Refresh views of virtual tree views
					if (taskViewModel.GetType().GetTypeInfo().ImplementedInterfaces.Contains(typeof(JalsalioUI.MVVM.ViewModel.IRebinding)))
						(taskViewModel as JalsalioUI.MVVM.ViewModel.IRebinding).RaiseViewsRebindDataContexts();
				}
				catch (Exception ex)
				{
					JalsalioUI.Windows.Diagnostics.DebugLogger.Instance.Log(ex, true);
				}
				finally
				{
					JalsalioUI.Windows.Utils.SetCurrentThreadUICulture(currentCulture);
				}
			}
			else if (dalObject is JalsalioBCWipeDal.Progress)
			{
				// Progress is taken only while the set is Started, Paused or Resumed. In any other
				// status the object is ignored and the culture is not touched.
				var culture = Thread.CurrentThread.CurrentUICulture;
				if (Status == JalsalioBCWipeTasks.TaskSetStatus.Started
					|| Status == JalsalioBCWipeTasks.TaskSetStatus.Paused
					|| Status == JalsalioBCWipeTasks.TaskSetStatus.Resumed)
				{
					try
					{
						JalsalioUI.Windows.Utils.SetCurrentThreadUICulture();

						// Update task set progress
						var taskSetProgress = dalObject as JalsalioBCWipeDal.Progress;
						// Progress for other task sets is ignored.
						if (taskSetProgress.TaskSetId == Id)
						{
							if (Status == JalsalioBCWipeTasks.TaskSetStatus.Started
								|| Status == JalsalioBCWipeTasks.TaskSetStatus.Resumed)
							{
								// Start from 0%
								if (ProgressPercent == JalsalioBCWipeTasks.TaskSet.PercentUninitialized)
									ProgressPercent = 0;

								// Progress is copied while the shown value is below 100 and the
								// reported one is not negative. Example: shown 40, reported 55
								// gives 55 and the text "running 55%". After 100 is reached, or
								// when a negative value arrives, the value is pinned to 100 if no
								// time is left; otherwise nothing changes.
								if (ProgressPercent < 100 && taskSetProgress.Percent >= 0)
								{
									ProgressPercent = taskSetProgress.Percent;
									RaisePropertyChanged("ProgressPercent");
									RaisePropertyChanged("ProgressPercentDisplay");
									// The setter keeps this text because Status is Started or
									// Resumed and the text has no backslash, unless computer-state
									// visuals are being updated.
									StatusDisplay = string.Format("{0} {1}%", DisplayString.TaskSetRunning, ProgressPercent);
								}
								else if (taskSetProgress.TimeLeft == TimeSpan.Zero)
								{
									ProgressPercent = 100;
									RaisePropertyChanged("ProgressPercent");
									RaisePropertyChanged("ProgressPercentDisplay");
								}

								// Update corresponding task progress
								if (taskSetProgress.Tasks != null && taskSetProgress.Tasks.Count > 0)
								{
									// Each entry in the progress task list goes to one slot by
									// type. An entry whose slot is already complete, or which has
									// no Percent, is skipped. History, free-space and disk-volume
									// slots receive the whole progress object and read their own
									// part from it. File deletion gets its Percent copied
									// directly, and its notifications are raised here.
									foreach (var task in taskSetProgress.Tasks)
									{
										if (task.Type == JalsalioBCWipeTasks.Task.TaskType.WipeLocalHistory
											|| task.Type == JalsalioBCWipeTasks.Task.TaskType.WipeInternetHistory)
										{
											if (task.Type == JalsalioBCWipeTasks.Task.TaskType.WipeLocalHistory && !LocalHistoryViewModel.IsComplete)
											{
												if (task.Percent != null)
												{
													LocalHistoryViewModel.ProcessDalObject(taskSetProgress);
													RaisePropertyChanged("LocalHistoryViewModel");
												}
											}
											else if (task.Type == JalsalioBCWipeTasks.Task.TaskType.WipeInternetHistory && !InternetHistoryViewModel.IsComplete)
											{
												if (task.Percent != null)
												{
													InternetHistoryViewModel.ProcessDalObject(taskSetProgress);
													RaisePropertyChanged("InternetHistoryViewModel");
												}
											}
										}
										else if (task.Type == JalsalioBCWipeTasks.Task.TaskType.DeleteWithWiping)
										{
											if (!DeleteWithWipingViewModel.IsComplete)
											{
												if (task.Percent != null)
												{
													// The cast unwraps the nullable Percent, which the
													// null check above guarantees has a value.
													DeleteWithWipingViewModel.ProgressPercent = (double)task.Percent;
													DeleteWithWipingViewModel.RaisePropertyChanged("IsProgressVisible");
													DeleteWithWipingViewModel.RaisePropertyChanged("ProgressPercent");
													DeleteWithWipingViewModel.RaisePropertyChanged("ProgressPercentDisplay");
													RaisePropertyChanged("DeleteWithWipingViewModel");
												}
											}
										}
										else if (task.Type == JalsalioBCWipeTasks.Task.TaskType.WipeFreeSpace)
										{
											if (!WipeFreeSpaceViewModel.IsComplete)
											{
												if (task.Percent != null)
												{
													WipeFreeSpaceViewModel.ProcessDalObject(taskSetProgress);
													RaisePropertyChanged("WipeFreeSpaceViewModel");
												}
											}
										}
										else if (task.Type == JalsalioBCWipeTasks.Task.TaskType.PhysicalDiskVolumes)
										{
											if (!PhysicalDiskVolumesViewModel.IsComplete)
											{
												if (task.Percent != null)
												{
													PhysicalDiskVolumesViewModel.ProcessDalObject(taskSetProgress);
													// IsProgressVisible is raised on the disk-volume
													// slot itself as well as the slot property on this
													// set, so both bindings refresh.
													PhysicalDiskVolumesViewModel.RaisePropertyChanged("IsProgressVisible");
													RaisePropertyChanged("PhysicalDiskVolumesViewModel");
												}
											}
										}
									}
								}
							}
							else
							{
								// Transition from not started state to 0% state: also change state
								if (ProgressPercent == JalsalioBCWipeTasks.TaskSet.PercentUninitialized && taskSetProgress.Percent == 0)
								{
									// In the paused state only a report of exactly 0% while
									// progress is still uninitialized is acted on. Every other
									// report is ignored.
									Status = JalsalioBCWipeTasks.TaskSetStatus.Started;
									StatusDisplay = StatusDisplayRunningPercent;
									RaisePropertyChanged("Status");
									RaisePropertyChanged("StatusDisplay");
									RaisePropertyChanged("IsProgressVisible");
									RaisePropertyChanged("ProgressPercentDisplay");
								}
							}
						}
					}
					catch (Exception ex)
					{
						JalsalioUI.Windows.Diagnostics.DebugLogger.Instance.Log(ex);
					}
					finally
					{
						// The culture is restored whether or not this set's Id matched.
						JalsalioUI.Windows.Utils.SetCurrentThreadUICulture(culture);
					}
				}
			}
			else if (dalObject is JalsalioBCWipeMessages.WipingSchemeEvent && OptionsViewModel != null)
			{
				// A wiping-scheme event re-applies the current selection by name. The stored
				// SelectedWipingSchemeName is preferred; otherwise the selected entry's Name is
				// used, which is null when no entry is selected.
				if (!string.IsNullOrEmpty(OptionsViewModel.SelectedWipingSchemeName))
				{
					OptionsViewModel?.SelectWipingSchemeEntry(OptionsViewModel.SelectedWipingSchemeName);
				}
				else
				{
					OptionsViewModel?.SelectWipingSchemeEntry(OptionsViewModel.SelectedWipingSchemeEntry?.Name);
				}
			}
		}

		#endregion

		#region Data transfer

		/// <summary>
		/// Merges another TaskSetViewModel into this one field by field, keeping this object and
		/// its task view model instances. Arguments of any other type are ignored. StatusDisplay is
		/// assigned before Status, so the StatusDisplay setter judges the incoming text against
		/// this object's current status, not the incoming one.
		/// </summary>
		public override void UpdateFrom(JalsalioUI.MVVM.ViewModel.IViewModel viewModel, bool preserveCheckedElements = false)
		{
			if (viewModel is TaskSetViewModel)
			{
				var taskSetVM = viewModel as TaskSetViewModel;

				Name = taskSetVM.Name;
				OriginalName = taskSetVM.OriginalName;

				UserSID = taskSetVM.UserSID;
				UserDisplay = taskSetVM.UserDisplay;

				// Progress never moves backwards while the incoming set is Started. Example: this
				// shows 60 and the incoming Started copy 45, so it stays 60; with 70 it becomes
				// 70. For any other incoming status the value is copied as it is.
				if (taskSetVM.Status != JalsalioBCWipeTasks.TaskSetStatus.Started || ProgressPercent < taskSetVM.ProgressPercent)
					ProgressPercent = taskSetVM.ProgressPercent;

				StatusDisplay = taskSetVM.StatusDisplay;
				// An Undefined incoming status leaves the current one in place. Otherwise the
				// current value is reassigned, which the setter accepts because it equals _status
				// (unless it is NoStatus) and which re-raises the dependent notifications. Any
				// other incoming status still passes through the transition table and may be
				// refused.
				if (taskSetVM.Status != JalsalioBCWipeTasks.TaskSetStatus.Undefined)
				{
					Status = taskSetVM.Status;
				}
				else Status = Status;

				Size = taskSetVM.Size;
				FilesCount = taskSetVM.FilesCount;
				NextExecutionTime = taskSetVM.NextExecutionTime;
				NextExecutionTimeFixed = taskSetVM.NextExecutionTimeFixed;

				// Each task block saves the task's IsTurnedOn, lets the task merge itself, and
				// puts the saved flag back while IsDataInitialized is false.
				var isTurnedOn = false;
				// Local history
				if (LocalHistoryViewModel != null && taskSetVM.LocalHistoryViewModel != null)
				{
					isTurnedOn = LocalHistoryViewModel.IsTurnedOn;
					LocalHistoryViewModel.UpdateFrom(taskSetVM.LocalHistoryViewModel, preserveCheckedElements);
					if (!IsDataInitialized)
						LocalHistoryViewModel.IsTurnedOn = isTurnedOn;
				}

				// Internet history
				if (InternetHistoryViewModel != null && taskSetVM.InternetHistoryViewModel != null)
				{
					isTurnedOn = InternetHistoryViewModel.IsTurnedOn;
					InternetHistoryViewModel.UpdateFrom(taskSetVM.InternetHistoryViewModel, preserveCheckedElements);
					if (!IsDataInitialized)
						InternetHistoryViewModel.IsTurnedOn = isTurnedOn;
				}

				// File deletion
				if (DeleteWithWipingViewModel != null && taskSetVM.DeleteWithWipingViewModel != null)
				{
					isTurnedOn = DeleteWithWipingViewModel.IsTurnedOn;
					// File deletion merges without the preserveCheckedElements flag that the other
					// tasks receive.
					DeleteWithWipingViewModel.UpdateFrom(taskSetVM.DeleteWithWipingViewModel);
					if (!IsDataInitialized)
						DeleteWithWipingViewModel.IsTurnedOn = isTurnedOn;
				}

				// Free space
				if (WipeFreeSpaceViewModel != null && taskSetVM.WipeFreeSpaceViewModel != null)
				{
					isTurnedOn = WipeFreeSpaceViewModel.IsTurnedOn;
					if (taskSetVM.WipeFreeSpaceViewModel != null)
						WipeFreeSpaceViewModel.UpdateFrom(taskSetVM.WipeFreeSpaceViewModel, preserveCheckedElements);

					// Mark the leaves of the tree as not leaves (so that we can add the files of the new loaded list
					// and the old loaded ones will nnot remain orphaned)
					if (WipeFreeSpaceViewModel.Elements != null)
					{
						// Only the second level of the tree is re-marked. Top-level elements and
						// deeper levels keep their IsLeaf values.
						foreach (var element in WipeFreeSpaceViewModel.Elements)
						{
							if (element.SubElements != null)
							{
								foreach (var subElement in element.SubElements)
								{
									subElement.IsLeaf = false;
								}
							}
						}
						// Add the files new elements
						foreach (var element in taskSetVM.WipeFreeSpaceViewModel.Elements)
						{
							// Incoming elements are matched by Id. An element with an unknown Id
							// is attached to this set's tree, disabled and appended, and the
							// incoming object itself is added, so existing elements keep their
							// state.
							if (!WipeFreeSpaceViewModel.Elements.Any(el => el.Id == element.Id))
							{
								element.Tree = WipeFreeSpaceViewModel.RecordsTreeViewModel;
								element.IsEnabled = false;
								WipeFreeSpaceViewModel.RecordsTreeViewModel.Elements.Add(element);
							}
						}
					}

					if (!IsDataInitialized)
						WipeFreeSpaceViewModel.IsTurnedOn = isTurnedOn;
				}

				// Physical disk volumes
				if (PhysicalDiskVolumesViewModel != null && taskSetVM.PhysicalDiskVolumesViewModel != null)
				{
					isTurnedOn = PhysicalDiskVolumesViewModel.IsTurnedOn;
					PhysicalDiskVolumesViewModel.UpdateFrom(taskSetVM.PhysicalDiskVolumesViewModel, preserveCheckedElements);
					if (!IsDataInitialized)
						PhysicalDiskVolumesViewModel.IsTurnedOn = isTurnedOn;
				}

				// Each slot's TaskType is set to its fixed value after the merge, whatever the
				// incoming view models carried.
				LocalHistoryViewModel.TaskType = JalsalioBCWipeTasks.Task.TaskType.WipeLocalHistory;
				InternetHistoryViewModel.TaskType = JalsalioBCWipeTasks.Task.TaskType.WipeInternetHistory;
				DeleteWithWipingViewModel.TaskType = JalsalioBCWipeTasks.Task.TaskType.DeleteWithWiping;
				WipeFreeSpaceViewModel.TaskType = JalsalioBCWipeTasks.Task.TaskType.WipeFreeSpace;
				PhysicalDiskVolumesViewModel.TaskType = JalsalioBCWipeTasks.Task.TaskType.PhysicalDiskVolumes;

				if (ScheduleViewModel != null)
					ScheduleViewModel.UpdateFrom(taskSetVM.ScheduleViewModel);
				if (OptionsViewModel != null && taskSetVM.OptionsViewModel != null)
					OptionsViewModel.UpdateFrom(taskSetVM.OptionsViewModel);

				// Display, ownership, save and user-modified flags are taken from the incoming
				// instance without any check.
				IsDisplayed = taskSetVM.IsDisplayed;
				IsOfCurrentUser = taskSetVM.IsOfCurrentUser;
				IsSaveEnabled = taskSetVM.IsSaveEnabled;
				IsUserModified = taskSetVM.IsUserModified;

				RaisePropertyChanged("IsProgressVisible");
			}
		}
		#endregion

		#region Data for main window
		/// <summary>
		/// The five fixed task slots. GetTaskViewModel, Tasks, the conversion operator and most
		/// derived properties reach the tasks only through these names.
		/// </summary>
		public ElementsTaskViewModel LocalHistoryViewModel { get; set; }

		public ElementsTaskViewModel InternetHistoryViewModel { get; set; }

		public FilesTaskViewModel DeleteWithWipingViewModel { get; set; }

		public VolumeElementsTaskViewModel WipeFreeSpaceViewModel { get; set; }

		public DriveElementsTaskViewModel PhysicalDiskVolumesViewModel { get; set; }

		public ScheduleViewModel ScheduleViewModel { get; set; }

		public TaskSetOptionsViewModel OptionsViewModel { get; set; }
		#endregion

		/// <summary>
		/// Writes NoStatus straight into the backing field, because the Status setter ignores
		/// NoStatus. The same notifications as an accepted change follow, except IsProgressVisible,
		/// IsEditable and the taskbar ones, and StatusDisplay is added. The main view model's
		/// task-set view is refreshed later on the UI thread.
		/// </summary>
		public void SetNoStatus()
		{
			_status = JalsalioBCWipeTasks.TaskSetStatus.NoStatus;
			LocalHistoryViewModel?.RaisePropertyChanged("Status");
			LocalHistoryViewModel?.RaisePropertyChanged("IsComplete");
			InternetHistoryViewModel?.RaisePropertyChanged("Status");
			InternetHistoryViewModel?.RaisePropertyChanged("IsComplete");
			DeleteWithWipingViewModel?.RaisePropertyChanged("Status");
			DeleteWithWipingViewModel?.RaisePropertyChanged("IsComplete");
			WipeFreeSpaceViewModel?.RaisePropertyChanged("Status");
			WipeFreeSpaceViewModel?.RaisePropertyChanged("IsComplete");
			PhysicalDiskVolumesViewModel?.RaisePropertyChanged("Status");
			PhysicalDiskVolumesViewModel?.RaisePropertyChanged("IsComplete");
			RaisePropertyChanged("StartStopButtonText");
			RaisePropertyChanged("StartStopButtonTooltip");
			RaisePropertyChanged("IsRunning");
			RaisePropertyChanged("NextExecutionTimeDisplay");
			RaisePropertyChanged("NextExecutionTimeFixed");
			RaisePropertyChanged("IsStartable");
			RaisePropertyChanged("IsStoppable");
			RaisePropertyChanged("IsStopping");
			RaisePropertyChanged("IsStartStopEnabled");
			RaisePropertyChanged("StatusDisplay");
			// BeginInvoke queues the collection-view refresh on the UI thread and returns at once,
			// so the caller does not wait for it.
			System.Windows.Application.Current.Dispatcher.BeginInvoke(
			DispatcherPriority.Normal, new Action(() =>
			{
				MainViewModel.UpdateTaskSetsCollectionView();
			}));
		}

		#region Status
		/// <summary>
		/// Backing field for Status. SetNoStatus writes it directly, and every other change goes
		/// through the setter.
		/// </summary>
		private JalsalioBCWipeTasks.TaskSetStatus _status;
		public JalsalioBCWipeTasks.TaskSetStatus Status
		{
			get
			{
				return _status;
			}
			set
			{
				// NoStatus is never accepted through the setter; SetNoStatus is the only way to
				// reach it.
				if (value != JalsalioBCWipeTasks.TaskSetStatus.NoStatus)
				{
					// A change is applied when the transition table allows it or the value is
					// unchanged. The second case lets a caller re-raise the notifications by
					// assigning the current status. Refused changes are dropped without any
					// signal, except for Error below.
					if (IsValidStatusChangeTo(value) || _status == value)
					{
						// Finishing a running set first marks each non-null task Finished with its
						// completion mark shown, then blocks the calling thread for one second
						// before the set's own status changes.
						if (IsRunning && value == JalsalioBCWipeTasks.TaskSetStatus.Finished)
						{
							if (LocalHistoryViewModel != null) { LocalHistoryViewModel.IsCompleteDisplayed = true; LocalHistoryViewModel.Status = JalsalioBCWipeTasks.TaskStatus.Finished; }
							if (InternetHistoryViewModel != null) { InternetHistoryViewModel.IsCompleteDisplayed = true; InternetHistoryViewModel.Status = JalsalioBCWipeTasks.TaskStatus.Finished; }
							if (DeleteWithWipingViewModel != null) { DeleteWithWipingViewModel.IsCompleteDisplayed = true; DeleteWithWipingViewModel.Status = JalsalioBCWipeTasks.TaskStatus.Finished; }
							if (WipeFreeSpaceViewModel != null) { WipeFreeSpaceViewModel.IsCompleteDisplayed = true; WipeFreeSpaceViewModel.Status = JalsalioBCWipeTasks.TaskStatus.Finished; }
							if (PhysicalDiskVolumesViewModel != null) { PhysicalDiskVolumesViewModel.IsCompleteDisplayed = true; PhysicalDiskVolumesViewModel.Status = JalsalioBCWipeTasks.TaskStatus.Finished; }

							Thread.Sleep(1000);
						}
						// Kept so that a repeated Finished-to-Finished assignment does not
						// re-notify the taskbar properties.
						var oldStatus = _status;
						_status = value;
						LocalHistoryViewModel?.RaisePropertyChanged("Status");
						LocalHistoryViewModel?.RaisePropertyChanged("IsComplete");
						InternetHistoryViewModel?.RaisePropertyChanged("Status");
						InternetHistoryViewModel?.RaisePropertyChanged("IsComplete");
						DeleteWithWipingViewModel?.RaisePropertyChanged("Status");
						DeleteWithWipingViewModel?.RaisePropertyChanged("IsComplete");
						WipeFreeSpaceViewModel?.RaisePropertyChanged("Status");
						WipeFreeSpaceViewModel?.RaisePropertyChanged("IsComplete");
						PhysicalDiskVolumesViewModel?.RaisePropertyChanged("Status");
						PhysicalDiskVolumesViewModel?.RaisePropertyChanged("IsComplete");
						RaisePropertyChanged("StartStopButtonText");
						RaisePropertyChanged("StartStopButtonTooltip");
						RaisePropertyChanged("IsRunning");
						RaisePropertyChanged("NextExecutionTimeDisplay");
						RaisePropertyChanged("NextExecutionTimeFixed");
						RaisePropertyChanged("IsStartable");
						RaisePropertyChanged("IsStoppable");
						RaisePropertyChanged("IsStopping");
						RaisePropertyChanged("IsStartStopEnabled");
						RaisePropertyChanged("IsProgressVisible");
						RaisePropertyChanged("IsEditable");

						// Taskbar progress state, value and description on the main view model are
						// re-notified on any change except Finished to Finished.
						if (oldStatus != JalsalioBCWipeTasks.TaskSetStatus.Finished || _status != JalsalioBCWipeTasks.TaskSetStatus.Finished)
						{
							MainViewModel.RaisePropertyChanged("TaskbarItemProgressState");
							MainViewModel.RaisePropertyChanged("TaskbarItemProgress");
							MainViewModel.RaisePropertyChanged("TaskbarItemDescription");
						}
						// Queued on the UI thread with BeginInvoke. The refresh is skipped when no
						// Application is running.
						Application.Current?.Dispatcher.BeginInvoke(
						DispatcherPriority.Normal, new Action(() =>
						{
							MainViewModel.UpdateTaskSetsCollectionView();
						}));
					}
				}

				// Required to update list view entry (update of displayed task set status)
				if (value == JalsalioBCWipeTasks.TaskSetStatus.Error)
				{
					// Runs outside the acceptance check, so Error raises a Status notification
					// even when the change was refused or the value is unchanged.
					RaisePropertyChanged("Status");
				}
			}
		}
		#endregion

		#region Status display
		private string _statusDisplay;
		public override string StatusDisplay
		{
			get
			{
				return _statusDisplay;
			}
			// The stored text depends on the current Status, so assign Status first. QueuedAsap
			// ignores the value and shows the running-percent text. Started and Resumed keep
			// non-empty text without a backslash, but leave the old text while computer-state
			// visuals are updating; empty or backslash-containing text is replaced by the
			// running-percent text. Any other status keeps only non-empty, backslash-free text
			// while IsStatusShouldIncludeDate holds. A notification is raised in every case.
			set
			{
				if (Status == JalsalioBCWipeTasks.TaskSetStatus.QueuedAsap)
					_statusDisplay = StatusDisplayRunningPercent;
				else if (Status == JalsalioBCWipeTasks.TaskSetStatus.Started || Status == JalsalioBCWipeTasks.TaskSetStatus.Resumed)
				{
					if (!string.IsNullOrEmpty(value))
					{
						if (!value.Contains("\\"))
						{
							if (!MainViewModel.IsComputerStateVisualDataUpdatingInProgress)
								_statusDisplay = value;
						}
						else
						{
							// We have some file name displayed instead of a status
							_statusDisplay = StatusDisplayRunningPercent;
						}
					}
					else
					{
						_statusDisplay = StatusDisplayRunningPercent;
					}
				}
				else
				{
					if (!string.IsNullOrEmpty(value) && !value.Contains("\\") && IsStatusShouldIncludeDate())
					{
						_statusDisplay = value;
					}
				}
				RaisePropertyChanged("StatusDisplay");
			}
		}

		/// <summary>
		/// Lists the statuses whose display text carries a date after the status word. Outside
		/// running states it also decides whether the StatusDisplay setter stores new text.
		/// </summary>
		public bool IsStatusShouldIncludeDate()
		{
			return Status == JalsalioBCWipeTasks.TaskSetStatus.Assigned
								|| Status == JalsalioBCWipeTasks.TaskSetStatus.Modified
								|| Status == JalsalioBCWipeTasks.TaskSetStatus.Queued
								|| Status == JalsalioBCWipeTasks.TaskSetStatus.QueuedAsap
								|| Status == JalsalioBCWipeTasks.TaskSetStatus.Started
								|| Status == JalsalioBCWipeTasks.TaskSetStatus.Finished
								|| Status == JalsalioBCWipeTasks.TaskSetStatus.Error;
		}

		/// <summary>
		/// For dated statuses, returns the first space-separated word of the stored display text,
		/// so a status of several words is cut to its first word. Example: "Assigned" followed by a
		/// date and time gives "Assigned". For other statuses, or when no text is stored, it uses
		/// the default localized name of Status. Split always yields at least one element for a
		/// non-null string.
		/// </summary>
		public string DateIncludingStatusDisplayStatusString
		{
			get
			{
				if (IsStatusShouldIncludeDate() && _statusDisplay != null)
				{
					var statusWords = _statusDisplay.Split(' ');
					// Move the status string
					if (statusWords.Length > 0)
						return statusWords[0];
				}
				return GetTaskSetStatusDisplayDefault(Status);
			}
		}
		#endregion

		#region Calculations
		/// <summary>
		/// Both queue variants count as queued.
		/// </summary>
		public bool IsQueued
		{
			get { return Status == JalsalioBCWipeTasks.TaskSetStatus.Queued || Status == JalsalioBCWipeTasks.TaskSetStatus.QueuedAsap; }
		}

		/// <summary>
		/// Paused is not running, but IsExecuting below counts it.
		/// </summary>
		public override bool IsRunning
		{
			get { return Status == JalsalioBCWipeTasks.TaskSetStatus.Started || Status == JalsalioBCWipeTasks.TaskSetStatus.Resumed; }
		}

		public bool IsExecuting
		{
			get { return Status == JalsalioBCWipeTasks.TaskSetStatus.Started || Status == JalsalioBCWipeTasks.TaskSetStatus.Paused || Status == JalsalioBCWipeTasks.TaskSetStatus.Resumed; }
		}

		/// <summary>
		/// Editing needs the set to be displayed, the disk-volume task off, and the set neither
		/// queued nor executing, so Paused also blocks editing. PhysicalDiskVolumesViewModel must
		/// be non-null for this to evaluate.
		/// </summary>
		public override bool IsEditable
		{
			get { return IsDisplayed && !PhysicalDiskVolumesViewModel.IsTurnedOn && !IsQueued && !IsExecuting; }
		}

		/// <summary>
		/// Deletion is blocked while the set is queued, started, paused or resumed.
		/// </summary>
		public override bool IsDeletable
		{
			get { return !IsQueued && !IsExecuting; }
		}

		/// <summary>
		/// Paused hides the progress bar, although progress events are still accepted while paused.
		/// </summary>
		public override bool IsProgressVisible
		{
			get { return Status == JalsalioBCWipeTasks.TaskSetStatus.Started
							|| Status == JalsalioBCWipeTasks.TaskSetStatus.Resumed; }
		}

		/// <summary>
		/// Can be started / resumed
		/// </summary>
		public override bool IsStartable
		{
			get
			{
				// Stopped, Paused, Queued, QueuedAsap, Started and Resumed are not startable.
				// Because IsStoppable only covers Started, the start/stop button is disabled for a
				// Paused set.
				return Status == JalsalioBCWipeTasks.TaskSetStatus.Error
					|| Status == JalsalioBCWipeTasks.TaskSetStatus.Assigned
					|| Status == JalsalioBCWipeTasks.TaskSetStatus.Details
					|| Status == JalsalioBCWipeTasks.TaskSetStatus.Finished
					|| Status == JalsalioBCWipeTasks.TaskSetStatus.IsNotStarted
					|| Status == JalsalioBCWipeTasks.TaskSetStatus.Modified;
			}
		}

		public bool IsMultipleTimesRunnable
		{
			// False whenever the disk-volume task is turned on. PhysicalDiskVolumesViewModel must
			// be non-null.
			get { return !PhysicalDiskVolumesViewModel.IsTurnedOn; }
		}

		/// <summary>
		/// Can be paused / stopped
		/// </summary>
		public override bool IsStoppable
		{
			get
			{
				// Only Started counts. A Resumed set shows as running but is not stoppable through
				// this flag.
				return Status == JalsalioBCWipeTasks.TaskSetStatus.Started;
			}
		}

		private bool IsStopping
		{
			get
			{
				return Status == JalsalioBCWipeTasks.TaskSetStatus.Stopped;
			}
		}

		/// <summary>
		/// Also requires the set to belong to the current user. Example: a Finished set of another
		/// user is disabled; the same set of the current user is enabled as startable.
		/// </summary>
		public override bool IsStartStopEnabled
		{
			get { return (IsStartable || IsStoppable) && !IsStopping && IsOfCurrentUser; }
		}

		public long Size { get; set; }

		public int FilesCount { get; set; }

		public override string StartStopButtonText
		{
			get
			{
				// Only Started shows Stop. Every other status, listed or not, falls through to
				// Start.
				switch (Status)
				{
					// Pausable
					case JalsalioBCWipeTasks.TaskSetStatus.Started: return DisplayString.Stop;

					// Startable
					case JalsalioBCWipeTasks.TaskSetStatus.Assigned:
					case JalsalioBCWipeTasks.TaskSetStatus.Modified:
					case JalsalioBCWipeTasks.TaskSetStatus.Error:
					case JalsalioBCWipeTasks.TaskSetStatus.Stopped:
					case JalsalioBCWipeTasks.TaskSetStatus.IsNotStarted:
					case JalsalioBCWipeTasks.TaskSetStatus.Finished:
						return DisplayString.Start;

					default: return DisplayString.Start;
				}
			}
		}

		public override string StartStopButtonTooltip
		{
			get
			{
				// The listed idle statuses get the task-set start tooltip. Unlisted ones such as
				// Paused, Queued or Resumed fall to the plain Start text.
				switch (Status)
				{
					case JalsalioBCWipeTasks.TaskSetStatus.Started: return DisplayString.StopTaskSet;
					case JalsalioBCWipeTasks.TaskSetStatus.Assigned:
					case JalsalioBCWipeTasks.TaskSetStatus.Modified:
					case JalsalioBCWipeTasks.TaskSetStatus.Error:
					case JalsalioBCWipeTasks.TaskSetStatus.Stopped:
					case JalsalioBCWipeTasks.TaskSetStatus.IsNotStarted:
					case JalsalioBCWipeTasks.TaskSetStatus.Finished:
						return DisplayString.StartTaskSet;
					default: return DisplayString.Start;
				}
			}
		}

		private DateTime _nextExecutionTime;
		public DateTime NextExecutionTime
		{
			get { return _nextExecutionTime; }
			// Changing the time notifies only NextExecutionTimeDisplay. NextExecutionTimeFixed is
			// not touched.
			set
			{
				_nextExecutionTime = value;
				RaisePropertyChanged("NextExecutionTimeDisplay");
			}
		}

		public string NextExecutionTimeFixed { get; set; }

		public override string NextExecutionTimeDisplay
		{
			// Checks run in priority order. A finished one-time schedule shows nothing, and an
			// ASAP one-time schedule shows "asap". A startup schedule before user edits, or any
			// logon or logoff/shutdown schedule, shows nothing. Invalid or calculated marker dates
			// show a warning or "calculated". Queued, Started and Paused show fixed texts.
			// Otherwise a future time, or any periodic schedule, is shown as a time; anything else
			// is empty. ScheduleViewModel must be non-null.
			get
			{
				string result;
				try
				{
					// Quick executable task sets has no date displayed
					if (Status == JalsalioBCWipeTasks.TaskSetStatus.Finished && ScheduleViewModel.Kind == ViewModel.Task.ScheduleViewModel.ScheduleKind.Once)
						result = string.Empty;
					else
						// Immediately executable task sets only displays 'asap'
						if (ScheduleViewModel.IsAsap && ScheduleViewModel.Kind == ViewModel.Task.ScheduleViewModel.ScheduleKind.Once)
						result = DisplayString.Asap;
					else
					// Task sets that are by default 'at system/user logon/logoff' have no date displayed when they are created
					if ((!IsUserModified && ScheduleViewModel.Kind == ScheduleViewModel.ScheduleKind.AtStartup)
						|| ScheduleViewModel.Kind == ScheduleViewModel.ScheduleKind.AtUserLogon
						|| ScheduleViewModel.Kind == ScheduleViewModel.ScheduleKind.AtUserLogoffShutdown)
						result = string.Empty;
					else
					// Check for invalid times
					if (NextExecutionTime.Date == JalsalioUI.Utils.DateTimeUtils.DateTimeNotValid.Date)
						result = DisplayString.WarningNotEnoughValidDataSupplied;
					else
					// Check for invalid times
					if (NextExecutionTime.Date == JalsalioUI.Utils.DateTimeUtils.DateTimeCalculated.Date)
						result = DisplayString.Calculated;
					else
					// Starting / stopping is handled by task state events for the tasks
					if (Status == JalsalioBCWipeTasks.TaskSetStatus.Queued || Status == JalsalioBCWipeTasks.TaskSetStatus.QueuedAsap)
						result = DisplayString.TaskStateStarting;
					else
					if (Status == JalsalioBCWipeTasks.TaskSetStatus.Started)
						result = DisplayString.TaskSetRunning;
					else
					if (Status == JalsalioBCWipeTasks.TaskSetStatus.Paused)
						result = DisplayString.Paused;
					else
					if (NextExecutionTime > DateTime.Now
						|| (Status != JalsalioBCWipeTasks.TaskSetStatus.Started && ScheduleViewModel.IsEveryPeriod))
					{
						// Example: a time later today goes through GetDisplayDateTime. Another day
						// gives the short date, a comma, the localized "at" word and the short
						// time.
						if (NextExecutionTime.Date == DateTime.Today)
							result = DisplayString.GetDisplayDateTime(NextExecutionTime);
						else
							result = NextExecutionTime.ToString("d") + ", " + DisplayString.At_time + " " + NextExecutionTime.ToString("t");
					}
					else
						result = string.Empty;
				}
				finally
				{
					// Raises a NextExecutionTimeFixed notification on every read of the display
					// value, even when a branch throws.
					RaisePropertyChanged("NextExecutionTimeFixed");
				}
				return result;
			}
		}

		public override TimeSpan EstimatedTime
		{
			get
			{
				// Sums the estimates of turned-on tasks only. All five slots must be non-null for
				// this to evaluate.
				return ((LocalHistoryViewModel.IsTurnedOn) ? LocalHistoryViewModel.EstimatedTime : TimeSpan.Zero)
					+ ((InternetHistoryViewModel.IsTurnedOn) ? InternetHistoryViewModel.EstimatedTime : TimeSpan.Zero)
					+ ((DeleteWithWipingViewModel.IsTurnedOn) ? DeleteWithWipingViewModel.EstimatedTime : TimeSpan.Zero)
					+ ((WipeFreeSpaceViewModel.IsTurnedOn) ? WipeFreeSpaceViewModel.EstimatedTime : TimeSpan.Zero)
					+ ((PhysicalDiskVolumesViewModel.IsTurnedOn) ? PhysicalDiskVolumesViewModel.EstimatedTime : TimeSpan.Zero)
					;
			}
		}

		/// <summary>
		/// This estimation takes wiping scheme into account
		/// </summary>
		public override TimeSpan EffectiveEstimatedTime
		{
			get
			{
				// Calculate the effective estimation: multiply it by the count of passes
				// and plus time for advanced wiping
				var estimation = EstimatedTime;
				// Example: a 10-minute estimate with a three-pass scheme and verification on gives
				// 4 passes, so 40 minutes. Both NTFS options add 30 seconds each, giving 41
				// minutes. Without a selected scheme the estimate is not multiplied, and a scheme
				// with no passes and no verification gives zero before the NTFS additions.
				if (OptionsViewModel != null)
				{
					if (OptionsViewModel.SelectedWipingSchemeEntry != null)
					{
						var passCount = OptionsViewModel.SelectedWipingSchemeEntry.Passes.Count;
						if (OptionsViewModel.VerifyLastPass)
							++passCount;
						estimation = TimeSpan.FromTicks(estimation.Ticks * passCount);
					}

					// NTFS transaction log file
					if (OptionsViewModel.WipeNtfsTransactionLogFile)
						estimation = estimation.Add(TimeSpan.FromSeconds(30));
					// NTFS MFT metadata records
					if (OptionsViewModel.WipeNtfsMftRecords)
						estimation = estimation.Add(TimeSpan.FromSeconds(30));
				}

				return estimation;
			}
		}

		public override bool IsNotEmpty
		{
			get
			{
				// True when at least one non-null task is turned on. An empty set cannot be told
				// apart from one whose slots are all turned off.
				return (LocalHistoryViewModel != null && LocalHistoryViewModel.IsTurnedOn)
					|| (InternetHistoryViewModel != null && InternetHistoryViewModel.IsTurnedOn)
					|| (DeleteWithWipingViewModel != null && DeleteWithWipingViewModel.IsTurnedOn)
					|| (WipeFreeSpaceViewModel != null && WipeFreeSpaceViewModel.IsTurnedOn)
					|| (PhysicalDiskVolumesViewModel != null && PhysicalDiskVolumesViewModel.IsTurnedOn)
					;
			}
		}

		public override bool IsViewable
		{
			get
			{
				// Queued, QueuedAsap, Resumed, Deleted and any status not listed here are not
				// viewable.
				return Status == JalsalioBCWipeTasks.TaskSetStatus.Error
					|| Status == JalsalioBCWipeTasks.TaskSetStatus.Assigned
					|| Status == JalsalioBCWipeTasks.TaskSetStatus.Modified
					|| Status == JalsalioBCWipeTasks.TaskSetStatus.Started
					|| Status == JalsalioBCWipeTasks.TaskSetStatus.IsNotStarted
					|| Status == JalsalioBCWipeTasks.TaskSetStatus.Stopped
					|| Status == JalsalioBCWipeTasks.TaskSetStatus.Paused
					|| Status == JalsalioBCWipeTasks.TaskSetStatus.Finished
					|| Status == JalsalioBCWipeTasks.TaskSetStatus.Details;
			}
		}
		#endregion

		public bool IsSystemRestoreWarningRequired { get; set; }

		private void MainViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Keeps IsSaveEnabled in step with the main view model's wiping-scheme list
			// availability. All other property names are ignored.
			if (e.PropertyName == "IsWipingSchemeListAvailable")
			{
				IsSaveEnabled = MainViewModel.IsWipingSchemeListAvailable;
				RaisePropertyChanged("IsSaveEnabled");
			}
		}

		#region Commands' methods (QUERIES)
		/// <summary>
		/// Resets per-item completion marks and each task's completion display. Only top-level
		/// elements of each tree are reset. Each task uses its own sources: both record trees for
		/// local history, the record tree for internet history and free space, file entries for
		/// deletion, and the custom tree for disk volumes.
		/// </summary>
		public void ClearAllIsComplete()
		{
			//
			// Clear 'IsComplete' mark (the mark is used to display a check mark next to a progressed item)
			//

			// Local history
			if (LocalHistoryViewModel != null)
			{
				// RecordsTreeViewModel itself must be non-null; only its Elements collection is
				// checked for null or empty.
				if (LocalHistoryViewModel.RecordsTreeViewModel.Elements != null && LocalHistoryViewModel.RecordsTreeViewModel.Elements.Count > 0)
				{
					foreach (var element in LocalHistoryViewModel.RecordsTreeViewModel.Elements)
						element.IsComplete = false;
				}
				if (LocalHistoryViewModel.CustomRecordsTreeViewModel.Elements != null && LocalHistoryViewModel.CustomRecordsTreeViewModel.Elements.Count > 0)
				{
					foreach (var element in LocalHistoryViewModel.CustomRecordsTreeViewModel.Elements)
						element.IsComplete = false;
				}
				LocalHistoryViewModel.IsCompleteDisplayed = false;
			}

			// Internet cache
			if (InternetHistoryViewModel != null)
			{
				if (InternetHistoryViewModel.RecordsTreeViewModel.Elements != null && InternetHistoryViewModel.RecordsTreeViewModel.Elements.Count > 0)
				{
					foreach (var element in InternetHistoryViewModel.RecordsTreeViewModel.Elements)
						element.IsComplete = false;
				}
				InternetHistoryViewModel.IsCompleteDisplayed = false;
			}

			// Delete with wiping
			if (DeleteWithWipingViewModel != null)
			{
				if (DeleteWithWipingViewModel.FilesEntries != null && DeleteWithWipingViewModel.FilesEntries.Count > 0)
				{
					foreach (var element in DeleteWithWipingViewModel.FilesEntries)
						element.IsComplete = false;
				}
				DeleteWithWipingViewModel.IsCompleteDisplayed = false;
			}

			// Wipe free space
			if (WipeFreeSpaceViewModel != null)
			{
				if (WipeFreeSpaceViewModel.RecordsTreeViewModel.Elements != null && WipeFreeSpaceViewModel.RecordsTreeViewModel.Elements.Count > 0)
				{
					foreach (var element in WipeFreeSpaceViewModel.RecordsTreeViewModel.Elements)
						element.IsComplete = false;
				}
				WipeFreeSpaceViewModel.IsCompleteDisplayed = false;
			}

			// Physical disk drives and volumes free space
			if (PhysicalDiskVolumesViewModel != null)
			{
				if (PhysicalDiskVolumesViewModel.CustomRecordsTreeViewModel.Elements != null && PhysicalDiskVolumesViewModel.CustomRecordsTreeViewModel.Elements.Count > 0)
				{
					foreach (var element in PhysicalDiskVolumesViewModel.CustomRecordsTreeViewModel.Elements)
						element.IsComplete = false;
				}
				PhysicalDiskVolumesViewModel.IsCompleteDisplayed = false;
			}
		}
		#endregion

		#region Verbose mode messaging
		public void StartVerboseMode()
		{
			// Tells the model to turn detailed logging on, tagged with this view model's id and
			// the task set id. EndVerboseMode sends the matching off event.
			MainViewModel.Model.SendEventDetailedLogOn(ViewModelId, Id);
		}

		public void EndVerboseMode()
		{
			MainViewModel.Model.SendEventDetailedLogOff(ViewModelId, Id);
		}
		#endregion

		#region Edit mode messaging
		public void StartEditMode()
		{
			// Tells the model that editing has started for this set, with the same pair of ids.
			// EndEditMode sends the matching off event.
			MainViewModel.Model.SendEventEditModeOn(ViewModelId, Id);
		}

		public void EndEditMode()
		{
			MainViewModel.Model.SendEventEditModeOff(ViewModelId, Id);
		}
		#endregion

		/// <summary>
		/// Required to update checked items in a checked items list view
		/// </summary>
		public void UpdateCheckedItemsViews()
		{
			// Dispatcher.Invoke runs synchronously on the UI thread, so the caller waits until
			// every view source is rebuilt; without a current Application nothing happens. Local
			// history's view combines its standard and custom record trees. File deletion has no
			// checked-items view here. The disk-volume SSD view is built once and only re-notified
			// afterwards.
			Application.Current?.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
			{
				if (LocalHistoryViewModel != null)
				{
					LocalHistoryViewModel.InitCheckedItemsViewSource(LocalHistoryViewModel.RecordsTreeViewModel.Elements.Concat(LocalHistoryViewModel.CustomRecordsTreeViewModel.Elements));
					LocalHistoryViewModel.RaisePropertyChanged("CheckedItemsView");
					LocalHistoryViewModel.RaisePropertyChanged("CheckedItemsViewSource");
				}

				if (InternetHistoryViewModel != null)
				{
					InternetHistoryViewModel.InitCheckedItemsViewSource(InternetHistoryViewModel.RecordsTreeViewModel.Elements);
					InternetHistoryViewModel.RaisePropertyChanged("CheckedItemsView");
					InternetHistoryViewModel.RaisePropertyChanged("CheckedItemsViewSource");
				}

				if (WipeFreeSpaceViewModel != null)
				{
					WipeFreeSpaceViewModel.InitCheckedItemsViewSource(WipeFreeSpaceViewModel.RecordsTreeViewModel.Elements);
					WipeFreeSpaceViewModel.RaisePropertyChanged("CheckedItemsView");
					WipeFreeSpaceViewModel.RaisePropertyChanged("CheckedItemsViewSource");
				}
				if (PhysicalDiskVolumesViewModel != null)
				{
					if (PhysicalDiskVolumesViewModel.SsdsView == null)
						PhysicalDiskVolumesViewModel.InitSsdsView(PhysicalDiskVolumesViewModel.CustomRecordsTreeViewModel.Elements);
					PhysicalDiskVolumesViewModel.RaisePropertyChanged("SsdsView");
					PhysicalDiskVolumesViewModel.RaisePropertyChanged("CheckedItemsView");
					PhysicalDiskVolumesViewModel.RaisePropertyChanged("CheckedItemsViewSource");
				}
			}));
		}

		#region Task sets
		public TaskSetViewModel MakeCopy()
		{
			// Converts this set to a data-layer TaskSet and builds a new view model from it for
			// the current user. The copy then loses its status, gets a new view-model id, has all
			// file entries checked and all free-space elements initialized.
			var copy = TaskSetUtils.CreateTaskSetViewModel((JalsalioBCWipeTasks.TaskSet)this, MainViewModel.Model.ComputerState.CurrentUser.Id);
			copy.SetNoStatus();
			copy.ViewModelId = MainViewModel.GetNewViewModelId();

			copy.DeleteWithWipingViewModel.CheckAllFileEntries();
			copy.WipeFreeSpaceViewModel.InitializeAllElements();

			return copy;
		}

		/// <summary>
		/// Call it in the instances of the inherited tasks in order to provide the latest presence of that instance.
		/// </summary>
		public ITaskViewModel GetTaskViewModel(JalsalioBCWipeTasks.Task.TaskType taskType)
		{
			// Maps each of the five task types to its slot. Any other type, or an empty slot,
			// gives null.
			if (taskType == JalsalioBCWipeTasks.Task.TaskType.WipeLocalHistory)
			{
				return LocalHistoryViewModel;
			}
			else if (taskType == JalsalioBCWipeTasks.Task.TaskType.WipeInternetHistory)
			{
				return InternetHistoryViewModel;
			}
			else if (taskType == JalsalioBCWipeTasks.Task.TaskType.DeleteWithWiping)
			{
				return DeleteWithWipingViewModel;
			}
			else if (taskType == JalsalioBCWipeTasks.Task.TaskType.WipeFreeSpace)
			{
				return WipeFreeSpaceViewModel;
			}
			else if (taskType == JalsalioBCWipeTasks.Task.TaskType.PhysicalDiskVolumes)
			{
				return PhysicalDiskVolumesViewModel;
			}
			return null;
		}
		#endregion

		#region Display
		public static string GetTaskSetStatusDisplayDefault(JalsalioBCWipeTasks.TaskSetStatus status)
		{
			// Being static, this method takes display strings from the MvvmLight SimpleIoc default
			// container instead of an instance. Resumed shares the running text with Started.
			// NoStatus and any status without a case give an empty string.
			var displayStrings = SimpleIoc.Default.GetInstance<DisplayString>();
			switch (status)
			{
				case JalsalioBCWipeTasks.TaskSetStatus.NoStatus:
					return string.Empty;

				case JalsalioBCWipeTasks.TaskSetStatus.Assigned:
					return displayStrings.TaskStateAssigned;

				case JalsalioBCWipeTasks.TaskSetStatus.Modified:
					return displayStrings.TaskStateModified;

				case JalsalioBCWipeTasks.TaskSetStatus.Deleted:
					return displayStrings.TaskStateModified;

				case JalsalioBCWipeTasks.TaskSetStatus.Error:
					return displayStrings.TaskStateError;

				case JalsalioBCWipeTasks.TaskSetStatus.Started:
					return displayStrings.TaskSetRunning;

				case JalsalioBCWipeTasks.TaskSetStatus.Stopped:
					return displayStrings.TaskStateStopping;

				case JalsalioBCWipeTasks.TaskSetStatus.IsNotStarted:
					return displayStrings.TaskStateIsNotStarted;

				case JalsalioBCWipeTasks.TaskSetStatus.Queued:
					return displayStrings.TaskStateQueued;

				case JalsalioBCWipeTasks.TaskSetStatus.QueuedAsap:
					return displayStrings.TaskStateQueuedAsap;

				case JalsalioBCWipeTasks.TaskSetStatus.Finished:
					return displayStrings.TaskStateFinished;

				case JalsalioBCWipeTasks.TaskSetStatus.Paused:
					return displayStrings.TaskStatePaused;

				case JalsalioBCWipeTasks.TaskSetStatus.Resumed:
					return displayStrings.TaskSetRunning;

				case JalsalioBCWipeTasks.TaskSetStatus.Details:
					return displayStrings.TaskStateDetails;

				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Task set status might include date (between word 'on' and time) 
		/// </summary>
		private static string GetLastStatusStatus(string lastStatus)
		{
			// Strips a trailing date or time from text split on single spaces. It tries the last
			// two words as one date, then the last word as a date other than today, then the first
			// word starting with a digit if it is second to last or last; otherwise it drops the
			// last two words anyway. Fewer than two words return the input unchanged. Example:
			// "Finished 5 items" gives "Finished" through the digit rule.
			var words = lastStatus.Split(' ');
			var date = DateTime.MinValue;
			var tmp = string.Empty;

			if (words.Length >= 2)
			{
				// Try 2 last words first: 10.10.10 12:11:12
				if (DateTime.TryParse(words[words.Length - 2] + " " + words[words.Length - 1], out date))
				{
					for (var i = 0; i <= words.Length - 3; ++i)
						tmp += words[i] + " ";
					return tmp.Trim(' ');
				}

				// Then try the last word: 10.10.10; 12:11:12
				if (DateTime.TryParse(words[words.Length - 1], out date))
				{
					if (date.Date != DateTime.Now.Date)
					{
						for (var i = 0; i <= words.Length - 2; ++i)
							tmp += words[i] + " ";
						return tmp.Trim(' ');
					}
				}

				// Try by analyzing separate words and double versions of 2 last words
				for (var i = 0; i <= words.Length - 1; ++i)
				{
					// Input must use single spaces. An empty word from doubled spaces makes
					// words[i][0] throw.
					if (char.IsDigit(words[i][0]))
					{
						// Try second last word -> last one as a date
						if (i == words.Length - 2)
						{
							for (var j = 0; j <= words.Length - 3; ++j)
								tmp += words[j] + " ";
							return tmp.Trim(' ');
						}
						// Try last word
						else if (i == words.Length - 1)
						{
							for (var j = 0; j <= words.Length - 2; ++j)
								tmp += words[j] + " ";
							return tmp.Trim(' ');
						}
					}
				}
				// Fallback: remove 2 last words
				for (var i = 0; i <= words.Length - 3; ++i)
					tmp += words[i] + " ";
				return tmp.Trim(' ');
			}
			return lastStatus;
		}

		/// <summary>
		/// Reads the last word, after its first two characters, as a hexadecimal number taken as
		/// Unix time in milliseconds, converts it to local time and formats it. Empty input, fewer
		/// than two words, a non-hex tail or a time the conversion rejects all give an empty
		/// string. A last word shorter than two characters makes Substring throw.
		/// </summary>
		private string GetLastStatusDateDisplay(string lastStatus)
		{
			if (string.IsNullOrEmpty(lastStatus))
				return string.Empty;

			var words = lastStatus.Split(' ');
			if (words != null
				&& words.Length >= 2)
			{
				var helper = 0ul;
				if (UInt64.TryParse(words[words.Length - 1].Substring(2),
					System.Globalization.NumberStyles.HexNumber,
					System.Globalization.CultureInfo.InvariantCulture,
					out helper))
				{
					try
					{
						var dateTime = JalsalioUI.Utils.DateTimeUtils.UnixTimeMsToLocalDateTime((Int64)helper);
						return DisplayString.GetDisplayDateTime(dateTime);
					}
					catch (ArgumentException)
					{
						return string.Empty;
					}
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Localizes only the status part. The trailing date is stripped to find the status words,
		/// these are looked up, and on success they are replaced inside the full original text so
		/// the date part stays. A null or empty lookup is logged and returns the bare status
		/// without its date. An empty status part gives an empty string, and null input throws in
		/// Split.
		/// </summary>
		public static string GetTaskSetStatusLocalizedDisplay(string lastStatus)
		{
			var displayStrings = SimpleIoc.Default.GetInstance<DisplayString>();
			var lastStatusStatus = GetLastStatusStatus(lastStatus);

			if (!string.IsNullOrEmpty(lastStatusStatus))
			{
				var localizedString = displayStrings.GetLocalizedSingleString(lastStatusStatus);

				if (localizedString == null)
				{
					var logger = JalsalioUI.Windows.Diagnostics.DebugLogger.Instance;
					logger.Log("Unable to localize string \"" + lastStatusStatus + "\" in current localization: "
						+ displayStrings.LanguageNameNative + " (" + displayStrings.LanguageNameNeutral
						+ "). Found property is not a string one.");
					return lastStatusStatus;
				}
				else
				{
					if (localizedString == string.Empty)
					{
						var logger = JalsalioUI.Windows.Diagnostics.DebugLogger.Instance;
						logger.Log("Unable to localize string \"" + lastStatusStatus + "\" in current localization: "
							+ displayStrings.LanguageNameNative + " (" + displayStrings.LanguageNameNeutral
							+ "). Found property is not a string one.");
						return lastStatusStatus;
					}
					else
						return lastStatus.Replace(lastStatusStatus, localizedString);
				}
			}
			return string.Empty;
		}
		#endregion

		/// <summary>
		/// SSD volumes affected by the task set whose free space is not wiped by it
		/// </summary>
		public IList<JalsalioBCWipeVolume.VolumeViewModel> SsdVolumesNotFreeSpaceWiped
		{
			get
			{
				// Collects SSD volumes from turned-on tasks, merged by Path without duplicates,
				// then removes those whose free space the free-space task wipes. When local
				// history is on, its list becomes the starting list.
				IList<JalsalioBCWipeVolume.VolumeViewModel> result = new List<JalsalioBCWipeVolume.VolumeViewModel>();

				// LHI
				if (LocalHistoryViewModel.IsTurnedOn)
				{
					result = LocalHistoryViewModel.SsdVolumesAffected;
				}

				// IECI
				if (InternetHistoryViewModel.IsTurnedOn)
				{
					foreach (var volumeVM in InternetHistoryViewModel.SsdVolumesAffected)
					{
						if (result.FirstOrDefault(vol => vol.Path == volumeVM.Path) == null)
							result.Add(volumeVM);
					}
				}

				// FD&FDT
				if (DeleteWithWipingViewModel.IsTurnedOn)
				{
					foreach (var volumeVM in DeleteWithWipingViewModel.SsdDrivesAffected)
					{
						if (result.FirstOrDefault(vol => vol.Path == volumeVM.Path) == null)
							result.Add(volumeVM);
					}
				}

				// WFS
				if (WipeFreeSpaceViewModel.IsTurnedOn)
				{
					// A volume already in the result is removed when a free-space element whose Id
					// equals that volume's Path is checked or partly checked (IsChecked null).
					// Example: a volume at path X in the result with a checked element X is
					// removed.
					foreach (var volumeVM in MainViewModel.VolumeViewModels)
					{
						// Remove the volumes whose free space is wiped
						var foundVolume = result.FirstOrDefault(vol => vol.Path == volumeVM.Path);
						var checkedVolumes = new List<TreeViewElementViewModel>(WipeFreeSpaceViewModel.Elements.Where(
							(el) => (el.IsChecked == null || el.IsChecked == true)));
						if (foundVolume != null && checkedVolumes.FirstOrDefault(el => el.Id == foundVolume.Path) != null)
						{
							result.Remove(foundVolume);
						}
					}
				}

				return result;
			}
		}

		public static explicit operator JalsalioBCWipeTasks.TaskSet(TaskSetViewModel viewModel)
		{
			// Builds the data-layer TaskSet from Id, name and current Status, with AssignedDate
			// set to the moment of conversion. It adds one task per turned-on, non-null slot in
			// fixed order, then the schedule and options. Turned-off tasks are left out entirely.
			var taskSetDal = new JalsalioBCWipeTasks.TaskSet()
			{
				Id = viewModel.Id,
				AssignedDate = DateTime.Now,
				DisplayName = viewModel.Name,
				Status = viewModel.Status
			};

			// Local history
			if (viewModel.LocalHistoryViewModel != null && viewModel.LocalHistoryViewModel.IsTurnedOn)
			{
				var lhTask = new JalsalioBCWipeTasks.ElementsTask()
				{
					DisplayName = viewModel.DisplayString.LocalHistory,
					Type = JalsalioBCWipeTasks.Task.TaskType.WipeLocalHistory,
					EstimatedTime = viewModel.LocalHistoryViewModel.EstimatedTime
				};
				lhTask.SetParent(taskSetDal);
				if (viewModel.LocalHistoryViewModel.RecordsTreeViewModel != null && viewModel.LocalHistoryViewModel.RecordsTreeViewModel.Elements != null)
				{
					foreach (var element in viewModel.LocalHistoryViewModel.RecordsTreeViewModel.Elements)
					{
						var elementDal = new JalsalioBCWipeTasks.TaskElement()
						{
							Id = element.Id,
							DisplayName = element.Name,
							Checked = false,
							Files = null,
							RegKeys = null
						};
						// Checked starts false, so an indeterminate (null) tree state is written
						// as unchecked for local history. All of an element's sub-elements are
						// written with their own check state.
						if (element.IsChecked != null)
							elementDal.Checked = (bool)element.IsChecked;
						// Sub-elements are written only when the element has sub-elements that are
						// not all leaves; otherwise SubElements is set to null.
						if (element.HasNotOnlyLeafSubElements)
						{
							foreach (var subElement in element.SubElements)
							{
								var subElementDal = new JalsalioBCWipeTasks.TaskSubElement()
								{
									Id = subElement.Id,
									DisplayName = subElement.Name,
									Checked = subElement.IsChecked,
									Files = null,
									RegKeys = null
								};
								elementDal.AddSubElement(subElementDal);
							}
						}
						else
						{
							elementDal.SubElements = null;
						}
						lhTask.AddElement(elementDal);
					}
				}
				// Additional registry keys
				if (viewModel.LocalHistoryViewModel.CustomRecordsTreeViewModel != null)
				{
					// Reuses the task's existing custom registry-keys element if there is one,
					// emptying its sub-elements. Otherwise a checked element with a fixed id is
					// created, and it is added to the task after filling only when the custom
					// tree's Elements is non-null.
					var customRegKeysElementDal = lhTask.CustomRegKeysElement;
					var newElementsAdded = false;
					if (customRegKeysElementDal == null)
					{
						customRegKeysElementDal = new JalsalioBCWipeTasks.TaskElement()
						{
							Id = "additionalRegistryKeys",
							DisplayName = viewModel.DisplayString.AdditionalRegistryKeys,
							Checked = true,
							Files = null,
							RegKeys = null,
							SubElements = new List<JalsalioBCWipeTasks.TaskSubElement>()
						};
						newElementsAdded = true;
					}
					else if (customRegKeysElementDal.SubElements == null)
						customRegKeysElementDal.SubElements = new List<JalsalioBCWipeTasks.TaskSubElement>();
					else
						customRegKeysElementDal.SubElements.Clear();

					if (viewModel.LocalHistoryViewModel.CustomRecordsTreeViewModel.Elements != null)
					{
						foreach (var customElement in viewModel.LocalHistoryViewModel.CustomRecordsTreeViewModel.Elements)
						{
							// Custom entries without sub-elements are skipped. Only the first
							// sub-element becomes a key: a non-leaf one gives its name with its
							// first detail as the value, and a leaf gives its name with an empty
							// value.
							if (customElement.SubElements.Count > 0)
							{
								var customRegKeyElementDal = new JalsalioBCWipeTasks.TaskSubElement()
								{
									Id = customElement.Id,
									DisplayName = customElement.Name,
									Checked = (customElement.IsChecked != null ? (bool)customElement.IsChecked : false),
									Files = null,
									RegKeys = new List<JalsalioBCWipeTasks.RegKey>(1)
								};
								// Only one key name is supported per registry item
								JalsalioBCWipeTasks.RegKey regKey = null;
								if (!customElement.SubElements[0].IsLeaf)
								{
									regKey = new JalsalioBCWipeTasks.RegKey()
									{
										Name = customElement.SubElements[0].Name,
										Value = customElement.SubElements[0].Details[0]
									};
								}
								else
								{
									regKey = new JalsalioBCWipeTasks.RegKey()
									{
										Name = customElement.SubElements[0].Name,
										Value = string.Empty
									};
								}
								customRegKeyElementDal.AddRegKey(regKey);
								customRegKeysElementDal.AddSubElement(customRegKeyElementDal);
							}
						}
						if (newElementsAdded)
							lhTask.AddElement(customRegKeysElementDal);
					}
				}
				taskSetDal.AddTask(lhTask);
			}

			// Internet cache
			if (viewModel.InternetHistoryViewModel != null && viewModel.InternetHistoryViewModel.IsTurnedOn)
			{
				var iehTask = new JalsalioBCWipeTasks.ElementsTask()
				{
					DisplayName = viewModel.DisplayString.InternetHistory,
					Type = JalsalioBCWipeTasks.Task.TaskType.WipeInternetHistory,
					EstimatedTime = viewModel.InternetHistoryViewModel.EstimatedTime
				};
				iehTask.SetParent(taskSetDal);
				if (viewModel.InternetHistoryViewModel.RecordsTreeViewModel != null && viewModel.InternetHistoryViewModel.RecordsTreeViewModel.Elements != null && viewModel.InternetHistoryViewModel.RecordsTreeViewModel.Elements.Count > 0)
				{
					foreach (var element in viewModel.InternetHistoryViewModel.RecordsTreeViewModel.Elements)
					{
						var elementDal = new JalsalioBCWipeTasks.TaskElement()
						{
							Id = element.Id,
							DisplayName = element.Name,
							Checked = true,
							Files = null,
							RegKeys = null
						};
						// Unlike local history, Checked starts true here, so an indeterminate
						// element is written as checked. Only checked sub-elements are written.
						if (element.IsChecked != null)
							elementDal.Checked = (bool)element.IsChecked;
						if (element.HasNotOnlyLeafSubElements)
						{
							foreach (var subElement in element.SubElements)
							{
								if (subElement.IsChecked)
								{
									var subElementDal = new JalsalioBCWipeTasks.TaskSubElement()
									{
										Id = subElement.Id,
										DisplayName = subElement.Name,
										Checked = subElement.IsChecked,
										Files = null,
										RegKeys = null
									};
									elementDal.AddSubElement(subElementDal);
								}
							}
						}
						else
						{
							elementDal.SubElements = null;
						}
						iehTask.AddElement(elementDal);
					}
				}
				taskSetDal.AddTask(iehTask);
			}

			// File deletion
			if (viewModel.DeleteWithWipingViewModel != null && viewModel.DeleteWithWipingViewModel.IsTurnedOn)
			{
				var fdwTask = new JalsalioBCWipeTasks.ElementsTask()
				{
					DisplayName = viewModel.DisplayString.DeleteWithWiping,
					Type = JalsalioBCWipeTasks.Task.TaskType.DeleteWithWiping,
					EstimatedTime = viewModel.DeleteWithWipingViewModel.EstimatedTime
				};
				fdwTask.SetParent(taskSetDal);
				if (viewModel.DeleteWithWipingViewModel.FilesEntries != null)
				{
					foreach (var file in viewModel.DeleteWithWipingViewModel.FilesEntries)
					{
						// Each file entry becomes one element whose Id is the entry's ToString and
						// DisplayName its Id. The element holds one Files record with the folder
						// and the include and exclude masks; empty mask lists leave Includes and
						// Excludes unset.
						var elementDal = new JalsalioBCWipeTasks.TaskElement()
						{
							Id = file.ToString(),
							DisplayName = file.Id, // Only for file/drop sets
							Checked = file.IsChecked,
							Files = new System.Collections.Generic.List<JalsalioBCWipeDal.Files>()
						};
						var fileDal = new JalsalioBCWipeDal.Files()
						{
							Folder = file.Folder
						};
						// Include and exclude masks (only for general tasks)
						if (file.Includes.Count > 0)
						{
							fileDal.Includes = new List<string>();
							foreach (var include in file.Includes)
								fileDal.Includes.Add(include);
						}
						if (file.Excludes.Count > 0)
						{
							fileDal.Excludes = new List<string>();
							foreach (var exclude in file.Excludes)
								fileDal.Excludes.Add(exclude);
						}

						elementDal.Files.Add(fileDal);
						fdwTask.AddElement(elementDal);
					}
				}
				taskSetDal.AddTask(fdwTask);
			}

			// Wipe free space
			if (viewModel.WipeFreeSpaceViewModel != null && viewModel.WipeFreeSpaceViewModel.IsTurnedOn)
			{
				var wfsTask = new JalsalioBCWipeTasks.ElementsTask()
				{
					DisplayName = viewModel.DisplayString.WipeFreeSpace,
					Type = JalsalioBCWipeTasks.Task.TaskType.WipeFreeSpace,
					EstimatedTime = viewModel.WipeFreeSpaceViewModel.EstimatedTime
				};
				wfsTask.SetParent(taskSetDal);
				if (viewModel.WipeFreeSpaceViewModel.RecordsTreeViewModel != null && viewModel.WipeFreeSpaceViewModel.RecordsTreeViewModel.Elements != null && viewModel.WipeFreeSpaceViewModel.RecordsTreeViewModel.Elements.Count > 0)
				{
					foreach (var element in viewModel.WipeFreeSpaceViewModel.RecordsTreeViewModel.Elements)
					{
						// Elements that are checked, partly checked (null) or flagged
						// IsCheckedOnly are written. The written Checked flag is then replaced by
						// IsCheckedOnly, and only checked sub-elements are included, always marked
						// checked. DisplayName uses OriginalName rather than Name.
						if (element.IsCheckedOnly || element.IsChecked == null || (bool)element.IsChecked)
						{
							var elementDal = new JalsalioBCWipeTasks.TaskElement()
							{
								Id = element.Id,
								DisplayName = element.OriginalName,
								Checked = true,
								Files = null,
								RegKeys = null
							};
							elementDal.Checked = element.IsCheckedOnly;
							foreach (var subElement in element.SubElements)
							{
								if (subElement.IsChecked)
								{
									var subElementDal = new JalsalioBCWipeTasks.TaskSubElement()
									{
										Id = subElement.Id,
										DisplayName = subElement.Name,
										Checked = true,
										Files = null,
										RegKeys = null
									};
									elementDal.AddSubElement(subElementDal);
								}
							}
							wfsTask.AddElement(elementDal);
						}
					}
				}
				taskSetDal.AddTask(wfsTask);
			}

			// Free space for ssd drives and volumes
			if (viewModel.PhysicalDiskVolumesViewModel != null && viewModel.PhysicalDiskVolumesViewModel.IsTurnedOn)
			{
				var ssdTask = new JalsalioBCWipeTasks.PhysicalDiskVolumesTask()
				{
					DisplayName = viewModel.DisplayString.WipeFreeSpace + " - " + viewModel.DisplayString.Ssd,
					Type = JalsalioBCWipeTasks.Task.TaskType.PhysicalDiskVolumes,
					EstimatedTime = viewModel.PhysicalDiskVolumesViewModel.EstimatedTime
				};
				ssdTask.SetParent(taskSetDal);
				// Elements come from the custom records tree and are written only when the
				// checked-items view exists. Each is marked checked, while sub-elements keep their
				// own state.
				if (viewModel.PhysicalDiskVolumesViewModel.CheckedItemsView != null)
				{
					foreach (var element in viewModel.PhysicalDiskVolumesViewModel.CustomRecordsTreeViewModel.Elements)
					{
						var elementDal = new JalsalioBCWipeTasks.TaskElement()
						{
							Id = element.Id,
							DisplayName = element.Name,
							Checked = true,
							Files = null,
							RegKeys = null
						};
						if (element.HasNotOnlyLeafSubElements)
						{
							foreach (var subElement in element.SubElements)
							{
								var subElementDal = new JalsalioBCWipeTasks.TaskSubElement()
								{
									Id = subElement.Id,
									DisplayName = subElement.Name,
									Checked = subElement.IsChecked,
									Files = null,
									RegKeys = null
								};
								elementDal.AddSubElement(subElementDal);
							}
						}
						else
						{
							elementDal.SubElements = null;
						}
						ssdTask.AddElement(elementDal);
					}
				}
				taskSetDal.AddTask(ssdTask);
			}

			// Schedule
			taskSetDal.Schedule = (JalsalioBCWipeSchedule.Schedule)viewModel.ScheduleViewModel;

			// Options
			if (viewModel != null && viewModel.OptionsViewModel != null)
			{
				// Options go through the options view model's explicit conversion. The slack flags
				// are then overridden on that result when the output includes a disk-volume task.
				taskSetDal.Options = (JalsalioBCWipeTasks.TaskSetOptions)viewModel.OptionsViewModel;

				// Slack wiping is off for the physical disk volumes task
				if (taskSetDal.GetTask(JalsalioBCWipeTasks.Task.TaskType.PhysicalDiskVolumes) != null)
				{
					taskSetDal.Options.WipeFileSlacks = false;
					taskSetDal.Options.WipeDirectorySlacks = false;
				}
			}

			return taskSetDal;
		}

		/// <summary>
		/// Drives required for the last task of the task set - to check whether at least one of them exist on the computer
		/// </summary>
		public IList<string> DrivesAffected
		{
			get
			{
				// Appends each turned-on task's drives in slot order, skipping null slots.
				IList<string> result = new List<string>();

				//	In the tasks list
				if (LocalHistoryViewModel != null && LocalHistoryViewModel.IsTurnedOn)
				{
					result.AppendStrings(LocalHistoryViewModel.DrivesAffected);
				}
				if (InternetHistoryViewModel != null && InternetHistoryViewModel.IsTurnedOn)
				{
					result.AppendStrings(InternetHistoryViewModel.DrivesAffected);
				}
				if (DeleteWithWipingViewModel != null && DeleteWithWipingViewModel.IsTurnedOn)
				{
					result.AppendStrings(DeleteWithWipingViewModel.DrivesAffected);
				}
				if (WipeFreeSpaceViewModel != null && WipeFreeSpaceViewModel.IsTurnedOn)
				{
					result.AppendStrings(WipeFreeSpaceViewModel.DrivesAffected);
				}
				if (PhysicalDiskVolumesViewModel != null && PhysicalDiskVolumesViewModel.IsTurnedOn)
					result.AppendStrings(PhysicalDiskVolumesViewModel.DrivesAffected);

				return result;
			}
		}

		public IList<ITaskViewModel> Tasks
		{
			get
			{
				// Builds a new list on every read with the non-null slots in fixed order.
				// Turned-off tasks are included, which is why the all-finished check in
				// ProcessDalObject also tests IsTurnedOn.
				var tasks = new List<ITaskViewModel>();

				if (LocalHistoryViewModel != null)
					tasks.Add(LocalHistoryViewModel);
				if (InternetHistoryViewModel != null)
					tasks.Add(InternetHistoryViewModel);
				if (DeleteWithWipingViewModel != null)
					tasks.Add(DeleteWithWipingViewModel);
				if (WipeFreeSpaceViewModel != null)
					tasks.Add(WipeFreeSpaceViewModel);
				if (PhysicalDiskVolumesViewModel != null)
					tasks.Add(PhysicalDiskVolumesViewModel);

				return tasks;
			}
		}

		public override void RaisePropertyChanged(string propertyName = null)
		{
			// Only forwards to the base implementation, keeping the method public for the other
			// view models that raise notifications on a task set.
			base.RaisePropertyChanged(propertyName);
		}

		public JalsalioUI.MVVM.ViewModel.IViewModel Clone()
		{
			// Cloning goes through MakeCopy, so the clone has NoStatus and a new view-model id.
			return MakeCopy();
		}

		public void RaisePropertiesChanged()
		{
			throw new NotSupportedException();
		}

		public void ApplyRecentValues()
		{
			throw new NotSupportedException();
		}
	}
}
