/*
 * Keeps a single instance per mutex name, picks the start-up window from the command line and
 * turns late start-up failures into message boxes. The constructor tries the named mutex; if
 * another process owns it, that process's main window is brought forward and this one is told to
 * shut down. Application_Startup either runs the setup test and exits, opens the transparent
 * wiping properties window, or waits for MainViewModel.LocalSettingsReceived before creating
 * MainWindow. OnActivated re-checks the manual-run flags and shows any errors queued through
 * ScheduleErrorShowingForActivated, after which the process exits. Unhandled dispatcher exceptions
 * are shown, logged and end the application.
 */
using Jalsalio.UI.BCWipeGUI.View;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.Windows;
using GalaSoft.MvvmLight.Ioc;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Jalsalio.UI.BCWipeGUI
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Name of the mutex that marks the running instance; a second process that cannot acquire
        /// it hands off to the first.
        /// </summary>
        private const string MUTEXNAME = "FirstInstance";
        /// <summary>
        /// Set at the end of OnActivated, including the pass that has just started showing queued
        /// errors.
        /// </summary>
        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Matched against upper-cased arguments, so any letter case works.
        /// </summary>
        private const string CmdLineArgSetupTest = "-setupTest";
        private const string RegistryKeyDotnetVersionInstalled = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\";
        /// <summary>
        /// Lowest integer "Release" value under the registry key that lets the setup test pass; the
        /// comparison is &gt;=.
        /// </summary>
        private const int AffordableDotnetReleaseVersion = 394254;
        /// <summary>
        /// Process exit code used only when the setup test passes; every other outcome exits with
        /// 0.
        /// </summary>
        private const int SetupTestPassedExitCode = 48128;
        private const int SetupTestFailedExitCode = 0;
        /// <summary>
        /// Public and matched after upper-casing, so "transparentwipingproperties" also selects the
        /// properties window.
        /// </summary>
        public const string CmdLineArgTwProperties = "TransparentWipingProperties";

        /// <summary>
        /// An argument such as "window:tw" is upper-cased, the prefix is cut off and the rest is
        /// compared with WindowTw or WindowSfe.
        /// </summary>
        public const string WindowPrefix = "WINDOW:";
        public const string WindowTw = "TW";
        public const string WindowSfe = "SFE";

        /// <summary>
        /// Assigned in Application_Startup on both non-test paths; ShowNewMainWindow depends on it
        /// being set.
        /// </summary>
        private MainViewModel _viewModel { get; set; }
        /// <summary>
        /// Created as initially owned, so this process holds the mutex unless another process
        /// already does.
        /// </summary>
        readonly Mutex _mutex = new Mutex(true, MUTEXNAME);
        /// <summary>
        /// Errors collected before activation; the list is locked both when adding and while the
        /// background task walks it.
        /// </summary>
        IList<string> _errorsScheduledForActivated;

        public App()
        {
            // Zero timeout makes the check immediate; false means another process owns the mutex.
            if (!_mutex.WaitOne(TimeSpan.Zero))
            {
                Jalsalio.UI.Windows.WindowUtils.ShowProcessMainWindow(Process.GetCurrentProcess().ProcessName);
                // Shutdown does not return early, so the rest of the constructor still runs.
                Shutdown();
            }
            _errorsScheduledForActivated = new List<string>();
            DispatcherUnhandledException += App_DispatcherUnhandledException;
        }

        protected override void OnActivated(EventArgs e)
        {
            // Flags are re-read on every activation, not just the first, so a change in the
            // registry takes effect at the next activation.
            var viewModel = SimpleIoc.Default.GetInstance<MainViewModel>();
            viewModel.ReadRegistryJcmFlags();
            var displayString = SimpleIoc.Default.GetInstance<DisplayString>();
            // When manual runs are blocked, the main window is hidden before the warning so only
            // the message box is visible, then shutdown is requested.
            if (viewModel.IsClientManualRunPrevented)
            {
                Application.Current.MainWindow.Hide();
                UI.BCWipeGUI.View.MessageBox.Show(displayString.WarningBCWipeIsManagedByYourSystemAdmin, MessageBoxImage.Error);
                Application.Current.Shutdown();
            }

            base.OnActivated(e);

            var log = Logger.Instance;

            // Errors are shown one after another on a background task, and the process then ends
            // whatever the user clicks.
            if (_errorsScheduledForActivated.Count > 0)
            {
                new System.Threading.Tasks.Task(() =>
                {
                    // Holding the lock during enumeration keeps ScheduleErrorShowingForActivated
                    // from changing the list mid-loop.
                    lock (_errorsScheduledForActivated)
                    {
                        try
                        {
                            foreach (var error in _errorsScheduledForActivated)
                            {
                                System.Windows.MessageBox.Show(error, "BCWipe", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                        catch { /*it is not Ok but let it go for now, since it just emergency show, the best is we'll get some info from the log*/}
                    }
                    // Reached even when showing a box threw, because the catch swallows the
                    // exception; the process ends with code 0.
                    Environment.Exit(0);
                }).Start();
            }
            IsInitialized = true;
        }

        /// <summary>
        /// Queued errors surface only at the next activation, and their display ends the process.
        /// </summary>
        public void ScheduleErrorShowingForActivated(string error)
        {
            lock (_errorsScheduledForActivated)
            {
                _errorsScheduledForActivated.Add(error);
            }
        }

        /// <summary>
        /// Order matters: the message box first, then the log, then status-log termination and
        /// shutdown wrapped in Logger.Try so a failure there is logged too.
        /// </summary>
        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            View.MessageBox.Show(string.Format("Unhandled exception was thrown:\n\n{0}", e.Exception), MessageBoxImage.Error);
            Logger.Instance.Log("Unhandled exception was thrown. Exception message generated culture may differ from En-Us:");
            Logger.Instance.Log(e.Exception, true);
            Logger.Instance.Try(() =>
            {
                SimpleIoc.Default.GetInstance<MainViewModel>().TerminateStatusLog();
                Application.Current.Shutdown();
            });
        }

        /// <summary>
        /// Runs once per subscription because it unsubscribes itself first; window creation is
        /// marshalled to the dispatcher thread, where WPF windows must be created.
        /// </summary>
        private void ShowNewMainWindow()
        {
            _viewModel.LocalSettingsReceived -= ShowNewMainWindow;
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                this.MainWindow = new Jalsalio.UI.BCWipeGUI.View.MainWindow();
                this.MainWindow.Show();
            }));
        }

        // Application entry point - use argument passing for starting screen
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Upper-cased copy used for all later matching, e.g. "-SetupTest" becomes "-SETUPTEST"
            // and matches CmdLineArgSetupTest.
            IList<string> arguments = new List<string>();
            foreach (string arg in e.Args)
            {
                arguments.Add(arg.ToUpper());
            }

            if (e.Args != null && e.Args.Length != 0 && arguments.Contains(CmdLineArgSetupTest.ToUpper()))
            {
                Logger.Instance.Try(() =>
                {
                    // The 32-bit registry view is opened explicitly, so the same key is read
                    // whatever the process bitness.
                    using (Microsoft.Win32.RegistryKey localMachine32 = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32))
                    {
                        using (Microsoft.Win32.RegistryKey ndpKey = localMachine32.OpenSubKey(RegistryKeyDotnetVersionInstalled))
                        {
                            if (ndpKey != null)
                            {
                                object o = ndpKey.GetValue("Release");
                                if (o != null)
                                {
                                    // Only a value stored as an int can pass; any other type falls
                                    // through to the exit with 0.
                                    switch (o)
                                    {
                                        case int i:
                                            if (i >= AffordableDotnetReleaseVersion)
                                            {
                                                Environment.Exit(SetupTestPassedExitCode);
                                            }
                                            break;
                                        default:
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }, (ex) =>
                {
                    // Registry security or I/O failures are reported to the user; the handler
                    // returns true and execution continues to the exit below.
                    System.Windows.MessageBox.Show("Failed to check environment compatibility for setup due to security or I/O error.", "BCWipe", MessageBoxButton.OK, MessageBoxImage.Error);
                    return true;
                });
                // The setup test always ends the process here unless it already exited with the
                // pass code.
                Environment.Exit(0);
                return;
            }

            // The locator registers the view models with SimpleIoc when it is created, and
            // resources are created on first use.
            FindResource("Locator");

            // Properties-window path: no LocalSettingsReceived subscription and no license
            // display, only localisation.
            if (e.Args != null && e.Args.Length != 0 && arguments.Contains(CmdLineArgTwProperties.ToUpper()))
            {
                _viewModel = SimpleIoc.Default.GetInstance<MainViewModel>();

                _viewModel.ApplyCurrentLocalization();

                Application.Current.MainWindow = new View.WindowTransparentWipingProperties();
                _viewModel.StartupWindow = StartupWindow.TransparentWipingProperties;
                Application.Current.MainWindow.Show();
                this.MainWindow.Show();

                return;
            }

            // Default path: MainWindow is not created here but when LocalSettingsReceived fires
            // and ShowNewMainWindow runs.
            _viewModel = SimpleIoc.Default.GetInstance<MainViewModel>();

            _viewModel.LocalSettingsReceived += ShowNewMainWindow;

            _viewModel.ApplyCurrentLocalization();

            _viewModel.InitializeLicenseDisplay();

            // Only the first argument with the WINDOW: prefix counts, e.g. "window:sfe" selects
            // SwapFileEncryptionFlyout; an unknown value still sets the flag, so later WINDOW:
            // arguments are ignored.
            bool foundAppearanceArg = false;
            foreach (string argument in arguments)
            {
                if (!foundAppearanceArg && argument.ToUpper().StartsWith(WindowPrefix.ToUpper()))
                {
                    switch (argument.Substring(WindowPrefix.Length).ToUpper())
                    {
                        case WindowTw:
                            _viewModel.StartupWindow = StartupWindow.TransparentWipingFlyout;
                            break;
                        case WindowSfe:
                            _viewModel.StartupWindow = StartupWindow.SwapFileEncryptionFlyout;
                            break;
                        default:
                            break;
                    }
                    foundAppearanceArg = true;
                }
            }
        }
    }
}
