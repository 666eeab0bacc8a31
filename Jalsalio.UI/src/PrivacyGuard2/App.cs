/*
 * Starts a single-instance WPF application, guards it against missing assemblies and unhandled
 * exceptions, and shuts it down through a common exit path. Main attaches the AppDomain handlers
 * before constructing App, so assembly-resolve failures during construction are already
 * intercepted. Application_Startup then resolves MainViewModel from the container and either
 * restores the original privacy state and exits, or builds and shows the main window. The
 * ViewModel property, the dispatcher exception handler and the exit handler all reach the same
 * service model. Most exit routes go through ExitApp, which marshals Shutdown onto the dispatcher
 * from a background task.
 */
using Jalsalio.UI.BCWipe.Shared.Resources;
using Jalsalio.UI.BCWipe.Shared.Utils;
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using Task = System.Threading.Tasks.Task;
using Jalsalio.UI.PrivacyGuard2.ViewModel;
using Jalsalio.UI.PrivacyGuard2.View;
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Resources;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.Utils;
using GalaSoft.MvvmLight;
using Jalsalio.UI.Windows.Diagnostics;
using MahApps.Metro.Actions;
using Jalsalio.UI.Resources.Strings;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.MVVM.View;
using Jalsalio.UI.UserControls.Dialogs;
using Jalsalio.UI.UserControls;
using Jalsalio.UI.Windows;
using Jalsalio.UI.PrivacyGuard2.Utils;
using Jalsalio.UI.WPF;
using Jalsalio.UI.WPF.Application;
using Jalsalio.UI.WPF.Converter;
using Jalsalio.UI.PrivacyGuard2.Properties;
using Jalsalio.UI.Windows.DllExports;
using Jalsalio.UI.PrivacyGuard2.ViewModel.PrivacyState;
using Jalsalio.UI.MVVM.Model;

namespace Jalsalio.UI.PrivacyGuard2
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : SingleInstanceUIApp
    {
        /// <summary>
        /// Assemblies loaded at runtime rather than at startup; CurrentDomain_AssemblyResolve
        /// matches requested names against these entries by case-sensitive substring and skips the
        /// forced TypeLoadException for them. The expression body builds a new list on every
        /// access.
        /// </summary>
        protected static IList<string> RuntimeLoadedAssembliesNames => new List<string>
        {
            "ControlzEx",
            "Jalsalio.UI.UserControls",
            "MahApps.Metro"
        };

        /// <summary>
        /// Consumed in OnActivated through InvokeScheduledAction and DisplayScheduledErrorsAndExit;
        /// the constructor starts the error list empty.
        /// </summary>
        protected override IList<string> ScheduledErrors { get; set; }
        protected override System.Action ScheduledAction { get; set; }
        public override ApplicationType Type => ApplicationType.PrivacyGuard;
        /// <summary>
        /// RestoreOriginal is set only by the restore command-line argument in Application_Startup;
        /// DoNothing is the default value of BehaviourAtStartup.
        /// </summary>
        public enum StartupBehaviour
        {
            DoNothing = 0,
            RestoreOriginal = 1,
        }
        public StartupBehaviour BehaviourAtStartup { get; set; }
        public App()
        {
            Thread.Sleep(100);
            ScheduledErrors = new List<string>();
            // Attached in the constructor so exceptions raised while Main runs InitializeComponent
            // and Run already reach this handler.
            DispatcherUnhandledException += App_DispatcherUnhandledException;
        }


        [STAThread]
        public static void Main()
        {
            // The first delegate is the normal startup; the second brings the already running
            // process's main window forward, logs and terminates this process without creating an
            // App.
            WrapConcurrencySafe(() => {
                AppDomain currentDomain = AppDomain.CurrentDomain;
                // Both handlers are attached before App is constructed, so a missing assembly
                // during construction already reaches CurrentDomain_AssemblyResolve.
                currentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
                currentDomain.UnhandledException += CurrentDomain_UnhandledException;

                App app = null;
                try
                {
                    app = new App();
                }
                catch (FileNotFoundException ex)
                {
                    DebugLogger.Instance.Log(ex, throwException: false);
                    MessageBox.Show("Application installation is corrupt. Please reinstall the application.", "BCWipe Privacy Guard", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                catch (Exception ex)
                {
                    DebugLogger.Instance.Log(ex, throwException: false);
                    MessageBox.Show("Failed to start application. Please reboot your computer.", "BCWipe Privacy Guard", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                // app stays null only when construction threw; both catch branches have already
                // logged and shown a message, so Main returns without running.
                if (app == null)
                    return;
                app.InitializeComponent();
                app.Run();
            }, () => {
                WindowSubsystem.ShowProcessMainWindow(BCWipeSharedSoftware.ProcessNamePrivacyGuard);
                DebugLogger.Instance.Log("Application is already running, exiting...");
                UIApp.TerminateProcess();
            });
        }

        /// <summary>
        /// Names containing ".resources" or "System.Windows" are passed straight through to the
        /// null return, so the normal load failure proceeds. For any other name it shows a
        /// corrupt-installation box from a background task and waits one second. Unless the name
        /// contains an entry of RuntimeLoadedAssembliesNames, it also throws a TypeLoadException
        /// inside a dispatcher Invoke. Example: "MahApps.Metro, Version=..." contains
        /// "MahApps.Metro" and only gets the message, while "Foo, Version=..." also gets the throw.
        /// </summary>
        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            if (!args.Name.Contains(".resources") && !args.Name.Contains("System.Windows"))
            {
                var from = string.Empty;
                if (args.RequestingAssembly != null)
                    from = $" requested by {args.RequestingAssembly}";

                //display error on a separate thread not to dead lock
                //app main thread
                try
                {
                    new Task(() => {
                        MessageBox.Show("Application installation is corrupt. Please reinstall the application.", "BCWipe Privacy Guard",
                            MessageBoxButton.OK, MessageBoxImage.Error);
                    }).Start();
                }
                catch (Exception ex)
                {
                    DebugLogger.Instance.Log(ex, throwException: false);
                }

                //want to make sure UI thread continues
                Thread.Sleep(1000);

                var errorMessage = $"Could not load UI reference assemblies or their dependencies - missing '{args.Name}'{from}";

                //terminate the app if it has not already terminated
                if (RuntimeLoadedAssembliesNames.All(assemblyName => !args.Name.Contains(assemblyName)))
                {
                    // Invoke blocks the resolving thread until the throwing delegate has run on
                    // the dispatcher thread.
                    Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                        (System.Action) (() => {
                            throw new TypeLoadException(errorMessage);
                        }));
                }
            }
            // Returning null supplies no substitute assembly, so the requested load fails.
            return null;
        }

        /// <summary>
        /// Only logs the exception; handling this event does not keep the process alive.
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs args)
        {
            var exception = (Exception)args.ExceptionObject;
            DebugLogger.Instance.Log(exception);
        }

        /// <summary>
        /// Constructing a RelayCommand and a CommandTriggerAction forces their defining assemblies
        /// to load up front. loaded becomes true only if both constructions succeed inside
        /// DebugLogger.Try. If either fails, the app pauses 500 ms and calls ExitApp(0).
        /// </summary>
        protected override void LoadRuntimeAssemblies()
        {
            bool loaded = false;
            DebugLogger.Instance.Try(
                ()=> {
                    //the below initializations are required
                    //to make sure assemblies used in ui/view are
                    //loaded
                    var relayCommand = new RelayCommand(Functions.Empty1Arg);
                    var commandTriggerAction = new CommandTriggerAction();
                    loaded = true;
                }
            );

            //make sure UI can load references
            //otherwise exit the application with a lower error code
            if (!loaded)
            {
                Thread.Sleep(500);
                ExitApp(0);
            }
        }
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            //invoke action on activation to make sure main window is shown
            //but only after all assemblies have been eagerly loaded
            InvokeScheduledAction();

            //display apropriate dialogs and exit
            DisplayScheduledErrorsAndExit("Privacy Guard");
        }
        /// <summary>
        /// Logs the exception, then takes one of three exits. An exact TypeLoadException (GetType
        /// is compared, so subclasses do not match) shows a corrupt-installation box and exits with
        /// code 0. Otherwise the exception text is shown in the custom dialog at Send priority,
        /// falling back to the system message box if that dialog fails. A
        /// TypeInitializationException escaping that Invoke takes the corrupt-installation path
        /// with the mode-off event and exit code 0. In the remaining case the mode-off event is
        /// sent and the exit code is 1.
        /// </summary>
        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Console.Write(e.Exception);
            DebugLogger.Instance.Log("Unhandled exception has been thrown. Exception message generated culture might differ from En-Us:");
            DebugLogger.Instance.Log(e.Exception);

            if (e.Exception.GetType() == typeof(TypeLoadException))
            {
                DebugLogger.Instance.Log(e.Exception, false);
                DebugLogger.Instance.Try(() => {
                    MessageBox.Show("Application installation is corrupt, please reinstall the application.", 
                        "BCWipe Privacy Guard", MessageBoxButton.OK, MessageBoxImage.Error);
                }, null, null);

                try
                {
                    ExitApp(0);
                }
                catch (Exception ex)
                {
                    DebugLogger.Instance.Log(ex, false);
                }
                return;
            }

            try
            {
                Current.Dispatcher.Invoke(DispatcherPriority.Send,
                    (System.Action)(() => {
                        ViewMessage msg = new ViewMessage
                        {
                            Caption = "BCWipe Privacy Guard",
                            Text = string.Format("Unhandled exception has been thrown:\n\n{0}", e.Exception),
                            Kind = ViewMessage.MessageKind.Error,
                        };
                        DebugLogger.Instance.Try(
                            () => {
                                Jalsalio.UI.UserControls.Dialogs.MessageBox.Show(msg, new DialogActions(hideOk: true, hideYes: true, hideCancel: true, null) { TextClose = "Ok" }, true, checkBoxInfo: null, true);
                            },
                            (ex) => {
                                DebugLogger.Instance.Log(ex, false);
                                MessageBox.Show(msg.Text, "BCWipe Privacy Guard", MessageBoxButton.OK, MessageBoxImage.Error);
                                return false;
                            },
                            null);
                    }));
            }
            catch (TypeInitializationException ex)
            {
                DebugLogger.Instance.Log(ex, false);
                DebugLogger.Instance.Try(() => {
                    MessageBox.Show("Application installation is corrupt, please reinstall the application.", 
                        "BCWipe Privacy Guard", MessageBoxButton.OK, MessageBoxImage.Error);
                }, null, null);

                DebugLogger.Instance.Try(() => {
                    // The null-conditional chain skips the event when the view model or its
                    // service model was never created; the 100 ms pause comes before the exit
                    // below.
                    ViewModel?.ServiceModel?.SendEventPrivacyGuardModeOff(-1001L);
                    Thread.Sleep(100);
                }, null, null);

                try
                {
                    ExitApp(0);
                }
                catch (Exception exit)
                {
                    DebugLogger.Instance.Log(exit, false);
                }
                return;
            }
            // The same mode-off step as above, except that the error delegate returns true and the
            // third delegate logs and exits with code 1, the only non-zero code this handler uses.
            DebugLogger.Instance.Try(() => {
                ViewModel?.ServiceModel?.SendEventPrivacyGuardModeOff(-1001L);
                Thread.Sleep(100);
            }, (ex) => {
                return true;
            }, () => {
                DebugLogger.Instance.Log("Exiting...");
                ExitApp(1);
            });
        }
        /// <summary>
        /// Typed view of the base MainViewModel; the as cast yields null when the stored object is
        /// not this MainViewModel type, which Application_Startup treats as a reason to exit.
        /// </summary>
        private MainViewModel ViewModel
        {
            get
            {
                return MainViewModel as MainViewModel;
            }
            set
            {
                MainViewModel = value;
            }
        }

        public void Application_Startup(object sender, StartupEventArgs e)
        {
            // -shutdown is already exiting (UIApp): nothing is built or shown.
            if (ArgsUpper.Contains(CmdLineArgShutdown))
                return;

            // Sets an explicit AppUserModelID for the process before any window is created, which
            // the Windows taskbar uses to group the process's windows.
            Shell32.ExecuteExported(()=> { 
                Shell32.SetCurrentProcessExplicitAppUserModelID("Jalsalio.UI.PrivacyGuard");
            });

            try
            {
                // A resolution failure exits before any window exists; only ArgumentException and
                // TargetInvocationException are caught here, and other exceptions leave
                // Application_Startup.
                ViewModel = SimpleIoc.Default.GetInstance<MainViewModel>();
            }
            catch (ArgumentException e1)
            {
                DebugLogger.Instance.Log(e1, false);
                // If the view model cannot be resolved, startup exits without creating a window.
                ExitApp();
                return;
            }
            catch (TargetInvocationException e1)
            {
                DebugLogger.Instance.Log(e1);
                ExitApp();
                return;
            }

            if (ViewModel == null)
            {
                ExitApp();
                return;
            }

            //this command line argument is limited to usage only durin installation/upgrade/uninstall of this product
            //(e.g. 2.4.5.33 to 2.4.5.34 or 2.4.5.34 to 2.5.0.0)
            if (ArgsUpper.Contains(PrivacyGuardSoftware.CommandLine.ArgRestoreOriginal))
            {
                // This branch never shows a window. It loads the current privacy state, then
                // applies the saved original under the view-model lock and then the model lock
                // with store: false, and always exits afterwards. An exact FileNotFoundException
                // means no original was saved and is logged as such; any other error is logged in
                // full.
                BehaviourAtStartup = StartupBehaviour.RestoreOriginal;

                ViewModel.RequestPrivacyState();
                DebugLogger.Instance.Try(()=> {
                        ViewModel.Lock(() => { ViewModel.Model.Lock(()=> {
                        ViewModel.ApplyOriginalFully(store: false);
                    }); });
                },
                    (ex) => {
                        if (ex.GetType() == typeof(FileNotFoundException))
                        {
                            DebugLogger.Instance.Log("No saved original privacy state found");
                        }
                        else
                        {
                            DebugLogger.Instance.Log("Error restoring original privacy state settings");
                            DebugLogger.Instance.Log(ex);
                        }
                        return true;
                    }, null);
                ExitApp();
                return;
            }

            //when called multiple times this call has no effee
            Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);

            //make sure UI changes are rendered on the main application thread
            //which is different from the thread running main instance initialization
            //called App.Main()
            if (Current != null)
            {
                AppDispatcherThread.SetUICulture(null);
                DebugLogger.Instance.Try(
                    () => {
                        //this would create the MainWindow so we only create it after the above lines
                        //executed
                        Current.MainWindow = new WindowPrivacyGuard();
                        Current.MainWindow.Show();
                    }
                );
                

                //if still not set - shutdown
                if (BehaviourAtStartup == StartupBehaviour.DoNothing && Current.MainWindow == null)
                {
                    // Reached when window creation inside DebugLogger.Try failed and left no main
                    // window set.
                    DebugLogger.Instance.Log("Application is having no main window - exiting...");
                    ExitApp();
                }
            }
        }

        /// <summary>
        /// Disposes the service model of the container's MainViewModel on exit; the
        /// null-conditional chain skips disposal when none exists.
        /// </summary>
        private void SingleInstanceApp_Exit(object sender, ExitEventArgs e)
        {
            DebugLogger.Instance.Try(()=> {
                SimpleIoc.Default.GetInstance<MainViewModel>()?.ServiceModel?.Dispose();
            });
        }

        /// <summary>
        /// Returns immediately: a background task runs Shutdown synchronously on the dispatcher at
        /// Send priority, waits 100 ms, then calls the base ExitApp with the same code. That is why
        /// callers follow ExitApp with return. When Current is null the Shutdown step is skipped
        /// and only the base exit runs. Example: ExitApp(1) logs "exit code is 1 (0x1)".
        /// </summary>
        public override void ExitApp(int exitCode = 0)
        {
            new Task(()=> {
                Current?.Dispatcher.Invoke(DispatcherPriority.Send,
                    (System.Action)(() => {
                        DebugLogger.Instance.Try(() => {
                            DebugLogger.Instance.Log($"Trying to shutdown the application... exit code is {exitCode} (0x{exitCode:X})");
                            Shutdown(exitCode);
                            DebugLogger.Instance.Log("Shutdown initiated");
                        });
                    })
                );
                Thread.Sleep(100);
                base.ExitApp(exitCode);
            }).Start();
        }
    }
}
