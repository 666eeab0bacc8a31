using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Jalsalio.UI.WPF
{
	/// <summary>
	/// Thread-safe WPF application dispatcher-related operations.
	/// </summary>
	public class AppDispatcherThread
	{
		/// <summary>
		/// Throws an exception from the WPF application dispatcher thread.
		/// </summary>
		/// <param name="ex">Exception to throw.</param>
		public static void Throw(Exception ex)
		{
			// The original type, message, stack trace and inner exception are flattened into the
			// message text, because the exception is rethrown on another thread and would
			// otherwise lose its original stack.
			Exception wrapperException = new Exception(ex.GetType().Name + ": " + ex.Message + " ->" + Environment.NewLine + ex.StackTrace + Environment.NewLine + $"{ex.InnerException}");

			if (System.Windows.Application.Current != null && System.Windows.Application.Current.Dispatcher != null)
			{
				// Invoke is synchronous, so the exception is raised on the dispatcher thread and
				// then propagates back to the caller through Invoke.
				System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => { throw wrapperException; }));
			}
			else
			{
				throw new InvalidOperationException($"Current application Dispatcher could not be obtained to throw exception", wrapperException);
			}
		}

		/// <summary>
		/// Runs the action and rethrows any exception through the dispatcher. A null action does
		/// nothing.
		/// </summary>
		public static void ExecuteThrowing(Action action)
		{
			try
			{
				if (action != null) action();
			}
			catch (Exception ex)
			{
				AppDispatcherThread.Throw(ex);
			}
		}

        /// <summary>
        /// Set UI culture of the main WPF application thread permanently.
        /// </summary>
        /// <param name="cultureInfo">Culture to set UI culture to, if <c>null</c> configures invariant culture.</param>
        public static void SetUICulture(CultureInfo cultureInfo = null)
		{
			if (System.Windows.Application.Current == null || System.Windows.Application.Current.Dispatcher == null)
			{
				throw new InvalidOperationException($"Current application Dispatcher could not be obtained");
			}
			if (cultureInfo == null)
			{
				cultureInfo = CultureInfo.InvariantCulture;
			}
			// Send priority runs ahead of other queued dispatcher work. The culture is set on the
			// dispatcher's own thread, not on the calling thread.
			System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() => 
				{
					Thread.CurrentThread.CurrentUICulture = cultureInfo;
				}
			));
		}
	} // class AppDispatcherThread
} // namespace Jalsalio.UI.WPF
