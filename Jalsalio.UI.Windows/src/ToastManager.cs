/*
 * Static helpers for Windows toast notifications that route failures through DebugLogger instead
 * of throwing. Support and enablement are probed by creating a notifier and reading its Setting.
 * The hide timeout combines that check with a per-user registry value, and argument parsing and
 * history removal fall back to logged null or false results.
 */
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows.Diagnostics;
using Microsoft.Toolkit.Uwp.Notifications;
using Microsoft.Win32;
using System;
using Windows.UI.Notifications;

namespace Jalsalio.UI.Windows
{
  public abstract class ToastManager
  {
    public const string CmdLineArgToastActivated = "-TOASTACTIVATED";

    public static TimeSpan ToastHideTimeoutDefault
    {
      get
      {
        return new TimeSpan(0, 0, 5);
      }
    }

    public static TimeSpan ToastHideTimeoutSystemFinalization
    {
      get
      {
        return new TimeSpan(0, 0, 5);
      }
    }

    public static bool IsToastSupported
    {
      get
      {
        bool result = false;
        // Only TypeLoadException and PlatformNotSupportedException are caught, leaving result
        // false; other exceptions from the probe escape the getter.
        DebugLogger.Instance.Try<TypeLoadException, PlatformNotSupportedException>(() =>
        {
          NotificationSetting setting = ToastNotificationManagerCompat.CreateToastNotifier().Setting;
          result = true;
        });

        DebugLogger.Instance.Log(string.Format("Checked whether Toast is platform supported: {0}", result), (int)DebugLogger.LogLevel.Testing);
        return result;
      }
    }

    public static bool IsToastEnabled
    {
      get
      {
        bool result = false;
        DebugLogger.Instance.Try<TypeLoadException, PlatformNotSupportedException>(() =>
        {
          ToastNotifierCompat toastNotifier = ToastNotificationManagerCompat.CreateToastNotifier();
          NotificationSetting toastNofifierSetting = toastNotifier.Setting;
          // Any setting other than Enabled, such as DisabledForUser or DisabledByGroupPolicy,
          // counts as off.
          switch (toastNofifierSetting)
          {
            case NotificationSetting.Enabled:
              result = true;
              return;
            default:
              result = false;
              return;
          }
        });
        return result;
      }
    }

    public static TimeSpan ToastHideTimeout
    {
      get
      {
        if (IsToastEnabled)
        {
          TimeSpan result = ToastHideTimeoutDefault;
          // Seconds part of the 5-second default, kept when the registry read throws; a stored
          // value of 7 gives 00:00:07.
          int secs = result.Seconds;
          try
          {
            secs = RegistryBase.GetValueDataInt(@"\Control Panel\Accessibility", "MessageDuration", RegistryHive.CurrentUser, RegistryView.Registry64);
          }
          catch (ArgumentException)
          {
            DebugLogger.Instance.Log("Toast hide timeout is not setup in Registry - using 5 seconds by default", (int)DebugLogger.LogLevel.Testing);
          }
          catch (Exception ex)
          {
            DebugLogger.Instance.Log(ex, false, (int)DebugLogger.LogLevel.Testing);
          }

          return new TimeSpan(0, 0, secs);
        }
        else
        {
          // Zero whenever IsToastEnabled is false, including when the probe threw.
          return TimeSpan.Zero;
        }
      }
    }

    /// <summary>
    /// Returns the parsed value, or null when the argument is missing or not a whole number, e.g.
    /// "42" gives 42 and "4.2" gives null; both null cases are logged.
    /// </summary>
    public static long? GetToastArgumentLong(ToastArguments args, string name)
    {
      long n = -1;
      if (args.Contains(name))
      {
        if (!long.TryParse(args[name], out n))
        {
          DebugLogger.Instance.Log("Invalid Toast argument: " + args[name], (int)DebugLogger.LogLevel.Testing);
          return null;
        }

        return n;
      }
      else
      {
        DebugLogger.Instance.Log("No Toast argument " + name + " supplied", (int)DebugLogger.LogLevel.Testing);
        return null;
      }
    }

    public static bool TryRemoveToastNotification(string tag, string group, string appUserModelId)
    {
      DebugLogger.Instance.Log("Trying to remove Toast notification " + tag + " in " + group + " group of " + appUserModelId + " application id", (int)DebugLogger.LogLevel.Testing);
      // The loop test uses &, which doesn't short-circuit, so ++retries runs on every pass;
      // retries reaches 2 after the second attempt, which caps removal at two tries.
      int retries = 0;
      bool repeat = true;
      do
      {
        DebugLogger.Instance.Try(() =>
        {
          ToastNotificationManager.History.Remove(tag, group, appUserModelId);
          repeat = false;
        }, ex =>
        {
          if (ex is ArgumentNullException)
          {
            System.Threading.Thread.Sleep(500);
            repeat = true;
          }

          return true;
        });
      } while (repeat & ++retries < 2);

      if (repeat)
        DebugLogger.Instance.Log("Failed to remove Toast notification " + tag + " in " + group + " group of " + appUserModelId + " application id", (int)DebugLogger.LogLevel.Testing);
      // True only when Remove completed without throwing on one of the attempts.
      return !repeat;
    }
  }
}
