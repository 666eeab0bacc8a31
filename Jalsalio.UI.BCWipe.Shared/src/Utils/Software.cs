using Jalsalio.UI.Resources;
using Jalsalio.UI.Resources.Localization;
using Jalsalio.UI.Windows;
using Jalsalio.UI.Windows.Development;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Policy;
using System.Threading;
using static Jalsalio.UI.Resources.Resources;

namespace Jalsalio.UI.BCWipe.Shared.Utils
{
    public class Software
    {
        /// <summary>
        /// AppID for TaskManager and BCWipe Shell Extension notifications
        /// Especially important because without this -introduced with .NET 4.7.2- the app main window namespace gets taken from the name of the application, so the application can be launched only once
        /// 4.7.2: https://docs.microsoft.com/en-us/dotnet/framework/whats-new/index, https://stackoverflow.com/q/51900981
        /// SetCurrentProcessExplicitAppUserModelID: https://docs.microsoft.com/en-us/windows/win32/api/shobjidl_core/nf-shobjidl_core-setcurrentprocessexplicitappusermodelid
        /// 
        /// PrivacyGuard must have separate value so that can be separate from shell extension BCWipeShellExtDLL
        /// </summary>
        public const string AppUserModelIDPrivacyGuard = "Jalsalio.UI.PrivacyGuard";

        /// <summary>
        /// AppID for TaskManager and BCWipe Shell Extension notifications
        /// Especially important because without this -introduced with .NET 4.7.2- the app main window namespace gets taken from the name of the application, so the application can be launched only once
        /// 4.7.2: https://docs.microsoft.com/en-us/dotnet/framework/whats-new/index, https://stackoverflow.com/q/51900981
        /// SetCurrentProcessExplicitAppUserModelID: https://docs.microsoft.com/en-us/windows/win32/api/shobjidl_core/nf-shobjidl_core-setcurrentprocessexplicitappusermodelid
        /// 
        /// TaskManager, BCWipe Shell Extension must have same value
        /// </summary>
        public const string AppUserModelIDBCWipe = "Jalsalio.UI.BCWipe";

        /// <summary>
        /// AppID for UtilityApp notifications
        /// Especially important because without this -introduced with .NET 4.7.2- the app main window namespace gets taken from the name of the application, so the application can be launched only once
        /// 4.7.2: https://docs.microsoft.com/en-us/dotnet/framework/whats-new/index, https://stackoverflow.com/q/51900981
        /// SetCurrentProcessExplicitAppUserModelID: https://docs.microsoft.com/en-us/windows/win32/api/shobjidl_core/nf-shobjidl_core-setcurrentprocessexplicitappusermodelid
        /// </summary>
        public const string AppUserModelIDUtilityApp = "Jalsalio.UI";

        #region THIRD PARTY

        public static string FileNameBestCryptExe => "BestCrypt.exe";
        public static string FileNameLogViewerExe => "logview.exe";
        #endregion

        #region UI INSTALLATION

        #region DIRECTORY

        /// <summary>
        /// A new DirectoryInfo is built on each access, so the path always reflects the current
        /// base folder and nothing is cached.
        /// </summary>
        public static DirectoryInfo DirectoryInfoJalsalioBCWipe => new DirectoryInfo(Path.Combine(FileSystem.DirectoryInfoJalsalio.FullName,DirectoryNameBCWipe));
        public static DirectoryInfo DirectoryInfoJalsalioBestCrypt => new DirectoryInfo(Path.Combine(FileSystem.DirectoryInfoJalsalio.FullName, DirectoryNameBestCrypt));
        public static DirectoryInfo DirectoryInfoJalsalioPrivacyGuard => new DirectoryInfo(Path.Combine(FileSystem.DirectoryInfoJalsalio.FullName, DirectoryNamePrivacyGuard));
        #endregion

        #region ENTRY ASSEMBLY VERSION

        /// <summary>
        /// Null when called from unmanaged hosts, in which case every entry-assembly property below
        /// throws.
        /// </summary>
        public static Assembly EntryAssembly => Assembly.GetEntryAssembly();

        /// <returns>1.14.84.2353</returns>
        public static Version EntryAssemblyVersion => EntryAssembly.GetName().Version;
        /// <summary>
        /// Throws if the entry assembly has no AssemblyTitleAttribute.
        /// </summary>
        public static string EntryAssemblyTitle => EntryAssembly.GetCustomAttribute<AssemblyTitleAttribute>().Title;

        ///<returns>PrivacyGuard</returns>
        public static string EntryAssemblyFileNameOnly => EntryAssembly.GetName().Name;
        /// <summary>
        /// Reads the first GuidAttribute of the entry assembly; an assembly without one throws
        /// here.
        /// </summary>
        public static string EntryAssemblyGuid => ((GuidAttribute)EntryAssembly.GetCustomAttributes(typeof(GuidAttribute), false).GetValue(0)).Value.ToString();
        #endregion

        #region PRIVACY GUARD

        public static string ProcessNamePrivacyGuard => "PrivacyGuard";
        /// <summary>
        /// The file name is built from the process name so both stay in step.
        /// </summary>
        public static string FileNamePrivacyGuardExe => ProcessNamePrivacyGuard + ".exe";
        public static string FileNamePrivacyGuardDll => "PrivacyGuard.dll";

        /// <returns>BCWipe Privacy Guard</returns>
        public static string DirectoryNamePrivacyGuard => "BCWipe Privacy Guard";
        /// <summary>
        /// Installed only when the folder holds both the executable and its DLL; either one alone
        /// counts as not installed.
        /// </summary>
        public static bool IsInstalledPrivacyGuard
        {
            get
            {
                string dirPath = DirectoryInfoJalsalioPrivacyGuard.FullName;
                if (Directory.Exists(dirPath))
                {
                    return File.Exists(Path.Combine(dirPath, FileNamePrivacyGuardExe)) && File.Exists(Path.Combine(dirPath, FileNamePrivacyGuardDll));
                }

                return false;
            }
        }

        public static string DirectoryPathPrivacyGuard => DirectoryInfoJalsalioPrivacyGuard.FullName;
        #endregion

        #region BCWIPE

        public static string ProcessNameBCWipeGui => "BCWipeGUI";
        public static string FileNameBCWipeGuiExe => ProcessNameBCWipeGui + ".exe";
        public static string DirectoryNameBCWipe => "BCWipe";
        public static string DirectoryNameBestCrypt => "BestCrypt";
        public static string FileNameServiceExe => "BCWipeSvc.exe";

        public static string FileNameTaskManagerExe => "BCWipeTM.exe";
        public static string FileNameCommandLineUtilityExe => "BCWipe.exe";
        public static string FileNameUpdaterExe => "BCUpdt.exe";
        public static string FileNameUtilityAppExe => "UtilityApp.exe";

        public static bool IsInstalledBCWipeGui
        {
            get
            {
                string dirPath = DirectoryInfoJalsalioBCWipe.FullName;
                if (Directory.Exists(dirPath))
                {
                    return File.Exists(Path.Combine(dirPath, FileNameBCWipeGuiExe));
                }

                return false;
            }
        }

        public static bool IsInstalledService
        {
            get
            {
                string dirPath = DirectoryInfoJalsalioBCWipe.FullName;
                if (Directory.Exists(dirPath))
                {
                    return File.Exists(Path.Combine(dirPath, FileNameServiceExe));
                }

                return false;
            }
        }

        #endregion

        #region UTILITY APP

        public static bool IsInstalledUtilityApp
        {
            get
            {
                // The utility app lives in the shared UI folder, not under the BCWipe folder like
                // the other components.
                string dirPath = FileSystem.DirectoryInfoJalsalioSharedUI.FullName;
                if (Directory.Exists(dirPath))
                {
                    return File.Exists(Path.Combine(dirPath, FileNameUtilityAppExe));
                }

                return false;
            }
        }
        #endregion
        #endregion

        #region UTILITIES

        #region LOCALIZ  

        /// <summary>
        /// Load the language file and use BCWipe apis to link it to the currently opened app instances
        /// This allows Windows to replace resources in real time with current culture
        /// Parameters:
        /// 1) Replacement DLL path that contains the native UI resources in the selected language
        /// 2) Language file path 
        /// </summary>
        public static void PrimeLocalizationDictionary(Dictionary dictionary)
        {
            // The working directory and UI culture are captured first so the finally block can put
            // both back whatever the native load does or throws.
            string currentDirectory = Directory.GetCurrentDirectory();
            CultureInfo cultureInfo = Thread.CurrentThread.CurrentUICulture;

            try
            {
                // Switching to the invariant culture keeps the native call from picking up the
                // user's current UI culture while the translation is being linked.
                Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;

                string langFileDllPath = Path.Combine(FileSystem.DirectoryInfoJalsalioShared.FullName, Jalsalio.UI.Resources.DllExports.LangFile2.FileName);
                // A missing language DLL is only logged and the method returns, leaving the app in
                // its built-in language rather than failing startup.
                if (!File.Exists(langFileDllPath))
                {
                    DebugLogger.Instance.Log("File not found or not accessible: " + langFileDllPath, LogLevel.Warning);
                    return;
                }

                bool result = false;

                // The local function writes the outcome into result, because the wrapper below
                // runs it as an untyped callback and the boolean has to be read back afterwards.
                object execAction()
                {
                    return result = DllExports.BCWipe.LoadTranslation(langFileDllPath, dictionary.Path);
                }

                // The native call runs through this wrapper with the DLL's file name rather than
                // being invoked directly.
                Jalsalio.UI.Windows.Utils.InvokeDllFunction(DllExports.BCWipe.FileName, execAction);
                // A false result is logged as a warning only; callers get no signal, so the UI
                // keeps whatever strings it already had.
                if (!result)
                {
                    DebugLogger.Instance.Log(DllExports.BCWipe.FileName + " failed to load " + dictionary.Name + " translation (" + dictionary.Path +")", LogLevel.Warning);
                }
                
            }
            catch (Exception ex)
            {
                DebugLogger.Instance.Log(DllExports.BCWipe.FileName + " failed to load " + dictionary.Name + " translation (" + dictionary.Path +"):", LogLevel.Warning);
                DebugLogger.Instance.Log(ex, false, LogLevel.Warning);
            }
            finally
            {
                // Restored in finally because the native load may change the process-wide working
                // directory.
                Directory.SetCurrentDirectory(currentDirectory);
                Thread.CurrentThread.CurrentUICulture = cultureInfo;
            }
        }
        #endregion

        /// <summary>
        /// General helpers for parsing command lines passed to the app
        /// </summary>
        public class CommandLine
        {
            /// <summary>
            /// Especially useful for extracting filename or path from command line that can be quoted
            /// </summary>
            /// <returns>C:\Program Files (x86)\Jalsalio\BCWipe\Backup.bcbk or "C:\Program Files (x86)\Jalsalio\BCWipe\Backup.bcbk"</returns>
            public static string GetArgumentValue(string prefix, string argument)
            {
                // The prefix match ignores case, so "notificationfile:" and "NOTIFICATIONFILE:"
                // both match; the value itself keeps its case and any surrounding quotes. For
                // example "NOTIFICATIONFILE: x.txt" with that prefix gives "x.txt".
                if (argument.ToUpper().StartsWith(prefix.ToUpper()))
                {
                    return argument.Substring(prefix.Length).Trim();
                }
                else
                {
                    // Callers must test the prefix first; a non-matching argument throws instead
                    // of returning null or empty.
                    throw new ArgumentException("Argument does not start with prefix " + prefix, "arg");
                }
            }
            public static bool IsArgPrefixValue(string arg, string prefix, string value)
            {
                if (arg.ToUpper().StartsWith(prefix.ToUpper()))
                {
                    // Unlike the prefix, the value comparison is case-sensitive and exact after
                    // trimming.
                    return arg.Substring(prefix.Length).Trim() == value;
                }
                else
                {
                    throw new ArgumentException("Argument does not start with prefix " + prefix, nameof(arg));
                }
            }
            /// <summary>
            /// These are BCWipe GUI8 concerned
            /// </summary>
            public class BCWipeGui8
            {
                public const string ArgTwProperties = "TRANSPARENTWIPINGPROPERTIES";
            }
            /// <summary>
            /// These are PrivacyGuard concerned
            /// </summary>
            public class PrivacyGuard2
            {
                public const string ArgRestoreOriginal = "RESTOREORIGINAL";
            }
            /// <summary>
            /// These are UtilityApp concerned
            /// </summary>
            public class UtilityApp
            {
                /// <summary>
                /// Prefixed arguments end with a colon and carry a value read with
                /// GetArgumentValue; the others are bare flags.
                /// </summary>
                public const string ArgPrefixNotificationFile = "NOTIFICATIONFILE:";
                public const string ArgPrefixNotification = "NOTIFICATION:";
                public const string ArgPrefixNotificationDefaultCommand = "NOTIFICATIONDEFAULTCOMMAND:";
                public const string ArgPrefixNotificationId = "NOTIFICATIONID:";
                public const string ArgSilent = "SILENT";
                public const string ArgPrefixActionType = "ACTIONTYPE:";
                public const string ArgPrefixElementId = "ELEMENTID:";
                public const string ArgPrefixTaskId = "TASKID:";
                public const string ArgPrefixApp = "APP:";
                public const string ArgAppBCWipe = "BCWIPE";
                public const string ArgAppPrivacyGuard = "PRIVACYGUARD";
                public const string ArgPrefixMessage = "MESSAGE:";
                public const string ArgPrefixMessageTopmost = "MESSAGETOPMOST:";
                public const string ArgPrivacyCheckState = "CHECKSTATE";
                public const string ArgRunAs = "RUNAS";
                public const string ArgDeleteFile = "DELETEFILE";
                public const string ArgRestoreRecentPrivacy = "RESTORERECENTPRIVACY";
                public const string ArgSetRecommendedPrivacy = "SETRECOMMENDEDPRIVACY";
                public const string ArgEnableToast = "ENABLETOAST";
                public const string ArgCopiable = "COPIABLE";
            }
        }
        #endregion
    }
}
