/*
 * Keeps the transparent wiping and swap file encryption view models in step with
 * Model.ComputerState, sends edited settings back, and maintains the job list shown in the UI. The
 * update methods run on the WPF dispatcher. They clear the thread's UI culture with
 * Utils.SetCurrentThreadUICulture(null) for the work and restore the captured culture in finally.
 * The save methods build a fresh task inside Lock from the current view-model values and send it
 * through Model inside DebugLogger.Instance.Try. An InvalidOperationException shows a
 * no-task-of-user error; any other exception shows a generic error and is rethrown;
 * OperationInProgress is raised at the end. UpdateViewModelsTaskSet walks every user's task sets,
 * builds view models for them, and then rebuilds the collection view while keeping the selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Search;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Task;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.Windows;
using Jalsalio.UI.Windows.Diagnostics;
using Newtonsoft.Json;
using Drive = System.IO.DriveInfo;
using File = System.IO.File;
using TaskType = Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks.Task.TaskType;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel
{
	public partial class BCWipeMainViewModel : BaseMainViewModel, IViewModel
	{


		#region Synchronous 

		#region TransparentWiping ViewModel

		/// <summary>
		/// Changes TransparentWipingViewModel' data to represent received task
		/// </summary>
		/// <param name="final"></param>
		public void UpdateViewModelTransparentWiping(bool final = false)
		{
			// Without a running Application there is no dispatcher to marshal to, so nothing is
			// updated and FinalizeUpdateTransparentWiping is not called, even when final is true.
			if (Application.Current == null) return;

			// Invoke blocks the caller until the body has run on the UI thread, so the view model
			// is fully updated when this method returns.
			Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
			{
				// The current UI culture is captured here so the finally block can put it back
				// after it is cleared for the update.
				CultureInfo systemCulture = Thread.CurrentThread.CurrentUICulture;
				try
				{
					Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);

					// When the transparent wiping task set is null, the view model keeps its old
					// values, but the finally block still runs.
					TaskSet taskSet = Model.ComputerState.TaskSetTransparentWiping;

					if (taskSet != null)
					{
						// Missing options fall back to a default TaskSetOptions, so the top-bar
						// fields are still assigned instead of throwing on null.
						TaskSetOptions options = taskSet.Options ?? new TaskSetOptions();

						//changes in TopBar
						TransparentWipingViewModel.WipingSchemeName = options.WipeSchemeName;
						TransparentWipingViewModel.RaisePropertyChanged("WipingSchemeName");

						// The nullable WriteLog maps null to false; VerifyLastPass below is
						// handled the same way.
						TransparentWipingViewModel.WriteLog = options.WriteLog.HasValue && options.WriteLog.Value;
						TransparentWipingViewModel.RaisePropertyChanged("WriteLog");

						TransparentWipingViewModel.LogFilePath = options.LogFilePath;
						TransparentWipingViewModel.RaisePropertyChanged("LogFilePath");

						// View Log depends only on a path being present, not on WriteLog; for
						// example, WriteLog false with a path set still enables it.
						TransparentWipingViewModel.IsViewLogEnabled = !string.IsNullOrEmpty(options.LogFilePath);
						TransparentWipingViewModel.RaisePropertyChanged("IsViewLogEnabled");

						TransparentWipingViewModel.VerifyLastPass = options.VerifyLastPass.HasValue && options.VerifyLastPass.Value;
						TransparentWipingViewModel.RaisePropertyChanged("VerifyLastPass");

						// Wraps the set's TransparentWiping task; when its Body is null, none of
						// the task-level fields or file lists below change.
						TransparentWipingTask transparentWipingTask = new TransparentWipingTask(taskSet.GetTask(TaskType.TransparentWiping));
						if (transparentWipingTask != null && transparentWipingTask.Body != null)
						{
							// The values loaded below come from the model, so the view model is
							// marked as not modified by the user.
							TransparentWipingViewModel.IsUserModified = false;

							#region Task 

							TransparentWipingViewModel.IsTurnedOn = transparentWipingTask.Body.Enabled;
							TransparentWipingViewModel.RaisePropertyChanged("IsTurnedOn");

							// Paused is forced to false while the feature is off; for example,
							// Enabled false with Paused true shows not paused.
							TransparentWipingViewModel.IsPaused = TransparentWipingViewModel.IsTurnedOn ? transparentWipingTask.Body.Paused : false;
							TransparentWipingViewModel.RaisePropertyChanged("IsPaused");
							// State is not assigned here; it is only re-announced after IsTurnedOn
							// and IsPaused change.
							TransparentWipingViewModel.RaisePropertyChanged("State");

							TransparentWipingViewModel.ShowSystrayIcon = transparentWipingTask.Body.ShowSystrayIcon;
							TransparentWipingViewModel.RaisePropertyChanged("ShowSystrayIcon");

							// The four common lists are emptied first because
							// UpdateViewModelFileList only appends; without this, each update
							// would duplicate the entries.
							TransparentWipingViewModel.FileListViewModelCommon.FilesIncluded.Clear();
							TransparentWipingViewModel.FileListViewModelCommon.FilesExcluded.Clear();
							TransparentWipingViewModel.FileListViewModelCommon.AppsIncluded.Clear();
							TransparentWipingViewModel.FileListViewModelCommon.AppsExcluded.Clear();
							TransparentWipingViewModel.WipeLevel = transparentWipingTask.Body.WipeLevel;
							// The wipe level decides what goes into the common list. Every branch
							// except All starts with FileListCommon, and the exclusion levels
							// append further lists after it.
							switch (TransparentWipingViewModel.WipeLevel)
							{
								case WipeLevel.All:
									// All puts a single "*" wildcard into the included files and
									// apps and ignores the stored lists.
									TransparentWipingViewModel.FileListViewModelCommon.FilesIncluded.Add("*");
									TransparentWipingViewModel.FileListViewModelCommon.AppsIncluded.Add("*");
									break;
								case WipeLevel.UseManual:
									UpdateViewModelFileList(TransparentWipingViewModel.FileListViewModelCommon, transparentWipingTask.Body.FileListCommon);
									break;
								case WipeLevel.ExcludeAntivirus:
									UpdateViewModelFileList(TransparentWipingViewModel.FileListViewModelCommon, transparentWipingTask.Body.FileListCommon);
									UpdateViewModelFileList(TransparentWipingViewModel.FileListViewModelCommon, transparentWipingTask.Body.FileListAntivirus);
									break;
								case WipeLevel.ExcludeSystem:
									UpdateViewModelFileList(TransparentWipingViewModel.FileListViewModelCommon, transparentWipingTask.Body.FileListCommon);
									UpdateViewModelFileList(TransparentWipingViewModel.FileListViewModelCommon, transparentWipingTask.Body.FileListSystem);
									break;
								// The order here is common, then system, then antivirus, all
								// merged into the one common view model. For example, common [a]
								// plus system [s] plus antivirus [v] gives [a, s, v].
								case WipeLevel.ExcludeSystemAndAntivirus:
									UpdateViewModelFileList(TransparentWipingViewModel.FileListViewModelCommon, transparentWipingTask.Body.FileListCommon);
									UpdateViewModelFileList(TransparentWipingViewModel.FileListViewModelCommon, transparentWipingTask.Body.FileListSystem);
									UpdateViewModelFileList(TransparentWipingViewModel.FileListViewModelCommon, transparentWipingTask.Body.FileListAntivirus);
									break;
								// Any unlisted wipe level is treated like UseManual.
								default:
									UpdateViewModelFileList(TransparentWipingViewModel.FileListViewModelCommon, transparentWipingTask.Body.FileListCommon);
									break;
							}
							// The default, antivirus and system lists are cleared before refilling,
							// so each call replaces their entries.
							TransparentWipingViewModel.FileListViewModelDefault.FilesIncluded.Clear();
							TransparentWipingViewModel.FileListViewModelDefault.FilesExcluded.Clear();
							TransparentWipingViewModel.FileListViewModelDefault.AppsIncluded.Clear();
							TransparentWipingViewModel.FileListViewModelDefault.AppsExcluded.Clear();
							TransparentWipingViewModel.FileListViewModelAntivirus.FilesIncluded.Clear();
							TransparentWipingViewModel.FileListViewModelAntivirus.FilesExcluded.Clear();
							TransparentWipingViewModel.FileListViewModelAntivirus.AppsIncluded.Clear();
							TransparentWipingViewModel.FileListViewModelAntivirus.AppsExcluded.Clear();
							TransparentWipingViewModel.FileListViewModelSystem.FilesIncluded.Clear();
							TransparentWipingViewModel.FileListViewModelSystem.FilesExcluded.Clear();
							TransparentWipingViewModel.FileListViewModelSystem.AppsIncluded.Clear();
							TransparentWipingViewModel.FileListViewModelSystem.AppsExcluded.Clear();
							// Each of these three lists is filled only from its own source list,
							// whatever the wipe level is.
							UpdateViewModelFileList(TransparentWipingViewModel.FileListViewModelDefault, transparentWipingTask.Body.FileListDefault);
							UpdateViewModelFileList(TransparentWipingViewModel.FileListViewModelAntivirus, transparentWipingTask.Body.FileListAntivirus);
							UpdateViewModelFileList(TransparentWipingViewModel.FileListViewModelSystem, transparentWipingTask.Body.FileListSystem);

							#endregion
						}                    
					}
				}
				catch (Exception ex)
				{
					// The whole exception text is shown as a warning and logged. The update stops
					// at the failing step, so the view model can hold a mix of old and new values.
					RaiseViewMessageNeededWarning(string.Format("{0}:\n\n{1}", DisplayString.ErrorToUpdateTWData, ex));
					DebugLogger.Instance.Log(ex);
				}
				finally
				{
					// Runs after success and failure alike, but only when the caller passed final.
					if (final)
						FinalizeUpdateTransparentWiping();
					// Restores the culture captured before the update.
					Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(systemCulture);
				}
			}));
		}

		/// <summary>
		/// Appends the four source lists to the matching view-model lists without clearing them
		/// first. A null viewModel or fileList does nothing, and a null sublist is skipped.
		/// </summary>
		private void UpdateViewModelFileList(FileListViewModel viewModel, FileList fileList)
		{
			if (viewModel == null || fileList == null) return;
			if (fileList.FilesIncluded != null)
				foreach (String file in fileList.FilesIncluded) viewModel.FilesIncluded.Add(file);
			if (fileList.FilesExcluded != null)
				foreach (String file in fileList.FilesExcluded) viewModel.FilesExcluded.Add(file);
			if (fileList.AppsIncluded != null)
				foreach (String file in fileList.AppsIncluded) viewModel.AppsIncluded.Add(file);
			if (fileList.AppsExcluded != null)
				foreach (String file in fileList.AppsExcluded) viewModel.AppsExcluded.Add(file);
		}

		/// <summary>
		/// Double-waits for updating ViewModel and sends desired TransparentWiping task instead this
		/// </summary>
		public void SaveTransparentWiping()
		{
			// A new task is built on every save; all view-model reads and the send below happen
			// within the Lock call.
			TransparentWipingTask twTask = new TransparentWipingTask();

			//worker gets snapshot of changes
			Lock(() =>
			{
				twTask.DisplayName = DisplayString.TransparentWiping;
				twTask.Body.Enabled = TransparentWipingViewModel.IsTurnedOn;
				twTask.Body.Paused = TransparentWipingViewModel.IsPaused;
				twTask.Body.ShowSystrayIcon = TransparentWipingViewModel.ShowSystrayIcon;

				twTask.Body.WipeLevel = TransparentWipingViewModel.WipeLevel;

				// The options travel next to the task rather than inside it. WriteLog and
				// VerifyLastPass are plain bools here, so the sent options always carry explicit
				// true or false even if the received ones were null.
				TaskSetOptions options = new TaskSetOptions()
				{
					VerifyLastPass = TransparentWipingViewModel.VerifyLastPass,
					WipeSchemeName = TransparentWipingViewModel.WipingSchemeName,
					WriteLog = TransparentWipingViewModel.WriteLog,
					LogFilePath = TransparentWipingViewModel.LogFilePath,
				};

				// The common list is created or cleared so it holds exactly the view model's
				// current entries. Only the common list is copied back; the default, antivirus and
				// system lists are not written to the task.
				if (twTask.Body.FileListCommon == null)
					twTask.Body.FileListCommon = new FileList();
				else
					twTask.Body.FileListCommon.Clear();

				// With WipeLevel.All this list holds the "*" wildcards added during the update, so
				// those are what get sent.
				if (TransparentWipingViewModel.FileListViewModelCommon.FilesIncluded != null)
					foreach (String file in TransparentWipingViewModel.FileListViewModelCommon.FilesIncluded)
						twTask.Body.FileListCommon.AddFilesIncluded(file);

				if (TransparentWipingViewModel.FileListViewModelCommon.FilesExcluded != null)
					foreach (String file in TransparentWipingViewModel.FileListViewModelCommon.FilesExcluded)
						twTask.Body.FileListCommon.AddFilesExcluded(file);

				if (TransparentWipingViewModel.FileListViewModelCommon.AppsIncluded != null)
					foreach (String file in TransparentWipingViewModel.FileListViewModelCommon.AppsIncluded)
						twTask.Body.FileListCommon.AddAppsIncluded(file);

				if (TransparentWipingViewModel.FileListViewModelCommon.AppsExcluded != null)
					foreach (String file in TransparentWipingViewModel.FileListViewModelCommon.AppsExcluded)
						twTask.Body.FileListCommon.AddAppsExcluded(file);

				//ui blocking until answer about operation getting comes
				TransparentWipingViewModel.IsReady = false;
				// IsReady is set to false before the send.
				TransparentWipingViewModel.RaisePropertyChanged("IsReady");

				// Try runs the send, passes any exception to the handler below, and then runs the
				// last callback.
				DebugLogger.Instance.Try(() =>
				{
					Model.SendSaveTransparentWiping(ViewModelId, twTask, options);
				},
					(ex) =>
					{
						// A missing task is reported with the local user's id and treated as
						// handled by returning true. Any other exception shows a generic save
						// error and is rethrown.
						if (ex is InvalidOperationException)
						{
							RaiseViewMessageNeededError(string.Format(DisplayString.ErrorNoTaskOfUser, Model.ComputerState.LocalUser.Id));
							return true;
						}
						else
						{
							RaiseViewActionNeeded(new ViewActionEventArgs(new ViewMessage(string.Format(DisplayString.ErrorActionCouldNotBeProcessed, DisplayString.Save), ViewMessage.MessageKind.Error)));
							throw ex;
						}
					},
					() =>
					{
						// OperationInProgress is re-announced so bindings re-read it after the
						// send attempt.
						RaisePropertyChanged("OperationInProgress");
					}
					);
			});
		}


		/// <summary>
		///  Swap File Encryption ViewModel
		/// </summary>
		public SwapFileEncryptionViewModel SwapFileEncryptionViewModel { get; set; }
		/// <summary>
		/// True exactly when a SwapFileEncryptionViewModel exists;
		/// UpdateViewModelSwapFileEncryption sets it to null when the local user has no swap file
		/// encryption task sets.
		/// </summary>
		public bool IsSwapFileEncryptionEnabled
		{
			get
			{
				return SwapFileEncryptionViewModel != null;
			}
		}



		/// <summary>
		/// Changes SwapFileEncryptionViewModel' data to represent received task
		/// </summary>
		public void UpdateViewModelSwapFileEncryption()
		{
			// BeginInvoke only queues the update, unlike the transparent wiping update, so the
			// caller returns before the view model changes. Without an Application nothing is
			// queued.
			Application.Current?.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
			{
				try
				{
					// With no local user nothing is loaded, but the finally block still raises the
					// change notifications.
					if (Model.ComputerState.LocalUser != null)
					{
						var sfeTaskSets = Model.ComputerState.LocalUser.GetTaskSets(TaskType.SwapFileEncryption);
						if (sfeTaskSets != null)
						{
							// The view model is taken from the SimpleIoc container and linked back
							// to this main view model before it is filled.
							SwapFileEncryptionViewModel = SimpleIoc.Default.GetInstance<SwapFileEncryptionViewModel>();
							SwapFileEncryptionViewModel.MainViewModel = this;

							// Only the first returned task set is read.
							var task = sfeTaskSets[0][TaskType.SwapFileEncryption];
							if (task != null)
							{
								SwapFileEncryptionTask sfeTask = new SwapFileEncryptionTask(task);
								if (sfeTask != null && sfeTask.Body != null)
								{
									SwapFileEncryptionViewModel.IsTurnedOn = sfeTask.Body.Enabled;
									SwapFileEncryptionViewModel.RaisePropertyChanged("IsTurnedOn");

									//used to track changes by viewModel
									SwapFileEncryptionViewModel.IsTurnedOnOriginal = SwapFileEncryptionViewModel.IsTurnedOn;
									SwapFileEncryptionViewModel.RaisePropertyChanged("IsTurnedOnOriginal");

									//random on start 
									SwapFileEncryptionViewModel.RandomOnStart = sfeTask.Body.RandomOnStart;
									SwapFileEncryptionViewModel.RaisePropertyChanged("RandomOnStart");

									//check for need reboot
									SwapFileEncryptionViewModel.IsRebootRequired = sfeTask.Body.RebootRequired.HasValue && sfeTask.Body.RebootRequired.Value;
									SwapFileEncryptionViewModel.RaisePropertyChanged("IsRebootRequired");
									SwapFileEncryptionViewModel.RaisePropertyChanged("IsRestartWarningShown");

									// Maps the enum to the string ids used by the view. Rijndael
									// and any unlisted value both become "Ranjael".
									// SaveSwapFileEncryption turns the id back into the enum with
									// GetAlgorithmEnumFromJson.
									switch (sfeTask.Body.EncryptionAlgorithm)
									{
										case SwapFileEncryptionBody.Algorithm.Blowfish:
											SwapFileEncryptionViewModel.EncryptionAlgorithmId = "Blowfish";
											break;
										case SwapFileEncryptionBody.Algorithm.Gost:
											SwapFileEncryptionViewModel.EncryptionAlgorithmId = "GOST";
											break;
										case SwapFileEncryptionBody.Algorithm.Rijndael:
											SwapFileEncryptionViewModel.EncryptionAlgorithmId = "Ranjael";
											break;
										case SwapFileEncryptionBody.Algorithm.Twofish:
											SwapFileEncryptionViewModel.EncryptionAlgorithmId = "Twofish";
											break;
										default:
											SwapFileEncryptionViewModel.EncryptionAlgorithmId = "Ranjael";
											break;
									}                          
									SwapFileEncryptionViewModel.RaisePropertyChanged("EncryptionAlgorithmId");
								}
							}
						}
						else
						{
							// Dropping the view model makes IsSwapFileEncryptionEnabled false, and
							// SaveSwapFileEncryption then sends a disabled task.
							SwapFileEncryptionViewModel = null;
						}
					}
				}
				catch (Exception ex)
				{
					// The exception and a blank-line separator are passed as the two format
					// arguments; unlike the transparent wiping update, the error is not logged
					// here.
					RaiseViewMessageNeededWarning(string.Format(DisplayString.ErrorFailedToUpdateSfeData, ex, "\n\n"));
				}
				finally
				{
					// IsReady is set even after a failure, as long as a view model exists.
					if (SwapFileEncryptionViewModel != null)
					{
						SwapFileEncryptionViewModel.IsReady = true;
						SwapFileEncryptionViewModel.RaisePropertyChanged("IsReady");
					}

					// These are raised on every run, including failures and the null case, so
					// bindings re-evaluate the whole swap file encryption area.
					RaisePropertyChanged(nameof(SwapFileEncryptionViewModel));
					RaisePropertyChanged(nameof(IsSwapFileEncryptionEnabled));
					RaisePropertyChanged(nameof(IsSwapFileEncryptionAvailable));
				}
			}));			
		}

		public void UpdateViewModelSsdManager()
		{
		}		

		public void SaveSwapFileEncryption()
		{
			SwapFileEncryptionTask sfeTask = new SwapFileEncryptionTask();

			//worker gets snapshot of changes
			Lock(() =>
			{
				sfeTask.DisplayName = DisplayString.SwapFileEncryption;
				// When there is no view model, Enabled and RandomOnStart are sent as false and
				// EncryptionAlgorithm keeps the new task's initial value.
				sfeTask.Body.Enabled = IsSwapFileEncryptionEnabled && SwapFileEncryptionViewModel.IsTurnedOn;
				sfeTask.Body.RandomOnStart = IsSwapFileEncryptionEnabled && SwapFileEncryptionViewModel.RandomOnStart; 

				// RebootRequired is always sent as null; the view model's reboot flag is never
				// written back.
				sfeTask.Body.RebootRequired = null;
				if (IsSwapFileEncryptionEnabled)
				{
					sfeTask.Body.EncryptionAlgorithm = SwapFileEncryptionBody.GetAlgorithmEnumFromJson(SwapFileEncryptionViewModel.EncryptionAlgorithmId);
				}

				DebugLogger.Instance.Try(() =>
				{
					// Unlike the transparent wiping save, the send is also wrapped in Model.Lock.
					Model.Lock(() =>
					{
						Model.SendSaveSwapFileEncryption(ViewModelId, sfeTask);
					});
				},
				(ex) =>
				{
					// Same handling as the transparent wiping save: a missing task is reported and
					// handled, and anything else shows a generic error and is rethrown.
					if (ex is InvalidOperationException)
					{
						RaiseViewMessageNeededError(string.Format(DisplayString.ErrorNoTaskOfUser, Model.ComputerState.LocalUser.Id));
						return true;
					}
					else
					{
						RaiseViewActionNeeded(new ViewActionEventArgs(new ViewMessage(string.Format(DisplayString.ErrorActionCouldNotBeProcessed, DisplayString.Save), ViewMessage.MessageKind.Error)));
						throw ex;
					}
				},
				() =>
				{
					RaisePropertyChanged("OperationInProgress");
				}
				);
			});
		}

		/// <summary>
		/// Collection of TaskSets the application is using at the moment
		/// </summary>
		public ObservableCollection<JobViewModel> JobViewModels
		{
			// The setter raises no change notification; UpdateViewModelsTaskSet raises
			// JobViewModels explicitly after filling it.
			get { return _TaskSetViewModels; }
			set { _TaskSetViewModels = value; }
		}

		/// <summary>
		/// CollectionView for viewing
		/// </summary>
		public ICollectionView TaskSetViewModelsView { get; set; }

		/// <summary>
		/// Selected TaskSetViewModel
		/// </summary>
		public JobViewModel SelectedJobViewModel
		{
			get { return _selectedJobViewModel; }
			set
			{
				// Clearing the selection asks WPF to requery every command's CanExecute, so
				// commands that need a selection are disabled. No property change is raised here.
				if (value == null)
				{
					CommandManager.InvalidateRequerySuggested();
				}
				_selectedJobViewModel = value;
			}
		}


		/// <summary>
		/// Selected TaskSetViewModel
		/// </summary>
		public TaskSetViewModel SelectedTaskSetViewModel
		{
			// Shares the field with SelectedJobViewModel. It returns null when the selection is
			// another JobViewModel type, such as a search, and its setter skips the requery.
			get { return _selectedJobViewModel as TaskSetViewModel; }
			set { _selectedJobViewModel = value; }
		}

		/// <summary>
		/// Executing TaskSetViewModel
		/// </summary>
		public TaskSetViewModel ExecutingTaskSetViewModel
		{
			get
			{
				if (JobViewModels == null)
					return null;
				// Picks the first task set that is executing, or finished with progress in (0,
				// 100]. For example, Finished at 100 matches, while Finished at 0 does not.
				return JobViewModels.FirstOrDefault(jvm =>
				{
					TaskSetViewModel tsvm = jvm as TaskSetViewModel;
					return tsvm != null && (tsvm.IsExecuting || (tsvm.Status == TaskSetStatus.Finished && tsvm.ProgressPercent > 0 && tsvm.ProgressPercent <= 100));
				}) as TaskSetViewModel;
			}
		}

		/// <summary>
		/// The search view model is created outside the try, so a creation failure propagates;
		/// later failures are logged and give null.
		/// </summary>
		public FileSearchViewModel CreateCleanFileSearchViewModel()
		{
			var vm = TaskSetUtils.CreateFileSearchViewModel(null, null);
			vm.OriginalName = DisplayString.SearchBeingAdded;
			vm.IsDisplayed = true;

			CultureInfo systemCulture = Thread.CurrentThread.CurrentUICulture;
			try
			{
				Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);

				// An id of 0 counts as unassigned and is replaced with a fresh one.
				if (vm.ViewModelId == 0)
				{
					vm.ViewModelId = GetNewViewModelId();
				}

				// The search is added both to ViewModels and to the job list, and the view is
				// refreshed so it appears at once.
				ViewModels.Add(vm);
				JobViewModels.Add(vm);
				TaskSetViewModelsView.Refresh();

				return vm;
			}
			catch (Exception ex)
			{
				DebugLogger.Instance.Log(ex);
			}
			finally
			{
				Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(systemCulture);
			}

			return null;
		}

		public TaskSetViewModel CreateCleanTaskSetViewModel()
		{
			var taskSetViewModel = TaskSetUtils.CreateTaskSetViewModel(null);

			taskSetViewModel.OriginalName = DisplayString.TaskBeingAdded;
			taskSetViewModel.IsDisplayed = true;

			//useful modules unchecked
			taskSetViewModel.LocalHistoryViewModel.IsTurnedOn = false;
			// The new task set starts with these modules switched off.
			taskSetViewModel.InternetHistoryViewModel.IsTurnedOn = false;
			taskSetViewModel.DeleteWithWipingViewModel.IsTurnedOn = false;
			taskSetViewModel.WipeFreeSpaceViewModel.IsTurnedOn = false;
			taskSetViewModel.PhysicalDiskVolumesViewModel.IsTurnedOn = false;

			//extra speed options don't contain a scheme name
			if (Recent.WipingOptions != null)
			{
				// The recent wiping options object gets its scheme name set to null before it is
				// wrapped in the new options view model.
				var clean = (TaskSetOptions)Recent.WipingOptions;
				clean.WipeSchemeName = null;
				taskSetViewModel.OptionsViewModel = new TaskSetOptionsViewModel(clean, taskSetViewModel);
			}


			CultureInfo systemCulture = Thread.CurrentThread.CurrentUICulture;
			try
			{
				Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);

				// Called with false here, while UpdateViewModelsTaskSet passes true; failures are
				// logged and make the method return null.
				UpdateTaskSetViewModelFrom(taskSetViewModel, false);

				return taskSetViewModel;
			}
			catch (Exception ex)
			{
				DebugLogger.Instance.Log(ex);
			}
			finally
			{
				Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(systemCulture);
			}

			return null;
		}
        
		/// <summary>
		/// Synchronously updates ViewModels in ViewModels collection to UI-thread from Model 
		/// </summary>
		public void UpdateViewModelsTaskSet()
		{
			// With no users nothing is rebuilt and the selection is left untouched.
			if (Model.ComputerState.Users == null)
				return;

			//pre-save selection
			var selected = SelectedTaskSetViewModel;
			if (JobViewModels == null)
			{
				JobViewModels = new ObservableCollection<JobViewModel>();
				ReinitTaskSetViewModelsView();
			}

			try
			{
				foreach (User user in Model.ComputerState.Users)
				{
					// The Local user is always skipped; the System user is included only when
					// IsJcmManaged is true. User-history task sets are skipped below.
					if (user.Id == "Local")
						continue;
					if (user.Id == "System" && !IsJcmManaged)//system user is immutable
						continue;

					if (user.TaskSets == null)
						continue;
					foreach (TaskSet taskSet in user.TaskSets)
					{
						if (taskSet.IsUserHistory)
							continue;

						TaskSetViewModel resultTaskSetVM = null;
						{
							CultureInfo systemCulture = Thread.CurrentThread.CurrentUICulture;
							try
							{
								Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);

								// A creation failure is logged and leaves resultTaskSetVM null, so
								// that task set is skipped.
								resultTaskSetVM = TaskSetUtils.CreateTaskSetViewModel(taskSet, user.Id);
							}
							catch (Exception ex)
							{
								DebugLogger.Instance.Log(ex);
							}
							finally
							{
								Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(systemCulture);
							}
						}


						if (resultTaskSetVM != null)
						{
							// A task set without options gets no options view model.
							if (taskSet.Options == null)
								resultTaskSetVM.OptionsViewModel = null;

							// Marks whether the task set belongs to the current user by comparing
							// user ids.
							resultTaskSetVM.IsOfCurrentUser = user.Id == Model.ComputerState.CurrentUser.Id;

							//fill in with data 
							UpdateTaskSetViewModelFrom(resultTaskSetVM, true);

							// Looks for an existing task set view model with the same Id. Only
							// when one is found are its task elements updated and its schedule
							// re-announced; resultTaskSetVM itself is not added to JobViewModels
							// here.
							var jobViewModel = JobViewModels.FirstOrDefault(jvm =>
							{
								var tsvm = jvm as TaskSetViewModel;
								return tsvm != null && tsvm.Id == resultTaskSetVM.Id;
							}) as TaskSetViewModel;

							if (jobViewModel != null)
							{
								//update task elements
								foreach (var task in taskSet.Tasks)
								{
									UpdateTaskViewModelElementsFrom(task, taskSet.Id);
								}

								jobViewModel.RaisePropertyChanged("ScheduleViewModel");
							}

							if (Application.Current != null)
							{
								// Name and Status are raised on the UI thread and the loop waits
								// for that before moving on.
								Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
								{
									//it's either name/status buttons
									resultTaskSetVM.RaisePropertyChanged("Name");
									resultTaskSetVM.RaisePropertyChanged("Status");
								}));
							}
						}
					}
				}

				// The list and the collection view are refreshed once after all users, not per
				// task set.
				RaisePropertyChanged(nameof(JobViewModels));
				UpdateTaskSetsCollectionView();

				//views rebinding DataContext
				if (SelectedTaskSetViewModel != null && SelectedTaskSetViewModel.LocalHistoryViewModel != null)
				{
					SelectedTaskSetViewModel.LocalHistoryViewModel.RaiseViewsRebindDataContexts();
				}
			}
			catch (Exception ex)
			{
				DebugLogger.Instance.Log(ex);
			}
			finally
			{
				// Goes through the setter, so a null saved selection also triggers a command
				// requery.
				SelectedJobViewModel = selected;
			}
		}

		/// <summary>
		/// Adds each additional mount point in upper case unless that upper-case form is already
		/// present. For example, ["C:\"] plus ["c:\", "D:\"] gives ["C:\", "D:\"]. An existing
		/// lower-case entry is not matched, and a null additional list throws.
		/// </summary>
		private void AppendMountPoints(IList<string> mountPoints, IList<string> additionalMountPoints)
		{
			foreach (string am in additionalMountPoints)
			{
				if (!mountPoints.Contains(am.ToUpper()))
				{
					mountPoints.Add(am.ToUpper());
				}
			}
		}

		/// <summary>
		/// Updates CollectionView bound to UI
		/// </summary>
		public void UpdateTaskSetsCollectionView()
		{
			// Runs synchronously on the UI thread when an Application exists. The selection is
			// captured before ReinitTaskSetViewModelsView and put back afterward, then both
			// properties are announced; errors are handled by DebugLogger.Instance.Try.
			Application.Current?.Dispatcher?.Invoke(DispatcherPriority.Normal, new Action(() =>
			{
				DebugLogger.Instance.Try(() =>
				{
					JobViewModel selected = SelectedJobViewModel;
					ReinitTaskSetViewModelsView();
					TaskSetViewModelsView.Refresh();
					RaisePropertyChanged("TaskSetViewModelsView");
					SelectedJobViewModel = selected;
					RaisePropertyChanged("SelectedJobViewModel");
				});
			}));
		}

		#endregion
		#endregion
	}
}
