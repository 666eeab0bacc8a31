/*
 * Reports whether BCWipe is installed, given a fixed product bundle. Bundle returns PrivacyGuard
 * in every case, so IsBCWipeInstalled always takes the file-check branch.
 */
using System.IO;
using Jalsalio.UI.BCWipe.Shared.Utils;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows;
using CommonUtils = Jalsalio.UI.BCWipe.Shared.Utils.CommonUtils;

namespace Jalsalio.UI.BCWipe.Shared.PrivacyGuard {
  public class SoftwareUtils {
    public enum SoftwareBundle {
      PrivacyGuard,
      BCWipe
    }
    public static SoftwareBundle Bundle {
      get {
        return SoftwareBundle.PrivacyGuard;
      }
    }
    public static bool IsBCWipeInstalled {
      get {
        if (Bundle == SoftwareBundle.BCWipe) {
          return true;
        } else if (Bundle == SoftwareBundle.PrivacyGuard) {
          var directoryInfoJalsalio = PathUtils.DirectoryInfoJalsalio;
          var directoryInfoBCWipeJalsalio = CommonUtils.DirectoryInfoJalsalioBCWipe;
          var directoryInfoBestCrypt = CommonUtils.DirectoryInfoJalsalioBestCrypt;
          // True when BCWipeGUI.exe exists in either the BCWipe or the BestCrypt folder under the
          // Jalsalio root. Each directory is checked first, then the executable inside it.
          return (directoryInfoBCWipeJalsalio != null && Directory.Exists(directoryInfoBCWipeJalsalio.FullName) && File.Exists(Path.Combine(directoryInfoBCWipeJalsalio.FullName, CommonUtils.FileNameBCWipeGUIExe))) ||
                  (directoryInfoBestCrypt != null && Directory.Exists(directoryInfoBestCrypt.FullName) && File.Exists(Path.Combine(directoryInfoBestCrypt.FullName, CommonUtils.FileNameBCWipeGUIExe)));
        }
        return false;
      }
    }
  }
}
