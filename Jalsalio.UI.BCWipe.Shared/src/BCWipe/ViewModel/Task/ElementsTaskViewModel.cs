/*
 * Shows one task of a wipe task set as two trees of records, built-in first and custom second, and
 * tracks whether the task is turned on, its status and its progress percent. ProcessDalObject is
 * the entry point for service messages. A TaskState updates Status and marks elements and
 * sub-elements in progress or complete. A Progress message sets the percent and forces Started.
 * When Status becomes Finished, the same status is pushed to the tasks that run earlier in the
 * fixed order given by TasksBefore. InitCheckedItemsViewSource rebuilds the filtered view of
 * checked elements that progress marking iterates. UpdateFrom merges checks and custom records
 * from another instance and then rebuilds that view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Mime;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Volume;
using Jalsalio.UI.Windows;
using Jalsalio.UI.Windows.Diagnostics;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.UserControls.ViewModel;
using Jalsalio.UI.Windows;
using Jalsalio.UI.Utils;
using MahApps.Metro;
using System.Globalization;
using Jalsalio.UI.Windows.Diagnostics;
using System.Threading;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Task
{
	/// <summary>
	/// Both trees are replaced in the constructor. Elements reads them lazily, so every lookup over
	/// both trees sees the current built-in records before the custom ones.
	/// </summary>
	public class ElementsTaskViewModel : GalaSoft.MvvmLight.ViewModelBase, ITaskViewModel, ITurnableOn, IRebinding
	{
		private bool _isTurnedOn;
		/// <summary>
		/// Replaced by a new instance on every InitCheckedItemsViewSource call. Until the first
		/// call it is null, and CheckedItemsView then yields null.
		/// </summary>
		public CollectionViewSource CheckedItemsViewSource;

		/// <summary>
		/// Resolved from the SimpleIoc container on every access rather than cached.
		/// </summary>
		public DisplayString DisplayString => GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<DisplayString>();

		/// <summary>
		/// With the default Undefined type, TasksBefore falls to its default branch and returns
		/// null, so finishing this task cascades to nothing.
		/// </summary>
		public Model.DAL.Tasks.Task.TaskType TaskType { get; set; } = Model.DAL.Tasks.Task.TaskType.Undefined;
		protected BCWipeMainViewModel MainViewModel { get; set; }
		public long TaskSetId { get; set; } = -1;
		public TaskSetViewModel TaskSetViewModel { get; set; }
		public bool IsBusy1 { get; set; }

		public bool IsTurnedOn
		{
			get
			{
				return _isTurnedOn;
			}
			set
			{
				// Notifications go only to the owning task set and its options. This object raises
				// no PropertyChanged of its own, so IsPending, IsRunning and the other
				// IsTurnedOn-based flags are not refreshed by this setter.
				_isTurnedOn = value;

				TaskSetViewModel?.OptionsViewModel?.RaiseControlsEnabled();
				TaskSetViewModel?.RaisePropertyChanged("IsNotEmpty");
				TaskSetViewModel?.RaisePropertyChanged("EstimatedTimeDisplay");
				TaskSetViewModel?.RaisePropertyChanged("IsEstimatedTimeShown");
			}
		}

		public bool IsTurnedOnOriginal { get; set; }

		/// <summary>
		/// True whenever the current switch differs from the value recorded in IsTurnedOnOriginal,
		/// which is set from outside this class.
		/// </summary>
		public bool IsRestartWarningShown => IsTurnedOn != IsTurnedOnOriginal;

		/// <summary>
		/// Gets the drives affected by this task set, as a list of drives with value/colon.
		/// </summary>
		public IList<string> DrivesAffected
		{
			// Built on each read, so callers get a fresh list that reflects the current check
			// states.
			get
			{
				List<string> drivesAffected = new List<string>();
				// Free-space tasks look at element names only. Each checked or partly checked
				// element adds the first letter-colon pair in its Name. For example, "Local Disk
				// (e:)" yields "E:", and a name with no such pair adds nothing. Duplicates across
				// elements are not removed.
				if (TaskType == Model.DAL.Tasks.Task.TaskType.WipeFreeSpace)
				{
					foreach (TreeViewElementViewModel element in Elements)
					{
						// An element whose IsChecked is null is partly checked and still counts.
						// Only an explicit false skips it.
						if (element.IsChecked.HasValue && !element.IsChecked.Value)
						{
							continue;
						}
						string drive = null;
						// The scan starts at index 1 so that i - 1 is always valid. A colon at
						// index 0 is therefore never matched.
						for (int i = 1; i < element.Name.Length; i++)
						{
							if (element.Name[i] == ':' && char.IsLetter(element.Name[i - 1]))
							{
								drive = (element.Name[i - 1] + ":").ToUpper();
								break;
							}
						}
						if (drive != null)
						{
							drivesAffected.Add(drive.ToUpper());
						}
					}
				}
				else
				{
					// Other task types look at checked sub-elements. A leaf contributes its Name,
					// and a non-leaf contributes each of its Details strings. A string starting
					// with a letter and a colon gives an upper-cased drive, for example "d:\temp"
					// gives "D:". Any other non-blank string, such as a registry path, sets the
					// flag that pulls in the system volume.
					bool isSubElementOutsideDrives = false;
					foreach (TreeViewElementViewModel element in Elements)
					{
						if (element.IsChecked.HasValue && !element.IsChecked.Value)
						{
							continue;
						}

						// Two checked entries "C:\a" and "C:\b" each add "C:", so this list can
						// hold repeats.
						foreach (TreeViewSubElementViewModel subElement in element.SubElements)
						{
							if (subElement.IsChecked)
							{
								if (subElement.IsLeaf)
								{
									string subElementName = subElement.Name.Trim();
									if (!string.IsNullOrEmpty(subElementName))
									{
										// Only the first two characters are tested, and only
										// when the leaf name has at least two.
										if (subElementName.Length > 1 && char.IsLetter(subElementName[0]) && subElementName[1] == ':')
										{
											// everything comes from Drive
											drivesAffected.Add(subElement.Name.Substring(0, 2).ToUpper());
										}
										else
										// everything else comes from elsewhere
										{
											isSubElementOutsideDrives = true;
										}
									}
								}
								else
								{
									foreach (string detail in subElement.Details)
									{
										string trimmedDetail = detail.Trim();
										if (!string.IsNullOrEmpty(trimmedDetail))
										{
											if (trimmedDetail.Length > 1 && char.IsLetter(trimmedDetail[0]) && trimmedDetail[1] == ':')
											{
												drivesAffected.Add(detail.Substring(0, 2).ToUpper());
											}
											else
											// everything else comes from elsewhere
											{
												isSubElementOutsideDrives = true;
											}
										}
									}
								}
							}
						}
					}

					// The system volume's upper-cased mount point is added only when it is not
					// already in the list. If no volume reports IsSystem, nothing is added.
					if (isSubElementOutsideDrives)
					// means we need to add system partition
					{
						VolumeViewModel systemVolume = MainViewModel.VolumeViewModels.FirstOrDefault(
							v => v.IsSystem);
						if (systemVolume != null && drivesAffected.FirstOrDefault(mp => mp == systemVolume.MountPoint.ToUpper()) == null)
						{
							drivesAffected.Add(systemVolume.MountPoint.ToUpper());
						}
					}
				}

				return drivesAffected;
			}
		}

		/// <summary>
		/// Initialize all below nodes.
		/// </summary>
		public void InitializeAllElements()
		{
			InitializeAll(Elements);
		}

		/// <summary>
		/// Marks all given elements as initialized.
		/// </summary>
		void InitializeAll(IEnumerable<TreeViewElementViewModel> elements)
		{
			// Elements is a deferred concatenation, so it is copied into a list to allow indexing.
			// The loop bound re-counts the original sequence on each pass.
			IList<TreeViewElementViewModel> sourceElements = new List<TreeViewElementViewModel>(elements);
			for (int i = 0; i < elements.Count(); i++)
			{
				sourceElements[i].IsInitialized = true;
			}
		}

		public string SelectAllText => DisplayString.SelectAll;

		public string SelectAllTooltip
		{
			get
			{
				// Only built-in records are considered, not custom ones. The tooltip offers "check
				// all" when no built-in element is checked or partly checked, which includes an
				// empty tree. Otherwise it offers "uncheck all".
				if (!RecordsTreeViewModel.Elements.Any(element => !element.IsChecked.HasValue || element.IsChecked.Value))
				{
					return DisplayString.CheckAllItems;
				}
				else
				{
					return DisplayString.UncheckAllItems;
				}
			}
		}

		/// <summary>
		/// Deferred: each enumeration reads whatever both trees hold at that moment.
		/// </summary>
		public IEnumerable<TreeViewElementViewModel> Elements => RecordsTreeViewModel.Elements.Concat(CustomRecordsTreeViewModel.Elements);

		public TreeViewModel RecordsTreeViewModel { get; set; } = new TreeViewModel();

		public TreeViewModel CustomRecordsTreeViewModel { get; set; } = new TreeViewModel();

		public ICollectionView CheckedItemsView
		{
			get
			{
				// The View is read on the UI thread through the dispatcher. If that raises
				// InvalidOperationException, the handler clears success, and a second read is
				// attempted on the calling thread, which logs a warning when it succeeds. The
				// result stays null when CheckedItemsViewSource is null.
				ICollectionView collectionView = null;
				bool success = true;
				Application.Current.Dispatcher.Invoke(() =>
				{
					DebugLogger.Instance.Try<InvalidOperationException>(
						() => collectionView = CheckedItemsViewSource?.View,
						ioex =>
						{
							success = false;
							return true;
						},
						null,
						DebugLogger.LogLevel.Warn);
				});


				if (!success)
				{
					DebugLogger.Instance.Try(
						() =>
						{
							collectionView = CheckedItemsViewSource?.View;
							DebugLogger.Instance.Log("Successfully gained checked items view in another thread", DebugLogger.LogLevel.Warn);
						},
						null,
						null,
						DebugLogger.LogLevel.Warn);
				}

				return collectionView;
			}
		}

		/// <summary>
		/// Sentinel percent. The ProgressPercent setter rejects it, and UpdateFrom does not copy
		/// it.
		/// </summary>
		const int PercentInternal = -1;

		double _progressPercent;

		/// <summary>
		/// Progress Percent of wiping to be shown
		/// </summary>
		public double ProgressPercent
		{
			get { return _progressPercent; }
			set
			{
				// Only strictly positive values other than the sentinel are stored. For example,
				// 37.5 is stored and displayed as 37, while a later 0 is ignored and 37.5 remains.
				// Resetting to zero goes through ClearProgressPercent, which writes the field
				// directly.
				if (value != PercentInternal && value > 0)
				{
					_progressPercent = value;
					RaisePropertyChanged("ProgressPercent");
					RaisePropertyChanged("ProgressPercentDisplay");
				}
			}
		}

		/// <summary>
		/// The cast truncates, so 99.9 is shown as 99.
		/// </summary>
		public int ProgressPercentDisplay => (int)ProgressPercent;

		/// <summary>
		/// Required to clear percentage after full wiping operation is complete.
		/// </summary>
		public void ClearProgressPercent()
		{
			_progressPercent = 0;
			RaisePropertyChanged("ProgressPercent");
			RaisePropertyChanged("ProgressPercentDisplay");
		}

		TaskStatus _status;

		public TaskStatus Status
		{
			get
			{
				return _status;
			}
			set
			{
				// Once a task is Started, a NoStatus report cannot send it back to pending. Every
				// other assignment, including repeating the same value, is accepted and sets
				// IsCompleteDisplayed.
				if (_status == TaskStatus.Started && value == TaskStatus.NoStatus)
				{
					return;
				}
				IsCompleteDisplayed = true;

				_status = value;
				if (_status == TaskStatus.Started)
				{
					// Zero does not pass the ProgressPercent guard, so the stored percent is left
					// as it was.
					ProgressPercent = 0;
				}
				else if (_status == TaskStatus.Finished)
				{
					// Finished is pushed to every task listed before this one by TasksBefore.
					SetAllPreviousTasksFinished();
				}
				RaisePropertyChanged("ProgressPercent");
				RaisePropertyChanged("ProgressPercentDisplay");
				RaisePropertyChanged("IsPending");
				RaisePropertyChanged("IsRunning");
				RaisePropertyChanged("IsComplete");
				RaisePropertyChanged("IsPercentValid");
				RaisePropertyChanged("IsRunning");
				RaisePropertyChanged("IsEstimatedTimeShown");
			}
		}

		public bool IsCompleteDisplayed { get; set; } = false;

		/// <summary>
		/// Task is turned on, and serviceled status is NoStatus.
		/// </summary>
		public bool IsPending => IsTurnedOn && Status == TaskStatus.NoStatus;
		/// <summary>
		/// Task is not Not-Turned, and serviceled statis set to 'Started'.
		/// </summary>
		public bool IsRunning => IsTurnedOn && Status == TaskStatus.Started;
		/// <summary>
		/// Task is not Not-Turned, and serviceled status set to 'Started'.
		/// </summary>
		public bool IsPercentValid => IsTurnedOn && Status == TaskStatus.Started;
		/// <summary>
		/// Task is not Not-Turned, and serviceled status set to 'Finished'.
		/// </summary>
		public bool IsComplete => IsTurnedOn && Status == TaskStatus.Finished;

		/// <summary>
		/// Every sub-element that comes before the one with a matching Id is marked complete and
		/// notified, and the walk stops at the match. For example, with A, B and C and current C, A
		/// and B become complete. If no Id matches, all sub-elements are marked.
		/// </summary>
		public void SetAllPreviousSubElementsComplete(TreeViewElementViewModel currentElement, TreeViewSubElementViewModel subElement)
		{
			foreach (TreeViewSubElementViewModel se in currentElement.SubElements)
			{
				if (se.Id == subElement.Id)
				// this is current subElement
				{
					return;
				}
				else
				{
					se.IsComplete = true;
					se.RaisePropertyChanged("IsComplete");
				}
			}
		}

		/// <summary>
		/// Only built-in records are walked. If the given element is a custom record, no Id
		/// matches, so every built-in element is marked complete. Custom records are never marked
		/// here.
		/// </summary>
		public void SetAllPreviousElementsComplete(TreeViewElementViewModel element)
		{
			foreach (TreeViewElementViewModel item in this.RecordsTreeViewModel.Elements)
			{
				if (item.Id == element.Id)
				// this is current element
				{
					return;
				}
				else
				{
					item.IsComplete = true;
					item.RaisePropertyChanged("IsComplete");
				}
			}
		}

		/// <summary>
		/// Sets other tasks, that can be 'Started' only if the latter wiping activity has finished, to 'Finished'.
		/// </summary>
		public void SetAllPreviousTasksFinished()
		{
			// A null result for unordered task types means nothing to do. Null entries, meaning
			// sibling view models not set on the task set, are skipped.
			ITaskViewModel[] before = TasksBefore();
			if (before == null)
			{
				return;
			}
			for (int i = 0; i < before.Length; i++)
			{
				if (before[i] != null)
				{ 
					before[i].Status = TaskStatus.Finished;
				}
			}
		}

		/// <summary>
		/// Gets the tasks that are wiped before this task. For task types without such an order returns null.
		/// </summary>
		ITaskViewModel[] TasksBefore()
		{
			// The wipe order is local history, then internet history, then delete-with-wiping,
			// then free space. For example, DeleteWithWiping returns the first two.
			// PhysicalDiskVolumes and WipeLocalHistory have no predecessors, and any other type
			// returns null.
			switch (TaskType)
			{
				case Model.DAL.Tasks.Task.TaskType.WipeLocalHistory:
					return new ITaskViewModel[] { };
				case Model.DAL.Tasks.Task.TaskType.WipeInternetHistory:
					return new ITaskViewModel[] { TaskSetViewModel.LocalHistoryViewModel };
				case Model.DAL.Tasks.Task.TaskType.DeleteWithWiping:
					return new ITaskViewModel[] { TaskSetViewModel.LocalHistoryViewModel, TaskSetViewModel.InternetHistoryViewModel };
				case Model.DAL.Tasks.Task.TaskType.WipeFreeSpace:
					return new ITaskViewModel[] { TaskSetViewModel.LocalHistoryViewModel, TaskSetViewModel.InternetHistoryViewModel, TaskSetViewModel.DeleteWithWipingViewModel };
				case Model.DAL.Tasks.Task.TaskType.PhysicalDiskVolumes:
					return new ITaskViewModel[] { };
				default:
					return null;
			}
		}

		/// <summary>
		/// This function cannot be used for VolumeElementsTaskViewModel, for which programmed other element called from user interface!!!
		/// It returns TreeViewElementViewModel which found by its Id determined by given task (service's element).
		/// </summary>
		TreeViewElementViewModel GetTreeViewElementById(IList<Model.DAL.Tasks.Task> tasks)
		{

			// Only tasks of this view model's own TaskType that are elements tasks are considered.
			// Service elements are checked in order, built-in records are searched before custom
			// records, and the first tree element whose Id matches is returned. Null means nothing
			// matched.
			foreach (Model.DAL.Tasks.Task task in tasks)
			{
				if (task.Type == this.TaskType && task.IsElementsTask)
				{
					ElementsTask elementsTask = new ElementsTask(task);
					if (elementsTask.Elements.Count > 0)
					{
						foreach (var element in elementsTask.Elements)
						{
							TreeViewElementViewModel contender = RecordsTreeViewModel.Elements.FirstOrDefault(taskElement => taskElement.Id == element.Id);
							if (contender == null)
							{
								contender = CustomRecordsTreeViewModel.Elements.FirstOrDefault(taskElement => taskElement.Id == element.Id);
							}
							if (contender != null)
							{
								return contender;
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Gets progressing sub element, provided by the service.
		/// </summary>
		TreeViewSubElementViewModel GetTreeViewSubElementById(IList<TaskElement> elements, TreeViewElementViewModel searched)
		{
			// Finds the service element with the same Id as searched. It then returns the first of
			// searched's sub-elements whose Id matches one of that element's sub-elements, in
			// service order. It returns null for null input or when nothing matches.
			if (elements != null)
			{
				if (searched != null)
				{
					foreach (TaskElement element in elements)
					{
						if (element.Id == searched.Id)
						{
							if (element.SubElements != null && element.SubElements.Count > 0)
							{
								foreach (TaskSubElement subElement in element.SubElements)
								{
									TreeViewSubElementViewModel contender =
										searched.SubElements.FirstOrDefault(taskSubElement => taskSubElement.Id == subElement.Id);
									if (contender != null)
									{
										return contender;
									}
								}
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Gets data from service informing progress in GUI.
		/// </summary>
		public void ProcessDalObject(BCWipeFamilyJsonDalObject tmjo)
		{
			if (tmjo is TaskState taskState)
			{
				// if status is set, use it.
				if (taskState.Status != TaskStatus.NoStatus)
				{
					// Goes through the Status setter, so Started cannot be reverted and Finished
					// cascades. A TaskState carrying NoStatus leaves Status alone, and only its
					// MetaElements are processed.
					Status = taskState.Status;
					// when a task is started, tasks that are 'wiped' before are automatically set to 'Finished'
					this.SetAllPreviousTasksFinished();

					RaisePropertyChanged("IsPending");
					RaisePropertyChanged("IsRunning");
					RaisePropertyChanged("IsComplete");

					if (taskState.Status == TaskStatus.Started)
					{
						ProgressPercent = 0;
						RaisePropertyChanged("ProgressPercent");
						RaisePropertyChanged("ProgressPercentDisplay");

						TreeViewElementViewModel elAc = null;

						// On Started, the checked view is rebuilt over the current Elements with
						// the default filter, which accepts checked or partly checked elements.
						// Completion and progress flags are then reset on those elements and their
						// sub-elements before the first one is marked.
						InitCheckedItemsViewSource(this.Elements);
						{
							foreach (TreeViewElementViewModel el in CheckedItemsView)
							{
								el.IsComplete = false;
								el.IsInProgress = false;
								foreach (TreeViewSubElementViewModel se in el.SubElements)
								{
									se.IsComplete = false;
								}
							}
						}

						// The view keeps Elements order, so the first entry is the first checked
						// built-in record, or the first checked custom record when no built-in
						// record is checked.
						foreach (TreeViewElementViewModel el in CheckedItemsView)
						{
							elAc = el;
							break;
						}
						if (elAc != null)
						{
							elAc.IsInProgress = true;
							elAc.RaisePropertyChanged("IsInProgress");
							this.RaisePropertyChanged("CheckedItemsView");
							this.RaisePropertyChanged("CheckedItemsViewSource");
						}

					}
					else if (taskState.Status == TaskStatus.Finished)
					{
						// Only the in-progress marks are cleared here. Element completion is left
						// to the MetaElements branch.
						foreach (TreeViewElementViewModel el in CheckedItemsView)
						{
							el.IsInProgress = false;
						}
					}
				}
				//  getting Wiping of Recycle Bin folders, TaskBar, or individual File or Files in Volumes
				if (taskState.MetaElements != null)
				{
					// Only the first meta element is examined. If its status is Finished or
					// Started, the matching tree element is updated after all earlier built-in
					// elements are marked complete. Otherwise, if it has sub-elements, the update
					// happens at sub-element level. The meta elements are wrapped in a synthetic
					// task carrying the state's TaskType, so a match happens only when that type
					// equals this TaskType.
					if (taskState.MetaElements.Count > 0)
					{
						if (taskState.MetaElements[0].Status == TaskStatus.Finished)
						{
							IList<Model.DAL.Tasks.Task> tasks = new List<Model.DAL.Tasks.Task>();
							tasks.Add(new ElementsTask() { Type = taskState.TaskType, Elements = taskState.MetaElements });
							TreeViewElementViewModel tveVm = this.GetTreeViewElementById(tasks);

							if (tveVm != null)
							{
								this.SetAllPreviousElementsComplete(tveVm);
								tveVm.IsInProgress = false;
								tveVm.IsComplete = true;
								tveVm.RaisePropertyChanged("IsComplete");
								tveVm.RaisePropertyChanged("IsInProgress");
							}
						}
						else if (taskState.MetaElements[0].Status == TaskStatus.Started)
						{
							IList<Model.DAL.Tasks.Task> tasks = new List<Model.DAL.Tasks.Task>();
							tasks.Add(new ElementsTask() { Type = taskState.TaskType, Elements = taskState.MetaElements });
							TreeViewElementViewModel treeViewElement = this.GetTreeViewElementById(tasks);

							if (treeViewElement != null)
							{
								this.SetAllPreviousElementsComplete(treeViewElement);
								treeViewElement.IsInProgress = true;
								treeViewElement.IsComplete = false;
								treeViewElement.RaisePropertyChanged("IsComplete");
								treeViewElement.RaisePropertyChanged("IsInProgress");
							}
						}
						else if (taskState.MetaElements[0].SubElements != null && taskState.MetaElements[0].SubElements.Count > 0)
						{
							IList<Model.DAL.Tasks.Task> tasks = new List<Model.DAL.Tasks.Task>();
							tasks.Add(new ElementsTask() { Type = taskState.TaskType, Elements = taskState.MetaElements });

							TreeViewElementViewModel element = this.GetTreeViewElementById(tasks);
							// The element may be null here. GetTreeViewSubElementById then returns
							// null, and no sub-element is changed.
							ElementsTask elementsTask = new ElementsTask(tasks[0]);
							IList<TaskElement> elements = elementsTask.Elements;

							if (elements[0].SubElements != null && elements[0].SubElements.Count > 0)
							{
								TreeViewSubElementViewModel treeViewSubElement = this.GetTreeViewSubElementById(elements, element);
								if (treeViewSubElement != null)
								{
									// Earlier sibling sub-elements are completed before this
									// sub-element's own status is applied.
									SetAllPreviousSubElementsComplete(element, treeViewSubElement);
								}

								if (elements[0].SubElements[0].Status == TaskStatus.Finished)
								{
									if (treeViewSubElement != null)
									{
										treeViewSubElement.IsComplete = true;
										treeViewSubElement.RaisePropertyChanged("IsComplete");
										treeViewSubElement.IsInProgress = false;
										treeViewSubElement.RaisePropertyChanged("IsInProgress");
									}
								}
								else if (elements[0].SubElements[0].Status == TaskStatus.Started)
								{
									if (treeViewSubElement != null)
									{
										// Started also flags the parent element through its
										// Element back-reference, but raises no change
										// notification for that parent.
										treeViewSubElement.Element.IsInProgress = true;
										treeViewSubElement.IsComplete = false;
										treeViewSubElement.RaisePropertyChanged("IsComplete");
										treeViewSubElement.IsInProgress = true;
										treeViewSubElement.RaisePropertyChanged("IsInProgress");
									}
								}
							}
						}
					}
				}
			}
			else if (tmjo is Model.DAL.Progress progress)
			{
				// to get native number formatting on Windows with decimal point
				CultureInfo savedCulture = Thread.CurrentThread.CurrentUICulture;
				// The culture saved above is restored in finally, whether or not the loop throws.
				try
				{
					Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);

					foreach (Model.DAL.Tasks.Task task in progress.Tasks)
					{
						if (task.Type == TaskType)
						{
							// A null Percent makes Value throw InvalidOperationException. The
							// catch below logs it, and any remaining tasks in the message are
							// skipped.
							ProgressPercent = task.Percent.Value;
							// when progress percent is received, then Started state is indicated
							Status = TaskStatus.Started;

							RaisePropertyChanged("IsPending");
							RaisePropertyChanged("IsRunning");
							RaisePropertyChanged("ProgressPercent");
							RaisePropertyChanged("ProgressPercentDisplay");
						}
					}
				}
				catch (Exception exception)
				{
					DebugLogger.Instance.Log(exception, false, DebugLogger.LogLevel.Warn);
				}
				finally
				{
					Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(savedCulture);
				}
			}
		}

		public ElementsTaskViewModel()
		{
			MainViewModel = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<BCWipeMainViewModel>();
			// CheckedItemsViewSource is still null here, so both trees are built with a null view,
			// and the trees from the property initializers are discarded.
			RecordsTreeViewModel = new TreeViewModel(CheckedItemsView);
			CustomRecordsTreeViewModel = new TreeViewModel(CheckedItemsView);
		}

		/// <summary>
		/// RaiseViewsRebindDataContexts raises PropertyChanged under this name. Subclasses can
		/// override it to choose which property views listen to.
		/// </summary>
		public virtual string ViewRebindingPropertyName => "Focusable";

		public void SearchRegistryHistory()
		{
			if (TaskSetViewModel != null)
			{
				// to get native number formatting on Windows with decimal point
				CultureInfo savedCulture = Thread.CurrentThread.CurrentUICulture;
				try
				{
					Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);

					// IsBusy1 is set here but not cleared by this method. The finally block still
					// raises OperationInProgress on the main view model when sending fails.
					IsBusy1 = true;
					RaisePropertyChanged("IsBusy1");
					MainViewModel.Model.SendEventSearchRegistryHistory(MainViewModel.ViewModelId, TaskSetViewModel.Id);
				}
				catch (Exception ex)
				{
					DebugLogger.Instance.Log(ex, false, DebugLogger.LogLevel.Warn);
				}
				finally
				{
					MainViewModel.RaisePropertyChanged("OperationInProgress");
					Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(savedCulture);
				}
			}
		}

		public void AddCustomRegistryKey(TaskSubElement subElement)
		{
			TreeViewElementViewModel treeViewElement = null;

			// The custom element is matched by name against the sub-element's DisplayName. The
			// loop does not stop early, so with duplicate names the last match wins.
			foreach (TreeViewElementViewModel element in CustomRecordsTreeViewModel.Elements)
			{
				if (element.Name == subElement.DisplayName)
				{
					treeViewElement = element;
				}
			}
			if (treeViewElement == null)
			{
				// New elements take the sub-element's Id, are checked and go to the top of the
				// list. Stat1 is the size converted from bytes to megabytes, and Stat2 is the file
				// count. Each stat is empty when its value is null or zero.
				treeViewElement = new TreeViewElementViewModel()
				{
					Id = subElement.Id,
					Name = subElement.DisplayName,
					Stat1 = (subElement.Size != null && subElement.Size != 0) ? DisplayString.MegabytesToString(subElement.Size.Value / (double)ByteUtils.BytesInMegabyte) : string.Empty,
					Stat2 = subElement.FilesCount != null && subElement.FilesCount != 0 ? StringUtils.UnitsToString(subElement.FilesCount.Value, DisplayString.Item, DisplayString.Items) : string.Empty,
					IsChecked = true,
					Tree = CustomRecordsTreeViewModel
				};
				CustomRecordsTreeViewModel.Elements.Insert(0, treeViewElement);

				// all internal properties changes dealt of
				CustomRecordsTreeViewModel.RaisePropertyChanged("Elements");
				this.RaisePropertyChanged("CustomRecordsTreeViewModel");
			}

			TreeViewSubElementViewModel treeViewSubElement = null;
			// Existing sub-elements are matched by the name of the first registry key or of the
			// first file.
			foreach (TreeViewSubElementViewModel subEl in treeViewElement.SubElements)
			{
				if (subElement.HasRegKeys)
				{
					if (subEl.Name == subElement.RegKeys[0].Name)
					{
						treeViewSubElement = subEl;
					}
				}
				if (subElement.HasFiles)
				{
					if (subEl.Name == subElement.Files[0].StringRepresentationDisplay)
					{
						treeViewSubElement = subEl;
					}
				}
			}
			// When the key has both registry keys and files and neither name is found, two
			// unchecked leaf sub-elements are added.
			if (treeViewSubElement == null)
			{
				if (subElement.HasRegKeys)
				{
					treeViewSubElement = new TreeViewSubElementViewModel()
					{
						Element = treeViewElement,
						Name = subElement.RegKeys[0].Name,
						IsChecked = false,
						IsLeaf = true
					};
					treeViewElement.SubElements.Add(treeViewSubElement);
				}
				if (subElement.HasFiles)
				{
					treeViewSubElement = new TreeViewSubElementViewModel()
					{
						Element = treeViewElement,
						Name = subElement.Files[0].StringRepresentationDisplay,
						IsChecked = false,
						IsLeaf = true
					};
					treeViewElement.SubElements.Add(treeViewSubElement);
				}
			}
		}

		/// <summary>
		/// New elements created here have no Id set and go to the top of the list. An existing
		/// sub-element with the same name is kept as it is, so a new value is not applied to it.
		/// </summary>
		public void AddCustomRegistryKey(string key, string name, string value = "")
		{
			TreeViewElementViewModel element = null;

			foreach (TreeViewElementViewModel curElement in CustomRecordsTreeViewModel.Elements)
			{
				if (curElement.Name == key)
				{
					element = curElement;
				}
			}

			if (element == null)
			{
				element = new TreeViewElementViewModel
				{
					Name = key,
					IsChecked = true,
					Stat1 = string.Empty,
					Stat2 = string.Empty,
					Tree = CustomRecordsTreeViewModel
				};
				CustomRecordsTreeViewModel.Elements.Insert(0, element);
			}

			TreeViewSubElementViewModel subElement = null;
			foreach (TreeViewSubElementViewModel curSubElement in element.SubElements)
			{
				if (curSubElement.Name == name)
				{
					subElement = curSubElement;
				}
			}

			if (subElement == null)
			{
				subElement = new TreeViewSubElementViewModel
				{
					Element = element,
					Name = name,
					IsChecked = false,
					IsLeaf = true
				};
				// A non-empty value turns the sub-element into a non-leaf with that value as its
				// single detail. DrivesAffected and SsdVolumesAffected then read the detail
				// instead of the name.
				if (!string.IsNullOrEmpty(value))
				{
					subElement.Details = new System.Collections.ObjectModel.ObservableCollection<string>();
					subElement.Details.Add(value);
					subElement.IsLeaf = false;
				}

				element.SubElements.Add(subElement);
			}

			CustomRecordsTreeViewModel.RaisePropertyChanged("Elements");
		}

		public bool ViewRebindingProperty { get; set; }

		public void RaiseViewsRebindDataContexts()
		{
			RaisePropertyChanged(ViewRebindingPropertyName);
		}

		public virtual void UpdateFrom(ElementsTaskViewModel viewModel, bool preserveCheckedElements = false)
		{
			// IsTurnedOn, ProgressPercent and Status all go through their setters. A percent of
			// zero or less is dropped, and Started is not reverted to NoStatus. Status is assigned
			// before TaskType and TaskSetViewModel are copied, so a Finished cascade uses this
			// instance's previous values.
			IsTurnedOn = viewModel.IsTurnedOn;
			if (viewModel.ProgressPercent != PercentInternal)
			{
				ProgressPercent = viewModel.ProgressPercent;
			}
			Status = viewModel.Status;
			TaskType = viewModel.TaskType;
			TaskSetViewModel = viewModel.TaskSetViewModel;
			TaskType = viewModel.TaskType;

			// common task parts
			if (!preserveCheckedElements)
			{
				foreach (TreeViewElementViewModel sourceElement in viewModel.RecordsTreeViewModel.Elements)
				{
					TreeViewElementViewModel element = RecordsTreeViewModel.Elements.FirstOrDefault(el => el.Id == sourceElement.Id);
					if (element != null)
					{
						element.IsInitialized = sourceElement.IsInitialized;
						element.Name = sourceElement.Name;
						if (sourceElement.IsChecked.HasValue)
						{
							// The exact type is compared, so only VolumeElementsTaskViewModel
							// itself copies IsCheckedOnly. Any further subclass copies IsChecked
							// instead.
							if (GetType() == typeof(VolumeElementsTaskViewModel))
							{
								element.IsCheckedOnly = sourceElement.IsCheckedOnly;
							}
							else
							{
								element.IsChecked = sourceElement.IsChecked.Value;
							}

						}
						else
						{
							// A partly checked source element passes its checks down per
							// sub-element, matched by Id. Sub-elements missing on either side are
							// left alone.
							foreach (TreeViewSubElementViewModel sourceSubElement in sourceElement.SubElements)
							{
								TreeViewSubElementViewModel subElement = element.SubElements.FirstOrDefault(sel => sel.Id == sourceSubElement.Id);
								if (subElement != null)
								{
									bool isChecked = sourceSubElement.IsChecked;
									subElement.IsChecked = false;
									if (isChecked)
									{
										subElement.IsChecked = true;
									}
								}
							}
						}
					}
				}
			}

			// Custom records are merged even when checks are preserved. Records unknown here are
			// appended at the end with their Tree pointed at this instance's custom tree. Known
			// records get their icon, name, and sub-element names and details refreshed.
			foreach (TreeViewElementViewModel sourceElement in viewModel.CustomRecordsTreeViewModel.Elements)
			{
				TreeViewElementViewModel element = CustomRecordsTreeViewModel.Elements.FirstOrDefault(el => el.Id == sourceElement.Id);
				if (element == null)
				{
					TreeViewElementViewModel newElement = new TreeViewElementViewModel(sourceElement);
					newElement.Tree = CustomRecordsTreeViewModel;
					CustomRecordsTreeViewModel.Elements.Add(newElement);
				}
				else
				{
					element.Icon = sourceElement.Icon;
					element.IconTooltip = sourceElement.IconTooltip;
					element.Name = sourceElement.Name;
					foreach (TreeViewSubElementViewModel sourceSubElement in sourceElement.SubElements)
					{
						TreeViewSubElementViewModel subElement = element.SubElements.FirstOrDefault(sel => sel.Id == sourceSubElement.Id);
						if (subElement != null)
						{
							subElement.Name = sourceSubElement.Name;
							subElement.Details = sourceSubElement.Details;
						}
					}

					if (sourceElement.IsChecked.HasValue)
					{
						// When checked elements are preserved the merge only checks: an element or
						// sub-element unchecked in the source stays checked here if it already was.
						if (sourceElement.IsChecked.Value || !preserveCheckedElements)
						{
							element.IsChecked = sourceElement.IsChecked.Value;
						}
					}
					else
					{
						foreach (TreeViewSubElementViewModel sourceSubElement in sourceElement.SubElements)
						{
							TreeViewSubElementViewModel subElement = element.SubElements.FirstOrDefault(sel => sel.Id == sourceSubElement.Id);
							if (subElement != null && (sourceSubElement.IsChecked || !preserveCheckedElements))
							{
								subElement.IsChecked = sourceSubElement.IsChecked;
							}
						}
					}
				}
			}
			// IsEmpty is raised on the source's custom tree, not on this one.
			viewModel.CustomRecordsTreeViewModel.RaisePropertyChanged("IsEmpty");

			// The checked view is rebuilt over this instance's own trees with the default filter.
			InitCheckedItemsViewSource(RecordsTreeViewModel.Elements.Concat(this.CustomRecordsTreeViewModel.Elements));
		}

		public virtual void InitCheckedItemsViewSource(IEnumerable<TreeViewElementViewModel> source, bool nonEmptyOnly = false)
		{
			// A new source is created on each call, and the filter is attached to that new object.
			// For example, a checked element with no checked sub-elements passes the default
			// filter but is rejected when nonEmptyOnly is true.
			CheckedItemsViewSource = new CollectionViewSource { Source = source, IsLiveFilteringRequested = true };
			if (nonEmptyOnly)
			{
				CheckedItemsViewSource.Filter += (src, args) =>
				{
					TreeViewElementViewModel element = (TreeViewElementViewModel)args.Item;
					args.Accepted = (!element.IsChecked.HasValue || element.IsChecked.Value) && element.SubElements.Where(se => se.IsChecked).Count() > 0;
				};
			}
			else
			{
				CheckedItemsViewSource.Filter += (src, args) =>
				{
					TreeViewElementViewModel element = (TreeViewElementViewModel)args.Item;
					args.Accepted = (!element.IsChecked.HasValue || element.IsChecked.Value);
				};
			}

			// Each accepted element builds and refreshes its own view of checked sub-elements, so
			// the nested lists match the new filter.
			foreach (TreeViewElementViewModel el in CheckedItemsView)
			{
				el.InitCheckedItemsView(el.SubElements);
				el.CheckedItemsView.Refresh();
				el.RaisePropertyChanged("CheckedItemsView");
			}
		}

		public virtual TimeSpan EstimatedTime
		{
			get
			{
				// Sums the estimates of checked and partly checked elements in both trees. The
				// result is zero when none qualify.
				TimeSpan time = TimeSpan.Zero;
				foreach (TreeViewElementViewModel element in Elements)
				{
					if (element.IsChecked.HasValue)
					{
						if (!element.IsChecked.Value)
						{
							continue;
						}
					}
					time += element.EstimatedTime;
				}
				return time;
			}
		}

		public TimeSpan EstimatedTimeUsingSelectedScheme
		{
			get
			{
				// The selected scheme name is looked up in the current user's schemes first, then
				// in the local user's. The unscaled estimate is returned when no name is selected
				// or no scheme matches.
				if (TaskSetViewModel != null && TaskSetViewModel.OptionsViewModel != null &&
					!string.IsNullOrEmpty(TaskSetViewModel.OptionsViewModel.SelectedWipingSchemeName))
				{
					WipingScheme scheme = null;
					if (MainViewModel.Model.ComputerState.CurrentUser.WipingSchemes != null)
					{
						scheme = MainViewModel.Model.ComputerState.CurrentUser.WipingSchemes.FirstOrDefault(
							wipingScheme => wipingScheme.Name == TaskSetViewModel.OptionsViewModel.SelectedWipingSchemeName);
					}

					if (scheme == null && MainViewModel.Model.ComputerState.LocalUser != null && 
						MainViewModel.Model.ComputerState.LocalUser.WipingSchemes != null)
					{
						scheme = MainViewModel.Model.ComputerState.LocalUser.WipingSchemes.FirstOrDefault(
							wipingScheme => wipingScheme.Name == TaskSetViewModel.OptionsViewModel.SelectedWipingSchemeName);
					}					

					if (scheme != null)
					{
						// Scaled by the number of passes. For example, 90 seconds with a
						// three-pass scheme gives 270 seconds, and a scheme with no passes gives
						// zero.
						return TimeSpan.FromTicks(EstimatedTime.Ticks * scheme.Passes.Count);
					}
				}

				return EstimatedTime;
			}
		}

		public string EstimatedTimeDisplay
		{
			get
			{
				return StringUtils.TimeSpanToString(EstimatedTimeUsingSelectedScheme,
					DisplayString.MillisecondsShort, DisplayString.SecondsShort, DisplayString.MinutesShort, DisplayString.HoursShort, DisplayString.DaysShort);
			}
		}

		/// <summary>
		/// Shown only for a task that is turned on and has not yet started or finished.
		/// </summary>
		public bool IsEstimatedTimeShown => IsTurnedOn && !IsRunning && !IsComplete;

		/// <summary>
		/// For Free Space / Free Space Settings, to get the indication if there are any SSD volumes affected.
		/// </summary>
		public IList<VolumeViewModel> SsdVolumesAffected
		{
			// Each SSD volume is added at most once, which the Contains checks ensure. Only
			// checked or partly checked elements with sub-elements count. Leaves count whatever
			// their own check state, and non-leaves only when checked.
			get
			{
				IList<VolumeViewModel> volumesAffected = new List<VolumeViewModel>();
				foreach (VolumeViewModel volume in MainViewModel.VolumeViewModels.Where(vol => vol.IsOnSsd))
				{
					foreach (TreeViewElementViewModel element in Elements.Where(el => !el.IsChecked.HasValue || el.IsChecked.Value))
					{
						if (element.HasSubElements)
						{
							foreach (TreeViewSubElementViewModel subElement in element.SubElements.Where(subEl => subEl.IsLeaf || subEl.IsChecked))
							{
								if (subElement.IsLeaf)
								{
									// StartsWith(string) is culture-sensitive and case-sensitive.
									// A path must begin with the volume's Path exactly as written,
									// including letter case.
									if (subElement.Name.StartsWith(volume.Path) && !volumesAffected.Contains(volume))
									{
										volumesAffected.Add(volume);
									}
								}
								else
								{
									// A non-leaf is matched by its details when it has any, and by
									// its name otherwise.
									if (subElement.Details != null)
									{
										foreach (string detail in subElement.Details)
										{
											if (detail.StartsWith(volume.Path) && !volumesAffected.Contains(volume))
											{
												volumesAffected.Add(volume);
											}
										}
									}
									else if (subElement.Name.StartsWith(volume.Path) && !volumesAffected.Contains(volume))
									{
										volumesAffected.Add(volume);
									}
								}
							}
						}
					}
				}
				return volumesAffected;
			}
		}
	}
}
