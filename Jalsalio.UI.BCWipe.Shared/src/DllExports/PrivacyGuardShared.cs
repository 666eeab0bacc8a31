/*
 * Declares P/Invoke entry points into PrivacyGuard.dll that read and write state for an szSid
 * string, perform actions, read configuration and release native buffers. Every import uses the
 * Cdecl convention, ANSI string marshalling and SetLastError, so Marshal.GetLastWin32Error can
 * read the native error code after a call. Data comes back through ref IntPtr pointer and size
 * pairs rather than managed arrays.
 */
using System;
using System.Runtime.InteropServices;
using Jalsalio.UI.BCWipe.Shared.Utils;

namespace Jalsalio.UI.BCWipe.Shared.DllExports {
  public class PrivacyGuardShared {
    public const string FileName = "PrivacyGuard.dll";
    /// <summary>
    /// The Obsolete attribute makes every direct call site raise a compiler warning. ppBf and
    /// pBfSize receive a native buffer pointer and its size, and the IntPtr result is the native
    /// return value.
    /// </summary>
    [DllImport(@"..\..\BCWipe Privacy Guard\PrivacyGuard.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "privacyGuardUtility_getState", CharSet = CharSet.Ansi, SetLastError = true)]
    //only used in Jalsalio.UI.Windows.Utils.InvokeDllFunction() or other low-level code
    [Obsolete("Should be used within P/Invoke errors handling code, for example Jalsalio.UI.Windows.Utils.InvokeDllFunction()")]
    public static extern IntPtr GetState(string szSid, ref IntPtr ppBf, ref IntPtr pBfSize);
    /// <summary>
    /// pBf travels as an ANSI string, with its length given separately in bfSize.
    /// </summary>
    [DllImport(@"..\..\BCWipe Privacy Guard\PrivacyGuard.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "privacyGuardUtility_setState", CharSet = CharSet.Ansi, SetLastError = true)]
    //only used in Jalsalio.UI.Windows.Utils.InvokeDllFunction() or other low-level code
    [Obsolete("Should be used within P/Invoke errors handling code, for example Jalsalio.UI.Windows.Utils.InvokeDllFunction()")]
    public static extern IntPtr SetState(string szSid, string pBf, int bfSize);
    /// <summary>
    /// Takes a native buffer pointer back to the library. Pointers received through ppBf or pBfOut
    /// are unmanaged memory that the garbage collector does not track.
    /// </summary>
    [DllImport(@"..\..\BCWipe Privacy Guard\PrivacyGuard.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "privacyGuardUtility_freeBuffer", CharSet = CharSet.Ansi, SetLastError = true)]
    //only used in Jalsalio.UI.Windows.Utils.InvokeDllFunction() or other low-level code
    [Obsolete("Should be used within P/Invoke errors handling code, for example Jalsalio.UI.Windows.Utils.InvokeDllFunction()")]
    public static extern IntPtr FreeBuffer(IntPtr pBf);
    /// <summary>
    /// pBfIn and bfSInSize go in, and a native buffer pointer with its size comes back through
    /// pBfOut and bfSOutSize.
    /// </summary>
    [DllImport(@"..\..\BCWipe Privacy Guard\PrivacyGuard.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "privacyGuardUtility_performActions", CharSet = CharSet.Ansi, SetLastError = true)]
    //only used in Jalsalio.UI.Windows.Utils.InvokeDllFunction() or other low-level code
    [Obsolete("Should be used within P/Invoke errors handling code, for example Jalsalio.UI.Windows.Utils.InvokeDllFunction()")]
    public static extern IntPtr PerformActions(string szSid, string pBfIn, int bfSInSize, ref IntPtr pBfOut, ref IntPtr bfSOutSize);
    /// <summary>
    /// Same signature as GetState but without the Obsolete attribute, so direct calls compile
    /// without a warning.
    /// </summary>
    [DllImport(@"..\..\BCWipe Privacy Guard\PrivacyGuard.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "privacyGuardUtility_getConfig", CharSet = CharSet.Ansi, SetLastError = true)]
    public static extern IntPtr GetConfig(string szSid, ref IntPtr ppBf, ref IntPtr pBfSize);
  }
}
