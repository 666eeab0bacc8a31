/*
 * Keeps the bindable state of one task set, made of up to four child tasks (local history,
 * internet history, delete with wiping, free-space wipe) plus a schedule and options, and converts
 * it to and from the TaskSet model. DAL objects passed to ProcessDalObject are routed by type: set
 * states change Status, task states go to the child whose TaskId matches, progress updates the
 * percentages, and a wiping-scheme event reselects the scheme. Status, _progressPercent and
 * _statusDisplay are shared by the state handling and by the display properties computed from
 * them. Every accepted Status change goes through IsValidStatusChangeTo, raises notifications for
 * the derived flags and queues a refresh of MainViewModel's collection view on the dispatcher.
 * UpdateFrom copies another instance into this one, and the explicit operator builds a TaskSet
 * from the turned-on children.
 */
using GalaSoft.MvvmLight;
using Jalsalio.UI.BCWipeGUI.Model.DAL;
using Jalsalio.UI.BCWipeGUI.Model.DAL.Schedule;
using Jalsalio.UI.BCWipeGUI.Model.DAL.Task;
using Jalsalio.UI.BCWipeGUI.ViewModel.Volume;
using Jalsalio.UI.MVVM.Model;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.UserControls.ViewModel;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using CommonUtils = Jalsalio.UI.Utils.CommonUtils;

namespace Jalsalio.UI.BCWipeGUI.ViewModel.Task
{
	public class TaskSetViewModel : GalaSoft.MvvmLight.ViewModelBase, IViewModel
	{
		/// <summary>
		/// Sent together with Id in the verbose-mode and edit-mode events; Copy gives each clone a
		/// fresh value from MainViewModel.GetNewViewModelId.
		/// </summary>
		private long _viewModelId;

		/// <summary>
		/// _progressPercent starts at this value, and the Progress handling in ProcessDalObject
		/// turns it into 0 before it applies the first percentage.
		/// </summary>
		public const Int32 PercentUninitialized = -2;

		/// <summary>
		/// All three dependencies come from the SimpleIoc default container, so DisplayString,
		/// Recent and MainViewModel must be registered before any task set is constructed.
		/// </summary>
		public TaskSetViewModel()
		{
			DisplayString = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<DisplayString>();
			Recent = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<Recent>();
			MainViewModel = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<MainViewModel>();
		}

		public DisplayString DisplayString { get; private set; }

		public Recent Recent { get; private set; }
		public MainViewModel MainViewModel { get; set; }

		public long ViewModelId
		{
			get
			{
				return _viewModelId;
			}
			set
			{
				_viewModelId = value;
			}
		}
		/// <summary>
		/// Transition table keyed on the current Status: returns whether moving to the given status
		/// is allowed. Deleted accepts nothing, and any status not listed, NoStatus and Undefined
		/// among them, falls to the default and accepts every change. For example, a Queued set may
		/// become Started but not Finished, while a Finished set may be queued again.
		/// </summary>
		private bool IsValidStatusChangeTo( TaskSetStatus status )
		{
			switch ( this.Status )
			{
				case TaskSetStatus.Arrived:
					return status == TaskSetStatus.Assigned ||
						 status == TaskSetStatus.Modified ||
						 status == TaskSetStatus.Error ||
						 status == TaskSetStatus.Details;

				// Queued and QueuedAsap may switch into each other, so the queue priority can
				// change before the run starts.
				case TaskSetStatus.Queued:
					return status == TaskSetStatus.QueuedAsap ||
						 status == TaskSetStatus.Started ||
						 status == TaskSetStatus.IsNotStarted ||
						 status == TaskSetStatus.Error ||
						 status == TaskSetStatus.Details;

				case TaskSetStatus.QueuedAsap:
					return status == TaskSetStatus.Queued ||
						 status == TaskSetStatus.Started ||
						 status == TaskSetStatus.IsNotStarted ||
						 status == TaskSetStatus.Error ||
						 status == TaskSetStatus.Details;

				// Resume is treated like Started: a resumed run can finish, stop, pause or fail. A
				// Started state is taken again: MainViewModel rebuilds the set from the model before
				// it passes the state on, so a new run finds the set Started already.
				case TaskSetStatus.Started:
				case TaskSetStatus.Resume:
					return status == TaskSetStatus.Started ||
						 status == TaskSetStatus.Finished ||
						 status == TaskSetStatus.Stopped ||
						 status == TaskSetStatus.Pause ||
						 status == TaskSetStatus.Error ||
						 status == TaskSetStatus.Details;

				// A stopping set cannot be started again; it has to reach Finished first, which
				// returns it to the resting group below.
				case TaskSetStatus.Stopped:
					return status == TaskSetStatus.Finished ||
						 status == TaskSetStatus.Error ||
						 status == TaskSetStatus.Details;

				// Resting states: from any of them the set can be edited, queued, started again or
				// deleted.
				case TaskSetStatus.Assigned:
				case TaskSetStatus.Modified:
				case TaskSetStatus.Error:
				case TaskSetStatus.IsNotStarted:
				case TaskSetStatus.Finished:
				case TaskSetStatus.Details:
					return status == TaskSetStatus.Deleted ||
						 status == TaskSetStatus.Modified ||
						 status == TaskSetStatus.Queued ||
						 status == TaskSetStatus.QueuedAsap ||
						 status == TaskSetStatus.Started ||
						 status == TaskSetStatus.Error ||
						 status == TaskSetStatus.Details;

				// A paused set can only resume (stored as Started), be deleted or fail; it cannot
				// finish or stop without resuming first.
				case TaskSetStatus.Pause:
					return status == TaskSetStatus.Deleted ||
						 status == TaskSetStatus.Resume ||
						 status == TaskSetStatus.Started ||
						 status == TaskSetStatus.Error ||
						 status == TaskSetStatus.Details;

				// Because the Status setter also accepts a value equal to the current one, a
				// deleted set only takes Deleted again and rejects every other status without
				// notice.
				case TaskSetStatus.Deleted:
					return false;

				// Reached for NoStatus, Undefined and any other unlisted value, so a clone cleared
				// by SetNoStatus accepts whatever status arrives first.
				default:
					return true;
			}
		}
		
		/// <summary>
		/// Vrati posledni status, ktery byl v taskSetu zanesen 
		/// </summary>
		/// <param name="lastStatus"></param>
		/// <returns></returns>
		public string GetLastStatusDisplayModel( string lastStatus )
		{
			// Returns the first word of the status text followed by the date that
			// GetLastStatusDateDisplay derives from the last word. A one-word text such as
			// "Finished" gets an empty date part, so the result is "Finished" with a trailing
			// space.
			if ( string.IsNullOrEmpty( lastStatus ) ) return null;
			string[] statusBuffer = lastStatus.Split( new char[] { ' ' } );
			if ( statusBuffer == null || statusBuffer.Length == 0 )
			{
				return TaskSetState.GetTaskSetJsonStatus( this.Status );
			}

			return statusBuffer[ 0 ] + " " + GetLastStatusDateDisplay( lastStatus );
		}

		/// <summary>
		/// Metoda, ktera zpracuje prijate objekty pres IPC.
		/// </summary>
		/// <param name="dalObject"></param>
		public void ProcessDalObject( MVVM.Model.DAL.DalObject dalObject )
		{
			// Dispatches on the runtime type: TaskSetState, then TaskState, then Progress, then
			// WipingSchemeEvent. Any other object is ignored.
			var state = dalObject as TaskSetState;
			if ( state != null )
			{
				// An invalid transition drops the whole state object, and no property
				// notifications are raised for it.
				if ( IsValidStatusChangeTo( state.Status ) )
				{
					// The thread's UI culture is saved, switched by SetCurrentThreadUICulture for
					// the localized strings and the "g" date format below, and restored in finally
					// even if the branch throws.
					var cultureInfo = Thread.CurrentThread.CurrentUICulture;
					try
					{
						CommonUtils.SetCurrentThreadUICulture();
						// Only a state whose TaskSetId matches this set is applied, but the
						// notifications in finally are raised for every state that passed the
						// transition check, whatever its id.
						if ( this.Id == state.TaskSetId )
						{
							if ( state.Status == TaskSetStatus.Undefined )
							{
								// Undefined leaves Status as it is and only rebuilds the text from
								// the localized status key and the short date and time. A state
								// without LastStatusDateTime ends in the catch below and is
								// logged.
								StatusDisplay = DisplayString.GetLocalizedSingleString( state.LastStatusStatusString ) + " " + state.LastStatusDateTime.Value.ToString( "g" );
							}
							else if (state.Status == TaskSetStatus.Deleted)
							{
								// Deleted is not stored in Status; the set is hidden through
								// IsDisplayed instead.
								this.IsDisplayed = false;
								this.RaisePropertyChanged( "IsDisplayed" );
							}
							else if (state.Status == TaskSetStatus.Started)
							{
								// Progress is reset to 0 before the status change, so the running
								// text reads "… 0%" and does not keep the previous run's
								// percentage.
								ClearProgressPercent();
								Status = TaskSetStatus.Started;
								StatusDisplay = DisplayString.TaskSetRunning + " " + ProgressPercent + "%";
							}
							else if ( state.Status == TaskSetStatus.Assigned )
							{
								Status = TaskSetStatus.Assigned;
								StatusDisplay = DisplayString.GetLocalizedSingleString( state.LastStatusStatusString ) + " " + state.LastStatusDateTime.Value.ToString( "g" );
							}
							else if ( state.Status == TaskSetStatus.Modified )
							{
								Status = TaskSetStatus.Modified;
								StatusDisplay = DisplayString.GetLocalizedSingleString( state.LastStatusStatusString ) + " " + state.LastStatusDateTime.Value.ToString( "g" );
							}
							else if ( state.Status == TaskSetStatus.Finished )
							{
								// The children are reset to NoStatus before Status is set. If the
								// set was Started, IsRunning is still true inside the setter, so
								// the setter then marks every child Finished and
								// complete-displayed. Coming from Stopped, the children stay at
								// NoStatus.
								LocalHistoryViewModel.Status = TaskStatus.NoStatus;
								InternetHistoryViewModel.Status = TaskStatus.NoStatus;
								DeleteWithWipingViewModel.Status = TaskStatus.NoStatus;
								WipeFreeSpaceViewModel.Status = TaskStatus.NoStatus;
								Status = TaskSetStatus.Finished;
								StatusDisplay = DisplayString.GetLocalizedSingleString( state.LastStatusStatusString ) + " " + state.LastStatusDateTime.Value.ToString( "g" );
								this.ProgressPercent = PercentUninitialized;
							}
							else if ( state.Status == TaskSetStatus.Pause )
							{
								this.Status = TaskSetStatus.Pause;
								this.StatusDisplay = this.DisplayString.Paused;
							}
							else if ( state.Status == TaskSetStatus.Resume )
							{
								// Unlike Started, Resume keeps the current ProgressPercent, so the
								// running text continues from the percentage reached before the
								// pause.
								this.Status = TaskSetStatus.Started;
								this.StatusDisplay = DisplayString.TaskSetRunning + " " + this.ProgressPercent + "%";
							}
						}
					}
					catch ( Exception ex )
					{
						Jalsalio.UI.Windows.Logger.Instance.Log( ex );
					}
					finally
					{
						// Raised for every accepted state, even when the id did not match or an
						// exception was caught, so bound views re-read the derived flags.
						RaisePropertyChanged( "Status" );
						RaisePropertyChanged( "StatusDisplay" );
						RaisePropertyChanged( "IsProgressVisible" );
						RaisePropertyChanged( "IsRunning" );
						RaisePropertyChanged( "IsStopping" );
						CommonUtils.SetCurrentThreadUICulture( cultureInfo );
					}
				}
			}
			else
			{
				// A task state is forwarded to the child view model whose TaskId matches. Children
				// that implement IRebinding are then asked to rebind their views' data contexts.
				var taskState = dalObject as TaskState;
				if ( taskState != null )
				{
					// The UI culture is captured here; the finally block restores it from this value.
					var culture = Thread.CurrentThread.CurrentUICulture;
					try
					{
						CommonUtils.SetCurrentThreadUICulture();
						ITaskViewModel oldTaskVM = GetTaskViewModel( taskState.TaskId );
						if ( oldTaskVM == null )
						{
							oldTaskVM = GetTaskViewModel( taskState.TaskId );
						}
						// When no child has this TaskId the lookup yields null and this call
						// throws; the catch logs it and the state is dropped.
						oldTaskVM.ProcessObject( taskState );
                        // Checks the runtime type for IRebinding through reflection before the
                        // cast, so children without the interface are skipped.
                        if (oldTaskVM.GetType().GetTypeInfo().ImplementedInterfaces.Contains(typeof(IRebinding)))
						{
							( ( IRebinding ) oldTaskVM ).RaiseViewsRebindDataContexts();
						}
					}
					catch ( Exception ex )
					{
						Jalsalio.UI.Windows.Logger.Instance.Log( ex );
					}
					finally
					{
						CommonUtils.SetCurrentThreadUICulture( culture );
					}
				}
				else
				{
					// Progress is applied only while the set is Started, Pause or Resume, and only
					// for a matching TaskSetId; in every other status it is discarded.
					var prog = dalObject as Progress;
					if ( prog != null )
					{
						CultureInfo cultureInfo = Thread.CurrentThread.CurrentUICulture;
						if ( this.Status == TaskSetStatus.Started || this.Status == TaskSetStatus.Pause || this.Status == TaskSetStatus.Resume )
						{
							try
							{
								CommonUtils.SetCurrentThreadUICulture();
								if ( prog.TaskSetId == this.Id )
								{
									// Started and Resume update the percentages here; Pause is
									// handled by the else branch further down.
									if ( this.Status == TaskSetStatus.Started || this.Status == TaskSetStatus.Resume )
									{
										// The first progress after start replaces the
										// uninitialized marker with 0, so the comparison with 100
										// below works on a real percentage.
										if ( this.ProgressPercent == PercentUninitialized )
										{
											this.ProgressPercent = 0;
										}
										// The incoming percentage is copied only while the stored
										// one is below 100 and the incoming one is not negative.
										// For example, stored 40 and incoming 55 gives 55; stored
										// 100 ignores any later value. A negative percentage with
										// zero TimeLeft sets 100 instead.
										if ( this.ProgressPercent < 100 && prog.Percent >= 0 )
										{
											this.ProgressPercent = prog.Percent;
											this.RaisePropertyChanged( "ProgressPercent" );
											this.RaisePropertyChanged( "ProgressPercentDisplay" );
											this.StatusDisplay = string.Format( "{0} {1}%", this.DisplayString.TaskSetRunning, this.ProgressPercent );
											this.RaisePropertyChanged( "StatusDisplay" );
										}
										else if ( prog.TimeLeft == TimeSpan.Zero )
										{
											ProgressPercent = 100;
											RaisePropertyChanged( "ProgressPercent" );
											this.RaisePropertyChanged( "ProgressPercentDisplay" );
										}
										// Per-task progress is passed to each child of the
										// matching type that is not yet complete and has a
										// Percent. Local history takes the whole Progress object
										// through ProcessObject, while the other three children
										// take the task's percentage directly and raise their own
										// progress notifications.
										if ( prog.Tasks != null && prog.Tasks.Count > 0 )
										{
											foreach ( Model.DAL.Task.Task dalTask in prog.Tasks )
											{
												if ( dalTask.Type == TaskType.WipeLocalHistory && !LocalHistoryViewModel.IsComplete )
												{
													if ( dalTask.Percent != null )
													{
														LocalHistoryViewModel.ProcessObject( prog );
														this.RaisePropertyChanged( "LocalHistoryViewModel" );
													}
												}
												else if ( dalTask.Type == TaskType.WipeInternetHistory && !InternetHistoryViewModel.IsComplete )
												{
													if ( dalTask.Percent != null )
													{
														InternetHistoryViewModel.ProgressPercent = dalTask.Percent.Value;
														InternetHistoryViewModel.RaisePropertyChanged( "IsProgressVisible" );
														InternetHistoryViewModel.RaisePropertyChanged( "ProgressPercent" );
														InternetHistoryViewModel.RaisePropertyChanged( "ProgressPercentDisplay" );
														this.RaisePropertyChanged( "InternetHistoryViewModel" );
													}
												}
												else if ( dalTask.Type == TaskType.DeleteWithWiping && !DeleteWithWipingViewModel.IsComplete )
												{
													if ( dalTask.Percent != null )
													{
														DeleteWithWipingViewModel.ProgressPercent = dalTask.Percent.Value;
														DeleteWithWipingViewModel.RaisePropertyChanged( "IsProgressVisible" );
														DeleteWithWipingViewModel.RaisePropertyChanged( "ProgressPercent" );
														DeleteWithWipingViewModel.RaisePropertyChanged( "ProgressPercentDisplay" );
														this.RaisePropertyChanged( "DeleteWithWipingViewModel" );
													}
												}
												else if ( dalTask.Type == TaskType.WipeFreeSpace && !WipeFreeSpaceViewModel.IsComplete )
												{
													if ( dalTask.Percent != null )
													{
														WipeFreeSpaceViewModel.ProgressPercent = dalTask.Percent.Value;
														WipeFreeSpaceViewModel.RaisePropertyChanged( "IsProgressVisible" );
														WipeFreeSpaceViewModel.RaisePropertyChanged( "ProgressPercent" );
														WipeFreeSpaceViewModel.RaisePropertyChanged( "ProgressPercentDisplay" );
														this.RaisePropertyChanged( "WipeFreeSpaceViewModel" );
													}
												}
											}
										}
									}
									else
									{
										// if this task set has been just started
										if ( this.ProgressPercent == PercentUninitialized && prog.Percent == 0.0 )
										{
											// Reached only in Pause, because the outer check
											// admits Started, Pause and Resume and the inner one
											// handles Started and Resume. Pause to Started is
											// allowed by the table, so a zero-percent progress
											// arriving while no progress has been recorded yet
											// puts the set back into Started.
											this.Status = TaskSetStatus.Started;
											this.StatusDisplay = DisplayString.TaskSetRunning + " " + this.ProgressPercent + "%";
											this.RaisePropertyChanged( "Status" );
											this.RaisePropertyChanged( "StatusDisplay" );
											this.RaisePropertyChanged( "IsProgressVisible" );
											this.RaisePropertyChanged( "ProgressPercentDisplay" );
										}
									}
								}
							}
							catch ( Exception ex )
							{
								Jalsalio.UI.Windows.Logger.Instance.Log( ex );
							}
							finally
							{
								CommonUtils.SetCurrentThreadUICulture( cultureInfo );
							}
						}
					}
                    else if (dalObject is WipingSchemeEvent && OptionsViewModel != null)
                    {
                        // The scheme is reselected by name after a scheme event, preferring the
                        // stored SelectedWipingSchemeName and falling back to the name of the
                        // entry currently selected, which is null when none is.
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
			}
		}

		/// <summary>
		/// Aktualizuje obsah daneho Task setu z jineho.
		/// </summary>
		/// <param name="viewModel"></param>
		/// <param name="preserveCheckedElements"></param>
		public void UpdateFrom( IViewModel viewModel, bool preserveCheckedElements = false )
		{
			// Accepts only another TaskSetViewModel; any other IViewModel leaves this instance
			// untouched.
			var taskSetVM = viewModel as TaskSetViewModel;
			if ( taskSetVM != null )
			{
				this.Name = taskSetVM.Name;
				this.OriginalName = taskSetVM.OriginalName;
				this.UserSID = taskSetVM.UserSID;
				this.UserDisplay = taskSetVM.UserDisplay;

				// pokud jde o task set ve stavu stopped je u nej potreba zachovat procento dokonceni, na ktere se zastavil kvuli zobrazovan statusu ve stavu "Stopping x%".
				// je to tak udelano, aby v detekvoanem taskSetu navracejicim se od WCE uzivatel mohl vetsi uroven procent.
				if ( taskSetVM.Status != TaskSetStatus.Started || this.ProgressPercent < taskSetVM.ProgressPercent )
				{
					// The percentage is taken unless the source is Started and this instance is
					// already at or above it. For example, this at 60 and a Started source at 40
					// keeps 60, while a Finished source at 40 gives 40. A negative source value is
					// rejected by the setter in both cases.
					this.ProgressPercent = taskSetVM.ProgressPercent;
				}
				// Goes through the setter, so a transition the table refuses leaves this
				// instance's Status unchanged while the other fields are still copied.
				this.Status = taskSetVM.Status;
				string[] lastStatusBuffer = taskSetVM.StatusDisplay.Split( new char[] { ' ' } );
				string lastStatusDateString = lastStatusBuffer[ lastStatusBuffer.Length - 1 ];
				// The source's computed text is stored in _statusDisplay. The getter here returns
				// it only for Assigned, Modified, Queued and Finished; other statuses keep
				// computing their own text.
				StatusDisplay = taskSetVM.StatusDisplay;
				this.Size = taskSetVM.Size;
				this.FilesCount = taskSetVM.FilesCount;
				this.NextExecutionTime = taskSetVM.NextExecutionTime;
				this.NextExecutionTimeFixed = taskSetVM.NextExecutionTimeFixed;

				// Each child's IsTurnedOn is saved before and restored after its UpdateFrom, so
				// the on/off choice made in this instance survives the copy.
				var eS = false;
				if ( this.LocalHistoryViewModel != null && taskSetVM.LocalHistoryViewModel != null )
				{
					eS = this.LocalHistoryViewModel.IsTurnedOn;
					this.LocalHistoryViewModel.UpdateFrom( taskSetVM.LocalHistoryViewModel, preserveCheckedElements );
					this.LocalHistoryViewModel.IsTurnedOn = eS;
				}
				if ( this.InternetHistoryViewModel != null && taskSetVM.InternetHistoryViewModel != null )
				{
					eS = this.InternetHistoryViewModel.IsTurnedOn;
					this.InternetHistoryViewModel.UpdateFrom( taskSetVM.InternetHistoryViewModel, preserveCheckedElements );
					this.InternetHistoryViewModel.IsTurnedOn = eS;
				}
				if ( this.DeleteWithWipingViewModel != null && taskSetVM.DeleteWithWipingViewModel != null )
				{
					eS = this.DeleteWithWipingViewModel.IsTurnedOn;
					// Unlike the other children, delete with wiping is updated without the
					// preserveCheckedElements flag.
					this.DeleteWithWipingViewModel.UpdateFrom( taskSetVM.DeleteWithWipingViewModel );
					this.DeleteWithWipingViewModel.IsTurnedOn = eS;
				}
				if ( this.WipeFreeSpaceViewModel != null )
				{
					eS = this.WipeFreeSpaceViewModel.IsTurnedOn;
					if ( taskSetVM.WipeFreeSpaceViewModel != null )
					{
						this.WipeFreeSpaceViewModel.UpdateFrom( taskSetVM.WipeFreeSpaceViewModel, preserveCheckedElements );
					}
					// All sub elements of the free-space elements are marked as non-leaf. Then
					// every source element whose Id is not among this instance's elements is
					// attached to this instance's records tree and added with IsEnabled false.
					if ( this.WipeFreeSpaceViewModel.Elements != null )
					{
						foreach ( var item in this.WipeFreeSpaceViewModel.Elements )
						{
							if ( item.SubElements != null )
							{
								foreach ( var subItem in item.SubElements )
								{
									subItem.IsLeaf = false;
								}
							}
						}
						foreach ( var element in taskSetVM.WipeFreeSpaceViewModel.Elements )
						{
							if ( !this.WipeFreeSpaceViewModel.Elements.Any( el => el.Id == element.Id ) )
							{
								element.Tree = WipeFreeSpaceViewModel.RecordsTreeViewModel;
								element.IsEnabled = false;
								WipeFreeSpaceViewModel.RecordsTreeViewModel.Elements.Add( element );
							}
						}
					}
					this.WipeFreeSpaceViewModel.IsTurnedOn = eS;
				}
				if ( this.ScheduleViewModel != null )
				{
					// The schedule is updated from the source's schedule without a null check on
					// the source side, unlike the options below.
					this.ScheduleViewModel.UpdateFrom( taskSetVM.ScheduleViewModel );
				}
				if ( this.OptionsViewModel != null && taskSetVM.OptionsViewModel != null )
				{
					this.OptionsViewModel.UpdateFrom( taskSetVM.OptionsViewModel );
				}
				// The flags are copied last, after the children, so views refreshed by the
				// property notifications raised in the steps above still read the previous values
				// of these flags.
				this.IsDisplayed = taskSetVM.IsDisplayed;
				this.IsOfCurrentUser = taskSetVM.IsOfCurrentUser;
				this.IsReceived = taskSetVM.IsReceived;
				this.IsSaved = taskSetVM.IsSaved;
				this.IsSaveEnabled = taskSetVM.IsSaveEnabled;
				this.IsUserModified = taskSetVM.IsUserModified;
				this.RaisePropertyChanged( "IsProgressVisible" );
			}
		}

		/// <summary>
		/// Each child may be null. Most members check for that, but EstimatedTime, IsNotEmpty,
		/// GetTaskViewModel and SsdDrivesNotFreeSpaceWiped dereference all four children, and
		/// ClearAllIsComplete and the conversion to TaskSet read their trees.
		/// </summary>
		public ElementsTaskViewModel LocalHistoryViewModel { get; set; }

		private ElementsTaskViewModel _InternetHistoryViewModel;
		public ElementsTaskViewModel InternetHistoryViewModel { get { return _InternetHistoryViewModel; } set { _InternetHistoryViewModel = value; } }
		public FilesTaskViewModel DeleteWithWipingViewModel { get; set; }
		public VolumeElementsTaskViewModel WipeFreeSpaceViewModel { get; set; }
		public ScheduleViewModel ScheduleViewModel { get; set; }
		public TaskSetOptionsViewModel OptionsViewModel { get; set; }

		/// <summary>
		/// Writes the field directly, because the Status setter ignores NoStatus. It then raises
		/// the same notifications as the setter, except IsProgressVisible, and queues the
		/// collection-view refresh.
		/// </summary>
		public void SetNoStatus()
		{
			_status = TaskSetStatus.NoStatus;
			LocalHistoryViewModel?.RaisePropertyChanged( "Status" );
			LocalHistoryViewModel?.RaisePropertyChanged( "IsComplete" );
			InternetHistoryViewModel?.RaisePropertyChanged( "Status" );
			InternetHistoryViewModel?.RaisePropertyChanged( "IsComplete" );
			DeleteWithWipingViewModel?.RaisePropertyChanged( "Status" );
			DeleteWithWipingViewModel?.RaisePropertyChanged( "IsComplete" );
			WipeFreeSpaceViewModel?.RaisePropertyChanged( "Status" );
			WipeFreeSpaceViewModel?.RaisePropertyChanged( "IsComplete" );
			RaisePropertyChanged( "StartStopButtonText" );
			RaisePropertyChanged( "StartStopButtonTooltip" );
			RaisePropertyChanged( "IsRunning" );
			RaisePropertyChanged( "NextExecutionTimeDisplay" );
			RaisePropertyChanged( "NextExecutionTimeFixed" );
			RaisePropertyChanged( "IsStartable" );
			RaisePropertyChanged( "IsStoppable" );
			RaisePropertyChanged( "IsStopping" );
			RaisePropertyChanged( "IsStartStopEnabled" );
			RaisePropertyChanged( "StatusDisplay" );
			// BeginInvoke only queues the refresh, so it runs after the current handler returns;
			// Application.Current must exist when this is called.
			Application.Current.Dispatcher.BeginInvoke( DispatcherPriority.Normal, new System.Action( () =>
			{
				MainViewModel.UpdateTaskSetsCollectionView();
			} ) );
		}

		private TaskSetStatus _status;
		public TaskSetStatus Status
		{
			get { return _status; }
			set
			{
				// NoStatus is ignored here and can only be set through SetNoStatus.
				if ( value != TaskSetStatus.NoStatus )
				{
					// Setting the current value again passes this check, so it raises all
					// notifications and queues another collection-view refresh without changing
					// state.
					if ( IsValidStatusChangeTo( value ) || _status == value )
					{
						// Checked before the field changes, so IsRunning still reads the old
						// status: only a Started set that finishes marks its children Finished and
						// complete-displayed.
						if ( IsRunning && value == TaskSetStatus.Finished )
						{
							if ( LocalHistoryViewModel != null )
							{
								LocalHistoryViewModel.IsCompleteDisplayed = true;
								LocalHistoryViewModel.Status = TaskStatus.Finished;
							}
							if ( InternetHistoryViewModel != null )
							{
								InternetHistoryViewModel.IsCompleteDisplayed = true;
								InternetHistoryViewModel.Status = TaskStatus.Finished;
							}
							if ( DeleteWithWipingViewModel != null )
							{
								DeleteWithWipingViewModel.IsCompleteDisplayed = true;
								DeleteWithWipingViewModel.Status = TaskStatus.Finished;
							}
							if ( WipeFreeSpaceViewModel != null )
							{
								WipeFreeSpaceViewModel.IsCompleteDisplayed = true;
								WipeFreeSpaceViewModel.Status = TaskStatus.Finished;
							}
						}
							// The children are notified of Status and IsComplete after the field
							// changes, together with every derived flag of this set.
							_status = value;
							LocalHistoryViewModel?.RaisePropertyChanged( "Status" );
							LocalHistoryViewModel?.RaisePropertyChanged( "IsComplete" );
							InternetHistoryViewModel?.RaisePropertyChanged( "Status" );
							InternetHistoryViewModel?.RaisePropertyChanged( "IsComplete" );
							DeleteWithWipingViewModel?.RaisePropertyChanged( "Status" );
							DeleteWithWipingViewModel?.RaisePropertyChanged( "IsComplete" );
							WipeFreeSpaceViewModel?.RaisePropertyChanged( "Status" );
							WipeFreeSpaceViewModel?.RaisePropertyChanged( "IsComplete" );
						RaisePropertyChanged( "StartStopButtonText" );
						RaisePropertyChanged( "StartStopButtonTooltip" );
						RaisePropertyChanged( "IsRunning" );
						RaisePropertyChanged( "NextExecutionTimeDisplay" );
						RaisePropertyChanged( "NextExecutionTimeFixed" );
						RaisePropertyChanged( "IsStartable" );
						RaisePropertyChanged( "IsStoppable" );
						RaisePropertyChanged( "IsStopping" );
						RaisePropertyChanged( "IsStartStopEnabled" );
						RaisePropertyChanged( "StatusDisplay" );
						RaisePropertyChanged( "IsProgressVisible" );
						// The refresh is queued on the UI dispatcher and runs after the setter
						// returns.
						Application.Current.Dispatcher.BeginInvoke( DispatcherPriority.Normal, new System.Action( () =>
						{
							MainViewModel.UpdateTaskSetsCollectionView();
						} ) );
					}
				}
			}
		}

		private string _statusDisplay;
		public string StatusDisplay
		{
			get
			{
				// Started and QueuedAsap always compute the running text with the current
				// percentage, whatever _statusDisplay holds.
				if ( Status == TaskSetStatus.Started )
				{
					return DisplayString.TaskSetRunning + " " + ProgressPercent + "%";
				}
				else if ( Status == TaskSetStatus.QueuedAsap )
				{
					return DisplayString.TaskSetRunning + " " + ProgressPercent + "%";
				}
				else if ( !string.IsNullOrEmpty( _statusDisplay ) )
				{
					// A non-empty stored text wins only for Assigned, Modified, Queued and
					// Finished, because Started and QueuedAsap have already returned above.
					if ( Status == TaskSetStatus.Assigned ||
						Status == TaskSetStatus.Modified ||
						Status == TaskSetStatus.Queued ||
						Status == TaskSetStatus.QueuedAsap ||
						Status == TaskSetStatus.Started ||
						Status == TaskSetStatus.Finished )
					{
						return _statusDisplay;
					}
				}
				// Every other case uses the default text for the status; Pause also gets the
				// percentage, so a pause at 40 shows the paused text followed by " 40%".
				var displayStatus = GetTaskSetStatusDefaultDisplay( Status );
				if ( Status == TaskSetStatus.Pause )
				{
					displayStatus += string.Format( " {0}%", ProgressPercent );
				}
				return displayStatus;
			}
			set
			{
				// The stored text is raised at once, but the getter may still ignore it depending
				// on Status.
				_statusDisplay = value;
				RaisePropertyChanged( "StatusDisplay" );
			}
		}

		/// <summary>
		/// Negative values, the -1 check included, are dropped by the setter without notification.
		/// Apart from this initializer, the field changes only through the setter and through
		/// ClearProgressPercent.
		/// </summary>
		private double _progressPercent = PercentUninitialized;
		public double ProgressPercent
		{
			get { return _progressPercent; }
			set
			{
				if ( value != -1 && value >= 0.0 )
				{
					_progressPercent = value;
					RaisePropertyChanged( "ProgressPercent" );
					RaisePropertyChanged( "ProgressPercentDisplay" );
				}
			}
		}

		/// <summary>
		/// Truncates toward zero for display, so 99.9 shows as 99 and the uninitialized marker
		/// shows as -2.
		/// </summary>
		public double ProgressPercentDisplay
		{
			get { return ( Int32 ) ProgressPercent; }
		}

		/// <summary>
		/// Writes the field directly and raises both progress notifications, taking the percentage
		/// back to 0.
		/// </summary>
		public void ClearProgressPercent()
		{
			_progressPercent = 0;
			RaisePropertyChanged( "ProgressPercent" );
			RaisePropertyChanged( "ProgressPercentDisplay" );
		}

		public bool IsShortcut { get; set; }

		public bool IsDisplayed { get; set; } = true;

		public bool IsUserModified { get; set; }

		public bool IsOfCurrentUser { get; set; }

		public bool IsSaveEnabled { get; set; }

		public bool IsReceived { get; set; }

		public bool IsSaved { get; set; }

		/// <summary>
		/// True for either queue priority; IsEditable and NextExecutionTimeDisplay rely on it.
		/// </summary>
		public bool IsQueued
		{
			get
			{
				return Status == TaskSetStatus.Queued || Status == TaskSetStatus.QueuedAsap;
			}
		}

		/// <summary>
		/// Only Started counts as running, so a Resume status read here gives false; IsExecuting
		/// covers Pause and Resume as well.
		/// </summary>
		public bool IsRunning
		{
			get
			{
				return Status == TaskSetStatus.Started;
			}
		}

		public bool IsExecuting
		{
			get
			{
				return Status == TaskSetStatus.Started || Status == TaskSetStatus.Pause || Status == TaskSetStatus.Resume;
			}
		}

		/// <summary>
		/// A set can be edited only when it is neither queued nor Started, Pause or Resume.
		/// </summary>
		public bool IsEditable
		{
			get
			{
				return !IsQueued && !IsExecuting;
			}
		}

		/// <summary>
		/// The progress bar is shown only in Started, so a paused set shows its percentage in
		/// StatusDisplay instead.
		/// </summary>
		public bool IsProgressVisible
		{
			get
			{
				return Status == TaskSetStatus.Started;
			}
		}

		/// <summary>
		/// Stopped, Queued, QueuedAsap, Pause, Resume and Deleted are not startable.
		/// </summary>
		public bool IsStartable
		{
			get
			{
				return ( Status == TaskSetStatus.Error || Status == TaskSetStatus.Assigned ||
					Status == TaskSetStatus.Details || Status == TaskSetStatus.Finished ||
					Status == TaskSetStatus.IsNotStarted || Status == TaskSetStatus.Modified );
			}
		}
		public bool IsStoppable
		{
			get
			{
				return Status == TaskSetStatus.Started;
			}
		}

		public bool IsStopping
		{
			get
			{
				return Status == TaskSetStatus.Stopped;
			}
		}

		/// <summary>
		/// For example, a Finished set of the current user gives true, a Started set of another
		/// user gives false, and a Stopped set gives false because it is stopping.
		/// </summary>
		public bool IsStartStopEnabled
		{
			get
			{
				return ( IsStartable || IsStoppable ) && !IsStopping && IsOfCurrentUser;
			}
		}

		public DateTime AssignedDate { get; set; }

		private long _Id;
		public long Id { get { return _Id; } set { _Id = value; } }
		public String UserSID { get; set; }
		public String UserDisplay { get; set; }

		public string Name { get { return _Name; } set { _Name = value; } }
		public string OriginalName { get; set; }
		public long Size { get; set; }
		public Int32 FilesCount { get; set; }

		/// <summary>
		/// Only Started shows Stop; every other status, listed or not, shows Start.
		/// </summary>
		public string StartStopButtonText
		{
			get
			{
				switch ( Status )
				{
					case TaskSetStatus.Started:
						return DisplayString.Stop;
					case TaskSetStatus.Assigned:
					case TaskSetStatus.Modified:
					case TaskSetStatus.Error:
					case TaskSetStatus.Stopped:
					case TaskSetStatus.IsNotStarted:
					case TaskSetStatus.Finished:
						return DisplayString.Start;
					default:
						return DisplayString.Start;
				}
			}
		}
		/// <summary>
		/// Started gets the stop tooltip and the listed resting states get the start tooltip; other
		/// statuses such as Queued or Pause fall back to the plain Start text.
		/// </summary>
		public string StartStopButtonTooltip
		{
			get
			{
				switch ( Status )
				{
					case TaskSetStatus.Started:
						return DisplayString.StopTaskSet;
					case TaskSetStatus.Assigned:
					case TaskSetStatus.Modified:
					case TaskSetStatus.Error:
					case TaskSetStatus.Stopped:
					case TaskSetStatus.IsNotStarted:
					case TaskSetStatus.Finished:
						return DisplayString.StartTaskSet;
					default:
						return DisplayString.Start;
				}
			}
		}

		private DateTime _nextExecutionTime;
		/// <summary>
		/// The setter refreshes only the display text; NextExecutionTimeFixed is raised from the
		/// display getter.
		/// </summary>
		public DateTime NextExecutionTime
		{
			get { return _nextExecutionTime; }
			set
			{
				_nextExecutionTime = value;
				RaisePropertyChanged( "NextExecutionTimeDisplay" );
			}
		}
		public String NextExecutionTimeFixed { get; set; }
		/// <summary>
		/// The checks run in order and the first match wins, so the schedule kind is tested before
		/// the marker dates and the marker dates before the status. ScheduleViewModel must be set;
		/// the finally block raises NextExecutionTimeFixed on every read, including one that
		/// throws.
		/// </summary>
		public string NextExecutionTimeDisplay
		{
			get
			{
				try
				{
					// A one-time schedule that has already finished has no next run to show.
					if ( Status == TaskSetStatus.Finished && ScheduleViewModel.Kind == ScheduleViewModel.ScheduleKind.Once )
					{
						return string.Empty;
					}
					if ( ScheduleViewModel.IsAsap && ScheduleViewModel.Kind == ScheduleViewModel.ScheduleKind.Once )
					{
						return DisplayString.Asap;
					}
					if ( ( !IsUserModified && ScheduleViewModel.Kind == ScheduleViewModel.ScheduleKind.AtStartup )
						|| ScheduleViewModel.Kind == ScheduleViewModel.ScheduleKind.AtUserLogon
						|| ScheduleViewModel.Kind == ScheduleViewModel.ScheduleKind.AtUserLogoffShutdown )
					{
						return string.Empty;
					}
					// Both marker dates from DateTimeUtils are compared by date part only, so any
					// time on that day matches.
					if ( NextExecutionTime.Date == DateTimeUtils.DateTimeNotValid.Date )
					{
						return DisplayString.WarningNotEnoughValidDataSupplied;
					}
					if ( NextExecutionTime.Date == DateTimeUtils.DateTimeCalculated.Date )
					{
						return DisplayString.Calculated;
					}
					if ( Status == TaskSetStatus.Queued || Status == TaskSetStatus.QueuedAsap )// pokud jsou spousteny manualne je zde status Queued, ale nema se zobrazovat "Calculated..."
					{
						return DisplayString.TaskStateStarting;
					}
					if ( Status == TaskSetStatus.Started )
					{
						return DisplayString.TaskSetRunning;
					}
					if ( Status == TaskSetStatus.Pause )
					{
						return DisplayString.Paused;
					}
					// A future time is shown, and so is a past one for a periodic schedule that is
					// not running; a past one-time run gives an empty string.
					if ( ( NextExecutionTime > DateTime.Now ) || ( Status != TaskSetStatus.Started && ScheduleViewModel.IsEveryPeriod ) )
					{
						if ( NextExecutionTime.Date == DateTime.Today )
						{
							// A time today is written as the capitalized word for today, the word
							// for "at" and the short time; any other day uses the short date
							// instead.
							return StringUtils.CapitalizeStart( DisplayString.Today ) + ", " + DisplayString.At + " " + NextExecutionTime.ToString( "t" );
						}
						else
						{
							return NextExecutionTime.ToString( "d" ) + ", " + DisplayString.At + " " + NextExecutionTime.ToString( "t" );
						}
					}
					return string.Empty;
				}
				finally
				{
					RaisePropertyChanged( "NextExecutionTimeFixed" );
				}
			}
		}

		/// <summary>
		/// Sums the estimates of the turned-on children only; all four children must be non-null.
		/// </summary>
		public TimeSpan EstimatedTime
		{
			get
			{
				return ( LocalHistoryViewModel.IsTurnedOn ? LocalHistoryViewModel.EstimatedTime : TimeSpan.Zero ) +
					( InternetHistoryViewModel.IsTurnedOn ? InternetHistoryViewModel.EstimatedTime : TimeSpan.Zero ) +
					( DeleteWithWipingViewModel.IsTurnedOn ? DeleteWithWipingViewModel.EstimatedTime : TimeSpan.Zero ) +
					( WipeFreeSpaceViewModel.IsTurnedOn ? WipeFreeSpaceViewModel.EstimatedTime : TimeSpan.Zero );
			}
		}

		/// <summary>
		/// The estimate is multiplied by the pass count of the selected scheme, plus one pass when
		/// the last pass is verified, and 30 seconds are added for each NTFS option. For example, 2
		/// minutes with 3 passes and verification gives 8 minutes, and both NTFS options bring it
		/// to 9 minutes.
		/// </summary>
		public TimeSpan EffectiveEstimatedTime
		{
			get
			{
				TimeSpan est = EstimatedTime;
				if ( OptionsViewModel != null )
				{
					if ( OptionsViewModel.SelectedWipingSchemeEntry != null )
					{
						// A scheme with no passes and no verification multiplies the estimate by
						// zero, so only the NTFS additions remain.
						int passes = OptionsViewModel.SelectedWipingSchemeEntry.Passes.Count;
						if ( OptionsViewModel.VerifyLastPass )
						{
							++passes;
						}
						est = TimeSpan.FromTicks( est.Ticks * passes );
					}
					if ( OptionsViewModel.WipeNtfsTransactionLogFile )
					{
						est = est.Add( TimeSpan.FromSeconds( 30.0 ) );
					}
					if ( OptionsViewModel.WipeNtfsMftRecords )
					{
						est = est.Add( TimeSpan.FromSeconds( 30.0 ) );
					}
				}
				return est;
			}
		}

		/// <summary>
		/// Formats the effective estimate with the localized short unit names for milliseconds up
		/// to days.
		/// </summary>
		public string EstimatedTimeDisplay
		{
			get
			{
				return StringUtils.TimeSpanToString( EffectiveEstimatedTime, DisplayString.MillisecondsShort, DisplayString.SecondsShort, DisplayString.MinutesShort,
					DisplayString.HoursShort, DisplayString.DaysShort );
			}
		}

		/// <summary>
		/// True when at least one child task is turned on; all four children must be non-null.
		/// </summary>
		public Boolean IsNotEmpty
		{
			get
			{
				return LocalHistoryViewModel.IsTurnedOn || InternetHistoryViewModel.IsTurnedOn || DeleteWithWipingViewModel.IsTurnedOn ||
					 WipeFreeSpaceViewModel.IsTurnedOn;
			}
		}
		/// <summary>
		/// Queued, QueuedAsap, Resume, Deleted and NoStatus are not viewable.
		/// </summary>
		public Boolean IsViewable
		{
			get
			{
				return Status == TaskSetStatus.Error || Status == TaskSetStatus.Assigned || Status == TaskSetStatus.Modified ||
					 Status == TaskSetStatus.Started || Status == TaskSetStatus.IsNotStarted || Status == TaskSetStatus.Stopped ||
					 Status == TaskSetStatus.Pause || Status == TaskSetStatus.Finished || Status == TaskSetStatus.Details;
			}
		}

		/// <summary>
		/// Vymaze priznaky na dokonceny uzel v celem stromu
		/// </summary>
		public void ClearAllIsComplete()
		{
			// Only top-level elements are reset, not their sub elements, and each child's
			// IsCompleteDisplayed is cleared. A non-null child must have its trees set, because
			// they are read without a null check.
			if ( this.LocalHistoryViewModel != null )
			{
				if ( this.LocalHistoryViewModel.RecordsTreeViewModel.Elements != null && this.LocalHistoryViewModel.RecordsTreeViewModel.Elements.Count > 0 )
				{
					foreach ( var element in this.LocalHistoryViewModel.RecordsTreeViewModel.Elements )
					{
						element.IsComplete = false;
					}
				}
				if ( LocalHistoryViewModel.CustomRegKeysTreeViewModel.Elements != null && LocalHistoryViewModel.CustomRegKeysTreeViewModel.Elements.Count > 0 )
				{
					foreach ( TreeViewElementViewModel element in this.LocalHistoryViewModel.CustomRegKeysTreeViewModel.Elements )
					{
						element.IsComplete = false;
					}
				}
				this.LocalHistoryViewModel.IsCompleteDisplayed = false;
			}
			if ( this.InternetHistoryViewModel != null )
			{
				if ( this.InternetHistoryViewModel.RecordsTreeViewModel.Elements != null && this.InternetHistoryViewModel.RecordsTreeViewModel.Elements.Count > 0 )
				{
					foreach ( var element in this.InternetHistoryViewModel.RecordsTreeViewModel.Elements )
					{
						element.IsComplete = false;
					}
				}
				this.InternetHistoryViewModel.IsCompleteDisplayed = false;
			}
			if ( this.DeleteWithWipingViewModel != null )
			{
				if ( this.DeleteWithWipingViewModel.FilesEntries != null && this.DeleteWithWipingViewModel.FilesEntries.Count > 0 )
				{
					foreach ( var element in this.DeleteWithWipingViewModel.FilesEntries )
					{
						element.IsComplete = false;
					}
				}
				this.DeleteWithWipingViewModel.IsCompleteDisplayed = false;
			}
			if ( this.WipeFreeSpaceViewModel != null )
			{
				if ( this.WipeFreeSpaceViewModel.RecordsTreeViewModel.Elements != null && this.WipeFreeSpaceViewModel.RecordsTreeViewModel.Elements.Count > 0 )
				{
					foreach ( var element in this.WipeFreeSpaceViewModel.RecordsTreeViewModel.Elements )
					{
						element.IsComplete = false;
					}
				}
				this.WipeFreeSpaceViewModel.IsCompleteDisplayed = false;
			}
		}

		/// <summary>
		/// The verbose-mode and edit-mode pairs send the events through MainViewModel.ServiceModel,
		/// identified by both ViewModelId and the task set Id.
		/// </summary>
		public void StartVerboseMode()
		{
			this.MainViewModel.ServiceModel.SendDetailedLogOnEvent( this.ViewModelId, this.Id );
		}
		public void EndVerboseMode()
		{
			this.MainViewModel.ServiceModel.SendDetailedLogOffEvent( this.ViewModelId, this.Id );
		}

		public void StartEditMode()
		{
			this.MainViewModel.ServiceModel.SendEditModeOnEvent( this.ViewModelId, this.Id );
		}
		public void EndEditMode()
		{
			this.MainViewModel.ServiceModel.SendEditModeOffEvent( this.ViewModelId, this.Id );
		}

		/// <summary>
		/// Runs later on the UI dispatcher. Local history builds its checked-items view from the
		/// records and the custom registry keys together; delete with wiping is not included.
		/// </summary>
		public void UpdateCheckedItemsViews()
		{
			Application.Current.Dispatcher.BeginInvoke( DispatcherPriority.Normal, new System.Action( () =>
			{
				if ( this.LocalHistoryViewModel != null )
				{
					this.LocalHistoryViewModel.InitCheckedItemsView( this.LocalHistoryViewModel.RecordsTreeViewModel.Elements.Concat( this.LocalHistoryViewModel.CustomRegKeysTreeViewModel.Elements ) );
					LocalHistoryViewModel.RaisePropertyChanged( "CheckedItemsView" );
				}
				if ( this.InternetHistoryViewModel != null )
				{
					this.InternetHistoryViewModel.InitCheckedItemsView( this.InternetHistoryViewModel.RecordsTreeViewModel.Elements );
					InternetHistoryViewModel.RaisePropertyChanged( "CheckedItemsView" );
				}
				if ( this.WipeFreeSpaceViewModel != null )
				{
					this.WipeFreeSpaceViewModel.InitCheckedItemsView( this.WipeFreeSpaceViewModel.RecordsTreeViewModel.Elements );
					WipeFreeSpaceViewModel.RaisePropertyChanged( "CheckedItemsView" );
				}
			} ) );
		}

		/// <summary>
		/// The clone is built from the TaskSet produced by the explicit operator, which stamps the
		/// current time and Assigned, for the current user. It is then cleared with SetNoStatus so
		/// its first status is accepted, given a new ViewModelId, and its file and volume children
		/// are initialized.
		/// </summary>
		public TaskSetViewModel Copy()
		{
			var clone = TaskSetUtils.CreateTaskSetViewModel( ( TaskSet ) this, MainViewModel.ServiceModel.ComputerState.CurrentUser.Id );
			clone.SetNoStatus();
			clone.ViewModelId = MainViewModel.GetNewViewModelId();
			clone.DeleteWithWipingViewModel.Initialize();
			clone.WipeFreeSpaceViewModel.Initialize();
			return clone;
		}

		// metoda vrati podle taskId priblusny viewmodel daneho tasksetu, nutny napr. pro aktualizaci ikonek a textu pres IPC
		public ITaskViewModel GetTaskViewModel( long id )
		{
			// The children are tested in a fixed order and the first match wins; all four must be
			// non-null, and null is returned when no TaskId matches.
			if ( LocalHistoryViewModel.TaskId == id )
			{
				return LocalHistoryViewModel;
			}
			else if ( InternetHistoryViewModel.TaskId == id )
			{
				return InternetHistoryViewModel;
			}
			else if ( DeleteWithWipingViewModel.TaskId == id )
			{
				return DeleteWithWipingViewModel;
			}
			else if ( WipeFreeSpaceViewModel.TaskId == id )
			{
				return WipeFreeSpaceViewModel;
			}
			return null;
		}

		/// <summary>
		/// Resolves DisplayString from the container on each call. Deleted shares the modified
		/// text, Resume shares the running text, and Stopped is shown as stopping.
		/// </summary>
		public static string GetTaskSetStatusDefaultDisplay( TaskSetStatus status )
		{
			var displayString = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<DisplayString>();

			switch ( status )
			{
				case TaskSetStatus.NoStatus:
					return string.Empty;
				case TaskSetStatus.Assigned:
					return displayString.TaskStateAssigned;
				case TaskSetStatus.Modified:
					return displayString.TaskStateModified;
				case TaskSetStatus.Deleted:
					return displayString.TaskStateModified;
				case TaskSetStatus.Error:
					return displayString.TaskStateError;
				case TaskSetStatus.Started:
					return displayString.TaskSetRunning;
				case TaskSetStatus.Stopped:
					return displayString.TaskStateStopping;
				case TaskSetStatus.IsNotStarted:
					return displayString.TaskStateIsNotStarted;
				case TaskSetStatus.Queued:
					return displayString.TaskStateQueued;
				case TaskSetStatus.QueuedAsap:
					return displayString.TaskStateQueuedAsap;
				case TaskSetStatus.Finished:
					return displayString.TaskStateFinished;
				case TaskSetStatus.Pause:
					return displayString.TaskStatePaused;
				case TaskSetStatus.Resume:
					return displayString.TaskSetRunning;
				case TaskSetStatus.Details:
					return displayString.TaskStateDetails;
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Strips a trailing date, time or number from a status text so that only the status key
		/// remains. A text of one word is returned unchanged.
		/// </summary>
		private static string GetLastStatusStatus( string lastStatus )
		{
			string[] statusBuffer = lastStatus.Split( new char[] { ' ' } );
			DateTime dt = DateTime.MinValue;

			// pokud jsou to alespon dve slova v zaznamu statusu
			if ( statusBuffer.Length >= 2 )
			{
				// pokud je status vcetne data a casu, tak vracim vse pred datem a casem
				if ( DateTime.TryParse( statusBuffer[ statusBuffer.Length - 2 ] + " " + statusBuffer[ statusBuffer.Length - 1 ], out dt ) )
				{
					// The last two tokens parsed as date and time, so everything before them is
					// kept.
					string statStr = string.Empty;
					for ( int i = 0; i <= statusBuffer.Length - 3; i++ )
					{
						statStr += statusBuffer[ i ] + " ";
					}
					return statStr.Trim( new char[] { ' ' } );
				}
				// pokud to neni datum a cas, tak asi pouze datum, pokud je rozdilne od dne spusteni, vracim vse pred datem
				// pokud je string casem, tak se tato podminka neprovede a pokracuje se v kodu na dalsi podminky
				if ( DateTime.TryParse( statusBuffer[ statusBuffer.Length - 1 ], out dt ) )
				{
					// A date of today is not stripped here, so such a text goes on to the digit
					// scan and the fallback below.
					if ( dt.Date != DateTime.Now.Date )
					{
						string statStr = string.Empty;
						for ( int i = 0; i <= statusBuffer.Length - 2; i++ )
						{
							statStr += statusBuffer[ i ] + " ";
						}
						return statStr.Trim( new char[] { ' ' } );
					}
				}
				// pokud jsou v poslednich dvou pozicich tokeny s cislem,
				// pokud je druhe od kona s cislem, vraci se vse pred timto cislem vcetne,
				// pokud je konec intu cislem, vraci se vse pred timto cislem vcetne ale i s druhym od konce, ktery pak cislem byt nemusi
				for ( int i = 0; i <= statusBuffer.Length - 1; i++ )
				{
					// Tokens are scanned from the start, and the first digit-leading token that is
					// second to last or last ends the scan. Digit-leading tokens earlier in the
					// text are passed over.
					if ( Char.IsDigit( statusBuffer[ i ][ 0 ] ) )
					{
						if ( i == statusBuffer.Length - 2 )
						{
							string statStr = string.Empty;
							for ( int j = 0; j <= statusBuffer.Length - 3; j++ )
							{
								statStr += statusBuffer[ j ] + " ";
							}
							return statStr.Trim( new char[] { ' ' } );
						}
						else if ( i == statusBuffer.Length - 1 )
						{
							string statStr = string.Empty;
							for ( int j = 0; j <= statusBuffer.Length - 2; j++ )
							{
								statStr += statusBuffer[ j ] + " ";
							}
							return statStr.Trim( new char[] { ' ' } );
						}
					}
				}
				// vse se nesplnilo, vracim cely string bez posledniho slova
				string statStr2 = string.Empty;
				// The fallback keeps tokens up to the third from last, so the final two are
				// removed. For example, "Wipe failed" parses as neither date nor digit and yields
				// an empty string.
				for ( int i = 0; i <= statusBuffer.Length - 3; i++ )
				{
					statStr2 += statusBuffer[ i ] + " ";
				}
				return statStr2.Trim( new char[] { ' ' } );
			}
			// string se nevztahuje na status.
			return lastStatus;
		}

		/// <summary>
		/// The last token, after its first two characters, is parsed as an unsigned hexadecimal
		/// number of milliseconds since the Unix epoch and shown as a short local date using the
		/// yesterday, today and tomorrow words. For example, a last token of "0x3E8" gives 1000 ms,
		/// one second after the epoch. An ArgumentException from the conversion gives an empty
		/// string.
		/// </summary>
		private string GetLastStatusDateDisplay( string lastStatus )
		{
			if ( string.IsNullOrEmpty( lastStatus ) ) return string.Empty;
			string[] statusBuffer = lastStatus.Split( new char[] { ' ' } );
			if ( statusBuffer != null && statusBuffer.Length >= 2 )
			{
				UInt64 ms = 0;
				if ( UInt64.TryParse( statusBuffer[ statusBuffer.Length - 1 ].Substring( 2 ), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out ms ) )
				{
					try
					{
						return StringUtils.DateTimeToShortDisplayString( DateTimeUtils.UnixTimeMsToLocalDateTime( ( Int64 ) ms ), DisplayString.Yesterday, DisplayString.Today, DisplayString.Tomorrow );
					}
					catch ( ArgumentException )
					{
						return string.Empty;
					}
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Metoda vraci preklad retezce, ktery je ulozen v json souboru a je definovan jako indentifikator systemovych hlasek z WCE.
		/// </summary>
		/// <param name="lastStatus"></param>
		/// <returns></returns>
		public static string GetTaskSetStatusLocalizedDisplay( string lastStatus )
		{
			// The status key is taken from GetLastStatusStatus and looked up in the current
			// localization.
			var displayString = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<DisplayString>();

			// An empty key, as for a two-word text without a date or digits, makes the method
			// return an empty string.
			var attributeString = GetLastStatusStatus( lastStatus );
			if ( !string.IsNullOrEmpty( attributeString ) )
			{
				var localizedString = displayString.GetLocalizedSingleString( attributeString );
				// pokud nebylo v souboru nalezeno localizovatelne resource, nebo resourceString==null
				if ( localizedString == null )
				{
					Jalsalio.UI.Windows.Logger.Instance.Log( "Unable to localize string \"" + attributeString + "\" in current localization: " + displayString.LanguageNameNative + " (" + displayString.LanguageNameNeutral + "). Found property is not a string one." );
					return attributeString;
				}
				// pokud nebylo nalezeno resource string, ale vlastnost v objektu obsahuje prazdny retezec
				else if ( localizedString == String.Empty )
				{
					Jalsalio.UI.Windows.Logger.Instance.Log( "Unable to localize string \"" + attributeString + "\" in current localization: " + displayString.LanguageNameNative + " (" + displayString.LanguageNameNeutral + "). Found property is not a string one." );
					return attributeString;
				}
				// Every occurrence of the key is replaced by its translation, so the date or
				// number tail of the original text is kept. When the lookup fails, only the bare
				// key is returned and the tail is lost.
				return lastStatus.Replace( attributeString, localizedString );
			}
			return string.Empty;
		}

		/// <summary>
		/// Backing field of Name, public and written directly by Name's setter.
		/// </summary>
		public string _Name;

		/// <summary>
		/// Collects the SSD volumes affected by the turned-on history and delete tasks, keeping
		/// each Path once, then removes those whose Path matches a free-space element that is
		/// checked or partly checked. For example, a drive used by both history tasks is listed
		/// once, and it disappears when the free-space wipe is on with that drive checked.
		/// </summary>
		public IList<VolumeViewModel> SsdDrivesNotFreeSpaceWiped
		{
			get
			{
				IList<VolumeViewModel> tmpSsdDrives = new List<VolumeViewModel>();
				if ( LocalHistoryViewModel.IsTurnedOn )
				{
					tmpSsdDrives = LocalHistoryViewModel.SsdDrivesAffected;
				}
				if ( InternetHistoryViewModel.IsTurnedOn )
				{
					foreach ( var volumeVM in InternetHistoryViewModel.SsdDrivesAffected )
					{
						if ( tmpSsdDrives.FirstOrDefault( vol => vol.Path == volumeVM.Path ) == null )
						{
							tmpSsdDrives.Add( volumeVM );
						}
					}
				}
				if ( DeleteWithWipingViewModel.IsTurnedOn )
				{
					foreach ( var volumeVM in DeleteWithWipingViewModel.SsdDrivesAffected )
					{
						if ( tmpSsdDrives.FirstOrDefault( vol => vol.Path == volumeVM.Path ) == null )
						{
							tmpSsdDrives.Add( volumeVM );
						}
					}
				}
				if ( WipeFreeSpaceViewModel.IsTurnedOn )
				{
					foreach ( var volumeVM in this.MainViewModel.VolumeViewModels )
					{
						// Free-space element Ids are compared with volume Paths, so an element is
						// expected to use its volume's path as its Id.
						VolumeViewModel foundVolume = tmpSsdDrives.FirstOrDefault( vol => vol.Path == volumeVM.Path );
						List<TreeViewElementViewModel> elements = new List<TreeViewElementViewModel>( WipeFreeSpaceViewModel.Elements.Where( el => el.IsChecked == null || el.IsChecked == true ) );
						if ( foundVolume != null && elements.FirstOrDefault( el => el.Id == foundVolume.Path ) != null )
						{
							tmpSsdDrives.Remove( foundVolume );
						}
					}
				}
				return tmpSsdDrives;
			}
		}

		public static explicit operator TaskSet( TaskSetViewModel viewModel )
		{
			// The TaskSet gets the current time as AssignedDate and Assigned as its status,
			// whatever the view model's own status is.
			var set = new TaskSet() { Id = viewModel.Id, AssignedDate = DateTime.Now, DisplayName = viewModel.Name, Status = TaskSetStatus.Assigned };
			if ( viewModel != null && viewModel.OptionsViewModel != null ) set.Options = ( TaskSetOptions ) viewModel.OptionsViewModel;
			set.Schedule = ( Model.DAL.Schedule.Schedule ) viewModel.ScheduleViewModel;
			// Only turned-on children produce tasks, added in the order local history, internet
			// history, delete with wiping, free space. Each task gets its parent set before its
			// elements are added.
			if ( viewModel.LocalHistoryViewModel != null && viewModel.LocalHistoryViewModel.IsTurnedOn )
			{
				ElementsTask localHistoryTask = new ElementsTask() { DisplayName = viewModel.DisplayString.LocalHistory, Type = TaskType.WipeLocalHistory, EstimatedTime = viewModel.LocalHistoryViewModel.EstimatedTime };
				localHistoryTask.SetParent( set );
				if ( viewModel.LocalHistoryViewModel.RecordsTreeViewModel != null && viewModel.LocalHistoryViewModel.RecordsTreeViewModel.Elements != null )
				{
					foreach ( var record in viewModel.LocalHistoryViewModel.RecordsTreeViewModel.Elements )
					{
						// In local history an element starts unchecked, so a partly checked one
						// (IsChecked null) is stored as false. Sub elements are copied, checked or
						// not, only when the element has more than leaf sub elements.
						var taskElement = new TaskElement() { Id = record.Id, DisplayName = record.Name, Checked = false, Files = null, RegKeys = null };
						if ( record.IsChecked != null )
						{
							taskElement.Checked = record.IsChecked.Value;
						}
						if ( record.HasNotOnlyLeafSubElements )
						{
							foreach ( TreeViewSubElementViewModel subEntry in record.SubElements )
							{
								var taskSubElement = new TaskSubElement() { Id = subEntry.Id, DisplayName = subEntry.Name, Checked = subEntry.IsChecked, Files = null, RegKeys = null };
								taskElement.AddSubElement( taskSubElement );
							}
						}
						else taskElement.SubElements = null;
						localHistoryTask.AddElement( taskElement );
					}
				}
				// pridani vlastniho elementu reg. klicu s jeho vnitrnimi uzly
				if ( viewModel.LocalHistoryViewModel.CustomRegKeysTreeViewModel != null )
				{
					// Custom registry keys go into one element with Id "additionalRegistryKeys",
					// created checked when the task has none and otherwise emptied. Each custom
					// record with at least one sub element contributes a sub element holding a
					// single RegKey built from its first sub element. A newly created element is
					// added only when the tree has elements.
					var localHistoryRegKeysTaskElement = localHistoryTask.CustomRegKeysElement;
					bool isElementCreated = false;
					if ( localHistoryRegKeysTaskElement == null )
					{
						localHistoryRegKeysTaskElement = new TaskElement() { Id = "additionalRegistryKeys", DisplayName = viewModel.DisplayString.AdditionalRegistryKeys, Checked = true, Files = null, RegKeys = null, SubElements = new List<TaskSubElement>() };
						isElementCreated = true;
					}
					else if ( localHistoryRegKeysTaskElement.SubElements == null )
					{
						localHistoryRegKeysTaskElement.SubElements = new List<TaskSubElement>();
					}
					else
					{
						localHistoryRegKeysTaskElement.SubElements.Clear();
					}
					if ( viewModel.LocalHistoryViewModel.CustomRegKeysTreeViewModel.Elements != null )
					{
						foreach ( var regKeyRecord in viewModel.LocalHistoryViewModel.CustomRegKeysTreeViewModel.Elements )
						{
							if ( regKeyRecord.SubElements.Count > 0 )
							{
								var localHistoryRegKeysTaskRecordElements = new TaskSubElement() { Id = regKeyRecord.Id, DisplayName = regKeyRecord.Name, Checked = ( regKeyRecord.IsChecked != null ? regKeyRecord.IsChecked.Value : false ), Files = null, RegKeys = new List<Model.DAL.Task.RegKey>( 1 ) };
								Model.DAL.Task.RegKey reg = null;
								// The RegKey value is the first detail of the first sub element
								// when that sub element is not a leaf, and empty when it is.
								if ( !regKeyRecord.SubElements[ 0 ].IsLeaf )
								{
									reg = new Model.DAL.Task.RegKey() { Name = regKeyRecord.SubElements[ 0 ].Name, Value = regKeyRecord.SubElements[ 0 ].Details[ 0 ] };
								}
								else
								{
									reg = new Model.DAL.Task.RegKey() { Name = regKeyRecord.SubElements[ 0 ].Name, Value = string.Empty };
								}

								localHistoryRegKeysTaskRecordElements.AddRegKey( reg );
								localHistoryRegKeysTaskElement.AddSubElement( localHistoryRegKeysTaskRecordElements );
							}
						}
						if ( isElementCreated )
						{
							localHistoryTask.AddElement( localHistoryRegKeysTaskElement );
						}
					}
				}
				set.AddTask( localHistoryTask );
			}
			if ( viewModel.InternetHistoryViewModel != null && viewModel.InternetHistoryViewModel.IsTurnedOn )
			{
				ElementsTask internetHistoryTask = new ElementsTask() { DisplayName = viewModel.DisplayString.InternetHistory, Type = TaskType.WipeInternetHistory, EstimatedTime = viewModel.InternetHistoryViewModel.EstimatedTime };
				internetHistoryTask.SetParent( set );
				if ( viewModel.InternetHistoryViewModel.RecordsTreeViewModel != null && viewModel.InternetHistoryViewModel.RecordsTreeViewModel.Elements != null && viewModel.InternetHistoryViewModel.RecordsTreeViewModel.Elements.Count > 0 )
				{
					foreach ( var record in viewModel.InternetHistoryViewModel.RecordsTreeViewModel.Elements )
					{
						// Unlike local history, an internet history element starts checked, so a
						// partly checked one is stored as true.
						var taskElement = new TaskElement() { Id = record.Id, DisplayName = record.Name, Checked = true, Files = null, RegKeys = null };
						if ( record.IsChecked != null )
						{
							taskElement.Checked = record.IsChecked.Value;
						}
						if ( record.HasNotOnlyLeafSubElements )
						{
							foreach ( var subEntry in record.SubElements )
							{
								// Only checked sub elements are written, so an element whose sub
								// elements are all unchecked keeps an empty sub-element list.
								if ( subEntry.IsChecked )
								{
									var element2 = new TaskSubElement() { Id = subEntry.Id, DisplayName = subEntry.Name, Checked = subEntry.IsChecked, Files = null, RegKeys = null };
									taskElement.AddSubElement( element2 );
								}
							}
						}
						else taskElement.SubElements = null;
						internetHistoryTask.AddElement( taskElement );
					}
				}
				set.AddTask( internetHistoryTask );
			}
			if ( viewModel.DeleteWithWipingViewModel != null && viewModel.DeleteWithWipingViewModel.IsTurnedOn )
			{
				var entries = viewModel.DeleteWithWipingViewModel.FilesEntries;
				ElementsTask deleteWithWipingTask = new ElementsTask() { DisplayName = viewModel.DisplayString.DeleteWithWiping, Type = TaskType.DeleteWithWiping, EstimatedTime = viewModel.DeleteWithWipingViewModel.EstimatedTime };
				deleteWithWipingTask.SetParent( set );
				if ( entries != null )
				{
					foreach ( FilesEntry entry in entries )
					{
						// Id is taken from the entry's ToString and DisplayName from its Id.
						// Include and exclude lists are created only when the entry has any, so an
						// empty list is left as the Files default.
						var taskElement = new TaskElement() { Id = entry.ToString(), DisplayName = entry.Id, Checked = entry.IsChecked, Files = new List<Files>() };
						var files = new Files() { Folder = entry.Folder };
						if ( entry.Includes.Count > 0 )
						{
							files.Includes = new List<string>();
							foreach ( string item in entry.Includes )
							{
								files.Includes.Add( item );
							}
						}
						if ( entry.Excludes.Count > 0 )
						{
							files.Excludes = new List<string>();
							foreach ( string item in entry.Excludes )
							{
								files.Excludes.Add( item );
							}
						}
						taskElement.Files.Add( files );
						deleteWithWipingTask.AddElement( taskElement );
					}
				}
				set.AddTask( deleteWithWipingTask );
			}

			if ( viewModel.WipeFreeSpaceViewModel != null && viewModel.WipeFreeSpaceViewModel.IsTurnedOn )
			{
				ElementsTask wipeFreeSpaceTask = new ElementsTask() { DisplayName = viewModel.DisplayString.WipeFreeSpace, Type = TaskType.WipeFreeSpace, EstimatedTime = viewModel.WipeFreeSpaceViewModel.EstimatedTime };
				wipeFreeSpaceTask.SetParent( set );
				if ( viewModel.WipeFreeSpaceViewModel.RecordsTreeViewModel != null && viewModel.WipeFreeSpaceViewModel.RecordsTreeViewModel.Elements != null && viewModel.WipeFreeSpaceViewModel.RecordsTreeViewModel.Elements.Count > 0 )
				{
					foreach ( TreeViewElementViewModel record in viewModel.WipeFreeSpaceViewModel.RecordsTreeViewModel.Elements )
					{
						// pokud tree element neni ve volne oznacenem stavu zadnym, ve smyslu oznacen jen ten element, a pokud je oznacen nulovitelny, ale neni checked == true, tak se
						// element neprida do task setu
						if ( record.IsCheckedOnly == false && record.IsChecked != null && record.IsChecked == false )
						{
							continue;
						}
						// Elements use OriginalName, and only checked sub elements are added, each
						// stored as checked. For example, an element that is partly checked
						// (IsChecked null) is kept, while one that is plainly unchecked is skipped
						// above.
						var taskElement = new TaskElement() { Id = record.Id, DisplayName = record.OriginalName, Checked = true, Files = null, RegKeys = null };
						taskElement.Checked = record.IsCheckedOnly; // volne hodnoty tri stavu checkboxu 
						foreach ( TreeViewSubElementViewModel subEntry in record.SubElements )
						{
							if ( subEntry.IsChecked )
							{
								var element2 = new TaskSubElement() { Id = subEntry.Id, DisplayName = subEntry.Name, Checked = true, Files = null, RegKeys = null };
								taskElement.AddSubElement( element2 );
							}
						}
						wipeFreeSpaceTask.AddElement( taskElement );
					}
				}
				set.AddTask( wipeFreeSpaceTask );
			}
			return set;
		}

		public ViewBindables ViewBindables { get; set; }

		/// <summary>
		/// Not supported: callers going through IViewModel must not call this or ApplyRecentValues,
		/// as both throw NotSupportedException.
		/// </summary>
		public void RaisePropertiesChanged()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Cloning goes through Copy, so the clone has NoStatus, a new ViewModelId and initialized
		/// file and volume children.
		/// </summary>
		public IViewModel Clone()
		{
			return Copy();
		}

		public void ApplyRecentValues()
		{
			throw new NotSupportedException();
		}
	}
}
