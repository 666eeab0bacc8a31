/*
 * Holds the application's persisted settings as a JSON object named "appSettings". Most of them
 * are nullable flags, sizes and paths that map one-to-one onto JSON properties. Two periodicity
 * settings are stored in JSON as fixed phrases. Code reads and writes them as
 * SystemActionPeriodity values through ignored wrapper properties, which translate in both
 * directions on every access. Of the base-class update methods, only the value update does work:
 * it copies another instance's settings into this one, and the reference and metadata updates are
 * empty.
 */
using Jalsalio.UI.BCWipeGUI.Model.DAL.Interfaces;
using Jalsalio.UI.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.Utils;
using Newtonsoft.Json;
using System;

namespace Jalsalio.UI.BCWipeGUI.Model.DAL
{
    [JsonObject] public class AppSettings : BCWipeJsonDalObject<AppSettings>
    {
        /// <summary>
        /// Undefined (0) stands for a missing or unrecognised phrase; each of the other four
        /// members pairs with exactly one phrase constant below.
        /// </summary>
        public enum SystemActionPeriodity
        {
            Undefined = 0,
            TwoWeeks = 1,
            Month = 2,
            ThreeMonths = 3,
            SixMonths = 4,
        }

        /// <summary>
        /// JSON phrases for the periodicity values. The switches compare against them exactly and
        /// case-sensitively, so "2 Weeks" or "2 weeks " would read back as Undefined.
        /// </summary>
        private const string JsonSystemActionPeriodityTwoWeeks = "2 weeks";
        private const string JsonSystemActionPeriodityMonth = "a month";
        private const string JsonSystemActionPeriodityThreeMonths = "3 months";
        private const string JsonSystemActionPerioditySixMonths = "6 months";

        /// <summary>
        /// A low level JSON serialization code, should not be called directly
        /// </summary>
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        [JsonProperty(PropertyName = "wipeFreeSpaceEvery")] public string JsonWipeFreeSpaceEvery { get; set; }

        /// <summary>
        /// A low level JSON serialization code, should not be called directly
        /// </summary>
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        [JsonProperty(PropertyName = "deleteLogFilesOlderThan")] public string JsonDeleteLogFilesOlderThan { get; set; }

        /// <summary>
        /// Nullable, so a setting absent from the JSON stays null instead of becoming 0; the bool?
        /// settings below behave the same way and stay null instead of false.
        /// </summary>
        [JsonProperty(PropertyName = "wipeLocalHistoryIfSizeExceed")]
        public int? WipeLocalHistoryIfSizeExceed { get; set; }

        [JsonProperty(PropertyName = "wipeInternetHistoryIfSizeExceed")]
        public int? WipeInternetHistoryIfSizeExceed { get; set; }

        #region Concatenating methods

        /// <summary>
        /// A read translates the stored phrase: "a month" gives Month, while null or any other text
        /// gives Undefined. A write stores the matching phrase, so SixMonths stores "6 months".
        /// Undefined, or any value outside the four named members, stores null, which reads back as
        /// Undefined.
        /// </summary>
        [JsonIgnore]
        public SystemActionPeriodity WipeFreeSpaceEvery
        {
            get
            {
                switch (JsonWipeFreeSpaceEvery)
                {
                    case JsonSystemActionPeriodityTwoWeeks:
                        return SystemActionPeriodity.TwoWeeks;
                    case JsonSystemActionPeriodityMonth:
                        return SystemActionPeriodity.Month;
                    case JsonSystemActionPeriodityThreeMonths:
                        return SystemActionPeriodity.ThreeMonths;
                    case JsonSystemActionPerioditySixMonths:
                        return SystemActionPeriodity.SixMonths;
                    default:
                        return SystemActionPeriodity.Undefined;
                }
            }
            set
            {
                switch (value)
                {
                    case SystemActionPeriodity.TwoWeeks:
                        JsonWipeFreeSpaceEvery = JsonSystemActionPeriodityTwoWeeks;
                        break;
                    case SystemActionPeriodity.Month:
                        JsonWipeFreeSpaceEvery = JsonSystemActionPeriodityMonth;
                        break;
                    case SystemActionPeriodity.ThreeMonths:
                        JsonWipeFreeSpaceEvery = JsonSystemActionPeriodityThreeMonths;
                        break;
                    case SystemActionPeriodity.SixMonths:
                        JsonWipeFreeSpaceEvery = JsonSystemActionPerioditySixMonths;
                        break;
                    default:
                        JsonWipeFreeSpaceEvery = null;
                        break;
                }
            }
        }

        #endregion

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

        [JsonProperty(PropertyName = "logsLocation")] public string LogsLocation { get; set; }

        /// <summary>
        /// Same translation as WipeFreeSpaceEvery, but over JsonDeleteLogFilesOlderThan. Both
        /// settings share the phrase constants, so editing a constant changes the stored format of
        /// both.
        /// </summary>
        [JsonIgnore]
        public SystemActionPeriodity
            DeleteLogFilesOlderThan
        {
            get
            {
                switch (JsonDeleteLogFilesOlderThan)
                {
                    case JsonSystemActionPeriodityTwoWeeks:
                        return SystemActionPeriodity.TwoWeeks;
                    case JsonSystemActionPeriodityMonth:
                        return SystemActionPeriodity.Month;
                    case JsonSystemActionPeriodityThreeMonths:
                        return SystemActionPeriodity.ThreeMonths;
                    case JsonSystemActionPerioditySixMonths:
                        return SystemActionPeriodity.SixMonths;
                    default:
                        return SystemActionPeriodity.Undefined;
                }
            }
            set
            {
                switch (value)
                {
                    case SystemActionPeriodity.TwoWeeks:
                        JsonDeleteLogFilesOlderThan = JsonSystemActionPeriodityTwoWeeks;
                        break;
                    case SystemActionPeriodity.Month:
                        JsonDeleteLogFilesOlderThan = JsonSystemActionPeriodityMonth;
                        break;
                    case SystemActionPeriodity.ThreeMonths:
                        JsonDeleteLogFilesOlderThan = JsonSystemActionPeriodityThreeMonths;
                        break;
                    case SystemActionPeriodity.SixMonths:
                        JsonDeleteLogFilesOlderThan = JsonSystemActionPerioditySixMonths;
                        break;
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

        [JsonProperty(PropertyName = "autoUpdaterLocation")] public string AutoUpdaterLocation { get; set; }

        [JsonProperty(PropertyName = "writeLogFilesByDefault")]
        public bool? WriteLogFilesByDefault { get; set; }


        #region Implementation of IBCWipeJsonDALObject

        /// <summary>
        /// Marked JsonIgnore so the entity name is reported to the base class but never written as
        /// a property of the object itself.
        /// </summary>
        [JsonIgnore]
        public override string JsonEntityName => "appSettings";


        /// <summary>
        /// Empty because AppSettings has no nested objects or lists to merge.
        /// </summary>
        public override void UpdateReferencePublicPropertiesFrom(AppSettings anotherObj)
        {
        }

        /// <summary>
        /// Copies every JSON-mapped property from anotherObj. It takes the raw periodicity strings
        /// rather than the enum wrappers, so an unrecognised phrase is carried over unchanged
        /// instead of collapsing through Undefined to null. A new persisted property needs its own
        /// line here, or updates will not carry it.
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
            LogsLocation = anotherObj.LogsLocation;
            ToastNotificationsPath = anotherObj.ToastNotificationsPath;
            JsonWipeFreeSpaceEvery = anotherObj.JsonWipeFreeSpaceEvery;
            WipeInternetHistoryIfSizeExceed = anotherObj.WipeInternetHistoryIfSizeExceed;
            WipeLocalHistoryIfSizeExceed = anotherObj.WipeLocalHistoryIfSizeExceed;
            WriteLogFilesByDefault = anotherObj.WriteLogFilesByDefault;
        }

        /// <summary>
        /// Empty because the class declares no metadata properties.
        /// </summary>
        public override void UpdateMetaPublicPropertiesFrom(AppSettings anotherObj)
        {
        }
        #endregion
    }
}
