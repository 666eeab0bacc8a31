/*
 * Supplies product folder and file names and loads a translation into a localization dictionary
 * through the native BCWipe.dll. The name properties return constant strings, and the path
 * properties combine those strings with the Jalsalio root. PrimeLocalizationDictionary finds
 * langfile2.dll in the Shared folder and passes its path, together with the dictionary's path, to
 * the native loader.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Jalsalio.UI.BCWipe.Shared.DllExports;
using Jalsalio.UI.Resources.Strings.Localization;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows;
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipe.Shared.Utils {
  /// <summary>
  /// Product folder and file names, all rooted at PathUtils.DirectoryInfoJalsalio; the DirectoryInfo
  /// properties build a new instance on each call and do not check that the folder exists.
  /// </summary>
  public class CommonUtils {
    public static DirectoryInfo DirectoryInfoJalsalioShared {
      get {
        return new DirectoryInfo(Path.Combine(PathUtils.DirectoryInfoJalsalio.FullName, DirectoryNameShared));
      }
    }
    public static DirectoryInfo DirectoryInfoJalsalioPrivacyGuard {
      get {
        return new DirectoryInfo(Path.Combine(PathUtils.DirectoryInfoJalsalio.FullName, DirectoryNamePrivacyGuard));
      }
    }
    public static DirectoryInfo DirectoryInfoJalsalioBCWipe {
      get {
        return new DirectoryInfo(Path.Combine(PathUtils.DirectoryInfoJalsalio.FullName, DirectoryNameBCWipe));
      }
    }
    public static DirectoryInfo DirectoryInfoJalsalioBestCrypt {
      get {
        return new DirectoryInfo(Path.Combine(PathUtils.DirectoryInfoJalsalio.FullName, DirectoryNameBestCrypt));
      }
    }
    public static string UtilityVersionDisplay {
      get {
        return "7";
      }
    }
    public static string DirectoryNameTranslation {
      get {
        return "Translation";
      }
    }
    public static string DirectoryNameShared {
      get {
        return "Shared";
      }
    }
    public static string FileNameBestCryptExe {
      get {
        return "BestCrypt.exe";
      }
    }
    public static string FileNameLogViewerExe {
      get {
        return "logview.exe";
      }
    }
    public static string DirectoryNamePrivacyGuard {
      get {
        return "BCWipe Privacy Guard";
      }
    }
    public static string FileNamePrivacyGuardExe {
      get {
        return "PrivacyGuard.exe";
      }
    }
    public static string FileNamePrivacyGuardDll {
      get {
        return "PrivacyGuard.dll";
      }
    }
    public static string DirectoryNameBCWipe {
      get {
        return "BCWipe";
      }
    }
    public static string DirectoryNameBestCrypt {
      get {
        return "BestCrypt";
      }
    }
    public static string FileNameBCWipeGUIExe {
      get {
        return "BCWipeGUI.exe";
      }
    }
    public static string FileNameBCWipeServiceExe {
      get {
        return "BCWipeSvc.exe";
      }
    }
    public static string FileNameUpdater {
      get {
        return "BCUpdt.exe";
      }
    }
    public static string FileNameCommandLineUtility {
      get {
        return "BCWipe.exe";
      }
    }
    public static string FileNameBCWipeDll {
      get {
        return "BCWipe.dll";
      }
    }
    public static string FileNameTaskManagerExe {
      get {
        return "BCWipeTM.exe";
      }
    }
    public static string ArgTaskManagerExeTWAutoConfig {
      get {
        return "TWAutoConfig";
      }
    }
    /// <summary>
    /// Loads a translation for the given dictionary. Every failure is logged and swallowed, so the
    /// caller gets no signal whether loading happened.
    /// </summary>
    public static void PrimeLocalizationDictionary(Dictionary dictionary) {
      // The caller's UI culture is saved so the finally block can restore it on every exit path,
      // including the early return and any exception.
      CultureInfo currentUiCulture = Thread.CurrentThread.CurrentUICulture;
      try {
        // Only the current thread's UI culture is switched to invariant, and only for the duration
        // of the load.
        Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
        var langFileDllPath = Path.Combine(DirectoryInfoJalsalioShared.FullName, "langfile2.dll");
        // A missing or inaccessible langfile2.dll is logged and ends the method without calling
        // the native loader, which leaves the dictionary as it was.
        if (!File.Exists(langFileDllPath)) {
          Logger.Instance.Log($"File not found or not accessible: {langFileDllPath}");
          return;
        }
        // The file name argument identifies BCWipe.dll to the wrapper, while the lambda makes the
        // actual call with the language file path and the dictionary's own Path.
        Windows.Utils.InvokeDllFunction($"{FileNameBCWipeDll}", () => {
          return DllExports.BCWipe.LoadTranslation(langFileDllPath, dictionary.Path);
        });
      } catch (Exception e) {
        Logger.Instance.Log($"BCWipe.dll failed to load {dictionary.Name} translation ({dictionary.Path}):");
        Logger.Instance.Log(e, false);
      } finally {
        Thread.CurrentThread.CurrentUICulture = currentUiCulture;
      }
    }
  }
}
