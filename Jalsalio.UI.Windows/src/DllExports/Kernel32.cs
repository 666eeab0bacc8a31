/*
 * Declares the kernel32.dll imports and flag values used to delete a file at the next Windows
 * start and to read a process's executable path. Calls run through this class's ExecuteExported
 * name kernel32.dll when an entry point is missing.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Jalsalio.UI.Windows.DllExports
{
    /// <summary>
    /// Static wrapper for kernel32.dll
    /// </summary>
    public class Kernel32 : DllExport
    {
        /// <summary>
        /// Static members are not virtual, so DllExport.ExecuteExported(Action) still reads the
        /// base FileName, which is null. Only this overload names kernel32.dll.
        /// </summary>
        public new static string FileName => "kernel32.dll";

        public new static void ExecuteExported(Action callWrapper) => DllExport.ExecuteExported(FileName, callWrapper);

        [Flags]
        public enum MoveFileFlags : uint
        {
            DelayUntilReboot = 0x00000004,
        }

        [Flags]
        public enum ProcessAccessFlags : uint
        {
            QueryLimitedInformation = 0x00001000,
        }

        /// <summary>
        /// A null new file name with DelayUntilReboot deletes the file at the next start of Windows.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool MoveFileEx(string lpExistingFileName, string lpNewFileName, MoveFileFlags dwFlags);

        /// <summary>
        /// Gives IntPtr.Zero when the process cannot be opened; with SetLastError,
        /// Marshal.GetLastWin32Error then holds the reason.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr OpenProcess(ProcessAccessFlags dwDesiredAccess, bool bInheritHandle, int dwProcessId);

        /// <summary>
        /// On entry lpdwSize is the StringBuilder's capacity in characters. On success it holds the
        /// length written, without the terminating null. dwFlags 0 asks for a Win32 path.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool QueryFullProcessImageName(IntPtr hProcess, int dwFlags, StringBuilder lpExeName, ref int lpdwSize);
    }
}
