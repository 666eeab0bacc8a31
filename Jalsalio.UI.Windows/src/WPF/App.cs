/*
 * Keeps a single running instance of a WPF application per process name, and lets an application
 * relaunch itself elevated. At Startup a named mutex, visible across processes, decides whether
 * this process is the first. A later process tries to bring the existing main window forward,
 * otherwise logs, asks the optional callback or shows a message, and shuts down unless the
 * callback says not to. The mutex is released when the main window closes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Threading;

namespace Jalsalio.UI.Windows.WPF
{
	public class SingleInstanceApp : UIApp
    {
		private static readonly string _processName = Process.GetCurrentProcess().ProcessName;
		/// <summary>
		/// Requested as owned when the type initializes; a process that finds the name already held
		/// does not get ownership, which WaitOne in Startup then detects.
		/// </summary>
		private static readonly System.Threading.Mutex _mutex = new System.Threading.Mutex(true, _processName);
		private Func<bool> _processWithoutWindowExistsFunction;
		
		/// <summary>
		/// Holds the callback's answer; false keeps this later process running. Protected so
		/// derived apps can read it.
		/// </summary>
		protected bool _isImmediateShutdownRequired = true;

        public SingleInstanceApp(Func<bool> processWithoutWindowExistsFunction = null)
		{
			_processWithoutWindowExistsFunction = processWithoutWindowExistsFunction;
			Startup += SingleInstanceApp_Startup;
			Activated += SingleInstanceApp_Activated;
		}

		private void SingleInstanceApp_Startup(object sender, StartupEventArgs e)
        {
			// Zero timeout: succeeds at once for the owning first instance and fails immediately
			// when another process holds the mutex.
			if (_mutex.WaitOne(TimeSpan.Zero))
				return;

			if (!WindowUtils.ShowProcessMainWindow(_processName))
			{
				Logger.Instance.Log("Process " + _processName + " is already running without a main window or with higher startup privileges");
				if (_processWithoutWindowExistsFunction != null)
				{
					_isImmediateShutdownRequired = _processWithoutWindowExistsFunction();
					if (!_isImmediateShutdownRequired)
					{
						return;
					}
				}
				else
				{
					MessageBox.Show("Application is already running without a main window or with higher startup privileges.",
						_processName, MessageBoxButton.OK, MessageBoxImage.Error);
				}
			}

			Shutdown();
		}

		private void SingleInstanceApp_Activated(object sender, EventArgs e)
        {
			// Activated can fire many times, so this may attach the Closing handler more than
			// once.
			if (MainWindow != null)
				MainWindow.Closing += MainWindow_Closing;
		}

		private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
			try
			{
				// ReleaseMutex throws ApplicationException when this thread does not own the
				// mutex, e.g. when Closing runs a repeated handler.
				_mutex.ReleaseMutex();
			}
			catch (ApplicationException) {}
        }
	}

	public class UIApp : Application
	{
		/// <summary>
		/// Starts this executable again through the shell with the 'runas' verb, which asks for
		/// elevation, then shuts the current app down. Returns false and keeps the app running when
		/// the start throws Win32Exception, such as when the user declines the elevation prompt.
		/// </summary>
		public bool RestartAsAdministrator(string arguments = "")
		{
			ProcessStartInfo processStartInfo = new ProcessStartInfo();
			processStartInfo.UseShellExecute = true;
			string exePath = Process.GetCurrentProcess().MainModule.FileName;
			processStartInfo.WorkingDirectory = Path.GetDirectoryName(exePath);
			processStartInfo.FileName = Path.GetFileName(exePath);
			processStartInfo.Arguments = arguments;
			processStartInfo.Verb = "runas";
			try
			{
				Process.Start(processStartInfo);
				Shutdown();
			}
			catch (System.ComponentModel.Win32Exception)
			{
				return false;
			}
			return true;
		}
	}
}
