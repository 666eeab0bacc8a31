using System;
using System.Runtime.InteropServices;
using System.Security;
using System.IO;
using Jalsalio.UI.Windows.DllExports;
using Jalsalio.UI.Windows;

namespace Jalsalio.UI.BCWipe.Shared.DllExports {
  /// <summary>
  /// Static wrapper for PrivacyGuard.dll
  /// </summary>
  public class PrivacyGuard : DllExport {

    /// <summary>
    /// Exported function name to use in message box description and
    /// export bind.
    /// </summary>
    public const string ExportedFunctionNameGetState = @"privacyGuardUtility_getState";

    /// <summary>
    /// Exported function name to use in message box description and
    /// export bind.
    /// </summary>
    public const string ExportedFunctionNameSetState = @"privacyGuardUtility_setState";

    /// <summary>
    /// Exported function name to use in message box description and
    /// export bind.
    /// </summary>
    public const string ExportedFunctionNameGetConfig = @"privacyGuardUtility_getConfig";

    /// <summary>
    /// Exported function name to use in message box description and
    /// export bind.
    /// </summary>
    public const string ExportedFunctionNamePerformActions = @"privacyGuardUtility_performActions";

    /// <summary>
    /// Exported function name to use in message box description and
    /// export bind.
    /// </summary>
    public const string ExportedFunctionNameFreeBuffer = @"privacyGuardUtility_freeBuffer";

    /// <summary>
    /// File name to be loaded
    /// </summary>
    public static string FileName => @"PrivacyGuard.dll";

    /// <summary>
    /// Common proper exported function return value checking
    /// </summary>
    /// <param name="value">A returned value</param>
    /// <param name="exportedFunctionNameDisplay">Exported function name displayed in exceptions</param>
    public static void ValidateReturnValue(object value, string exportedFunctionNameDisplay) {
      // Only one inner exception is chosen. It is then wrapped in an outer
      // InvalidOperationException, so callers must look at InnerException to tell a signature
      // failure from an I/O failure.
      Exception ex = null;

      // A null value can only come from a boxed result that was never set. A native IntPtr result
      // is never null.
      if (value == null) {
        ex = new InvalidOperationException(FileName + @" of user " + UserIdentities.GetCurrentUserSID() + @"" +
          "\" " + exportedFunctionNameDisplay + "() call returned null");
      } else {
        // The value must be a boxed IntPtr, or the cast throws InvalidCastException. Only the low
        // 32 bits are read, so a code such as 5 maps to SignatureInvalid.
        var returnValue = (ExportedFunctionReturnValue)((System.IntPtr)value).ToInt32();

        if (returnValue == ExportedFunctionReturnValue.InvalidFormat) {
          ex = new ArgumentException("Invalid data format");
        } else if (returnValue == ExportedFunctionReturnValue.ElementNotFound) {
          ex = new FileNotFoundException("Element not found");
        } else if (returnValue == ExportedFunctionReturnValue.ErrorReadingFile) {
          ex = new IOException("Configuration file reading impossibility");
        } else if (returnValue == ExportedFunctionReturnValue.SignatureInvalid) {
          ex = new SecurityException("Invalid configuration file signature");
        } else if (returnValue != ExportedFunctionReturnValue.Success) {
          ex = new InvalidOperationException(string.Format(
            "{0} of user {1} {2}() call returned {3}",
            FileName, UserIdentities.GetCurrentUserSID(), exportedFunctionNameDisplay, value));
        }
      }

      // Success leaves ex null, and the method returns without throwing.
      if (ex != null) {
        throw new InvalidOperationException(FileName + @" " + exportedFunctionNameDisplay + @"() call failed",
          ex);
      }
    }

    /// <summary>
    /// The private constructor blocks instances. The imports are only reached through the static
    /// members.
    /// </summary>
    private PrivacyGuard() {
      //Static class, no instances
    }

    /// <inheritdoc/>
    public new static void ExecuteExported(System.Action callWrapper) => DllExport.ExecuteExported(FileName, callWrapper);

    #region Imports

    /// <summary>
    /// Strings are marshalled as ANSI, so the SID must be ANSI text. On success the native side
    /// fills ppBf and pBfSize, and the buffer must be released with FreeBuffer.
    /// </summary>
    [System.Obsolete("Should be used within P/Invoke errors handling code, for example Jalsalio.UI.BCWipe.Shared.DllExports.PrivacyGuard.ExecuteExported()")]
    [DllImport(@"BCWipe Privacy Guard\PrivacyGuard.dll", EntryPoint = ExportedFunctionNameGetState,
      SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern IntPtr GetState(
      [MarshalAs(UnmanagedType.LPStr)] string szSid, ref IntPtr ppBf, ref IntPtr pBfSize);

    /// <summary>
    /// The IntPtr result is the status code, to be checked with ValidateReturnValue. bfSize is
    /// expected to match the marshalled length of pBf.
    /// </summary>
    [System.Obsolete("Should be used within P/Invoke errors handling code, for example Jalsalio.UI.BCWipe.Shared.DllExports.PrivacyGuard.ExecuteExported()")]
    [DllImport(@"BCWipe Privacy Guard\PrivacyGuard.dll", EntryPoint = ExportedFunctionNameSetState,
      SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern IntPtr SetState([MarshalAs(UnmanagedType.LPStr)] string szSid,
      [MarshalAs(UnmanagedType.LPStr)] string pBf, int bfSize);

    /// <summary>
    /// This releases buffers allocated by this DLL, such as those from GetState, GetConfig and
    /// PerformActions. It must not be given memory allocated elsewhere.
    /// </summary>
    [System.Obsolete("Should be used within P/Invoke errors handling code, for example Jalsalio.UI.BCWipe.Shared.DllExports.PrivacyGuard.ExecuteExported()")]
    [DllImport(@"BCWipe Privacy Guard\PrivacyGuard.dll", EntryPoint = ExportedFunctionNameFreeBuffer,
      SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern IntPtr FreeBuffer(IntPtr pBf);

    /// <summary>
    /// The output buffer in pBfOut follows the same ownership rule as in GetState and must be
    /// released with FreeBuffer.
    /// </summary>
    [System.Obsolete("Should be used within P/Invoke errors handling code, for example Jalsalio.UI.BCWipe.Shared.DllExports.PrivacyGuard.ExecuteExported()")]
    [DllImport(@"BCWipe Privacy Guard\PrivacyGuard.dll", EntryPoint = ExportedFunctionNamePerformActions,
      SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern IntPtr PerformActions([MarshalAs(UnmanagedType.LPStr)] string szSid,
      [MarshalAs(UnmanagedType.LPStr)] string pBfIn, int bfSInSize, ref IntPtr pBfOut, ref IntPtr bfSOutSize);

    /// <summary>
    /// Like GetState, this returns a status code and a native buffer that the caller must free.
    /// </summary>
    [System.Obsolete("Should be used within P/Invoke errors handling code, for example Jalsalio.UI.BCWipe.Shared.DllExports.PrivacyGuard.ExecuteExported()")]
    [DllImport(@"BCWipe Privacy Guard\PrivacyGuard.dll", EntryPoint = ExportedFunctionNameGetConfig,
      SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern IntPtr GetConfig([MarshalAs(UnmanagedType.LPStr)] string szSid, ref IntPtr ppBf, ref IntPtr pBfSize);

    /// <summary>
    /// Exported function return value enumeration
    /// </summary>
    public enum ExportedFunctionReturnValue {
      /// <summary>
      /// Initial value state
      /// </summary>
      Init = -1,
      /// <summary>
      /// Returned by an exported function on success
      /// </summary>
      Success = 0,
      /// <summary>
      /// Invalid format detected in input buffer
      /// </summary>
      InvalidFormat = 1,
      /// <summary>
      /// This code maps to FileNotFoundException in ValidateReturnValue.
      /// </summary>
      ElementNotFound = 2,
      /// <summary>
      /// Could not read the file (does not exist or no access permission)
      /// </summary>
      ErrorReadingFile = 3,
      /// <summary>
      /// Could not write the file (no permissions)
      /// </summary>
      ErrorWritngFile = 4,
      /// <summary>
      /// JSON signature is not correct
      /// </summary>
      SignatureInvalid = 5,
      /// <summary>
      /// An unexpected error occurred working with classes
      /// </summary>
      InvalidObject = 6,
      /// <summary>
      /// An unexpected error occurred: invalid action function
      /// </summary>
      InvalidFunction = 7,
      /// <summary>
      /// An unexpected error occurred: action function returned a negative value
      /// </summary>
      InvalidFunctionResult = 8,
      /// <summary>
      /// An unexpected error occurred: no action found to execute
      /// </summary>
      NoActionFound = 9,
      /// <summary>
      /// A memmory allocation error occurred
      /// </summary>
      NoMemory = 10,
    }

    #endregion Imports
  }
}
