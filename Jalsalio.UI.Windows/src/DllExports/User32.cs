/*
 * Declares the user32.dll imports for showing, styling and menu-tracking windows, with the
 * constants they take. GWL_STYLE reads and writes the style bits through GetWindowLong and
 * SetWindowLong. TrackPopupMenuEx with TPM_RETURNCMD gives back a SystemMenuCommand. Calls run
 * through this class's ExecuteExported name user32.dll when an entry point is missing.
 */
using System;
using System.Runtime.InteropServices;

namespace Jalsalio.UI.Windows.DllExports
{
    /// <summary>
    /// Static wrapper for user32.dll
    /// </summary>
    public class User32 : DllExport
    {
        public new static string FileName => "user32.dll";

        /// <summary>
        /// This overload is needed because the base ExecuteExported(Action) reads the base
        /// FileName, which is null.
        /// </summary>
        public new static void ExecuteExported(Action callWrapper) => DllExport.ExecuteExported(FileName, callWrapper);

        public const int SW_SHOWNORMAL = 1;

        public const int GWL_STYLE = -16;

        /// <summary>
        /// WS_MAXIMIZEBOX and the next constant are bits of the GWL_STYLE value. Reading the style,
        /// clearing a bit (style &amp; ~WS_MAXIMIZEBOX) and writing it back with SetWindowLong
        /// removes that caption button.
        /// </summary>
        public const int WS_MAXIMIZEBOX = 0x00010000;

        public const int WS_MINIMIZEBOX = 0x00020000;

        /// <summary>
        /// Makes TrackPopupMenuEx return the chosen command instead of posting it.
        /// </summary>
        public const uint TPM_RETURNCMD = 0x0100;

        /// <summary>
        /// Window menu commands, as TrackPopupMenuEx returns them with TPM_RETURNCMD (None when the
        /// menu is dismissed).
        /// </summary>
        public enum SystemMenuCommand
        {
            None = 0,
            Size = 0xF000,
            Move = 0xF010,
            Minimize = 0xF020,
            Maximize = 0xF030,
            Close = 0xF060,
            /// <summary>
            /// These Win32 names hold the same values as Size, Move and Close, so either name
            /// matches the same returned command.
            /// </summary>
            SC_SIZE = Size,
            SC_MOVE = Move,
            SC_CLOSE = Close,
        }

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll")]
        public static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        /// <summary>
        /// x and y are screen coordinates. With TPM_RETURNCMD the int returned casts to
        /// SystemMenuCommand.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int TrackPopupMenuEx(IntPtr hMenu, uint uFlags, int x, int y, IntPtr hWnd, IntPtr lptpm);

        [DllImport("user32.dll")]
        public static extern bool SetCursorPos(int x, int y);
    }
}
