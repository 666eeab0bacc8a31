/*
 * Shows a single task set in a read-only window and lets the user start, stop or edit it from
 * there. The window is bound to the TaskSetViewModel it is given, and it takes the shared
 * MainViewModel, DisplayString and Recent from SimpleIoc. The first render sends property
 * notifications and rebinds the DataContext so that every binding shows current values, and Loaded
 * schedules a second rebind shortly after. Start and stop go through MainViewModel's selected task
 * set, so this window's set is made the selected one first. Editing happens on a copy in a
 * separate edit window, and this window closes once editing ends.
 */
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipeGUI.Model.DAL.Task;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.BCWipeGUI.ViewModel.Task;
using Jalsalio.UI.UserControls.ViewModel;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommonUtils = Jalsalio.UI.Utils.CommonUtils;
using Task = System.Threading.Tasks.Task;
namespace Jalsalio.UI.BCWipeGUI.View
{
    public partial class WindowTaskRunningState : MahApps.Metro.Controls.MetroWindow
    {
        #region Properties

        /// <summary>
        /// The shared application view model. Starting, stopping and editing all act on its
        /// SelectedTaskSetViewModel.
        /// </summary>
        private MainViewModel MainViewModel
        {
            get;
            set;
        }

        public DisplayString DisplayString
        {
            get;
            set;
        }

        public Recent Recent
        {
            get;
            private set;
        }

        /// <summary>
        /// This is the DataContext cast to a task set. It is null while RebindDataContexts has
        /// cleared DataContext.
        /// </summary>
        internal TaskSetViewModel ViewModel
        {
            get
            {
                return DataContext as TaskSetViewModel;
            }
        }

        public double CalculatedHeight
        {
            get
            {
                // The nested conditional gives, for example, a screen height of 500 → 600, 700 →
                // 640 (700 − 60) and 1080 → 800.
                return SystemParameters.VirtualScreenHeight <= 600 ? 600 : SystemParameters.VirtualScreenHeight <= 800 ? SystemParameters.VirtualScreenHeight - 60 : 800;
            }
        }

        /// <summary>
        /// Makes sure the one-time setup in OnRender runs only until it has completed once.
        /// </summary>
        private bool _isDataInitialized;
        /// <summary>
        /// Holds the accumulated wheel offset as a value of zero or less. The actual ScrollViewer
        /// offset is its negation.
        /// </summary>
        private double _lastTasksVerticalOffset;
        #endregion

        #region Constructors

        public WindowTaskRunningState(TaskSetViewModel taskSetViewModel)
        {
            MainViewModel = SimpleIoc.Default.GetInstance<MainViewModel>();
            DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();
            Recent = SimpleIoc.Default.GetInstance<Recent>();
            DataContext = taskSetViewModel;
            
            // The same title format is built again in TextBlockUserModified_IsVisibleChanged.
            Title = DisplayString.NotLocalize_BCWipe + " - " + taskSetViewModel.OriginalName + " [" + DisplayString.ViewMode + "]";

            InitializeComponent();

            // The tooltip is chosen only once, here. If the set is neither startable nor
            // stoppable, the tooltip from the XAML stays.
            if (ViewModel.IsStartable)
            {
                TextBlockStartStop.ToolTip = DisplayString.StartTaskSet;
            }
            else if (ViewModel.IsStoppable)
            {
                TextBlockStartStop.ToolTip = DisplayString.StopTaskSet;
            }

            Loaded += WindowTaskRunningState_Loaded;
            // Schedule and options are shown read-only. Clicking either opens the edit
            // window instead.
            Schedule.IsReadOnly = true;
            Schedule.MouseLeftButtonClick += Schedule_MouseLeftButtonClick;
            WipingOptions.IsReadOnly = true;
            WipingOptions.MouseLeftButtonClick += WipingOptions_MouseLeftButtonClick;
        }

        /// <summary>
        /// A background task waits 50 ms and then marshals RebindDataContexts back onto the UI
        /// dispatcher. This makes the rebind happen after loading has finished, and keeps the
        /// DataContext from being touched off the UI thread.
        /// </summary>
        void WindowTaskRunningState_Loaded(object sender, RoutedEventArgs e)
        {
            new Task(() =>
                {
                    Thread.Sleep(50);

                    Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        RebindDataContexts();
                    }));
                }).Start();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// On the first render, this sends one-time notifications and rebinds. On every render, it
        /// sends the three progress notifications again.
        /// </summary>
        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            if (_isDataInitialized == false)
            {

                // Assigning the selected set to itself and then raising the notification makes
                // bindings on SelectedTaskSetViewModel read it again. This needs
                // SelectedTaskSetViewModel to be non-null.
                MainViewModel.SelectedTaskSetViewModel = MainViewModel.SelectedTaskSetViewModel;
                MainViewModel.RaisePropertyChanged("SelectedTaskSetViewModel");
                MainViewModel.SelectedTaskSetViewModel.RaisePropertyChanged("StatusDisplay");

                // Any of the sub view models may be null here, so each one is checked before it is
                // notified.
                if (ViewModel.LocalHistoryViewModel != null)
                {
                    ViewModel.LocalHistoryViewModel.RaisePropertyChanged("IsPending");
                    ViewModel.LocalHistoryViewModel.InitCheckedItemsView(ViewModel.LocalHistoryViewModel.Elements);
                }

                if (ViewModel.InternetHistoryViewModel != null)
                {
                    ViewModel.InternetHistoryViewModel.RaisePropertyChanged("IsPending");
                }

                if (ViewModel.DeleteWithWipingViewModel != null)
                {
                    ViewModel.DeleteWithWipingViewModel.RaisePropertyChanged("IsPending");
                }

                if (ViewModel.WipeFreeSpaceViewModel != null)
                {
                    ViewModel.WipeFreeSpaceViewModel.RaisePropertyChanged("IsPending");
                }

                ViewModel.RaisePropertyChanged("EstimatedTimeDisplay");

                RebindDataContexts();
                ButtonClose.Focus();

                // Deferred with BeginInvoke so that Schedule.Refresh runs after the current render
                // pass instead of inside it.
                Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Schedule.Refresh();
                    }));

                // The flag is set only after every step has succeeded, so an exception above means
                // the setup runs again on the next render.
                _isDataInitialized = true;
            }

            // These are raised on every render, so the progress display stays current whenever the
            // window redraws.
            ViewModel.RaisePropertyChanged("IsRunning");
            ViewModel.RaisePropertyChanged("ProgressPercent");
            ViewModel.RaisePropertyChanged("ProgressPercentDisplay");
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }

        /// <summary>
        /// Statuses that are not listed in the switch do nothing, apart from the notifications in
        /// the finally block.
        /// </summary>
        private void ButtonStartStop_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                switch (ViewModel.Status)
                {
                    case TaskSetStatus.Assigned:
                    case TaskSetStatus.Modified:
                    case TaskSetStatus.Error:
                    case TaskSetStatus.Stopped:
                    case TaskSetStatus.IsNotStarted:
                    case TaskSetStatus.Finished:
                        // Unsaved edits block a start and show an error instead.
                        if (ViewModel.IsUserModified)
                        {
                            MessageBox.Show(string.Format(DisplayString.ErrorUnsavedTaskSet, DisplayString.EntityNames.TaskSet), System.Windows.MessageBoxImage.Error);
                            return;
                        }

                        // The start command acts on MainViewModel's selected set, so this window's
                        // set has to become the selected one first.
                        MainViewModel.SelectedTaskSetViewModel = ViewModel;
                        MainViewModel.RaisePropertyChanged("SelectedTaskSetViewModel");

                        //
                        //  Reset progress displayed for starting
                        //
                        ViewModel.ClearProgressPercent();

                        // Progress is cleared only for sub-tasks that are turned on. These sub
                        // view models are used without a null check here.
                        if (ViewModel.LocalHistoryViewModel.IsTurnedOn)
                        {
                            ViewModel.LocalHistoryViewModel.ClearProgressPercent();
                            LocalHistory.RebindDataContexts();
                        }

                        if (ViewModel.InternetHistoryViewModel.IsTurnedOn)
                        {
                            ViewModel.InternetHistoryViewModel.ClearProgressPercent();
                        }

                        if (ViewModel.DeleteWithWipingViewModel.IsTurnedOn)
                        {
                            ViewModel.DeleteWithWipingViewModel.ClearProgressPercent();
                        }

                        if (ViewModel.WipeFreeSpaceViewModel.IsTurnedOn)
                        {
                            ViewModel.WipeFreeSpaceViewModel.ClearProgressPercent();
                        }

                        // The rebind happens before the start command so that the cleared progress
                        // is shown when the run begins.
                        RebindDataContexts();
                        MainViewModel.CommandStartSelectedTaskSet.Execute(null);
                        break;

                    // Stopping uses the same selection step before calling StopSelectedTaskSet.
                    case TaskSetStatus.Started:
                        MainViewModel.SelectedTaskSetViewModel = ViewModel;
                        MainViewModel.RaisePropertyChanged("SelectedTaskSetViewModel");
                        MainViewModel.StopSelectedTaskSet(null);
                        break;
                }
            }
            finally
            {
                // This runs even after the early return for unsaved edits, so the action-related
                // bindings always update.
                ViewModel.RaisePropertyChanged("IsUserModified");
                ViewModel.RaisePropertyChanged("IsActionPossible");
            }            
        }

        private void MetroWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // Return and Escape both close the window with DialogResult false. In WPF, setting
            // DialogResult requires that the window was opened with ShowDialog.
            if (e.Key == Key.Return || e.Key == Key.Escape)
            {
                DialogResult = false;
                Close();
            }
        }

        /// <summary>
        /// Setting DataContext to null and then back to the same object makes every binding in the
        /// window read its values again from the view model.
        /// </summary>
        public void RebindDataContexts()
        {
            object dataContext = DataContext;
            DataContext = null;
            DataContext = dataContext;
        }

        /// <summary>
        /// Rebuilds the checked-item views from the local history's record elements together with
        /// its custom registry-key elements. It then renews the notifications for the schedule and
        /// execution time.
        /// </summary>
        private void Refresh()
        {
            ViewModel.LocalHistoryViewModel.InitCheckedItemsView(ViewModel.LocalHistoryViewModel.RecordsTreeViewModel.Elements.Concat(ViewModel.LocalHistoryViewModel.CustomRegKeysTreeViewModel.Elements));
            ViewModel.InternetHistoryViewModel.InitCheckedItemsView(ViewModel.LocalHistoryViewModel.RecordsTreeViewModel.Elements.Concat(ViewModel.LocalHistoryViewModel.CustomRegKeysTreeViewModel.Elements));
            ViewModel.WipeFreeSpaceViewModel.InitCheckedItemsView(ViewModel.LocalHistoryViewModel.RecordsTreeViewModel.Elements.Concat(ViewModel.LocalHistoryViewModel.CustomRegKeysTreeViewModel.Elements));

            ViewModel.RaisePropertyChanged("NextExecutionTimeDisplay");
            ViewModel.RaisePropertyChanged("NextExecutionTimeFixed");
            ViewModel.RaisePropertyChanged("IsInPast");
            Schedule.Refresh();
        }

        /// <summary>
        /// Changes are made to a copy, so cancelling leaves this set as it was. The UI culture is
        /// reset for the edit window and restored in the finally block. IsUserModified is true
        /// while the editor is open, and afterwards it holds the editor's result.
        /// </summary>
        private void EditSelectedTaskSet(int tabIndex = 1)
        {
            var initialCulture = Thread.CurrentThread.CurrentUICulture;
            ViewModel.IsUserModified = true;
            
            try
            {
                CommonUtils.SetCurrentThreadUICulture(null);

                // MainViewModel creates the copy that the edit window works on.
                var localHistoryViewModel = MainViewModel.CreateTaskSetViewModelCopy(ViewModel);
                // The edit window opens with the same owner and at this window's position. Its
                // boolean result tells whether the changes were saved.
                var result = Utils.ShowWindowTaskSetEdit(localHistoryViewModel, false, false, Owner, true, Left, Top);
                ViewModel.IsUserModified = result;

                if (result)
                {
                    // After a save, the schedule is copied back from the edited copy. Each
                    // property that depends on the schedule is then notified so that its bindings
                    // read it again.
                    ViewModel.ScheduleViewModel.UpdateFrom(localHistoryViewModel.ScheduleViewModel, false);
                    ViewModel.ScheduleViewModel.RaisePropertyChanged("DateTime");
                    ViewModel.ScheduleViewModel.RaisePropertyChanged("DisplayDateTime");
                    ViewModel.ScheduleViewModel.RaisePropertyChanged("IsMonthly");
                    ViewModel.ScheduleViewModel.RaisePropertyChanged("IsInPast");
                    ViewModel.ScheduleViewModel.RaisePropertyChanged("IsNotOnce");
                    ViewModel.ScheduleViewModel.RaisePropertyChanged("DisplayKind");
                    ViewModel.ScheduleViewModel.RaisePropertyChanged("IsWeeklyOrMonthly");
                    ViewModel.ScheduleViewModel.RaisePropertyChanged("IsWeeklyScheduleNeeded");
                    ViewModel.ScheduleViewModel.RaisePropertyChanged("IsNotRegularlyAndNotOnce");
                    ViewModel.ScheduleViewModel.RaisePropertyChanged("IsNotRegularly");
                    ViewModel.ScheduleViewModel.RaisePropertyChanged("SelectedDay");
                    MainViewModel.RaisePropertyChanged("TaskSetViewModels");
                    MainViewModel.RaisePropertyChanged("TaskSetViewModelsView");
                    MainViewModel.TaskSetViewModelsView.Refresh();
                }
                else
                {
                    // After a cancel, IsUserModified is cleared on the selected set and on the
                    // entry with the same Id in TaskSetViewModels.
                    MainViewModel.RaisePropertyChanged("SelectedTaskSetViewModel");
                    MainViewModel.RaisePropertyChanged("TaskSetViewModels");
                    MainViewModel.UpdateTaskSetsCollectionView();

                    MainViewModel.SelectedTaskSetViewModel.IsUserModified = false;
                    MainViewModel.SelectedTaskSetViewModel.RaisePropertyChanged("IsUserModified");

                    foreach (var taskSetViewModel in MainViewModel.TaskSetViewModels)
                    {
                        if (taskSetViewModel.Id == MainViewModel.SelectedTaskSetViewModel.Id)
                        {
                            taskSetViewModel.IsUserModified = false;
                            taskSetViewModel.RaisePropertyChanged("IsUserModified");
                            break;
                        }
                    }
                }

                // The saved copy takes this set's place; on cancel the copy is dropped.
                MainViewModel.KeepTaskSetViewModel(result ? localHistoryViewModel : ViewModel, result ? ViewModel : localHistoryViewModel);
                ViewModel.RaisePropertyChanged("IsUserModified");
                // Close is reached only if nothing above threw an exception. If something did, the
                // window stays open and the exception is logged.
                Close();
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(ex);
            }
            finally
            {
                (DataContext as TaskSetViewModel).EndVerboseMode();
                // The culture is restored even when editing failed.
                CommonUtils.SetCurrentThreadUICulture(initialCulture);
            }
        }

        /// <summary>
        /// Editing is blocked in two cases. The first is a JCM-managed setup with the registry key
        /// present and a flag that prevents manual runs; the flags are read from the registry again
        /// on every call. The second is a set that is not currently editable. The tab index is 1
        /// from the edit button, 2 from the schedule and 3 from the options.
        /// </summary>
        private void EditTaskSet(int tabIndex)
        {
            if (MainViewModel.IsJcmManagedAndRegistryKeyExisting == true)
            {
                MainViewModel.ReadRegistryJcmFlags();
                if (MainViewModel.IsClientManualRunPrevented == true)
                {
                    MessageBox.Show(DisplayString.ErrorLocalUserWipingPreventedJcm, MessageBoxImage.Error);
                    return;
                }
            }

            if (ViewModel.IsEditable == false)
            {
                MessageBox.Show(DisplayString.ErrorTaskSetIsCurrentlyRunning, MessageBoxImage.Error);
                return;
            }

            EditSelectedTaskSet(tabIndex);
        }

        #endregion

        #region Event handler

        /// <summary>
        /// ViewModel can be null here, for example while RebindDataContexts has cleared
        /// DataContext, so the title is rebuilt only when a set is bound.
        /// </summary>
        private void TextBlockUserModified_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (ViewModel != null)
            {
                Title = DisplayString.NotLocalize_BCWipe + " - " + ViewModel.OriginalName + " [" + DisplayString.ViewMode + "]";
            }
        }

        private void ButtonEdit_Click(object sender, RoutedEventArgs e)
        {
            EditTaskSet(1);
        }

        private void Schedule_MouseLeftButtonClick(object sender, MouseButtonEventArgs e)
        {
            EditTaskSet(2);
        }

        private void WipingOptions_MouseLeftButtonClick(object sender, MouseButtonEventArgs e)
        {
            EditTaskSet(3);
        }

        /// <summary>
        /// The wheel scrolls the task list by half of each wheel delta. For example, from the top,
        /// a delta of −120 gives newValue −60 and scrolls to offset 60, if ScrollableHeight is at
        /// least 60. A delta of +120 at the top gives −newValue = −60, so the step is ignored. A
        /// step that would go past either end is dropped rather than clamped.
        /// </summary>
        private void TaskControl_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var newValue = _lastTasksVerticalOffset + e.Delta * 0.5;

            if (-newValue >= 0 && -newValue <= ScrollViewerTasks.ScrollableHeight)
            {
                _lastTasksVerticalOffset = newValue;
                ScrollViewerTasks.ScrollToVerticalOffset(-_lastTasksVerticalOffset);
            }
        }

        /// <summary>
        /// Ends verbose mode on the bound set, which EditSelectedTaskSet also does in its finally
        /// block.
        /// </summary>
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as TaskSetViewModel).EndVerboseMode();
        }

        #endregion Event handler

    }
}
