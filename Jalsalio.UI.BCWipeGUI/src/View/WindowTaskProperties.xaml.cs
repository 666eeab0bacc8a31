/*
 * Shows the dialog that creates, copies or edits a task set bound as a TaskSetViewModel, with tabs
 * for actions, schedule and wiping options. The constructor pulls shared services from the
 * SimpleIoc container and makes this view model the main view model's selected one. The first
 * render then requests app settings and starts edit mode, which OnClosed ends. Saving goes through
 * Save, which fills an empty name, runs Validate over each enabled section and tab, then commits
 * the name and stores the options as the recent ones.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipeGUI.Model.DAL.Task;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.BCWipeGUI.ViewModel.Task;
using Jalsalio.UI.BCWipeGUI.ViewModel.Volume;
using Jalsalio.UI.UserControls;
using Jalsalio.UI.Utils;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Jalsalio.UI.BCWipeGUI.View
{
    /// <summary>
    /// Interaction logic for <see cref="WindowTaskProperties"/>.
    /// </summary>
    public partial class WindowTaskProperties : MahApps.Metro.Controls.MetroWindow, IValidated
    {
        /// <summary>
        /// Stays true until the first OnRender has done its one-time setup, so that later renders
        /// skip that setup.
        /// </summary>
        private bool _init = true;
        private MainWindow _mainWindow;
        /// <summary>
        /// When set, Validate keeps the name as typed even if other task sets already use it.
        /// </summary>
        private bool _skipNameUniquenessCheck;
        private bool _maximizeWorkarounded = false;

        private MainViewModel MainViewModel { get; set; }

        internal TaskSetViewModel ViewModel
        {
            get => DataContext as TaskSetViewModel;
        }

        public DisplayString DisplayString { get; set; }
        public ViewModel.Recent Recent { get; private set; }
        public bool IsCreation { get; set; }
        public bool IsCopy { get; set; }

        /// <summary>
        /// Picks the window height from the virtual screen height: 500 gives 600, 768 gives 708
        /// (768 - 60), and 1080 is capped at 800.
        /// </summary>
        public double CalculatedHeight
        {
            get
            {
                if (SystemParameters.VirtualScreenHeight > 600)
                {
                    if (SystemParameters.VirtualScreenHeight <= 800)
                    {
                        return SystemParameters.VirtualScreenHeight - 60;
                    }
                    else
                    {
                        return 800;
                    }
                }
                else
                {
                    return 600;
                }
            }
        }

        /// <summary>
        /// Collaborators are resolved before InitializeComponent, and the title is set there too.
        /// Named controls are used only after it, because they exist only once the XAML has loaded.
        /// </summary>
        public WindowTaskProperties(MainWindow mainWindow, TaskSetViewModel taskSetViewModel, bool isCreation = false, bool isCopy = false, bool skipNameUniquenessCheck = false)
        {
            _mainWindow = mainWindow;
            MainViewModel = SimpleIoc.Default.GetInstance<MainViewModel>();
            DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();
            Recent = SimpleIoc.Default.GetInstance<ViewModel.Recent>();
            DataContext = taskSetViewModel;
            IsCreation = isCreation;
            IsCopy = isCopy;

            Title = DisplayString.NotLocalize_BCWipe + " - " + (isCreation ? DisplayString.NewTask : taskSetViewModel.OriginalName + " [" + DisplayString.EditMode + "]");

            InitializeComponent();

            ButtonSave.Content = DisplayString.Save;
            ButtonClose.Content = DisplayString.Close;
            TabItemTasks.Header = DisplayString.Actions;
            TabItemSchedule.Header = DisplayString.Schedule;
            TabItemWipingOptions.Header = DisplayString.WipingOptions;

            // Lets the free-space section tell a new task from an edited one.
            WipeFreeSpace.IsCreation = isCreation;

            // Binds the schedule and wiping-options controls once here; for a new task, OnRender
            // binds the options again on its first pass.
            Schedule.DataBind();
            WipingOptions.DataBind();

            if (IsCreation)
            {
                // A task that has not been saved yet has no log to show.
                WipingOptions.ButtonViewLog.IsEnabled = false;
            }

            _skipNameUniquenessCheck = skipNameUniquenessCheck;

            // A new task with no name starts with the generic default name, so the text box is
            // never blank on open.
            if (isCreation && string.IsNullOrEmpty(taskSetViewModel.Name))
            {
                taskSetViewModel.Name = DisplayString.WipingTask;
            }

            TextBoxTaskName.Text = taskSetViewModel.Name;
            // Nudges the bindings for the ASAP flag and the save button, since Name and the data
            // context changed before any listener could react.
            ViewModel.ScheduleViewModel.RaisePropertyChanged("IsAsap");
            ViewModel.RaisePropertyChanged("SaveEnabled");

            // Makes the main window treat the task set under edit as its selected one.
            MainViewModel.SelectedTaskSetViewModel = ViewModel;            
            MainViewModel.RaisePropertyChanged("SelectedTaskSetViewModel");

        }

        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);

            // On maximize, invalidates arrange, measure and render and forces an immediate layout
            // pass so that ActualHeight reflects the new size.
            if (WindowState == WindowState.Maximized)
            {
                if (!_maximizeWorkarounded)
                {
                    _maximizeWorkarounded = true;
                }

                this.InvalidateArrange();
                this.InvalidateMeasure();
                this.InvalidateVisual();

                this.InvalidateProperty(FrameworkElement.ActualHeightProperty);
                this.UpdateLayout();

                // Queues an empty item at Render priority, which gives the dispatcher one more
                // render pass after the forced layout.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(delegate
                {
                }));
            }
        }

        ~WindowTaskProperties()
        {
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // Setup that runs only on the first render, once the visual tree exists, so that
            // scrolling and focus calls work.
            if (_init)
            {
                MainViewModel.RequestAppSettings();
                // Starts edit mode on the view model; OnClosed ends it, so each window opening
                // pairs one start with one end.
                ViewModel.StartEditMode();

                if (IsCreation)
                {
                    WipingOptions.DataBind();

                    // Scrolls to the history sections when either of them is on, and otherwise to
                    // the deletion sections at the bottom.
                    if (ViewModel.LocalHistoryViewModel.IsTurnedOn || ViewModel.InternetHistoryViewModel.IsTurnedOn)
                    {
                        ScrollViewerTasks.ScrollToTop();
                    }
                    else
                    {
                        ScrollViewerTasks.ScrollToBottom();
                    }

                    TextBoxTaskName.Focus();
                }
                else
                {
                    // An existing task opens as user-modified. ButtonClose_Click relies on this to
                    // show OriginalName instead of a generated name.
                    ViewModel.IsUserModified = true;
                    ViewModel.RaisePropertyChanged("IsUserModified");
                    ViewModel.RaisePropertyChanged("IsActionPossible");

                    ButtonClose.Focus();
                }

                _init = false;
            }
        }

        /// <summary>
        /// Ends the edit mode that the first OnRender started, before the base close handling runs.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            (DataContext as TaskSetViewModel).EndEditMode();
            base.OnClosed(e);
        }

        private int CountOfViewModelsByName(string name)
        {
            // Counts the main view model's task sets that share the given name; Validate compares
            // this count against its threshold.
            return ViewModel.MainViewModel.GetTaskSetViewModelsByName(name).Count;
        }

        /// <summary>
        /// Checks the sections in a fixed order and stops at the first failure. On failure it
        /// selects the tab, and scrolls to the section, that needs attention. Note that the silent
        /// argument is not used: each section is validated non-silently.
        /// </summary>
        public bool Validate(bool silent = false)
        {
            int maxNotificationCountForNotSaving;

            // Creating a copy allows up to two task sets with the same name before renaming, while
            // other cases allow one. For example, with three matches on a copy, or two in other
            // cases, the name is changed.
            if (IsCreation)
            {
                if (IsCopy)
                {
                    maxNotificationCountForNotSaving = 3;
                }
                else
                {
                    maxNotificationCountForNotSaving = 2;
                }
            }
            else
            {
                maxNotificationCountForNotSaving = 2;
            }

            if (!_skipNameUniquenessCheck)
            {
                int iterations = 0;
                // Renames through StringUtils.GetNextName until the count drops below the
                // threshold. The post-increment cap stops it after at most 300 renames, even if
                // names keep colliding.
                while (CountOfViewModelsByName(ViewModel.Name) >= maxNotificationCountForNotSaving && iterations++ < 300)
                {
                    TextBoxTaskName.Text = ViewModel.Name = StringUtils.GetNextName(ViewModel.Name);
                }
            }

            // Nothing is/would be created
            if (ViewModel.LocalHistoryViewModel == null || !ViewModel.LocalHistoryViewModel.IsTurnedOn)
            {
                // Every action is either absent or off, so the task set would do nothing. It is
                // rejected with an error, and the Actions tab is shown.
                if (ViewModel.InternetHistoryViewModel == null || !ViewModel.InternetHistoryViewModel.IsTurnedOn)
                {
                    if (ViewModel.DeleteWithWipingViewModel == null || !ViewModel.DeleteWithWipingViewModel.IsTurnedOn)
                    {
                        if (ViewModel.WipeFreeSpaceViewModel == null || !ViewModel.WipeFreeSpaceViewModel.IsTurnedOn)
                        {
                            MessageBox.Show(string.Format(DisplayString.ErrorEmptyTaskSet, DisplayString.EntityNames.TaskSet, DisplayString.EntityNames.Task), MessageBoxImage.Error);
                            TabItemTasks.IsSelected = true;
                            return false;
                        }
                    }
                }
            }

            // History sections sit at the top of the Actions tab, so their failures scroll up; the
            // deletion and free-space sections below them scroll down.
            if (ViewModel.LocalHistoryViewModel != null && ViewModel.LocalHistoryViewModel.IsTurnedOn)
            {
                if (!LocalHistory.Validate(false))
                {
                    TabItemTasks.IsSelected = true;
                    ScrollViewerTasks.ScrollToTop();
                    return false;
                }
            }

            if (ViewModel.InternetHistoryViewModel != null && ViewModel.InternetHistoryViewModel.IsTurnedOn)
            {
                if (!InternetHistory.Validate(false))
                {
                    TabItemTasks.IsSelected = true;
                    ScrollViewerTasks.ScrollToTop();
                    return false;
                }
            }

            if (ViewModel.DeleteWithWipingViewModel != null && ViewModel.DeleteWithWipingViewModel.IsTurnedOn)
            {
                if (!DeleteWithWiping.Validate(false))
                {
                    TabItemTasks.IsSelected = true;
                    ScrollViewerTasks.ScrollToBottom();
                    return false;
                }
            }

            if (ViewModel.WipeFreeSpaceViewModel != null && ViewModel.WipeFreeSpaceViewModel.IsTurnedOn)
            {
                if (!WipeFreeSpace.Validate(false))
                {
                    TabItemTasks.IsSelected = true;
                    ScrollViewerTasks.ScrollToBottom();
                    return false;
                }
            }

            if (ViewModel.OptionsViewModel != null)
            {
                if (!WipingOptions.Validate(false))
                {
                    TabItemWipingOptions.IsSelected = true;
                    return false;
                }
            }

            if (ViewModel.ScheduleViewModel != null)
            {
                if (!Schedule.Validate(false))
                {
                    // A failed schedule marks the next execution time as not valid and refreshes
                    // its display text before showing the Schedule tab.
                    ViewModel.NextExecutionTime = DateTimeUtils.DateTimeNotValid;
                    ViewModel.RaisePropertyChanged("NextExecutionTimeDisplay");
                    TabItemSchedule.IsSelected = true;
                    return false;
                }
            }

            return true;
        }

        private void DataBindToSource()
        {
            // Copies the typed name into the view model; this runs only after validation, because
            // Validate may itself have rewritten the text box.
            ViewModel.Name = TextBoxTaskName.Text;
        }

        /// <summary>
        /// Builds a default name from the enabled actions, and expects all four action view models
        /// to exist. A single action gives that action's name. Local plus internet history with no
        /// deletion gives the history name. Any other mix, or no action at all, gives the generic
        /// task name.
        /// </summary>
        private string CreateName()
        {
            string oneActionName = string.Empty;
            int totalActionCount = 0;
            int totalHistoryCount = 0;
            int totalDeleteCount = 0;

            if (ViewModel.LocalHistoryViewModel.IsTurnedOn)
            {
                ++totalActionCount;
                ++totalHistoryCount;
                oneActionName = DisplayString.WipeLocalHistory;
            }

            if (ViewModel.InternetHistoryViewModel.IsTurnedOn)
            {
                ++totalActionCount;
                ++totalHistoryCount;
                oneActionName = DisplayString.WipeInternetHistory;
            }

            if (ViewModel.DeleteWithWipingViewModel.IsTurnedOn)
            {
                ++totalActionCount;
                ++totalDeleteCount;
                oneActionName = DisplayString.DeleteWithWiping;
            }

            if (ViewModel.WipeFreeSpaceViewModel.IsTurnedOn)
            {
                ++totalActionCount;
                ++totalDeleteCount;
                oneActionName = DisplayString.WipeFreeSpace;
            }

            if (totalActionCount > 1)
            {
                // For example, with local and internet history on, totalHistoryCount is 2 and
                // totalDeleteCount is 0, so the result is WipeHistory. Adding free-space wiping
                // makes totalDeleteCount 1 and gives WipingTask.
                if (totalHistoryCount > 1 && totalDeleteCount <= 0)
                {
                    return DisplayString.WipeHistory;
                }

                return DisplayString.WipingTask;
            }
            else if (totalActionCount == 0)
            {
                return DisplayString.WipingTask;
            }

            return oneActionName;
        }

        /// <summary>
        /// Validates the entered info and provides it in the <see cref="ViewModel"/>.
        /// </summary>
        /// <returns><c>true</c> if the info is valid; <c>false</c> - otherwise.</returns>
        private bool Save()
        {
            // An empty name is replaced by one derived from the enabled actions before validation,
            // so the uniqueness check runs on that name.
            if (string.IsNullOrEmpty(TextBoxTaskName.Text))
            {
                TextBoxTaskName.Text = ViewModel.Name = CreateName();
                ViewModel.RaisePropertyChanged("Name");
            }

            if (!Validate(false))
            {
                return false;
            }

            // The steps after validation only run for valid input: commit the name, refresh the
            // schedule's DateTime binding, and assign the log file.
            DataBindToSource();

            ViewModel.ScheduleViewModel.RaisePropertyChanged("DateTime");
            ViewModel.OptionsViewModel.AssignLogFile();

            // To prevent lost of the selected algorithm after inappropriate validation
            if (ViewModel.OptionsViewModel.SelectedWipingSchemeName == null)
            {
                ViewModel.OptionsViewModel.SelectedWipingSchemeName = "One random pass";
            }

            // Wraps the saved options in a new TaskSetOptionsViewModel and stores it in Recent.
            TaskSetOptionsViewModel taskSetOptionsViewModel = new TaskSetOptionsViewModel((TaskSetOptions)ViewModel.OptionsViewModel, null);
            Recent.TaskSetOptionsViewModel = taskSetOptionsViewModel;

            return true;
        }

        /// <summary>
        /// Saves the entered information.
        /// </summary>
        /// <param name="sender">The object that triggered the event.</param>
        /// <param name="e">Information about the event.</param>
        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            // When the SSD warning is enabled and some SSD drives in the task are not covered by
            // free-space wiping, the user must confirm before saving.
            if (MainViewModel.AppSettingsViewModel.ShowSsdWarning)
            {
                IList<VolumeViewModel> drives = ViewModel.SsdDrivesNotFreeSpaceWiped;
                if (drives.Count > 0)
                {
                    string driveNames = string.Empty;
                    foreach (VolumeViewModel drive in drives)
                    {
                        driveNames += "(" + drive.MountPoint;
                        driveNames += "), ";
                    }

                    // Removes the trailing separator: drives X and Y build "(X), (Y), ", which
                    // becomes "(X), (Y)".
                    driveNames = driveNames.Substring(0, driveNames.Length - 2);

                    WindowWarningSsd warningSsd = new WindowWarningSsd(driveNames, String.Format(DisplayString.WarningSsdDetected3, driveNames, DisplayString.WipeFreeSpace));
                    var result = warningSsd.ShowDialog();
                    // Closing the warning or cancelling it returns a null or false result, and
                    // this click then does nothing.
                    if (result == null || result.Value == false)
                    {
                        return;
                    }
                }
            }

            if (Save())
            {
                if (_mainWindow != null)
                {
                    if (ViewModel.ScheduleViewModel.IsAsap)
                    {
                        // For an ASAP task, scrolls the main window's task list to the top. It
                        // does this by assuming that the list's first visual child holds a
                        // ScrollViewer as its own first child; if the cast fails, nothing is
                        // scrolled.
                        ScrollViewer scrollViewer = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(_mainWindow.ListViewTaskSets, 0), 0) as ScrollViewer;
                        if (scrollViewer != null)
                        {
                            scrollViewer.ScrollToVerticalOffset(0);
                        }
                    }
                }

                // Setting DialogResult gives the caller of ShowDialog a true result.
                DialogResult = true;
                this.Close();
            }
        }

        private void MetroWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter validates the task, copies the name and closes with a true result, without
            // going through Save.
            if (e.Key == Key.Return)
            {
                if (!Validate(false))
                {
                    return;
                }

                DataBindToSource();

                DialogResult = true;
                this.Close();
            }
        }

        private void TextBoxTaskName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Keeps the view model's name in step with each keystroke.
            ViewModel.Name = TextBoxTaskName.Text;
            ViewModel.RaisePropertyChanged("Name");

            if (IsCreation)
            {
                try
                {
                    // For a new task, the log file follows the name as it is typed; if assigning
                    // it throws, the log-view state is left as it was.
                    ViewModel.OptionsViewModel.AssignLogFile();
                }
                catch
                {
                    // Very unlikely
                    return;
                }
            }

            // Viewing the log needs both a task name and a configured logs location.
            if (string.IsNullOrEmpty(ViewModel.Name) || string.IsNullOrEmpty(MainViewModel.AppSettingsViewModel.LogsLocation))
            {
                ViewModel.OptionsViewModel.IsViewLogEnabled = false;
            }
            else
            {
                ViewModel.OptionsViewModel.IsViewLogEnabled = true;
            }

            ViewModel.OptionsViewModel.RaisePropertyChanged("IsViewLogEnabled");
        }

        private void TabItemTasks_Selected(object sender, RoutedEventArgs e)
        {
            // Refreshes the estimated-time displays of all four actions whenever the Actions tab
            // is shown.
            ViewModel.LocalHistoryViewModel.RaisePropertyChanged("EstimatedTimeDisplay");
            ViewModel.LocalHistoryViewModel.RaisePropertyChanged("IsEstimatedTimeShown");

            ViewModel.InternetHistoryViewModel.RaisePropertyChanged("EstimatedTimeDisplay");
            ViewModel.InternetHistoryViewModel.RaisePropertyChanged("IsEstimatedTimeShown");

            ViewModel.DeleteWithWipingViewModel.RaisePropertyChanged("EstimatedTimeDisplay");
            ViewModel.DeleteWithWipingViewModel.RaisePropertyChanged("IsEstimatedTimeShown");

            ViewModel.WipeFreeSpaceViewModel.RaisePropertyChanged("EstimatedTimeDisplay");
            ViewModel.WipeFreeSpaceViewModel.RaisePropertyChanged("IsEstimatedTimeShown");
        }

        private void TabItemSchedule_Selected(object sender, RoutedEventArgs e)
        {
            // Validates silently so that the schedule state is refreshed when the tab opens.
            Schedule.Validate(true);
        }

        private void TabItemWipingOptions_Selected(object sender, RoutedEventArgs e)
        {
            if (IsCreation)
            {
                // For a new task, each time this tab is selected, WriteLog is reset to the
                // application's default.
                ViewModel.OptionsViewModel.WriteLog = MainViewModel.AppSettingsViewModel.WriteLogFilesByDefault;
                ViewModel.OptionsViewModel.RaisePropertyChanged("WriteLog");
            }
        }

        private void TextBoxTaskName_TextInput(object sender, TextCompositionEventArgs e)
        {
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            string taskSetName = null;

            // If the user has not modified the task set, the newly generated 
            // default name is not valid - the original one must be shown
            if(ViewModel.IsUserModified)
            {
                taskSetName = ViewModel.OriginalName;
            }
            else
            {
                taskSetName = ViewModel.Name;
            }

            // The question defaults to No; any answer other than No saves. The window closes
            // whatever the answer.
            if (System.Windows.MessageBox.Show(string.Format(DisplayString.QuestionSaveEntity, DisplayString.EntityNames.TaskSet, taskSetName),
                DisplayString.NotLocalize_BCWipe, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.No)
            {
                // If Save fails validation, the dialog result is false and the window still
                // closes.
                DialogResult = Save();
            }

            this.Close();
        }
    }
}
