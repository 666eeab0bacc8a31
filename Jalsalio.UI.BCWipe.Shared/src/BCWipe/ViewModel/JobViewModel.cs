#region Using directives

using System;
using GalaSoft.MvvmLight;
using JetBrains.Annotations;
using Jalsalio.UI.MVVM.Model.DAL;
using Jalsalio.UI.Utils;
using Jalsalio.UI.MVVM.ViewModel;

#endregion

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel
{
	/// <summary>
	/// Base view model for a job that reports progress, estimated time and the state of its
	/// start/stop controls.
	/// </summary>
	public abstract class JobViewModel : Jalsalio.UI.MVVM.ViewModel.ViewModelBase
	{
        private long _viewModelId;
		#region Agregated properties

		public abstract bool IsProgressVisible { get; }
		public abstract bool IsEditable { get; }
		public abstract bool IsStartStopEnabled { get; }
		public abstract bool IsStartable { get; }
		public abstract bool IsRunning { get; }
		public abstract bool IsStoppable { get; }
		public abstract bool IsDeletable { get; }
		public abstract string StartStopButtonText { get; }
		public abstract string StartStopButtonTooltip { get; }
		public abstract string NextExecutionTimeDisplay { get; }

		/// <summary>
		/// Time forecast (Euristic) 
		/// <remarks>Time has 1 second accuracy.</remarks>
		/// </summary>
		public abstract TimeSpan EstimatedTime { get; }

		/// <summary>
		/// Estimated time
		/// - If the Job is in progress, calculated from progressed percentage. 
		/// - Otherwise, if the RecentTaskViewModels are empty, EstimatedTimeFixed = 0.
		/// - Otherwise, EstimatedTimeFixed is calculated by performing estimated time for each element, directory, file or registry key. There is statistics for the cleaner. 
		/// <remarks>Time has 1 second accuracy.
		/// NOT used in progress.</remarks>
		/// </summary>
		public abstract TimeSpan EffectiveEstimatedTime { get; }
		public abstract bool IsNotEmpty { get; }
		public abstract bool IsViewable { get; }

		#endregion

        #region Members

       

        public long ViewModelId { get => _viewModelId; set => _viewModelId = value; }
        public DisplayStringBCWipe8 DisplayString { get; protected set; }
		public Recent Recent { get; protected set; }
		#endregion

		#region Custom properties

		public BCWipeMainViewModel MainViewModel { get; set; }
		/// <summary>
		/// -1 means the job has no database key yet.
		/// </summary>
		private long _Id = -1;

		/// <summary>
		/// The primary key that identifies a data unit from the data base.
		/// </summary>
		public long Id
		{
			get => _Id;
			set => _Id = value;
		}

		/// <summary>
		/// Time when the task was created and added to the list.
		/// </summary>
		public DateTime AssignedDate { get; set; } = DateTime.MinValue;
		/// <summary>
		/// Who created this entry and who has to run or has already run it.
		/// </summary>
		public string UserSID { get; set; }
		string _userDisplay = String.Empty;
		/// <summary>
		/// A friendly user name for UserSID.
		/// </summary>
		public string UserDisplay { get => _userDisplay; set => _userDisplay = value; }
		public string _Name = String.Empty;
		/// <summary>
		/// Backing store for Name if we truncate UI Name.
		/// </summary>
		public string OriginalName { get; set; } = String.Empty;
		/// <summary>
		/// Appropriately formatted string used for the Name column in grids on the UI.
		/// </summary>
		public string Name
		{
			get => _Name;
			set => _Name = value;
		}
		public virtual string StatusDisplay { get; set; }
		/// <summary>
		/// -2 is the initial value, below any value the setter accepts, so it reads as "no progress
		/// reported yet".
		/// </summary>
		private double _progressPercent = -2.0;
		public double ProgressPercent
		{
			get => _progressPercent;
			// Negative values, -1 included, are ignored. Zero is stored silently with no
			// notification; use ClearProgressPercent to announce a reset. Positive values notify
			// this view and the taskbar, and require MainViewModel to be set.
			set
			{
				// Set _progressPercen using value.
				if (value != -1.0 && value >= 0.0)
				{
					_progressPercent = value;
					if (_progressPercent > 0)
					{
						RaisePropertyChanged("ProgressPercent");
						RaisePropertyChanged("ProgressPercentDisplay");
						MainViewModel.RaisePropertyChanged("TaskbarItemProgressState");
						MainViewModel.RaisePropertyChanged("TaskbarItemProgress");
						MainViewModel.RaisePropertyChanged("TaskbarItemDescription");
					}
				}
			}
		}
		/// <summary>
		/// Truncates toward zero for display: 99.9 shows as 99.
		/// </summary>
		public double ProgressPercentDisplay =>  (int)ProgressPercent;
		public bool IsUserModified { get; set; }
		public bool IsOfCurrentUser { get; set; }
		public bool IsDisplayed { get; set; } = true;
		public bool IsSaveEnabled { get; set; }

        

        		/// <summary>
				/// Stores what was chosen to be displayed on the UI for the estimated time.
		/// </summary>
		public string EstimatedTimeDisplay
		{
            get{
                return StringUtils.TimeSpanToString(EffectiveEstimatedTime, DisplayString.MillisecondsShort, DisplayString.SecondsShort, DisplayString.MinutesShort, DisplayString.HoursShort, DisplayString.DaysShort);
                

            }
		}

		protected JobViewModel()
           
		{}

		#endregion

		#region Methods

		/// <summary>
		/// Process DalObject which is loaded from EDB and need to be additionaly processed
		/// Or for example decrypt some encrypted parts
		/// </summary>
		/// <param name="dalObject"></param>
		public abstract void ProcessDalObject(DalObject dalObject);

		/// <summary>
		/// Clear progressPercent - set the _progressPercent to zero.
		/// </summary>
		public void ClearProgressPercent()
		{
			// Bypasses the setter so a zero value is both stored and announced. Taskbar properties
			// are not refreshed here.
			_progressPercent = 0;
			RaisePropertyChanged("ProgressPercent");
			RaisePropertyChanged("ProgressPercentDisplay");
		}

		/// <summary>
		/// Update this view model from another, facilitiating history.
		/// </summary>
		/// <param name="preserveCheckedElements"></param>
		/// <param name="viewModel">The source to update from.</param>
		public abstract void UpdateFrom(IViewModel viewModel, bool preserveCheckedElements = false);

		protected string StatusDisplayRunningPercent
		{
			// Shows the unrounded value, so 12.5 renders as "12.5%", unlike
			// ProgressPercentDisplay.
			get { return DisplayString.TaskSetRunning + " " + ProgressPercent + "%"; }
		}

		#endregion
	}
}
