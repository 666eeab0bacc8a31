/*
 * Static helpers that find files relative to the running assembly: its directory and version, the
 * PrivacyGuard folder in the translations directory one level above the assembly's folder, a
 * language file inside that folder, and the BCWipe GUI executable, which StartBCWipeGui launches.
 * GetLocalizationFilePath builds on DirectoryPathAppTranslations, and StartBCWipeGui builds on
 * GetFilePathBCWipeGuiExe.
 */
using System;
using System.IO;
using System.Reflection;
using Jalsalio.UI.BCWipe.Shared;
using Jalsalio.UI.BCWipe.Shared.Utils;
using Jalsalio.UI.Resources.Strings.Localization;
using Jalsalio.UI.Windows;
using Jalsalio.UI.Windows.Diagnostics;

namespace Jalsalio.UI.PrivacyGuardGui.Utils
{
    public class Application
    {
        public static string DirectoryPath 
		{
			get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); }
		}

		public static Version Version
		{
			get { return Assembly.GetExecutingAssembly().GetName().Version; }
		}

		public static DirectoryInfo DirectoryPathAppTranslations
		{
			get
			{
                DirectoryInfo dirPathApp = Directory.GetParent(Assembly.GetExecutingAssembly().Location);
				
				// the Translations directory is located within BCWipe_SE directory, not within PrivacyGuard_SE directory
				DirectoryInfo dirPathBCWipe = null;
				try
				{
					dirPathBCWipe = dirPathApp.Parent;
				}
				catch (Exception ex)
				{
					DebugLogger.Instance.Log(ex);
				}

				// The result is the assembly folder's parent, then the translation directory name,
				// then PrivacyGuard; the directory is not checked for existence here.
				return new DirectoryInfo(Path.Combine(dirPathBCWipe.FullName, FileSystem.DirectoryNameTranslation, "PrivacyGuard"));
			}
		}

		public static string GetLocalizationFilePath(string localizationDirName)
		{
			DirectoryInfo dirInfoAppTranslations = null;
			try
			{
				dirInfoAppTranslations = DirectoryPathAppTranslations;
			}
			catch (DirectoryNotFoundException)
			{
				// A DirectoryNotFoundException yields an empty path, while a missing file further
				// down throws instead.
				return string.Empty;
			}

			// PrivacyGuard.txt in the language folder comes first, StringLocalizer.FileNameLang is
			// the fallback, and if neither exists a FileNotFoundException is thrown.
			string localizationFilePath = Path.Combine(dirInfoAppTranslations.FullName, localizationDirName, "PrivacyGuard.txt");
			if (!FileSystem.FileExists(localizationFilePath))
			{
				localizationFilePath = Path.Combine(dirInfoAppTranslations.FullName, localizationDirName, StringLocalizer.FileNameLang);

				if (!FileSystem.FileExists(localizationFilePath))
				{
					throw new FileNotFoundException("Localization file not found");
				}
			}

			return localizationFilePath;
		}

		public static string GetFilePathBCWipeGuiExe()
		{
			// first check BCWipe path
			string filePathBCWipeGuiExe = null;
			string dirPathBCWipeNew = BCWipeSharedSoftware.DirectoryInfoJalsalioBCWipe.FullName;
			string dirPathBCWipeOld = BCWipeSharedSoftware.DirectoryInfoJalsalioBestCrypt.FullName;
			// Only the newer BCWipe folder is searched, and the result is null unless both that
			// folder and the GUI executable inside it exist.
			if (Directory.Exists(dirPathBCWipeNew) && FileSystem.FileExists(Path.Combine(dirPathBCWipeNew, BCWipeSharedSoftware.FileNameBCWipeGuiExe)))
			{
				filePathBCWipeGuiExe = Path.Combine(dirPathBCWipeNew, BCWipeSharedSoftware.FileNameBCWipeGuiExe);
			}
			else
			{
				return null;
			}

			return filePathBCWipeGuiExe;
		}

		public static void StartBCWipeGui(long taskSetId)
		{
			string filePathBCWipeGuiExe = GetFilePathBCWipeGuiExe();
			if (filePathBCWipeGuiExe == null)
			{
				throw new FileNotFoundException(BCWipeSharedSoftware.FileNameBCWipeGuiExe + " not found.", filePathBCWipeGuiExe);
			}
			
			// The executable is started with an empty argument string.
			FileSystem.ExecuteFile(filePathBCWipeGuiExe, "", false, false);
		}
	}
}
