/*
 * Brings another process's window to the front and removes the minimize or maximize button from a
 * window, calling user32 functions through User32.ExecuteExported.
 */
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows.Diagnostics;
using Jalsalio.UI.Windows.DllExports;

using System;
using System.Diagnostics;

namespace Jalsalio.UI.Windows
{
    public static class WindowSubsystem
    {
        /// <summary>
        /// Takes the first process of that name that has a main window, then shows and activates
        /// it. Returns true when no such window exists and false when showing throws. Otherwise it
        /// returns the result of the calls below.
        /// </summary>
        public static bool ShowProcessMainWindow(string processName)
        {
            Process[] pp = Process.GetProcessesByName(processName);
            IntPtr handle = IntPtr.Zero;
            foreach (var p in pp)
            {
                if (p.MainWindowHandle != IntPtr.Zero)
                {
                    DebugLogger.Instance.Try(
                        () =>
                        {
                            handle = p.MainWindowHandle;
                        });

                    // Stops at the first match, so with several instances only one is brought
                    // forward.
                    break;
                }
            }

            if (handle != IntPtr.Zero)
            {
                try
                {
                    bool result = false;
                    User32.ExecuteExported(() =>
                    {
                        result = User32.ShowWindow(handle, 1);
                        // SetForegroundWindow runs only if ShowWindow returned true; otherwise
                        // that false is returned.
                        if (result)
                        {
                            result = User32.SetForegroundWindow(handle);
                        }
                    });
                    return result;
                }
                catch (Exception x)
                {
                    DebugLogger.Instance.Log(x);
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Reads the window style, clears the WS_MINIMIZEBOX bit and writes the style back, so
        /// every other style bit is kept.
        /// </summary>
        public static void DisableMinimization(IntPtr windowHandle)
        {
            User32.ExecuteExported(() =>
            {
                int n = User32.GetWindowLong(windowHandle, User32.GWL_STYLE);
                User32.SetWindowLong(windowHandle, User32.GWL_STYLE, n & ~User32.WS_MINIMIZEBOX);
            });
        }

        /// <summary>
        /// Same read-modify-write, clearing WS_MAXIMIZEBOX instead.
        /// </summary>
        public static void DisableMaximization(IntPtr windowHandle)
        {
            User32.ExecuteExported(() =>
            {
                int n = User32.GetWindowLong(windowHandle, User32.GWL_STYLE);
                User32.SetWindowLong(windowHandle, User32.GWL_STYLE, n & ~User32.WS_MAXIMIZEBOX);
            });
        }
    }
}
