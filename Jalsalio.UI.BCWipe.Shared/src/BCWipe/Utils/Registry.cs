/*
 * Stores and loads the desktop UI's state in the Windows registry: window positions, recent wiping
 * choices, warning flags, translation folder, one-shot trigger flags, and a list of notification
 * records, almost all under the current user's hive through the 64-bit view. The path and
 * value-name constants at the top are shared by every reader and writer, so a setting round-trips
 * only when both sides use the same key path and value name. Notification records are JSON strings
 * stored one value per record id, plus a mirror value that Update rewrites on every save; the
 * trigger, activation and lookup helpers each read a record, change fields and save it back
 * through Update. Boolean settings are single-byte binary values whose readers pick a per-value
 * default when the data is absent, and several writers try every value before throwing one
 * SystemException. A machine-wide flags integer is read from the local machine hive with a
 * 32-bit-view fallback.
 */
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Notifications;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Enums;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Task;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Utils.Exceptions;
using Jalsalio.UI.Windows;
using Jalsalio.UI.Windows.Development;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Utils
{
    /// <summary>
    /// Holds only static members and constants. Inside this namespace the simple name Registry
    /// resolves to this class rather than Microsoft.Win32.Registry, which is why the
    /// Registry.-qualified references below reach these constants. Windows registry access goes
    /// through RegistryKey and RegistryBase instead.
    /// </summary>
    public class Registry
    {
        /**
         *
         *      Constants
         *
         */

        #region Constants

        public enum JcmFlags
        {
            /// <summary>
            /// A bit value for the integer returned by GetJcmFlags, tested with a bitwise AND. 0x01
            /// is the lowest bit, so any odd flags value, for example 3 (binary 11), has it set,
            /// and any even value such as 2 does not.
            /// </summary>
            PreventBCWipeClientManualRun = 0x01
        }

        /// <summary>
        /// These are the last path segments of the key paths below. They are kept as separate
        /// constants from the full paths, so each pair has to be edited together if a key is
        /// renamed.
        /// </summary>
        public const string KeyNameBCWipe = "BCWipe";
        public const string KeyNameBestCrypt = "BestCrypt";
        public const string KeyNamePositions = "Positions";
        public const string KeyNameRecent = "Recent";
        public const string KeyNameWipingOptions = "WipingOptions";
        public const string KeyNameTriggers = "Triggers";

        /// <summary>
        /// Each path is relative to a hive chosen at the call site, and in this class that is the
        /// current user's hive. The nested paths repeat their parent in full rather than being
        /// built from it, so renaming the application key means editing the Positions, Triggers,
        /// Recent and WipingOptions paths as well as the notifications KeyPath.
        /// </summary>
        public const string KeyPathUserSoftwareJalsalioBestCrypt = @"Software\Jalsalio\BestCrypt";
        public const string KeyPathUserSoftwareJalsalioBCWipe = @"Software\Jalsalio\BCWipe";
        public const string KeyPathPositions = @"Software\Jalsalio\BCWipe\Positions";
        public const string KeyPathTriggers = @"Software\Jalsalio\BCWipe\Triggers";
        public const string KeyPathRecent = @"Software\Jalsalio\BCWipe\Recent";
        public const string KeyPathRecentWipingOptions = @"Software\Jalsalio\BCWipe\Recent\WipingOptions";

        /// <summary>
        /// Integer values stored under KeyPathPositions. The five Read/WriteWindowMain methods pair
        /// up by these names.
        /// </summary>
        public const string ValueNameWindowInitialState = "WindowInitialState";
        public const string ValueNameWindowMainLeft = "WindowMainLeft";
        public const string ValueNameWindowMainTop = "WindowMainTop";
        public const string ValueNameWindowMainWidth = "WindowMainWidth";
        public const string ValueNameWindowMainHeight = "WindowMainHeight";

        /// <summary>
        /// Only TaskSetLogDirectoryPath is stored directly under KeyPathRecent. The remaining names
        /// here are read and written under KeyPathRecentWipingOptions.
        /// </summary>
        public const string ValueNameTaskSetLogDirectoryPath = "TaskSetLogDirectoryPath";
        public const string ValueNameIsDirectorySlacksEnabled = "DirectorySlacksEnabled";
        public const string ValueNameIsFileSlacksEnabled = "FileSlacksEnabled";
        public const string ValueNameWipeNtfsMftRecords = "WipeNtfsMftRecords";
        public const string ValueNameViewLogEnabled = "ViewLogEnabled";
        public const string ValueNameWipingSchemeName = "WipingSchemeName";
        public const string ValueNameUseSkippedList = "UseSkippedList";
        public const string ValueNameSkippedList = "SkippedList";
        public const string ValueNameVerifyLastPass = "VerifyLastPass";
        public const string ValueNameWipeNtfsTransactionLogFile = "WipeNtfsTransactionLogFile";

        /// <summary>
        /// The five Show...Warning/ShowWhatsNew names are one-byte flags under KeyPathRecent.
        /// TranslationFolder lives under whichever bundle key GetBundleKeyPath picks, and
        /// NotificationsUnread lives directly under the application key, not under the
        /// notifications key.
        /// </summary>
        public const string ValueNameWriteLog = "WriteLog";
        public const string ValueNameTranslationFolder = "TranslationFolder";
        public const string ValueNameShowSsdWarning = "ShowSsdWarning";
        public const string ValueNameShowRestorePointsWarning= "ShowRestorePointsWarning";
        public const string ValueNameNotificationsUnread = "NotificationsUnread";
        public const string ValueNameShowJalsalioSchemesWarning= "ShowJalsalioSchemesWarning";
        public const string ValueNameShowWhatsNew = "ShowWhatsNew";
        public const string ValueNameShowToastDisabledWarning = "ShowToastDisabledWarning";

        /// <summary>
        /// These three values live under KeyPathTriggers. AppView holds an enum name as a string,
        /// while the other two are one-byte flags where only a first byte of 1 counts as set.
        /// </summary>
        public const string ValueNameAppView = "AppView";
        public const string ValueNamePrivacyUpdated = "PrivacyUpdated";
        public const string ValueNameServiceStartInitiated = "ServiceStartInitiated";

        /// <summary>
        /// Keeps notification records as string values under KeyPath, one per record, with the
        /// record's Id as the value name and its ToString JSON as the data. Every mutating helper
        /// here reads a record through ReadSingle, edits it in memory and persists it through
        /// Update, which also rewrites the Recent mirror.
        /// </summary>
        public class Notifications
        {
            /// <summary>
            /// ReadAll does not check this count. It returns one record for every value under the
            /// key other than Recent.
            /// </summary>
            public const int MaxSaved = 50;

            public const string KeyName = "NotificationsAndEvents";
            /// <summary>
            /// This is the application key path with KeyName appended. It is also the only key the
            /// notification helpers open directly with RegistryKey to detect whether it is missing.
            /// </summary>
            public const string KeyPath = @"Software\Jalsalio\BCWipe\NotificationsAndEvents";

            /// <summary>
            /// This value name sits beside the record ids under KeyPath. A record whose Id equaled
            /// this string would be skipped by ReadAll and overwritten by the mirror write in
            /// Update.
            /// </summary>
            public const string ValueNameRecent = "Recent";

            /// <summary>
            /// Returns true only when the stored data's first byte is exactly 1, which is the byte
            /// WriteUnreadFlag writes for true. Any failure caught by the handler is rethrown as
            /// SystemException with the original as inner exception, and the read happens first.
            /// </summary>
            public static bool ReadUnreadFlag()
            {
                byte[] array = null;
                Exception exception = null;

                DebugLogger.Instance.Try(() =>
                {
                    // The flag is read from the application key itself, not from the notifications
                    // key, so it stays separate from the record values that ReadAll enumerates.
                    array = RegistryBase.GetValueDataBinary(Registry.KeyPathUserSoftwareJalsalioBCWipe, 
                        Registry.ValueNameNotificationsUnread, RegistryHive.CurrentUser, RegistryView.Registry64);
                }, (ex) => 
                {
                    exception = ex;
                });

                if (exception != null) throw new SystemException("Failed to read notifications unread flag from Registry", exception);

                // A zero-length value reads as not unread; a missing value leaves array null, so
                // this line throws NullReferenceException rather than the SystemException above,
                // unless GetValueDataBinary reports absence through an exception.
                return array.Length != 0 && array[0] == 1;
            }
            /// <summary>
            /// Stores true as the single byte {1} and false as {0}. ReadUnreadFlag reads these back
            /// as true and false. A write failure captured by the handler surfaces as
            /// SystemException after the Try returns.
            /// </summary>
            public static void WriteUnreadFlag(bool unread)
            {
                Exception exception = null;

                DebugLogger.Instance.Try(() =>
                {
                    RegistryBase.SetValueDataBinaryRegistry64(Registry.KeyPathUserSoftwareJalsalioBCWipe,
                        Registry.ValueNameNotificationsUnread, new byte[] { (byte)(unread ? 1 : 0) }, RegistryHive.CurrentUser);
                }, (ex) =>
                {
                    exception = ex;
                });

                if (exception != null) throw new SystemException("Failed to write notifications unread flag to Registry", exception);
            }

            /// <summary>
            /// Returns records in the order the registry enumerates value names, not by date;
            /// ReadAllSorted orders them. The key is opened read-only first only to detect that it
            /// is missing and to list the names. Each value's data is then fetched by name through
            /// RegistryBase.
            /// </summary>
            public static List<BCWipe.Model.DAL.Notifications.Notification> ReadAll()
            {
                try
                {
                    // The 64-bit view is opened explicitly, so a 32-bit process still reaches the
                    // same key that the RegistryBase...Registry64 writers use.
                    using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64).OpenSubKey(Notifications.KeyPath))
                    {
                        if (key != null)
                        {
                            var notifications = new List<BCWipe.Model.DAL.Notifications.Notification>();

                            // Value names are listed once up front. A value added or removed by
                            // another writer during the loop is not reflected, or its later
                            // per-name read fails and follows the fallback below.
                            foreach (var valueName in key.GetValueNames())
                            {
                                // The Recent value mirrors the last record written by Update, so
                                // it is skipped here to keep it from being listed as a duplicate
                                // notification.
                                if (valueName == Notifications.ValueNameRecent) continue;

                                string json = null;
                                DebugLogger.Instance.Try(() =>
                                {
                                    // No failure handler is given, so if the read fails, json
                                    // keeps its null and is passed to FromString. Whatever
                                    // FromString does with null decides whether a corrupted
                                    // placeholder ends up in the list.
                                    json = RegistryBase.GetValueDataString(Notifications.KeyPath, valueName, 
                                        RegistryHive.CurrentUser, RegistryView.Registry64);
                                });

                                BCWipe.Model.DAL.Notifications.Notification notification = null;
                                
                                try
                                {
                                    // One unparsable value does not abort the whole read. The
                                    // catch below replaces it with a placeholder, and the stored
                                    // value itself is left as it is.
                                    notification = BCWipe.Model.DAL.Notifications.Notification.FromString(json);
                                }
                                catch (Exception ex)
                                {
                                    DebugLogger.Instance.Log(ex);

                                    // The placeholder is listed rather than dropped, so callers
                                    // counting or displaying records still see one entry per
                                    // stored value.
                                    notification = BCWipe.Model.DAL.Notifications.Notification.CreateCorruptedInstance();
                                    DateTime date = DateTime.MinValue;
                                    // Value names are used as record ids; when the id parses as a
                                    // date, that date is kept so the placeholder still sorts by
                                    // time in ReadAllSorted, otherwise it stays at the
                                    // placeholder's own date.
                                    if (DateTime.TryParse(valueName, out date)) notification.Date = date;
                                }

                                // The list gets one entry per non-Recent value name. For example,
                                // a key holding three record values plus Recent yields a list of
                                // three.
                                notifications.Add(notification);
                            }

                            return notifications;
                        }
                        else
                        {
                            // A missing NotificationsAndEvents key is an error here, not an empty
                            // list; callers that want an empty result must catch this.
                            throw new ArgumentException("Key '" + Notifications.KeyPath + "' does not exist.", "hive, keyPath");
                        }
                    }
                }
                catch (UnauthorizedAccessException ex)
                {
                    // Both access failures are rethrown as a fresh SecurityException carrying the
                    // original as inner exception, so callers handle a single type. The
                    // missing-key ArgumentException is not caught here and passes through
                    // unchanged.
                    throw new SecurityException("Security error was encountered.", ex);
                }
                catch (SecurityException ex)
                {
                    throw new SecurityException("Security error was encountered.", ex);
                }
            }
            /// <summary>
            /// Returns the same records as ReadAll, newest first by Date. A read failure surfaces
            /// as SystemException and a sorting failure as InvalidOperationException.
            /// </summary>
            public static IList<BCWipe.Model.DAL.Notifications.Notification> ReadAllSorted()
            {               
               List<BCWipe.Model.DAL.Notifications.Notification> notifications = null;

                // Any exception from ReadAll, including the missing-key ArgumentException and the
                // SecurityException wrappers, is swallowed by Try and surfaces only as the generic
                // SystemException below.
                DebugLogger.Instance.Try(() =>
                {
                    notifications = Registry.Notifications.ReadAll();
                });

                if (notifications == null)
                {
                    throw new SystemException("Unable to read notifications from Registry");
                }

                try
                {
                    // Tracing the comparer with two records dated T1 earlier than T2, where n1 has
                    // T1 and n2 has T2: n2.Date < n1.Date is false and n1.Date < n2.Date is true,
                    // so it returns 1. n1 is therefore placed after n2, and T2 comes first.
                    notifications.Sort((n1, n2) => 
                    {
                        // The result is newest first; records with the same Date compare as equal
                        // and keep no guaranteed relative order.
                        return n2.Date < n1.Date ? -1 : (n1.Date < n2.Date ? 1 : 0);
                    });

                    return notifications;
                }
                catch (Exception ex)
                {
                    // Any exception thrown while comparing entries is rewrapped, so a caller sees
                    // InvalidOperationException rather than the comparer's own exception type.
                    throw new InvalidOperationException("Failed to sort notifications read from Registry.", ex);
                }
            }
            /// <summary>
            /// The id is used directly as the value name under KeyPath. The result is the parsed
            /// record, a corrupted placeholder when the data does not parse, or null when json
            /// could not be obtained.
            /// </summary>
            public static BCWipe.Model.DAL.Notifications.Notification ReadSingle(string id)
            {
                try
                {
                    // Opening the key first lets a missing notifications key throw
                    // ArgumentException, which keeps it distinct from a missing record.
                    using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64)
                        .OpenSubKey(Registry.Notifications.KeyPath))
                    {
                        if (key != null)
                        {
                            string json = null;
                            DebugLogger.Instance.Try(() =>
                            {
                                json = RegistryBase.GetValueDataString(Registry.Notifications.KeyPath, id,
                                    RegistryHive.CurrentUser, RegistryView.Registry64);
                            });

                            // A null json means the value could not be read; whether a missing id
                            // yields null or an exception depends on GetValueDataString, and Try
                            // turns an exception into null here too.
                            if (json == null) return null;

                            BCWipe.Model.DAL.Notifications.Notification notification = null;

                            try
                            {
                                notification = BCWipe.Model.DAL.Notifications.Notification.FromString(json);
                            }
                            catch (Exception ex)
                            {
                                DebugLogger.Instance.Log(ex);

                                notification = BCWipe.Model.DAL.Notifications.Notification.CreateCorruptedInstance();
                                DateTime date = DateTime.MinValue;
                                // For the Recent mirror the id is the word Recent, which does not
                                // parse as a date, so a placeholder read through ReadRecent keeps
                                // the placeholder's own date.
                                if (DateTime.TryParse(id, out date)) notification.Date = date;
                            }

                            return notification;
                        }
                        else
                        {
                            throw new ArgumentException("Key '" + Notifications.KeyPath + "' does not exist.", "hive, keyPath");
                        }
                    }
                }
                catch (UnauthorizedAccessException ex)
                {
                    throw new SecurityException("Security error was encountered.", ex);
                }
                catch (SecurityException ex)
                {
                    throw new SecurityException("Security error was encountered.", ex);
                }
            }

            /// <summary>
            /// Searches the newest-first list, so when several records share the same trigger, type
            /// and element in the TriggerOn state, the most recent one is returned; returns null
            /// when none match.
            /// </summary>
            public static BCWipe.Model.DAL.Notifications.Notification ReadTriggerOnOf(BCWipe.Model.DAL.Notifications.Notification notification)
            {               
                // Every call reads and sorts the whole key, so the cost grows with the number of
                // stored records. The record passed in can match itself if it is stored and
                // already in the TriggerOn state.
                var active = ReadAllSorted()
                    .FirstOrDefault(n => n.TriggerId == notification.TriggerId &&
                                         n.TypeId == notification.TypeId &&
                                         n.ElementId == notification.ElementId &&
                                         n.State == NotificationState.TriggerOn
                );

                return active;
            }
            /// <summary>
            /// Resolves the id through ReadSingle and then searches with that record's trigger,
            /// type and element. A corrupted placeholder returned by ReadSingle is searched with as
            /// well, since only null is rejected.
            /// </summary>
            public static BCWipe.Model.DAL.Notifications.Notification ReadTriggerOnOf(string notificationId)
            {
                BCWipe.Model.DAL.Notifications.Notification notificationForActiveSearch = null;
                DebugLogger.Instance.Try(() =>
                {
                    notificationForActiveSearch = Registry.Notifications.ReadSingle(notificationId);
                });

                if (notificationForActiveSearch == null)
                {
                    // A null from ReadSingle covers both a missing record and a read failure,
                    // since Try swallows errors.
                    throw new ArgumentException("Failed to read notification with Id = " + notificationId + " from Registry");
                }

                // Any SystemException from ReadAllSorted inside this call is not wrapped and
                // reaches the caller as it is.
                return Registry.Notifications.ReadTriggerOnOf(notificationForActiveSearch);
            }

            public static BCWipe.Model.DAL.Notifications.Notification ReadRecent()
            {
                // The Recent value is read as an ordinary record, so it goes through the same
                // corrupted-instance fallback; after ClearRecent it holds an empty string.
                return ReadSingle(Registry.Notifications.ValueNameRecent);
            }
            public static void ClearRecent()
            {
                Exception exception = null;

                DebugLogger.Instance.Try(() =>
                {
                    // Clearing writes an empty string rather than deleting the value, so the
                    // Recent name keeps existing under the key.
                    RegistryBase.SetValueDataStringRegistry64(Registry.Notifications.KeyPath, Registry.Notifications.ValueNameRecent, 
                        string.Empty, RegistryHive.CurrentUser);
                }, (ex) =>
                {
                    exception = ex;
                });

                if (exception != null) throw new SystemException("Failed to update notification record in Registry", exception);
            }

            /// <summary>
            /// Serializes once so the per-id value and the Recent mirror hold identical JSON. After
            /// a successful call, ReadRecent and ReadSingle(notification.Id) return equal data.
            /// </summary>
            public static void Update(BCWipe.Model.DAL.Notifications.Notification notification)
            {
                // The same JSON is written twice: under the record's Id and under Recent, so
                // Recent always reflects the last record updated or added.
                string json = notification.ToString();

                // The full JSON goes to the debug log, so everything a record holds is logged on
                // every save.
                DebugLogger.Instance.Log("Updating/adding Registry notification record: " + json);

                Exception exception = null;

                DebugLogger.Instance.Try(() =>
                {
                    // The record's Id string is the value name, so saving two records with the
                    // same Id leaves only the later one under the key.
                    RegistryBase.SetValueDataStringRegistry64(Registry.Notifications.KeyPath, notification.Id, 
                        json, RegistryHive.CurrentUser);
                }, (ex) =>
                {
                    exception = ex;
                });

                // The Recent write runs even if the first write failed; exception keeps only the
                // last failure, so an error in the first write can be overwritten by one from the
                // second.
                DebugLogger.Instance.Try(() =>
                {
                    RegistryBase.SetValueDataStringRegistry64(Registry.Notifications.KeyPath, 
                        Registry.Notifications.ValueNameRecent, json, RegistryHive.CurrentUser);
                }, (ex) =>
                {
                    exception = ex;
                });

                if (exception != null) throw new SystemException("Failed to update notification record in Registry", exception);
            }
            /// <summary>
            /// Deleting removes only the per-id value. The Recent mirror is not touched, so
            /// ReadRecent can still return a record deleted here if it was the last one saved.
            /// </summary>
            public static void Delete(BCWipe.Model.DAL.Notifications.Notification notification)
            {
                Delete(notification.Id);
            }
            /// <summary>
            /// The recordId must match a value name exactly. Passing the Recent name would delete
            /// the mirror value itself.
            /// </summary>
            public static void Delete(string recordId)
            {
                try
                {
                    // The key is opened writable because DeleteValue needs write access. If that
                    // access is refused, the resulting exception is mapped to SecurityException
                    // below.
                    using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64)
                        .OpenSubKey(Registry.Notifications.KeyPath, true))
                    {
                        if (key != null)
                        {
                            // DeleteValue without the throwOnMissingValue flag throws
                            // ArgumentException when recordId does not exist under the key.
                            key.DeleteValue(recordId);
                        }
                        else
                        {
                            throw new ArgumentException("Key '" + Notifications.KeyPath + "' does not exist.", "hive, keyPath");
                        }
                    }
                }
                catch (UnauthorizedAccessException ex)
                {
                    throw new SecurityException("Security error was encountered deleting Registry notification record.", ex);
                }
                catch (SecurityException ex)
                {
                    throw new SecurityException("Security error was encountered deleting Registry notification record.", ex);
                }
            }

            /// <summary>
            /// The view model is changed in place and then written as the record through Update.
            /// The caller's object therefore carries the new state and action type after the call,
            /// and the Recent mirror is updated too.
            /// </summary>
            public static void TriggerOn(
                BCWipe.ViewModel.NotificationViewModel notificationViewModel, 
                NotificationActionType actionType)
            {
                // Both overloads set ActionType along with the state; TriggerOff leaves ActionType
                // unchanged.
                notificationViewModel.State = NotificationState.TriggerOn;
                notificationViewModel.ActionType = actionType;
                Update(notificationViewModel);
            }
            /// <summary>
            /// A fresh copy is read from the registry, so edits held in other in-memory copies of
            /// the same record are not included in what gets saved.
            /// </summary>
            public static void TriggerOn(string notificationId, NotificationActionType actionType)
            {
                BCWipe.Model.DAL.Notifications.Notification notification = null;
                DebugLogger.Instance.Try(() =>
                {
                    notification = Registry.Notifications.ReadSingle(notificationId);
                });

                if (notification != null)
                {
                    notification.State = NotificationState.TriggerOn;
                    notification.ActionType = actionType;
                    Update(notification);
                }
                else
                {
                    // The message says triggering off though this is the TriggerOn path; callers
                    // matching on the text should expect it.
                    throw new ArgumentException("Failed triggering off: notification with id = " + notificationId + " does not exist in Registry",
                        "notificationId");
                }
            }

            /// <summary>
            /// Changes only State before saving. The Recent mirror is also rewritten by Update.
            /// </summary>
            public static void TriggerOff(BCWipe.Model.DAL.Notifications.Notification notification)
            {
                notification.State = NotificationState.TriggerOff;
                Update(notification);
            }
            /// <summary>
            /// A read failure and a missing record both reach the exception below, because
            /// ReadSingle runs inside Try and only null is checked.
            /// </summary>
            public static void TriggerOff(string notificationId)
            {
                BCWipe.Model.DAL.Notifications.Notification notification = null;
                DebugLogger.Instance.Try(() =>
                {
                    notification = Registry.Notifications.ReadSingle(notificationId);
                });

                if (notification != null)
                {
                    Registry.Notifications.TriggerOff(notification);
                }
                else
                {
                    throw new ArgumentException("Failed triggering off: notification with id = " + notificationId + " does not exist in Registry",
                        "notificationId");
                }
            }

            /// <summary>
            /// Defaults to activating. DeactivateRelatedOf passes false. Each call is one read and
            /// two registry writes through Update.
            /// </summary>
            public static void Activate(string notificationId, bool active = true)
            {
                BCWipe.Model.DAL.Notifications.Notification notification = null;
                DebugLogger.Instance.Try(() =>
                {
                    notification = Registry.Notifications.ReadSingle(notificationId);
                });

                if (notification != null)
                {
                    notification.IsActive = active;
                    Update(notification);
                }
                else
                {
                    throw new ArgumentException("Failed changing isActive: notification with id = " + notificationId + " does not exist in Registry",
                        "notificationId");
                }
            }
            /// <summary>
            /// Returns false only when the record could not be read. Once the flag is set in
            /// memory, the result is true.
            /// </summary>
            public static bool EnableDefaultCommandOf(string notificationId)
            {
                BCWipe.Model.DAL.Notifications.Notification notification = null;
                DebugLogger.Instance.Try(() =>
                {                   
                    notification = Registry.Notifications.ReadSingle(notificationId);
                });

                if (notification == null) return false;
                
                notification.IsCommandEnabled = true;

                DebugLogger.Instance.Try(() =>
                {
                    Update(notification);
                }, (ex) =>
                {
                    // Only a SystemException wrapping a SecurityException is rethrown; every other
                    // Update failure is ignored and the method still reports true because the
                    // command flag was set in memory.
                    if (ex.GetType() == typeof(SystemException) && ex.InnerException != null && 
                        ex.InnerException.GetType() == typeof(SecurityException))
                    {
                        throw ex;
                    }

                    return true;
                });
                
                return true;
            }
            /// <summary>
            /// Does nothing when the record cannot be read. Each Activate(id, false) call re-reads
            /// its record and saves it, so afterwards the Recent mirror holds the last record
            /// deactivated here.
            /// </summary>
            public static void DeactivateRelatedOf(string notificationId)
            {
                BCWipe.Model.DAL.Notifications.Notification notification = null;
                DebugLogger.Instance.Try(() =>
                {
                    notification = Registry.Notifications.ReadSingle(notificationId);
                });

                if (notification != null)
                {
                    // Each deactivation runs in its own Try so a failure on one id does not stop
                    // the rest.
                    foreach (var id in NotificationViewModel.GetActiveSameNotificationsIds(notification))
                    {
                        DebugLogger.Instance.Try(() =>
                        {
                            Registry.Notifications.Activate(id.ToString(), false);
                        });
                    }

                    // This runs after the same-notification pass. An id that appears in both lists
                    // is just set inactive again, which stores the same flag a second time.
                    foreach (var id in NotificationViewModel.GetActivePreviousNotificationsIds(notification))
                    {
                        DebugLogger.Instance.Try(() =>
                        {
                            Registry.Notifications.Activate(id.ToString(), false);
                        });
                    }
                }
            }

            /// <summary>
            /// A failure to read the list surfaces as SystemException from ReadAllSorted before any
            /// record is changed.
            /// </summary>
            public static void DeleteTaskIdDependentRecords(long taskId)
            {
                var notifications = Registry.Notifications.ReadAllSorted();

                // Only the first matching record by newest-first order is used;
                // DeactivateRelatedOf then reaches the others through the same-notification and
                // previous-notification lookups. Nothing is deleted here despite the method name.
                var taskIdDependent = notifications.FirstOrDefault(notification =>
                            {
                                // Records with no TaskId never match, so task-independent
                                // notifications are never selected here.
                                return notification.TaskId.HasValue && notification.TaskId.Value == taskId;
                            });

                if (taskIdDependent != null)
                {
                    Registry.Notifications.DeactivateRelatedOf(taskIdDependent.Id);
                }
            }
        }

        #endregion Constants



        /**
         *
         *      Automatic Software Update parameters
         *
         */

        #region Automatic Software Update parameters

        public static int GetJcmFlags()
        {
            // int.MaxValue is only a placeholder: it is never returned, because failure of both
            // reads throws below.
            int jcmFlags = int.MaxValue;

            // A separate success flag is needed because any integer, including int.MaxValue, can
            // be a stored flags value, so the value itself cannot signal whether a read succeeded.
            bool succeeded = false;
            // Only ArgumentException is caught by this Try; other exceptions such as security
            // errors propagate out of GetJcmFlags immediately without trying the fallback.
            DebugLogger.Instance.Try<ArgumentException>(() =>
            {
                // The 64-bit view of the explicit WOW6432Node path is tried first; the fallback
                // reads Software\Jalsalio through the 32-bit view, which Windows redirects to the
                // same WOW6432Node location on 64-bit systems and uses directly on 32-bit ones.
                jcmFlags = RegistryBase.GetValueDataInt("SOFTWARE\\WOW6432Node\\Jalsalio", "JCM_flags", RegistryHive.LocalMachine,
                    RegistryView.Registry64);
                // The flag is set only after the read returns, so an ArgumentException thrown by
                // the read leaves it false and sends control to the fallback read.
                succeeded = true;

                DebugLogger.Instance.Log("Successfully read HKEY_LOCAL_MACHINE Wow6432Node JCM flags");
            });

            // The fallback runs only when the first read failed. A value present in both locations
            // is taken from the first.
            if (!succeeded)
            {
                DebugLogger.Instance.Log("Failed to read HKEY_LOCAL_MACHINE Wow6432Node JCM flags");

                DebugLogger.Instance.Try<ArgumentException>(() =>
                {
                    jcmFlags = RegistryBase.GetValueDataInt("Software\\Jalsalio", "JCM_flags", RegistryHive.LocalMachine,
                        RegistryView.Registry32);
                    succeeded = true;

                    DebugLogger.Instance.Log("Successfully read HKEY_LOCAL_MACHINE Software JCM flags");
                });

                if (!succeeded)
                {
                    DebugLogger.Instance.Log("Failed to read HKEY_LOCAL_MACHINE Software JCM flags");
                }
            }

            // Absence from both locations is treated as a broken installation rather than as zero
            // flags.
            if (!succeeded) throw new CorruptInstallationException("Registry JCM flags are absent", ApplicationType.Client);

            // Returns the raw integer; individual bits are tested against JcmFlags. For example, a
            // stored 1 has the lowest bit set.
            return jcmFlags;
        }

        #endregion Automatic Software Update parameters



        /**
         *
         *      Translations parameters
         *
         */

        #region Translation parameters

        public static string GetBundleKeyPath(Software.SoftwareBundle bundle)
        {
            // Any bundle other than BestCrypt, including values added later, maps to the BCWipe
            // key.
            return bundle == Software.SoftwareBundle.BestCrypt ? KeyPathUserSoftwareJalsalioBestCrypt : KeyPathUserSoftwareJalsalioBCWipe;
        }
        /// <summary>
        /// Reads through the current user's 64-bit view under the bundle's key. Failures and
        /// absence are handled only by RegistryBase, since nothing here catches them.
        /// </summary>
        public static string ReadTranslationDirPath(Software.SoftwareBundle bundle)
        {
            return RegistryBase.GetValueDataString(GetBundleKeyPath(bundle), ValueNameTranslationFolder,
                RegistryHive.CurrentUser, RegistryView.Registry64);
        }
        /// <summary>
        /// Writes to the same bundle key and value name that ReadTranslationDirPath reads, so each
        /// bundle keeps its own translation folder.
        /// </summary>
        public static void WriteTranslationDirPath(Software.SoftwareBundle bundle, string path)
        {
            RegistryBase.SetValueDataStringRegistry64(GetBundleKeyPath(bundle), ValueNameTranslationFolder, path, RegistryHive.CurrentUser);
        }

        #endregion Translation parameters



        /**
         *
         *      Writing/Reading user defined settings
         *
         */

        #region Writing/Reading user defined settings

        #region Window position

        public static int ReadWindowMainInitialState()
        {
            // All five window readers return whatever integer is stored, with no default or range
            // check. Errors from RegistryBase, such as a missing value, reach the caller directly,
            // so callers must supply their own fallback.
            return RegistryBase.GetValueDataInt(KeyPathPositions, ValueNameWindowInitialState, RegistryHive.CurrentUser, 
                RegistryView.Registry64);
        }
        public static int ReadWindowMainPositionLeft()
        {
            return RegistryBase.GetValueDataInt(KeyPathPositions, ValueNameWindowMainLeft, RegistryHive.CurrentUser, 
                RegistryView.Registry64);
        }
        public static int ReadWindowMainPositionTop()
        {
            return RegistryBase.GetValueDataInt(KeyPathPositions, ValueNameWindowMainTop, RegistryHive.CurrentUser,
                RegistryView.Registry64);
        }
        public static int ReadWindowMainPositionWidth()
        {
            return RegistryBase.GetValueDataInt(KeyPathPositions, ValueNameWindowMainWidth, RegistryHive.CurrentUser,
                RegistryView.Registry64);
        }
        public static int ReadWindowMainPositionHeight()
        {
            return RegistryBase.GetValueDataInt(KeyPathPositions, ValueNameWindowMainHeight, RegistryHive.CurrentUser,
                RegistryView.Registry64);
        }

        /// <summary>
        /// Each writer stores one integer under KeyPathPositions independently, so a window
        /// geometry is saved through five separate writes.
        /// </summary>
        public static void WriteWindowMainInitialState(int state)
        {
            RegistryBase.SetValueDataIntRegistry64(KeyPathPositions, ValueNameWindowInitialState, state, RegistryHive.CurrentUser);
        }
        public static void WriteWindowMainPositionLeft(int left)
        {
            RegistryBase.SetValueDataIntRegistry64(KeyPathPositions, ValueNameWindowMainLeft, left, RegistryHive.CurrentUser);
        }
        public static void WriteWindowMainPositionTop(int top)
        {
            RegistryBase.SetValueDataIntRegistry64(KeyPathPositions, ValueNameWindowMainTop, top, RegistryHive.CurrentUser);
        }
        public static void WriteWindowMainPositionWidth(int width)
        {
            RegistryBase.SetValueDataIntRegistry64(KeyPathPositions, ValueNameWindowMainWidth, width, RegistryHive.CurrentUser);
        }
        public static void WriteWindowMainPositionHeight(int height)
        {
            RegistryBase.SetValueDataIntRegistry64(KeyPathPositions, ValueNameWindowMainHeight, height, RegistryHive.CurrentUser);
        }

        #endregion Window position

        #region Recent settings

        /// <summary>
        /// Writes the log path, then the wiping options, then five warning flags. Each flag is
        /// written as one byte under KeyPathRecent.
        /// </summary>
        public static void WriteRecent(Recent recent)
        {
            Exception exception = null;

            // A null log path is not written, so the earlier stored path survives instead of being
            // cleared.
            if (recent.TaskSetLogDirectoryPath != null)
            {
                DebugLogger.Instance.Try(() =>
                {
                    RegistryBase.SetValueDataStringRegistry64(Registry.KeyPathRecent, Registry.ValueNameTaskSetLogDirectoryPath, 
                        recent.TaskSetLogDirectoryPath, RegistryHive.CurrentUser);
                }, (ex) =>
                {
                    exception = ex;
                });
            }

            // Wiping-option write failures are swallowed inside WriteRecentWipingOptions and are
            // not reported by this method's SystemException.
            Registry.WriteRecentWipingOptions(recent.WipingOptions);

            DebugLogger.Instance.Try(() =>
            {
                // Convert.ToByte(bool) gives 1 for true and 0 for false, so each flag is stored as
                // {1} or {0}. ReadRecent reads these back correctly through its first-byte test.
                RegistryBase.SetValueDataBinaryRegistry64(Registry.KeyPathRecent, Registry.ValueNameShowSsdWarning, 
                    new byte[] { Convert.ToByte(recent.ShowSsdWarning) }, RegistryHive.CurrentUser);
            }, (ex) =>
            {
                exception = ex;
            });

            DebugLogger.Instance.Try(() =>
            {
                RegistryBase.SetValueDataBinaryRegistry64(Registry.KeyPathRecent, Registry.ValueNameShowRestorePointsWarning,
                    new byte[] { Convert.ToByte(recent.ShowRestorePointsWarning) }, RegistryHive.CurrentUser);
            }, (ex) =>
            {
                exception = ex;
            });

            DebugLogger.Instance.Try(() =>
            {
                RegistryBase.SetValueDataBinaryRegistry64(Registry.KeyPathRecent, Registry.ValueNameShowJalsalioSchemesWarning,
                    new byte[] { Convert.ToByte(recent.ShowJalsalioSchemesWarning) }, RegistryHive.CurrentUser);
            }, (ex) =>
            {
                exception = ex;
            });

            DebugLogger.Instance.Try(() =>
            {
                RegistryBase.SetValueDataBinaryRegistry64(Registry.KeyPathRecent, Registry.ValueNameShowWhatsNew,
                    new byte[] { Convert.ToByte(recent.ShowWhatsNew) }, RegistryHive.CurrentUser);
            }, (ex) =>
            {
                exception = ex;
            });

            DebugLogger.Instance.Try(() =>
            {
                RegistryBase.SetValueDataBinaryRegistry64(Registry.KeyPathRecent, Registry.ValueNameShowToastDisabledWarning,
                    new byte[] { Convert.ToByte(recent.ShowToastDisabledWarning) }, RegistryHive.CurrentUser);
            }, (ex) =>
            {
                exception = ex;
            });

            // Every value is attempted even after a failure; only the last exception is kept as
            // the inner exception.
            if (exception != null)
            {
                throw new SystemException("Failed to write all recent user entered data to Registry", exception);
            }
        }
        /// <summary>
        /// Builds a Recent from stored values, falling back to per-value defaults. Failures are
        /// collected and reported only after every value has been tried.
        /// </summary>
        public static Recent ReadRecent()
        {
            Exception exception = null;
            // Fields that are not read here keep whatever a new Recent starts with.
            var recent = new Recent();

            DebugLogger.Instance.Try(() =>
            {
                recent.TaskSetLogDirectoryPath = RegistryBase.GetValueDataString(Registry.KeyPathRecent, Registry.ValueNameTaskSetLogDirectoryPath,
                    RegistryHive.CurrentUser, RegistryView.Registry64);
            });

            // ReadRecentWipingOptions passes no failure handler to any of its reads, so absent or
            // unreadable options come back as its defaults and never feed this method's exception.
            recent.WipingOptions = ReadRecentWipingOptions();

            byte[] data = null;
            DebugLogger.Instance.Try(() =>
            {
                data = RegistryBase.GetValueDataBinary(KeyPathRecent, ValueNameShowSsdWarning, RegistryHive.CurrentUser, RegistryView.Registry64);
            }, (ex) => 
            {
                // The handler only records the failure and reading continues. The flag then takes
                // its default, because data stays null.
                exception = ex;
            });
            // A missing value means the warning is shown; a stored empty array means it is hidden.
            // Only the first byte matters, so {2} also reads as true.
            recent.ShowSsdWarning = data == null || (data.Length != 0 && data[0] != 0);

            data = null;
            DebugLogger.Instance.Try(() =>
            {
                data = RegistryBase.GetValueDataBinary(KeyPathRecent, ValueNameShowRestorePointsWarning, RegistryHive.CurrentUser, RegistryView.Registry64);
            }, (ex) =>
            {
                exception = ex;
            });
            recent.ShowRestorePointsWarning = data == null || (data.Length != 0 && data[0] != 0);

            data = null;
            DebugLogger.Instance.Try(() =>
            {
                // Unlike the first two flags, read failures for this flag and the two below are
                // swallowed and only fall back to the default of true.
                data = RegistryBase.GetValueDataBinary(KeyPathRecent, ValueNameShowJalsalioSchemesWarning, RegistryHive.CurrentUser, RegistryView.Registry64);
            });
            recent.ShowJalsalioSchemesWarning = data == null || (data.Length != 0 && data[0] != 0);

            data = null;
            DebugLogger.Instance.Try(() =>
            {
                data = RegistryBase.GetValueDataBinary(KeyPathRecent, ValueNameShowWhatsNew, RegistryHive.CurrentUser, RegistryView.Registry64);
            });
            recent.ShowWhatsNew = data == null || (data.Length != 0 && data[0] != 0);


            data = null;
            DebugLogger.Instance.Try(() =>
            {
                data = RegistryBase.GetValueDataBinary(KeyPathRecent, ValueNameShowToastDisabledWarning, RegistryHive.CurrentUser, RegistryView.Registry64);
            });
            recent.ShowToastDisabledWarning = data == null || (data.Length != 0 && data[0] != 0);

            // Only read failures of the SSD and restore-point flags reach this exception, and only
            // after all values have been read.
            if (exception != null)
            {
                throw new SystemException("Failed to read all recent user entered data from Registry", exception);
            }

            return recent;
        }

        /// <summary>
        /// None of these writes has a failure handler, so nothing here reports an error to the
        /// caller. Each option is written as one byte, except the skipped list, which is a string.
        /// </summary>
        public static void WriteRecentWipingOptions(TaskSetOptionsViewModel wipingOptions)
        {
            DebugLogger.Instance.Try(() =>
            {
                // The slack options are read through getter methods, while the remaining options
                // are read as properties. The matching reader uses the corresponding setter
                // methods.
                RegistryBase.SetValueDataBinaryRegistry64(KeyPathRecentWipingOptions, ValueNameIsDirectorySlacksEnabled,
                    new byte[] { Convert.ToByte(wipingOptions.GetWipeDirectorySlacks()) }, RegistryHive.CurrentUser);
            });
            DebugLogger.Instance.Try(() =>
            {
                RegistryBase.SetValueDataBinaryRegistry64(KeyPathRecentWipingOptions, ValueNameIsFileSlacksEnabled,
                    new byte[] { Convert.ToByte(wipingOptions.GetWipeFileSlacks()) }, RegistryHive.CurrentUser);
            });
            DebugLogger.Instance.Try(() =>
            {
                RegistryBase.SetValueDataBinaryRegistry64(KeyPathRecentWipingOptions, ValueNameUseSkippedList,
                    new byte[] { Convert.ToByte(wipingOptions.UseSkippedList) }, RegistryHive.CurrentUser);
            });
            DebugLogger.Instance.Try(() =>
            {
                // SelectedWipingSchemeName is never written here, though ReadRecentWipingOptions
                // reads it; whatever other code stores it is kept.
                RegistryBase.SetValueDataStringRegistry64(KeyPathRecentWipingOptions, ValueNameSkippedList,
                    wipingOptions.SkippedListStr, RegistryHive.CurrentUser);
            });
            DebugLogger.Instance.Try(() =>
            {
                RegistryBase.SetValueDataBinaryRegistry64(KeyPathRecentWipingOptions, ValueNameVerifyLastPass,
                    new byte[] { Convert.ToByte(wipingOptions.VerifyLastPass) }, RegistryHive.CurrentUser);
            });
            DebugLogger.Instance.Try(() =>
            {
                RegistryBase.SetValueDataBinaryRegistry64(KeyPathRecentWipingOptions, ValueNameWipeNtfsMftRecords,
                    new byte[] { Convert.ToByte(wipingOptions.WipeNtfsMftRecords) }, RegistryHive.CurrentUser);
            });
            DebugLogger.Instance.Try(() =>
            {
                RegistryBase.SetValueDataBinaryRegistry64(KeyPathRecentWipingOptions, ValueNameWipeNtfsTransactionLogFile,
                    new byte[] { Convert.ToByte(wipingOptions.WipeNtfsTransactionLogFile) }, RegistryHive.CurrentUser);
            });
        }
        /// <summary>
        /// Builds options from the stored values. Slack wiping and the skipped list default to on
        /// when absent, text values default to an empty string, and the verification and NTFS
        /// options default to off.
        /// </summary>
        public static TaskSetOptionsViewModel ReadRecentWipingOptions()
        {
            var toRet = new TaskSetOptionsViewModel();

            byte[] data = null;
            DebugLogger.Instance.Try(() =>
            {
                data = RegistryBase.GetValueDataBinary(KeyPathRecentWipingOptions, ValueNameIsDirectorySlacksEnabled,
                    RegistryHive.CurrentUser, RegistryView.Registry64);
            });
            // Slack wiping defaults to enabled when the value is absent.
            toRet.SetWipeDirectorySlacks(data == null || (data.Length != 0 && data[0] != 0));

            data = null;
            DebugLogger.Instance.Try(() =>
            {
                data = RegistryBase.GetValueDataBinary(KeyPathRecentWipingOptions, ValueNameIsFileSlacksEnabled,
                    RegistryHive.CurrentUser, RegistryView.Registry64);
            });
            toRet.SetWipeFileSlacks(data == null || (data.Length != 0 && data[0] != 0));

            string str = null;
            DebugLogger.Instance.Try(() =>
            {
                str = RegistryBase.GetValueDataString(KeyPathRecentWipingOptions, ValueNameWipingSchemeName,
                    RegistryHive.CurrentUser, RegistryView.Registry64);
            });
            // A null from a failed read and an empty stored string both become string.Empty, so
            // callers never receive a null scheme name.
            toRet.SelectedWipingSchemeName = string.IsNullOrEmpty(str) ? string.Empty : str;

            data = null;
            DebugLogger.Instance.Try(() =>
            {
                data = RegistryBase.GetValueDataBinary(KeyPathRecentWipingOptions, ValueNameUseSkippedList,
                    RegistryHive.CurrentUser, RegistryView.Registry64);
            });
            // The skipped list defaults to on when absent, while an empty stored array means off.
            toRet.UseSkippedList = data == null ? true : (data.Length != 0 && data[0] != 0);

            str = null;
            DebugLogger.Instance.Try(() =>
            {
                str = RegistryBase.GetValueDataString(KeyPathRecentWipingOptions, ValueNameSkippedList,
                    RegistryHive.CurrentUser, RegistryView.Registry64);
            });
            // The same null-or-empty mapping applies to the skipped list text, so a list never
            // written reads back as an empty string.
            toRet.SkippedListStr = string.IsNullOrEmpty(str) ? string.Empty : str;

            data = null;
            DebugLogger.Instance.Try(() =>
            {
                data = RegistryBase.GetValueDataBinary(KeyPathRecentWipingOptions, ValueNameVerifyLastPass, RegistryHive.CurrentUser, 
                    RegistryView.Registry64);
            });
            // These three options default to off when absent, unlike the slack and skipped-list
            // options above.
            toRet.VerifyLastPass = data != null && data.Length != 0 && data[0] != 0;

            data = null;
            DebugLogger.Instance.Try(() =>
            {
                data = RegistryBase.GetValueDataBinary(KeyPathRecentWipingOptions, ValueNameWipeNtfsMftRecords, RegistryHive.CurrentUser,
                    RegistryView.Registry64);
            });
            toRet.WipeNtfsMftRecords = data != null && data.Length != 0 && data[0] != 0;

            data = null;
            DebugLogger.Instance.Try(() =>
            {
                data = RegistryBase.GetValueDataBinary(KeyPathRecentWipingOptions, ValueNameWipeNtfsTransactionLogFile, 
                    RegistryHive.CurrentUser, RegistryView.Registry64);
            });
            toRet.WipeNtfsTransactionLogFile = data != null && data.Length != 0 && data[0] != 0;

            return toRet;
        }

        #endregion Recent settings

        #endregion Writing/Reading user defined settings



        /**
         *
         *      App Openness Triggers
         *
         */

        #region App Openness Triggers

        public static ApplicationView Triggers_ReadAppView()
        {
            try
            {
                // The Triggers key is opened first so that its absence raises
                // KeyNotFoundException, unlike the notification helpers, which raise
                // ArgumentException for a missing key.
                using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64).OpenSubKey(Registry.KeyPathTriggers))
                {
                    if (key != null)
                    {
                        string appViewStr = null;
                        DebugLogger.Instance.Try(() =>
                        {
                            appViewStr = RegistryBase.GetValueDataString(Registry.KeyPathTriggers, Registry.ValueNameAppView,
                                RegistryHive.CurrentUser, RegistryView.Registry64);
                        });

                        // A cleared trigger holds an empty string and maps to Undefined; a null
                        // from a failed read is not caught here and makes Enum.Parse throw
                        // ArgumentNullException.
                        if (appViewStr == string.Empty)
                        {
                            return ApplicationView.Undefined;
                        }

                        // Parsing ignores case; an unknown name throws ArgumentException to the
                        // caller.
                        return (ApplicationView)Enum.Parse(typeof(ApplicationView), appViewStr, true);
                    }
                    else
                    {
                        throw new KeyNotFoundException("Key 'Software\\Jalsalio\\BCWipe\\Triggers' does not exist.");
                    }
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                throw new SecurityException("Security error was encountered.", ex);
            }
            catch (SecurityException ex)
            {
                throw new SecurityException("Security error was encountered.", ex);
            }
        }
        /// <summary>
        /// Stores the enum name produced by ToString. The reader parses it back ignoring case, and
        /// Enum.Parse also accepts a numeric string.
        /// </summary>
        public static void Triggers_WriteAppView(ApplicationView appView)
        {
            RegistryBase.SetValueDataStringRegistry64(Registry.KeyPathTriggers, Registry.ValueNameAppView, appView.ToString(), RegistryHive.CurrentUser);

            DebugLogger.Instance.Log(string.Format("Application view Registry trigger set as {0}", appView));
        }
        public static void Triggers_ClearAppView()
        {
            // Writes an empty string instead of removing the value. The reader maps an empty
            // string to ApplicationView.Undefined.
            RegistryBase.SetValueDataStringRegistry64(Registry.KeyPathTriggers, Registry.ValueNameAppView, string.Empty, RegistryHive.CurrentUser);

            DebugLogger.Instance.Log("Application view Registry trigger cleared");
        }

        /// <summary>
        /// Returns false when the value is absent or its first byte is anything but 1. A missing
        /// Triggers key throws KeyNotFoundException instead of returning false.
        /// </summary>
        public static bool Triggers_ReadPrivacyUpdated()
        {
            try
            {
                using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64).OpenSubKey(Registry.KeyPathTriggers))
                {
                    if (key != null)
                    {
                        byte[] privacyUpdatedValue = null;
                        DebugLogger.Instance.Try(() =>
                        {
                            privacyUpdatedValue = RegistryBase.GetValueDataBinary(Registry.KeyPathTriggers, Registry.ValueNamePrivacyUpdated,
                               RegistryHive.CurrentUser, RegistryView.Registry64);
                        }, (ex) =>
                        {
                            // Rethrowing with throw ex resets the stack trace;
                            // UnauthorizedAccessException and SecurityException from the read are
                            // then wrapped by the outer catch blocks.
                            throw ex;
                        });

                        // Only a first byte of exactly 1 counts as set, matching the {1} written
                        // below; the clear methods write a single zero byte rather than removing
                        // the value.
                        return privacyUpdatedValue != null && privacyUpdatedValue.Length >= 1 && privacyUpdatedValue[0] == 1;
                    }
                    else
                    {
                        throw new KeyNotFoundException("Key 'Software\\Jalsalio\\BCWipe\\Triggers' does not exist.");
                    }
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                throw new SecurityException("Security error was encountered.", ex);
            }
            catch (SecurityException ex)
            {
                throw new SecurityException("Security error was encountered.", ex);
            }
        }
        public static void Triggers_WritePrivacyUpdated()
        {
            // Writes the single byte {1}, which is the only pattern the reader treats as set.
            RegistryBase.SetValueDataBinaryRegistry64(Registry.KeyPathTriggers, Registry.ValueNamePrivacyUpdated, new byte[] { 1 }, RegistryHive.CurrentUser);

            DebugLogger.Instance.Log("Privacy updated Registry trigger set");
        }
        public static void Triggers_ClearPrivacyUpdated()
        {
            // new byte[1] is a single zero byte, which the reader treats as not set.
            RegistryBase.SetValueDataBinaryRegistry64(Registry.KeyPathTriggers, Registry.ValueNamePrivacyUpdated, new byte[1], RegistryHive.CurrentUser);

            DebugLogger.Instance.Log("Privacy updated Registry trigger cleared");
        }

        /// <summary>
        /// Uses the same one-byte scheme and the same exception mapping as
        /// Triggers_ReadPrivacyUpdated, reading the ServiceStartInitiated value under the same key.
        /// </summary>
        public static bool Triggers_ReadServiceStartInitiated()
        {
            try
            {
                using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64).OpenSubKey(Registry.KeyPathTriggers))
                {
                    if (key != null)
                    {
                        byte[] serviceStartInitiatedValue = null;
                        DebugLogger.Instance.Try(() =>
                        {
                            serviceStartInitiatedValue = RegistryBase.GetValueDataBinary(Registry.KeyPathTriggers, Registry.ValueNameServiceStartInitiated,
                               RegistryHive.CurrentUser, RegistryView.Registry64);
                        }, (ex) =>
                        {
                            throw ex;
                        });

                        return serviceStartInitiatedValue != null && serviceStartInitiatedValue.Length >= 1 && serviceStartInitiatedValue[0] == 1;
                    }
                    else
                    {
                        throw new KeyNotFoundException("Key 'Software\\Jalsalio\\BCWipe\\Triggers' does not exist.");
                    }
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                throw new SecurityException("Security error was encountered.", ex);
            }
            catch (SecurityException ex)
            {
                throw new SecurityException("Security error was encountered.", ex);
            }
        }
        /// <summary>
        /// Writes {1}, which marks the flag as set for Triggers_ReadServiceStartInitiated.
        /// </summary>
        public static void Triggers_WriteServiceStartInitiated()
        {
            RegistryBase.SetValueDataBinaryRegistry64(Registry.KeyPathTriggers, Registry.ValueNameServiceStartInitiated, new byte[] { 1 }, RegistryHive.CurrentUser);

            DebugLogger.Instance.Log("Service start initiated Registry trigger set");
        }
        public static void Triggers_ClearServiceStartInitiated()
        {
            // Writes a single zero byte, so the value stays under the key and reads back as not
            // set.
            RegistryBase.SetValueDataBinaryRegistry64(Registry.KeyPathTriggers, Registry.ValueNameServiceStartInitiated, new byte[1], RegistryHive.CurrentUser);

            DebugLogger.Instance.Log("Service start initiated Registry trigger cleared");
        }

        #endregion App Openness Triggers
    }
}
