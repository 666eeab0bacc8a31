/*
 * Holds the application settings exchanged as JSON under the entity name appSettings, split into a
 * system portion (wiping scheme shortcut, verify-last-pass flag, restore-point flag) and a user
 * portion (scheduled wipes, log files, notifications). The two period settings are stored as fixed
 * strings and read through enum wrapper properties. The Default* methods rebuild sections from the
 * machine state reached through Model, so Model must be assigned before they run. The IsInvalid*
 * properties report which user sections need that rebuild, GetSystemAppSettings and
 * GetUserAppSettings split one instance into its two portions, and the Update*From overrides are
 * what the base class uses for Clone and list merging.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Notifications;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows;
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL
{
    [JsonObject]
    public class AppSettings : BCWipeFamilyJsonDalObject<AppSettings>
    {
        /// <summary>
        /// The exact JSON strings for each period; both period properties map through these four,
        /// so changing one changes what is read from and written to existing JSON.
        /// </summary>
        private const string JsonSystemActionPeriodityTwoWeeks = "2 weeks";
        private const string JsonSystemActionPeriodityMonth = "a month";
        private const string JsonSystemActionPeriodityThreeMonths = "3 months";
        private const string JsonSystemActionPerioditySixMonths = "6 months";

        /// <summary>
        /// Machine state used only by DefaultSectionNotifications; it is not serialized, so a
        /// deserialized instance has it null until it is assigned or copied in by
        /// UpdateReferencePublicPropertiesFrom.
        /// </summary>
        [JsonIgnore]
        public TaskManagerServiceModel Model { get; set; }

        //=======================================================
        //  Service properties section
        //-------------------------------------------------------

        [JsonIgnore]
        public bool IsEmpty { get; set; }

        /// <summary>
        /// HasValue is tested rather than the value, so false counts as present; after
        /// DefaultAppSettingsSystem this is true because two flags become false, not null.
        /// </summary>
        [JsonIgnore]
        public bool IsPresentNonDefaultSystemSettingValue =>
            WipingSchemeNameShortcut != null || VerifyLastPassShortcut.HasValue ||
            WipeRestorePoints.HasValue;
        /// <summary>
        /// True when any notification subsection is missing, or when DirtyFreeSpace has no triggers
        /// at all; DefaultSectionNotifications is the routine that rebuilds all of these.
        /// </summary>
        [JsonIgnore]
        public bool IsInvalidSectionNotifications =>
            NotificationTypes == null ||
            NotificationTypes.JunkFiles == null ||
            NotificationTypes.BrowserHistory == null ||
            NotificationTypes.DirtyFreeSpace == null || NotificationTypes.DirtyFreeSpace.Triggers == null ||
            NotificationTypes.DirtyFreeSpace.Triggers.Count <= 0 ||
            NotificationTypes.PrivacyGuard == null;
        /// <summary>
        /// A null or empty log location marks the section invalid; DefaultSectionLogFiles fills it.
        /// </summary>
        [JsonIgnore]
        public bool IsInvalidSectionLogFiles => string.IsNullOrEmpty(LogsLocation);
        /// <summary>
        /// True if either user section is invalid; system settings play no part in it.
        /// </summary>
        [JsonIgnore]
        public bool IsInvalid =>
            IsInvalidSectionNotifications || IsInvalidSectionLogFiles;

        /// <summary>
        /// Raw JSON string behind WipeFreeSpaceEvery; code should use the enum property, which maps
        /// these strings both ways.
        /// </summary>
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        [JsonProperty(PropertyName = "wipeFreeSpaceEvery")]
        public string JsonWipeFreeSpaceEvery { get; set; }
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        [JsonProperty(PropertyName = "deleteLogFilesOlderThan")]
        public string JsonDeleteLogFilesOlderThan { get; set; }

        /// <summary>
        /// Enum view of JsonWipeFreeSpaceEvery, for example "3 months" reads as ThreeMonths and
        /// setting ThreeMonths writes "3 months".
        /// </summary>
        [JsonIgnore]
        public ActionPeriodity WipeFreeSpaceEvery
        {
            get
            {
                // Null or any unrecognised string reads as Undefined, but the raw string stays in
                // place until the setter is called.
                switch (JsonWipeFreeSpaceEvery)
                {
                    case JsonSystemActionPeriodityTwoWeeks:
                        return ActionPeriodity.TwoWeeks;
                    case JsonSystemActionPeriodityMonth:
                        return ActionPeriodity.Month;
                    case JsonSystemActionPeriodityThreeMonths:
                        return ActionPeriodity.ThreeMonths;
                    case JsonSystemActionPerioditySixMonths:
                        return ActionPeriodity.SixMonths;
                    default:
                        return ActionPeriodity.Undefined;
                }
            }
            set
            {
                switch (value)
                {
                    case ActionPeriodity.TwoWeeks:
                        JsonWipeFreeSpaceEvery = JsonSystemActionPeriodityTwoWeeks;
                        break;
                    case ActionPeriodity.Month:
                        JsonWipeFreeSpaceEvery = JsonSystemActionPeriodityMonth;
                        break;
                    case ActionPeriodity.ThreeMonths:
                        JsonWipeFreeSpaceEvery = JsonSystemActionPeriodityThreeMonths;
                        break;
                    case ActionPeriodity.SixMonths:
                        JsonWipeFreeSpaceEvery = JsonSystemActionPerioditySixMonths;
                        break;
                    // Undefined, and any value outside the enum, clears the stored string to null.
                    case ActionPeriodity.Undefined:
                    default:
                        JsonWipeFreeSpaceEvery = null;
                        break;
                }
            }
        }
        [JsonProperty(PropertyName = "freeUpMoreSystemDriveSpace")]
        public bool? FreeUpMoreSystemDriveSpace { get; set; }
        [JsonProperty(PropertyName = "freeUpMoreSystemDriveSpaceParamSize")]
        public int? FreeUpMoreSystemDriveSpaceParamSize { get; set; }
        [JsonProperty(PropertyName = "isWipeLocalHistoryIfSizeExceed")]
        public bool? IsWipeLocalHistoryIfSizeExceed { get; set; }
        [JsonProperty(PropertyName = "isWipeInternetHistoryIfSizeExceed")]
        public bool? IsWipeInternetHistoryIfSizeExceed { get; set; }
        [JsonProperty(PropertyName = "isWipeFreeSpaceEvery")]
        public bool? IsWipeFreeSpaceEvery { get; set; }
        [JsonProperty(PropertyName = "wipeLocalHistoryIfSizeExceed")]
        public int? WipeLocalHistoryIfSizeExceed { get; set; }
        [JsonProperty(PropertyName = "wipeInternetHistoryIfSizeExceed")]
        public int? WipeInternetHistoryIfSizeExceed { get; set; }
        [JsonProperty(PropertyName = "logsLocation")]
        public string LogsLocation { get; set; }

        /// <summary>
        /// Same two-way string mapping as WipeFreeSpaceEvery, backed by
        /// JsonDeleteLogFilesOlderThan.
        /// </summary>
        [JsonIgnore]
        public ActionPeriodity DeleteLogFilesOlderThan {
            get
            {
                switch (JsonDeleteLogFilesOlderThan)
                {
                    case JsonSystemActionPeriodityTwoWeeks:
                        return ActionPeriodity.TwoWeeks;
                    case JsonSystemActionPeriodityMonth:
                        return ActionPeriodity.Month;
                    case JsonSystemActionPeriodityThreeMonths:
                        return ActionPeriodity.ThreeMonths;
                    case JsonSystemActionPerioditySixMonths:
                        return ActionPeriodity.SixMonths;
                    default:
                        return ActionPeriodity.Undefined;
                }
            }
            set
            {
                switch (value)
                {
                    case ActionPeriodity.TwoWeeks:
                        JsonDeleteLogFilesOlderThan = JsonSystemActionPeriodityTwoWeeks;
                        break;
                    case ActionPeriodity.Month:
                        JsonDeleteLogFilesOlderThan = JsonSystemActionPeriodityMonth;
                        break;
                    case ActionPeriodity.ThreeMonths:
                        JsonDeleteLogFilesOlderThan = JsonSystemActionPeriodityThreeMonths;
                        break;
                    case ActionPeriodity.SixMonths:
                        JsonDeleteLogFilesOlderThan = JsonSystemActionPerioditySixMonths;
                        break;
                    case ActionPeriodity.Undefined:
                    default:
                        JsonDeleteLogFilesOlderThan = null;
                        break;
                }
            }
        }

        [JsonProperty(PropertyName = "isDeleteLogFilesOlderThan")]
        public bool? IsDeleteLogFilesOlderThan { get; set; }
        [JsonProperty(PropertyName = "enableAutoUpdate")]
        public bool? EnableAutoUpdate { get; set; }
        [JsonProperty(PropertyName = "toastNotificationsPath")]
        public string ToastNotificationsPath { get; set; }

        [JsonProperty(PropertyName = "autoUpdaterLocation")]
        public string AutoUpdaterLocation { get; set; }
        [JsonProperty(PropertyName = "writeLogFilesByDefault")]
        public bool? WriteLogFilesByDefault { get; set; }
        /// <summary>
        /// Per-category notification configuration; SetParent requires it to be non-null.
        /// </summary>
        [JsonProperty(PropertyName = "notifications")] 
        public NotificationTypes NotificationTypes { get; set; }
        [JsonProperty(PropertyName = "wipingSchemeNameShortcut")]
        public string WipingSchemeNameShortcut { get; set; }
        [JsonProperty(PropertyName = "verifyLastPassShortcut")]
        public Boolean? VerifyLastPassShortcut { get; set; }
        [JsonProperty(PropertyName = "wipeRestorePoints")]
        public Boolean? WipeRestorePoints { get; set; }

        /// <summary>
        /// These two flags are not serialized; nothing in this class reads or writes them.
        /// </summary>
        [JsonIgnore]
        public bool? IsSectionNotificationsDefaultedOnReceive { get; set; }
        [JsonIgnore]
        public bool? IsSectionLogFilesDefaultedOnReceive { get; set; }

        //=======================================================
        //  Default values
        //-------------------------------------------------------
        
        /// <summary>
        /// Default path of the Log directory.
        /// Equal to Documents/BCWipe logs
        /// </summary>
        [JsonIgnore]
        public static string UserLogPathDefault => Path.Combine(
            FileSystem.DirectoryInfoUserProfileDocuments.FullName,
            "BCWipe logs" );

        /// <summary>
        /// Resets user log file location settings
        /// </summary>
        public void DefaultSectionLogFiles()
        {
            // Resets only the log location, to the Documents-based default path.
            LogsLocation = UserLogPathDefault;
        }

        /// <summary>
        /// Reset user NotificationSettings section
        /// </summary>
        public void DefaultSectionNotifications()
        {
            // Replaces the whole notifications section, discarding any earlier triggers; every
            // subsection below is built from Model.ComputerState, so Model must be set.
            NotificationTypes = new NotificationTypes();

            //By default
            NotificationTypes.JunkFiles = new NotificationType();
            // Junk files get two triggers, a size trigger switched on and a free-space trigger
            // switched off, each created with the numbers shown.
            var defaultJunkFilesPercentCondition = new NotificationSetting(true, 2);
            var defaultJunkFilesFreeSpaceCondition = new NotificationSetting(false, 5);
            NotificationTypes.JunkFiles.AddTrigger(NotificationTriggerType.SizeExceeds, defaultJunkFilesPercentCondition );
            NotificationTypes.JunkFiles.AddTrigger(NotificationTriggerType.FreeSpaceSizeLessThan, defaultJunkFilesFreeSpaceCondition);

            NotificationTypes.BrowserHistory = new NotificationType();
            var defaultBrowserHistorySizeConditions = new NotificationSetting(false, 5);
            var defaultBrowserHistoryStopProcessConditions = new NotificationSetting(false);
            NotificationTypes.BrowserHistory.AddTrigger(NotificationTriggerType.SizeExceeds, defaultBrowserHistorySizeConditions);
            NotificationTypes.BrowserHistory.AddTrigger(NotificationTriggerType.StopProcessMonitor, defaultBrowserHistoryStopProcessConditions);
            // One browser setting, unchecked, is added for each element of the current user's
            // WipeInternetHistory task, keyed by the element id.
            foreach (TaskElement task in this.Model.ComputerState.CurrentUser.TaskSetUserHistory.GetTask(Task.TaskType.WipeInternetHistory).Elements)
            {
                var defaultBrowserHistoryCondition = new NotificationSetting
                {
                    CheckState = false
                };
                NotificationTypes.BrowserHistory.AddBrowserSetting(task.Id, defaultBrowserHistoryCondition);
            }

            NotificationTypes.DirtyFreeSpace = new NotificationType();
            foreach (Volume volume in Model.ComputerState.Volumes)
            {
                // Volumes without a mount point get no dirty-free-space trigger.
                if (volume.MountPoint == null)
                    continue;
                var defaultVolumeDirtyFreeSpaceCondition = new NotificationSetting
                {
                    CheckState = volume.IsSystem,
                    SizeGB = 5
                };
                // Triggers are keyed by volume path; only the system volume starts checked, each
                // with SizeGB 5.
                NotificationTypes.DirtyFreeSpace.AddTrigger(volume.Path, defaultVolumeDirtyFreeSpaceCondition);
            }

            NotificationTypes.PrivacyGuard = new NotificationType();
            var defaultPrivacyGuardSettings = new NotificationSetting(false);
            NotificationTypes.PrivacyGuard.AddTrigger(NotificationTriggerType.StateIsChanged, defaultPrivacyGuardSettings);

            // Drives may be null; VolumesOnSsd is assigned only when at least one SSD drive
            // exists, otherwise it stays as the fresh NotificationTypes left it.
            var volumesOnSsd = Model.ComputerState.Drives?.Where(drive => drive.IsSsd);
            if (volumesOnSsd != null && volumesOnSsd.Count() > 0)
            {
                // Each SSD disk gets its own NotificationType, identified by DiskNumber and given
                // a fresh trigger dictionary before its single wiped-data trigger is added.
                NotificationTypes.VolumesOnSsd = new List<NotificationType>();
                foreach (var disk in volumesOnSsd)
                {
                    var diskNotification = new NotificationType();
                    var triggerCondition = new NotificationSetting(false, 5);
                    diskNotification.DiskNumber = disk.DiskNumber;
                    diskNotification.InternalTriggers = new Dictionary<string, NotificationSetting>();
                    diskNotification.AddTrigger(NotificationTriggerType.WipedDataSizeExceeds, triggerCondition);
                    NotificationTypes.VolumesOnSsd .Add(diskNotification);
                }
            }
        }

        /// <summary>
        /// Resets the system-specific portion of AppSettings
        /// </summary>
        public void DefaultAppSettingsSystem()
        {
            // The scheme shortcut returns to null, while the two flags become false rather than
            // null.
            WipingSchemeNameShortcut = null;
            VerifyLastPassShortcut = false;
            WipeRestorePoints = false;
        }

        /// <summary>
        /// Resets the notifications and log files sections of the user-specific portion of AppSettings
        /// </summary>
        public void DefaultAppSettingsUser()
        {
            DefaultSectionNotifications();
            DefaultSectionLogFiles();
        }

        /// <summary>
        /// Pack into new AppSettings only system settings - portion
        /// </summary>
        /// <returns></returns>
        public AppSettings GetSystemAppSettings()
        {
            // A new instance carrying only the three system fields; Model, notifications and all
            // user values stay at their defaults.
            return new AppSettings
            {
                WipingSchemeNameShortcut = WipingSchemeNameShortcut,
                VerifyLastPassShortcut = VerifyLastPassShortcut,
                WipeRestorePoints = WipeRestorePoints,
            };
        }
        /// <summary>
        /// Pack into new AppSettings only user settings - portion
        /// </summary>
        /// <returns></returns>
        public AppSettings GetUserAppSettings()
        {
            // Clone copies the value fields and, through UpdateReferencePublicPropertiesFrom,
            // Model and a copy of NotificationTypes; the three system fields are not among the
            // copied values.
            var userAppSettings = Clone();

            // Nulling the system fields keeps the user portion free of system values even if
            // copying changes later.
            userAppSettings.WipingSchemeNameShortcut = null;
            userAppSettings.VerifyLastPassShortcut = null;
            userAppSettings.WipeRestorePoints = null;
            return userAppSettings;
        }


        //=======================================================
        //  Json api object abstract accessors
        //-------------------------------------------------------
        [JsonIgnore]
        public override string JsonEntityName => "appSettings";
        /// <summary>
        /// Model is shared by reference, while notifications are copied, not shared.
        /// </summary>
        public override void UpdateReferencePublicPropertiesFrom(AppSettings anotherObj)
        {
            Model = anotherObj.Model;
            // If only the source has notifications, a clone is taken; if both have them, the
            // existing object is updated in place; if the source has none, the current section is
            // kept.
            if (NotificationTypes == null && anotherObj.NotificationTypes != null)
                NotificationTypes = anotherObj.NotificationTypes.Clone();
            else if (NotificationTypes != null && anotherObj.NotificationTypes != null)
            {
                NotificationTypes.UpdateValuePublicPropertiesFrom(anotherObj.NotificationTypes);
                NotificationTypes.UpdateReferencePublicPropertiesFrom(anotherObj.NotificationTypes);
            }
        }

        /// <summary>
        /// Copies the user-portion scalar fields, including the raw period strings; the three
        /// system fields, Model, NotificationTypes and IsEmpty are not copied here.
        /// </summary>
        public override void UpdateValuePublicPropertiesFrom(AppSettings anotherObj)
        {
            AutoUpdaterLocation = anotherObj.AutoUpdaterLocation;
            JsonDeleteLogFilesOlderThan = anotherObj.JsonDeleteLogFilesOlderThan;
            EnableAutoUpdate = anotherObj.EnableAutoUpdate;
            FreeUpMoreSystemDriveSpace = anotherObj.FreeUpMoreSystemDriveSpace;
            FreeUpMoreSystemDriveSpaceParamSize = anotherObj.FreeUpMoreSystemDriveSpaceParamSize;
            IsDeleteLogFilesOlderThan = anotherObj.IsDeleteLogFilesOlderThan;
            IsWipeFreeSpaceEvery = anotherObj.IsWipeFreeSpaceEvery;
            IsWipeInternetHistoryIfSizeExceed = anotherObj.IsWipeInternetHistoryIfSizeExceed;
            IsWipeLocalHistoryIfSizeExceed = anotherObj.IsWipeLocalHistoryIfSizeExceed;
            WriteLogFilesByDefault = anotherObj.WriteLogFilesByDefault;
            LogsLocation = anotherObj.LogsLocation;
            ToastNotificationsPath = anotherObj.ToastNotificationsPath;
            JsonWipeFreeSpaceEvery = anotherObj.JsonWipeFreeSpaceEvery;
            WipeInternetHistoryIfSizeExceed = anotherObj.WipeInternetHistoryIfSizeExceed;
            WipeLocalHistoryIfSizeExceed = anotherObj.WipeLocalHistoryIfSizeExceed;
        }

        /// <summary>
        /// AppSettings carries no meta fields, so merging by UpdatedConcat copies nothing at this
        /// step.
        /// </summary>
        public override void UpdateMetaPublicPropertiesFrom(AppSettings anotherObj)
        {
        }

        /// <summary>
        /// Sets this object's parent, then makes this object the parent of its notifications
        /// section.
        /// </summary>
        public override void SetParent(JsonDalObject obj)
        {
            base.SetParent(obj);
            // Requires NotificationTypes to be non-null.
            NotificationTypes.SetParent(this);
        }
        //=======================================================
        //  AppSettings structure def
        public AppSettings()
        {
        }

        /// <summary>
        /// Undefined stands for a missing or unrecognised period string; the other members map
        /// one-to-one to the four JSON strings.
        /// </summary>
        public enum ActionPeriodity
        {
            Undefined = 0,
            TwoWeeks = 1,
            Month = 2,
            ThreeMonths = 3,
            SixMonths = 4
        }

    }
}
