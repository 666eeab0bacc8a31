/*
 * Opens the compiled HTML help files of the two applications through Windows Forms Help.ShowHelp.
 * ResolveHelpFilePath maps a HelpFile value to a path under FileSystem's base directory and throws
 * when the file is missing, and both ShowHtmlHelp overloads call it first. The HelpTopic overload
 * also maps the topic to a page inside the chosen file, resolves the path under a temporarily
 * changed UI culture and turns failures into its own exception types.
 */
using Jalsalio.UI.Windows;
using Jalsalio.UI.Windows.Diagnostics;
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;


namespace Jalsalio.UI.BCWipe.Shared.Utils
{
    public class HelpUtils
    {

        /// <summary>
        /// Starts as FileNameHelpBCWipe and can be replaced at runtime.
        /// </summary>
        public static string MainAppHelpFileName { get; set; } = FileNameHelpBCWipe;


        public const string FileNameHelpBCWipe = "BCWipe.chm";
        public const string FileNameHelpPrivacyGuard = "BCWipe Privacy Guard.chm";


        #region Help

        /// <summary>
        /// Specifies a help file for which to resolve the file path and name.
        /// </summary>
        public enum HelpFile
        {
            BCWipe,
            PrivacyGuard,
        }

        private static string ResolveHelpFilePath(HelpFile helpFile)
        {
            // The path is FileSystem's base directory, then the product directory name from
            // BCWipeSharedSoftware, then the .chm name. A HelpFile value outside the two cases
            // throws ArgumentException.
            string helpFilePath = string.Empty;
            switch (helpFile)
            {
                case HelpFile.BCWipe:
                    helpFilePath = Path.Combine(FileSystem.DirectoryInfoJalsalio.FullName, BCWipeSharedSoftware.DirectoryNameBCWipe, FileNameHelpBCWipe);
                    break;
                case HelpFile.PrivacyGuard:
                    helpFilePath = Path.Combine(FileSystem.DirectoryInfoJalsalio.FullName, BCWipeSharedSoftware.DirectoryNamePrivacyGuard, FileNameHelpPrivacyGuard);
                    break;
                default:
                    throw new ArgumentException(string.Format("Unsupported argument - {0}", helpFile), "helpFile");
            }

            // Check that the file exists
            bool fileExists = FileSystem.FileExists(helpFilePath);
            if (!fileExists)
            {
                // The message shows the full path; if Path.GetFullPath rejects the path with
                // ArgumentException, the combined path is shown instead.
                string absolutePath = string.Empty;
                try
                {
                    absolutePath = Path.GetFullPath(helpFilePath);
                }
                catch (ArgumentException)
                {
                    absolutePath = helpFilePath;
                }
                throw new FileNotFoundException("File not found: '" + absolutePath + "'");
            }
            return helpFilePath;
        }

        public static void ShowHtmlHelp(HelpFile helpFile, string helpPage)
        {
            // Path errors from ResolveHelpFilePath reach the caller directly; errors from
            // Help.ShowHelp are logged at Error level by the handler and thrown again, with
            // helpPage passed as the keyword argument.
            string helpFilePath = ResolveHelpFilePath(helpFile);

            DebugLogger.Instance.Try(() =>
                {
                    Help.ShowHelp(null, helpFilePath, helpPage);
                },
                (ex) =>
                {
                    DebugLogger.Instance.Log(ex, false, DebugLogger.LogLevel.Error);
                    throw ex;
                },
                null,
                DebugLogger.LogLevel.Error);
        }

        public enum HelpTopic
        {
            /// <summary>
            /// Undefined is 0 and the rest follow in declaration order, so inserting a member
            /// renumbers those after it.
            /// </summary>
            Undefined = 0,
            Introduction, // Instance of HelpTopic.PrivacyGuard in Privacy Guard
            ReservedSpace,
            TransparentWiping,
            SwapFileEncryption,
            SsdDrives,
            ScheduledWipingTasks,
            CreatingAWipingTask,
            QuickAccessWipingCommands,
            Settings,
            WipingCommands,
            Schedule,
            WipingOptions,
            PrivacyGuard,
            SsdManager,
            DeleteWithWipingCommand,
            MainFunctionsAndTools,
            NotificationsAndEvents,
            VolumesPanel,
            BrowserHistoryPanel,
            UserActivityPanel,
            EventsPanel,
            SsdUIAndControls,
        }

        public static void ShowHtmlHelp(HelpFile helpFile, HelpTopic helpTopic)
        {
            string helpFilePath = null;
            bool privacyGuardVersionIsSet = false;
            // The UI culture is saved here, reset through SetCurrentThreadUICulture(null) while
            // the path is resolved, and restored in finally even when resolution throws.
            CultureInfo uiCultureBackup = Thread.CurrentThread.CurrentUICulture;

            // Resolve help file.
            try
            {
                Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);
                helpFilePath = ResolveHelpFilePath(helpFile);
                privacyGuardVersionIsSet = true;
            }
            catch (FileNotFoundException fnfex)
            {
                // A missing file is logged and rethrown unchanged.
                DebugLogger.Instance.Log(fnfex, false, DebugLogger.LogLevel.Error);
                throw;
            }
            catch (Exception ex)
            {
                // An ArgumentException, as for an unsupported HelpFile, becomes FormatException
                // and anything else InvalidOperationException; neither keeps the original
                // exception as its inner exception.
                DebugLogger.Instance.Log(ex, false, DebugLogger.LogLevel.Error);
                if (ex is ArgumentException)
                {
                    throw new FormatException("Help file not valid");
                }
                throw new InvalidOperationException("Help file error");
            }
            finally
            {
                Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(uiCultureBackup);
            }

            if (!privacyGuardVersionIsSet)
            {
                return;
            }

            string helpPage = string.Empty;

            // Define help context.
            if (helpFile == HelpFile.BCWipe)
            {
                // Several topics share a page: SsdManager opens /Overview.htm, VolumesPanel and
                // UserActivityPanel /Overviewpanel.htm, EventsPanel its #Events anchor, and
                // BrowserHistoryPanel the quick-access commands page. Introduction, Undefined and
                // any unmapped topic keep an empty page.
                switch (helpTopic)
                {
                    case HelpTopic.Introduction:
                        helpPage = string.Empty;
                        break;

                    case HelpTopic.ReservedSpace:
                        helpPage = "/ReservedSpace.htm";
                        break;

                    case HelpTopic.TransparentWiping:
                        helpPage = "/TransparentWipingoverview.htm";
                        break;

                    case HelpTopic.SwapFileEncryption:
                        helpPage = "/SwapFileEncryption.htm";
                        break;

                    case HelpTopic.SsdDrives:
                        helpPage = "/BCWipeonSSDdrives.htm";
                        break;

                    case HelpTopic.ScheduledWipingTasks:
                        helpPage = "/Scheduledwipingtasks1.htm";
                        break;

                    case HelpTopic.CreatingAWipingTask:
                        helpPage = "/Creatingawipingtask.htm";
                        break;

                    case HelpTopic.QuickAccessWipingCommands:
                        helpPage = "/Quick-accesswipingcommands.htm";
                        break;

                    case HelpTopic.Settings:
                        helpPage = "/Settings.htm";
                        break;

                    case HelpTopic.WipingCommands:
                        helpPage = "/Wipingcommands.htm";
                        break;

                    case HelpTopic.Schedule:
                        helpPage = "/Schedule.htm";
                        break;

                    case HelpTopic.WipingOptions:
                        helpPage = "/Wipingoptions.htm";
                        break;

                    case HelpTopic.SsdManager:
                        helpPage = "/Overview.htm";
                        break;

                    case HelpTopic.DeleteWithWipingCommand:
                        helpPage = "/Deletewithwipingcommand.htm";
                        break;

                    case HelpTopic.MainFunctionsAndTools:
                        helpPage = "/MainfunctionsandtoolsoftheBCWipe.htm";
                        break;

                    case HelpTopic.NotificationsAndEvents:
                        helpPage = "/Notificationsandevents.htm";
                        break;

                    case HelpTopic.VolumesPanel:
                        helpPage = "/Overviewpanel.htm";
                        break;

                    case HelpTopic.BrowserHistoryPanel:
                        helpPage = "/Quick-accesswipingcommands.htm";
                        break;

                    case HelpTopic.UserActivityPanel:
                        helpPage = "/Overviewpanel.htm";
                        break;

                    case HelpTopic.PrivacyGuard:
                        helpPage = "/PrivacyGuard.htm";
                        break;

                    case HelpTopic.EventsPanel:
                        helpPage = "/Overviewpanel.htm#Events";
                        break;

                    case HelpTopic.SsdUIAndControls:
                        helpPage = "/UIandControls.htm";
                        break;

                    default:
                        helpPage = string.Empty;
                        break;
                }
            }
            else if (helpFile == HelpFile.PrivacyGuard)
            {
                // The Privacy Guard file has one mapped page, used for both Introduction and
                // PrivacyGuard; every other topic gives an empty page.
                if (helpTopic == HelpTopic.Introduction || helpTopic == HelpTopic.PrivacyGuard)
                {
                    helpPage = "/Introduction.htm";
                }
                else
                {
                    helpPage = string.Empty;
                }
            }

            // The page goes to Help.ShowHelp as its keyword argument; an empty one opens the file
            // without a named topic.
            Help.ShowHelp(null, helpFilePath, helpPage);
        }


        #endregion

    }
}
