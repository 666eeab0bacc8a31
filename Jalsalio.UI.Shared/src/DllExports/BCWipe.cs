/*
 * Platform-invoke entry points into the native BCWipe.dll, loaded from the relative path
 * ..\Shared\BCWipe.dll. Every string is marshalled as UTF-16, and SetLastError lets callers read
 * the native error through Marshal.GetLastWin32Error. The first three imports use the default
 * calling convention and the rest use Cdecl.
 */
using System.Runtime.InteropServices;
using Jalsalio.UI.Utils;

namespace Jalsalio.UI.Shared.DllExports
{
    #region BCWipe.cs
    public static class BCWipe
    {
        #region File names
        public const string FileName = @"BCWipe.dll";
        #endregion
        #region Imports
        [DllImport(@"..\Shared\" + FileName, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern System.IntPtr EditSchemeT(System.IntPtr parentWindowHandle, string schemeNameBuffer, int buffSize);

        [DllImport(@"..\Shared\" + FileName, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool viweDirtyRecordsDialog(System.IntPtr parentWindowHandle, string mountPoint, bool stopIt);

        [DllImport(@"..\Shared\" + FileName, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern int EditSkippedListEx(System.IntPtr parentWindowHandle, string filePath);

        /// <summary>
        /// pOut is passed by reference so the native side can write a pointer back to the caller.
        /// </summary>
        [DllImport(@"..\Shared\" + FileName, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern System.IntPtr EditSkippedListStr(System.IntPtr parentWindowHandle, string text, ref System.IntPtr pOut);

        [DllImport(@"..\Shared\" + FileName, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int GetLicenseInfoJson(string path);

        [DllImport(@"..\Shared\" + FileName, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool FreeBuffer(System.IntPtr pBuffer);

        [DllImport(@"..\Shared\" + FileName, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool loadTranslation(string dllPath, string langFilePath);
        #endregion
    } 
    #endregion
}
