/*
 * Declares P/Invoke bindings to a native language-file library loaded from Shared/. A dictionary
 * handle is obtained from LoadLang and then passed to TranslateStrCompatW and Reset. Each native
 * call is meant to run inside an Action handed to ExecuteExported, which supplies this library's
 * file name to the base DllExport helper.
 */
using System;
using System.Runtime.InteropServices;

using Jalsalio.UI.Windows.DllExports;

namespace Jalsalio.UI.Resources.DllExports
{
    public class LangFile2 : DllExport
    {
        /// <summary>
        /// Writes the dictionary handle into phDict, and the bool result reports success.
        /// SetLastError lets the native error code be read afterwards through
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("Shared/langfile2.dll", EntryPoint = "lfLoadLang", SetLastError = true, CharSet = CharSet.Unicode)]
        [Obsolete("Should be used within P/Invoke errors handling code, for example Jalsalio.UI.Resources.DllExports.LangFile2.ExecuteExported()")]
        public static extern bool LoadLang([MarshalAs(UnmanagedType.LPWStr)] string p, ref IntPtr phDict);

        [DllImport("Shared/langfile2.dll", EntryPoint = "lfReset", SetLastError = true, CharSet = CharSet.Unicode)]
        [Obsolete("Should be used within P/Invoke errors handling code, for example Jalsalio.UI.Resources.DllExports.LangFile2.ExecuteExported()")]
        public static extern void Reset(IntPtr hDict);

        /// <summary>
        /// Cdecl is declared here and on FreeBuffer, while LoadLang and Reset use the platform
        /// default. A mismatch with the native export corrupts the stack on 32-bit x86.
        /// </summary>
        [DllImport("Shared/langfile2.dll", EntryPoint = "lfTranslateStrCompatW", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        [Obsolete(
            "Should be used within P/Invoke errors handling code, for example Jalsalio.UI.Resources.DllExports.LangFile2.ExecuteExported()\nThis function requires to have resources to be freed by means of LangFile2.FreeBuffer()")
        ]
        public static extern IntPtr TranslateStrCompatW(IntPtr hDict, [MarshalAs(UnmanagedType.LPWStr)] string key, ref IntPtr bufferToBeFree);

        [DllImport("Shared/langfile2.dll", EntryPoint = "FreeBuffer", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        [Obsolete("Should be used within P/Invoke errors handling code, for example Jalsalio.UI.Resources.DllExports.LangFile2.ExecuteExported()")]
        public static extern bool FreeBuffer(IntPtr pBuffer);

        /// <summary>
        /// The new modifier hides the base static member, so only code that names LangFile2 sees
        /// this value.
        /// </summary>
        public new static string FileName => "langfile2.dll";

        /// <summary>
        /// Default private constructor, this is a utility class
        /// </summary>
        private LangFile2() { }

        /// <summary>
        /// The caller passes only the action wrapping the native calls, and this method adds the
        /// file name.
        /// </summary>
        public new static void ExecuteExported(Action callWrapper)
        {
            DllExport.ExecuteExported(FileName, callWrapper);
        }
    }
}
