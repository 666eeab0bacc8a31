/*
 * Opens the compiled HTML help file through the Windows Forms help viewer, optionally at a page
 * chosen from a topic or given directly. The file path comes from a configurable name, with
 * fallback to the default "bcwipe.chm"; when neither file exists the topic overload shows a
 * localised error box instead of opening help.
 */
using Jalsalio.UI.Windows;
using System;
using System.IO;
using System.Windows.Forms;

namespace Jalsalio.UI.BCWipeGUI
{
    public class HelpUtils
    {
        public enum HelpFile
        {
            BCWipe
        }

        public enum HelpTopic
        {
            Undefined,
            Introduction,
            ReservedSpace,
            TransparentWiping,
            SwapFileEncryption,
            SsdDrives
        }

        /// <summary>
        /// Settable from outside; File.Exists resolves a relative name against the current
        /// directory.
        /// </summary>
        public static string MainAppHelpFileName { get; set; } = FileNameDefaultHelp;

        private const string FileNameDefaultHelp = "bcwipe.chm";

        /// <summary>
        /// Only HelpFile.BCWipe is accepted; other values throw ArgumentException. If the
        /// configured file is missing, "bcwipe.chm" is tried, and if that is missing too,
        /// FileNotFoundException is thrown with the full path for the log.
        /// </summary>
        private static string ResolveHelpFilePath(HelpFile helpFile)
        {
            var result = string.Empty;
            if (HelpFile.BCWipe == helpFile)
            {
                result = MainAppHelpFileName;
            }
            else
            {
                throw new ArgumentException(string.Format("Unsupported argument - {0}", helpFile), "helpFile");
            }

            if (!File.Exists(result))
            {
                if (!File.Exists(FileNameDefaultHelp))
                {
                    throw new FileNotFoundException("File not found or no permissions to read it: " + Path.GetFullPath(FileNameDefaultHelp));
                }
                else
                {
                    result = FileNameDefaultHelp;
                }
            }
            return result;
        }

        public static void ShowHtmlHelp(HelpFile helpFile, HelpTopic helpTopic)
        {
            string helpFilePath = null;
            // A null result from Try means resolving the path failed and the error box was
            // already shown, so no help is opened.
            if (Logger.Instance.Try(
                () =>
                {
                    helpFilePath = ResolveHelpFilePath(helpFile);
                    return (object)true;
                },
                (ex) =>
                {
                    // The message depends on the exception type; "?? """ keeps a missing localised
                    // string from passing null to the message box.
                    var displayString = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<ViewModel.DisplayString>();
                    if (ex is FileNotFoundException)
                    {
                        UI.BCWipeGUI.View.MessageBox.Show(displayString.ErrorHelpFileNotFound ?? "", System.Windows.MessageBoxImage.Error);
                    }
                    else if (ex is ArgumentException)
                    {
                        UI.BCWipeGUI.View.MessageBox.Show(displayString.ErrorHelpFilePathNotValid ?? "", System.Windows.MessageBoxImage.Error);
                    }
                    else
                    {
                        UI.BCWipeGUI.View.MessageBox.Show(displayString.ErrorHelpFile ?? "", System.Windows.MessageBoxImage.Error);
                    }
                    return true;
                }) == null)
            { return; }
            string helpTopicUri = string.Empty;
            // Introduction and Undefined give an empty page, which opens the help file without
            // navigating to a particular page.
            switch (helpTopic)
            {
                case HelpTopic.Introduction:
                    helpTopicUri = string.Empty;
                    break;
                case HelpTopic.ReservedSpace:
                    helpTopicUri = @"/ReservedSpace.htm";
                    break;
                case HelpTopic.TransparentWiping:
                    helpTopicUri = @"/TransparentWipingoverview.htm";
                    break;
                case HelpTopic.SwapFileEncryption:
                    helpTopicUri = @"/SwapFileEncryption2.htm";
                    break;
                case HelpTopic.SsdDrives:
                    helpTopicUri = @"/BCWipeonSSDdrives.htm";
                    break;
                default:
                    helpTopicUri = string.Empty;
                    break;
            }
            Help.ShowHelp(null, helpFilePath, helpTopicUri);
        }

        /// <summary>
        /// Unlike the topic overload, this does not go through Logger.Try, so resolution exceptions
        /// reach the caller.
        /// </summary>
        public static void ShowHtmlHelp(HelpFile helpFile, string helpPage)
        {
            string helpFilePath = ResolveHelpFilePath(helpFile);
            Help.ShowHelp(null, helpFilePath, helpPage);
        }
    }
}
