using System;
using System.Threading;

using GalaSoft.MvvmLight.Ioc;

using Jalsalio.UI.BCWipeGUI.Model.DAL;
using Jalsalio.UI.BCWipeGUI.Model.DAL.Task;
using Jalsalio.UI.BCWipeGUI.ViewModel.Task;
using Jalsalio.UI.Resources.Strings.Localization;
using Jalsalio.UI.Utils;
using Jalsalio.UI.UserControls.ViewModel;
using Jalsalio.UI.Windows;
using CommonUtils = Jalsalio.UI.Utils.CommonUtils;

using DalTask = Jalsalio.UI.BCWipeGUI.Model.DAL.Task.Task;

namespace Jalsalio.UI.BCWipeGUI.ViewModel {
	public class TaskSetUtils {
		/// <summary>
		/// Gets the display string.
		/// </summary>
		/// <value>
		/// The display string.
		/// </value>
		private static DisplayString DisplayString => SimpleIoc.Default.GetInstance<DisplayString>();

		/// <summary>
		/// Gets the main view-model.
		/// </summary>
		/// <value>
		/// The main view-model.
		/// </value>
		private static MainViewModel MainViewModel => SimpleIoc.Default.GetInstance<MainViewModel>();

		/// <summary>
		/// Creates the task set view-model by reading the DAL task set and joining it with the original task set from current user settings.
		/// </summary>
		/// <param name="taskSet">The task set.</param>
		/// <param name="userId">The user SID to read the task set from.</param>
		/// <returns>The task set view-model or null if the actual task set couldn't have been read.</returns>
		/// <exception cref="InvalidOperationException"></exception>
		public static TaskSetViewModel CreateTaskSetViewModel(TaskSet taskSet, string userId = null) {
			// The culture is saved first so that the finally block can restore it whatever happens
			// below.
			var currentCulture = Thread.CurrentThread.CurrentUICulture;
			try {
				// Date and status strings further down are formatted while this culture is in
				// force.
				CommonUtils.SetCurrentThreadUICulture(null);
				TaskSetViewModel taskSetViewModel = null;

				// Create the before actual task set view-model
				taskSetViewModel = CreateOriginalTaskSetViewModel(userId);
				// Join the before and the actual task set
				// Check if before state exists
				if (taskSetViewModel != null) {
					// The user history set supplies the defaults, and the fields of the stored set
					// then override them one by one.
					taskSetViewModel.Id = taskSet.Id;
					taskSetViewModel.AssignedDate = taskSet.AssignedDate;
					if (taskSet.DisplayName != null) {
						// When the stored set has no display name, the name taken from the user
						// history set is kept.
						taskSetViewModel.Name = taskSet.DisplayName;
					}
					taskSetViewModel.OriginalName = taskSetViewModel.Name;
					taskSetViewModel.Size = (long)(taskSet.Size.HasValue ? taskSet.Size.Value : 0);
					// A missing count becomes 0. The modulo means a count of exactly int.MaxValue
					// shows as 0.
					taskSetViewModel.FilesCount = (int)(taskSet.FilesCount.HasValue ? taskSet.FilesCount.Value : 0) % int.MaxValue;

					//Options
					taskSetViewModel.OptionsViewModel = taskSet.Options != null ? new TaskSetOptionsViewModel(taskSet.Options, taskSetViewModel) : new TaskSetOptionsViewModel(taskSetViewModel);

					//Schedule
					taskSetViewModel.ScheduleViewModel = taskSet.Schedule != null ? new ScheduleViewModel(taskSet.Schedule, taskSetViewModel) : new ScheduleViewModel(taskSetViewModel);
					// The schedule is given a fresh view-model id whichever constructor built it.
					taskSetViewModel.ScheduleViewModel.ViewModelId = MainViewModel.GetNewViewModelId();
					if (taskSet.Schedule != null) {
						taskSetViewModel.NextExecutionTime = taskSet.Schedule.NextExecutionTime;
						// This must run after NextExecutionTime is set, because it copies the
						// display value derived from it.
						taskSetViewModel.NextExecutionTimeFixed = taskSetViewModel.NextExecutionTimeDisplay;
					}

					if (taskSet.Tasks != null && taskSet.Tasks.Count > 0) {
						User user;
						if (taskSet.Parent != null) {
							// If Parent is not a User, user becomes null and the user.Id
							// dereference below throws; the catch then rethrows that as
							// InvalidOperationException.
							user = taskSet.Parent as User;
						} else {
							user = MainViewModel.ServiceModel.ComputerState.CurrentUser;
						}
						// The stored tasks come from this second view-model and are merged into
						// the history-based one, so the defaults survive for tasks the set lacks.
						TaskSetViewModel actualTaskSetViewModel = CreateActualTaskSetViewModel(taskSet.Id, true, userId, user.Id);
						// Create history task view-models from the DAL actual task set.
						HistoryUtils.AddTaskSetHistoryTasksViewModels(taskSetViewModel, actualTaskSetViewModel);

						AddTaskSetDeleteWithWipingTaskViewModel(taskSetViewModel, actualTaskSetViewModel);
					}

					// Last status
					taskSetViewModel.Status = taskSet.Status;
					// The status reads as the localized text, a space, then the date in "g"
					// format. With no date it ends in a trailing space.
					taskSetViewModel.StatusDisplay = DisplayString.GetLocalizedSingleString(taskSet.LastStatusStatusString)
					                                 + " "
													 + (taskSet.LastStatusDateTime.HasValue ?
													 	taskSet.LastStatusDateTime.Value.ToString("g")
													    : String.Empty);
				} else {
					// Create only the actual task set view-model
					taskSetViewModel = CreateActualTaskSetViewModel(taskSet.Id, true, userId);

					//Options
					taskSetViewModel.OptionsViewModel = taskSet.Options != null ? new TaskSetOptionsViewModel(taskSet.Options, taskSetViewModel) : new TaskSetOptionsViewModel(taskSetViewModel);

					//Schedule
					taskSetViewModel.ScheduleViewModel = new ScheduleViewModel(taskSet.Schedule, taskSetViewModel);
					if (taskSet.Schedule != null) {
						taskSetViewModel.NextExecutionTime = taskSet.Schedule.NextExecutionTime;
					} else {
						// A set with no stored schedule is shown as run as soon as possible. The
						// raises refresh the bindings that depend on it.
						taskSetViewModel.ScheduleViewModel.IsAsap = true;
						taskSetViewModel.ScheduleViewModel.RaisePropertyChanged(nameof(ScheduleViewModel.IsAsap));
						taskSetViewModel.RaisePropertyChanged(nameof(TaskSetViewModel.NextExecutionTimeDisplay));
						taskSetViewModel.RaisePropertyChanged(nameof(TaskSetViewModel.NextExecutionTimeFixed));
					}
				}

				// MetaPercent is cast to int, so any fraction is dropped, for example 99.9 becomes
				// 99.
				taskSetViewModel.ProgressPercent = (int)taskSet.MetaPercent;
				taskSetViewModel.RaisePropertyChanged(nameof(TaskSetViewModel.ProgressPercent));
				taskSetViewModel.RaisePropertyChanged(nameof(TaskSetViewModel.ProgressPercentDisplay));
				return taskSetViewModel;
			} catch (Exception ex) {
				Logger.Instance.Log(ex);
				// Every failure comes out as InvalidOperationException, with the original kept as
				// the inner exception.
				throw new InvalidOperationException(String.Format("View model cannot be created from the current task set ID={0} state", taskSet.Id), ex);
			} finally {
				CommonUtils.SetCurrentThreadUICulture(currentCulture);
			}
		}

		/// <summary>
		/// Creates the actual task set view-model by reading the DAL task set.
		/// </summary>
		/// <param name="taskSetId">The task set identifier.</param>
		/// <param name="addToViewModels">if set to <c>true</c> [add to view models].</param>
		/// <param name="userId">The user id to read the task set from.</param>
		/// <param name="originalUserId">The original user id.</param>
		/// <returns>The task set view-model.</returns>
		public static TaskSetViewModel CreateActualTaskSetViewModel(long taskSetId, bool addToViewModels = false, string userId = null, string originalUserId = null) {
			User user = null;
			if (userId == null) {
				user = MainViewModel.ServiceModel.ComputerState.CurrentUser;
			} else {
				user = MainViewModel.ServiceModel.ComputerState.GetUser(userId);
			}
			if (user == null) {
				// An unknown user id gives null rather than an exception.
				return null;
			}
			User originalUser = null;
			if (originalUserId == null) {
				// If originalUser is resolved here, this method never uses it again.
				originalUser = MainViewModel.ServiceModel.ComputerState.CurrentUser;
			} else {
				originalUser = MainViewModel.ServiceModel.ComputerState.GetUser(originalUserId);
			}
			TaskSet ts = user.GetTaskSet(taskSetId);
			if (ts != null) {
				// Create the new view-model
				string userDisplay = string.Empty;
				if (user.Id == UserUtils.GetCurrentUserSID()) {
					userDisplay = UserUtils.GetCurrentUserName();
				} else if (user.Id == "Local") {
					userDisplay = DisplayString.LocalUser;
				} else if (user.Id == "System") {
					userDisplay = DisplayString.SystemUser;
				} else {
					// For other users the raw userId is shown. It is null when the caller passed
					// none.
					userDisplay = userId;
				}

				TaskSetViewModel taskSetViewModel = new TaskSetViewModel() {
					Id = ts.Id,
					Name = ts.DisplayName,
					OriginalName = ts.DisplayName,
					UserDisplay = userDisplay,
					UserSID = user.Id,
					Status = ts.Status,
					StatusDisplay = DisplayString.GetLocalizedSingleString(ts.LastStatusStatusString) + " " + (ts.LastStatusDateTime.HasValue ? ts.LastStatusDateTime.Value.ToString("g") : String.Empty),
					Size = (long)(ts.Size.HasValue ? ts.Size.Value : 0),
					FilesCount = (int)(ts.FilesCount.HasValue ? ts.FilesCount.Value : 0) % int.MaxValue,
					IsOfCurrentUser = userId == null || (user.Id.ToUpper() == MainViewModel.ServiceModel.ComputerState.CurrentUser.Id.ToUpper())
				};
				taskSetViewModel.OptionsViewModel = new TaskSetOptionsViewModel(ts.Options, taskSetViewModel);
				if (ts.Options != null) {
					if (ts.Options.WipeSchemeName != null) {
						taskSetViewModel.OptionsViewModel.SelectedWipingSchemeName = ts.Options.WipeSchemeName;
					} else {
						// Always assign a wiping scheme if not present in DAL
						taskSetViewModel.OptionsViewModel.SelectedWipingSchemeName = "One random pass";
					}
				}

				if (ts.Schedule != null) {
					taskSetViewModel.NextExecutionTimeFixed = ts.Schedule.NextExecutionTime.ToString("g");
				}

				// Check wiping selection
				bool existingSelectedWipingSchemeEntrySet = false;
				foreach (WipingSchemeEntry wipingSchemeEntry in MainViewModel.WipingSchemeEntries) {
					if (wipingSchemeEntry.Name == taskSetViewModel.OptionsViewModel.SelectedWipingSchemeName) {
						existingSelectedWipingSchemeEntrySet = true;
						break;
					}
				}

				// A scheme name that matches no known entry falls back to the last entry in the
				// list. If the list is empty, the unknown name is kept.
				if (!existingSelectedWipingSchemeEntrySet && MainViewModel.WipingSchemeEntries.Count > 0) {
					// Set the last entry as default
					taskSetViewModel.OptionsViewModel.SelectedWipingSchemeEntry = MainViewModel.WipingSchemeEntries[MainViewModel.WipingSchemeEntries.Count - 1];
				}

				foreach (DalTask t in ts.Tasks) {
					switch (t.Type) {
						case TaskType.WipeLocalHistory:
							taskSetViewModel.LocalHistoryViewModel = HistoryUtils.CreateHistoryTaskViewModel(t, taskSetViewModel);
							taskSetViewModel.LocalHistoryViewModel.IsTurnedOn = true;
							break;
						case TaskType.WipeInternetHistory:
							taskSetViewModel.InternetHistoryViewModel = HistoryUtils.CreateHistoryTaskViewModel(t, taskSetViewModel);
							taskSetViewModel.InternetHistoryViewModel.IsTurnedOn = true;
							// Internet history sub-elements are checked only if they carry
							// details, and none are treated as leaves.
							foreach (TreeViewElementViewModel treeViewElementViewModel in taskSetViewModel.InternetHistoryViewModel.Elements) {
								foreach (TreeViewSubElementViewModel treeViewSubElementViewModel in treeViewElementViewModel.SubElements) {
									treeViewSubElementViewModel.IsChecked = treeViewSubElementViewModel.HasDetails;
									treeViewSubElementViewModel.IsLeaf = false;
								}
							}
							break;
						case TaskType.DeleteWithWiping:
							taskSetViewModel.DeleteWithWipingViewModel = CreateFilesTaskViewModel(t, taskSetViewModel);
							taskSetViewModel.DeleteWithWipingViewModel.IsTurnedOn = true;
							// Both paths give the delete task the TaskId 2, whatever Id the stored
							// task had.
							taskSetViewModel.DeleteWithWipingViewModel.TaskId = 2;
							break;
						case TaskType.WipeFreeSpace:
							taskSetViewModel.WipeFreeSpaceViewModel = HistoryUtils.CreateVolumesHistoryTaskViewModel(t, taskSetViewModel);
							taskSetViewModel.WipeFreeSpaceViewModel.IsTurnedOn = true;
							// This runs after the free space view-model is assigned, because the
							// sync reads it from the set.
							MainViewModel.SynchronizeWFSSubElementsFromOptions(taskSetViewModel);
							break;
						default:
							break;
					}
				}

				// Fake properties for rendering. There are no <Task> representing those settings in DAL.
				if (taskSetViewModel.DeleteWithWipingViewModel == null) {
					// The delete view-model is always non-null after this point.
					// AddTaskSetDeleteWithWipingTaskViewModel relies on that.
					taskSetViewModel.DeleteWithWipingViewModel = CreateEmptyFilesTaskViewModel(TaskType.DeleteWithWiping);
					taskSetViewModel.DeleteWithWipingViewModel.TaskSetViewModel = taskSetViewModel;
					taskSetViewModel.DeleteWithWipingViewModel.IsTurnedOn = false;
					taskSetViewModel.DeleteWithWipingViewModel.TaskId = 2;
				}

				return taskSetViewModel;
			}
			return null;
		}

		/// <summary>
		/// Creates the task set view-model.
		/// </summary>
		/// <returns>The new task set view-model.</returns>
		public static TaskSetViewModel CreateTaskSetViewModel() {
			TaskSetViewModel taskSetViewModel = CreateOriginalTaskSetViewModel(MainViewModel.ServiceModel.ComputerState.CurrentUser.Id);
			if (taskSetViewModel == null) {
				return null;
			}
			// A new set that is not yet stored takes a view-model id as its Id.
			taskSetViewModel.Id = taskSetViewModel.ViewModelId = MainViewModel.GetNewViewModelId();
			taskSetViewModel.Name = string.Empty;
			taskSetViewModel.ScheduleViewModel = new ScheduleViewModel(taskSetViewModel);
			if (taskSetViewModel.OptionsViewModel != null)  {
				taskSetViewModel.OptionsViewModel.UseSkippedList = true;
				if (MainViewModel.ServiceModel.ComputerState?.CurrentUser?.TaskSetUserHistory?.Options?.WipeSchemeName != null) {
					// Set the last used wiping configuration
					taskSetViewModel.OptionsViewModel.SelectedWipingSchemeName = MainViewModel.ServiceModel.ComputerState.CurrentUser.TaskSetUserHistory.Options.WipeSchemeName;
				} else {
					// An empty name matches no scheme entry.
					taskSetViewModel.OptionsViewModel.SelectedWipingSchemeName = string.Empty;
				}
			}
			return taskSetViewModel;
		}

		/// <summary>
		/// Creates the 'files task' task view-model.
		/// </summary>
		/// <param name="task">The task from DAL.</param>
		/// <param name="taskSetViewModel">The parent task set view-model.</param>
		/// <returns>
		/// The task view-model.
		/// </returns>
		public static FilesTaskViewModel CreateFilesTaskViewModel(DalTask task, TaskSetViewModel taskSetViewModel = null) {
			ElementsTask elemsT = new ElementsTask(task);
			FilesTaskViewModel filesTVM = new FilesTaskViewModel() {
				TaskId = task.Id,
				TaskType = task.Type
			};
			filesTVM.TaskSetViewModel = taskSetViewModel;
			if (elemsT.Elements != null && elemsT.Elements.Count > 0) {
				foreach (TaskElement taskE in elemsT.Elements) {
					FilesEntry filesEntry = new FilesEntry(taskE.DisplayName) {
						Id = taskE.Id,
						IsChecked = taskE.Checked
					};
					if (taskE.Files != null && taskE.Files.Count > 0) {
						filesEntry.Folder = taskE.Files[0].Folder;
						if (taskE.Files[0].Includes != null) {
							foreach (string includeFile in taskE.Files[0].Includes) {
								filesEntry.Includes.Add(includeFile);
							}
						}
						if (taskE.Files[0].Excludes != null) {
							foreach (string excludeFile in taskE.Files[0].Excludes) {
								filesEntry.Excludes.Add(excludeFile);
							}
						}
					}
					filesTVM.AddFileEntry(filesEntry);
				}
			}
			return filesTVM;
		}

		/// <summary>
		/// Creates the original task set view-model by creating the actual one Task set view-model and turning all tasks off.
		/// </summary>
		/// <returns>The created task set view-model.</returns>
		public static TaskSetViewModel CreateOriginalTaskSetViewModel(string userId) {
			// GetUser must return a user for this id, or this line throws.
			TaskSet originalTaskSet = MainViewModel.ServiceModel.ComputerState.GetUser(userId).TaskSetUserHistory;
			if (originalTaskSet == null) {
				return null;
			}
			// For "System" a null id is passed, which reads the set from the current user instead.
			TaskSetViewModel originalTaskSetViewModel = CreateActualTaskSetViewModel(originalTaskSet.Id, false, userId != "System" ? userId : null);
			// Each of these view-models is assumed present. The loop below only creates the delete
			// task when it is missing.
			originalTaskSetViewModel.LocalHistoryViewModel.IsTurnedOn = false;

			originalTaskSetViewModel.InternetHistoryViewModel.IsTurnedOn = false;

			originalTaskSetViewModel.DeleteWithWipingViewModel.IsTurnedOn = false;

			originalTaskSetViewModel.WipeFreeSpaceViewModel.IsTurnedOn = false;

			// forget the selected elements
			foreach (TreeViewElementViewModel localHistoryTreeViewElement in originalTaskSetViewModel.LocalHistoryViewModel.RecordsTreeViewModel.Elements) {
				localHistoryTreeViewElement.IsChecked = false;
				foreach (TreeViewSubElementViewModel treeViewSubElementViewModel in localHistoryTreeViewElement.SubElements) {
					treeViewSubElementViewModel.IsChecked = false;
				}
			}
			foreach (TreeViewElementViewModel internetHistoryTreeViewElement in originalTaskSetViewModel.InternetHistoryViewModel.RecordsTreeViewModel.Elements) {
				internetHistoryTreeViewElement.IsChecked = false;
				foreach (TreeViewSubElementViewModel treeViewSubElementViewModel in internetHistoryTreeViewElement.SubElements) {
					treeViewSubElementViewModel.IsChecked = false;
				}
			}
			foreach (TreeViewElementViewModel recycleBinTreeViewElement in originalTaskSetViewModel.WipeFreeSpaceViewModel.RecordsTreeViewModel.Elements) {
				recycleBinTreeViewElement.IsCheckedOnly = false;
				foreach (TreeViewSubElementViewModel treeViewSubElementViewModel in recycleBinTreeViewElement.SubElements) {
					// Within free space, only the sub-element with Id "space" stays checked.
					// Everything else is cleared.
					treeViewSubElementViewModel.IsChecked = treeViewSubElementViewModel.Id == "space";
				}
			}
			return originalTaskSetViewModel;
		}

		/// <summary>
		/// Creates th 'files task' task view-model that is turned off.
		/// </summary>
		/// <param name="taskType">Type of the task.</param>
		/// <returns>
		/// The task view-model.
		/// </returns>
		public static FilesTaskViewModel CreateEmptyFilesTaskViewModel(TaskType taskType) {
			FilesTaskViewModel filesTVM = new FilesTaskViewModel() {
				IsTurnedOn = false,
				TaskType = taskType
			};
			switch (taskType) {
				case TaskType.DeleteWithWiping:
					break;
				default:
					// Only DeleteWithWiping is accepted. The view-model is built before the check,
					// and is discarded when it throws.
					throw new InvalidOperationException(String.Format("Task type {0} is not intended for creating files task view model.", taskType));
			}

			return filesTVM;
		}

		/// <summary>
		/// Adds the task set 'DeleteWithWiping' task view-model.
		/// </summary>
		/// <param name="resultVM">The task set view-model to the task should be added.</param>
		/// <param name="actualVM">The actual view-model containing the original task.</param>
		public static void AddTaskSetDeleteWithWipingTaskViewModel(TaskSetViewModel resultVM, TaskSetViewModel actualVM) {
			// This assumes resultVM already has a delete view-model, which the create path
			// guarantees.
			resultVM.DeleteWithWipingViewModel.IsTurnedOn = false; // By default is off
			if (actualVM.DeleteWithWipingViewModel != null && resultVM.DeleteWithWipingViewModel != null) {
				resultVM.DeleteWithWipingViewModel.TaskId = actualVM.DeleteWithWipingViewModel.TaskId;
				resultVM.DeleteWithWipingViewModel.IsTurnedOn = actualVM.DeleteWithWipingViewModel.IsTurnedOn;
				resultVM.DeleteWithWipingViewModel.TaskSetViewModel = resultVM;
				resultVM.DeleteWithWipingViewModel.RaisePropertyChanged("IsDataVisible");

				FilesEntry existingFilesEntry = null;
				foreach (FilesEntry aFilesEntry in actualVM.DeleteWithWipingViewModel.FilesEntries) {
					// Entries are matched by Id. New ones are added as the same instance, and
					// existing ones take on the stored value and check state.
					existingFilesEntry = resultVM.DeleteWithWipingViewModel.GetFilesEntry(aFilesEntry.Id);
					if (existingFilesEntry == null) {
						resultVM.DeleteWithWipingViewModel.AddFileEntry(aFilesEntry);
					} else {
						existingFilesEntry.Value = aFilesEntry.Value;
						existingFilesEntry.IsChecked = aFilesEntry.IsChecked;
					}
				}
			}
		}
	}
}
