/*
 * Exposes native functions of BCWipe.dll, loaded from the Shared subfolder, as static P/Invoke
 * methods. Every import is marked Obsolete, so a direct call raises a compiler warning and callers
 * are steered to ExecuteExported instead. ExecuteExported passes this library's file name and the
 * caller's delegate to the base DllExport.ExecuteExported. All imports use the Cdecl convention
 * and Unicode strings. Imports whose exported names differ from their C# names bind through
 * EntryPoint.
 */
using Jalsalio.UI.Windows.DllExports;
using System.Runtime.InteropServices;

namespace Jalsalio.UI.BCWipe.Shared.DllExports {

  /// <summary>
  /// Static wrapper for BCWipe.dll
  /// </summary>
  public class BCWipe : DllExport {
    /// <summary>
    /// File name to be loaded
    /// </summary>
    public static string FileName => "BCWipe.dll";

    /// <summary>
    /// A private constructor stands in for the static keyword, because a static class cannot derive
    /// from DllExport; all members are static.
    /// </summary>
    private BCWipe() {
      //Static class, no instances
    }

    /// <inheritdoc/>
    public new static void ExecuteExported(System.Action callWrapper)
      => DllExport.ExecuteExported(FileName, callWrapper);

    #region Imports

    /// <summary>
    /// The native editor writes the chosen scheme name into schemeNameBuffer, which is copied back
    /// on return. buffSize is the size the native side is told it may use.
    /// </summary>
    [System.Obsolete("Should be used within P/Invoke errors handling code, for example Jalsalio.UI.BCWipe.Shared.DllExports.BCWipe.ExecuteExported()")]
    [DllImport(@"Shared\BCWipe.dll", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = false,
      CallingConvention = CallingConvention.Cdecl)]
    public static extern System.IntPtr EditSchemeT(System.IntPtr parentWindowHandle, [MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder schemeNameBuffer, int buffSize);

    /// <summary>
    /// EntryPoint gives the exported symbol as the library spells it, which differs from the method
    /// name. Changing that string makes the first call fail with EntryPointNotFoundException. The
    /// bool return and stopIt marshal as a 4-byte Win32 BOOL by default.
    /// </summary>
    [System.Obsolete("Should be used within P/Invoke errors handling code, for example Jalsalio.UI.BCWipe.Shared.DllExports.BCWipe.ExecuteExported()")]
    [DllImport(@"Shared\BCWipe.dll", EntryPoint = "viweDirtyRecordsDialog", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = false,
      CallingConvention = CallingConvention.Cdecl)]
    public static extern bool ViewDirtyRecordsDialog(System.IntPtr parentWindowHandle, [MarshalAs(UnmanagedType.LPWStr)] string mountPoint, bool stopIt);

    /// <summary>
    /// With ExactSpelling false and a Unicode charset, the runtime may also resolve this name
    /// through a W-suffixed export.
    /// </summary>
    [System.Obsolete("Should be used within P/Invoke errors handling code, for example Jalsalio.UI.BCWipe.Shared.DllExports.BCWipe.ExecuteExported()")]
    [DllImport(@"Shared\BCWipe.dll", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = false,
      CallingConvention = CallingConvention.Cdecl)]
    public static extern int EditSkippedListEx(System.IntPtr parentWindowHandle, [MarshalAs(UnmanagedType.LPWStr)] string filePath);

    /// <summary>
    /// pOut is passed by reference so the native side can store a pointer in it; the managed side
    /// gets only that raw address, not a marshaled string.
    /// </summary>
    [System.Obsolete("Should be used within P/Invoke errors handling code, for example Jalsalio.UI.BCWipe.Shared.DllExports.BCWipe.ExecuteExported()")]
    [DllImport(@"Shared\BCWipe.dll", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = false,
      CallingConvention = CallingConvention.Cdecl)]
    public static extern System.IntPtr EditSkippedListStr(System.IntPtr parentWindowHandle, [MarshalAs(UnmanagedType.LPWStr)] string text, ref System.IntPtr pOut);

    [System.Obsolete("Should be used within P/Invoke errors handling code, for example Jalsalio.UI.BCWipe.Shared.DllExports.BCWipe.ExecuteExported()")]
    [DllImport(@"Shared\BCWipe.dll", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = false,
      CallingConvention = CallingConvention.Cdecl)]
    public static extern int GetLicenseInfoJson([MarshalAs(UnmanagedType.LPWStr)] string path);

    /// <summary>
    /// Takes a raw native pointer, the same IntPtr form in which EditSkippedListStr hands back
    /// pOut.
    /// </summary>
    [System.Obsolete("Should be used within P/Invoke errors handling code, for example Jalsalio.UI.Windows.DllExports.DllExport.ExecuteExported()")]
    [DllImport(@"Shared\BCWipe.dll", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = false,
      CallingConvention = CallingConvention.Cdecl)]
    public static extern bool FreeBuffer(System.IntPtr pBuffer);

    /// <summary>
    /// The export name is lowercase, so EntryPoint is needed to bind the PascalCase method name.
    /// </summary>
    [System.Obsolete("Should be used within P/Invoke errors handling code, for example Jalsalio.UI.BCWipe.Shared.DllExports.BCWipe.ExecuteExported()")]
    [DllImport(@"Shared\BCWipe.dll", EntryPoint = "loadTranslation", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = false,
      CallingConvention = CallingConvention.Cdecl)]
    public static extern bool LoadTranslation([MarshalAs(UnmanagedType.LPWStr)] string dllPath, [MarshalAs(UnmanagedType.LPWStr)] string langFilePath);

    /// <summary>
    /// Binds by lowercase export name; the result is a plain int that the import gives no meaning
    /// to.
    /// </summary>
    [System.Obsolete("Should be used within P/Invoke errors handling code, for example Jalsalio.UI.BCWipe.Shared.DllExports.BCWipe.ExecuteExported()")]
    [DllImport(@"Shared\BCWipe.dll", EntryPoint = "isSchemeAvailableForEnterpriseOnly", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = false,
      CallingConvention = CallingConvention.Cdecl)]
    public static extern int IsSchemeAvailableForEnterpriseOnly([MarshalAs(UnmanagedType.LPWStr)] string schemeName);

    #endregion Imports
  }
}
