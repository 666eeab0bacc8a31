// Stand-in for WinRT Windows.UI.Notifications (toast notifications, their notifier and history):
// the types and members this product calls. Creating a notifier or reading the history throws
// PlatformNotSupportedException (see Platform.cs).
using System;
using Windows.Data.Xml.Dom;
using Windows.Foundation;

namespace Windows.UI.Notifications
{
    public enum NotificationSetting
    {
        Enabled = 0,
        DisabledForApplication = 1,
        DisabledForUser = 2,
        DisabledByGroupPolicy = 3,
        DisabledByManifest = 4,
    }

    /// <summary>
    /// Empty in this stub; the WinRT class also gives the dismissal Reason.
    /// </summary>
    public sealed class ToastDismissedEventArgs
    {
    }

    public sealed class ToastNotification
    {
        public ToastNotification(XmlDocument content)
        {
            Content = content;
        }

        public XmlDocument Content { get; }

        public string Tag { get; set; }

        public string Group { get; set; }

        public DateTimeOffset? ExpirationTime { get; set; }

        /// <summary>
        /// This stub never raises the event, while Windows raises it when a shown toast is
        /// dismissed.
        /// </summary>
        public event TypedEventHandler<ToastNotification, ToastDismissedEventArgs> Dismissed;
    }

    public sealed class ToastNotifier
    {
        private ToastNotifier()
        {
        }

        public NotificationSetting Setting => throw Platform.NotSupported();

        public void Show(ToastNotification notification) => throw Platform.NotSupported();
    }

    public sealed class ToastNotificationHistory
    {
        private ToastNotificationHistory()
        {
        }

        public void Remove(string tag, string group, string applicationId) => throw Platform.NotSupported();
    }

    public static class ToastNotificationManager
    {
        public static ToastNotificationHistory History => throw Platform.NotSupported();

        public static ToastNotifier CreateToastNotifier(string applicationId) => throw Platform.NotSupported();
    }
}
