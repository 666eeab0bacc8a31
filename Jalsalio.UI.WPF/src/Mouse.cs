using System.Windows;
using System.Windows.Input;

namespace Jalsalio.UI.WPF
{
	/// <summary>
	/// Utilities for detecting mouse pointer state.
	/// </summary>
	public static class Mouse
	{
		/// <summary>
		/// Determine global coordinates of mouse pointer using coordinates of the window hovered over.
		/// </summary>
		/// <param name="windowHoveredOver">Window being hovered over by mouse pointer.</param>
		/// <returns>The coordinates of mouse pointer - relative to <paramref name="windowHoveredOver"/> and absolute to screen.</returns>
		public static Point GetAbsolutePosition(Window windowHoveredOver)
		{
			// GetPosition gives coordinates relative to the window, and PointToScreen turns them
			// into screen coordinates. The window must be connected to a presentation source,
			// which is the case once it has been shown.
			return windowHoveredOver.PointToScreen(System.Windows.Input.Mouse.GetPosition(windowHoveredOver));
		}
	} // class Mouse
} // namespace Jalsalio.UI.WPF
