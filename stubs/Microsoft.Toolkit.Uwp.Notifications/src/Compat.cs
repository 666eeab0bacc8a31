// Stand-in for Microsoft.Toolkit.Uwp.Notifications' desktop compatibility layer
// (ToastNotificationManagerCompat, ToastNotifierCompat, DesktopNotificationManagerCompat): the
// members this product calls. Like the platform it wraps here (see Platform.cs), creating a
// notifier throws PlatformNotSupportedException.
using Windows.UI.Notifications;

namespace Microsoft.Toolkit.Uwp.Notifications
{
    public class ToastNotifierCompat
    {
        private ToastNotifierCompat()
        {
        }

        public NotificationSetting Setting => throw Platform.NotSupported();

        public void Show(ToastNotification notification) => throw Platform.NotSupported();
    }

    public static class ToastNotificationManagerCompat
    {
        public static ToastNotifierCompat CreateToastNotifier() => throw Platform.NotSupported();
    }

    public static class DesktopNotificationManagerCompat
    {
        public static ToastNotifier CreateToastNotifier() => throw Platform.NotSupported();
    }
}
