/*
 * Serves as the base window for the shortcut dialogs and binds a TaskSetViewModel as its
 * DataContext. The main constructor pulls DisplayString, Recent and MainViewModel from SimpleIoc
 * and remembers the main view model's selected task set, which OnClosed puts back. Subclasses
 * build new task sets through CreateShortcutTaskSetViewModel, whose defaults come from the two
 * Initialize methods. They call the base Start or OpenAdvancedWindow first, and those only run the
 * management check.
 */
using System;
using System.Windows.Controls;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.BCWipeGUI.ViewModel.History;
using Jalsalio.UI.BCWipeGUI.ViewModel.Task;
using Jalsalio.UI.BCWipeGUI.ViewModel.Volume;
using MahApps.Metro.Controls;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.Windows;

namespace Jalsalio.UI.BCWipeGUI.View.Shortcuts
{
    public class WindowShortcut : MetroWindow
    {
        public DisplayString DisplayString { get; protected set; }

        public Recent Recent { get; protected set; }

        protected MainWindow _mainWindow;

        public MainViewModel MainViewModel { get; set; }

        /// <summary>
        /// Null whenever DataContext holds something other than a TaskSetViewModel.
        /// </summary>
        public TaskSetViewModel ViewModel { get { return DataContext as TaskSetViewModel; } }

        private TaskSetViewModel _oldSelectedTaskSetViewModel;

        public virtual string TooltipButtonAdvanced { get { return DisplayString.TooltipTaskAdvanced; } }

        public virtual string TooltipButtonStart { get { return DisplayString.TooltipSaveAndStartTask; } }

        public virtual string TooltipButtonCancel { get { return DisplayString.TooltipCancel; } }

        public WindowShortcut()
        {
            
        }

        public WindowShortcut(TaskSetViewModel viewModel, MainWindow mainWindow)
        {
            DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();
            Recent = SimpleIoc.Default.GetInstance<Recent>();

            _mainWindow = mainWindow;

            MainViewModel = SimpleIoc.Default.GetInstance<MainViewModel>();
            // Captured here and restored in OnClosed, whatever selection changes happen while this
            // window is open.
            _oldSelectedTaskSetViewModel = MainViewModel.SelectedTaskSetViewModel;
            
            DataContext = viewModel;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            MainViewModel.SelectedTaskSetViewModel = _oldSelectedTaskSetViewModel;
        }

        /// <summary>
        /// Builds a set that runs as soon as possible, is flagged as a shortcut and displayed, and
        /// carries DisplayString.TaskBeingAdded as its original name. The schedule hook runs before
        /// the options hook, and both may be overridden.
        /// </summary>
        protected virtual TaskSetViewModel CreateShortcutTaskSetViewModel(string name)
        {
            var taskSetViewModel = TaskSetUtils.CreateTaskSetViewModel();
            taskSetViewModel.Name = name;
            taskSetViewModel.OriginalName = DisplayString.TaskBeingAdded;
            taskSetViewModel.IsShortcut = true;
            taskSetViewModel.IsDisplayed = true;
            InitializeScheduleViewModel(taskSetViewModel);
            InitializeOptionsViewModel(taskSetViewModel);

            return taskSetViewModel;
        }

        protected virtual void InitializeScheduleViewModel(TaskSetViewModel taskSetViewModel)
        {
            taskSetViewModel.ScheduleViewModel.IsAsap = true;
        }

        protected virtual void InitializeOptionsViewModel(TaskSetViewModel taskSetViewModel)
        {
            taskSetViewModel.OptionsViewModel.WipeNtfsMftRecords = true;
            taskSetViewModel.OptionsViewModel.WipeNtfsTransactionLogFile = true;
            taskSetViewModel.OptionsViewModel.WriteLog = MainViewModel.AppSettingsViewModel.WriteLogFilesByDefault;

            // A log path remembered in Recent wins; otherwise AssignLogFile picks one.
            if (!string.IsNullOrEmpty(Recent.TaskSetLogFilePath))
            {
                taskSetViewModel.OptionsViewModel.LogFilePath = Recent.TaskSetLogFilePath;
            }
            else
            {
                taskSetViewModel.OptionsViewModel.AssignLogFile();
            }

            // Raised last so the estimate reflects the options set above.
            taskSetViewModel.RaisePropertyChanged("EstimatedTimeDisplay");
        }

        protected virtual bool OpenAdvancedWindow()
        {
            return CheckIsClientManualRunPrevented();
        }

        protected virtual void UpdateEstimatedTime()
        {
            
        }

        protected virtual bool Start()
        {
            return CheckIsClientManualRunPrevented();
        }

        /// <summary>
        /// Shows an error and returns false only when the app is managed, the registry key exists
        /// and the re-read flags prevent manual runs. In every other case it returns true. The
        /// flags are read again on each call, so a registry change takes effect at the next click.
        /// </summary>
        protected bool CheckIsClientManualRunPrevented()
        {
            if (MainViewModel.IsJcmManagedAndRegistryKeyExisting)
            {
                MainViewModel.ReadRegistryJcmFlags();

                if (MainViewModel.IsClientManualRunPrevented)
                {
                    MessageBox.Show(DisplayString.ErrorLocalUserWipingPreventedJcm, System.Windows.MessageBoxImage.Error);
                    return false;
                }
            }

            return true;
        }
    }
}
