/*
 * Finds a running process by name and brings its main window to the front. It picks the first
 * matching process that has a main window handle, then shows that window normally and makes it the
 * foreground window through User32 calls run inside ExecuteExported.
 */
namespace Jalsalio.UI.Windows
{
    using System;
    using System.Diagnostics;
    using System.Net.Sockets;
    using Jalsalio.UI.Windows.Diagnostics;
    using Jalsalio.UI.Windows.DllExports;

    /// <summary>
    /// Additional methods for working with windows
    /// </summary>
    public static class WindowUtils
    {
        /// <summary>
        /// Activates window for process in a running state
        /// </summary>
        public static bool ShowProcessMainWindow(string processName)
        {
            Process[] processes = Process.GetProcessesByName(processName);
            IntPtr mainWindow = IntPtr.Zero;

            // Processes with a zero window handle are skipped, and the loop stops at the first one
            // that has a window.
            foreach (Process process in processes)
            {
                if (process.MainWindowHandle != IntPtr.Zero)
                {
                    DebugLogger.Instance.Try(() =>
                    {
                        mainWindow = process.MainWindowHandle;
                        return new object();
                    }, ex => true, null);

                    break;
                }
            }

            // When no matching process has a window, the result is still true.
            if (mainWindow != IntPtr.Zero)
            {
                try
                {
                    bool result = false;

                    // SetForegroundWindow runs only if ShowWindow returned true; any exception is
                    // logged and returns false.
                    User32.ExecuteExported(() =>
                    {
                        result = User32.ShowWindow(mainWindow, User32.SW_SHOWNORMAL);

                        if (result)
                        {
                            result = User32.SetForegroundWindow(mainWindow);
                        }
                    });

                    return result;
                }
                catch (Exception ex)
                {
                    DebugLogger.Instance.Log(ex);
                    return false;
                }
            }
            else
            {
                // failed to find main window
                return true;
            }
        }
    }
}
