/*
 * Describes one disk volume as read from and written to JSON: identity by Uuid, mount path, type,
 * flags, space figures and an estimated time. Nullable JSON fields come with non-null views:
 * IsSystem, IsOnSsd and IsInvalid treat null as false, and EstimatedTime treats null as zero.
 * String-coded fields such as type are mapped to enums. Path and MountPoint are uppercased on
 * every read, and GetDrive relies on this to match the volume to its drive among the parent
 * ComputerState's drives.
 */
using System;
using System.Linq;
using Jalsalio.UI.MVVM.Model;
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Newtonsoft.Json;
using Jalsalio.UI.Utils;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL
{
    public class Volume : BCWipeFamilyJsonDalObject<Volume>, IUniquelyIdentified
    {
        #region Constatns
        /// <summary>
        /// Strings used in the type JSON property; Type maps them to VolumeType.
        /// </summary>
        private const string JsonTypeFixed = "FIXED";
        private const string JsonTypeRemovable = "REMOVABLE";
        private const string JsonTypeRemote = "REMOTE";
        #endregion

        #region Private properties
        /// <summary>
        /// Raw path as assigned; the public Path getter returns it uppercased.
        /// </summary>
        private String _path { get; set; }
        #endregion

        #region DAL Public properties

        // Value

        [JsonProperty("estimatedTime")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public long? JsonEstimatedTime { get; set; }
        public const long ThresholdSizeDisabled = -1;

        [JsonProperty("type")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public String JsonType { get; set; }

        [JsonProperty("system")]
        public Boolean? System { get; set; }
        
        [JsonIgnore]
        public Boolean IsSystem
        {
            get
            {
                if (this.System == null)
                    return false;
                else return (Boolean)this.System;
            }
        }
        
        [JsonProperty("ssd")]
        public Boolean? Ssd { get; set; }

        [JsonIgnore]
        public Boolean IsOnSsd
        {
            get
            {
                if (Ssd == null)
                    return false;
                else
                    return (Boolean)Ssd;
            }
        }

        [JsonProperty("mountPoint")]
        public String Path
        {
            // Uppercased on each read, not on write: assigning "d:\" keeps "d:\" in the field, yet
            // Path returns "D:\".
            get => _path?.ToUpper();
            set => _path = value != null ? value : null;
        }

        [JsonIgnore]
        public String MountPoint
        {
            // Drops the last character of Path, so "D:\" gives "D:". The setter appends a
            // backslash, so setting MountPoint to "e:" stores "E:\".
            get => Path?.Substring(0, Path.Length - 1).ToUpper();  // Path: "D:\" => "D"
            set => Path = (value + "\\").ToUpper();
        }


        [JsonProperty("label")]
        public String Label { get; set; }

        [JsonProperty("used")]
        public long? UsedSpace { get; set; }
        
        [JsonProperty("localHistory")]
        public long? LocalHistory { get; set; }
        
        [JsonProperty("internetHistory")]
        public long? InternetHistory { get; set; }
        
        [JsonProperty("freeSpace")]
        public long? FreeSpace { get; set; }
        [JsonProperty("total")]
        public long? TotalSpace { get; set; }
        [JsonProperty("reservedFreeSpace")]
        public long? ReservedSpace { get; set; }

        [JsonProperty("thresholdPart")]
        public long? ThresholdPart { get; set; }
        [JsonProperty("thresholdSize")]
        public long? ThresholdSize { get; set; }

        [JsonProperty("invalid")]
        public Boolean? Invalid { get; set; }
        [JsonIgnore]
        public Boolean IsInvalid { get => Invalid ?? false; }

        // Calculated
        [JsonIgnore]
        public TimeSpan EstimatedTime
        {
            // Null reads as a zero TimeSpan; otherwise the stored milliseconds go through
            // DateTimeUtils.MillisecondsToTimeSpan.
            get => JsonEstimatedTime == null ? new TimeSpan() : DateTimeUtils.MillisecondsToTimeSpan((long)JsonEstimatedTime);
            set => JsonEstimatedTime = DateTimeUtils.TimeSpanToUnixTimeMs(value);
        }

        [JsonIgnore]
        public VolumeType Type
        {
            get
            {
                // Null or unknown strings read as VolumeType.Undefined.
                switch (JsonType)
                {
                    case JsonTypeFixed:
                        return VolumeType.Fixed;
                    case JsonTypeRemovable:
                        return VolumeType.Removable;
                    case JsonTypeRemote:
                        return VolumeType.Remote;
                    default:
                        return VolumeType.Undefined;
                }
            }
            set
            {
                switch (value)
                {
                    case VolumeType.Fixed:
                        JsonType = JsonTypeFixed;
                        break;
                    case VolumeType.Removable:
                        JsonType = JsonTypeRemovable;
                        break;
                    case VolumeType.Remote:
                        JsonType = JsonTypeRemote;
                        break;
                    default:
                        // Undefined and any other unmapped value store an empty string, which
                        // reads back as Undefined.
                        JsonType = string.Empty;
                        break;
                }
            }
        }

        [JsonProperty("uuid")]
        public string Uuid { get; set; } = string.Empty;

        // Meta
        [JsonIgnore]
        public Boolean? MetaIsSystemRestoreActive { get; set; }


        [JsonIgnore]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public string IdPropertyName { get; } = nameof(Uuid);

        #endregion

        [JsonIgnore]
        public override string JsonEntityName => "volume";

        public Volume() : base()
        {
        }

        public override void UpdateValuePublicPropertiesFrom(Volume v)
        {
            // Copies all sixteen JSON properties; MetaIsSystemRestoreActive is left to
            // UpdateMetaPublicPropertiesFrom. Path passes through the uppercasing getter, so the
            // copy holds an uppercased path.
            Uuid = v.Uuid;
            FreeSpace = v.FreeSpace;
            InternetHistory = v.InternetHistory;
            JsonEstimatedTime = v.JsonEstimatedTime;
            JsonType = v.JsonType;
            System = v.System;
            Label = v.Label;
            LocalHistory = v.LocalHistory;
            Path = v.Path;
            ReservedSpace = v.ReservedSpace;
            TotalSpace = v.TotalSpace;
            UsedSpace = v.UsedSpace;
            ThresholdPart = v.ThresholdPart;
            ThresholdSize = v.ThresholdSize;
            Ssd = v.Ssd;
            Invalid = v.Invalid;
        }

        public override void UpdateReferencePublicPropertiesFrom(Volume anotherObj) { }

        
        public override void UpdateMetaPublicPropertiesFrom(Volume anotherObj)
        {
            // Meta data is kept out of JSON and copied only here.
            MetaIsSystemRestoreActive = anotherObj.MetaIsSystemRestoreActive;
        }

        [Obsolete("Not obsolete. Overriding is system intended.")]
        public override Volume Clone()
        {
            return base.Clone();
        }

        /// <summary>
        /// Expects Parent to be a ComputerState. Returns the first drive that has a VolumeInfo
        /// whose MountPoint equals this volume's. Both sides are uppercased, so "c:\" and "C:\"
        /// match. A drive with null VolumeInfos is skipped, and the result is null when no drive
        /// matches.
        /// </summary>
        public Drive GetDrive() => (Parent as ComputerState).Drives.FirstOrDefault(drive =>
            drive.VolumeInfos?.Where(vi => vi.MountPoint == MountPoint)?.Count() > 0);
    }
}
