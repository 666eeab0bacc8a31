/*
 * Main window of the privacy guard, bound to a MainViewModel through DataContext. The constructor
 * subscribes to the view model's events and queues a first privacy-state read. It also starts a
 * repeating 8-second timer, which queues further reads on the dispatcher unless the model's data
 * lock is held. Toggle and reset handlers do nothing until the first render clears
 * _isInitInProgress. Category headers act as an accordion that scrolls the selected header into
 * view. The IMainView members marshal dialogs onto the UI thread so worker threads can call them.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model;
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.ViewModel;
using Jalsalio.UI.BCWipe.Shared.Utils;
using Jalsalio.UI.MVVM.View;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.PrivacyGuardGui.ViewModel;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows;
using MahApps.Metro.Controls;
using Timer = System.Timers.Timer;
using MessageBox = Jalsalio.UI.UserControls.MessageBox;

namespace Jalsalio.UI.PrivacyGuardGui.View
{
    /// <summary>
    ///     Interaction logic for the main windows
    /// </summary>
    public partial class WindowPrivacyGuard : MetroWindow, IMainView
    {
        //-----------------------------------------------------
        #region MEMBER VARIABLES
        //-----------------------------------------------------


        //---------------------------------
        // CONSTANTS
        //---------------------------------
        #region CONSTANTS
        private const int RefreshStateTimeoutMs = 8000;
        /// <summary>
        /// Scroll offsets count every category before the target as exactly this tall, on top of
        /// the preset grid's height.
        /// </summary>
        public const double CategoryHeaderHeight = 48;
        //-----------------------------------------------------
        #endregion CONSTANTS
        //---------------------------------

        //---------------------------------
        // VARIABLES
        //---------------------------------
        #region VARIABLES
        private Timer _privacyGuardStatsRefreshTimer;

        /// <summary>
        /// Stays true until OnRender first runs, so toggle events raised while the window is built
        /// from XAML and bindings are ignored.
        /// </summary>
        private bool _isInitInProgress { get; set; } = true;

        public DisplayStringPrivacyGuard2 DisplayString { get; } = new DisplayStringPrivacyGuard2();

        //-----------------------------------------------------
        #endregion VARIABLES
        //---------------------------------

        #endregion MEMBER VARIABLES
        //-----------------------------------------------------


        //-----------------------------------------------------
        #region PROPERTIES
        //-----------------------------------------------------

        //---------------------------------
        // PUBLIC
        //---------------------------------
        #region PUBLIC

        public MainViewModel ViewModel
        {
            // Dispatcher.Invoke runs synchronously on the UI thread, so this getter can be used
            // from the timer's pool thread, which may not touch DataContext directly. The result
            // is null when DataContext is not a MainViewModel.
            get
            {
                MainViewModel model = null;
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action) delegate
                {
                    model = Logger.Instance.Try(() => DataContext) as MainViewModel;
                });
                return model;
            }
        }

        #endregion PUBLIC
        //---------------------------------


        //---------------------------------
        // PRIVATE
        //---------------------------------
        #region PRIVATE

        private bool IsModelLockedInThread => Monitor.IsEntered(ViewModel?.Model.DalLock);

        #endregion PRIVATE
        //---------------------------------

        //-----------------------------------------------------
        #endregion PROPERTIES
        //-----------------------------------------------------


        // ----------------------------------------------------
        #region PUBLIC METHODS
        // ----------------------------------------------------

        //=========================================
        #region ENGINE
        //=========================================

        //---------------------------------
        /// <summary>
        /// Constructor
        /// </summary>
        //---------------------------------
        public WindowPrivacyGuard()
        {
            // InitializeComponent must run first, because ViewModel reads DataContext and the
            // toggle handlers depend on named elements.
            InitializeComponent();
            // The view model's messages and view changes reach the user through this window.
            ViewModel.ViewActionNeeded += ViewModel_ViewActionNeeded;
            ViewModel.ViewChanging += ViewModel_ViewChanging;
            if (ViewModel.PrivacyStateViewModel != null)
            {
                // Silent mode is switched off before subscribing, so the toggle handlers act on
                // user changes from the start.
                ViewModel.PrivacyStateViewModel.RaisePropertiesSilentModeOn = false;
                ViewModel.PrivacyStateViewModel.PropertyChanged += PrivacyStateViewModel_PropertyChanged;
            }

            // A System.Timers.Timer raises Elapsed on a thread-pool thread and, with the default
            // AutoReset, repeats every 8000 ms until stopped.
            _privacyGuardStatsRefreshTimer = new Timer(RefreshStateTimeoutMs);
            _privacyGuardStatsRefreshTimer.Elapsed += _privacyGuardStatsRefreshTimer_Elapsed;
            _privacyGuardStatsRefreshTimer.Enabled = true;
            // The first read is queued on the dispatcher rather than waiting one full timer
            // period. It runs after the constructor returns.
            Application.Current?.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                    (Action) (() => { ViewModel.RequestPrivacyState(); }));
        }

        //---------------------------------
        /// <summary>
        /// Called after loading all UI components
        /// </summary>
        //---------------------------------
        [Obsolete("Implement locks outside of ApplyOriginalFully()")]
        private void TheWindowPrivacyGuard_Loaded(object sender, RoutedEventArgs e)
        {
            // Under the RestoreOriginal startup mode the window only restores the saved original
            // state and then shuts the application down. Shutdown happens whether the restore
            // succeeded, found no saved file, or failed.
            if ((Application.Current as App).BehaviourAtStartup == App.StartupBehaviour.RestoreOriginal)
            {
                try
                {
                    ViewModel.ApplyOriginalFully();
                }
                catch (FileNotFoundException ex) //No saved original privacy state - wont restore
                {
                    Logger.Instance.Log("No saved original privacy state found");
                    Logger.Instance.Log(ex);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Log("Error restoring original privacy state settings");
                    Logger.Instance.Log(ex);
                }
                Application.Current.Shutdown();
                Thread.Sleep(100);
            }
        }


        #endregion ENGINE
        //=========================================


        //=========================================
        #region CALLBACKS
        //=========================================

        //---------------------------------
        /// <summary>
        /// Timer callback
        /// </summary>
        //---------------------------------
        private void _privacyGuardStatsRefreshTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Runs on a pool thread. Each access to ViewModel is itself a blocking call onto the
            // UI thread.
            if (ViewModel == null)
            {
                return;
            }
            // A tick is skipped when the model reports its data lock taken or this thread holds
            // it. The next attempt comes one period later, 8 s.
            if (ViewModel.IsModelDalLocked || IsModelLockedInThread)
            {
                return;
            }

            // The read is queued on the UI thread and not awaited, so the timer thread returns at
            // once.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action) delegate
            {
                ViewModel.RequestPrivacyState();
            }); 
        }

        //---------------------------------
        /// <summary>
        /// Generic rendering callback
        /// </summary>
        //---------------------------------
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Every render sets the flag to false, but only the first one changes anything.
            _isInitInProgress = false;
        }

        //---------------------------------
        /// <summary>
        /// Callback for view model event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        //---------------------------------
        private void PrivacyStateViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The categories are a plain list filled in place when the state is read (on a worker
            // thread), so the list shown is refreshed when the view model says it changed.
            if (e.PropertyName == nameof(PrivacyStateViewModel.Categories))
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action) (() => ItemsControlCategories.Items.Refresh()));
            }
        }
        //=========================================


        //----------------------------------------------------
        /// <summary>
        /// Scroll to category control
        /// </summary>
        //----------------------------------------------------
        public void ScrollToCategoryControl(int categoryIndex)
        {
            // For example, a preset grid 200 high and categoryIndex 3 give an offset of 200 + 3 ×
            // 48 = 344.
            ScrollViewerMain.ScrollToVerticalOffset(GridPresets.ActualHeight + (categoryIndex * CategoryHeaderHeight));
        }

        //---------------------------------
        /// <summary>
        /// Callback for jalsalio recommended toggle
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        //---------------------------------
        private void ToggleSwitchJalsalioRecommended_Toggled(object sender, RoutedEventArgs e)
        {
            // Only a switch to on applies the preset. Turning it off, or a change made while
            // silent mode is on, runs nothing.
            if (_isInitInProgress)
            {
                return;
            }

            if (ToggleSwitchJalsalioRecommended.IsOn &&
                !ViewModel.PrivacyStateViewModel.RaisePropertiesSilentModeOn)
            {
                ViewModel.CommandApplyJalsalioRecommended.Execute(null);
            }
        }

        //---------------------------------
        /// <summary>
        /// Callback for full privacy toggle
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        //---------------------------------
        private void ToggleSwitchFullPrivacy_Toggled(object sender, RoutedEventArgs e)
        {
            // Same rules as the recommended toggle: ignored before the first render, while silent
            // mode is on, or when switched off.
            if (_isInitInProgress)
            {
                return;
            }

            if (ToggleSwitchFullPrivacy.IsOn && !ViewModel.PrivacyStateViewModel.RaisePropertiesSilentModeOn)
            {
                ViewModel.CommandApplyFullPrivacy.Execute(null);
            }
        }

        //---------------------------------
        /// <summary>
        /// Callback for mouse entering Jalsalio recommended toggle
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        //---------------------------------
        private void ToggleSwitchJalsalioRecommended_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        //---------------------------------
        /// <summary>
        /// Callback for mouse leaving jalsalio recommended toggle
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        //---------------------------------
        private void ToggleSwitchJalsalioRecommended_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void ToggleSwitchFullPrivacy_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        //---------------------------------
        /// <summary>
        /// Callback for mouse leaving full privacy toggle
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        //---------------------------------
        private void ToggleSwitchFullPrivacy_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        //---------------------------------
        /// <summary>
        /// Refresh button clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        //---------------------------------
        private void ButtonRefresh_Click(object sender, RoutedEventArgs e)
        {
            // The read is queued rather than run inline, so the click handler returns before the
            // state is requested.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                (Action) (() => { ViewModel.RequestPrivacyState(); }));
        }

        private void ButtonCategoryHeader_Click(object sender, RoutedEventArgs e)
        {
            // Each category is selected only if it is the clicked one and was not already
            // selected. Clicking an open category therefore leaves none selected, and clicking
            // another one moves the selection.
            CategoryViewModel clickedViewModel = (sender as Button).DataContext as CategoryViewModel;
            foreach (CategoryViewModel viewModel in ViewModel.PrivacyStateViewModel.Categories)
            {
                viewModel.Select(viewModel.Id == clickedViewModel.Id && !viewModel.IsSelected);
                // The change notification is raised for every category so that all headers update,
                // including the one just deselected.
                viewModel.RaisePropertyChanged("IsSelected");
            }

            // IsSelected is read after the loop, so it holds the new state. A newly opened
            // category scrolls to its header; closing one scrolls back to the top.
            if (clickedViewModel.IsSelected)
            {
                ScrollViewerMain.ScrollToVerticalOffset(GridPresets.ActualHeight +
                                                        clickedViewModel.Index * CategoryHeaderHeight);
                return;
            }

            ScrollViewerMain.ScrollToTop();
        }

        private void ToggleSwitchJalsalioRecommended_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Marking the preview double-click handled stops the bubbling MouseDoubleClick from
            // reaching handlers that do not ask for handled events.
            e.Handled = true;
        }

        private void ToggleSwitchFullPrivacy_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        //---------------------------------
        /// <summary>
        /// Callback for 'Reset' button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        //---------------------------------
        [Obsolete("Implement locks outside of ApplyOriginalFully()")]
        private void ButtonReset_Click(object sender, RoutedEventArgs e)
        {
            // Before the first render a reset click is ignored. After it, any failure is logged
            // and shown to the user rather than thrown.
            if (_isInitInProgress)
            {
                return;
            }

            try
            {
                ViewModel.ApplyOriginalFully(true);
            }
            catch (FileNotFoundException ex) //No saved original privacy state - will save current as original
            {
                Logger.Instance.Log(ex);
                MessageBox.Show("No saved original privacy state found - saved current as original.",
                    MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(ex);
                MessageBox.Show("Error restoring original privacy state settings.", MessageBoxImage.Error);
            }
            finally
            {
                // The finally block always switches silent mode off, so the toggle handlers
                // respond again even when the restore throws.
                ViewModel.PrivacyStateViewModel.RaisePropertiesSilentModeOn = false;
            }
        }

        //---------------------------------
        /// <summary>
        /// Opens 'About' dialog
        /// </summary>
        //---------------------------------
        private void ButtonHelp_Click(object sender, RoutedEventArgs e)
        {
            AboutDialog aboutDialog = new AboutDialog();
            // Setting Owner ties the About dialog to this window. ShowDialog blocks until the
            // dialog closes.
            aboutDialog.Owner = this;
            aboutDialog.ShowDialog();
        }
        #endregion CALLBACKS
        //=========================================

        #endregion PUBLIC METHODS
        //----------------------------------------------------

        #region IMainView

        MainViewModelBase IMainView.MainViewModel => DataContext as MainViewModelBase;

        /// <summary>
        /// The window serves as its own IMainView.
        /// </summary>
        public IMainView MainView => this;

        public ViewVisuals Visuals { get; } = new ViewVisuals();

        /// <summary>
        /// This goes through the ViewModel property, so it is marshalled onto the UI thread like
        /// any other read of the view model.
        /// </summary>
        IViewModel IView.IViewModel => ViewModel;

        public void ApplyCurrentLocalization()
        {
            ViewModel.ApplyCurrentLocalization();
        }

        /// <summary>
        /// Shown on the UI thread: the view model raises its messages from worker threads too.
        /// </summary>
        public void ShowSimpleMessage(ViewMessage message, DialogActions actions = null)
        {
            Dispatcher.Invoke(() => Jalsalio.UI.UserControls.Dialogs.MessageBox.Show(message, actions));
        }

        /// <summary>
        /// Invoke blocks the calling thread until the dialog closes. The answer is handed out
        /// through the captured result and may be null.
        /// </summary>
        public bool? ShowSimpleQuestion(ViewMessage message, DialogActions actions = null)
        {
            bool? result = null;
            Dispatcher.Invoke(() =>
            {
                var questionBox = new Jalsalio.UI.UserControls.Dialogs.QuestionBox(message.Text, message.Caption);
                questionBox.ShowDialog();
                result = questionBox.ValueBool;
            });
            return result;
        }

        /// <summary>
        /// Blocks the caller like ShowSimpleQuestion and returns the box's ValueString after the
        /// dialog closes.
        /// </summary>
        public string ShowSimpleInput(ViewMessage message, DialogActions actions = null, string initialValue = null)
        {
            string result = null;
            Dispatcher.Invoke(() =>
            {
                var inputBox = new Jalsalio.UI.UserControls.Dialogs.InputBox(message, actions, initialValue);
                inputBox.ShowDialog();
                result = inputBox.ValueString;
            });
            return result;
        }

        /// <summary>
        /// The message, if any, is shown before the optional function is called with the event's
        /// argument. Either part may be absent.
        /// </summary>
        public void ViewModel_ViewActionNeeded(ViewActionEventArgs args)
        {
            if (args.Message != null)
            {
                ShowSimpleMessage(args.Message);
            }
            args.Function?.Invoke(args.Argument);
        }

        public void ViewModel_ViewChanging(ViewChangeEventArgs args)
        {
        }

        #endregion

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // F1 opens the help topic. A missing help file is reported to the user and logged. The
            // key is not marked handled in either case.
            if ((e.Key == Key.F1))
            {
                try
                {
                    HelpUtils.ShowHtmlHelp(HelpUtils.HelpFile.PrivacyGuard, HelpUtils.HelpTopic.PrivacyGuard);
                }
                catch (FileNotFoundException)
                {
                    MessageBox.Show(DisplayString.ErrorHelpFileNotFound, MessageBoxImage.Error);
                    Logger.Instance.Log(DisplayString.ErrorHelpFileNotFound + ": " +
                                        HelpUtils.HelpFile.PrivacyGuard);
                }
                return;
            }

            // Home and End scroll the whole window and are marked handled.
            if ((e.Key == Key.Home))
            {
                ScrollViewerMain.ScrollToTop();
                e.Handled = true;
                return;
            }

            if ((e.Key == Key.End))
            {
                ScrollViewerMain.ScrollToBottom();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Arrow keys move 20 units and Page Up/Down move 400 units from the current offset. Every
        /// key handled here is marked handled, so it does not go on to other handlers.
        /// </summary>
        private void StackPanelMain_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.Home))
            {
                ScrollViewerMain.ScrollToTop();
                e.Handled = true;
                return;
            }

            if ((e.Key == Key.End))
            {
                ScrollViewerMain.ScrollToBottom();
                e.Handled = true;
                return;
            }

            if ((e.Key == Key.Up))
            {
                ScrollViewerMain.ScrollToVerticalOffset(ScrollViewerMain.VerticalOffset - 20);
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Down)
            {
                ScrollViewerMain.ScrollToVerticalOffset(ScrollViewerMain.VerticalOffset + 20);
                e.Handled = true;
                return;
            }

            if (e.Key == Key.PageUp)
            {
                ScrollViewerMain.ScrollToVerticalOffset(ScrollViewerMain.VerticalOffset - 400);
                e.Handled = true;
                return;
            }

            if (e.Key == Key.PageDown)
            {
                ScrollViewerMain.ScrollToVerticalOffset(ScrollViewerMain.VerticalOffset + 400);
                e.Handled = true;
            }
        }
    }
}
