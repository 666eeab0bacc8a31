/*
 * Central place for product registry paths, file names of companion executables and libraries, the
 * application version and the location of translation files. Bundle tells a BestCrypt installation
 * from a standalone one by looking for BestCrypt.exe beside this assembly, and
 * AppTranslationsDirectory uses that to choose which registry key to read. GetLocalizationFilePath
 * builds on AppTranslationsDirectory to find the text file for a single language folder. Both
 * properties read the file system or registry on every access, without caching.
 */
using Jalsalio.UI.Resources.Strings.Localization;
using Jalsalio.UI.Utils;
using System;
using System.IO;
using System.Reflection;

namespace Jalsalio.UI.BCWipeGUI
{
    public class Utils
    {
        /// <summary>
        /// Full hive-qualified path, the format used by the
        /// Microsoft.Win32.Registry.GetValue/SetValue style of access.
        /// </summary>
        public const string BCWipeUserSoftwareKeyPath = @"HKEY_CURRENT_USER\Software\Jalsalio\BCWipe";
        public const string PositionsKeyPath = @"HKEY_CURRENT_USER\Software\Jalsalio\BCWipe\Positions";
        public const string KeyFolderNameTranslation = "Translation";
        public const string TranslationFolderValueName = "TranslationFolder";

        public enum SoftwareBundle
        {
            BCWipe,
            BestCrypt
        }

        /// <summary>
        /// Comes from the assembly version of the executing assembly, not from file version info.
        /// </summary>
        public static Version VersionApplication
        {
            get
            {
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            }
        }

        public static string VersionUtility
        {
            get
            {
                return "7";
            }
        }

        public static string HelpUrl
        {
            get
            {
                return @"https://www.vendor.example/file-downloads/web_help/bcwipe6/";
            }
        }

        public static string DirectoryNameEnterpriseShared
        {
            get
            {
                return "shared_enterprise";
            }
        }

        public static string DirectoryNameTranslation
        {
            get
            {
                return KeyFolderNameTranslation;
            }
        }

        public static string ExecutableFileNameOnly
        {
            get { return System.Reflection.Assembly.GetExecutingAssembly().GetName().Name; }
        }

        public static string BCWipeDllName
        {
            get
            {
                return "BCWipe.dll";
            }
        }

        public static string FileNameEnterpriseClient
        {
            get
            {
                return "bcclient3.dll";
            }
        }

        public static string ServiceExeName
        {
            get
            {
                return "BCWipeSvc.exe";
            }
        }

        public static string TaskManagerExeName
        {
            get
            {
                return "BCWipeTM.exe";
            }
        }

        public static string LogViewerFileName
        {
            get
            {
                return "logview.exe";
            }
        }

        public static string UpdaterFileName
        {
            get
            {
                return "BCUpdt.exe";
            }
        }

        public static string CommandLineUtilityFileName
        {
            get
            {
                return "BCWipe.exe";
            }
        }

        /// <summary>
        /// Checked on each read; "BestCrypt.exe" in the folder of this assembly makes the result
        /// BestCrypt.
        /// </summary>
        public static SoftwareBundle Bundle
        {
            get
            {
                if (File.Exists(Path.Combine(Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName, "BestCrypt.exe")))
                    return SoftwareBundle.BestCrypt;
                return SoftwareBundle.BCWipe;
            }
        }

        /// <summary>
        /// Resolution order: the TranslationFolder registry value under
        /// Software\Jalsalio\&lt;BestCrypt or BCWipe&gt;, whose parent folder is used; otherwise
        /// &lt;parent of assembly folder&gt;\Translation\BCWipe. For example a registry value
        /// C:\Data\Lang\en gives C:\Data\Lang. The chosen folder must exist, otherwise
        /// DirectoryNotFoundException is thrown.
        /// </summary>
        public static DirectoryInfo AppTranslationsDirectory
        {
            get
            {
                string appFolderName = null;
                if (Bundle == SoftwareBundle.BestCrypt)
                    appFolderName = "BestCrypt";
                else
                    appFolderName = "BCWipe";

                string translationFolderRegistryPath = null;
                try
                {
                    // A failed registry read is swallowed and leaves the path null, which leads to
                    // the folder-based fallback.
                    translationFolderRegistryPath = RegistryUtils.GetValueDataString(@"Software\Jalsalio\" + appFolderName, TranslationFolderValueName);
                }
                catch { }

                DirectoryInfo currentAssemblyDir = Directory.GetParent(Assembly.GetExecutingAssembly().Location);

                DirectoryInfo commonAppDataDir = null;
                try
                {
                    // Wrapped because Parent is null for a root folder and the fallback check
                    // below handles null.
                    commonAppDataDir = currentAssemblyDir.Parent;
                }
                catch { }

                DirectoryInfo transDir = null;
                // A non-empty registry value wins even if the folder it names does not exist; the
                // existence check follows.
                if (!string.IsNullOrEmpty(translationFolderRegistryPath))
                {
                    transDir = new DirectoryInfo(translationFolderRegistryPath).Parent;
                }
                else if (commonAppDataDir != null && commonAppDataDir.Exists)
                {
                    transDir = new DirectoryInfo(Path.Combine(commonAppDataDir.FullName, DirectoryNameTranslation, "BCWipe"));
                }
                else
                {
                    throw new DirectoryNotFoundException("Application translations directory not found");
                }

                if (transDir.Exists)
                {
                    DirectoryInfo transSpcDir = null;
                    transSpcDir = transDir;

                    if (!transSpcDir.Exists)
                        throw new DirectoryNotFoundException(string.Format("Application translations directory not found or not acessible: {0}", transSpcDir));
                    return transSpcDir;
                }
                else
                {
                    throw new DirectoryNotFoundException(string.Format("Application translations directory not found or not acessible: {0}", transDir));
                }
            }
        }

        /// <summary>
        /// Returns an empty string when no translations folder exists, and otherwise prefers
        /// BCWipeGUI.txt in the language subfolder, e.g. "de" gives
        /// &lt;translations&gt;\de\BCWipeGUI.txt, before trying StringLocalizer.FileNameLang. If
        /// neither file exists it throws FileNotFoundException rather than returning empty.
        /// </summary>
        public static string GetLocalizationFilePath(string localizationDirName)
        {
            DirectoryInfo locationDir = null;
            try
            {
                locationDir = AppTranslationsDirectory;
            }
            catch (DirectoryNotFoundException)
            {
                return string.Empty;
            }

            string resultFilecom = Path.Combine(locationDir.FullName, localizationDirName, "BCWipeGUI.txt");
            if (!File.Exists(resultFilecom))
            {
                resultFilecom = Path.Combine(locationDir.FullName, localizationDirName, StringLocalizer.FileNameLang);
                if (!File.Exists(resultFilecom))
                {
                    throw new FileNotFoundException("Localization file not found or not accessible");
                }
            }
            return resultFilecom;
        }
    }
}
