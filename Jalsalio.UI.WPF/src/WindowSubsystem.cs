using System.Windows;
using System.Windows.Interop;

namespace Jalsalio.UI.WPF
{
	/// <summary>
	/// Thread-safe WPF window-related operations.
	/// </summary>
	public class WindowSubsystem
	{
		/// <summary>
		/// Disable specified window minimization.
		/// </summary>
		/// <param name="window">Window to disable minimization for.</param>
		public static void DisableMinimization(Window window)
		{
			// The handle is zero until the window's source has been created, so this call belongs
			// in or after SourceInitialized.
			UI.Windows.WindowSubsystem.DisableMinimization(new WindowInteropHelper(window).Handle);
		}

		/// <summary>
		/// Disable specified window maximization.
		/// </summary>
		/// <param name="window">Window to disable maximization for.</param>
		public static void DisableMaximization(Window window)
		{
			// The same handle requirement applies here: the window must already have a source, so
			// call this in or after SourceInitialized.
			UI.Windows.WindowSubsystem.DisableMaximization(new WindowInteropHelper(window).Handle);
		}
	} // class WindowSubsystem
} // namespace Jalsalio.UI.WPF
