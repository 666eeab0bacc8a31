/*
 * Models one disk volume as it appears in JSON. Raw JSON-typed properties (strings, nullable
 * numbers, milliseconds) sit beside typed wrappers: EstimatedTime converts milliseconds to a
 * TimeSpan, Type maps fixed strings to VolumeType, and DisplayName joins the label and mount
 * point. UpdateValuePublicPropertiesFrom copies every serialized field from another volume. The
 * reference and meta updates do nothing, since a volume has no child objects.
 */
using System;
using Jalsalio.UI.MVVM.Model;
using Jalsalio.UI.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.Utils;
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipeGUI.Model.DAL
{
    /// <summary>
    /// A volume is identified by its Uuid string, which starts empty.
    /// </summary>
    public class Volume : BCWipeJsonDalObject<Volume>, IUniquelyIdentified
    {
        [JsonProperty(PropertyName = "uuid")]
        public string Uuid { get; set; } = string.Empty;

        [JsonIgnore]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public string IdPropertyName { get; } = "Uuid";

        public Volume() { }

        /// <summary>
        /// The raw estimate in milliseconds. Null means the JSON carried no estimate.
        /// </summary>
        [JsonProperty(PropertyName = "estimatedTime")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public long? JsonEstimatedTime { get; set; }

        [JsonIgnore]
        public TimeSpan EstimatedTime
        {
            get
            {
                // A missing estimate reads as a zero TimeSpan, so a caller cannot tell it apart
                // from a real zero. Setting the property always stores a number, so the value
                // cannot go back to null through this wrapper.
                if (JsonEstimatedTime.HasValue) return DateTimeUtils.MillisecondsToTimeSpan(JsonEstimatedTime.Value);
                else return new TimeSpan();
            }
            set => JsonEstimatedTime = DateTimeUtils.TimeSpanToUnixTimeMs(value);
        }

        [JsonProperty(PropertyName = "type")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public string JsonType { get; set; }

        private const string JsonTypeFixed = "FIXED";
        private const string JsonTypeRemovable = "REMOVABLE";
        private const string JsonTypeRemote = "REMOTE";

        [JsonIgnore]
        public VolumeType Type
        {
            get
            {
                // Matching is exact and case-sensitive. Null, lowercase or unknown strings all
                // read as VolumeType.Undefined.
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
                    // Undefined and any other unmapped value are stored as an empty string, which
                    // reads back as Undefined, so the round trip holds.
                    default:
                        JsonType = string.Empty;
                        break;
                }
            }
        }

        /// <summary>
        /// The flags and sizes are nullable, so null means the field was absent from the JSON
        /// rather than false or zero.
        /// </summary>
        [JsonProperty(PropertyName = "system")]
        public bool? System { get; set; }

        [JsonProperty(PropertyName = "ssd")]
        public bool? Ssd { get; set; }

        [JsonProperty(PropertyName = "mountPoint")]
        public string MountPoint { get; set; }

        [JsonProperty(PropertyName = "label")]
        public string Label { get; set; }

        [JsonIgnore]
        public string DisplayName
        {
            get
            {
                // With Label "Data" and MountPoint "D:", this gives "Data (D:)". A null or empty
                // label gives just the mount point, which may itself be null.
                if (!string.IsNullOrEmpty(Label))
                    return Label + " (" + MountPoint + ")";
                else return MountPoint;
            }
        }

        [JsonProperty(PropertyName = "used")]
        public long? UsedSpace { get; set; }

        [JsonProperty(PropertyName = "localHistory")]
        public long? LocalHistory { get; set; }

        [JsonProperty(PropertyName = "internetHistory")]
        public long? InternetHistory { get; set; }

        [JsonProperty(PropertyName = "freeSpace")]
        public long? FreeSpace { get; set; }

        [JsonProperty(PropertyName = "total")]
        public long? TotalSpace { get; set; }

        [JsonProperty(PropertyName = "reservedFreeSpace")]
        public long? ReservedSpace { get; set; }

        [JsonProperty(PropertyName = "thresholdPart")]
        public long? ThresholdPart { get; set; }

        [JsonProperty(PropertyName = "thresholdSize")]
        public long? ThresholdSize { get; set; }

        /// <summary>
        /// A sentinel value for ThresholdSize. Nothing in this class compares against it.
        /// </summary>
        public const long ThresholdSizeDisabled = -1;

        [JsonIgnore]
        public override string JsonEntityName => "volume";

        /// <summary>
        /// Copies every serialized field, including Uuid, so this object takes on the source
        /// volume's identity as well as its data.
        /// </summary>
        public override void UpdateValuePublicPropertiesFrom(Volume v)
        {
            Uuid = v.Uuid;
            FreeSpace = v.FreeSpace;
            InternetHistory = v.InternetHistory;
            JsonEstimatedTime = v.JsonEstimatedTime;
            JsonType = v.JsonType;
            System = v.System;
            Label = v.Label;
            LocalHistory = v.LocalHistory;
            MountPoint = v.MountPoint;
            ReservedSpace = v.ReservedSpace;
            TotalSpace = v.TotalSpace;
            UsedSpace = v.UsedSpace;
            ThresholdPart = v.ThresholdPart;
            ThresholdSize = v.ThresholdSize;
            Ssd = v.Ssd;
        }

        /// <summary>
        /// A volume has no child objects, so there are no references to merge.
        /// </summary>
        public override void UpdateReferencePublicPropertiesFrom(Volume anotherObj)
        {
        }

        public override void UpdateMetaPublicPropertiesFrom(Volume anotherObj) { }

        [Obsolete("Not obsolete. Overriding is system intended.")]
        public override Volume Clone() => base.Clone();
    }
}
