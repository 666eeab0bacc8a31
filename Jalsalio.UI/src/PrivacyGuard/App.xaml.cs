/*
 * Starts the single-instance WPF application and keeps it alive only while startup succeeds. Main
 * constructs App, and the constructor hooks assembly-resolve logging and the dispatcher's
 * unhandled-exception handler; if construction throws, a system message box replaces the run.
 * Application_Startup chooses the log folder, reads the command-line switches, resolves
 * MainViewModel from SimpleIoc and shows the main window. Errors queued through
 * ScheduleErrorShowingForActivated wait in a locked list until OnActivated shows them on a task,
 * and then the process ends. On exit the view model's ServiceModel is disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows;
using Jalsalio.UI.Windows.WPF;
using Jalsalio.UI.PrivacyGuard.View;
using Jalsalio.UI.PrivacyGuard.ViewModel;
using GalaSoft.MvvmLight.Ioc;
using MessageBox = System.Windows.MessageBox;

namespace Jalsalio.UI.PrivacyGuard
{
    /// <summary>
    /// This is application entry point, calls Startup method.
    /// </summary>
    public partial class App : SingleInstanceApp
    {
        /// <summary>
        /// DoNothing is the first member, so it is the default value of BehaviourAtStartup; only
        /// the restoreOriginal switch changes it to RestoreOriginal.
        /// </summary>
        public enum StartupBehaviour
        {
            DoNothing,
            RestoreOriginal
        }

        public const string CmdLineSourceBCWipe = "source:bcwipe";
        /// <summary>
        /// Both sides are upper-cased before comparison, so "Shutdown", "shutdown" and "SHUTDOWN"
        /// all match.
        /// </summary>
        public const string CmdLineShutdown = "shutdown";
        public const string CmdLineRestoreOriginal = "restoreOriginal";

        #region Properties
        /// <summary>
        /// Filled by ScheduleErrorShowingForActivated and read by the task in OnActivated; both
        /// lock on the list itself.
        /// </summary>
        private IList<string> _errorsScheduledForActivated;

        /// <summary>
        /// Set on the first logged resolve failure so that later failures in the same run add no
        /// more log entries.
        /// </summary>
        private bool _isJalsalioAssembliesNotResolved;

        public StartupBehaviour BehaviourAtStartup { get; set; }

        /// <summary>
        /// Returns an instance of ViewModel
        /// </summary>
        private MainViewModel _viewModel { get; set; }
        #endregion

        /// <summary>
        /// The delegate given to the base class shows a reboot message and returns true.
        /// </summary>
        public App() : base(() =>
        {
            MessageBox.Show("Application environment is not in the appropriate working state. Please reboot your computer.", "BCWipe Privacy Guard", MessageBoxButton.OK, MessageBoxImage.Error);
            return true;
        })
        {
            // Subscribed first so that a Jalsalio assembly failing to load during the rest of
            // construction is logged.
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            Thread.Sleep(100);
            _errorsScheduledForActivated = new List<string>();
            // Hooked in the constructor so that exceptions from the first dispatcher work onwards
            // reach App_DispatcherUnhandledException.
            DispatcherUnhandledException += App_DispatcherUnhandledException;
        }

        /// <summary>
        /// Application Entry Point
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // app stays null when the constructor throws; Main then returns after the message
            // without running the application.
            App app = null;
            try
            {
                app = new App();
            }
            catch (FileNotFoundException e)
            {
                Logger.Instance.Log(e, false);
                MessageBox.Show("Application installation is corrupt. Please reinstall the application.", "BCWipe Privacy Guard", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception e)
            {
                Logger.Instance.Log(e, false);
                MessageBox.Show("Failed to start application. Please reboot your computer.", "BCWipe Privacy Guard", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            if (app == null)
                return;
            // The XAML parts must load before Run so that their handlers and resources are in
            // place when startup events fire.
            app.InitializeComponent();
            app.Run();
        }

        /// <summary>
        /// Logs only the first unresolved Jalsalio assembly and skips satellite ".resources"
        /// lookups. Returning null leaves the load failure in place, so the original exception
        /// still surfaces.
        /// </summary>
        Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // For example, "Jalsalio.Core, Version=..." is logged, but "Jalsalio.Core.resources,
            // ..." is ignored because satellite resource lookups can fail without harm.
            if (!_isJalsalioAssembliesNotResolved && args.Name.StartsWith("Jalsalio") && !args.Name.Contains(".resources"))
            {
                _isJalsalioAssembliesNotResolved = true;
                Logger.Instance.Log("Could not load all Jalsalio UI assemblies or their dependencies - missing " + args.Name);
            }
            return null;
        }

        /// <summary>
        /// Handles application startup
        /// </summary>
        /// <param name="e"></param>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
        }

        protected override void OnActivated(EventArgs e)
        {
            // The return value is discarded, and the call only makes the container create its
            // DisplayString before any dialog resolves it.
            SimpleIoc.Default.GetInstance<DisplayString>();
            base.OnActivated(e);
            // Each activation with queued errors starts a new task that shows every queued message
            // in turn and then calls Environment.Exit(0); an exception from a dialog is swallowed,
            // so the exit still runs.
            if(_errorsScheduledForActivated.Count > 0)
            {
                Task errorDialog = new Task(() =>
                {
                    lock(_errorsScheduledForActivated)
                    {
                        try
                        {
                            foreach(string error in _errorsScheduledForActivated)
                                MessageBox.Show(error, "BCWipe Privacy Guard", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        catch
                        {
                        }
                    }
                    Environment.Exit(0);
                });
                errorDialog.Start();
            }
        }

        public void ScheduleErrorShowingForActivated(string error)
        {
            // The lock makes adding safe from any thread while the dialog task enumerates the list
            // under the same lock.
            lock(_errorsScheduledForActivated)
            {
                _errorsScheduledForActivated.Add(error);
            }
        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                // View.MessageBox sets its caption in a static initializer from the container, so
                // a failure there shows up as TypeInitializationException and the system message
                // box is used instead.
                Jalsalio.UI.PrivacyGuard.View.MessageBox.Show(string.Format("Unhandled exception was thrown:\n\n{0}", e.Exception), MessageBoxImage.Error);
            }
            catch (TypeInitializationException ex)
            {
                Logger.Instance.Log(ex, false);
                MessageBox.Show("Application installation is corrupt, please reinstall the application.", "BCWipe Privacy Guard", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // Logging and shutdown run whichever dialog was shown, so every unhandled dispatcher
            // exception ends the application.
            Logger.Instance.Log("Unhandled exception was thrown. Exception message generated culture may differ from En-Us:");
            Logger.Instance.Log(e.Exception, true);
            Logger.Instance.Try(() => Application.Current.Shutdown());
        }

        /// <summary>
        /// Handles Startup event, performs command line arguments handling
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Application_Startup(object sender, StartupEventArgs e)
        {
            // The log folder starts as "C:\\ODS"; any failure reading the saved value keeps that
            // fallback and records the exception to log later.
            Exception _odsDirException = null;
            string _odsDirPath = "C:\\ODS";
            string _fallbackDDSdir = _odsDirPath;

            System.Globalization.CultureInfo saveCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            try
            {
                // The UI culture is changed only while the registry is read and is restored in
                // finally, even if the read throws.
                GeneralUtils.SetCurrentThreadUICulture(null);
                _odsDirPath = RegistryUtils.GetDebugLoggingDirectoryPath();
            }
            catch (Exception ex)
            {
                _odsDirException = ex;
                Console.WriteLine("Failed to read saved ODS directory path: " + ex.Message);
                _odsDirPath = _fallbackDDSdir;
            }
            finally
            {
                GeneralUtils.SetCurrentThreadUICulture(saveCulture);
            }

            // A stored relative value such as "logs" fails IsAbsolutePath, so a FormatException is
            // recorded and "C:\\ODS" is used instead.
            if (_odsDirException == null && !PathUtils.IsAbsolutePath(_odsDirPath))
            {
                _odsDirException = new FormatException("Directory path is not an absolute path.");
                _odsDirPath = _fallbackDDSdir;
            }

            // The folder is set before the error is logged so that the message is written to the
            // folder finally chosen.
            Logger.LogFolderPath = _odsDirPath;
            if (_odsDirException != null)
                Logger.Instance.Log("Errors configuring ODS logging directory. " + _odsDirException.Message);

            // Parse the command line arguments.
            IList<string> args = new List<string>();
            // Upper-casing lets "restoreoriginal" become "RESTOREORIGINAL", which equals
            // CmdLineRestoreOriginal.ToUpper().
            foreach (string arg in e.Args)
                args.Add(arg.ToUpper());
            if (e.Args != null && e.Args.Length > 0)
            {
                // If both switches are given, shutdown wins and restoreOriginal is never applied.
                if (args.Contains(CmdLineShutdown.ToUpper()))
                {
                    Shutdown();
                    System.Threading.Thread.Sleep(1000);
                    return;
                }
                else if (args.Contains(CmdLineRestoreOriginal.ToUpper()))
                {
                    BehaviourAtStartup = StartupBehaviour.RestoreOriginal;
                }
            }

            // If the container throws ArgumentException, the app shuts down without a main window.
            try
            {
                // If the container throws ArgumentException, the application shuts down before any
                // main window is created.
                _viewModel = SimpleIoc.Default.GetInstance<MainViewModel>();
            }
            catch (ArgumentException)
            {
                Shutdown();
                return;
            }

            // The window is shown only while Application.Current is still non-null, which is
            // checked again after the window is constructed.
            if (Application.Current != null)
            {
                Application.Current.MainWindow = new View.WindowPrivacyGuard();
                if (Application.Current != null)
                    Application.Current.MainWindow.Show();
            }
        }

        private void SingleInstanceApp_Exit(object sender, ExitEventArgs e)
        {
            try
            {
                // Null-conditional access skips disposal when there is no view model or service
                // model, and any exception is swallowed so exit continues.
                SimpleIoc.Default.GetInstance<MainViewModel>()?.ServiceModel?.Dispose();
            }
            catch { }
        }
    }
}
