/*
 * Starts WMI event watchers that call a caller-supplied handler when a USB hub instance appears or
 * disappears, or when a named registry value under the current user's HKEY_USERS branch changes.
 * The watchers live in static fields shared by all callers. Each USB setter keeps at most one
 * watcher, while registry watchers accumulate in a list. Every setup clears the thread UI culture
 * while building the watcher and restores it afterwards, and logs failures. The finalizer stops
 * every watcher, then pauses.
 */
using Jalsalio.UI.Windows.Diagnostics;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Management;
using System.Threading;

namespace Jalsalio.UI.Windows
{
	/// <summary> The Windows Management Instrumentation (WMI). </summary>
	public class Management
	{
		/// <summary>Wait to stop watchers</summary>
		private const int TimeoutWatchersStopMs = 100;

		/// <summary>USB device insert detection.</summary>
		private static ManagementEventWatcher _insertUsbDeviceWatcher = null;
		/// <summary>USB device remove detection.</summary>
		private static ManagementEventWatcher _removeUsbDeviceWatcher = null;
		/// <summary>Registry change detection.</summary>
		private static IList<ManagementEventWatcher> _changeRegistryWatchers = new List<ManagementEventWatcher>();

		/// <summary>
		/// Private, so only this class can create an instance; the public members are all static.
		/// </summary>
		private Management()
		{
		}

		/// <summary>Freeing begins.</summary>
		~Management()
		{
			_insertUsbDeviceWatcher?.Stop();
			_removeUsbDeviceWatcher?.Stop();
			foreach (var item in _changeRegistryWatchers)
				item.Stop();
			// Blocks the finalizer thread for 100 ms after all Stop calls have been issued.
			Thread.Sleep(TimeoutWatchersStopMs);
		}

		/// <summary>
		/// Sets the Eventhandler of USB device inserted.
		/// </summary>
		/// <param name="handler">The handler.</param>
		public static void SetEventHandler_UsbDeviceInserted(Action<object, EventArrivedEventArgs> handler)
		{
			// Once the field holds a watcher, even one whose Start threw, later calls return and
			// their handler is never attached.
			if (_insertUsbDeviceWatcher != null)
				return;

			// Saved before the try so the finally block can restore it on success or failure.
			CultureInfo uicultureOld = Thread.CurrentThread.CurrentUICulture;
			try
			{
				Utils.SetCurrentThreadUICulture(null);

				var scope = new ManagementScope("root\\CIMV2");
				scope.Options.EnablePrivileges = true;

				var query = new WqlEventQuery();
				query.EventClassName = "__InstanceCreationEvent";
				// WMI polls every 3 seconds for new instances, so a notification can arrive up to
				// that long after insertion.
				query.WithinInterval = new TimeSpan(0, 0, 3);
				query.Condition = "TargetInstance ISA 'Win32_USBHub'";

				_insertUsbDeviceWatcher = new ManagementEventWatcher(scope, query);
				_insertUsbDeviceWatcher.EventArrived += new EventArrivedEventHandler(handler);
				_insertUsbDeviceWatcher.Start();
			}
			catch (Exception e)
			{
				DebugLogger.Instance.Log(e);
				// The field stays set after this Stop, so the guard above blocks any retry.
				if (_insertUsbDeviceWatcher != null)
					_insertUsbDeviceWatcher.Stop();
			}
			finally
			{
				Utils.SetCurrentThreadUICulture(uicultureOld);
			}
		}

		/// <summary>
		/// Sets the Eventhandler of USB device removed.
		/// </summary>
		/// <param name="handler">The handler.</param>
		public static void SetEventHandler_UsbDeviceRemoved(Action<object, EventArrivedEventArgs> handler)
		{
			if (_removeUsbDeviceWatcher != null)
				return;

			CultureInfo uicultureOld = Thread.CurrentThread.CurrentUICulture;
			try
			{
				Utils.SetCurrentThreadUICulture(null);

				var scope = new ManagementScope("root\\CIMV2");
				scope.Options.EnablePrivileges = true;

				var query = new WqlEventQuery();
				// Same scope, interval and condition as the insertion watcher; only the event
				// class differs.
				query.EventClassName = "__InstanceDeletionEvent";
				query.WithinInterval = new TimeSpan(0, 0, 3);
				query.Condition = "TargetInstance ISA 'Win32_USBHub'";

				_removeUsbDeviceWatcher = new ManagementEventWatcher(scope, query);
				_removeUsbDeviceWatcher.EventArrived += new EventArrivedEventHandler(handler);
				_removeUsbDeviceWatcher.Start();

			}
			catch (Exception e)
			{
				DebugLogger.Instance.Log(e);
				if (_removeUsbDeviceWatcher != null)
					_removeUsbDeviceWatcher.Stop();
			}
			finally
			{
				Utils.SetCurrentThreadUICulture(uicultureOld);
			}
		}

		/// <summary>
		/// Add Eventhandler of Registry value changed.
		/// </summary>
		/// <param name="keyPath">The key path.</param>
		/// <param name="valueName">The value name.</param>
		/// <param name="handler">The handler.</param>
		public static void AddEventHandler_RegistryValueChanged(string keyPath, string valueName, Action<object, EventArrivedEventArgs> handler)
		{
			ManagementEventWatcher watcher = null;
			// Stays true only if construction and Start both succeed, which decides whether the
			// watcher is kept.
			var add = true;
			CultureInfo uicultureOld = Thread.CurrentThread.CurrentUICulture;
			try
			{
				Utils.SetCurrentThreadUICulture(null);
				// The C# literal "\\\\" puts two backslashes into the query, which WQL reads as
				// one separator between the SID and the key path.
				watcher = new ManagementEventWatcher(new WqlEventQuery("SELECT * FROM RegistryValueChangeEvent WHERE Hive = 'HKEY_USERS' AND KeyPath = '" + 
					UserIdentities.GetCurrentUserSID() + 
					"\\\\" + 
					RegistryBase.EscapePathManagementFormat(keyPath) + 
					"' AND ValueName = '" + 
					EscapeWqlString(valueName) + "'"));
				watcher.EventArrived += new EventArrivedEventHandler(handler);
				watcher.Start();
			}
			catch (Exception e)
			{
				DebugLogger.Instance.Log(e);
				if (watcher != null)
					watcher.Stop();
				add = false;
			}
			finally
			{
				Utils.SetCurrentThreadUICulture(uicultureOld);
			}
			// A failed watcher is stopped and dropped, so the list holds only watchers that
			// started.
			if (add)
				_changeRegistryWatchers.Add(watcher);
		}

		/// <summary>
		/// Escapes a value for use inside a quoted WQL string literal.
		/// </summary>
		/// <param name="value">The value.</param>
		private static string EscapeWqlString(string value)
		{
			// Backslashes are doubled before quotes are escaped, so the backslash added before a
			// quote is not doubled again: "a'b\c" becomes "a\'b\\c", and null becomes an empty
			// string.
			return (value ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
		}
	}
}
