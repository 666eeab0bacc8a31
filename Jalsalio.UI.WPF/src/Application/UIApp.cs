/*
 * Base WPF application that prepares the process before any window appears. The constructor makes
 * an instance id, sets up debug logging if it is on, and records upper-cased arguments. If
 * -SETUPTEST is given, it checks the installed .NET Framework release in the registry and ends the
 * process with a pass or fail exit code before anything else loads. Otherwise it has the derived
 * class load runtime assemblies and lengthens the tooltip delay. On Startup it exits if -SHUTDOWN
 * was given. Derived classes supply the storage for scheduled errors and the scheduled action.
 * Shared helpers cover ending the process, restarting elevated, taskbar state mapping and feature
 * flags.
 */
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows;
using Jalsalio.UI.Windows.Diagnostics;
using Microsoft.WindowsAPICodePack.Taskbar;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shell;

namespace Jalsalio.UI.WPF.Application
{
	/// <summary>
	/// Common application object to pass around.
	/// </summary>
	public abstract class UIApp : System.Windows.Application
	{
		#region Constants and readonlys

		public const string FileNameIconIco = "Icon.ico";

		public const string CmdLineArgShutdown = "-SHUTDOWN";
		public const string CmdLineArgSetupTest = "-SETUPTEST";
		public const string DirPathOdsDefault = @"C:\ODS";

		public const int ExitCodeSetupTestPassed = 0xBC00;
		public const int ExitCodeSetupTestFailed = 0;

		public const int TimeoutStartupMs = 100;
        public const int TimeoutShutdownMs = 100;
		public const int TimeoutExitMs = 500;
		public const int TimeoutLogNotLoadedAssembliesMs = 500;
		public const int TimeoutTooltipInitialShowDelayMs = 100;

		/// <summary>
		/// Holds the arguments without the executable path, trimmed and upper-cased, so matching
		/// against the upper-case constants ignores case. UIApp_Startup reads this list.
		/// </summary>
		protected IList<string> ArgsUpper;

		public const int MinAffordableDotnetRelease = 528040; // .NET Framework 4.8, https://learn.microsoft.com/en-us/dotnet/framework/migration-guide/how-to-determine-which-versions-are-installed
		public readonly Version MinAffordableDotnetVersion = new Version(4, 8);

		/// <summary>
		/// A key that is missing counts as false in GetFunctionalityFlagValue.
		/// </summary>
		public IDictionary<string, bool> FunctionalityFlags = new Dictionary<string, bool>();

		#endregion

		#region Virtual/abstract members

		/// <summary>
		/// ScheduleError and DisplayScheduledErrorsAndExit lock on this list itself. The derived
		/// class must therefore return the same non-null instance each time.
		/// </summary>
		protected abstract IList<string> ScheduledErrors { get; set; }
		protected abstract Action ScheduledAction { get; set; }

		public abstract int TimeoutSetupTestMs { get; }

		public abstract ApplicationType Type { get; }

		/// <summary>
		/// Called from the base constructor, before the derived constructor body runs. An override
		/// can rely only on the derived class's field initializers.
		/// </summary>
		protected abstract void LoadRuntimeAssemblies();
		/// <summary>
		/// Marked obsolete with error set to true, so any reference that resolves to this base
		/// member fails to compile. A derived class declares its own static member with this name.
		/// </summary>
		[Obsolete("Base class members not intended to be called - use derived", true)]
		protected static IList<string> RuntimeLoadedAssembliesNames => throw new NotSupportedException();

		#endregion

		#region Public properties

		/// <summary>
		/// Stays null unless the constructor finds -SETUPTEST.
		/// </summary>
		public bool? IsSetupTest { get; set; } = null;

		public virtual object MainViewModel { get; set; } = null;
		protected virtual object DisplayString { get; set; } = null;

		public string InstanceId { get; private set; }

		#endregion

		#region Constructor/destructor and methods

		public UIApp(bool isInstanceIdLogged = false)
		{
			// Keeps the fast-changing low-order digits of the tick count. An 18-digit count yields
			// a 10-digit id.
			InstanceId = string.Format("{0}", DateTime.Now.Ticks).Substring(8);
            string[] ARGS = Environment.GetCommandLineArgs();
			if (DebugLogger.IsOn)
			{
				if (!DebugLogger.IsInitialized)
				{
					// Logging is initialised only once per process, even when several instances of
					// this class are constructed.
					InitializeDebugLogging(isInstanceIdLogged);
				}
				// After initialization, if needed
				DebugLogStartInfo(ARGS, isInstanceIdLogged);
			}
			ArgsUpper = new List<string>();
			if (ARGS != null && ARGS.Length > 0)
			{
				// Starts at 1 because element 0 of GetCommandLineArgs is the program path.
				for (int ind = 1; ind < ARGS.Length; ind++)
				{
					ArgsUpper.Add(ARGS[ind].ToUpper().Trim());
				}
				if (ArgsUpper.Contains(CmdLineArgSetupTest))
				{
					IsSetupTest = true;
					// The process ends here, so runtime assemblies are never loaded and no Startup
					// handler is attached.
					TerminateProcess(PerformSetupTest(AssemblyDetailsBase.EntryAssemblyTitle) ? ExitCodeSetupTestPassed : ExitCodeSetupTestFailed);
					return;
				}
			}
			LoadRuntimeAssemblies();

			// http://stackoverflow.com/questions/185095/can-i-lengthen-the-default-delay-before-tooltips-are-shown
			ToolTipService.InitialShowDelayProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(TimeoutTooltipInitialShowDelayMs));
			this.Startup += UIApp_Startup;
		}

		private void UIApp_Startup(object sender, StartupEventArgs e)
		{
			// Goes through the overridable ExitApp, so derived classes can change how the app
			// shuts down.
			if (ArgsUpper.Contains(CmdLineArgShutdown))
			{
				ExitApp(0);
				return;
			}
		}

		protected virtual bool PerformSetupTest(string appDisplay)
		{
			// The result stays false if the check throws, because the assignment inside the lambda
			// never runs. The error handler then shows a message that depends on the exception
			// type.
			bool result = false;
			DebugLogger.Instance.Try(() =>
			{
				result = CheckDotnetFrameworkVersion(MinAffordableDotnetRelease, MinAffordableDotnetVersion.ToString());
			},
			(ex) =>
			{
				Console.Write(ex.ToString());
				DebugLogger.Instance.Log(ex, true, DebugLogger.LogLevel.error);
				if (ex is System.Security.SecurityException || ex is UnauthorizedAccessException)
				{
					MessageBox.Show($"Failed to check environment compatibility for application due to security error.", appDisplay, MessageBoxButton.OK, MessageBoxImage.Error);
				}
				else if (ex is IOException)
				{
					MessageBox.Show($"Failed to check environment compatibility for application due to I/O error.", appDisplay, MessageBoxButton.OK, MessageBoxImage.Error);
				}
				else
				{
					MessageBox.Show($"Failed to check environment compatibility for application.", appDisplay, MessageBoxButton.OK, MessageBoxImage.Error);
				}
				return false;
			});
			return result;
		}

		public static void TerminateProcess(int exitCode = 0)
		{
			// Logs the code in decimal and hex; for example, ExitCodeSetupTestPassed appears as
			// 48128 (0xBC00).
			DebugLogger.Instance.Log($"Terminating process... exit code is {exitCode} (0x{exitCode:X})");
			Environment.Exit(exitCode);
			Thread.Sleep(TimeoutExitMs);// give process time to process closure cascade (e.g. other threads)
		}

		/// <summary>
		/// Maps WPF taskbar progress states to the Code Pack equivalents, with None mapping to
		/// NoProgress. Any other value throws.
		/// </summary>
		public static TaskbarProgressBarState ToApiTaskbarProgressBarState(TaskbarItemProgressState progressState)
		{
			switch (progressState)
			{
				case TaskbarItemProgressState.Error:
					return TaskbarProgressBarState.Error;
				case TaskbarItemProgressState.Indeterminate:
					return TaskbarProgressBarState.Indeterminate;
				case TaskbarItemProgressState.None:
					return TaskbarProgressBarState.NoProgress;
				case TaskbarItemProgressState.Normal:
					return TaskbarProgressBarState.Normal;
				case TaskbarItemProgressState.Paused:
					return TaskbarProgressBarState.Paused;
			}
			throw new ArgumentOutOfRangeException(nameof(progressState));
		}

		#endregion

		protected void InitializeDebugLogging(bool isInstanceIdLogged)
		{
			// Should be invoked when debug logging is necessary
			Exception exception = null;
			string debugLogDirectory = DirPathOdsDefault;
			CultureInfo threadUICultureBackup = Thread.CurrentThread.CurrentUICulture;
			try
			{
				// The thread UI culture is switched only for the registry read. The finally block
				// restores the saved culture even if the read throws.
				UI.Windows.Utils.SetCurrentThreadUICulture(null);
				debugLogDirectory = RegistryBase.GetDebugLoggingDirectoryPath();
			}
			catch (Exception ex)
			{
				exception = ex;
				Console.WriteLine("Failed to read saved ODS directory path: " + ex.Message);
				debugLogDirectory = DirPathOdsDefault;
			}
			finally
			{
				UI.Windows.Utils.SetCurrentThreadUICulture(threadUICultureBackup);
			}

			if (exception == null)
			{
				// A relative path is rejected in favour of the default. A FormatException is
				// recorded so the problem is logged once the directory is set.
				if (!FileSystem.ContainsAbsolutePath(debugLogDirectory))
				{
					exception = new FormatException("Directory path is not an absolute path.");
					debugLogDirectory = DirPathOdsDefault;
				}
			}

			// Set before the error entry below is logged, so that entry goes to the chosen
			// directory.
			DebugLogger.PredefinedDirPath = debugLogDirectory;
			if (exception != null)
			{
				DebugLogger.Instance.Log($"Errors configuring ODS logging directory. {exception.Message}", DebugLogger.LogLevel.error);
			}
			DebugLogger.Level = DebugLogger.LogLevel.error;
			DebugLogger.Level = DebugLogger.LogLevel.trace;
			if (isInstanceIdLogged)
			{
				DebugLogger.Start(InstanceId);
			}
			else
			{
				DebugLogger.Start();
			}
		}

		/// <summary>
		/// Builds a two-line log entry with the full command line, including the program path, and
		/// the user SID with elevation status. Arguments "app.exe" and "-x" give "Command line:
		/// app.exe -x". usePadding adds one space before each line.
		/// </summary>
		private static void DebugLogStartInfo(string[] args, bool usePadding = false)
		{
			// Append process arguments if any
			string cmdLine = "Command line: ";
			foreach (string arg in args)
			{
				cmdLine += arg + " ";
			}
			// Append current process user identity
			bool isElevated = false;
			UI.Windows.DllExports.Shell32.ExecuteExported(() =>
			{
				isElevated = UI.Windows.DllExports.Shell32.IsUserAnAdmin();
			});
			string userSidStr = $"User SID: {UserIdentities.GetCurrentUserSID()} " + $"({(isElevated ? "elevated" : "not elevated")})";
			string pad = usePadding ? " " : string.Empty;
			string startupLogString = $"{Environment.NewLine}" + $"             {pad}{cmdLine.TrimEnd()}{Environment.NewLine}" + $"             {pad}{userSidStr}";
			DebugLogger.Instance.Log(startupLogString);
		}

		public void ScheduleAction(Action action)
		{
			// Replaces any action scheduled earlier; only the latest one runs.
			this.ScheduledAction = action;
		}

		protected virtual void InvokeScheduledAction()
		{
			if (this.ScheduledAction != null)
			{
				this.ScheduledAction();
				// Cleared only after the action returns, so an action that throws stays scheduled.
				this.ScheduledAction = null;
			}
		}

		public void ScheduleError(string error)
		{
			lock (this.ScheduledErrors)
			{
				this.ScheduledErrors.Add(error);
			}
		}

		protected virtual void DisplayScheduledErrorsAndExit(string appNameDisplay)
		{
			// https://stackoverflow.com/questions/45522234/displaying-a-messagebox-from-the-gui-thread?r=SearchResults
			// https://docs.microsoft.com/en-us/dotnet/api/system.media.systemsounds.hand?redirectedfrom=MSDN&view=netframework-4.7.2
			if (ScheduledErrors.Count > 0)
			{
				// Runs on a background task, so the caller returns at once. Under the lock, each
				// error is shown in a modal box in order, and then the process ends.
				Task terminate = new Task(() =>
				{
					lock (this.ScheduledErrors)
					{
						// A failing message box stops the remaining errors from being shown, but
						// the process still terminates.
						try
						{
							foreach (string error in ScheduledErrors)
							{
								MessageBox.Show(error, appNameDisplay, MessageBoxButton.OK, MessageBoxImage.Error);
							}
						}
						catch (Exception ex)
						{
							DebugLogger.Instance.Log(ex);
						}
					}
					DebugLogger.Instance.Log($"Scheduled errors displayed, exiting...");
					TerminateProcess();
				});
				terminate.Start();
			}
		}

		private bool CheckDotnetFrameworkVersion(int minAffordableRelease, string minAffordableVersionLogDisplay = "minimal affordable")
		{
			bool result = false;
			// Reads the 32-bit view of HKLM, where the framework setup key is looked up.
			RegistryKey rkDotnetReleases = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
			using (RegistryKey subKey = rkDotnetReleases?.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
			{
				string checkResult = string.Empty;
				object releaseKeyVal = null;
				if (subKey != null)
				{
					releaseKeyVal = subKey.GetValue("Release");
					// The value must be an integer. With the minimum of 528040, a release of
					// 528040 passes and a release of 461808 fails.
					if (releaseKeyVal != null && releaseKeyVal is int releaseKeyValInt)
					{
						if (releaseKeyValInt >= minAffordableRelease)
						{
							result = true;
							checkResult = $".NET Framework version >= {minAffordableVersionLogDisplay} installed (release {releaseKeyValInt}), setup test passed";
						}
						else
						{
							checkResult = $".NET Framework version < {minAffordableVersionLogDisplay} installed (release {releaseKeyValInt}), setup test failed";
						}
					}
					else
					{
						checkResult = @".NET Framework release 32-bit Registry key (HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\)" + $"Release value is not valid, setup test failed";
					}
				}
				else
				{
					checkResult = @".NET Framework release 32-bit Registry key (HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\)" + $" does not exist, setup test failed";
				}
				Console.Write(checkResult);
				DebugLogger.Instance.Log(checkResult);
			}
			return result;
		}

		/// <summary>
		/// The "runas" verb with shell execution raises an elevation prompt. If the user declines,
		/// Process.Start throws Win32Exception and the method returns false while the app keeps
		/// running. On success the app shuts down and calls ExitApp.
		/// </summary>
		public bool RestartAsAdministrator(string commandLineArguments = "")
		{
			// Use an Admin account
			ProcessStartInfo procInfo = new ProcessStartInfo();
			procInfo.UseShellExecute = true;
			string exePath = Process.GetCurrentProcess().MainModule.FileName;
			procInfo.WorkingDirectory = Path.GetDirectoryName(exePath);
			procInfo.FileName = Path.GetFileName(exePath);
			procInfo.Arguments = commandLineArguments;
			procInfo.Verb = "runas";

			Process uesProcess;
			try
			{
				uesProcess = Process.Start(procInfo);
				uesProcess.Exited += (sender, e) => 
					{
						DebugLogger.Instance.Log($"Process {exePath} exited\n" 
							+ $"Exit time: {uesProcess.ExitTime}, exit code: {uesProcess.ExitCode}, elapsed time Ms: {Math.Round((uesProcess.ExitTime - uesProcess.StartTime).TotalMilliseconds)}");
					};
				// Waits briefly after starting the new process, then shuts down and waits again
				// before exiting.
				Thread.Sleep(TimeoutStartupMs);
				Shutdown();
				Thread.Sleep(TimeoutShutdownMs);
				ExitApp(0);
			}
			catch (Win32Exception)
			{
				return false;
			}
			return true;
		}

		public virtual void ExitApp(int exitCode = 0)
		{
			TerminateProcess(exitCode);
		}

		public bool GetFunctionalityFlagValue(string key)
		{
			return FunctionalityFlags.ContainsKey(key) ? FunctionalityFlags[key] : false;
		}
	} // class UIApp
} // namespace Jalsalio.UI.WPF.Application
