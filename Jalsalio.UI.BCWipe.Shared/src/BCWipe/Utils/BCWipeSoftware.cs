/*
 * Locates installed product components and translation files, and applies a localization to a
 * display string. Installation checks look for marker files under the vendor directory: an
 * enterprise client library under a shared folder, and a BestCrypt executable that decides the
 * bundle. The translations directory is resolved from the registry value first, then from product
 * folders under the application translation folder, and it feeds the localization file lookup.
 * ApplyCurrentLocalization takes one of two paths: with the enterprise client present it reads the
 * language from the client settings file, otherwise it applies the registry translation directory.
 */
using Jalsalio.UI.BCWipe.Shared.Utils;
using Jalsalio.UI.Resources.Strings.Localization;
using Jalsalio.UI.Windows;
using Jalsalio.UI.Windows.Diagnostics;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Utils
{
	public class BCWipeSoftware
	{
		public const string DirectoryNameEnterpriseShared = "shared_enterprise";
		public const string FileNameEnterpriseClient = "bcclient3.dll";
		public const string FileNameJcmClientSettings = "client.ini";
		public const string FileNameTaskManagerServiceExe = "BCWipeSvc.exe";
		public const string ServiceNameTaskManager = "BCWipeSvc";

		public const string SectionNameClient = "[Client]";

		public const string DirectoryNameBCWipeLogs = @"BCWipe logs";

		public static DirectoryInfo DirectoryInfoEnterpriseShared
		{
			get { return new DirectoryInfo(Path.Combine(FileSystem.DirectoryInfoJalsalio.FullName, DirectoryNameEnterpriseShared)); }
		}

		/// <summary>
		/// True only when the shared enterprise folder exists and holds the client library; the
		/// folder is checked first, so a missing folder returns false without probing the file.
		/// </summary>
		public static bool IsJcmClientInstalled
		{
			get
			{
				string dirPath = null;
				dirPath = DirectoryInfoEnterpriseShared.FullName;
				if (!Directory.Exists(dirPath)) {
					return false;
				}
				string filePath = Path.Combine(dirPath, FileNameEnterpriseClient);
				if (!FileSystem.FileExists(filePath)) {
					return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Evaluated on every read: BestCrypt when its executable exists in its vendor folder,
		/// otherwise BCWipe.
		/// </summary>
		public static SoftwareBundle Bundle
		{
			get {
				if (Directory.Exists(BCWipeSharedSoftware.DirectoryInfoJalsalioBestCrypt.FullName)
					&& FileSystem.FileExists(Path.Combine(BCWipeSharedSoftware.DirectoryInfoJalsalioBestCrypt.FullName, BCWipeSharedSoftware.FileNameBestCryptExe))) {
					return SoftwareBundle.BestCrypt;
				}
				else {
					return SoftwareBundle.BCWipe;
				}
			}
		}

		public enum SoftwareBundle
		{
			BCWipe,
			BestCrypt
		}

		/// <summary>
		/// Tries, in order, the parent of the registry translation path, then the BCWipe and
		/// BestCrypt subfolders of the application translation folder. Errors while reading the
		/// application folder or the registry are logged and treated as absent.
		/// </summary>
		public static DirectoryInfo DirectoryPathAppTranslations
		{
			get
			{
				DirectoryInfo directoryInfoApp = null;
				try
				{
					directoryInfoApp = FileSystem.DirectoryInfoJalsalio;
				} catch (Exception e)
				{
					DebugLogger.Instance.Log(e);
				}

				string dirTranslationsFromRegistry = null;
				try
				{
					dirTranslationsFromRegistry = BCWipeRegistry.ReadTranslationDirPath(Bundle);
				}
				catch (Exception e)
				{
					DebugLogger.Instance.Log(e);
				}
				DirectoryInfo dirTranslationsInfoFromRegistry = null;
				if (!string.IsNullOrEmpty(dirTranslationsFromRegistry))
				{
					try
					{
						dirTranslationsInfoFromRegistry = new DirectoryInfo(dirTranslationsFromRegistry).Parent;
					} catch (Exception e)
					{
						DebugLogger.Instance.Log(e);
					}
				}
				if (dirTranslationsInfoFromRegistry != null && dirTranslationsInfoFromRegistry.Exists)
				{
					return dirTranslationsInfoFromRegistry;
				}
				if (directoryInfoApp != null && directoryInfoApp.Exists)
				{
					dirTranslationsInfoFromRegistry = new DirectoryInfo(Path.Combine(directoryInfoApp.FullName, FileSystem.DirectoryNameTranslation, BCWipeSharedSoftware.DirectoryNameBCWipe));
					if (dirTranslationsInfoFromRegistry.Exists)
					{
						return dirTranslationsInfoFromRegistry;
					}
					dirTranslationsInfoFromRegistry = new DirectoryInfo(Path.Combine(directoryInfoApp.FullName, FileSystem.DirectoryNameTranslation, BCWipeSharedSoftware.DirectoryNameBestCrypt));
					if (dirTranslationsInfoFromRegistry.Exists)
					{
						return dirTranslationsInfoFromRegistry;
					}
					// This message is used when the application folder exists but neither
					// subfolder does; the next one is used when the application folder itself is
					// missing.
					throw new DirectoryNotFoundException("Application translations directory not found or not accessible");
				}
				throw new DirectoryNotFoundException("Application translations directory not found");
			}
		}
		/// <summary>
		/// A missing translations directory yields an empty string, but a missing file inside it
		/// throws. For "German", German\BCWipe.txt is tried first, then the generic language file
		/// name in German.
		/// </summary>
		public static string GetLocalizationFilePath(string localizationDirName)
		{
			DirectoryInfo appTranslationsInfo = null;
			try
			{
				appTranslationsInfo = DirectoryPathAppTranslations;
			}
			catch (DirectoryNotFoundException)
			{
				return string.Empty;
			}
			string locFilePath = Path.Combine(appTranslationsInfo.FullName, localizationDirName, "BCWipe.txt");
			if (!FileSystem.FileExists(locFilePath))
			{
				locFilePath = Path.Combine(appTranslationsInfo.FullName, localizationDirName, StringLocalizer.FileNameLang);
				if (!FileSystem.FileExists(locFilePath))
				{
					throw new FileNotFoundException("Localization file " + locFilePath + " not found");
				}
			}
			return locFilePath;
		}

		/// <summary>
		/// Maps a language code from the client settings to the folder name given to
		/// ApplyLocalization. Matching uses Contains, so a value such as "de-DE" maps to German.
		/// </summary>
		public static IDictionary<string, string> JcmLocalizationDirs { get; } = new Dictionary<string, string>()
		{
			{ "ru", "Russian" },
			{ "de", "German" },
			{ "fr", "French" },
			{ "es", "Spanish" },
			{ "it", "Italian" }
		};
		/// <summary>
		/// Leaves the display string unchanged whenever no usable language is found.
		/// </summary>
		public static void ApplyCurrentLocalization(ref DisplayString displayString)
		{
			CultureInfo currentCulture = null;

			bool isJcmClientInstalled = false;
			// The flag stays false unless the probe completes and returns true, in which case the
			// settings-file branch runs instead of the registry branch.
			DebugLogger.Instance.Try(() => { isJcmClientInstalled = IsJcmClientInstalled; });
			if (isJcmClientInstalled)
			{
				// JCM client installation truly is installed
				string pathAppLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				string dirPath = DirectoryInfoEnterpriseShared.FullName;
				if (Directory.Exists(dirPath))
				{
					string fileContent = null;
					bool exceptionThrown = false;
					// Both handlers set exceptionThrown, so an unreadable settings file skips
					// parsing entirely.
					DebugLogger.Instance.Try<IOException, UnauthorizedAccessException>(() => {
						using (StreamReader reader = new StreamReader(Path.Combine(dirPath, FileNameJcmClientSettings)))
						{
							fileContent = reader.ReadToEnd();
						}
					}, (Func<IOException, bool>)((ioex) => { exceptionThrown = true; return true; }),
						(uaex) => { exceptionThrown = true; return true; });
					if (!exceptionThrown)
					{
						bool sectionClientFound = false;
						string sectionLangIdentifier = "[";
						string langStr = "Language";
						string languageOfSoftware = null;
						if (!string.IsNullOrEmpty(fileContent))
						{
							// The content is split on '\n' only, so lines from a CRLF file keep a
							// trailing '\r', which is trimmed from the value later.
							string[] fileLines = fileContent.Split('\n');
							foreach (string line in fileLines)
							{
								// Lines before [Client] are ignored; after it, any line containing
								// '[' ends the section. Example: " Language = de\r" becomes "de"
								// after the substring and trim, which matches German.
								if (line.Contains(SectionNameClient))
								{
									sectionClientFound = true;
								}
								else if (sectionClientFound)
								{
									if (line.Contains(sectionLangIdentifier))
									{
										// another section found
										break;
									}
									if (line.Contains(langStr))
									{
										languageOfSoftware = line.Substring(line.IndexOf(langStr) + langStr.Length).Trim(' ', '=', '\r');
										// Only an exact "en" returns early; any other value is
										// matched against the JcmLocalizationDirs keys.
										if (languageOfSoftware == "en")
										{
											// default language, no apply needed
											return;
										}
										foreach (var loc in JcmLocalizationDirs)
										{
											if (languageOfSoftware.Contains(loc.Key))
											{
												displayString.ApplyLocalization(loc.Value);
												return;
											}
										}
										// "Language=" found, but not a valid translation, default language will be used
										break;
									}
								}
							}
							// Reached after a Language line with no matching code; when there was
							// no Language line at all, the method ends without logging.
							if (languageOfSoftware != null)
							{
								// client installation found, 
								// but no localization files found for the installed software language
								DebugLogger.Instance.Log("Client installation does not contain localization files for JCM defined language: '" 
									+ languageOfSoftware + "'");
								// default language will be used
								return;
							}
						}
					}
				}
			}
			else
			{
				// The culture is captured and restored in finally; this probe only decides whether
				// to continue, and its result is not used.
				currentCulture = Thread.CurrentThread.CurrentUICulture;
				try
				{
					var appTranslationsInfo = DirectoryPathAppTranslations;
				} catch (DirectoryNotFoundException ex)
				{
					DebugLogger.Instance.Log(ex);
					return;
				}
				finally
				{
					Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(currentCulture);
				}

				string directoryPathTranslations = null;
				// Captured again so that the null culture set below is undone in finally on every
				// exit, including the early returns.
				currentCulture = Thread.CurrentThread.CurrentUICulture;
				try
				{
					// set current culture to null to be able to read default, localization independent registry key
					Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);
					try
					{
						// The raw registry path is applied later, whereas
						// DirectoryPathAppTranslations uses its parent.
						directoryPathTranslations = BCWipeRegistry.ReadTranslationDirPath(Bundle);
					}
					catch (SystemException ex)
					{
						DebugLogger.Instance.Log(ex);
					}
					if (string.IsNullOrEmpty(directoryPathTranslations))
					{
						return;
					}
				}
				catch (ArgumentException)
				{
					DebugLogger.Instance.Log("Registry key Software\\Jalsalio\\BCWipe value TranslationFolder does not exist - considering translations folder cannot be read");
					return;
				}
				catch (Exception ex)
				{
					DebugLogger.Instance.Log(ex);
					return;
				}
				finally
				{
					Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(currentCulture);
				}
				try
				{
					// This call sits outside the culture-switch block, so localization runs under
					// the restored thread culture.
					displayString.ApplyLocalization(directoryPathTranslations);
				}
				catch (Exception ex)
				{
					DebugLogger.Instance.Log(ex);
				}
			}
		}

		/// <summary>
		/// Holds command-line tokens: the two switch names are read-only properties returning fixed
		/// strings, and the prefixes and view names are compile-time constants.
		/// </summary>
		public class CommandLine
		{
			// Commands/Args
			public static string ArgTwProperties
			{
				get { return "TRANSPARENTWIPINGPROPERTIES"; }
			}
			public static string ArgTaskManagerExeTWAutoConfig
			{
				get { return "TWAutoConfig"; }
			}
			public const string ArgPrefixTaskSet = "TASKSET:";
			public const string ArgPrefixView = "VIEW:";
			public const string ArgViewDefault = "DEFAULT";
			public const string ArgViewTW = "TW";
			public const string ArgViewSfe = "SFE";
			public const string ArgViewPrivacy = "PG";
			public const string ArgViewPGJalsalioRecommended = "PGJR";
            public const string ArgViewNotifications = "NOTIFICATIONS";

        }
	}
}
