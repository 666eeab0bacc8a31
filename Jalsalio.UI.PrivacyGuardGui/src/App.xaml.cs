using Jalsalio.UI.BCWipe.Shared;
using Jalsalio.UI.BCWipe.Shared.Utils;
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Utils;
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.ViewModel;
using Jalsalio.UI.MVVM.View;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.PrivacyGuardGui.View;
using Jalsalio.UI.PrivacyGuardGui.ViewModel;
using Jalsalio.UI.UserControls;
using Jalsalio.UI.Utils;
using Jalsalio.UI.WPF.Application;
using Jalsalio.UI.Windows;
using Jalsalio.UI.Windows.Diagnostics;
using MahApps.Metro.Actions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Application = System.Windows.Application;
using Task = System.Threading.Tasks.Task;


namespace Jalsalio.UI.PrivacyGuardGui
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : SingleInstanceUIApp
    {
        /// <summary>
        /// These assemblies are loaded on demand at runtime. CurrentDomain_AssemblyResolve does not
        /// turn a failed load of one of them into a fatal TypeLoadException.
        /// </summary>
        protected static IList<string> RuntimeLoadedAssembliesNames { get => new List<string> { "ControlzEx", "Jalsalio.UI.UserControls", "MahApps.Metro" }; }
        protected override IList<string> ScheduledErrors { get; set; }
        protected override Action ScheduledAction { get; set; }
        public override ApplicationType Type => ApplicationType.PrivacyGuard;
        public enum StartupBehaviour
        {
            DoNothing,
            RestoreOriginal,
            ApplyRecommended
        }

        public DisplayStringPrivacyGuard2 DisplayString { get; set; } = new DisplayStringPrivacyGuard2();
        private Jalsalio.UI.PrivacyGuardGui.ViewModel.MainViewModel ViewModel { get => MainViewModel as Jalsalio.UI.PrivacyGuardGui.ViewModel.MainViewModel; set => MainViewModel = value; }

        /// <summary>
        /// Instance is initialized with have full try-catch protection in the 'Main()'
        /// </summary>
        public App()
        {
            // Give the previous app instance some time to completely shutdown
            System.Threading.Thread.Sleep( 100);
            // ScheduledErrors is created before any handler can add to it. OnActivated later reads
            // it through DisplayScheduledErrorsAndExit.
            ScheduledErrors = new List<string>();
            DispatcherUnhandledException += App_DispatcherUnhandledException;
        }

        /// <summary>
        /// Private static Main method is called as an initial entry-point method
        /// </summary>
        [STAThread]
        public static new void Main()
        {
            WrapConcurrencySafe(() =>
            {
                AppDomain currentDomain = AppDomain.CurrentDomain;
                /// Configure runtime assembly resolver
                currentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
                /// Configure runtime error handler
                currentDomain.UnhandledException += CurrentDomain_UnhandledException;

                App app = null;

                try
                {
                    /// Try to create an instance of this UI application
                    app = new App();
                }
                catch (System.IO.FileNotFoundException ex)
                {
                    DebugLogger.Instance.Log(ex);
                    System.Windows.MessageBox.Show("Application installation is corrupt. Please reinstall the application.", "BCWipe Privacy Guard", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
                catch (Exception ex)
                {
                    DebugLogger.Instance.Log(ex);
                    System.Windows.MessageBox.Show("Failed to start application. Please reboot your computer.", "BCWipe Privacy Guard", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

				}

                // When construction failed, the error box has already been shown. Returning here
                // ends Main without running the application.
                if (app == null)
                {
                    return;
                }

                app.InitializeComponent();
                app.Run();

            }, () =>
            {
                // Another instance is already running in another process
                // Bring it to foreground
                // Ensure only one instance running
                WindowSubsystem.ShowProcessMainWindow(BCWipeSharedSoftware.ProcessNamePrivacyGuardGui);
                DebugLogger.Instance.Log("Application is already running, exiting...");
                UIApp.TerminateProcess(0);
            });
        }

        static private System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Resolve missing references or DLL assemblies
            if (!args.Name.Contains(".resources") && !args.Name.Contains("System.Windows"))
            {
                string requesting = string.Empty;
                if (args.RequestingAssembly != null)
                {
                    requesting = " requested by " + args.RequestingAssembly.ToString();
                }
                try
                {
                    // The message box is shown from a task so this resolver returns without
                    // waiting for the user. The Sleep below only gives the box a moment to appear
                    // before the handler goes on.
                    new Task(() => System.Windows.MessageBox.Show("Application installation is corrupt. Please reinstall the application.", "BCWipe Privacy Guard", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error)).Start();
                }
                catch (Exception ex)
                {
                    DebugLogger.Instance.Log(ex);
                }
                // We need to show  some sort of error window - message box created in another thread should be shown for a while
                System.Threading.Thread.Sleep(1000);

                var errorMessage = "Could not load UI reference assemblies or their dependencies - missing '" + args.Name + "'" + requesting;
                // Assemblies listed in RuntimeLoadedAssembliesNames never raise the
                // TypeLoadException here; a failed load of one of them surfaces later, in
                // LoadRuntimeAssemblies or at first use. Any other missing name is rethrown on the
                // dispatcher, so App_DispatcherUnhandledException sees a TypeLoadException and
                // exits.
                if (RuntimeLoadedAssembliesNames.All(assemblyName => !args.Name.Contains(assemblyName)))
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        throw new System.TypeLoadException(errorMessage);
                    }));
                }
            }
            // Returning null always lets the runtime report the load failure itself; this handler
            // never supplies an assembly.
            return null;
        }

        static private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs args)
        {
            Exception ex = (Exception)args.ExceptionObject;
            DebugLogger.Instance.Log(ex, true);
		}

		/// <summary>
		/// Creating throwaway objects from each runtime-loaded assembly forces the assembly to load
		/// now. A missing file then fails here, where it is handled, instead of at some random
		/// later point.
		/// </summary>
		protected override void LoadRuntimeAssemblies()
        {
			// Create dummy instances to perform assembly loading - initialization of 'runtime loaded' classes will load them in memory

			bool loaded = false;
			// Use only 'runtime-loaded (UI)' assemblies' types
			DebugLogger.Instance.Try(() =>
            {
                // Use Jalsalio.UI.UserControls
                var tempRelayCommand = new Jalsalio.UI.UserControls.RelayCommand(p => { });

                // Use MahApps.Metro
                var tempCommandTriggerAction = new CommandTriggerAction();

                loaded = true;
            });


			// loaded stays false if either constructor threw, because DebugLogger.Try skips the
			// assignment.
			if (!loaded)
            {

                // Initialization of assemblies failed
                // Give a moment to display error windows
                System.Threading.Thread.Sleep(500);
                ExitApp();
            }
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            // The scheduled action runs before any scheduled error is shown, so errors it records
            // are shown as well.
            InvokeScheduledAction();
            DisplayScheduledErrorsAndExit("Privacy Guard");
        }

        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            Console.Write(e.Exception.ToString());

            DebugLogger.Instance.Log("Unhandled exception has been thrown. Exception message generated culture might differ from En-Us:");
            DebugLogger.Instance.Log(e.Exception, true);

            // This check matches the exact type only, so a subclass of TypeLoadException takes the
            // generic path below. This branch catches the failure rethrown by
            // CurrentDomain_AssemblyResolve.
            if (e.Exception.GetType() == typeof(System.TypeLoadException))
            {
				DebugLogger.Instance.Log(e.Exception);
                DebugLogger.Instance.Try(() => System.Windows.MessageBox.Show("Application installation is corrupt, please reinstall the application.", "BCWipe Privacy Guard", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error));

                try
                {
                    ExitApp();
                }
                catch (Exception ex)
                {
                    DebugLogger.Instance.Log(ex);
                }

                return;
            }

            // Showing the rich dialog can itself fail with a TypeInitializationException when UI
            // assemblies are broken. The catch below then falls back to the plain message box and
            // still turns privacy mode off before exiting.
            try
            {
                /// Display currently unknown exception in a message box
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
                {
                    var message = new ViewMessage
                    {
                        Caption = "BCWipe Privacy Guard",
                        Text = $"Unhandled exception has been thrown:\n\n{e.Exception}",
                        Kind = ViewMessage.MessageKind.Error
                    };
                    // If the styled dialog throws, the handler falls back to the standard WPF
                    // message box with the same text. Returning false stops DebugLogger.Try from
                    // treating the error as handled.
                    DebugLogger.Instance.Try(() => Jalsalio.UI.UserControls.Dialogs.MessageBox.Show(message, new DialogActions(true, true, true, null) { TextClose = "Ok" }, true, null, true, -1),
                    ex =>
                    {
						DebugLogger.Instance.Log(ex);
                        System.Windows.MessageBox.Show(message.Text, "BCWipe Privacy Guard", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        return false;
                    });
                }));
            }
            catch (TypeInitializationException ex)
            {
                DebugLogger.Instance.Log(ex);
                DebugLogger.Instance.Try(() => System.Windows.MessageBox.Show("Application installation is corrupt, please reinstall the application.", "BCWipe Privacy Guard", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error));

                // Try to EnsurePrivacyState
                DebugLogger.Instance.Try(() =>
                {
                    // Privacy mode is switched off before exiting so a crash does not leave it on.
                    // Both the view model and its service model may still be null this early,
                    // hence the null-conditional calls. The short sleep gives the event time to be
                    // sent before shutdown.
                    ViewModel?.ServiceModel?.SendEventPrivacyGuardModeOff(Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Events.Event.EventIdPrivacyGuard);
                    System.Threading.Thread.Sleep(100);
                });

                try
                {
                    ExitApp();
                }
                catch (Exception exx)
                {
                    DebugLogger.Instance.Log(exx);
                }

                return;
            }

            // Try to EnsurePrivacyState
            DebugLogger.Instance.Try(() =>
            {
                ViewModel?.ServiceModel?.SendEventPrivacyGuardModeOff(Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Events.Event.EventIdPrivacyGuard);
                System.Threading.Thread.Sleep(100);
            }, ex => true, () =>
            {
                DebugLogger.Instance.Log("Exiting...");
                ExitApp(1);
            });
        }


		public StartupBehaviour BehaviourAtStartup { get; set; }


		private bool InitMainViewModel(bool silent = false, bool useModelObjectReceivedEvent = true)
		{
            
            DebugLogger.Instance.Try(() =>
			{
				// hopefully everything loaded correctly here and we are not getting files not found exception
				// this should be fixed by adding appropriate resources or removing them from code

				MainViewModel = new Jalsalio.UI.PrivacyGuardGui.ViewModel.MainViewModel();

			}, ex =>
			{
				DebugLogger.Instance.Log(ex);
                if (!silent)
                {
                    if (ex is Jalsalio.UI.Utils.Exceptions.SoftwareException)
                    {
                        System.Windows.MessageBox.Show(ex.Message, DisplayString.PrivacyGuard, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    }
                    if (ex is System.IO.FileNotFoundException fileNotFoundException)
                    {
                        // missing dependency dlls  - 'windows SDK' was not installed or 'debug' version was installed
                        if (fileNotFoundException.Message.Contains("Jalsalio.UI."))
                        {
                            System.Windows.MessageBox.Show("Application installation is corrupt. Please reinstall the application.", DisplayString.PrivacyGuard, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        }
                        else
                        {
                            // missing data files or something
                            System.Windows.MessageBox.Show(string.Format(DisplayString.ErrorActionCouldNotBeProcessed, DisplayString.Start), DisplayString.PrivacyGuard, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        }
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(string.Format(DisplayString.ErrorActionCouldNotBeProcessed, DisplayString.Start), DisplayString.PrivacyGuard, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    }
                }
                return false;
			});

			// MainViewModel is still null only if construction failed. The error box has already
			// been shown, unless silent was set.
			if (MainViewModel == null)
			{
				ExitApp();
				return false;
			}

            return true;
		}
		public void Application_Startup(object sender, System.Windows.StartupEventArgs e)
		{
			// -shutdown is already exiting (UIApp): nothing is built or shown.
			if (ArgsUpper.Contains(CmdLineArgShutdown))
				return;

            Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);

            Jalsalio.UI.Windows.DllExports.Shell32.ExecuteExported(() =>
            {
                Jalsalio.UI.Windows.DllExports.Shell32.SetCurrentProcessExplicitAppUserModelID("Jalsalio.UI.PrivacyGuardGui");
            });


			DisplayStringPrivacyGuard2 displayString = new DisplayStringPrivacyGuard2();
            this.DisplayString = displayString;
        
			// The default is set before the registry read, so the flag has a value even when the
			// read fails. Add throws if the key already exists, so this method must run only once.
			FunctionalityFlags.Add("SsdDeepCleanOff", false);
			DebugLogger.Instance.Try(() =>
			{
				FunctionalityFlags["SsdDeepCleanOff"] = BCWipe.Shared.BCWipe.Utils.BCWipeRegistry.FunctionalityFlags.ReadSsdDeepCleanOff();
				DebugLogger.Instance.Log(string.Format("Registry FunctionalityFlags SsdDeepCleanOff is {0}", FunctionalityFlags["SsdDeepCleanOff"]));
			});
            

			/// Add 'display string' as a dependency
			var locator = FindResource("Locator") as PrivacyGuardViewModelLocator;
			// Display strings must be registered before the main view model is built, because
			// InitMainViewModel needs them.
			locator.AddIocServicesDisplayString();
			// The view models the main view model asks for while it is built (Recent)
			locator.AddIocServicesViewModels(null);

			// Read before the main view model is built: its constructor reads it to leave the
			// service connection out of the restore.
			if (ArgsUpper.Contains(PrivacyGuardSoftware.CommandLine.ArgRestoreOriginal))
				BehaviourAtStartup = StartupBehaviour.RestoreOriginal;

			// A view model without a Model cannot restore or show settings, so that case exits the
			// same way a failed construction does.
			if (!InitMainViewModel(false, true) || this.ViewModel.Model == null)
			{
				ExitApp();
				return;
			}

			// Registered before either path runs: the element view models built from every state
			// read (restore path included) ask for it.
			locator.AddIocServicesMainViewModel(null);

			// We should be given only one instance with a guarantee no other instance is running (the previous one should be closed)
			// The app has specific intention - read startup arguments
			if (BehaviourAtStartup == StartupBehaviour.RestoreOriginal)
			{
				// The current privacy state is requested before the original settings are applied,
				// so the restore works against up-to-date data.
				this.ViewModel.RequestPrivacyState();

				DebugLogger.Instance.Try(() =>
				{
					// The view-model lock is taken first and the model lock inside it. Keeping
					// this order the same everywhere avoids lock-order deadlocks.
					this.ViewModel.Lock(() => this.ViewModel.Model.Lock(() =>
					{
						this.ViewModel.ApplyOriginalFully(false);
					}));
				}, ex =>
				{
					// A missing saved state is an expected case and is only noted in the log.
					// Because the handler always returns true, the restore path always ends in
					// ExitApp.
					if (ex.GetType() == typeof(System.IO.FileNotFoundException))
					{
						DebugLogger.Instance.Log("No saved original privacy state found");
					}
					else
					{
						DebugLogger.Instance.Log("Error restoring original privacy state settings");
                        DebugLogger.Instance.Log(ex, true);
                    }
					
					return true;
				});

				ExitApp();
				return;
			}
			else 
			{

				if (System.Windows.Application.Current != null)
	            {
	                Jalsalio.UI.WPF.AppDispatcherThread.SetUICulture(null);
	   
					DebugLogger.Instance.Try(() => 
					{
						System.Windows.Application.Current.MainWindow = new WindowPrivacyGuard();
						System.Windows.Application.Current.MainWindow.Show();
					});

					// Nothing to do, no main window. Exit
					if ((System.Windows.Application.Current as App).BehaviourAtStartup == StartupBehaviour.DoNothing
						&& System.Windows.Application.Current.MainWindow == null)
					{
						DebugLogger.Instance.Log("Application is having no main window - exiting...");
                        ExitApp();
                    }

				}
			}
		}

		private void SingleInstanceApp_Exit(object sender, ExitEventArgs e)
		{
            DebugLogger.Instance.Try(() =>
			{
				if (Jalsalio.UI.MVVM.ViewModel.IocProvider.Instance.IsRegistered<PrivacyGuardMainViewModel>())
				{
					// The service model is disposed on exit only when the view model was
					// registered, which happens once it has been built.
					Jalsalio.UI.MVVM.ViewModel.IocProvider.Instance.GetService<PrivacyGuardMainViewModel>()?.ServiceModel?.Dispose();
				}
			});
		}

        public override void ExitApp(int exitCode = 0)
        {
            // Shutdown runs on a background task. This keeps ExitApp safe to call from dispatcher
            // handlers without blocking them.
            new System.Threading.Tasks.Task(new Action(() =>
            {
                // Send priority makes Shutdown run ahead of any work already queued on the
                // dispatcher.
                System.Windows.Application.Current?.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new Action(() =>
                {
                    DebugLogger.Instance.Try(() =>
                    {
                        DebugLogger.Instance.Log($"Trying to shutdown the application... exit code is {exitCode} (0x{exitCode:X})");
                        this.Shutdown(exitCode);
                        DebugLogger.Instance.Log("Shutdown initiated");
                    });
                }));
                // The short wait lets the WPF shutdown start before base.ExitApp runs. Exit code 1
                // marks a shutdown caused by an unhandled error.
                System.Threading.Thread.Sleep(100);
                base.ExitApp(exitCode);
            })).Start();
        }
	}
}
