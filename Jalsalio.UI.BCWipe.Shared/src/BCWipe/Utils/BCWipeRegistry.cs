/*
 * Keeps BCWipe's state in the Windows registry. Constants name the keys and values, and static
 * helpers read and write them. Notifications stores each record as a JSON string value named by
 * its Id under one HKCU key, next to bookkeeping values for the most recent record, an unread flag
 * and the last writer's instance id. Its state-changing helpers all follow the same steps: read
 * one record, change a field, then save it with Update. Triggers holds one-byte or string flags
 * that one running instance sets and another reads or clears. The outer class reads the
 * installation's JCM flags from HKLM, the main window's size and position, and the Recent dialog
 * settings and wiping options, where missing values fall back to fixed defaults. Most registry
 * calls run through DebugLogger.Instance.Try, and errors are captured into a local and thrown
 * again wrapped in SystemException, or in SecurityException for access errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Notifications;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel;
using static Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Enums;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Task;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Utils.Exceptions;
using Jalsalio.UI.Windows;
using Jalsalio.UI.Windows.Diagnostics;
using Jalsalio.UI.WPF.Application;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Utils
{
    /// <summary>
    /// Reads and writes BCWipe settings and shared flags in the registry. Per-user data is kept
    /// under HKCU, and the policy flags are read from HKLM.
    /// </summary>
    public class BCWipeRegistry
    {
        /// <summary>
        /// Name of the BCWipe key as a single segment; the full user paths below spell this segment
        /// out in their own literals.
        /// </summary>
        public const string KeyNameBCWipe = "BCWipe";

        public const string KeyNameBestCrypt = "BestCrypt";

        public const string KeyNamePositions = "Positions";

        public const string KeyNameRecent = "Recent";

        public const string KeyNameWipingOptions = "WipingOptions";

        /// <summary>
        /// Machine-wide path under WOW6432Node. FunctionalityFlags reads the SSD deep-clean switch
        /// from it under HKLM.
        /// </summary>
        public const string KeyPathSoftware32BCWipe = @"SOFTWARE\WOW6432Node\Jalsalio\BCWipe";
        
        public const string KeyPathBCWipeService = @"SOFTWARE\WOW6432Node\Jalsalio\BCWipe\Service";

        public const string KeyPathBCWipeServiceDebug = @"SOFTWARE\WOW6432Node\Jalsalio\BCWipe\Service\Debug";

        /// <summary>
        /// GetBundleKeyPath returns this path for the BestCrypt bundle, so the translation folder
        /// value for that bundle is stored here.
        /// </summary>
        public const string KeyPathUserSoftwareJalsalioBestCrypt = @"Software\Jalsalio\BestCrypt";

        /// <summary>
        /// Default per-user key, returned by GetBundleKeyPath for every bundle other than
        /// BestCrypt.
        /// </summary>
        public const string KeyPathUserSoftwareJalsalioBCWipe = @"Software\Jalsalio\BCWipe";

        /// <summary>
        /// The nested paths below repeat the parent path as literals rather than joining constants.
        /// Renaming a key means editing each literal, together with the KeyName constants that name
        /// the same segment.
        /// </summary>
        public const string KeyPathPositions = @"Software\Jalsalio\BCWipe\Positions";

        public const string KeyPathRecent = @"Software\Jalsalio\BCWipe\Recent";

        /// <summary>
        /// Holds the wiping options written by WriteRecentWipingOptions and read back by
        /// ReadRecentWipingOptions, one value per option.
        /// </summary>
        public const string KeyPathRecentWipingOptions = @"Software\Jalsalio\BCWipe\Recent\WipingOptions";

        public const string ValueNameSkipServiceStart = "SkipServiceStart";
        
        public const string ValueNameWindowInitialState = "WindowInitialState";

        public const string ValueNameWindowMainLeft = "WindowMainLeft";

        public const string ValueNameWindowMainTop = "WindowMainTop";

        public const string ValueNameWindowMainWidth = "WindowMainWidth";

        public const string ValueNameWindowMainHeight = "WindowMainHeight";

        /// <summary>
        /// Stored as a string under the Recent key. WriteRecent skips it when the path is null, so
        /// an earlier path survives.
        /// </summary>
        public const string ValueNameTaskSetLogDirectoryPath = "TaskSetLogDirectoryPath";

        public const string ValueNameIsDirectorySlacksEnabled = "DirectorySlacksEnabled";

        public const string ValueNameIsFileSlacksEnabled = "FileSlacksEnabled";

        public const string ValueNameWipeNtfsMftRecords = "WipeNtfsMftRecords";

        public const string ValueNameViewLogEnabled = "ViewLogEnabled";

        /// <summary>
        /// Read only when ValueExists reports it, so that an absent name leaves the view model's
        /// own default scheme in place.
        /// </summary>
        public const string ValueNameWipingSchemeName = "WipingSchemeName";

        public const string ValueNameUseSkippedList = "UseSkippedList";

        public const string ValueNameSkippedList = "SkippedList";

        public const string ValueNameVerifyLastPass = "VerifyLastPass";

        public const string ValueNameWipeNtfsTransactionLogFile = "WipeNtfsTransactionLogFile";

        public const string ValueNameWriteLog = "WriteLog";

        public const string ValueNameTranslationFolder = "TranslationFolder";

        public const string ValueNameShowSsdWarning = "ShowSsdWarning";

        public const string ValueNameShowRestorePointsWarning = "ShowRestorePointsWarning";

        public const string ValueNameShowJalsalioSchemesWarning = "ShowJalsalioSchemesWarning";

        public const string ValueNameShowWhatsNew = "ShowWhatsNew";

        public const string ValueNameShowToastDisabledWarning = "ShowToastDisabledWarning";

        /// <summary>
        /// The same value name is used under both the Notifications key and the Triggers key, so
        /// each of the two keys keeps its own last-writer id.
        /// </summary>
        public const string ValueNameLastAppInstanceId = "LastAppInstanceID";

        /// <summary>
        /// Read from HKLM by ReadJcmFlags as an integer, and tested against the JcmFlags bit mask.
        /// </summary>
        public const string ValueNameJcmFlags = "JCM_flags";

        /// <summary>
        /// Each notification record is a JSON string stored in the HKCU 64-bit view, with its Id as
        /// the value name.
        /// </summary>
        public class Notifications
        {
            /// <summary>
            /// Upper count of saved notification records, exposed to callers as a constant.
            /// </summary>
            public const int MaxSaved = 50;

            /// <summary>
            /// Last segment of KeyPath, kept separately for code that needs the bare key name.
            /// </summary>
            public const string KeyName = "NotificationsAndEvents";

            public const string KeyPath = @"Software\Jalsalio\BCWipe\NotificationsAndEvents";

            /// <summary>
            /// Value holding a copy of the JSON from the latest Update. ReadAll skips it,
            /// ReadRecent reads it and ClearRecent empties it.
            /// </summary>
            public const string ValueNameRecent = "Recent";

            /// <summary>
            /// Stored as a binary value whose first byte is 1 when unread notifications exist.
            /// </summary>
            public const string ValueNameUnreadFlag = "UnreadFlag";

            /// <summary>
            /// Looks up which app instance last changed the notifications key, so an instance can
            /// tell its own writes from another's. A missing key throws KeyNotFoundException, while
            /// a read error inside an existing key yields null.
            /// </summary>
            public static string ReadLastAppInstanceID()
            {
                try
                {
                    var regKeyRoot = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
                    // The key is opened only to test that it exists. The value itself is read by
                    // path through RegistryBase, not through this handle.
                    using var key = regKeyRoot.OpenSubKey(KeyPath);
                    if (key != null)
                    {
                        string instanceId = null;
                        DebugLogger.Instance.Try(() =>
                            instanceId = RegistryBase.GetValueDataString(KeyPath, ValueNameLastAppInstanceId));
                        return instanceId;
                    }

                    // An existing key with a failed read returns null; only a missing key throws.
                    throw new KeyNotFoundException($@"Key '{KeyPath}' does not exist.");
                }
                catch (UnauthorizedAccessException ex)
                {
                    // Both access failures are rethrown as one SecurityException type with the
                    // original kept as InnerException, so callers need only one catch. Every
                    // key-opening reader in this class repeats this pair.
                    throw new System.Security.SecurityException("Security error was encountered.", ex);
                }
                catch (System.Security.SecurityException ex)
                {
                    throw new System.Security.SecurityException("Security error was encountered.", ex);
                }
            }

            /// <summary>
            /// Not wrapped in Try, so a write failure reaches the caller and the log line below is
            /// skipped. Update calls it inside Try, where such a failure does not stop the record
            /// write.
            /// </summary>
            public static void WriteLastAppInstanceId(string instanceId)
            {
                RegistryBase.SetValueDataStringRegistry64(KeyPath, ValueNameLastAppInstanceId, instanceId);
                DebugLogger.Instance.Log("Registry notifications last application ID set as " + instanceId);
            }

            public static bool ReadUnreadFlag()
            {
                byte[] value = null;
                Exception exception = null;
                // The second lambda stores the error in the local instead of acting on it. The
                // check after the call turns it into a SystemException that keeps the cause as
                // InnerException.
                DebugLogger.Instance.Try(
                    () => value = RegistryBase.GetValueDataBinary(KeyPath, ValueNameUnreadFlag),
                    e =>
                    {
                        exception = e;
                        return true;
                    });
                if (exception != null)
                {
                    throw new SystemException("Failed to read notifications unread flag from Registry", exception);
                }
                // The flag is set only when the first byte is exactly 1. If the read fails, the
                // stored error is thrown above. If the read returns null without an error, this
                // line throws instead.
                return value.Length > 0 && value[0] == Convert.ToByte(1);
            }

            public static void WriteUnreadFlag(bool unread)
            {
                Exception exception = null;
                // Convert.ToByte(bool) gives 1 for true and 0 for false, so the stored array is
                // {1} or {0}, which is what ReadUnreadFlag compares against.
                DebugLogger.Instance.Try(() => RegistryBase.SetValueDataBinaryRegistry64(KeyPath, ValueNameUnreadFlag, new byte[]
                    {
                        Convert.ToByte(unread),
                    }),
                    e =>
                    {
                        exception = e;
                        return true;
                    });
                if (exception != null)
                {
                    throw new SystemException("Failed to write notifications unread flag to Registry", exception);
                }
            }

            /// <summary>
            /// Returns every notification record in the order the registry lists the value names,
            /// with no sorting. Callers that need date order use ReadAllSorted. A missing key
            /// throws ArgumentException, unlike the KeyNotFoundException from
            /// ReadLastAppInstanceID.
            /// </summary>
            public static List<Notification> ReadAll()
            {
                try
                {
                    var regKeyRoot = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
                    using var key = regKeyRoot.OpenSubKey(KeyPath);
                    if (key != null)
                    {
                        var values = new List<Notification>();
                        // The names are taken once up front. Each value is then read by path, so a
                        // value removed after this call leaves json null for that name.
                        var valueNames = key.GetValueNames();
                        foreach (string id in valueNames)
                        {
                            // Every value under the notifications key is treated as one record,
                            // except these three bookkeeping values. Adding another bookkeeping
                            // value to this key means adding it to this filter, or it will be
                            // parsed as a notification.
                            if (id != ValueNameRecent && id != ValueNameLastAppInstanceId &&
                                id != ValueNameUnreadFlag)
                            {
                                // If the read fails, json stays null and is handed to FromString.
                                // Any exception that FromString throws then leads to the
                                // placeholder in the catch below.
                                string json = null;
                                DebugLogger.Instance.Try(
                                    () => json = RegistryBase.GetValueDataString(KeyPath, id));
                                Notification notification = null;
                                try
                                {
                                    notification = Notification.FromString(json);
                                }
                                catch (Exception exception)
                                {
                                    DebugLogger.Instance.Log(exception, false);
                                    // One bad record does not stop the listing; it is replaced by
                                    // a placeholder and logged.
                                    notification = Notification.CreateCorruptedInstance();
                                    // A corrupted record still gets a date from its value name
                                    // when the name parses as a date, so it sorts among the others
                                    // instead of taking the default date.
                                    if (DateTime.TryParse(id, out var dateTime))
                                    {
                                        notification.Date = dateTime;
                                    }
                                }

                                // Placeholders are added like real records, so the list has one
                                // entry for each non-bookkeeping value name.
                                values.Add(notification);
                            }
                        }

                        return values;
                    }

                    throw new ArgumentException($@"Key '{KeyPath}' does not exist.", "hive, keyPath");
                }
                catch (UnauthorizedAccessException ex)
                {
                    throw new System.Security.SecurityException("Security error was encountered.", ex);
                }
                catch (System.Security.SecurityException ex)
                {
                    throw new System.Security.SecurityException("Security error was encountered.", ex);
                }
            }

            /// <summary>
            /// Wraps ReadAll and orders the result newest first. ReadAll runs inside Try, so any
            /// failure, a missing key included, leaves the list null and becomes a SystemException
            /// without the original error as its cause.
            /// </summary>
            public static IList<Notification> ReadAllSorted()
            {
                List<Notification> notifications = null;
                DebugLogger.Instance.Try(() => notifications = ReadAll());
                if (notifications == null)
                {
                    throw new SystemException("Unable to read notifications from Registry");
                }
                try
                {
                    // For example, with n1 dated the 1st and n2 dated the 3rd, n2 < n1 is false
                    // and n1 < n2 is true, so the result is 1 and n1 is placed after n2. The 3rd
                    // comes first.
                    notifications.Sort(delegate (Notification n1, Notification n2)
                    {
                        // Records with equal dates compare as 0; the result is newest first, and
                        // records with the same date keep no fixed order.
                        return (n2.Date < n1.Date) ? -1 : (n1.Date < n2.Date) ? 1 : 0;
                    });
                    return notifications;
                }
                catch (Exception sortEx)
                {
                    // List.Sort wraps an exception thrown by the comparison in
                    // InvalidOperationException. This catch wraps whatever reaches it once more
                    // with a registry-specific message.
                    throw new InvalidOperationException("Failed to sort notifications read from Registry.", sortEx);
                }
            }

            /// <summary>
            /// Reads one record by value name. It is also used for the Recent value, through
            /// ReadRecent. A corrupted record gives a placeholder, and a missing key throws
            /// ArgumentException.
            /// </summary>
            public static Notification ReadSingle(string id)
            {
                try
                {
                    var regKeyRoot = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
                    using var key = regKeyRoot.OpenSubKey(KeyPath);
                    if (key != null)
                    {
                        string json = null;
                        // A failed read also leaves json null, so a caller cannot tell a read
                        // error from a missing value: both return null below.
                        DebugLogger.Instance.Try(() => json = RegistryBase.GetValueDataString(KeyPath, id));
                        // A missing value returns null instead of a corrupted placeholder.
                        if (json == null)
                        {
                            return null;
                        }
                        Notification notification = null;
                        try
                        {
                            notification = Notification.FromString(json);
                        }
                        catch (Exception exception)
                        {
                            DebugLogger.Instance.Log(exception, false);
                            notification = Notification.CreateCorruptedInstance();
                            // The same fallback as ReadAll, so a bad record gives the same kind of
                            // placeholder whether it is fetched alone or in a full listing.
                            if (DateTime.TryParse(id, out var dateTime))
                            {
                                notification.Date = dateTime;
                            }
                        }

                        return notification;
                    }

                    throw new ArgumentException($@"Key '{KeyPath}' does not exist.", "hive, keyPath");
                }
                catch (UnauthorizedAccessException ex)
                {
                    throw new System.Security.SecurityException("Security error was encountered.", ex);
                }
                catch (System.Security.SecurityException ex)
                {
                    throw new System.Security.SecurityException("Security error was encountered.", ex);
                }
            }

            /// <summary>
            /// Saves a record under the value named by its Id, replacing any earlier record with
            /// the same Id, and mirrors it into Recent. Errors from the two record writes are
            /// collected and thrown afterwards as one SystemException.
            /// </summary>
            public static void Update(Notification notification)
            {
                // ToString produces the JSON text that FromString in the readers turns back into a
                // Notification.
                string json = notification.ToString();
                DebugLogger.Instance.Log("Updating/adding Registry notification record: " + json);
                // The instance id is written before the record so that other instances reading the
                // key can tell which instance made the last change. A failure here is only logged.
                DebugLogger.Instance.Try(() => WriteLastAppInstanceId(((UIApp) Application.Current).InstanceId));
                Exception exception = null;
                DebugLogger.Instance.Try(
                    () => RegistryBase.SetValueDataStringRegistry64(KeyPath, string.Format("{0}", notification.Id),
                        json),
                    e =>
                    {
                        exception = e;
                        return true;
                    });
                // The same JSON is also kept under the Recent value. If both writes fail, only the
                // error from this second write is reported.
                DebugLogger.Instance.Try(() => RegistryBase.SetValueDataStringRegistry64(KeyPath, ValueNameRecent, json),
                    e =>
                    {
                        exception = e;
                        return true;
                    });
                // Only the error from the last failing write survives. For example, if only the
                // record write fails, that error is thrown. If both fail, the Recent write's error
                // replaces it.
                if (exception != null)
                {
                    throw new SystemException("Failed to update notification record in Registry", exception);
                }
            }

            public static void Delete(Notification notification)
            {
                // Formats the Id exactly as Update does when it names the value, so the delete
                // hits the stored record.
                Delete(string.Format("{0}", notification.Id));
            }

            /// <summary>
            /// Removes one record value. A missing key throws ArgumentException, and access errors
            /// become a SecurityException whose message names the delete.
            /// </summary>
            public static void Delete(string recordId)
            {
                try
                {
                    var regKeyRoot = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
                    // The key is opened writable because DeleteValue needs write access.
                    using var key = regKeyRoot.OpenSubKey(KeyPath, true);
                    if (key != null)
                    {
                        // If the value is missing, DeleteValue throws ArgumentException.
                        key.DeleteValue(recordId);
                    }
                    else
                    {
                        throw new ArgumentException($@"Key '{KeyPath}' does not exist.", "hive, keyPath");
                    }
                }
                catch (UnauthorizedAccessException ex)
                {
                    throw new System.Security.SecurityException(
                        "Security error was encountered deleting Registry notification record.", ex);
                }
                catch (System.Security.SecurityException ex)
                {
                    throw new System.Security.SecurityException(
                        "Security error was encountered deleting Registry notification record.", ex);
                }
            }

            /// <summary>
            /// Reads and sorts the whole key on every call, and returns null when no record
            /// matches. If the given record is itself stored in TriggerOn state, it can be its own
            /// match.
            /// </summary>
            public static Notification ReadTriggerOnOf(Notification notification)
            {
                // The sort puts newest first, so the match returned is the newest TriggerOn record
                // with the same trigger, type and element.
                return (from n in ReadAllSorted()
                        where n.TriggerId == notification.TriggerId && n.TypeId == notification.TypeId &&
                              n.ElementId == notification.ElementId && n.State == NotificationState.TriggerOn
                        select n)
                    .FirstOrDefault();
            }

            /// <summary>
            /// A corrupted record still comes back as a non-null placeholder, so it passes this
            /// check. Its trigger, type and element fields then decide whether anything matches.
            /// </summary>
            public static Notification ReadTriggerOnOf(string notificationId)
            {
                Notification notification = null;
                DebugLogger.Instance.Try(() => notification = ReadSingle(notificationId));
                if (notification == null)
                {
                    throw new ArgumentException("Failed to read notification with Id = " + notificationId +
                                                " from Registry");
                }
                return ReadTriggerOnOf(notification);
            }

            public static Notification ReadRecent()
            {
                // 'Recent' does not parse as a date, so if the stored JSON fails to parse, the
                // placeholder keeps its default date. A missing Recent value returns null.
                return ReadSingle(ValueNameRecent);
            }

            /// <summary>
            /// Empties the Recent mirror without touching the record it came from. A write failure
            /// is wrapped in a SystemException that keeps the cause.
            /// </summary>
            public static void ClearRecent()
            {
                Exception exception = null;
                // The Recent value is kept but emptied. ReadRecent then finds an empty string,
                // which Notification.FromString may reject and turn into a corrupted placeholder.
                DebugLogger.Instance.Try(() => RegistryBase.SetValueDataStringRegistry64(KeyPath, ValueNameRecent, string.Empty),
                    e =>
                    {
                        exception = e;
                        return true;
                    });
                if (exception != null)
                {
                    throw new SystemException("Failed to update notification record in Registry", exception);
                }
            }

            /// <summary>
            /// The state and action type are set on the caller's view model before the conversion.
            /// The view model therefore keeps the new values even if Update throws.
            /// </summary>
            public static void TriggerOn(NotificationViewModel notificationViewModel,
                NotificationActionType actionType)
            {
                notificationViewModel.State = NotificationState.TriggerOn;
                notificationViewModel.ActionType = actionType;
                Update((Notification)notificationViewModel);
            }

            /// <summary>
            /// Same change as the overload above, for a record loaded by Id. A record that is
            /// missing or could not be read throws ArgumentException instead of being created.
            /// </summary>
            public static void TriggerOn(string notificationId, NotificationActionType actionType)
            {
                Notification notification = null;
                DebugLogger.Instance.Try(() => notification = ReadSingle(notificationId));
                if (notification != null)
                {
                    notification.State = NotificationState.TriggerOn;
                    notification.ActionType = actionType;
                    Update(notification);
                    return;
                }
                // TriggerOn reuses the "triggering off" wording in this message.
                throw new ArgumentException("Failed triggering off: notification with id = " + notificationId +
                                            " does not exist in Registry", nameof(notificationId));
            }

            /// <summary>
            /// Changes the caller's object in place before saving. ActionType is left as it was, so
            /// a record switched off keeps the action set when it was switched on.
            /// </summary>
            public static void TriggerOff(Notification notification)
            {
                notification.State = NotificationState.TriggerOff;
                Update(notification);
            }

            public static void TriggerOff(string notificationId)
            {
                Notification notification = null;
                DebugLogger.Instance.Try(() => notification = ReadSingle(notificationId));
                if (notification != null)
                {
                    TriggerOff(notification);
                    return;
                }
                throw new ArgumentException("Failed triggering off: notification with id = " + notificationId +
                                            " does not exist in Registry", nameof(notificationId));
            }

            /// <summary>
            /// Sets IsActive on a stored record. Passing false deactivates it, which is how
            /// DeactivateRelatedOf uses it.
            /// </summary>
            public static void Activate(string notificationId, bool active = true)
            {
                Notification notification = null;
                DebugLogger.Instance.Try(() => notification = ReadSingle(notificationId));
                if (notification != null)
                {
                    notification.IsActive = active;
                    Update(notification);
                    return;
                }
                throw new ArgumentException("Failed changing isActive: notification with id = " + notificationId +
                                            " does not exist in Registry", nameof(notificationId));
            }

            /// <summary>
            /// Returns false only when the record cannot be read. Once it is found, the method
            /// returns true even if saving the change failed, except in the case the handler throws
            /// again.
            /// </summary>
            public static bool EnableDefaultCommandOf(string notificationId)
            {
                Notification notification = null;
                DebugLogger.Instance.Try(() => notification = ReadSingle(notificationId));
                if (notification == null)
                {
                    return false;
                }
                notification.IsCommandEnabled = true;
                DebugLogger.Instance.Try(() => Update(notification),
                    e =>
                    {
                        // Only a security failure that Update wraps in a SystemException is thrown
                        // again. Any other failure to save is ignored, and the method still
                        // returns true.
                        if (e.GetType() == typeof (SystemException) && e.InnerException != null &&
                            e.InnerException.GetType() == typeof (System.Security.SecurityException))
                        {
                            throw e;
                        }
                        return true;
                    });
                return true;
            }

            /// <summary>
            /// Switches off the records the view model reports as related to the given one, both
            /// same and earlier ones. If the record cannot be read, the method does nothing and
            /// reports nothing.
            /// </summary>
            public static void DeactivateRelatedOf(string notificationId)
            {
                Notification notification = null;
                DebugLogger.Instance.Try(() => notification = ReadSingle(notificationId));
                if (notification != null)
                {
                    // Ids are formatted with string interpolation to get the value name, matching
                    // the "{0}" form used by Update.
                    foreach (var id in NotificationViewModel.GetActiveSameNotificationsIds(notification))
                    {
                        // Each deactivation is done on its own, so one failure does not stop the
                        // others.
                        DebugLogger.Instance.Try(() => Activate($"{id}", false));
                    }
                    foreach (var id in NotificationViewModel.GetActivePreviousNotificationsIds(notification))
                    {
                        DebugLogger.Instance.Try(() => Activate($"{id}", false));
                    }
                }
            }

            /// <summary>
            /// ReadAllSorted throws when the key cannot be read, and that error reaches the caller.
            /// When no record carries the task id, nothing is changed.
            /// </summary>
            public static void DeactivateLastTaskIdContainingRecords(long taskId)
            {
                // Only the newest record for the task is used as the starting point;
                // DeactivateRelatedOf handles the records linked to it.
                Notification notification =
                    ReadAllSorted().FirstOrDefault(n => n.TaskId.HasValue && n.TaskId.Value == taskId);
                if (notification != null)
                {
                    DeactivateRelatedOf($"{notification.Id}");
                }
            }
        }

        /// <summary>
        /// These are flags that app instances set and clear to signal each other. Each setter first
        /// records which instance set the flag.
        /// </summary>
        public class Triggers
        {
            /// <summary>
            /// Last segment of KeyPath, kept separately for code that needs the bare key name.
            /// </summary>
            public const string KeyName = "Triggers";

            public const string KeyPath = @"Software\Jalsalio\BCWipe\Triggers";

            /// <summary>
            /// Holds the name of an ApplicationView member, or an empty string once the trigger has
            /// been cleared.
            /// </summary>
            public const string ValueNameAppView = "AppView";

            /// <summary>
            /// A one-byte binary flag; 1 means set, and any other first byte reads as clear.
            /// </summary>
            public const string ValueNamePrivacyUpdated = "PrivacyUpdated";

            public const string ValueNameServiceStartInitiated = "ServiceStartInitiated";

            /// <summary>
            /// Same lookup as Notifications.ReadLastAppInstanceID, but against the Triggers key,
            /// which keeps its own last-writer id.
            /// </summary>
            public static string ReadLastAppInstanceID()
            {
                try
                {
                    var regKeyRoot = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
                    using var key = regKeyRoot.OpenSubKey(KeyPath);
                    if (key != null)
                    {
                        string instanceId = null;
                        DebugLogger.Instance.Try(() =>
                            instanceId = RegistryBase.GetValueDataString(KeyPath, ValueNameLastAppInstanceId));
                        return instanceId;
                    }

                    throw new KeyNotFoundException($@"Key '{KeyPath}' does not exist.");
                }
                catch (UnauthorizedAccessException ex)
                {
                    throw new System.Security.SecurityException("Security error was encountered.", ex);
                }
                catch (System.Security.SecurityException ex)
                {
                    throw new System.Security.SecurityException("Security error was encountered.", ex);
                }
            }

            /// <summary>
            /// Errors reach the caller. The setters below call this inside Try, so a failure here
            /// does not stop the flag write that follows.
            /// </summary>
            public static void WriteLastAppInstanceId(string instanceId)
            {
                RegistryBase.SetValueDataStringRegistry64(KeyPath, ValueNameLastAppInstanceId, instanceId);
                DebugLogger.Instance.Log("Registry triggers last application ID set as " + instanceId);
            }

            /// <summary>
            /// Returns the view another instance asked for. An empty value gives
            /// ApplicationView.Undefined, a missing key throws KeyNotFoundException, and access
            /// errors become SecurityException.
            /// </summary>
            public static ApplicationView ReadAppView()
            {
                try
                {
                    var regKeyRoot = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
                    using var key = regKeyRoot.OpenSubKey(KeyPath);
                    if (key != null)
                    {
                        string appViewStr = null;
                        DebugLogger.Instance.Try(() => appViewStr = RegistryBase.GetValueDataString(KeyPath, ValueNameAppView));
                        // An empty value means the trigger was cleared by ClearAppView. A null
                        // value, which can come from a failed read, reaches Enum.Parse and throws.
                        if (appViewStr == string.Empty)
                        {
                            return ApplicationView.Undefined;
                        }
                        // The parse ignores case. A name that does not match any ApplicationView
                        // member throws ArgumentException, which is not turned into a
                        // SecurityException.
                        return (ApplicationView) Enum.Parse(typeof (BCWipe.ViewModel.Enums.ApplicationView), appViewStr, true);
                    }

                    throw new KeyNotFoundException($@"Key '{KeyPath}' does not exist.");
                }
                catch (UnauthorizedAccessException ex)
                {
                    throw new System.Security.SecurityException("Security error was encountered.", ex);
                }
                catch (System.Security.SecurityException ex)
                {
                    throw new System.Security.SecurityException("Security error was encountered.", ex);
                }
            }

            /// <summary>
            /// Writes the view as its enum name, which ReadAppView parses back. Both writes run
            /// inside Try, so a failure does not reach the caller.
            /// </summary>
            public static void WriteAppView(ApplicationView appView)
            {
                // The instance id is written only when it is known, so a null never replaces the
                // id stored earlier.
                if (Application.Current is UIApp uiApp && uiApp.InstanceId != null)
                {
                    DebugLogger.Instance.Try(() => WriteLastAppInstanceId(uiApp.InstanceId));
                }
                DebugLogger.Instance.Try(() =>
                {
                    RegistryBase.SetValueDataStringRegistry64(KeyPath, ValueNameAppView, appView.ToString());
                    DebugLogger.Instance.Log($"Application view Registry trigger set as {appView}");
                });
            }

            /// <summary>
            /// Writes the empty string that ReadAppView maps to Undefined. No instance id is
            /// recorded when the trigger is cleared.
            /// </summary>
            public static void ClearAppView()
            {
                DebugLogger.Instance.Try(() =>
                {
                    RegistryBase.SetValueDataStringRegistry64(KeyPath, ValueNameAppView, string.Empty);
                    DebugLogger.Instance.Log("Application view Registry trigger cleared");
                });
            }

            /// <summary>
            /// Returns true only when the flag's first byte is 1. A missing key throws
            /// KeyNotFoundException, and read errors are not turned into false.
            /// </summary>
            public static bool ReadPrivacyUpdated()
            {
                try
                {
                    // The key is opened only to test that it exists. The flag is then read by path
                    // through RegistryBase.
                    var regKeyRoot = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
                    using var key = regKeyRoot.OpenSubKey(KeyPath);
                    if (key != null)
                    {
                        byte[] privacyUpdatedValue = null;
                        DebugLogger.Instance.Try(
                            () =>
                                privacyUpdatedValue =
                                    RegistryBase.GetValueDataBinary(KeyPath, ValueNamePrivacyUpdated),
                            ex =>
                            {
                                // Errors are thrown again instead of being swallowed, so a failed
                                // read is never mistaken for a false flag.
                                throw ex;
                            });

                        // Only a first byte of exactly 1 counts as set; ClearPrivacyUpdated writes
                        // 0, so the value stays present but reads as false.
                        return ((privacyUpdatedValue != null) && (privacyUpdatedValue.Length >= 1) &&
                                (privacyUpdatedValue[0] == Convert.ToByte(1)));
                    }

                    throw new KeyNotFoundException($@"Key '{KeyPath}' does not exist.");
                }
                catch (UnauthorizedAccessException ex)
                {
                    throw new System.Security.SecurityException("Security error was encountered.", ex);
                }
                catch (System.Security.SecurityException ex)
                {
                    throw new System.Security.SecurityException("Security error was encountered.", ex);
                }
            }

            /// <summary>
            /// Marks the flag as set by writing {1}. The id write and the flag write are separate
            /// Try calls, so a failed id write does not block the flag.
            /// </summary>
            public static void SetPrivacyUpdated()
            {
                if (Application.Current is UIApp uiApp && uiApp.InstanceId != null)
                {
                    DebugLogger.Instance.Try(() => WriteLastAppInstanceId(uiApp.InstanceId));
                }
                DebugLogger.Instance.Try(() =>
                {
                    RegistryBase.SetValueDataBinaryRegistry64(KeyPath, ValueNamePrivacyUpdated,
                        new[]
                        {
                            Convert.ToByte(1),
                        });
                    DebugLogger.Instance.Log("Privacy updated Registry trigger set");
                });
            }

            /// <summary>
            /// Lets a registry watcher handler tell whether a change event is this flag. EndsWith
            /// matches whatever prefix sits before KeyPath and ignores case. The value name is
            /// compared with ==, which is ordinal and case-sensitive.
            /// </summary>
            public static bool IsValueChangedPrivacyUpdated(RegistryBase.ValuesWatcher.ValueChangeEventArgs e)
            {
                return e.FullKeyName.EndsWith(KeyPath, StringComparison.OrdinalIgnoreCase) && e.ValueName == ValueNamePrivacyUpdated;
            }

            /// <summary>
            /// The value is kept but set to {0}, so ReadPrivacyUpdated returns false rather than
            /// failing on a missing value. No instance id is written here.
            /// </summary>
            public static void ClearPrivacyUpdated()
            {
                DebugLogger.Instance.Try(() =>
                {
                    RegistryBase.SetValueDataBinaryRegistry64(KeyPath, ValueNamePrivacyUpdated,
                        new byte[]
                        {
                            0,
                        });
                    DebugLogger.Instance.Log("Privacy updated Registry trigger cleared");
                });
            }

            /// <summary>
            /// Same pattern as ReadPrivacyUpdated, applied to the service-start flag: true only for
            /// a first byte of 1, and errors are rethrown.
            /// </summary>
            public static bool ReadServiceStartInitiated()
            {
                try
                {
                    var regKeyRoot = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
                    using var key = regKeyRoot.OpenSubKey(KeyPath);
                    if (key != null)
                    {
                        byte[] serviceStartInitiatedValue = null;
                        DebugLogger.Instance.Try(
                            () =>
                                serviceStartInitiatedValue =
                                    RegistryBase.GetValueDataBinary(KeyPath, ValueNameServiceStartInitiated),
                            ex =>
                            {
                                // Throwing the caught error again keeps a failed read from being
                                // taken as a clear flag, as in ReadPrivacyUpdated.
                                throw ex;
                            });

                        return ((serviceStartInitiatedValue != null) && (serviceStartInitiatedValue.Length >= 1) &&
                                (serviceStartInitiatedValue[0] == Convert.ToByte(1)));
                    }

                    throw new KeyNotFoundException($@"Key '{KeyPath}' does not exist.");
                }
                catch (UnauthorizedAccessException ex)
                {
                    throw new System.Security.SecurityException("Security error was encountered.", ex);
                }
                catch (System.Security.SecurityException ex)
                {
                    throw new System.Security.SecurityException("Security error was encountered.", ex);
                }
            }

            /// <summary>
            /// Marks that a service start has begun by writing {1}, after recording the instance id
            /// when one is known.
            /// </summary>
            public static void SetServiceStartInitiated()
            {
                if (Application.Current is UIApp uiApp && uiApp.InstanceId != null)
                {
                    DebugLogger.Instance.Try(() => WriteLastAppInstanceId(uiApp.InstanceId));
                }
                DebugLogger.Instance.Try(() =>
                {
                    RegistryBase.SetValueDataBinaryRegistry64(KeyPath, ValueNameServiceStartInitiated,
                        new[]
                        {
                            Convert.ToByte(1),
                        });
                    DebugLogger.Instance.Log("Service start initiated Registry trigger set");
                });
            }

            /// <summary>
            /// Writes {0} rather than deleting the value, so later reads return false.
            /// </summary>
            public static void ClearServiceStartInitiated()
            {
                DebugLogger.Instance.Try(() =>
                {
                    RegistryBase.SetValueDataBinaryRegistry64(KeyPath, ValueNameServiceStartInitiated,
                        new byte[]
                        {
                            0,
                        });
                    DebugLogger.Instance.Log("Service start initiated Registry trigger cleared");
                });
            }
        }

        /// <summary>
        /// Switches of the machine's installation, read from HKLM; a missing value throws.
        /// </summary>
        public class FunctionalityFlags
        {
            public const string ValueNameSsdDeepCleanOff = "SsdDeepCleanOff";

            /// <summary>
            /// Any non-zero integer counts as set. For example, 1 and 2 both give true and 0 gives
            /// false. No Try is used, so read errors, including a missing value, reach the caller.
            /// </summary>
            public static bool ReadSsdDeepCleanOff()
            {
                return RegistryBase.GetValueDataInt(KeyPathSoftware32BCWipe, ValueNameSsdDeepCleanOff, RegistryHive.LocalMachine) != 0;
            }
        }

        public static int ReadJcmFlags()
        {
            // The start value is never returned, because the method throws unless one of the reads
            // succeeds.
            int jcmFlags = int.MaxValue;
            bool succeeded = false;
            // The 64-bit view of the WOW6432Node path is tried first and the 32-bit view of
            // Software second; with normal redirection both reach the same stored value. Only
            // ArgumentException is handled at each step, and if both steps fail the installation
            // is reported as corrupt.
            DebugLogger.Instance.Try<ArgumentException>(() =>
            {
                // succeeded is set only after GetValueDataInt returns, so a read that throws
                // leaves it false and the fallback below runs.
                jcmFlags = RegistryBase.GetValueDataInt(@"SOFTWARE\WOW6432Node\Jalsalio", ValueNameJcmFlags,
                    RegistryHive.LocalMachine, RegistryView.Registry64);
                succeeded = true;
                DebugLogger.Instance.Log("Successfully read HKEY_LOCAL_MACHINE Wow6432Node JCM flags");
            });
            
            if (!succeeded)
            {
                DebugLogger.Instance.Log("Failed to read HKEY_LOCAL_MACHINE Wow6432Node JCM flags");
                DebugLogger.Instance.Try<ArgumentException>(() =>
                {
                    // The second attempt uses the 32-bit view of the plain Software path, for
                    // systems where the first lookup failed.
                    jcmFlags = RegistryBase.GetValueDataInt(@"Software\Jalsalio", ValueNameJcmFlags, RegistryHive.LocalMachine,
                        RegistryView.Registry32);
                    succeeded = true;
                    DebugLogger.Instance.Log("Successfully read HKEY_LOCAL_MACHINE Software JCM flags");
                });
                if (!succeeded)
                {
                    DebugLogger.Instance.Log("Failed to read HKEY_LOCAL_MACHINE Software JCM flags");
                }
            }

            if (!succeeded)
            {
                // A missing flag is treated as a broken installation, not as flags being off.
                throw new CorruptInstallationException("Registry JCM flags are absent", ApplicationType.BCWipeGui);
            }

            return jcmFlags;
        }

        /// <summary>
        /// Bits of the value returned by ReadJcmFlags.
        /// </summary>
        public enum JcmFlags
        {
            /// <summary>
            /// A bit mask to test against the value from ReadJcmFlags.
            /// </summary>
            PreventBCWipeClientManualRun = 0x1,
        }

        /// <summary>
        /// Only the BestCrypt bundle uses its own key; every other bundle uses the BCWipe key.
        /// </summary>
        public static string GetBundleKeyPath(BCWipeSoftware.SoftwareBundle bundle)
        {
            if (bundle == BCWipeSoftware.SoftwareBundle.BestCrypt)
            {
                return KeyPathUserSoftwareJalsalioBestCrypt;
            }
            return KeyPathUserSoftwareJalsalioBCWipe;
        }

        /// <summary>
        /// The value is read under the bundle's own key, so each bundle can point to a different
        /// translation folder.
        /// </summary>
        public static string ReadTranslationDirPath(BCWipeSoftware.SoftwareBundle bundle)
        {
            return RegistryBase.GetValueDataString(GetBundleKeyPath(bundle), ValueNameTranslationFolder);
        }

        /// <summary>
        /// Writes through the 64-bit view under the same bundle key that ReadTranslationDirPath
        /// uses.
        /// </summary>
        public static void WriteTranslationDirPath(BCWipeSoftware.SoftwareBundle bundle, string path)
        {
            RegistryBase.SetValueDataStringRegistry64(GetBundleKeyPath(bundle), ValueNameTranslationFolder, path);
        }

        /// <summary>
        /// The window readers use no Try wrapper, so whatever GetValueDataInt does on a missing or
        /// unreadable value reaches the caller.
        /// </summary>
        public static int ReadWindowMainInitialState()
        {
            return RegistryBase.GetValueDataInt(KeyPathPositions, ValueNameWindowInitialState);
        }
        
        public static int ReadWindowMainPositionLeft()
        {
            return RegistryBase.GetValueDataInt(KeyPathPositions, ValueNameWindowMainLeft);
        }

        public static int ReadWindowMainPositionTop()
        {
            return RegistryBase.GetValueDataInt(KeyPathPositions, ValueNameWindowMainTop);
        }

        public static int ReadWindowMainPositionWidth()
        {
            return RegistryBase.GetValueDataInt(KeyPathPositions, ValueNameWindowMainWidth);
        }

        public static int ReadWindowMainPositionHeight()
        {
            return RegistryBase.GetValueDataInt(KeyPathPositions, ValueNameWindowMainHeight);
        }

        /// <summary>
        /// Each window value is written on its own. If a later write fails, the values written
        /// before it stay saved.
        /// </summary>
        public static void WriteWindowMainInitialState(int state)
        {
            RegistryBase.SetValueDataIntRegistry64(KeyPathPositions, ValueNameWindowInitialState, state);
        }
        
        public static void WriteWindowMainPositionLeft(int left)
        {
            RegistryBase.SetValueDataIntRegistry64(KeyPathPositions, ValueNameWindowMainLeft, left);
        }

        public static void WriteWindowMainPositionTop(int top)
        {
            RegistryBase.SetValueDataIntRegistry64(KeyPathPositions, ValueNameWindowMainTop, top);
        }

        public static void WriteWindowMainPositionWidth(int width)
        {
            RegistryBase.SetValueDataIntRegistry64(KeyPathPositions, ValueNameWindowMainWidth, width);
        }

        public static void WriteWindowMainPositionHeight(int height)
        {
            RegistryBase.SetValueDataIntRegistry64(KeyPathPositions, ValueNameWindowMainHeight, height);
        }
        
        /// <summary>
        /// Each write is attempted even when an earlier one failed, so one bad value does not stop
        /// the rest from being saved. Only the last error is thrown, after every write has been
        /// tried.
        /// </summary>
        public static void WriteRecent(Recent recent)
        {
            // A single local shared by all the handlers. Each failure overwrites it, so the error
            // thrown at the end comes from the last failing write.
            Exception exception = null;
            // A null path is skipped so the stored path is kept.
            if (recent.TaskSetLogDirectoryPath != null)
            {
                DebugLogger.Instance.Try(
                        () => RegistryBase.SetValueDataStringRegistry64(
                            KeyPathRecent, ValueNameTaskSetLogDirectoryPath, recent.TaskSetLogDirectoryPath),
                    ex =>
                    {
                        exception = ex;
                        return true;
                    });
            }
            // Failures while writing the wiping options are only logged and are never reported to
            // the caller.
            WriteRecentWipingOptions(recent.WipingOptions);
            // Each warning flag is stored as one byte, 1 or 0, and ReadRecent reads any non-zero
            // first byte as true.
            DebugLogger.Instance.Try(() =>
                    RegistryBase.SetValueDataBinaryRegistry64(KeyPathRecent, ValueNameShowSsdWarning, new[] { Convert.ToByte(recent.ShowSsdWarning) }),
                ex =>
                {
                    exception = ex;
                    return true;
                });
            DebugLogger.Instance.Try(() =>
                RegistryBase.SetValueDataBinaryRegistry64(KeyPathRecent, ValueNameShowRestorePointsWarning, new[] { Convert.ToByte(recent.ShowRestorePointsWarning) }),
                ex =>
                {
                    exception = ex;
                    return true;
                });
            DebugLogger.Instance.Try(() =>
                    RegistryBase.SetValueDataBinaryRegistry64(KeyPathRecent, ValueNameShowJalsalioSchemesWarning, new[] { Convert.ToByte(recent.ShowJalsalioSchemesWarning) }),
                ex =>
                {
                    exception = ex;
                    return true;
                });
            DebugLogger.Instance.Try(() =>
                    RegistryBase.SetValueDataBinaryRegistry64(KeyPathRecent, ValueNameShowWhatsNew, new[] { Convert.ToByte(recent.ShowWhatsNew) }),
                ex =>
                {
                    exception = ex;
                    return true;
                });
            DebugLogger.Instance.Try(() =>
                    RegistryBase.SetValueDataBinaryRegistry64(KeyPathRecent, ValueNameShowToastDisabledWarning, new[] { Convert.ToByte(recent.ShowToastDisabledWarning) }),
                ex =>
                {
                    exception = ex;
                    return true;
                });
            if (exception != null)
            {
                throw new SystemException("Failed to write all recent user entered data to Registry", exception);
            }
        }

        /// <summary>
        /// Only errors from the SSD and restore-point warning reads are collected and thrown.
        /// Errors from the other reads are logged, and those values fall back to their defaults.
        /// </summary>
        public static Recent ReadRecent()
        {
            // The returned object starts from Recent's defaults and is filled one value at a time.
            // A read that fails leaves the default-on rules below to decide the flag.
            Exception exception = null;
            Recent recent = new Recent();
            // This read has no handler, so a failure only leaves the path unset and is not
            // reported in the exception thrown at the end.
            DebugLogger.Instance.Try(() =>
                recent.TaskSetLogDirectoryPath = RegistryBase.GetValueDataString(KeyPathRecent, ValueNameTaskSetLogDirectoryPath));
            // ReadRecentWipingOptions handles its own errors, so nothing from it reaches the local
            // exception.
            recent.WipingOptions = ReadRecentWipingOptions();
            byte[] isShowSsdWarningBytes = null;
            DebugLogger.Instance.Try(() =>
                    isShowSsdWarningBytes = RegistryBase.GetValueDataBinary(KeyPathRecent, ValueNameShowSsdWarning),
                ex =>
                {
                    exception = ex;
                    return true;
                });
            // A missing value (null) reads as true so warnings show by default; an empty array
            // reads as false; otherwise any non-zero first byte is true. For example, no value
            // gives true, {0} gives false, {2} gives true.
            recent.ShowSsdWarning = !(isShowSsdWarningBytes != null) || (isShowSsdWarningBytes.Length != 0) &&
                                    (isShowSsdWarningBytes[0] != Convert.ToByte(0));
            // The same buffer is reused for each flag and is reset first, so a failed read leaves
            // null (the default) rather than the previous flag's bytes.
            isShowSsdWarningBytes = null;
            DebugLogger.Instance.Try(() =>
                    isShowSsdWarningBytes = RegistryBase.GetValueDataBinary(KeyPathRecent,
                        ValueNameShowRestorePointsWarning),
                ex =>
                {
                    exception = ex;
                    return true;
                });
            recent.ShowRestorePointsWarning = !(isShowSsdWarningBytes != null) || (isShowSsdWarningBytes.Length != 0) &&
                                    (isShowSsdWarningBytes[0] != Convert.ToByte(0));
            isShowSsdWarningBytes = null;
            // Unlike the two reads above, this and the following flag reads have no error handler,
            // so a failure only leaves the flag at its default-on value.
            DebugLogger.Instance.Try(() =>
                isShowSsdWarningBytes = RegistryBase.GetValueDataBinary(KeyPathRecent,
                    ValueNameShowJalsalioSchemesWarning));
            recent.ShowJalsalioSchemesWarning = !(isShowSsdWarningBytes != null) || (isShowSsdWarningBytes.Length != 0) &&
                                              (isShowSsdWarningBytes[0] != Convert.ToByte(0));
            isShowSsdWarningBytes = null;
            DebugLogger.Instance.Try(() =>
                isShowSsdWarningBytes = RegistryBase.GetValueDataBinary(KeyPathRecent, ValueNameShowWhatsNew));
            recent.ShowWhatsNew = !(isShowSsdWarningBytes != null) || (isShowSsdWarningBytes.Length != 0) &&
                                              (isShowSsdWarningBytes[0] != Convert.ToByte(0));
            isShowSsdWarningBytes = null;
            DebugLogger.Instance.Try(() =>
                isShowSsdWarningBytes = RegistryBase.GetValueDataBinary(KeyPathRecent, ValueNameShowToastDisabledWarning));
            recent.ShowToastDisabledWarning = !(isShowSsdWarningBytes != null) || (isShowSsdWarningBytes.Length != 0) &&
                                              (isShowSsdWarningBytes[0] != Convert.ToByte(0));

            // The record is fully built before this check, but a caller gets the exception instead
            // of the partly read values.
            if (exception != null)
            {
                throw new SystemException("Failed to read all recent user entered data from Registry", exception);
            }
            return recent;
        }

        /// <summary>
        /// Saves each wiping option as its own value, one byte per flag. Every write has its own
        /// Try, so one failure does not stop the rest and nothing reaches the caller.
        /// </summary>
        public static void WriteRecentWipingOptions(TaskSetOptionsViewModel wipingOptions)
        {
            // The slack flags are read through getter methods here and restored with the matching
            // Set methods in ReadRecentWipingOptions.
            DebugLogger.Instance.Try(
                    () =>
                        RegistryBase.SetValueDataBinaryRegistry64(KeyPathRecentWipingOptions,
                            ValueNameIsDirectorySlacksEnabled,
                            new[] {Convert.ToByte(wipingOptions.GetWipeDirectorySlacks())}));
            DebugLogger.Instance.Try(
                    () =>
                        RegistryBase.SetValueDataBinaryRegistry64(KeyPathRecentWipingOptions,
                            ValueNameIsFileSlacksEnabled,
                            new[] {Convert.ToByte(wipingOptions.GetWipeFileSlacks())}));
            DebugLogger.Instance.Try(
                    () =>
                        RegistryBase.SetValueDataBinaryRegistry64(KeyPathRecentWipingOptions, ValueNameUseSkippedList,
                            new[] {Convert.ToByte(wipingOptions.UseSkippedList)}));
            // The skipped list is stored as one string, which ReadRecentWipingOptions turns into
            // an empty string when it is missing or empty.
            DebugLogger.Instance.Try(
                () =>
                    RegistryBase.SetValueDataStringRegistry64(KeyPathRecentWipingOptions, ValueNameSkippedList,
                        wipingOptions.SkippedListStr));
            DebugLogger.Instance.Try(
                    () =>
                        RegistryBase.SetValueDataBinaryRegistry64(KeyPathRecentWipingOptions, ValueNameVerifyLastPass,
                            new[] {Convert.ToByte(wipingOptions.VerifyLastPass)}));
            DebugLogger.Instance.Try(
                    () =>
                        RegistryBase.SetValueDataBinaryRegistry64(KeyPathRecentWipingOptions,
                            ValueNameWipeNtfsMftRecords,
                            new[] {Convert.ToByte(wipingOptions.WipeNtfsMftRecords)}));
            DebugLogger.Instance.Try(
                    () =>
                        RegistryBase.SetValueDataBinaryRegistry64(KeyPathRecentWipingOptions,
                            ValueNameWipeNtfsTransactionLogFile,
                            new[] {Convert.ToByte(wipingOptions.WipeNtfsTransactionLogFile)}));
        }

        /// <summary>
        /// Builds a fresh options view model from the stored values. Each read runs in Try without
        /// a handler, so failures are only logged, and the defaults decide what a failed read
        /// gives.
        /// </summary>
        public static TaskSetOptionsViewModel ReadRecentWipingOptions()
        {
            TaskSetOptionsViewModel wipingOptions = new TaskSetOptionsViewModel();
            byte[] isWipeDirSlacksEnabledBytes = null;
            DebugLogger.Instance.Try(
                () => isWipeDirSlacksEnabledBytes =
                        RegistryBase.GetValueDataBinary(KeyPathRecentWipingOptions,
                            ValueNameIsDirectorySlacksEnabled));
            // Directory slacks default to on: a missing value gives true, and an empty array or a
            // first byte of 0 gives false.
            wipingOptions.SetWipeDirectorySlacks(!(isWipeDirSlacksEnabledBytes != null) ||
                                                     (isWipeDirSlacksEnabledBytes.Length != 0) &&
                                                     (isWipeDirSlacksEnabledBytes[0] != Convert.ToByte(0)));
            // The byte buffer is reused for every flag and reset before each read, so a failed
            // read falls back to the default instead of keeping the previous flag's bytes.
            isWipeDirSlacksEnabledBytes = null;
            DebugLogger.Instance.Try(
                () => isWipeDirSlacksEnabledBytes =
                        RegistryBase.GetValueDataBinary(KeyPathRecentWipingOptions, ValueNameIsFileSlacksEnabled));
            wipingOptions.SetWipeFileSlacks(!(isWipeDirSlacksEnabledBytes != null) ||
                                                (isWipeDirSlacksEnabledBytes.Length != 0) &&
                                                (isWipeDirSlacksEnabledBytes[0] != Convert.ToByte(0)));
            string scheme = null;

            // The scheme name is set only when the value exists. Otherwise the view model keeps
            // its own default, which an empty name would overwrite.
            if (RegistryBase.ValueExists(KeyPathRecentWipingOptions, ValueNameWipingSchemeName))
            {
                DebugLogger.Instance.Try(
                    () =>
                        scheme = RegistryBase.GetValueDataString(KeyPathRecentWipingOptions,
                            ValueNameWipingSchemeName));
                // A stored empty name is written as an empty string and replaces the view model's
                // default, while a missing name keeps the default.
                wipingOptions.SelectedWipingSchemeName = string.IsNullOrEmpty(scheme) ? string.Empty : scheme;
            }
            else
            {
                DebugLogger.Instance.Log("Missing recent wiping options scheme name");
            }

            isWipeDirSlacksEnabledBytes = null;
            DebugLogger.Instance.Try(
                () => isWipeDirSlacksEnabledBytes =
                        RegistryBase.GetValueDataBinary(KeyPathRecentWipingOptions, ValueNameUseSkippedList));
            // This is the same default-on rule as the slack flags: a missing value turns the
            // skipped list on.
            wipingOptions.UseSkippedList = (isWipeDirSlacksEnabledBytes == null) ||
                                           (isWipeDirSlacksEnabledBytes.Length != 0) &&
                                           (isWipeDirSlacksEnabledBytes[0] != Convert.ToByte(0));
            // The string local is reused for the skipped list after holding the scheme name, and
            // is reset so a failed read gives null.
            scheme = null;
            DebugLogger.Instance.Try(
                () =>
                    scheme = RegistryBase.GetValueDataString(KeyPathRecentWipingOptions, ValueNameSkippedList));
            // A missing or empty skipped list becomes an empty string, so the view model never
            // gets null here.
            wipingOptions.SkippedListStr = string.IsNullOrEmpty(scheme) ? string.Empty : scheme;
            isWipeDirSlacksEnabledBytes = null;
            DebugLogger.Instance.Try(
                () => isWipeDirSlacksEnabledBytes =
                        RegistryBase.GetValueDataBinary(KeyPathRecentWipingOptions, ValueNameVerifyLastPass));
            // Unlike the slack and skipped-list flags, these options default to off, so a missing
            // value, an empty array or a zero byte all read as false.
            wipingOptions.VerifyLastPass = (isWipeDirSlacksEnabledBytes != null) &&
                                           (isWipeDirSlacksEnabledBytes.Length != 0) &&
                                           (isWipeDirSlacksEnabledBytes[0] != Convert.ToByte(0));
            isWipeDirSlacksEnabledBytes = null;
            DebugLogger.Instance.Try(
                () => isWipeDirSlacksEnabledBytes =
                        RegistryBase.GetValueDataBinary(KeyPathRecentWipingOptions, ValueNameWipeNtfsMftRecords));
            // Defaults to off: a missing value, an empty array or a zero byte all give false.
            wipingOptions.WipeNtfsMftRecords = (isWipeDirSlacksEnabledBytes != null) &&
                                               (isWipeDirSlacksEnabledBytes.Length != 0) &&
                                               (isWipeDirSlacksEnabledBytes[0] != Convert.ToByte(0));
            isWipeDirSlacksEnabledBytes = null;
            DebugLogger.Instance.Try(
                () => isWipeDirSlacksEnabledBytes =
                        RegistryBase.GetValueDataBinary(KeyPathRecentWipingOptions, ValueNameWipeNtfsTransactionLogFile));
            // The same default-off rule, applied to the transaction log file option.
            wipingOptions.WipeNtfsTransactionLogFile = (isWipeDirSlacksEnabledBytes != null) &&
                                                       (isWipeDirSlacksEnabledBytes.Length != 0) &&
                                                       (isWipeDirSlacksEnabledBytes[0] != Convert.ToByte(0));
            
            // Every flag has been assigned by this point, and only the scheme name can still be
            // the view model's own default.
            return wipingOptions;
        }
    }
}
