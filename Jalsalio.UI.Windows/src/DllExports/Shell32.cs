using System;
using System.Runtime.InteropServices;

namespace Jalsalio.UI.Windows.DllExports
{
    /// <summary>
    /// Static wrapper for shell32.dll
    /// </summary>
    public class Shell32 : DllExport
    {
        public new static string FileName => "shell32.dll";

        public new static void ExecuteExported(Action callWrapper) => DllExport.ExecuteExported(FileName, callWrapper);

        /// <summary>
        /// Returns an HRESULT; the taskbar groups the process's windows under the given id.
        /// </summary>
        [DllImport("shell32.dll", SetLastError = true)]
        public static extern int SetCurrentProcessExplicitAppUserModelID([MarshalAs(UnmanagedType.LPWStr)] string appID);

        [DllImport("shell32.dll")]
        public static extern bool IsUserAnAdmin();
    }
}
