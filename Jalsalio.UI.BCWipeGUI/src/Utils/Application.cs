/*
 * Resolves install-dependent locations for the GUI: which product bundle is present, where
 * translation files live and where the privacy guard components sit. Bundle is worked out from the
 * file system on every read. It feeds Registry.ReadTranslationDirPath, whose stored path
 * DirectoryPathAppTranslations tries first before falling back to fixed subfolders under
 * PathUtils.DirectoryInfoJalsalio. GetLocalizationFilePath builds on that directory and turns its
 * DirectoryNotFoundException into an empty result, but lets a missing file surface as an
 * exception.
 */
using System;
using System.IO;
using System.Reflection;
using Jalsalio.UI.BCWipe.Shared.Utils;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Resources.Localization;

namespace Jalsalio.UI.BCWipeGUI.Utils
{
    public class Application
    {
        /// <summary>
        /// Both the version and the name come from the assembly that holds this code, as reported
        /// by Assembly.GetExecutingAssembly.
        /// </summary>
        public static Version ExecutableFileVersion { get { return Assembly.GetExecutingAssembly().GetName().Version; } }
        public static string ExecutableFileNameOnly { get { return Assembly.GetExecutingAssembly().GetName().Name; } }
        public enum SoftwareBundle
        {
            BCWipe,
            BestCrypt
        }

        /// <summary>
        /// Recomputed on each access with no caching. BestCrypt is chosen only when its directory
        /// exists and its executable is inside it; any other state, including a missing directory,
        /// yields BCWipe.
        /// </summary>
        public static SoftwareBundle Bundle
        {
            get
            {
                if (Directory.Exists(CommonUtils.DirectoryInfoJalsalioBestCrypt.FullName) && File.Exists(Path.Combine(CommonUtils.DirectoryInfoJalsalioBestCrypt.FullName, CommonUtils.FileNameBestCryptExe)))
                    return SoftwareBundle.BestCrypt;
                return SoftwareBundle.BCWipe;
            }
        }


        /// <summary>
        /// Lookup order is the parent of the registry path, then the BCWipe translation subfolder,
        /// then the BestCrypt one. Failures while reading either source are swallowed so the lookup
        /// can fall through to the next candidate.
        /// </summary>
        public static DirectoryInfo DirectoryPathAppTranslations
        {
            get
            {
                DirectoryInfo directoryInfoJalsalio = null;
                try
                {
                    directoryInfoJalsalio = PathUtils.DirectoryInfoJalsalio;
                }
                catch
                {
                }

                string regPath = null;
                try
                {
                    regPath = Jalsalio.UI.BCWipeGUI.Utils.Registry.ReadTranslationDirPath(Bundle);
                }
                catch
                {
                }

                DirectoryInfo dir = null;
                if (!string.IsNullOrEmpty(regPath))
                {
                    try
                    {
                        // The stored value is not used as is; its parent is taken, so a stored
                        // path X\Lang\English resolves to X\Lang.
                        dir = new DirectoryInfo(regPath).Parent;
                    }
                    catch
                    {
                    }
                }

                if (dir != null && dir.Exists)
                {
                    return dir;
                }

                if (directoryInfoJalsalio != null && directoryInfoJalsalio.Exists)
                {
                    dir = new DirectoryInfo(Path.Combine(directoryInfoJalsalio.FullName, CommonUtils.DirectoryNameTranslation, CommonUtils.DirectoryNameBCWipe));
                    if (dir.Exists)
                    {
                        return dir;
                    }
                    dir = new DirectoryInfo(Path.Combine(directoryInfoJalsalio.FullName, CommonUtils.DirectoryNameTranslation, CommonUtils.DirectoryNameBestCrypt));
                    if (dir.Exists)
                        return dir;
                    // The two messages separate two cases: a base folder that exists but has
                    // neither translation subfolder, and a base folder that could not be found at
                    // all.
                    throw new DirectoryNotFoundException("Application translations directory not found or not accessible");

                }
                throw new DirectoryNotFoundException("Application translations directory not found");
            }
        }

        /// <summary>
        /// Returns string.Empty when no translations directory exists. When the directory exists
        /// but neither BCWipe.txt nor StringLocalizer.FileNameLang is in the named subfolder, it
        /// throws FileNotFoundException, and the message names the second candidate.
        /// </summary>
        public static string GetLocalizationFilePath(string localizationDirName)
        {
            DirectoryInfo dir = null;
            try
            {
                dir = DirectoryPathAppTranslations;
            }
            catch (DirectoryNotFoundException)
            {
                return string.Empty;
            }

            string path = Path.Combine(dir.FullName, localizationDirName, "BCWipe.txt");
            if (!File.Exists(path))
            {
                path = Path.Combine(dir.FullName, localizationDirName, StringLocalizer.FileNameLang);
                if (!File.Exists(path))
                {
                    throw new FileNotFoundException("Localization file " + path + " not found or not accessible");
                }
            }

            return path;
        }

        /// <summary>
        /// Yields the folder only when the folder, the executable and the DLL all exist, and null
        /// otherwise, so callers must check for null.
        /// </summary>
        public static string DirectoryPathPrivacyGuard
        {
            get
            {
                var path = CommonUtils.DirectoryInfoJalsalioPrivacyGuard.FullName;
                var pathPrivacyGuardDll = Path.Combine(path, CommonUtils.FileNamePrivacyGuardDll);
                var pathPrivacyGuardExe = Path.Combine(path, CommonUtils.FileNamePrivacyGuardExe);
                bool exists = Directory.Exists(path);
                if (exists)
                {
                    exists = File.Exists(pathPrivacyGuardExe) && File.Exists(pathPrivacyGuardDll);
                }
                if (exists)
                    return path;
                return null;
            }
        }
    }
}
