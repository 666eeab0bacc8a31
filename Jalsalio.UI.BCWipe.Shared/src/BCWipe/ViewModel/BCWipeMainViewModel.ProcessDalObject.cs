/*
 * Takes each data object delivered to the main view model, including null, and routes it by
 * runtime type into updates of the job, settings, drive, SSD and transparent-wiping view models.
 * Events, computer states, wiping schemes, task-set states, task states and progress reports each
 * get their own branch inside a nested view-model and model lock. Several private flags carry
 * state between calls and set the startup order. The first whole computer state is treated as a
 * preview and requests system settings. A later whole state runs the full refresh. Settings events
 * then fill the settings view model, and a wiping-scheme event marks the scheme list usable.
 */
#region Using directives
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Threading;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Events;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Task;
using Jalsalio.UI.MVVM.Model;
using Jalsalio.UI.MVVM.Model.DAL;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.UserControls;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows;
using Jalsalio.UI.Windows.Diagnostics;
using Microsoft.Toolkit.Uwp.Notifications;
using MahApps.Metro.Controls;
using Newtonsoft.Json;
using File = System.IO.File;
using MessageBox = System.Windows.MessageBox;
using ProgressBar = System.Windows.Controls.ProgressBar;
using TaskType = Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks.Task.TaskType;
using SearchRegistryHistoryEvent = Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Events.SearchRegistryHistoryEvent;
using TaskSetStatus = Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks.TaskSetStatus;

#endregion

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel
{
	public partial class BCWipeMainViewModel : BaseMainViewModel
	{
        #region Methods
        /// <summary>
        /// Runs once per incoming object. Null is the signal that the service request timed out,
        /// and only a log entry is made for it. Any type not matched by the switch is ignored.
        /// </summary>
        public override void ProcessDalObject(DalObject obj)
		{
			// The base class sees every object, null included, before this override looks at it.
			base.ProcessDalObject(obj);
			if (obj == null)
			{
				DebugLogger.Instance.Log("Task Manager service request fatal timeout elapsed");
			}
			else
			{
				// Blocks the calling thread for a minimum gap before each object, which spaces out
				// bursts of incoming objects.
				Thread.Sleep(TimeoutBetweenDalObjectProcessingMinMs);
				DebugLogger.Instance.Log(string.Format("Processing DAL object: {0}", obj.GetType()));

				// The view-model lock is taken first and the model lock inside it. Keeping that
				// order stops two threads that each hold one of the locks from deadlocking.
				// Everything in the switch runs while both locks are held.
				Lock(() => Model.Lock(() =>
				{
					RaisePropertyChanged("OperationInProgress");
					switch (obj)
					{
						case SystemEvent src:
							{
								// A stop message only raises a change notification for the
								// forced-exit property. The bound view decides what to do with it.
								if (src.Status == SystemEventStatus.StopMessage)
								{
									RaisePropertyChanged("IsModelExitForced");
								}
								else if (src.Status == SystemEventStatus.Error)
								{
									string infoMessage = null;
									// Errors use one of three texts. A task manager that is not
									// ready is shown as an error with a "try later" hint.
									// Otherwise a warning is shown, with the source log appended
									// when there is one.
									if (src.IsTaskManagerNotReady)
									{
										infoMessage = $"{DisplayString.UserLogonInProgress}. {StringUtils.CapitalizeStart(DisplayString.TryLater)}.";
										RaiseViewMessageNeededError($"{DisplayString.ErrorTaskManager}:\n\n{infoMessage}");
									}
									else if (src.SrcLog != null)
									{
										infoMessage = $"{src.Message}\n\n{src.SrcLog}";
										RaiseViewMessageNeededWarning($"{DisplayString.ErrorTaskManager}:\n\n{infoMessage}");
									}
									else
									{
										infoMessage = $"{src.Message}";
										RaiseViewMessageNeededWarning($"{DisplayString.ErrorTaskManager}:\n\n{infoMessage}");
									}
								}
								else if (src.Status == SystemEventStatus.Details)
								{
									if (src.IsErrorSignaling)
									{
										RaiseViewMessageNeededWarning($"{DisplayString.WarningTaskManager}:\n\n{src.Message}");
									}
									else
									{
										RaiseViewMessageNeeded(src.Message);
									}
								}
								else
								{
									// Any other system-event status is shown with the event's own
									// text, so unknown statuses still reach the user.
									RaiseViewMessageNeeded($"{DisplayString.SystemEventRaised}:\n\n{src}", 0, false);
								}
							}
							break;
						// Plain events are told apart by name. Each known name is wrapped in its
						// typed event class, which reads the payload. Unknown names fall through
						// without effect.
						case Event ev:
							{
								if (ev.EventName == EventName.SearchRegistryHistory)
								{
									SearchRegistryHistoryEvent eventTyped = new SearchRegistryHistoryEvent(ev);
									// Keys are added only when a job is selected and its local
									// history view exists. The busy flag below is cleared whenever
									// that view exists, so the busy indicator stops even if no keys
									// were added.
									if (SelectedJobViewModel != null)
									{
										if (SelectedTaskSetViewModel?.LocalHistoryViewModel != null)
										{
											foreach (TaskSubElement taskRegistryKey in eventTyped.SearchRegistryHistory.SubElements)
											{
												SelectedTaskSetViewModel.LocalHistoryViewModel.AddCustomRegistryKey(taskRegistryKey);
											}
											SelectedTaskSetViewModel.LocalHistoryViewModel.RaisePropertyChanged(nameof(SelectedTaskSetViewModel.LocalHistoryViewModel.ViewRebindingProperty));
										}
									}
									if (SelectedTaskSetViewModel?.LocalHistoryViewModel != null)
									{
										SelectedTaskSetViewModel.LocalHistoryViewModel.IsBusy1 = false;
										SelectedTaskSetViewModel.LocalHistoryViewModel.RaisePropertyChanged(nameof(SelectedTaskSetViewModel.LocalHistoryViewModel.IsBusy1));
										SelectedTaskSetViewModel.LocalHistoryViewModel.RaiseViewsRebindDataContexts();
									}
								}
								else if (ev.EventName == EventName.NextExecutionTime)
								{
									// The event id is used as a view-model id. The SSD manager's
									// notification schedule and task-set or schedule views are
									// handled differently.
									var eventTyped = new NextExecutionTimeEvent(ev);
									IViewModel viewModel = null;
									if ((viewModel = GetViewModelById((int)eventTyped.EventId)) != null)
									{
										if (viewModel is SsdManagerViewModel ssd && ssd.ViewModelId == AppSettingsViewModel.ViewModelIdSsdManager)
										{
											// The Unix epoch from the service means no time is
											// scheduled, so it is mapped to the app's "not
											// assigned" value.
											if (eventTyped.NextExecutionTimeStructure.Schedule.NextExecutionTime == DateTimeUtils.UnixEpoch)
											{
												SsdManagerViewModel.NotificationNextExecutionTime = DateTimeUtils.DateTimeNotAssigned;
											}
											else
											{
												SsdManagerViewModel.NotificationNextExecutionTime = eventTyped.NextExecutionTimeStructure.Schedule.NextExecutionTime;
											}
											SsdManagerViewModel.RaisePropertyChanged(nameof(SsdManagerViewModel.NotificationNextExecutionTime));
											SsdManagerViewModel.RaisePropertyChanged(nameof(SsdManagerViewModel.NotificationNextExecutionTimeDisplay));
											this.RaisePropertyChanged(nameof(SsdManagerViewModel));
											AppSettingsViewModel.RaisePropertyChanged(nameof(AppSettingsViewModel.NotificationTypeViewModels));
										}
										else
										{
											// A schedule view model leads back to its parent task
											// set, so the event can target either one.
											TaskSetViewModel foundViewModel = viewModel as TaskSetViewModel;
											if (foundViewModel == null)
											{
												foundViewModel = (viewModel as ScheduleViewModel)?.Parent;
											}
											if (foundViewModel != null)
											{
												// The ASAP flag is cleared because the service has
												// now given a concrete schedule.
												foundViewModel.ScheduleViewModel.IsAsap = false;
												// Times already in the past count as unassigned. For
												// example, a reported 09:00 received at 09:05 shows
												// the "not assigned" text, not a stale time.
												if (eventTyped.NextExecutionTimeStructure.Schedule.NextExecutionTime >= DateTime.Now)
												{
													foundViewModel.NextExecutionTime = eventTyped.NextExecutionTimeStructure.Schedule.NextExecutionTime;
													// "g" formats the time with the current culture's
													// short date and short time patterns.
													foundViewModel.NextExecutionTimeFixed = foundViewModel.NextExecutionTime.ToString("g");
												}
												else
												{
													foundViewModel.NextExecutionTime = DateTimeUtils.DateTimeNotAssigned;
													foundViewModel.NextExecutionTimeFixed = DisplayString.NotAssigned;
												}
												foundViewModel.RaisePropertyChanged(nameof(foundViewModel.NextExecutionTime));
												foundViewModel.RaisePropertyChanged(nameof(foundViewModel.NextExecutionTimeDisplay));
												foundViewModel.RaisePropertyChanged(nameof(foundViewModel.NextExecutionTimeFixed));
												foundViewModel.RaisePropertyChanged(nameof(foundViewModel.ScheduleViewModel));
												UpdateTaskSetsCollectionView();
											}
										}
									}
								}
								else if (ev.EventName == EventName.AppSettingsValues)
								{
									var eventTyped = new AppSettingsEvent(ev);
									// The break leaves the whole switch, so an empty settings
									// payload changes nothing.
									if (eventTyped.AppSettingsStructure.IsEmpty)
									{
										DebugLogger.Instance.Log("Empty application settings processing skipped");
										break;
									}
									if (Model.AppSettingsSystem != null)
									{
										// With only system settings loaded, the view model is
										// filled from them and user settings are requested. The
										// rest of this branch waits for a later settings event
										// that finds user settings present.
										if (Model.AppSettingsUser == null)
										{
											AppSettingsViewModel.UpdateFrom(new AppSettingsViewModel(Model.AppSettingsSystem), false);
											RaisePropertyChanged(nameof(AppSettingsViewModel));
											RequestAppSettingsUser();
											break;
										}
										if (!Model.AppSettingsUser.IsPresentNonDefaultSystemSettingValue)
										{
											RaisePropertyChanged("OperationInProgress");
											// The defaulted-notifications warning is shown once.
											// The flag is set to false right after it is used, so
											// later settings events do not repeat it.
											bool? sectionNotificationsDefaulted = Model.AppSettingsUser.IsSectionNotificationsDefaultedOnReceive;
											if (sectionNotificationsDefaulted.HasValue)
											{
												sectionNotificationsDefaulted = Model.AppSettingsUser.IsSectionNotificationsDefaultedOnReceive;
												if (sectionNotificationsDefaulted.Value)
												{
													Model.AppSettingsUser.IsSectionNotificationsDefaultedOnReceive = false;
													RaiseViewMessageNeededWarning($"{DisplayString.WarningDefaultUserAppSettingsNotifications}", 0, false);
												}
											}
											// The UI culture is set to null while the view model
											// is rebuilt and put back in finally. The original
											// culture is restored even when the rebuild throws.
											CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
											try
											{
												Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);
												AppSettingsViewModel temp = new AppSettingsViewModel(Model.AppSettingsUser);
												// The three shortcut and restore-point values keep
												// what they held before the user settings were
												// applied. For example, if VerifyLastPassShortcut
												// was true and the user settings hold false, it
												// stays true after UpdateFrom.
												string wsn = AppSettingsViewModel.WipingSchemeNameShortcut;
												bool vlp = AppSettingsViewModel.VerifyLastPassShortcut;
												bool wrp = AppSettingsViewModel.WipeRestorePoints;
												AppSettingsViewModel.UpdateFrom(temp, false);
												AppSettingsViewModel.WipingSchemeNameShortcut = wsn;
												AppSettingsViewModel.VerifyLastPassShortcut = vlp;
												AppSettingsViewModel.WipeRestorePoints = wrp;
												AppSettingsViewModel.RaisePropertyChanged(nameof(AppSettingsViewModel.WipingSchemeNameShortcut));
												AppSettingsViewModel.RaisePropertyChanged(nameof(AppSettingsViewModel.VerifyLastPassShortcut));
												AppSettingsViewModel.RaisePropertyChanged(nameof(AppSettingsViewModel.WipeRestorePoints));
												RaisePropertyChanged(nameof(AppSettingsViewModel));
												// When no scheme request goes out because the last
												// one was too recent, the list is marked available
												// at once. When a request does go out, the
												// wiping-scheme branch below sets the flag once the
												// schemes arrive.
												bool schemesRequested = RequestWipingSchemesIfNotTooFrequent();
												AppSettingsViewModel.ApplyRecentValues();
												if (!schemesRequested)
												{
													IsWipingSchemeListAvailable = true;
													RaisePropertyChanged(nameof(IsWipingSchemeListAvailable));
												}
											}
											catch (Exception ex)
											{
												// The message and the inner exception's message are
												// joined into one log line.
												string infoMessage = ex.Message;
												if (ex.InnerException != null)
												{
													infoMessage += $" {ex.InnerException.Message}";
												}
												DebugLogger.Instance.Log(infoMessage);
												// On failure the user settings are cloned, reset to
												// defaults and detached from their parent. A
												// brand-new view model is built from the clone, so
												// the broken values are not reused.
												AppSettings temp = Model.AppSettingsUser.Clone();
												temp.DefaultAppSettingsUser();
												temp.SetParent(null);
												AppSettingsViewModel = new AppSettingsViewModel(temp);
												AppSettingsViewModel.MainViewModel = this;
												RaiseViewMessageNeededWarning(
													$"{DisplayString.ErrorApplicationSettingsCorrupt} {DisplayString.DefaultSettingsRestored}", 0, false);
												Thread.Sleep(100);
											}
											finally
											{
												Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(culture);
											}
										}
										// Drive and SSD notification views are refreshed only when
										// an SSD manager view model exists. The SSD manager update
										// runs only if at least one SSD drive is listed.
										if (SsdManagerViewModel != null)
										{
											DriveElementsViewModel.RaisePropertyChanged(nameof(DriveElementsViewModel.CustomRecordsTreeViewModel));
											RaisePropertyChanged(nameof(DriveElementsViewModel));
											if (AppSettingsViewModel.NotificationTypeViewModels.SsdDrives.Count > 0)
											{
												foreach (var drive in AppSettingsViewModel.NotificationTypeViewModels.SsdDrives)
												{
													drive.RaisePropertyChanged(nameof(drive.DiskNumber));
												}
												UpdateViewModelSsdManager();
											}
											AppSettingsViewModel.RaisePropertyChanged(nameof(AppSettingsViewModel.NotificationTypeViewModels));
											UpdateViewModelsDrive(true);
										}
										// Both settings and SSD manager are marked ready only
										// after settings have been applied. Views bound to IsReady
										// can show them from this point.
										AppSettingsViewModel.IsReady = true;
										AppSettingsViewModel.RaisePropertyChanged(nameof(AppSettingsViewModel.IsReady));
										SsdManagerViewModel.IsReady = true;
										SsdManagerViewModel.RaisePropertyChanged(nameof(SsdManagerViewModel.IsReady));
										RaisePropertyChanged(nameof(AppSettingsViewModel));
										RaisePropertyChanged(nameof(IsSsdManagerEnabled));
										RaisePropertyChanged(nameof(IsSsdManagerAvailable));
									}
								}
								else if (ev.EventName == EventName.ElementEstimatedTime)
								{
									var eventTyped = new ElementEstimatedTimeEvent(ev);
									IViewModel viewModel = null;
									if ((viewModel = GetViewModelById((int)eventTyped.EventId)) != null)
									{
										TaskSetViewModel foundVM = viewModel as TaskSetViewModel;
										if (foundVM != null)
										{
											foreach (TaskElement taskElement in eventTyped.ElementEstimatedTime.Elements)
											{
												FilesEntry filesEntry = foundVM.DeleteWithWipingViewModel.FilesEntries
													.FirstOrDefault(entry => entry.ToString() == new FilesEntry(taskElement.Files[0]).ToString());
												if (filesEntry != null)
												{
													if (taskElement.Size.HasValue)
													{
														filesEntry.Stat1 = taskElement.Size.Value / (double)ByteUtils.BytesInMegabyte;
														filesEntry.RaisePropertyChanged(nameof(filesEntry.Stat1));
													}
													if (taskElement.FilesCount.HasValue)
													{
														filesEntry.Stat2 = taskElement.FilesCount.Value;
														filesEntry.RaisePropertyChanged(nameof(filesEntry.Stat2));
													}
													filesEntry.EstimatedTime = taskElement.EstimatedTime;
													filesEntry.RaisePropertyChanged(nameof(filesEntry.EstimatedTime));
													Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
														new Action(() =>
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
								}
								else if (ev.EventName == EventName.CheckSystemRestore)
								{
									// Only task sets flagged as needing the restore-point warning
									// are checked, and only while the setting that shows the
									// warning is on.
									if (AppSettingsViewModel.ShowRestorePointsWarning)
									{
										foreach (TaskSetViewModel taskSetViewModel in JobViewModels)
										{
											if (taskSetViewModel.IsSystemRestoreWarningRequired)
											{
												var mountPoints = taskSetViewModel.DrivesAffected;
												// The flag is checked again on the
												// AppSettingsViewModel instance held by the IoC
												// container.
												if (SimpleIoc.Default.GetInstance<AppSettingsViewModel>().ShowRestorePointsWarning)
												{
													// The volume lookup runs on a background task,
													// outside the locks. If an affected volume reports
													// system restore as active, the task set's warning
													// flag is cleared.
													new System.Threading.Tasks.Task(() =>
													{
														foreach (var mountPoint in mountPoints)
														{
															BCWipe.Model.DAL.Volume volume = Model.ComputerState.Volumes.FirstOrDefault(v => v.MountPoint == mountPoint);
															if (volume != null)
															{
																if (volume.MetaIsSystemRestoreActive.HasValue)
																{
																	if (volume.MetaIsSystemRestoreActive.Value)
																	{
																		taskSetViewModel.IsSystemRestoreWarningRequired = false;
																	}
																}
															}
														}
													}).Start();
												}
											}
										}
									}
								}
								else if (ev.EventName == EventName.SetNotificationTriggerState)
								{
                                    DebugLogger.Instance.Log("Notification trigger deleted");
                                }
                            }
                            break;
						case ComputerState cs:
							{
								// A state of type None is only logged. The break leaves the
								// switch, so no volume or drive refresh happens.
								if (cs.Type == ComputerStateType.None)
								{
                                    DebugLogger.Instance.Log($"Processing computer state with type = None");
                                    break;
								}
                                // Volume and drive view models are refreshed for every whole or
                                // difference state before type-specific handling.
                                UpdateViewModelsVolume();
                                UpdateViewModelsDrive(false);
                                if (cs.Type == ComputerStateType.EntireAll)
                                {
									// A whole state without volumes is fatal here. The user sees
									// an error for ten seconds, then the process exits with code
									// 0.
									if (cs.Volumes == null)
									{
                                        DebugLogger.Instance.Log($"Computer state volumes are null, exiting");
										RaiseViewMessageNeededError("Application environment is not in the appropriate working state. Please reboot your computer.", 0, false);
										Thread.Sleep(10000);
										Environment.Exit(0);
									}
									// Only a whole state requested for this view model's id goes
									// on to the preview or full refresh below.
									if (cs.EventId == ViewModelId)
									{
                                        if (IsJcmManaged)
                                        {
                                            if (_isJcmManagedTheFirstTime)
                                            {
                                                _isJcmManagedTheFirstTime = false;
                                            }
                                            ApplyRegistryJcmFlags();
                                        }
                                        else
                                        {
                                            _isJcmManagedTheFirstTime = true;
                                        }
										UpdateViewModelsShortcutInternetHistory();
										UpdateViewModelsShortcutLocalHistory();
										LocalSettingsReceived();
										// The first whole state counts as a preview. The preview
										// path clears the flag in its finally block, so the next
										// whole state takes the full path.
										if (!_isPreviewComputerStateExpected)
										{
											IsComputerStateVisualDataUpdatingInProgress = true;
											try
											{
												if (_isDataAutoRefreshNeeded)
												{
													// The timer interval is in milliseconds, so the
													// refresh handler runs every 40 seconds while the
													// timer is enabled.
													DataRefreshTimer = new System.Timers.Timer(40000);
													DataRefreshTimer.Elapsed += DataRefreshTimer_Elapsed;
													DataRefreshTimer.Enabled = true;
												}
												// A warning box appears when the current user's
												// history task set has no free-space wiping task.
												// DebugLogger.Try wraps the check.
												DebugLogger.Instance.Try(() =>
												{
													if (Model.ComputerState.CurrentUser != null)
													{
														if (Model.ComputerState.CurrentUser.TaskSetUserHistory.GetTask(TaskType.WipeFreeSpace) == null)
														{
															MessageBox.Show($"{DisplayString.UnexpectedTMResponse} User history task set Wipe free space task is null.",
																"BCWipe", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
														}
													}
												});
												UpdateViewModelsTaskSet();
												// Once a full state has been handled, this flag
												// stays set, unless other code clears it. From then
												// on, later full states re-publish the availability
												// properties and check the license.
												if (_isComputerStateOnlyExpected)
												{
													RaisePropertyChanged(nameof(IsLicenseValid));
													RaisePropertyChanged(nameof(IsSsdManagerAvailable));
													RaisePropertyChanged(nameof(IsTransparentWipingAvailable));
													RaisePropertyChanged(nameof(IsSwapFileEncryptionAvailable));
													RaisePropertyChanged(nameof(IsWipingSchemeListAvailable));
													TransparentWipingViewModel.RaisePropertyChanged(nameof(TransparentWipingViewModel.MainViewModel));
													if (!IsLicenseValid)
													{
														// The license is checked again after a delay. The
														// error is shown only if it is still invalid, which
														// gives license data time to arrive.
														new System.Threading.Tasks.Task(() =>
														{
															Thread.Sleep(TimeoutLicenseCheckMs);
															if (!IsLicenseValid)
															{
																RaiseViewMessageNeededError($"{DisplayString.NoValidLicense}", 0, false);
															}
														}).Start();
													}
												}
											}
											catch (Exception ex)
											{
												DebugLogger.Instance.Log(ex, false);
											}
											finally
											{
												if (_isComputerStateOnlyExpected)
												{
													UpdateViewModelTransparentWiping(true);
													IsWipingSchemeListAvailable = true;
													RaisePropertyChanged(nameof(IsWipingSchemeListAvailable));

												}
												// The finally block always clears the updating flag,
												// marks the state loaded and calls the full-state
												// hook. Later views see a loaded state even if the
												// refresh above threw.
												IsComputerStateVisualDataUpdatingInProgress = false;
												_isComputerStateOnlyExpected = true;
												IsComputerStateLoaded = true;
												RaisePropertyChanged(nameof(IsComputerStateLoaded));
												FullComputerStateReceived();
											}
										}
										else
										{
											try
											{
												IsComputerStateVisualDataUpdatingInProgress = true;
												// When startup opens the transparent-wiping view,
												// that view is marked not ready until the task-set
												// and transparent-wiping data are rebuilt below.
												if (StartupBehaviour == Enums.StartupBehaviour.OpenView && StartupView == Enums.ApplicationView.TransparentWiping)
												{
													TransparentWipingViewModel.IsReady = false;
													TransparentWipingViewModel.RaisePropertyChanged(nameof(TransparentWipingViewModel.IsReady));
												}
												UpdateViewModelsTaskSet();
												UpdateViewModelTransparentWiping(false);
												UpdateViewModelSwapFileEncryption();
												RaisePropertyChanged(nameof(IsSsdManagerAvailable));
												RaisePropertyChanged(nameof(IsTransparentWipingAvailable));
												RaisePropertyChanged(nameof(IsSwapFileEncryptionAvailable));
												RaisePropertyChanged(nameof(IsWipingSchemeListAvailable));
												// System settings are requested only before any full
												// state has set the computer-state-only flag. That
												// starts the settings flow of the AppSettingsValues
												// branch.
												if (!_isComputerStateOnlyExpected)
												{
													RequestAppSettingsSystem();
												}
											}
											catch (Exception ex)
											{
												DebugLogger.Instance.Log(ex, false);
											}
											finally
											{
												_isPreviewComputerStateExpected = false;
												IsComputerStateLoaded = true;
												RaisePropertyChanged(nameof(IsComputerStateLoaded));
												PreviewComputerStateReceived();
											}
										}
									}
								}
								else if (cs.Type == ComputerStateType.Difference)
								{
									// A difference state updates at most one task set's view.
									// Single-task sets are patched in place. The first one
									// reported as updated, or the first set with a task count
									// other than one, triggers a full rebuild and ends both loops.
									// For example, with sets A (one task, not updated) and B (two
									// tasks), A is skipped and B rebuilds everything.
									if (cs.Users != null)
									{
										bool isUpdatingNeeded = false;
										foreach (User user in cs.Users)
										{
											if (user.TaskSets != null)
											{
												foreach (TaskSet taskSet in user.TaskSets)
												{
													if (taskSet.Tasks != null && taskSet.Tasks.Count == 1)
													{
														isUpdatingNeeded = UpdateTaskViewModelElementsFrom(taskSet.Tasks[0], taskSet.Id);
														if (!isUpdatingNeeded)
														{
															continue;
														}
													}
													else
													{
														UpdateViewModelsTaskSet();
														isUpdatingNeeded = true;
													}
													break;
												}
											}
											if (isUpdatingNeeded)
											{
												break;
											}
										}
									}
								}
							}
							break;
						case WipingSchemeEvent event1:
							{
								// Schemes that arrive before any computer state restart the
								// service session and mark the state not loaded, instead of
								// updating views.
								if (Model.ComputerState == null)
								{
									IsComputerStateLoaded = false;
									RaisePropertyChanged(nameof(IsComputerStateLoaded));
									BeginServiceModelSession(false);
									IsComputerStateVisualDataUpdatingInProgress = true;
								}
								else
								{
									UpdateEntriesWipingScheme();
									IsWipingSchemeListAvailable = true;
									RaisePropertyChanged(nameof(IsWipingSchemeListAvailable));
									UpdateViewModelTransparentWiping(true);
									UpdateViewModelAppSettingsSystem();
									// Each job view model gets the scheme event too, so it can
									// refresh its own scheme choices.
									foreach (TaskSetViewModel taskSet in JobViewModels)
									{
										taskSet.ProcessDalObject(event1);
									}
									// A turned-on SSD manager is switched off, and the user
									// settings are saved to persist that.
									if (SsdManagerViewModel.IsTurnedOn)
									{
										SsdManagerViewModel.IsTurnedOn = false;
										SaveAppSettingsUser();
									}
								}
							}
							break;
						case TaskSetState tss:
							{
								TaskSetViewModel foundVM = null;
								if ((foundVM = GetTaskSetViewModelById((int)tss.TaskSetId)) != null)
								{
									// Arrived is not forwarded to the job view model. Every other
									// status is forwarded before the main view model updates its
									// own state.
									if (tss.Status != TaskSetStatus.Arrived)
									{
										foundVM.ProcessDalObject(tss);
									}
									if (tss.Status == TaskSetStatus.Assigned)
									{
										foundVM.IsSystemRestoreWarningRequired = true;
										// The event's user must exist in the model. The task set,
										// cast from the view model, is then added to the current
										// user's list, and the view's modified flag and name
										// baseline are reset.
										User foundUser = Model.ComputerState.GetUser(tss.UserId);
										if (foundUser != null)
										{
											TaskSet dalTaskSet = (TaskSet)foundVM;
											Model.ComputerState.CurrentUser.AddTaskSet(dalTaskSet);
											foundVM.IsUserModified = false;
											foundVM.RaisePropertyChanged(nameof(foundVM.IsUserModified));
											foundVM.OriginalName = foundVM.Name;
											foundVM.RaisePropertyChanged(nameof(foundVM.OriginalName));
											foundVM.AssignedDate = tss.EventDate;
											foundVM.RaisePropertyChanged(nameof(foundVM.AssignedDate));
											foundVM.RaisePropertyChanged(nameof(foundVM.IsStartStopEnabled));
											UpdateTaskSetsCollectionView();
											RaiseIsComputerStateLoadedChanged();
										}
									}
									else if (tss.Status == TaskSetStatus.Modified)
									{
										foundVM.IsUserModified = false;
										foundVM.RaisePropertyChanged(nameof(foundVM.IsUserModified));
										foundVM.OriginalName = foundVM.Name;
										foundVM.RaisePropertyChanged(nameof(foundVM.OriginalName));
										foundVM.AssignedDate = tss.EventDate;
										foundVM.RaisePropertyChanged(nameof(foundVM.AssignedDate));
										foundVM.RaisePropertyChanged(nameof(foundVM.IsStartStopEnabled));
										if (foundVM.ScheduleViewModel.IsAsap)
										{
											foundVM.ScheduleViewModel.IsAsap = true;
											foundVM.ScheduleViewModel.RaisePropertyChanged(nameof(foundVM.ScheduleViewModel.IsAsap));
										}
										// When the modified task set is the one on screen, the
										// selected view model's edit state is reset as well.
										// Selection then moves to the found view model.
										if (SelectedJobViewModel != null && foundVM.ViewModelId == SelectedJobViewModel.ViewModelId)
										{
											SelectedJobViewModel.IsUserModified = false;
											SelectedJobViewModel.RaisePropertyChanged(nameof(SelectedJobViewModel.IsUserModified));
											SelectedJobViewModel.RaisePropertyChanged(nameof(SelectedJobViewModel.IsStartStopEnabled));
											SelectedJobViewModel.OriginalName = foundVM.Name;
											SelectedJobViewModel.RaisePropertyChanged(nameof(SelectedJobViewModel.OriginalName));
										}
										UpdateTaskSetsCollectionView();
										SelectedJobViewModel = foundVM;
										RaisePropertyChanged(nameof(SelectedJobViewModel));
										RaiseIsComputerStateLoadedChanged();
									}
									else if (tss.Status == TaskSetStatus.Deleted)
									{
										// Deletion removes the set from the model and from the job
										// list, clears the selection, and asks WPF to re-evaluate
										// command CanExecute states.
										Model.ComputerState.CurrentUser.RemoveTaskSet(tss.TaskSetId);
										foundVM.RaisePropertyChanged(nameof(foundVM.IsEditable));
										SelectedJobViewModel = null;
										RaisePropertyChanged(nameof(SelectedJobViewModel));
										RaisePropertyChanged(nameof(SelectedTaskSetViewModel));
										RemoveJobViewModel(foundVM);
										RaisePropertyChanged(nameof(JobViewModels));
										UpdateTaskSetsCollectionView();
										System.Windows.Input.CommandManager.InvalidateRequerySuggested();
									}
									else if (tss.Status == TaskSetStatus.Started)
									{
										InitiateUIRedraw();
									}
									else if (tss.Status == TaskSetStatus.Finished)
									{
										RaisePropertyChanged("OperationInProgress");
										foundVM.RaisePropertyChanged(nameof(foundVM.IsProgressVisible));
										RaisePropertyChanged(nameof(CommandDeleteSelectedTaskSet));
										InitiateUIRedraw();
									}
									// The loaded-state notification is raised again 300 ms later
									// on a background task, after the changes above have settled.
									new System.Threading.Tasks.Task(() =>
									{
										Thread.Sleep(300);
										RaiseIsComputerStateLoadedChanged();
									}).Start();
									RaisePropertyChanged(nameof(IsSsdManagerAvailable));
									RaisePropertyChanged(nameof(IsTransparentWipingAvailable));
									RaisePropertyChanged(nameof(IsSwapFileEncryptionAvailable));
									RaisePropertyChanged(nameof(IsWipingSchemeListAvailable));
								}
								else
								{
									// A task set with no view model yet is not handled here. If it
									// has just arrived, a computer-state refresh is queued on the
									// UI dispatcher so a view can be created for it.
									Model.ComputerState.LocalUser.GetTaskSets(TaskType.TransparentWiping);
									if (tss.Status == TaskSetStatus.Arrived)
									{
										Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
											new Action(() =>
											{
												RefreshComputerStateOnly();
											}));
									}
								}
							}
							break;
						case TaskState taskState:
							{
								TaskSetViewModel foundVM = null;
								if ((foundVM = GetTaskSetViewModelById((int)taskState.TaskSetId)) != null)
								{
									foundVM.ProcessDalObject(taskState);
								}
								// Taskbar progress is refreshed even when no job view model
								// matches, so the taskbar reflects the overall state.
								RaisePropertyChanged(nameof(TaskbarItemProgressState));
							}
							break;
						case Progress progress:
							{
								TaskSetViewModel foundVM = null;
								if ((foundVM = GetTaskSetViewModelById((int)progress.TaskSetId)) != null)
								{
									foundVM.ProcessDalObject(progress);
								}
								RaisePropertyChanged(nameof(TaskbarItemProgress));
							}
							break;
						default:
							break;
					}
				}));
				// Runs after both locks are released. Loaded is set to false and then back to
				// true, so bound views see a change even if it was already true.
				if (obj is ComputerState)
				{
					this.RaisePropertyChanged(nameof(IsSwapFileEncryptionEnabled));
					this.RaisePropertyChanged(nameof(IsSsdManagerAvailable));
					this.RaisePropertyChanged(nameof(IsTransparentWipingAvailable));
					this.RaisePropertyChanged(nameof(IsSwapFileEncryptionAvailable));
					this.RaisePropertyChanged(nameof(IsWipingSchemeListAvailable));
					IsComputerStateLoaded = false;
					this.RaisePropertyChanged(nameof(IsComputerStateLoaded));
					IsComputerStateLoaded = true;
					this.RaisePropertyChanged(nameof(IsComputerStateLoaded));
					if (SsdManagerViewModel != null)
					{
                        SsdManagerViewModel.IsReady = true;
                        SsdManagerViewModel.RaisePropertyChanged(nameof(SsdManagerViewModel.IsReady));
						// Drive records are left alone while the SSD manager is being edited, so
						// its bindings are not reset in the middle of an edit.
						if (!SsdManagerViewModel.IsBeingEdited)
						{
							DriveElementsViewModel.RaisePropertyChanged(nameof(DriveElementsViewModel.CustomRecordsTreeViewModel));
							this.RaisePropertyChanged(nameof(DriveElementsViewModel));
						}
					}
				}
			}
		}
        #endregion
    }
}
