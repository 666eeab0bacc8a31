/*
 * Resolves file system locations relative to the executing assembly: its folder, version and
 * simple name, a translations folder two levels above that folder, the language file inside one
 * translation subfolder, and the wipe GUI executable path for the installed software bundle. All
 * members are static and recomputed from the assembly on every access. The launcher asks the path
 * resolver first and starts a process only when a path comes back.
 */
using System;
using System.IO;
using System.Reflection;
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard;
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model;
using Jalsalio.UI.BCWipe.Shared.Utils;
using Jalsalio.UI.Resources.Localization;
using Jalsalio.UI.Utils;

namespace Jalsalio.UI.PrivacyGuard.Utils
{
    public class Application
    {
        #region PrivacyGuard location properties

        public static string DirectoryPathPrivacyGuard
        {
            // Folder holding the executing assembly, e.g. an assembly at C:\App\bin\x.dll gives
            // C:\App\bin.
            get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); }
        }

        public static Version Version
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version; }
        }

        public static string ExecutableFileNameOnly
        {
            // GetName().Name is the simple assembly name without extension, not a file path.
            get { return Assembly.GetExecutingAssembly().GetName().Name; }
        }

        public static DirectoryInfo DirectoryPathAppTranslations
        {
            get
            {
                // GetParent gives the assembly's folder and Parent climbs one more level, so an
                // assembly at C:\P\bin\a.dll yields C:\P\<translation dir name>\PrivacyGuard. The
                // folder's existence is not checked here.
                DirectoryInfo parent = Directory.GetParent(Assembly.GetExecutingAssembly().Location);
                DirectoryInfo parentLevel2 = null;
                try { parentLevel2 = parent.Parent; }
                catch { }
                return new DirectoryInfo(Path.Combine(parentLevel2.FullName, CommonUtils.DirectoryNameTranslation, "PrivacyGuard"));
            }
        }

        /// <summary>
        /// Prefers PrivacyGuard.txt in the language folder and falls back to the generic
        /// StringLocalizer file name. Returns an empty string only when resolving the translations
        /// folder raises DirectoryNotFoundException, and throws FileNotFoundException when neither
        /// file exists, so callers must handle both outcomes.
        /// </summary>
        public static string GetLocalizationFilePath(string localizationDirName)
        {
            DirectoryInfo directoryPathAppTranslations;
            try { directoryPathAppTranslations = DirectoryPathAppTranslations; }
            catch (DirectoryNotFoundException) { return string.Empty; }
            var retVal = Path.Combine(directoryPathAppTranslations.FullName, localizationDirName, "PrivacyGuard.txt");
            if (!File.Exists(retVal))
            {
                retVal = Path.Combine(directoryPathAppTranslations.FullName, localizationDirName, StringLocalizer.FileNameLang);
                if (!File.Exists(retVal)) throw new FileNotFoundException("Localization file not found or not accessible");
            }
            return retVal;
        }

        public static string GetFilePathBCWipeGuiExe()
        {
            string filePathBWipeGuiExe = null;
            var bundle = SoftwareUtils.Bundle;
            // For BundleBestCrypt the path is built without checking that the file exists, so a
            // non-null result does not prove the file is there. Any other bundle value throws
            // InvalidOperationException.
            if (bundle == SoftwareUtils.SoftwareBundle.BundleWipe)
            {
                var directoryInfoBCWipe = CommonUtils.DirectoryInfoJalsalioBCWipe.FullName;
                var directoryInfoJalsalioBestCrypt = CommonUtils.DirectoryInfoJalsalioBestCrypt.FullName;
                // Within BundleWipe the DirectoryInfoJalsalioBestCrypt folder is tried before
                // DirectoryInfoJalsalioBCWipe; the first one that holds the file wins, and null is
                // returned when neither does.
                if (Directory.Exists(directoryInfoJalsalioBestCrypt) &&
                    File.Exists(Path.Combine(directoryInfoJalsalioBestCrypt, CommonUtils.FileNameBCWipeGUIExe)))
                    filePathBWipeGuiExe = Path.Combine(directoryInfoJalsalioBestCrypt, CommonUtils.FileNameBCWipeGUIExe);
                else if (Directory.Exists(directoryInfoBCWipe) &&
                    File.Exists(Path.Combine(directoryInfoBCWipe, CommonUtils.FileNameBCWipeGUIExe)))
                    filePathBWipeGuiExe = Path.Combine(directoryInfoBCWipe, CommonUtils.FileNameBCWipeGUIExe);
                else return null;
            }
            else if (bundle == SoftwareUtils.SoftwareBundle.BundleBestCrypt)
                filePathBWipeGuiExe = Path.Combine(CommonUtils.DirectoryInfoJalsalioBCWipe.FullName, CommonUtils.FileNameBCWipeGUIExe);
            else
                throw new InvalidOperationException(string.Format("Invalid software bundle: {0}", bundle));
            return filePathBWipeGuiExe;
        }

        public static void StartBCWipeGUI(long taskSetId)
        {
            // A null path from the lookup becomes a FileNotFoundException; otherwise the
            // executable is started with an empty argument string.
            var fullPath = GetFilePathBCWipeGuiExe();
            if (fullPath == null)
                throw new FileNotFoundException("BCWipeGUI.exe not found.", fullPath);
            PathUtils.StartProcessAbsolutePath(fullPath, string.Empty, false, false);
        }

        #endregion
    }
}
