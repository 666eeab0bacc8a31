/*
 * Keeps a WPF application to one running instance per process name, using a named mutex in the
 * global namespace. WrapConcurrencySafe creates or opens that mutex with an access rule for every
 * user and tries to take it without waiting. If it gets the mutex, it runs the caller's main and
 * releases the mutex afterwards. If not, it runs the caller's callback or brings the existing
 * process's window forward and exits. The constructor passes false to the base class, so the
 * instance id is not logged.
 */
using Jalsalio.UI.Windows;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Windows;

namespace Jalsalio.UI.WPF.Application
{
	/// <summary>
	/// Common application object to pass around.
	/// </summary>
	public abstract class SingleInstanceUIApp : UIApp
	{
		#region Configuration

		private static readonly string _processName = Process.GetCurrentProcess().ProcessName;

		public override int TimeoutSetupTestMs => 0;

		#endregion

		#region Constructor

		public SingleInstanceUIApp() : base(false)
		{
			this.Startup += SingleInstanceUIApp_Startup;
			this.Activated += SingleInstanceUIApp_Activated;
		}

		#endregion

		#region Methods

		/// <summary>
		/// For process name "MyApp" this yields "Global\{MyApp}"; the Global prefix makes the name
		/// visible across sessions.
		/// </summary>
		public static string GetMutexName(string processName) => $"Global\\{{{processName}}}";

		private static readonly string _mutexName = GetMutexName(Process.GetCurrentProcess().ProcessName);

		public static bool IsAlreadyRunning(string processName)
		{
			string mutexName = GetMutexName(processName);
			// If the mutex already exists, initiallyOwned is ignored. WaitOne with a zero timeout
			// then fails only while another thread or process holds the mutex.
			Mutex appMutex = new Mutex(true, mutexName);
			return !appMutex.WaitOne(TimeSpan.Zero, false);
		}

		public static void WrapConcurrencySafe(Action main, Action ifAlreadyRunning = null)
		{
			string mutexName = _mutexName;
			bool createdNew;
			// Granting full control to the world SID lets processes under other accounts open the
			// same mutex rather than failing with access denied.
			MutexAccessRule allowRule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);
			MutexSecurity securitySettings = new MutexSecurity();
			securitySettings.AddAccessRule(allowRule);
			using (Mutex mutex = new Mutex(false, mutexName, out createdNew, securitySettings))
			{
				bool hasHandle = false;
				try
				{
					// Pattern based on:
					// https://stackoverflow.com/questions/229565/what-is-a-good-pattern-for-using-a-global-mutex-in-c
					// https://stackoverflow.com/questions/19657178/c-sharp-check-if-another-instance-of-application-is-running
					// https://codereview.stackexchange.com/questions/159496/check-if-another-instance-of-my-application-is-running
					// https://stackoverflow.com/questions/4665356/mutex-threadaccessrule-blocked-because-physical-object-belongs-to-another-user-s/4665375#4665375
					// https://docs.microsoft.com/en-us/windows/win32/sync/using-named-objects
					try
					{
						// A zero timeout only polls, so a second instance never blocks waiting for
						// the first to exit.
						hasHandle = mutex.WaitOne(TimeSpan.Zero, false);
						if (!hasHandle)
						{
							if (ifAlreadyRunning != null)
							{
								try
								{
									ifAlreadyRunning();
								}
								catch (Exception ex)
								{
									// Failures in the caller's callback are only written to the
									// console. Main is not run, since another instance is running.
									Console.Write(ex);
								}
							}
							else
							{
								UI.Windows.WindowSubsystem.ShowProcessMainWindow(_processName);
								Environment.Exit(0);
								Thread.Sleep(500);
							}
							// Skips main; the finally block releases nothing because hasHandle is
							// still false.
							return;
						}
					}
					catch (AbandonedMutexException)
					{
						// The previous owner ended without releasing the mutex, but this thread
						// now owns it, so main still runs and the mutex is released afterwards.
						hasHandle = true;
					}

					main();
				}
				finally
				{
					// ReleaseMutex throws when called by a thread that does not own the mutex, so
					// it runs only after a successful wait.
					if (hasHandle)
						mutex.ReleaseMutex();
				}
			}
		}

		#endregion

		#region Event handlers

		private void SingleInstanceUIApp_Startup(object sender, StartupEventArgs e) { /*Nothing to setup anymore*/ }
		
		private void SingleInstanceUIApp_Activated(object sender, EventArgs e)
		{
			if (MainWindow != null) MainWindow.Closing += MainWindow_Closing;
		}

		private void MainWindow_Closing(object sender, CancelEventArgs e)
		{
			// Nothing to do anymore;
		}

		#endregion
	} // class SingleInstanceUIApp
} // namespace Jalsalio.UI.WPF.Application
