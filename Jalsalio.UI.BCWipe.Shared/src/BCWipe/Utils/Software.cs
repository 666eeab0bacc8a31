/*
 * Gathers facts about the installation: the shared enterprise directory, whether an enterprise
 * client library is there, whether a BestCrypt executable exists, and where the application's
 * translations live. DirectoryPathAppTranslations tries the registry path first, then two fixed
 * subfolders under DirectoryInfoJalsalio, and throws DirectoryNotFoundException when none exists;
 * GetLocalizationFilePath and ApplyCurrentLocalization both depend on it. ApplyCurrentLocalization
 * takes a language either from the [Client] section of the enterprise client's settings file or
 * from the registry, and applies it to the given display string. Lookup failures are logged and
 * leave the string unlocalized.
 */
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel;
using Jalsalio.UI.BCWipe.Shared.Properties;
using Jalsalio.UI.BCWipe.Shared.Utils;
using Jalsalio.UI.Resources.Localization;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows;
using Jalsalio.UI.Windows.Development;
using Jalsalio.UI.Windows.Localization;
using Jalsalio.UI.Windows.Processes;
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Threading;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Utils
{
    public class Software
    {
        public enum SoftwareBundle
        {
            BCWipe,
            BestCrypt,
        }

        public const string DirectoryNameEnterpriseShared = @"shared_enterprise";
        public const string FileNameEnterpriseClient = @"bcclient3.dll";
        public const string FileNameJcmClientSettings = @"client.ini";
        public const string FileNameTaskManagerServiceExe = @"BCWipeSvc.exe";
        public const string ServiceNameTaskManager = @"BCWipeSvc";
        /// <summary>
        /// Matched as a substring of a settings line, brackets included, to find where the client
        /// section starts.
        /// </summary>
        public const string SectionNameClient = @"[Client]";

        public class CommandLine
        {
            public static string ArgTaskManagerExeTWAutoConfig { get { return "TWAutoConfig"; } }
            public const string ArgPrefixView = "VIEW:";
            public const string ArgViewDefault = "DEFAULT";
            public const string ArgViewTW = "TW";
            public const string ArgViewSfe = "SFE";
            public const string ArgViewPrivacy = "PG";
            public const string ArgViewPGJalsalioRecommended = "PGJR";
            public const string ArgViewNotifications = "NOTIFICATIONS";
            public const string ArgPrefixViewTaskSet = "VIEWTASKSET:";
        }

        public static DirectoryInfo DirectoryInfoEnterpriseShared
        {
            get
            {
                // Builds a new DirectoryInfo on every read and does not check that the directory
                // exists.
                return new DirectoryInfo(Path.Combine(Jalsalio.UI.Windows.FileSystem.DirectoryInfoJalsalio.FullName, DirectoryNameEnterpriseShared));
            }
        }

        public static bool IsJcmManaged 
        {
            get
            {
                // Managed mode needs both the shared directory and the client library inside it;
                // if either is missing, the result is false.
                string fullDirName = DirectoryInfoEnterpriseShared.FullName;

                if (!Directory.Exists(fullDirName))
                    return false;

                if (!File.Exists(Path.Combine(fullDirName, FileNameEnterpriseClient)))
                    return false;

                return true;
            }  
        }

        // Check whether the software is BCWipe or BestCrypt
        public static SoftwareBundle Bundle
        {
            get
            {
                // BestCrypt is chosen only when both its directory and its executable exist; if
                // only the directory exists, the result is still BCWipe.
                var bcDir = Jalsalio.UI.BCWipe.Shared.Utils.Software.DirectoryInfoJalsalioBestCrypt;

                if (Directory.Exists(bcDir.FullName))
                {
                    var bcFile = Path.Combine(bcDir.FullName, Jalsalio.UI.BCWipe.Shared.Utils.Software.FileNameBestCryptExe);
                    if (File.Exists(bcFile))
                        return SoftwareBundle.BestCrypt;
                }

                return SoftwareBundle.BCWipe;
            }
        }

        public static DirectoryInfo DirectoryPathAppTranslations
        {
            get
            {
                // A failure here is only logged and leaves dirCommonStandard null, which later
                // leads to the final throw.
                DirectoryInfo dirCommonStandard = null;
                try
                {
                    dirCommonStandard = Jalsalio.UI.Windows.FileSystem.DirectoryInfoJalsalio;
                }
                catch (Exception e)
                {
                    DebugLogger.Instance.Log(e);
                }

                // 1. First try to retrieve information from BCWipe, its Registry and determine translation directory
                string translationDir = null;
                try
                {
                    // Registry errors are logged and treated like an empty value, so the search
                    // falls through to the fixed folders.
                    translationDir = Registry.ReadTranslationDirPath(Bundle);
                }
                catch (Exception e)
                {
                    DebugLogger.Instance.Log(e);
                }

                DirectoryInfo dirCommon = null;
                if (!string.IsNullOrEmpty(translationDir))
                {
                    try
                    {
                        // The parent of the registry path is used, so a value of D:\tr\de gives
                        // D:\tr; GetLocalizationFilePath then appends a per-language folder to
                        // that result.
                        dirCommon = new DirectoryInfo(translationDir).Parent;
                    }
                    catch(Exception e)
                    {
                        DebugLogger.Instance.Log(e);
                    }
                }

                // 2. Check the determined directory
                if (dirCommon?.Exists == true)
                    return dirCommon;
                
                // 3. Second, determine the directory programatically
                if (dirCommonStandard?.Exists == true)
                {
                    // BCWipe first
                    dirCommon = new DirectoryInfo(Path.Combine(dirCommonStandard.FullName, Jalsalio.UI.Windows.FileSystem.DirectoryNameTranslation, Jalsalio.UI.BCWipe.Shared.Utils.Software.DirectoryNameBCWipe));
                    // The BCWipe subfolder is preferred over the BestCrypt one regardless of
                    // Bundle.
                    if (dirCommon.Exists)
                        return dirCommon;

                    // BestCrypt as a second
                    dirCommon = new DirectoryInfo(Path.Combine(dirCommonStandard.FullName, Jalsalio.UI.Windows.FileSystem.DirectoryNameTranslation, Jalsalio.UI.BCWipe.Shared.Utils.Software.DirectoryNameBestCrypt));
                    if (dirCommon.Exists)
                        return dirCommon;

                    throw new DirectoryNotFoundException("Application translations directory not found or not accessible");
                }
                else
                    throw new DirectoryNotFoundException("Application translations directory not found");

            }
        }

        /// <summary>
        /// Returns an empty string when no translations directory is found. Throws
        /// FileNotFoundException when the directory exists but the language folder has neither
        /// BCWipe.txt nor the common language file.
        /// </summary>
        public static string GetLocalizationFilePath(string localizationDirName)
        {
            DirectoryInfo translationDir = null;
            try
            {
                translationDir = DirectoryPathAppTranslations;
            }
            catch (DirectoryNotFoundException)
            {
                return string.Empty;
            }

            // 1. Check the BCWipe-specific language file.
            var localizationFile = Path.Combine(translationDir.FullName, localizationDirName, "BCWipe.txt");
            if (!File.Exists(localizationFile))
            {
                // 2. Otherwise, fall back to the common language file.
                localizationFile = Path.Combine(translationDir.FullName, localizationDirName, StringLocalizer.FileNameLang);
                if (!File.Exists(localizationFile))
                    throw new FileNotFoundException($"Localization file {localizationFile} not found or not accessible");
            }

            return localizationFile;
        }

        /// <summary>
        /// IsJcmManaged decides between the enterprise path and the registry path. In both, a
        /// missing file, setting or directory ends the method early and leaves the string's current
        /// text.
        /// </summary>
        public static void ApplyCurrentLocalization(ref DisplayString displayString)
        {
            //  Localize the description - check enterprise client installation at first
            CultureInfo culture = null;

            if (IsJcmManaged)
            {
                // JCM-managed installation - read the client configuration from the client installation
                string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string enterpriseSharedDir = DirectoryInfoEnterpriseShared.FullName;

                if (Directory.Exists(enterpriseSharedDir))
                {
                    string settingsTxt = null;

                    // The UI culture is saved, changed with SetCurrentThreadUICulture(null) for
                    // the file read, and restored in finally whether or not the read fails.
                    culture = Thread.CurrentThread.CurrentUICulture;
                    try
                    {
                        Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);
                        using (StreamReader r = new StreamReader(Path.Combine(enterpriseSharedDir, FileNameJcmClientSettings)))
                        {
                            settingsTxt = r.ReadToEnd();
                        }
                    }
                    catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                    {
                        DebugLogger.Instance.Log(e);
                        // A settings file that cannot be read is logged and leaves the string
                        // unlocalized; finally still restores the culture before the return.
                        return;
                    }
                    finally
                    {
                        Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(culture);
                    }

                    // We would like just the [Client] section
                    // Iterate through the config file lines to retrieve the setting
                    bool sectionMatched = false;
                    const string otherSectionStart = "[";
                    const string langPrefix = "Language";
                    string languageCode = null;

                    if (!string.IsNullOrEmpty(settingsTxt))
                    {
                        // Splitting on '\n' leaves a trailing '\r' on CRLF lines, which is why the
                        // value trim below also strips '\r'.
                        foreach (string line in settingsTxt.Split('\n'))
                        {
                            // Any line that contains [Client] anywhere opens the section.
                            if (line.Contains(SectionNameClient))
                                sectionMatched = true;
                            else
                            {
                                if (sectionMatched)
                                {
                                    // Any later line containing '[' is taken as the next section
                                    // header and ends the search.
                                    if (line.Contains(otherSectionStart))
                                        break;
                                    else
                                    {
                                        if (line.Contains(langPrefix))
                                        {
                                            // The first Language line in the section decides. The
                                            // text after its first "Language" is trimmed of
                                            // spaces, '=' and '\r' at both ends, so "Language =
                                            // de-DE\r" gives "de-DE".
                                            languageCode = line.Substring(line.IndexOf(langPrefix) + langPrefix.Length).Trim(new char[] { ' ', '=', '\r' });

                                            // English needs no manual localization.
                                            if (languageCode == "en")
                                                return;

                                            // Otherwise, check our languages
                                            foreach (var pair in BCWipeMainViewModel.JcmLocalizationDirs)
                                            {
                                                // Matching is by substring, so "de-DE" matches a key
                                                // "de". When several keys match, enumeration order
                                                // decides, and the first hit localizes and returns.
                                                if (languageCode.Contains(pair.Key))
                                                {
                                                    displayString.ApplyLocalization(pair.Value);
                                                    return;
                                                }
                                            }

                                            // A Language line with no matching key stops the scan,
                                            // so only the first such line in the section is used.
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        // No JCM-enforced language configuration found for our language
                        if (languageCode != null)
                        {
                            DebugLogger.Instance.Log($"Client installation does not contain localization files for JCM defined language: '{languageCode}'");
                        }
                    }
                }
            }
            else
            {
                // No JCM-managed installation, no problem at all.
                culture = Thread.CurrentThread.CurrentUICulture;
                try
                {
                    // Only checks that a translations directory can be found; if not, the method
                    // logs and returns before reading the registry.
                    _ = Software.DirectoryPathAppTranslations;
                }
                catch (DirectoryNotFoundException e)
                {
                    DebugLogger.Instance.Log(e);
                    return;
                }
                finally
                {
                    Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(culture);
                }

                // Retrieve the translation directory from the registry
                string localDir = null;
                // The culture is saved again, changed with SetCurrentThreadUICulture(null) around
                // the registry read, and restored in finally on every exit path.
                culture = Thread.CurrentThread.CurrentUICulture;
                try
                {
                    Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);
                    try
                    {
                        localDir = Registry.ReadTranslationDirPath(Software.Bundle);
                    }
                    catch (SystemException e)
                    {
                        // Registry errors deriving from SystemException are logged here and leave
                        // localDir null, which the check below turns into an early return.
                        DebugLogger.Instance.Log(e);
                    }
                    // Verify the localization is present
                    if (string.IsNullOrEmpty(localDir))
                        return;
                }
                catch (ArgumentException)
                {
                    DebugLogger.Instance.Log("Registry key Software\\Jalsalio\\BCWipe value TranslationFolder" +
                        " does not exist - considering translations folder cannot be read");
                    return;
                }
                catch (Exception e)
                {
                    DebugLogger.Instance.Log(e);
                    return;
                }
                finally
                {
                    Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(culture);
                }

                try
                {
                    // localDir is the registry value itself, unlike DirectoryPathAppTranslations,
                    // which uses its parent. Any failure here is swallowed and the string keeps
                    // its current text.
                    displayString.ApplyLocalization(localDir);
                }
                catch (Exception)
                {
                    // This is not a critical error - continue with the default English strings.
                }
            }
        }
    }
}
