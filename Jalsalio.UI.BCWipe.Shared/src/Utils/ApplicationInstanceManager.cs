using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel;
using Jalsalio.UI.BCWipe.Shared.Utils;
using Jalsalio.UI.Utils;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.MVVM.View;
using Jalsalio.UI.Windows;
using Jalsalio.UI.Windows.Diagnostics;
using static Jalsalio.UI.BCWipe.Shared.BCWipeSharedSoftware;
using Jalsalio.UI.BCWipe.Shared.DllExports;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.Utils.Exceptions;
using System.Security;
using Jalsalio.UI.Resources.DllExports;
using Jalsalio.UI.Resources.Strings.Localization;
using System.Threading;
using static Jalsalio.UI.BCWipe.Shared.BCWipeSharedSoftware.CommandLine.UtilityApp;
using static Jalsalio.UI.MVVM.ViewModel.ViewMessage;
using Jalsalio.UI.Resources;
using Jalsalio.UI.UserControls.Dialogs;
using System.Globalization;
using MessageBox = Jalsalio.UI.UserControls.Dialogs.MessageBox;

namespace Jalsalio.UI.BCWipe.Shared.Utils
{
    /// <summary>
    /// Static entry point that starts the suite's executables and routes every user-facing error,
    /// warning and info box through a separate utility app process.
    /// </summary>
    public static class ApplicationInstanceManager
    {
        #region Fields

        /// <summary>
        /// Resolved once from the MVVM Light container when the class is first touched, so
        /// DisplayString must be registered before any member of this class is used.
        /// </summary>
        public static DisplayString DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();

        #endregion Fields

        #region Application Execution

        /// <summary>
        /// Executes the specified Jalsalio UI application.
        /// </summary>
        /// <param name="app">The Jalsalio UI application to be executed.</param>
        /// <param name="arguments">The arguments for the executable.</param>
        /// <param name="silent">if set to <c>true</c>, the executable is launched crash silently,
        /// i.e., the user is not presented any error message while the method invocation fails.</param>
        /// <returns><c>true</c>, if the executable has been successfully launched, <c>false</c> otherwise.</returns>
        public static bool ExecuteJalsalioUIApplication(ApplicationType app, string arguments = "", bool silent = false)
        {
            // Each branch checks installation first and reports a missing product instead of
            // attempting a launch; unknown values return false with no message.
            switch (app)
            {
                case ApplicationType.UtilityApp:
                    if (BCWipeSharedSoftware.IsInstalledUtilityApp)
                    {
                        return ExecuteUtilityApp(arguments, silent: silent);
                    }
                    else
                    {
                        // Shown in-process rather than through the utility app, because the
                        // utility app is exactly what is missing here.
                        MessageBox.Show(new ViewMessage(DisplayString.ErrorSoftwareNotInstalled, MessageKind.Error, "Jalsalio UI utility application"));
                        return false;
                    }
                case ApplicationType.BCWipeGui:
                    if (BCWipeSharedSoftware.IsInstalledBCWipeGui)
                    {
                        return ExecuteBCWipeGui(arguments, silent);
                    }
                    else
                    {
                        // The error box itself is shown by launching the utility app, so this
                        // message also fails if the utility app is absent.
                        ShowMessageBoxBCWipeError(DisplayString.ErrorSoftwareNotInstalled);
                        return false;
                    }
                case ApplicationType.PrivacyGuard:
                    if (BCWipeSharedSoftware.IsInstalledPrivacyGuard)
                    {
                        return ExecutePrivacyGuard(arguments, silent);
                    }
                    else
                    {
                        ShowMessageBoxPrivacyGuardError(DisplayString.ErrorSoftwareNotInstalled);
                        return false;
                    }
                default:
                    return false;
            }
        }

        /// <summary>
        /// Executes the graphical user interface to BCWipe software.
        /// </summary>
        /// <param name="arguments">The arguments.</param>
        /// <param name="silent">if set to <c>true</c>, the executable is launched crash silently,
        /// i.e., the user is not presented any error message while the method invocation fails.</param>
        /// <returns><c>true</c> if the executable has been successfully launched, <c>false</c> otherwise</returns>
        public static bool ExecuteBCWipeGui(string arguments = "", bool silent = false)
        {
            // The path is built even when BCWipe is not installed; callers that need a clear error
            // should go through ExecuteJalsalioUIApplication.
            DirectoryInfo bcWipeDirectoryInfo = BCWipeSharedSoftware.DirectoryInfoJalsalioBCWipe;
            string bcWipeDirectoryPath = bcWipeDirectoryInfo.FullName;
            string bcWipeGuiPath = Path.Combine(bcWipeDirectoryPath, BCWipeSharedSoftware.FileNameBCWipeGuiExe);
            bool returnValue = false;
            // Runs at ApplicationIdle on the UI thread and blocks until done; with no current
            // Application nothing runs and the method returns false.
            Application.Current?.Dispatcher.Invoke(DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                string errorMessage = string.Empty;
                // The UI culture is switched for the launch and always restored in finally, so a
                // thrown launch error cannot leave the thread in the wrong culture.
                CultureInfo restoreCulture = Thread.CurrentThread.CurrentUICulture;
                try
                {
                    Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);
                    DebugLogger.Instance.Log("Starting BCWipe GUI", DebugLogger.LogLevel.RELEASE_4_PREVIEW);
                    returnValue = FileSystem.ExecuteFile(bcWipeGuiPath, arguments);
                    DebugLogger.Instance.Log("Started BCWipe GUI", DebugLogger.LogLevel.RELEASE_4_PREVIEW);
                }
                catch (FileNotFoundException fnfe)
                {
                    DebugLogger.Instance.Log(fnfe, logLevel: DebugLogger.LogLevel.RELEASE_4_PREVIEW);
                    errorMessage = StringUtils.CapitalizeStart(DisplayString.FileNotPresentOrNoAccessRights) + ":" + "\n\n" + bcWipeGuiPath;
                }
                catch (SecurityException se)
                {
                    DebugLogger.Instance.Log(se, logLevel: DebugLogger.LogLevel.RELEASE_4_PREVIEW);
                    errorMessage = string.Format(DisplayString.ErrorFileNotAccesssible, bcWipeGuiPath);
                }
                catch (Win32Exception w32e)
                {
                    DebugLogger.Instance.Log(w32e, logLevel: DebugLogger.LogLevel.RELEASE_4_PREVIEW);
                    // The second format argument is left empty, so the Windows error detail is not
                    // inserted into the message.
                    errorMessage = string.Format(DisplayString.ErrorWindowsReportedTryingToLaunch, bcWipeGuiPath, string.Empty);
                }
                catch (Exception e)
                {
                    DebugLogger.Instance.Log(e, logLevel: DebugLogger.LogLevel.RELEASE_4_PREVIEW);
                    errorMessage = string.Format(DisplayString.ErrorStartingExecutable, DisplayString.BCWipe, string.Empty);
                }
                finally
                {
                    Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(restoreCulture);
                }

                // silent only suppresses the message box; failures are still logged above.
                if (!silent && !string.IsNullOrEmpty(errorMessage))
                {
                    ShowMessageBoxBCWipeError(errorMessage);
                }
            }));
            return returnValue;
        }

        /// <summary>
        /// Executes Privacy Guard application.
        /// </summary>
        /// <param name="arguments">The arguments.</param>
        /// <param name="silent">if set to <c>true</c>, the executable is launched crash silently,
        /// i.e., the user is not presented any error message while the method invocation fails.</param>
        /// <param name="modal">true if launching an application which shows its GUI modally i.e.
        /// we would hang if waiting for input and the process exit.</param>
        /// <returns><c>true</c> if the Privacy Guard application has been started, <c>false</c> otherwise.</returns>
        public static bool ExecutePrivacyGuard(string arguments = "", bool silent = false, bool modal = false)
        {
            // Resolved per call from the container, so DisplayStringBCWipe8 must also be
            // registered before this method runs.
            DisplayStringBCWipe8 displayString = SimpleIoc.Default.GetInstance<DisplayStringBCWipe8>();
            string privacyGuardDirectoryPath = BCWipeSharedSoftware.DirectoryPathPrivacyGuard;
            bool started = false;
            // Unlike the BCWipe GUI launcher, this uses Application.Current without a null check,
            // so it throws when called with no WPF application.
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                // These existence checks repeat IsInstalledPrivacyGuard so that a direct call
                // still gives a specific message for a missing directory versus missing files.
                if (!Directory.Exists(privacyGuardDirectoryPath))
                {
                    DebugLogger.Instance.Log("Privacy Guard directory does not exist", DebugLogger.LogLevel.RELEASE_4_PREVIEW);
                    // These two messages ignore silent and are always shown.
                    ShowMessageBoxPrivacyGuardError(displayString.PrivacyGuard + ":" + StringUtils.UncapitalizeStart(displayString.ErrorSoftwareNotInstalled));
                    return;
                }
                string privacyGuardPath = Path.Combine(privacyGuardDirectoryPath, FileNamePrivacyGuardExe);
                string privacyGuardDLLPath = Path.Combine(privacyGuardDirectoryPath, FileNamePrivacyGuardDll);
                if (!(FileSystem.FileExists(privacyGuardPath) && FileSystem.FileExists(privacyGuardDLLPath)))
                {
                    DebugLogger.Instance.Log("Privacy Guard executable or DLL file does not exist or no access privileges", DebugLogger.LogLevel.RELEASE_4_PREVIEW);
                    ShowMessageBoxPrivacyGuardError(displayString.ErrorSoftwareInstallationIsCorrupt + " " + string.Format(displayString.ReinstallSoftware, displayString.PrivacyGuard));
                    return;
                }
                string errorMessage = string.Empty;
                CultureInfo restoreCulture = Thread.CurrentThread.CurrentUICulture;
                try
                {
                    Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);
                    DebugLogger.Instance.Log("Starting Privacy Guard", DebugLogger.LogLevel.RELEASE_4_PREVIEW);
                    // The launch runs while holding the FileSystem.LastResult lock, so no other
                    // lock holder can run against it during this ExecuteFile call.
                    Multithreading.Lock(FileSystem.LastResult, () =>
                    {
                        // modal is passed through so a launched app that shows a modal GUI is not
                        // waited on.
                        started = FileSystem.ExecuteFile(privacyGuardPath, arguments, true, modal);
                    }, "FileSystem.LastResult");
                    DebugLogger.Instance.Log("Started Privacy Guard", DebugLogger.LogLevel.RELEASE_4_PREVIEW);
                }
                catch (FileNotFoundException fnfe)
                {
                    DebugLogger.Instance.Log(fnfe, logLevel: DebugLogger.LogLevel.RELEASE_4_PREVIEW);
                    errorMessage = StringUtils.CapitalizeStart(DisplayString.FileNotPresentOrNoAccessRights) + ":" + "\n\n" + privacyGuardPath;
                }
                catch (SecurityException se)
                {
                    DebugLogger.Instance.Log(se, logLevel: DebugLogger.LogLevel.RELEASE_4_PREVIEW);
                    errorMessage = string.Format(DisplayString.ErrorFileNotAccesssible, privacyGuardPath);
                }
                catch (Win32Exception w32e)
                {
                    DebugLogger.Instance.Log(w32e, logLevel: DebugLogger.LogLevel.RELEASE_4_PREVIEW);
                    errorMessage = string.Format(DisplayString.ErrorWindowsReportedTryingToLaunch, privacyGuardPath, string.Empty);
                }
                catch( SystemException se)
                {
                    // This SystemException catch is placed before the general Exception catch and
                    // leaves errorMessage empty, so such failures are logged but never shown.
                    DebugLogger.Instance.Log(se, logLevel: DebugLogger.LogLevel.RELEASE_4_PREVIEW);
                }
                catch (Exception e)
                {
                    DebugLogger.Instance.Log(e, logLevel: DebugLogger.LogLevel.RELEASE_4_PREVIEW);
                    errorMessage = string.Format(DisplayString.ErrorStartingExecutable, StringUtils.UncapitalizeStart(DisplayString.Application), string.Empty);
                }
                finally
                {
                    Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(restoreCulture);
                }
                // A message appears only when the launch did not report success, an error text was
                // set, and silent is false.
                if (!started && !string.IsNullOrEmpty(errorMessage) && !silent)
                {
                    ShowMessageBoxPrivacyGuardError(errorMessage);
                }
            }));
            return started;
        }

        /// <summary>
        /// Executes Jalsalio UI utility application.
        /// </summary>
        /// <param name="args">The arguments for the executable.</param>
        /// <param name="elevationCheck">Test for elevation of rights so as to
        /// be able to invoke any Wipe Out command without further elevation.</param>
        /// <param name="silent">if set to <c>true</c>, the executable is launched crash silently,
        /// i.e., the user is not presented any error message while the method invocation fails.</param>
        /// <returns><c>true</c> if the Jalsalio UI utility application has been started, <c>false</c> otherwise.</returns>
        /// <exception cref="SoftwareException"></exception>
        public static bool ExecuteUtilityApp(string args = "", bool elevationCheck = false, bool silent = false)
        {
            string sharedDirectoryPath = FileSystem.DirectoryInfoJalsalioSharedUI.FullName;
            string utilityAppPath = Path.Combine(sharedDirectoryPath, BCWipeSharedSoftware.FileNameUtilityAppExe);
            string arguments = args;
            if (silent)
            {
                // silent is also forwarded to the utility app as its SILENT switch, so the child
                // process suppresses its own notifications too.
                arguments += " " + ArgSilent;
            }
            Exception resultException = null;
            string errorMessage = string.Empty;
            // Uses Send priority, the highest, so the launch runs before other queued UI work, and
            // blocks until the result is returned.
            bool returnValue = (bool)Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Func<object>(() =>
            {
                CultureInfo restoreCulture = Thread.CurrentThread.CurrentUICulture;
                try
                {
                    Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);
                    // A successful return skips the error handling below; only the exception paths
                    // reach the return false at the end.
                    return FileSystem.ExecuteFile(utilityAppPath, arguments, elevationCheck);
                }
                catch (FileNotFoundException fnfe)
                {
                    resultException = fnfe;
                    DebugLogger.Instance.Log(fnfe, logLevel: DebugLogger.LogLevel.RELEASE_4_PREVIEW);
                    errorMessage = StringUtils.CapitalizeStart(DisplayString.FileNotPresentOrNoAccessRights) + ":" + "\n\n" + utilityAppPath;
                }
                catch (SecurityException se)
                {
                    resultException = se;
                    DebugLogger.Instance.Log(se, logLevel: DebugLogger.LogLevel.RELEASE_4_PREVIEW);
                    errorMessage = string.Format(DisplayString.ErrorFileNotAccesssible, utilityAppPath);
                }
                catch (Win32Exception w32e)
                {
                    resultException = w32e;
                    DebugLogger.Instance.Log(w32e, logLevel: DebugLogger.LogLevel.RELEASE_4_PREVIEW);
                    errorMessage = string.Format(DisplayString.ErrorWindowsReportedTryingToLaunch, utilityAppPath, string.Empty);
                }
                catch (Exception e)
                {
                    resultException = e;
                    DebugLogger.Instance.Log(e, logLevel: DebugLogger.LogLevel.RELEASE_4_PREVIEW);
                    errorMessage = string.Format(DisplayString.ErrorStartingExecutable, StringUtils.UncapitalizeStart(DisplayString.Application), string.Empty);
                }
                finally
                {
                    Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(restoreCulture);
                }

                if (!silent && !string.IsNullOrEmpty(errorMessage))
                {
                    // Shown in-process rather than through the utility app, because the
                    // utility app is exactly what failed to launch here.
                    MessageBox.Show(new ViewMessage(errorMessage, MessageKind.Error, DisplayString.BCWipe));
                }
                return false;
            }));
            // Any caught launch failure is rethrown as SoftwareException carrying the localized
            // text, even after a message box was shown, so callers must catch it.
            if (resultException != null)
                throw new SoftwareException(errorMessage, resultException);
            else {
                return returnValue;
            }
        }
        #endregion Application Execution

        #region Attention Grabber Message Boxes

        /// <summary>
        /// Creates a Privacy Guard attention grabber message box in a utility app instance and shows it.
        /// </summary>
        /// <param name="message">Message text.</param>
        /// <param name="caption">Text string at the message box title bar.</param>
        /// <param name="topmost">if set to <c>true</c>, the message box will be always shown on top of other windows .</param>
        public static void ShowMessageBoxPrivacyGuardError(string message, string caption = null, bool topmost = false)
        {
            if (caption == null)
            {
                caption = DisplayString.PrivacyGuard;
            }
            // Builds a command line like "APP:PRIVACYGUARD MESSAGE:" followed by the ViewMessage
            // text, using MESSAGETOPMOST: instead when topmost is set.
            ExecuteUtilityApp("APP:PRIVACYGUARD " + (topmost ? ArgPrefixMessageTopmost : ArgPrefixMessage) + new ViewMessage(message, MessageKind.Error, caption));
            // A short pause after each launch gives the utility app time to start before the
            // caller goes on.
            Thread.Sleep(50);
        }

        /// <summary>
        /// Creates a Privacy Guard attention grabber message box in a utility app instance and shows it.
        /// </summary>
        /// <param name="message">Message text.</param>
        /// <param name="caption">Text string at the message box title bar.</param>
        /// <param name="topmost">if set to <c>true</c>, the message box will be always shown on top of other windows .</param>
        public static void ShowMessageBoxPrivacyGuardWarning(string message, string caption = null, bool topmost = false)
        {
            if (caption == null)
            {
                caption = DisplayString.PrivacyGuard;
            }
            // Same command format as the error box, only with MessageKind.Warning.
            ExecuteUtilityApp("APP:PRIVACYGUARD " + (topmost ? ArgPrefixMessageTopmost : ArgPrefixMessage) + new ViewMessage(message, MessageKind.Warning, caption));
            Thread.Sleep(50);
        }

        /// <summary>
        /// Creates a Privacy Guard attention grabber message box in a utility app instance and shows it.
        /// </summary>
        /// <param name="message">Message text.</param>
        /// <param name="caption">Text string at the message box title bar.</param>
        /// <param name="topmost">if set to <c>true</c>, the message box will be always shown on top of other windows .</param>
        public static void ShowMessageBoxPrivacyGuardInfo(string message, string caption = null, bool topmost = false)
        {
            if (caption == null)
            {
                caption = DisplayString.PrivacyGuard;
            }
            // Same command format as the error box, only with MessageKind.Info.
            ExecuteUtilityApp("APP:PRIVACYGUARD " + (topmost ? ArgPrefixMessageTopmost : ArgPrefixMessage) + new ViewMessage(message, MessageKind.Info, caption));
            Thread.Sleep(50);
        }

        /// <summary>
        /// Creates a BCWipe attention grabber message box in a utility app instance and shows it.
        /// </summary>
        /// <param name="message">Message text.</param>
        /// <param name="caption">Text string at the message box title bar.</param>
        /// <param name="topmost">if set to <c>true</c>, the message box will be always shown on top of other windows .</param>
        /// <param name="copiable">if set to <c>true</c>, the message box content will be copiable into the clipboard.</param>
        public static void ShowMessageBoxBCWipeError(string message, string caption = null, bool topmost = false, bool copiable = false)
        {
            if (caption == null)
            {
                caption = DisplayString.BCWipe;
            }
            // copiable is given only to the error box; the warning and info variants never pass
            // it.
            ExecuteUtilityApp("APP:BCWIPE " + (topmost ? ArgPrefixMessageTopmost : ArgPrefixMessage) + new ViewMessage(message, MessageKind.Error, caption, copiable: copiable));
            Thread.Sleep(50);
        }

        /// <summary>
        /// Creates a BCWipe attention grabber message box in a utility app instance and shows it.
        /// </summary>
        /// <param name="message">Message text.</param>
        /// <param name="caption">Text string at the message box title bar.</param>
        /// <param name="topmost">topmost if set to <c>true</c>, the message box will be always shown on top of other windows .</param>
        public static void ShowMessageBoxBCWipeWarning(string message, string caption = null, bool topmost = false)
        {
            if (caption == null)
            {
                caption = DisplayString.BCWipe;
            }
            // Same command format as the BCWipe error box, only with MessageKind.Warning and
            // without copiable.
            ExecuteUtilityApp("APP:BCWIPE " + (topmost ? ArgPrefixMessageTopmost : ArgPrefixMessage) + new ViewMessage(message, MessageKind.Warning, caption));
            Thread.Sleep(50);
        }

        /// <summary>
        /// Creates a BCWipe attention grabber message box in a utility app instance and shows it.
        /// </summary>
        /// <param name="message">Message text.</param>
        /// <param name="caption">Text string at the message box title bar.</param>
        /// <param name="topmost">if set to <c>true</c>, the message box will be always shown on top of other windows .</param>
        public static void ShowMessageBoxBCWipeInfo(string message, string caption = null, bool topmost = false)
        {
            if (caption == null)
            {
                caption = DisplayString.BCWipe;
            }
            // Same command format as the BCWipe error box, only with MessageKind.Info and
            // without copiable.
            ExecuteUtilityApp("APP:BCWIPE " + (topmost ? ArgPrefixMessageTopmost : ArgPrefixMessage) + new ViewMessage(message, MessageKind.Info, caption));
            Thread.Sleep(50);
        }

        #endregion Attention Grabber Message Boxes

        #region Utility application user actions

        /// <summary>
        /// Invokes the Utility application to restore recent privacy settings.
        /// </summary>
        /// <param name="relatedNotificationId">The notification identifier.</param>
        /// <param name="silent">if set to <c>true</c>, the executable is launched crash silently,
        /// i.e., the user is not presented any error message while the method invocation fails.</param>
        /// <param name="elevationCheck">Test for elevation of rights so as to
        /// be able to invoke any Wipe Out command without further elevation.</param>
        /// <returns><c>true</c> if the utility application has been started, <c>false</c> otherwise.</returns>
        public static bool StartRestoreRecentPrivacy(string relatedNotificationId = null, bool silent = false, bool elevationCheck = true)
        {
            bool started = false;
            // ExecuteUtilityApp throws SoftwareException on a launch failure; the handler turns
            // that into false so callers get a return value instead of an exception.
            DebugLogger.Instance.Try(() =>
            {
                // The notification id is appended only when one is given, for example
                // "RESTORERECENTPRIVACY NOTIFICATIONID:42"; otherwise a trailing space is sent.
                started = ExecuteUtilityApp(ArgRestoreRecentPrivacy + " " + (relatedNotificationId != null ? ArgPrefixNotificationId + relatedNotificationId : string.Empty), elevationCheck, silent);
                Thread.Sleep(50);
            }, (ex) =>
            {
                DebugLogger.Instance.Log(ex, true);
                if (ex is SoftwareException se)
                {
                    // This error box is shown even when silent is true.
                    ShowMessageBoxBCWipeError(se.Message);
                }
                return false;
            });
            return started;
        }


        /// <summary>
        /// Invokes the UtilityApp to set the recommended privacy settings.
        /// </summary>
        /// <param name="silent">if set to <c>true</c>, the executable is launched crash silently,
        /// i.e., the user is not presented any error message while the method invocation fails.</param>
        /// <param name="elevationCheck">Test for elevation of rights so as to
        /// be able to invoke any Wipe Out command without further elevation.</param>
        /// <returns><c>true</c> if the utility application has been started, <c>false</c> otherwise.</returns>
        public static bool StartSetRecommendedPrivacy(bool silent = false, bool elevationCheck = true)
        {
            bool started = false;
            DebugLogger.Instance.Try(() =>
            {
                // The argument order here matches ExecuteUtilityApp: elevationCheck comes before
                // silent.
                started = ExecuteUtilityApp(ArgSetRecommendedPrivacy, elevationCheck, silent);
                Thread.Sleep(50);
            }, (ex) =>
            {
                DebugLogger.Instance.Log(ex, true);
                if (ex is SoftwareException se)
                {
                    ShowMessageBoxBCWipeError(se.Message);
                }
                return false;
            });
            return started;
        }

        /// <summary>
        /// Starts the enable toast UtilityApp.
        /// </summary>
        /// <param name="silent">if set to <c>true</c>, the executable is launched crash silently,
        /// i.e., the user is not presented any error message while the method invocation fails.</param>
        /// <param name="elevationCheck">Test for elevation of rights so as to
        /// be able to invoke any Wipe Out command without further elevation.</param>
        /// <returns><c>true</c> if the utility application has been started, <c>false</c> otherwise.</returns>
        public static bool StartEnableToast(bool silent = false, bool elevationCheck = true)
        {
            // No Try wrapper here, so a SoftwareException from a failed launch reaches the caller
            // and the false branch covers only a launch that returns false.
            if (!ExecuteUtilityApp(ArgEnableToast, elevationCheck, silent))
            {
                DebugLogger.Instance.Log("Unable to start utility app instance to enable Toast", DebugLogger.LogLevel.RELEASE_4_PREVIEW);
                return false;
            }
            Thread.Sleep(50);
            return true;
        }
        #endregion Utility application user actions

        #region Other Utility Application methods

        /// <summary>
        /// Views the log file.
        /// </summary>
        /// <param name="logFilePath">The log file path.</param>
        public static void ViewLogFile(string logFilePath)
        {
            DebugLogger.Instance.Try(() =>
            {
                string logViewerPath = System.IO.Path.Combine(BCWipeSharedSoftware.DirectoryInfoJalsalioBCWipe.FullName, FileNameLogViewerExe);
                // The viewer is checked before the log file, so a missing viewer is reported even
                // when the log file is missing too.
                if (!FileSystem.FileExists(logViewerPath))
                {
                    DebugLogger.Instance.Log("File \"" + logViewerPath + "\" is missing", DebugLogger.LogLevel.RELEASE_4_PREVIEW);
                    ShowMessageBoxBCWipeError(DisplayString.ErrorSoftwareInstallationIsCorrupt + " " + string.Format(DisplayString.ReinstallSoftware, DisplayString.BCWipe));
                    return;
                }
                if (!File.Exists(logFilePath))
                {
                    DebugLogger.Instance.Log("File \"" + logFilePath + "\" is missing or no read access rights", DebugLogger.LogLevel.RELEASE_4_PREVIEW);
                    ShowMessageBoxBCWipeError(StringUtils.CapitalizeStart(DisplayString.FileNotPresentOrNoAccessRights) + ":" + Environment.NewLine + Environment.NewLine + logFilePath, copiable: true);
                    return;
                }
                // Only SecurityException is handled at this level; any other launch exception goes
                // to the outer Try.
                DebugLogger.Instance.Try<SecurityException>(() =>
                {
                    FileSystem.ExecuteFile(logViewerPath, logFilePath);
                }, (se) => //if file access is not authorized, show message box
                {
                    DebugLogger.Instance.Log(se, logLevel: DebugLogger.LogLevel.RELEASE_4_PREVIEW);
                    // An empty first argument leaves the application name out of the formatted
                    // text.
                    ShowMessageBoxBCWipeError(string.Format(DisplayString.ErrorStartingExecutable, string.Empty, DisplayString.File) + " " + StringUtils.CapitalizeStart(DisplayString.NoAccessRights) + ":" + Environment.NewLine + Environment.NewLine + logViewerPath, copiable: true);
                    return false;
                });
            });
        }
        #endregion Other Utility Application methods
    }
}
