/*
 * Models a physical disk as a JSON "drive" entity: model, SSD flag, size, disk number, and the
 * VolumeInfo entries it holds. A value merge copies the four scalar fields, including nulls. A
 * reference merge combines the volume lists through UpdatedConcat with no match predicate.
 * GetVolumeInfo finds a volume on the disk by its mount point string.
 */
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL
{
    public class Drive : BCWipeFamilyJsonDalObject<Drive>
    {

        [JsonProperty(PropertyName = "volumes")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public IList<VolumeInfo> InternalVolumes { get; set; }

        [JsonProperty(PropertyName = "model")]
        public string Model { get; set; }

        /// <summary>
        /// Nullable so that an absent JSON field can be told apart from false.
        /// </summary>
        [JsonProperty(PropertyName = "ssd")]
        public bool?    Ssd { get; set; }

        [JsonProperty(PropertyName = "size")]
        public long?    Size { get; set; }

        [JsonProperty(PropertyName = "diskNumber")]
        public int?     DiskNumber { get; set; }

        [JsonIgnore]
        public IList<VolumeInfo> VolumeInfos
        {
            get => InternalVolumes;
        }

        [JsonIgnore]
        public bool IsSsd
        {
            // A missing SSD flag counts as not SSD.
            get => Ssd ?? false;
        }

        [JsonIgnore]
        [SuppressMessage("Usage", "CA2214:Do not call overridable methods in constructors", Justification = "<Pending>")]
        public override string JsonEntityName
        {
            get
            {
                return "drive";
            }
        }

        public override void UpdateValuePublicPropertiesFrom(Drive drive)
        {
            Ssd             = drive.Ssd;
            this.Model      = drive.Model;
            Size            = drive.Size;
            DiskNumber      = drive.DiskNumber;
        }

        public override void UpdateReferencePublicPropertiesFrom(Drive anotherObj)
        {
            // Makes sure UpdatedConcat receives a non-null first list.
            if (InternalVolumes == null)
            {
                InternalVolumes = new List<VolumeInfo>();
            }
            InternalVolumes = BCWipeFamilyJsonDalObject<VolumeInfo>.UpdatedConcat(InternalVolumes, anotherObj.InternalVolumes, null);
        }

        public override void UpdateMetaPublicPropertiesFrom(Drive anotherObj)
        {
        }

        public VolumeInfo GetVolumeInfo(string mountPoint)
        {
            // Requires non-null VolumeInfos. Entries without a mount point are skipped, and the
            // comparison is exact and case-sensitive.
            foreach (VolumeInfo vi in VolumeInfos)
            {
                if (vi.MountPoint != null && vi.MountPoint == mountPoint)
                    return vi;
            }
            
            return null;
        }
    }
}
