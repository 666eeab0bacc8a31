/*
 * Builds Windows toast notifications and modal WPF dialogs from a NotificationViewModel.
 * CreateToastContentBuilder turns the model's caption, text, icon and up to two command buttons
 * into toast content, and each button carries a semicolon-separated list of key=value arguments
 * that names the command, notification, action type and task. ShowToastNotification turns that
 * content into XML, tags the toast with the notification id in the "General" group, and shows it
 * on the UI thread through the compat notifier or the UWP notifier, returning false when neither
 * can be used. ShowModalDialogNotification shows the same model as a modal dialog, and
 * TryRemoveToastNotificationUtilityApp removes a toast by the same group and tag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel;
using Jalsalio.UI.MVVM.View;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.UserControls.Dialogs;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows;
using Jalsalio.UI.Windows.Diagnostics;
using Jalsalio.UI.WPF;
using Microsoft.Toolkit.Uwp.Notifications;
using Windows.Data.Xml.Dom;
using Windows.Foundation;
using Windows.UI.Notifications;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.View
{
    /// <summary>
    /// This class supports to show toast message or modal dialog notifications.
    /// </summary>
    public class NotificationManager
    {
        public const string ToastArgNameShowNotifications = "ShowNotifications";

        /// <summary>
        /// Five seconds expressed in milliseconds.
        /// </summary>
        public const int TimeoutDisableRunShortCommandOnClickMs = 5 * 1000;

        public const int TimeoutNotificationRemoveMs = 100;

        public const string ToastGroupNameGeneral = "General";

        /// <summary>
        /// Keys from here down name the key=value pairs that make up each button's activation
        /// argument string.
        /// </summary>
        public const string ToastArgNameCommandId = "Id";

        public const string ToastArgNameCommandArg = "Command";

        public const string ToastArgNameNotificationId = "NotificationId";

        public const string ToastArgNameActionType = "ActionType";

        public const string ToastArgNameTaskId = "TaskId";

        public const string ToastButtonArgNameApp = "App";

        /// <param name="customArg">
        /// Enables to specify custom argument to be sent from notification click action. Mostly used to reestablish custom state.
        /// </param>
        /// <remarks>
        /// IDs of toast notifications in Windows 10: You can provide your own ID for the notification.
        /// Either way, the ID lets you retrieve and/or close that specific notification through the
        /// History object.
        /// </remarks>
        static ToastContentBuilder CreateToastContentBuilder(NotificationViewModel notificationViewModel,
            string iconPath, KeyValuePair<string, string> customArg = default, string appName = "")
        {
            var toastContentBuilder = new ToastContentBuilder();
            {
                // The model's Argument becomes the toast-level argument, and Caption and Text
                // become its first and second text lines.
                toastContentBuilder.AddArgument(notificationViewModel.Argument);
                toastContentBuilder.AddText(notificationViewModel.Caption);
                toastContentBuilder.AddText(notificationViewModel.Text);
            }

            // A missing icon file is logged as a warning, and the shared UI directory's Icon.ico
            // is used as the logo instead.
            if (FileSystem.FileExists(iconPath))
            {
                toastContentBuilder.AddAppLogoOverride(new Uri(iconPath), ToastGenericAppLogoCrop.None);
            }
            else
            {
                DebugLogger.Instance.Log($"File {iconPath} does not exist", DebugLogger.LogLevel.Warning);
                toastContentBuilder.AddAppLogoOverride(new Uri(Path.Combine(
                    FileSystem.DirectoryInfoJalsalioSharedUI.FullName, "Icon.ico")), ToastGenericAppLogoCrop.None);
            }

            // Buttons are added only when the model asks for commands, so a toast without commands
            // shows only the text and logo.
            if (notificationViewModel.IsShowingCommands)
            {
                string customArgString = string.Empty;
                // A default KeyValuePair has a null Key, so omitting customArg adds nothing to the
                // arguments; otherwise the notification id is appended again ahead of the custom
                // pair.
                if (customArg.Key != null)
                {
                    customArgString = $";{ToastArgNameNotificationId}={notificationViewModel.Id}" +
                                      $";{customArg.Key}={customArg.Value}";
                }

                // Example of the resulting argument string, with command id c1, notification n7,
                // ActionType 2, argument arg, task 5 and custom pair Mode=x:
                // "Id=c1;NotificationId=n7;ActionType=2;Command=arg;TaskId=5;NotificationId=n7;Mode=x".
                if (notificationViewModel.Command1ViewModel != null)
                {
                    toastContentBuilder.AddButton(
                        content: notificationViewModel.Command1ViewModel.Caption,
                        activationType: ToastActivationType.Foreground,
                        arguments:
                        $"{ToastArgNameCommandId}={notificationViewModel.Command1ViewModel.Id};" +
                        $"{ToastArgNameNotificationId}={notificationViewModel.Id};" +
                        $"{ToastArgNameActionType}={(long) notificationViewModel.ActionType};" +
                        $"{ToastArgNameCommandArg}={notificationViewModel.Command1ViewModel.CommandArgument};" +
                        $"{ToastArgNameTaskId}={notificationViewModel.TaskSetId}" +
                        customArgString
                    );
                }

                // Unlike the first button, this caption is passed through string.Format with
                // appName, so a "{0}" in the caption is replaced by the application name.
                if (notificationViewModel.Command2ViewModel != null)
                {
                    toastContentBuilder.AddButton(
                        content: string.Format(notificationViewModel.Command2ViewModel.Caption, appName),
                        activationType: ToastActivationType.Foreground,
                        arguments:
                        $"{ToastArgNameCommandId}={notificationViewModel.Command2ViewModel.Id};" +
                        $"{ToastArgNameNotificationId}={notificationViewModel.Id};" +
                        $"{ToastArgNameActionType}={(long) notificationViewModel.ActionType};" +
                        $"{ToastArgNameCommandArg}={notificationViewModel.Command2ViewModel.CommandArgument};" +
                        $"{ToastArgNameTaskId}={notificationViewModel.TaskSetId}" +
                        customArgString
                    );
                }
            }

            return toastContentBuilder;
        }

        static public bool ShowToastNotification(NotificationViewModel notificationViewModel, string iconPath,
            KeyValuePair<string, string> customArg = default, DateTime? expirationTime = null,
            TypedEventHandler<ToastNotification, ToastDismissedEventArgs> onDismissed = null, string appName = "")
        {
            bool result = true;

            ToastContentBuilder toastContentBuilder = CreateToastContentBuilder(notificationViewModel, iconPath,
                customArg, appName);

            ToastContent toastContent = toastContentBuilder.GetToastContent();

            var xmlDocument = new XmlDocument();
            // The builder's XML is reloaded into a WinRT XmlDocument because ToastNotification is
            // constructed from that type.
            xmlDocument.LoadXml(toastContent.GetContent());

            var tn = new ToastNotification(xmlDocument);
            // Group "General" plus a tag of the notification id (empty when the id is null) is the
            // pair that TryRemoveToastNotificationUtilityApp later uses to find and remove the
            // toast.
            tn.Group = ToastGroupNameGeneral;
            tn.Tag = notificationViewModel.Id ?? "";

            if (onDismissed != null)
            {
                tn.Dismissed += onDismissed;
            }

            if (expirationTime.HasValue)
            {
                // ExpirationTime is set only when a value is given, so the toast otherwise keeps
                // the notifier's default lifetime.
                tn.ExpirationTime = expirationTime;
            }

            DebugLogger.Instance.Try(() =>
            {
                // Dispatcher.Invoke runs the delegate synchronously on the UI thread, so the
                // writes to result inside it are visible when the method returns.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    bool isSupportedCompat = false;
                    // The compat support check is wrapped separately: any exception whose message
                    // lacks HRESULT 0x80070490 is rethrown, while that HRESULT leaves
                    // isSupportedCompat false so the UWP notifier is tried next.
                    DebugLogger.Instance.Try(() => { isSupportedCompat = Jalsalio.UI.Windows.Toast.IsSupportedCompat; },
                        ex =>
                        {
                            DebugLogger.Instance.Log(ex);

                            //HRESULT 0x80070490  Element not found.
                            if (!ex.Message.Contains("0x80070490"))
                            {
                                throw ex;
                            }

                            return false;
                        });

                    // The compat notifier is preferred, the UWP notifier under the fixed
                    // application id "Jalsalio.UI" is the fallback, and when neither is supported
                    // the method reports false without showing anything.
                    if (isSupportedCompat)
                    {
                        ToastNotificationManagerCompat.CreateToastNotifier().Show(tn);
                    }
                    else if (Jalsalio.UI.Windows.Toast.IsSupportedUwp)
                    {
                        // HRESULT: 0x80070490: Element not found
                        ToastNotificationManager.CreateToastNotifier("Jalsalio.UI").Show(tn);
                    }
                    else
                    {
                        result = false;
                    }
                });
            }, ex =>
            {
                //Not supported just log and suppress
                result = false;
                // Any exception escaping the dispatcher call also turns the result into false, so
                // callers see a boolean rather than an exception.
                return true;
            });

            return result;
        }

        [Obsolete("Not recommended old legacy code")]
        static public void ShowToastNotificationLegacy(NotificationViewModel notificationViewModel, string iconPath,
            KeyValuePair<string, string> customArg = default, string appName = "")
        {
            ToastContentBuilder toastContentBuilder = CreateToastContentBuilder(notificationViewModel, iconPath,
                customArg, appName);

            ToastContent toastContent = toastContentBuilder.GetToastContent();

            var xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(toastContent.GetContent());

            // The legacy path sets no group, tag, expiration or dismiss handler and has no
            // exception handling, so a toast shown here cannot be removed by tag through
            // TryRemoveToastNotificationUtilityApp.
            var tn = new ToastNotification(xmlDocument);
            DesktopNotificationManagerCompat.CreateToastNotifier().Show(tn);
        }

        static public bool? ShowModalDialogNotification(NotificationViewModel notificationViewModel,
            DisplayStringBCWipe8 displayString, BitmapImage icon = null)
        {
            ImageSource iconImageSource = null;
            if (icon != null)
            {
                iconImageSource = icon;
            }
            else
            {
                // If no icon is supplied, the bundled Jalsalio.png resource from the UserControls
                // assembly is used.
                iconImageSource = new BitmapImage(new Uri("pack://application:,,,/Jalsalio.UI.UserControls;component/Images/" + "Jalsalio.png"));
            }

            // Info-state and automatic-action notifications get an informational message box with
            // only an OK text, and the method returns null whatever the user clicks.
            if (notificationViewModel.IsOfStateInfo || notificationViewModel.IsOfActionTypeAutomatic)
            {
                var messageBox = new Jalsalio.UI.UserControls.Dialogs.MessageBox(new ViewMessage()
                    {
                        Text = notificationViewModel.Text,
                        Caption = notificationViewModel.Caption,
                        Kind = ViewMessage.MessageKind.Info
                    }
                    , new DialogActions(true, true, true)
                    {
                        TextConfirm = displayString.Ok
                    }
                );

                // The cast to Window exposes Icon and ShowDialog, and ShowDialog blocks until the
                // box is closed.
                Window windowMessageBox = (Window) messageBox;
                windowMessageBox.Icon = iconImageSource;
                windowMessageBox.ShowDialog();

                return null;
            }
            else if (notificationViewModel.IsOfStateCommand)
            {
                // user is aware that Application is closed when this message is shown
                string textConfirm = (notificationViewModel.IsOfTypeBCWipeWiping)
                    ? displayString.Wipe
                    : (notificationViewModel.IsOfTypePGStateSaving ? displayString.Restore : displayString.Start);
                // The confirm text and the application named in the reject text are picked by the
                // same type checks: the wiping type wins first, then the state-saving type, and
                // every other type falls back to Start and the uncapitalized Application string.
                string openingApplication = (notificationViewModel.IsOfTypeBCWipeWiping) ? displayString.BCWipe
                    : (notificationViewModel.IsOfTypePGStateSaving ? displayString.PrivacyGuard1
                        : displayString.Application.UncapitalizeStart());
                // The chosen name fills the OpenApplication format string to produce the reject
                // button text.
                string textReject = string.Format(displayString.OpenApplication, openingApplication);

                QuestionBox messageBox = new QuestionBox(
                    new ViewMessage()
                    {
                        Caption = notificationViewModel.Caption,
                        Text = notificationViewModel.Text.TrimEnd(),
                    },
                    new DialogActions(true, true, false)
                    {
                        TextConfirm = textConfirm,
                        TextReject = textReject
                    }
                ) {Icon = iconImageSource};
                // Command-state notifications return the question box's ValueBool after the modal
                // dialog closes, so the caller learns which choice the user made.
                messageBox.ShowDialog();

                return messageBox.ValueBool;
            }

            // Any state that is neither info, automatic nor command is only logged as a warning
            // and yields null, the same value the info path returns.
            DebugLogger.Instance.Log(
                $"Notification state is neither command-containing nor info-providing: {notificationViewModel.State}",
                DebugLogger.LogLevel.Warning);
            return null;
        }

        /// <summary>
        /// Tries to remove legacy notification with tag at group "General". Notification is created by Utility app.
        /// </summary>
        public static bool TryRemoveToastNotificationUtilityApp(string tag)
        {
            // "Jalsalio.UI" must match the application id used when the toast was shown through the
            // UWP notifier.
            return Jalsalio.UI.Windows.Toast.TryRemoveNotification(tag, ToastGroupNameGeneral, "Jalsalio.UI");
        }
    }
}
