using System;
using System.Collections.Generic;
using Jalsalio.UI.Windows;
using Jalsalio.UI.Windows.Diagnostics;
using System.IO;
using System.Threading;
using Jalsalio.UI.Resources.DllExports;
using Jalsalio.UI.Resources.Strings.Localization;
using System.Globalization;

namespace Jalsalio.UI.BCWipe.Shared
{
    /// <summary>
    /// The class containing the file, directory names, etc. info about BCWipe 8 software.
    /// </summary>
    public class BCWipeSharedSoftware
    {
        #region Fields

        /// <summary>
        /// AppUserModelID strings identify each app to Windows; changing one detaches it from
        /// toasts and taskbar entries registered under the old ID.
        /// </summary>
        public const string AppUserModelIDPrivacyGuard = "Jalsalio.UI.PrivacyGuard";

        public const string AppUserModelIDBCWipe = "Jalsalio.UI.BCWipe";

        public const string AppUserModelIDUtilityApp = "Jalsalio.UI";

        #endregion Fields



        #region Directories

        public static string FileNameBestCryptExe => "BestCrypt.exe";

        public static string FileNameLogViewerExe => "logview.exe";

        /// <summary>
        /// Gets the directory information for the expected path presence on disk of Jalsalio - BCWipe directory.
        /// A test for ExistsOnDisk method could be done.
        /// </summary>
        public static DirectoryInfo DirectoryInfoJalsalioBCWipe => new DirectoryInfo(Path.Combine(FileSystem.DirectoryInfoJalsalio.FullName, DirectoryNameBCWipe));

        /// <summary>
        /// Return Directory Info object related to standard Jalsalio directory contains the expeced presence of BestCrypt directory.
        /// </summary>
        public static DirectoryInfo DirectoryInfoJalsalioBestCrypt => new DirectoryInfo(Path.Combine(FileSystem.DirectoryInfoJalsalio.FullName, DirectoryNameBestCrypt));

        /// <summary>
        /// Return Directory Info object related to Privacy Guard directory.
        /// </summary>
        public static DirectoryInfo DirectoryInfoJalsalioPrivacyGuard => new DirectoryInfo(Path.Combine(FileSystem.DirectoryInfoJalsalio.FullName, DirectoryNamePrivacyGuard));

        #endregion Directories

        #region Privacy Guard

        public static string ProcessNamePrivacyGuardGui => "PrivacyGuardGui";
        /// <summary>
        /// Gets the file name of the Privacy Guard executable.
        /// </summary>
        public static string FileNamePrivacyGuardExe => ProcessNamePrivacyGuardGui + ".exe";

        /// <summary>
        /// Gets the file name for Privacy Guard property sheet library.
        /// </summary>
        public static string FileNamePrivacyGuardDll => "PrivacyGuard.dll";

        /// <summary>
        /// Gets the Privacy Guard application directory name.
        /// </summary>
        public static string DirectoryNamePrivacyGuard => "BCWipe Privacy Guard";

        /// <summary>
        /// Privacy Guard application directory path.
        /// </summary>
        public static string DirectoryPathPrivacyGuard => DirectoryInfoJalsalioPrivacyGuard.FullName;

        /// <summary>
        /// Gets a value indicating whether the Privacy Guard is installed.
        /// </summary>
        /// <value>
        /// <c>true</c> if the Privacy Guard is installed; otherwise, <c>false</c>.
        /// </value>
        public static bool IsInstalledPrivacyGuard
        {
            get
            {
                // Installed means the directory plus both the executable and the DLL are present;
                // either file alone is not enough.
                return Directory.Exists(DirectoryPathPrivacyGuard) && FileSystem.FileExists(Path.Combine(DirectoryPathPrivacyGuard, FileNamePrivacyGuardExe)) && FileSystem.FileExists(Path.Combine(DirectoryPathPrivacyGuard, FileNamePrivacyGuardDll));
            }
        }

        #endregion Privacy Guard

        #region BCWipe

        /// <summary>
        /// Gets the process name of the BCWipe graphical user interface.
        /// </summary>
        public static string ProcessNameBCWipeGui => "BCWipeGUI";

        /// <summary>
        /// Gets the file name of the BCWipe graphical user interface executable.
        /// </summary>
        public static string FileNameBCWipeGuiExe => ProcessNameBCWipeGui + ".exe";

        /// <summary>
        /// Gets the BCWipe directory name.
        /// </summary>
        public static string DirectoryNameBCWipe => "BCWipe";

        /// <summary>
        /// Gets the BestCrypt directory name.
        /// </summary>
        public static string DirectoryNameBestCrypt => "BestCrypt";

        /// <summary>
        /// Gets the file name of the BCWipe service executable.
        /// </summary>
        public static string FileNameServiceExe => "BCWipeSvc.exe";

        /// <summary>
        /// Gets the file name of the BCWipe task manager executable.
        /// </summary>
        public static string FileNameTaskManagerExe => "BCWipeTM.exe";

        /// <summary>
        /// Gets the file name of the BCWipe command line utility executable.
        /// </summary>
        public static string FileNameCommandLineUtilityExe => "BCWipe.exe";

        /// <summary>
        /// Gets the file name of the updater executable.
        /// </summary>
        public static string FileNameUpdaterExe => "BCUpdt.exe";

        /// <summary>
        /// Gets the file name of the utility application executable.
        /// </summary>
        public static string FileNameUtilityAppExe => "UtilityApp.exe";

        /// <summary>
        /// Gets a value indicating whether the BCWipe graphical user interface is installed.
        /// </summary>
        public static bool IsInstalledBCWipeGui
        {
            get
            {
                string bcWipeDirectoryPath = DirectoryInfoJalsalioBCWipe.FullName;
                // Only the GUI executable is required; other BCWipe files are not checked.
                return Directory.Exists(bcWipeDirectoryPath) && FileSystem.FileExists(Path.Combine(bcWipeDirectoryPath, FileNameBCWipeGuiExe));
            }
        }

        /// <summary>
        /// Gets a value indicating whether the BCWipe service is installed.
        /// </summary>
        public static bool IsInstalledTaskManagerService
        {
            get
            {
                string bcWipeDirectoryPath = DirectoryInfoJalsalioBCWipe.FullName;
                return Directory.Exists(bcWipeDirectoryPath) && FileSystem.FileExists(Path.Combine(bcWipeDirectoryPath, FileNameServiceExe));
            }
        }

        /// <summary>
        /// Gets a value indicating whether the utility application is installed.
        /// </summary>
        public static bool IsInstalledUtilityApp
        {
            get
            {
                string sharedDirectoryPath = FileSystem.DirectoryInfoJalsalioSharedUI.FullName;
                return Directory.Exists(sharedDirectoryPath) && FileSystem.FileExists(Path.Combine(sharedDirectoryPath, FileNameUtilityAppExe));
            }
        }

        /// <summary>
        /// Load Jalsalio Shared UI localization dll file.
        /// </summary>
        /// <param name="dictionary">The dictionary.</param>
        public static void LoadLocalizationTranslation(Dictionary dictionary)
        {
            // The working directory is saved here and restored in finally, so a change made while
            // loading the translation does not persist.
            string currentDirectoryPath = Directory.GetCurrentDirectory();
            CultureInfo restoreCulture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                // The load runs under the invariant UI culture, and the previous culture is
                // restored in finally on every path.
                Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
                string langFileDllPath = Path.Combine(FileSystem.DirectoryInfoJalsalioShared.FullName, LangFile2.FileName);
                // A missing language DLL is only logged; the method returns without loading
                // anything and without throwing.
                if (!FileSystem.FileExists(langFileDllPath))
                {
                    DebugLogger.Instance.Log("File not found: " + langFileDllPath, DebugLogger.LogLevel.RELEASE_4_PREVIEW);
                }
                else
                {
                    bool result = false;
                    DllExports.BCWipe.ExecuteExported(() =>
                    {
                        // LoadTranslation reports failure through its return value, and a false
                        // result is only logged, not thrown.
                        result = DllExports.BCWipe.LoadTranslation(langFileDllPath, dictionary.Path);
                    });
                    if (!result)
                    {
                        DebugLogger.Instance.Log(DllExports.BCWipe.FileName + " failed to load " + dictionary.Name + " translation (" + dictionary.Path + ")", DebugLogger.LogLevel.RELEASE_4_PREVIEW);
                    }
                }
            }
            catch (Exception e)
            {
                DebugLogger.Instance.Log(DllExports.BCWipe.FileName + " failed to load " + dictionary.Name + " translation (" + dictionary.Path + "):", DebugLogger.LogLevel.RELEASE_4_PREVIEW);
                DebugLogger.Instance.Log(e, logLevel: DebugLogger.LogLevel.RELEASE_4_PREVIEW);
            }
            finally
            {
                Directory.SetCurrentDirectory(currentDirectoryPath);
                Thread.CurrentThread.CurrentUICulture = restoreCulture;
            }
        }
        #endregion

        #region Nested classes

        public class CommandLine
        {
            /// <summary>
            /// Gets the value of an argument following the given prefix.
            /// </summary>
            /// <param name="prefix">The argument prefix.</param>
            /// <param name="argument">The argument.</param>
            /// <returns>The trimmed value after the prefix.</returns>
            /// <exception cref="ArgumentException">The argument does not start with the prefix.</exception>
            public static string GetArgumentValue(string prefix, string argument)
            {
                // The prefix is matched case-insensitively, but the value after it keeps its
                // original case.
                if (argument.ToUpper().StartsWith(prefix.ToUpper()))
                {
                    return argument.Substring(prefix.Length).Trim();
                }
                // The parameter name given in the exception is "arg", not the parameter "argument"
                // used in this method.
                throw new ArgumentException("Argument does not start with prefix " + prefix, "arg");
            }

            /// <summary>
            /// Determines whether the value of an argument following the given prefix equals the given value.
            /// </summary>
            /// <param name="arg">The argument.</param>
            /// <param name="prefix">The argument prefix.</param>
            /// <param name="value">The expected value.</param>
            /// <returns><c>true</c> if the value after the prefix equals <paramref name="value"/>; otherwise, <c>false</c>.</returns>
            /// <exception cref="ArgumentException">The argument does not start with the prefix.</exception>
            public static bool IsArgPrefixValue(string arg, string prefix, string value)
            {
                if (arg.ToUpper().StartsWith(prefix.ToUpper()))
                {
                    // The value comparison is case-sensitive and ordinal after trimming, so "APP:
                    // bcwipe" does not equal "BCWIPE".
                    return arg.Substring(prefix.Length).Trim() == value;
                }
                throw new ArgumentException("Argument does not start with prefix " + prefix, "arg");
            }

            /// <summary>
            /// UtilityApp command line arguments and switches definition.
            /// </summary>
            public class UtilityApp
            {
                /// <summary>
                /// Silent invocation, suppressing most User Interface notifications.
                /// </summary>
                public const string ArgSilent = "SILENT";

                /// <summary>
                /// Check the state of privacy settings and take snapshot if needed (to restore previous state, if current differs).
                /// </summary>
                public const string ArgPrivacyCheckState = "CHECKSTATE";

                /// <summary>
                /// Run as a user.
                /// </summary>
                public const string ArgRunAs = "RUNAS";

                /// <summary>
                /// Delete a file (on restart, or now if no restart needed).
                /// </summary>
                public const string ArgDeleteFile = "DELETEFILE";

                /// <summary>
                /// HTML notification file argument.
                /// </summary>
                public const string ArgPrefixNotificationFile = "NOTIFICATIONFILE:";

                /// <summary>
                /// HTML/XAML notification file argument.
                /// </summary>
                public const string ArgPrefixNotification = "NOTIFICATION:";

                /// <summary>
                /// Default notification command argument.
                /// </summary>
                public const string ArgPrefixNotificationDefaultCommand = "NOTIFICATIONDEFAULTCOMMAND:";

                /// <summary>
                /// Notification ID argument.
                /// </summary>
                public const string ArgPrefixNotificationId = "NOTIFICATIONID:";

                /// <summary>
                /// Notification action type argument.
                /// </summary>
                public const string ArgPrefixActionType = "ACTIONTYPE:";

                /// <summary>
                /// Notification GUI element ID.
                /// </summary>
                public const string ArgPrefixElementId = "ELEMENTID:";

                /// <summary>
                /// Task ID.
                /// </summary>
                public const string ArgPrefixTaskId = "TASKID:";

                /// <summary>
                /// Application that should be started.
                /// </summary>
                public const string ArgPrefixApp = "APP:";

                /// <summary>
                /// Start BCWipe App.
                /// </summary>
                public const string ArgAppBCWipe = "BCWIPE";

                /// <summary>
                /// Start Privacy Guard App.
                /// </summary>
                public const string ArgAppPrivacyGuard = "PRIVACYGUARD";

                /// <summary>
                /// Start Recent Privacy settings restoration.
                /// </summary>
                public const string ArgRestoreRecentPrivacy = "RESTORERECENTPRIVACY";

                /// <summary>
                /// Set Recommended privacy settings.
                /// </summary>
                public const string ArgSetRecommendedPrivacy = "SETRECOMMENDEDPRIVACY";

                /// <summary>
                /// Enable toast (for testing) now or before logon.
                /// </summary>
                public const string ArgEnableToast = "ENABLETOAST";

                /// <summary>
                /// Message content copiable into the clipboard.
                /// </summary>
                public const string ArgCopiable = "COPIABLE";

                /// <summary>
                /// MEssage prefix.
                /// </summary>
                public const string ArgPrefixMessage = "MESSAGE:";

                /// <summary>
                /// Message prefix switching to show message always on top of other apps.
                /// </summary>
                public const string ArgPrefixMessageTopmost = "MESSAGETOPMOST:";
            }
        }

        #endregion Nested classes
    }
}
