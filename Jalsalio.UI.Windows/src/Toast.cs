using Jalsalio.UI.Windows.Diagnostics;
using Microsoft.Toolkit.Uwp.Notifications;
using System;
using System.Threading;
using UWP = global::Windows.UI.Notifications;

namespace Jalsalio.UI.Windows
{
    /// <summary>
    /// Provides common functionality to Toast notifications and activation
    /// </summary>
    public abstract class Toast
    {
        /// <summary>
        /// Gets Toast native control UI timeout
        /// </summary>
        /// <remarks> In case of Windows, it is 5 s </remarks>
        public static TimeSpan TimeoutHideDefault
        {
            get
            {
                return new TimeSpan(0, 0, 5);
            }
        }

        /// <summary>
        /// Gets Toast notification window finalization timeout
        /// </summary>
        /// <remarks> OS needs to animate Toast notification to disappear;
        ///            if it's not finished and a new Toast notification is displayed this is displayed immediately without animation</remarks>
        public static TimeSpan TimeoutHideSystemFinalization
        {
            get
            {
                return new TimeSpan(0, 0, 5);
            }
        }

        /// <summary>
        /// Gets timeout after which new Toast notification is displayed properly
        /// </summary>
        public static TimeSpan TimeoutNewNotificationReady
        {
            get
            {
                // This reads TimeoutHide, which queries the notification setting and the registry
                // each time it is read, and it becomes 5 s alone when notifications are disabled.
                return TimeoutHide.Add(TimeoutHideSystemFinalization);
            }
        }

        /// <summary>
        /// Gets a value indicating whether Toast notification is supported
        /// </summary>
        public static bool IsSupported
        {
            get
            {
                bool isSupported = false;
                DebugLogger.Instance.Try(() =>
                {
                    isSupported = IsSupportedCompat;
                }, ex =>
                {
                    DebugLogger.Instance.Log(ex, false, 30);
                    // Only the HRESULT-bearing failure of the compatibility API falls through to
                    // the UWP check; any other error is rethrown to the caller.
                    if (ex.Message.Contains(HResultCompatUnapplicable) == false)
                    {
                        throw ex;
                    }
                    isSupported = IsSupportedUwp;
                    return false;
                });
                return isSupported;
            }
        }

        /// <summary>
        /// Gets "1.4.6"-specific whether Toast notification is supported
        /// </summary>
        /// <remarks> Compatibility impossible in UWP mode </remarks>
        public static bool IsSupportedCompat
        {
            get
            {
                var result = false;
                DebugLogger.Instance.Log("Checking through compatibility mechanism whether Toast is platform supported", 30);
                // Only TypeLoadException and PlatformNotSupportedException are taken to mean
                // unsupported, giving false; other exceptions propagate to the callers that check
                // for the HRESULT.
                DebugLogger.Instance.Try<TypeLoadException, PlatformNotSupportedException>(()=>
                {
                    // The Setting value is unused; reading it is enough to prove the notifier can
                    // be created and queried.
                    var setting = ToastNotificationManagerCompat.CreateToastNotifier().Setting;
                    result = true;
                });
                DebugLogger.Instance.Log($"Checked through compatibility mechanism whether Toast is platform supported: {result}", 30);
                return result;
            }
        }

        /// <summary>
        /// Gets 1.4.2-UWP-specifpic whether Toast notification is supported
        /// </summary>
        /// <remarks> Compatible with 1.4.2-UWP version </remarks>
        public static bool IsSupportedUwp
        {
            get
            {
                var result = false;
                DebugLogger.Instance.Log("Checking through UWP mechanism whether Toast is platform supported", 30);
                // Up to three attempts are made; an ArgumentNullException adds a 500 ms wait
                // before the next one, so the worst case spends about 1.5 s sleeping.
                for (int i = 0; i <= 2; i++)
                {
                    DebugLogger.Instance.Try(() =>
                    {
                        var setting = UWP.ToastNotificationManager.CreateToastNotifier("Jalsalio.UI").Setting;
                        DebugLogger.Instance.Log($"Toast setting: {setting}", 30);
                        result = true;
                    }, ex =>
                    {
                        DebugLogger.Instance.Log(ex, false, 30);
                        if (ex is ArgumentNullException)
                        {
                            Thread.Sleep(TimeoutRegstryOperationRetryMs);
                        }
                        return false;
                    });
                    if (result == true)
                    {
                        break;
                    }
                }
                DebugLogger.Instance.Log($"Checked through UWP mechanism whether Toast is platform supported: {result}", 30);
                return result;
            }
        }

        
        private const int TimeoutRegstryOperationRetryMs = 500;

        /// <summary>
        /// Gets 1.4.6 HRESULT code for unapplicable function
        /// </summary>
        /// <remarks> 1.4.6 uses explicit 1.4.2-UWP-unapplicable HRESULT code to indicate its unapplicability </remarks>
        public const string HResultCompatUnapplicable = "0x80070490";

        /// <summary>
        /// Gets the command line argument indicating Toast activation
        /// </summary>
        public const string CmdLineArgActivated = "-TOASTACTIVATED";

        /// <summary>
        /// Gets a value indicating whether notifications from our app (Jalsalio.UI) have been enabled in Toast Setup
        /// </summary>
        public static bool IsEnabled
        {
            get
            {
                bool result = false;
                DebugLogger.Instance.Try(() =>
                {
                    // This starts out as disabled, so a notifier that comes back null leaves the
                    // result false.
                    UWP.NotificationSetting setting = UWP.NotificationSetting.DisabledForApplication;
                    bool isSupportedCompat = false;

                    DebugLogger.Instance.Try(() =>
                    {
                        isSupportedCompat = IsSupportedCompat;
                    }, ex =>
                    {
                        DebugLogger.Instance.Log(ex, false, 30);
                        //Handle only system-unsupported situation
                        if (ex.Message.Contains(HResultCompatUnapplicable) == false)
                        {
                            throw ex;
                        }
                        return false;
                    });

                    // The compatibility notifier is preferred; the UWP path is used only when the
                    // compatibility check reports false or fails with the known HRESULT.
                    if (isSupportedCompat)
                    {
                        DebugLogger.Instance.Log("Creating Toast notifier (compatibility mode)", 30);
                        ToastNotifierCompat compatNotifier = ToastNotificationManagerCompat.CreateToastNotifier();
                        if (compatNotifier != null)
                        {
                            DebugLogger.Instance.Log("Created Toast notifier (compatibility mode)", 30);
                            setting = compatNotifier.Setting;
                        }
                    }
                    else if (IsSupportedUwp)
                    {
                        DebugLogger.Instance.Log("Creating Toast notifier", 30);
                        var notifier = UWP.ToastNotificationManager.CreateToastNotifier("Jalsalio.UI");
                        if (notifier != null)
                        {
                            DebugLogger.Instance.Log("Created Toast notifier", 30);
                            setting = notifier.Setting;
                        }
                    }
                    else
                    {
                        result = false;
                        return;
                    }
                    DebugLogger.Instance.Log($"Toast setting: {setting}", 30);
                    switch (setting)
                    {
                        case UWP.NotificationSetting.Enabled:
                            result = true;
                            return;
                        case UWP.NotificationSetting.DisabledForApplication:
                        case UWP.NotificationSetting.DisabledForUser:
                        case UWP.NotificationSetting.DisabledByGroupPolicy:
                            result = false;
                            return;
                    }
                    // Any setting value not listed above is treated as disabled.
                    result = false;
                });
                DebugLogger.Instance.Log($"Checked whether Toast is enabled: {result}", 30);
                return result;
            }
        }

        /// <summary>
        /// Gets timeout after which Toast notification is hidden
        /// </summary>
        private static int? GetRegistrySetupHideTimeoutS()
        {
            int? result = null;
            // ArgumentException is treated as the value being absent; any other exception is
            // ignored by its handler, and result stays null in both cases.
            DebugLogger.Instance.Try<ArgumentException, Exception>(()=>
            {
                result = RegistryBase.GetValueDataInt(@"\Control Panel\Accessibility", "MessageDuration", Microsoft.Win32.RegistryHive.CurrentUser);
            }, ex =>
            {
                DebugLogger.Instance.Log("Toast hide timeout is not setup in Registry", 30);
                return false;
            }, 
            ex =>
            {
                //continue
                return true;
            });
            return result;
        }

        /// <summary>
        /// Sets Toast registry setup to the specified value: true if active, false otherwise
        /// </summary>
        /// <param name="enabled">Specify true for intended Toast activity, false for otherwise </param>
        public static void SetRegistrySetupEnabled(bool enabled=true)
        {
            // Writes the 64-bit registry view so the per-app notification setting under that key
            // is the one changed.
            RegistryBase.SetValueDataIntRegistry64(@"Software\Microsoft\Windows\CurrentVersion\Notifications\Settings\Jalsalio.UI", "IsEnabled", enabled ? 1 : 0, Microsoft.Win32.RegistryHive.CurrentUser);
        }

        /// <summary>
        /// Gets timeout after which Toast notification is hidden
        /// </summary>
        public static TimeSpan TimeoutHide
        {
            get
            {
                if (IsEnabled == false)
                {
                    // A zero timeout when disabled makes TimeoutNewNotificationReady equal to just
                    // the system finalization time.
                    return TimeSpan.Zero;
                }
                int seconds = 0;
                int? registrySetupTimeout = GetRegistrySetupHideTimeoutS();
                if(registrySetupTimeout != null)
                {
                    seconds = (int)registrySetupTimeout;
                }
                else
                {
                    DebugLogger.Instance.Log("Using default Toast hide timeout (5 s)", 30);
                    // TimeSpan.Seconds is the seconds component only, so this works only while the
                    // default stays under one minute.
                    seconds = TimeoutHideDefault.Seconds;
                }
                // This constructor throws when the registry holds a value beyond TimeSpan's range.
                return new TimeSpan(0, 0, seconds);
            }
        }

        /// <summary>
        /// Gets a specific long value extracted from Toast notification arguments
        /// </summary>
        /// <param name="args"> Toast notification arguments </param>
        /// <param name="name"> name of the specific argument </param>
        /// <returns> a nullable long integer value of the specific argument </returns>
        public static long? GetArgumentLong(ToastArguments args, string name)
        {
            long data = -1;

            // If the button name is found in the toast notification activation arguments
            if (args.Contains(name))
            {
                // A present but non-numeric value returns null, the same as a missing argument, so
                // callers cannot tell the two apart.
                if (long.TryParse(args[name], out data) == false)
                {
                    DebugLogger.Instance.Log($"Invalid Toast argument type: {args[name]}", 30);
                    return null;
                }
                return data;
            }
            else
            {
                DebugLogger.Instance.Log($"No Toast argument {name} supplied", 30);
                return null;
            }
        }

        /// <summary>
        /// Trys to remove a notifications
        /// </summary>
        /// <param name="tag">The tag</param>
        /// <param name="group">The group</param>
        /// <param name="appUserModelId">The app user model identifier</param>
        /// <returns></returns>
        public static bool TryRemoveNotification(string tag, string group, string appUserModelId)
        {
            DebugLogger.Instance.Log($"Trying to remove Toast notification '{tag}' in '{group}' group of '{appUserModelId}' application user model ID", 30);
            int attempts = 0;
            bool repeat = true;
            // Up to two attempts. A non-ArgumentNullException leaves repeat true without a wait,
            // so the second attempt runs straight away.
            for (; repeat && attempts < 2; attempts++)
            {
                DebugLogger.Instance.Try(() =>
                {
                    UWP.ToastNotificationManager.History.Remove(tag, group, appUserModelId);
                    repeat = false; //breaking
                }, ex =>
                {
                    //We want to attempt to hide it again
                    if (ex is ArgumentNullException)
                    {
                        Thread.Sleep(TimeoutRegstryOperationRetryMs);
                        repeat = true;
                    }
                    return true;
                });
            }
            if(repeat)
            {
                DebugLogger.Instance.Log($"Failed to remove Toast notification {tag} in {group} group of {appUserModelId} application id", 30);
            }
            // The loop increment raises attempts even on success, so success is taken from
            // repeat having been cleared.
            return !repeat;
        }
    }
}
