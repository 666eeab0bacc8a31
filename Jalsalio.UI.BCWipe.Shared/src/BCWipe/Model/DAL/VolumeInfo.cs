/*
 * Records one volume's name, size, wiped amount and mount path within a drive, serialized as
 * volumeInfo. Two instances are equal when their uppercased paths match, and MountPoint is Path
 * minus its final character.
 */
using System;
using Jalsalio.UI.MVVM.Model;
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Newtonsoft.Json;
using Jalsalio.UI.Utils;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL
{
    public class VolumeInfo : BCWipeFamilyJsonDalObject<VolumeInfo>
    {
        private String _path { get; set; }

        #region DAL Public properties

        [JsonProperty("name")]
        public String Name { get; set; }
     
        [JsonProperty("size")]
        public long? Size { get; set; }

        [JsonProperty("wipedData")]
        public long? WipedData { get; set; }

        [JsonProperty("invalid")]
        public bool? Invalid { get; set; }

        [JsonProperty("mountPoint")]
        public String Path
        {
            // Uppercased on read, so "d:\" and "D:\" compare equal both in Equal and in
            // Volume.GetDrive.
            get => _path?.ToUpper();
            set => _path = value != null ? value : null;
        }

        [JsonIgnore]
        public String MountPoint
        {
            get => Path?.Substring(0, Path.Length - 1).ToUpper();  // Path: "D:\" => "D"
            set => Path = (value + "\\").ToUpper();
        }
        
        #endregion

        [JsonIgnore]
        public override string JsonEntityName => "volumeInfo";

        public VolumeInfo() : base()
        { }

        public override void UpdateValuePublicPropertiesFrom(VolumeInfo vd)
        {
            // Copies four properties; Path goes through the getter, so the copy holds it
            // uppercased.
            Name = vd.Name;
            Path = vd.Path;
            Size = vd.Size;          
            WipedData = vd.WipedData;
        }

        public override void UpdateReferencePublicPropertiesFrom(VolumeInfo anotherObj)
        {
        }
        
        public override void UpdateMetaPublicPropertiesFrom(VolumeInfo anotherObj)
        {
        }

        /// <summary>
        /// Only the paths are compared: two entries with different names or sizes but the same path
        /// count as equal.
        /// </summary>
        public override bool Equal(VolumeInfo vd1, VolumeInfo vd2) => vd1.Path == vd2.Path;
    }
}
