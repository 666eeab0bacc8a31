/*
 * Holds one JSON entity, named "reservedSpace", that targets volumes either by index or by a
 * drive-letter mount point such as "C:", and carries an IsActive flag. Index -1 means all volumes.
 * The index and mount-point setters each clear the other backing value, so at most one target is
 * set at a time. A merge from another instance copies IsActive and whichever target that instance
 * has, preferring the index. An index from 0 up can be turned into "X:" or "X:\" strings through
 * GetVolumeLetter.
 */
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Interfaces;
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Jalsalio.UI.Windows;
using Jalsalio.UI.Windows.Diagnostics;
using Newtonsoft.Json;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL
{
    public class CheckSystemRestore : BCWipeFamilyJsonDalObject<CheckSystemRestore>
    {
        /// <summary>
        /// Sentinel for "all volumes". The VolumeIndex setter accepts it, but GetVolumeLetter
        /// rejects it.
        /// </summary>
        public const sbyte VolumeIndexAll = -1;
        /// <summary>
        /// Inclusive upper bound, checked by both the VolumeIndex setter and GetVolumeLetter.
        /// </summary>
        public const sbyte VolumeIndexMax = 26;

        /// <summary>
        /// Backing store for the serialized "path". The setter uppercases it, so "c:" is stored as
        /// "C:".
        /// </summary>
        private string _internalVolumeMountPoint;
        [JsonProperty(PropertyName = "path")]
        [Obsolete("A low level JSON serialization code. Should not be called directly, use derivative VolumeMountPoint { get; } instead")]
        public string InternalVolumeMountPoint
        {
            get
            {
                return _internalVolumeMountPoint?.ToUpper();
            }
            set
            {
                _internalVolumeMountPoint = (value != null) ? value.ToUpper() : null;
            }
        }

        [JsonProperty(PropertyName ="drive")]
        [Obsolete("A low level JSON serialization code. Should not be called directly, use derivative VolumeIndex { get; } instead")]
        public sbyte? InternalVolumeIndex { get; set; }

        [JsonProperty(PropertyName = "isActive")]
        public bool? IsActive { get; set; }

        [JsonIgnore]
        public sbyte? VolumeIndex
        {
            get { return InternalVolumeIndex; }
            set
            {
                // A null index clears both targets, which leaves the object in the state that
                // IsForAllVolumes reports as all volumes.
                if (!value.HasValue)
                {
                    InternalVolumeMountPoint = null;
                    InternalVolumeIndex = null;
                    return;
                }
                // Accepts -1 through 26 inclusive. Anything else throws before either backing
                // field is touched.
                if (value < VolumeIndexAll || value > VolumeIndexMax)
                {
                    throw new ArgumentException(string.Format("Invalid value: {0}..{1} expected.", VolumeIndexAll, VolumeIndexMax), "VolumeIndex");
                }
                // Dropping the mount point keeps the index as the only target.
                InternalVolumeMountPoint = null;
                InternalVolumeIndex = value;
            }
        }

        [JsonIgnore]
        public string VolumeMountPoint
        {
            get
            {
                if (InternalVolumeMountPoint == null)
                    return null;
                
                return InternalVolumeMountPoint.ToUpper();
            }
            set
            {
                // Only a letter followed by a colon passes. "c:" is stored as "C:", while "C:\"
                // and "CC" fail the length or letter checks.
                if (value.Length != 2 || !value.EndsWith(":") || !char.IsLetter(value[0]))
                {
                    throw new ArgumentException("Invalid value: volume mount point expected (i.e. 'C:').", "VolumeMountPoint");
                }
                InternalVolumeIndex = null;
                InternalVolumeMountPoint = value.ToUpper();
            }
        }

        [JsonIgnore]
        public bool IsForAllVolumes
        {
            get
            {
                // && binds tighter than ||. The result is true for index -1, or when neither an
                // index nor a mount point is set.
                return InternalVolumeIndex == VolumeIndexAll || InternalVolumeIndex == null && VolumeMountPoint == null;
            }
        }

        public void SetForAllVolumes()
        {
            VolumeIndex = VolumeIndexAll;
        }

        private string GetVolumeLetter()
        {
            // Only 0..26 convert to a letter. Both a null index and -1 (all volumes) throw
            // InvalidOperationException.
            if (!VolumeIndex.HasValue || VolumeIndex < 0x00 || VolumeIndex > VolumeIndexMax)
                throw new InvalidOperationException("Volume index is invalid");

            // The letter is an offset from 'a'. For example, index 2 gives 'c', which is returned
            // as "C".
            char volume = 'a';
            volume += (char)VolumeIndex;

            return String.Format("{0}", volume).ToUpper();
        }

        public string GetVolumeMountPointByIndex()
        {
            // Index 2 yields "C:".
            return GetVolumeLetter() + ":";
        }

        public string GetVolumePathByIndex()
        {
            // Index 2 yields "C:\".
            return GetVolumeLetter() + @":\";
        }

        public CheckSystemRestore()
        {
        }

        public CheckSystemRestore(string mountPoint)
        {
            // Goes through the validating setter, so a malformed mount point makes the constructor
            // throw ArgumentException.
            VolumeMountPoint = mountPoint;
        }

        [JsonIgnore]
        [SuppressMessage("Usage", "CA2214:Do not call overridable methods in constructors", Justification = "<Pending>")]
        public override string JsonEntityName
        {
            get
            {
                return "reservedSpace";
            }
        }

        public override void UpdateReferencePublicPropertiesFrom(CheckSystemRestore anotherObj)
        {
            // Reads nothing from anotherObj. It only re-applies this object's current parent.
            SetParent(Parent);
        }

        public override void UpdateValuePublicPropertiesFrom(CheckSystemRestore anotherObj)
        {
            IsActive = anotherObj.IsActive;
            // The index wins when the other object has both. If the other has neither, this
            // object's target stays unchanged.
            if (anotherObj.InternalVolumeIndex != null)
            {
                InternalVolumeMountPoint = null;
                InternalVolumeIndex = anotherObj.InternalVolumeIndex;
            }
            else if (anotherObj.InternalVolumeMountPoint != null)
            {
                InternalVolumeIndex = null;
                InternalVolumeMountPoint = anotherObj.InternalVolumeMountPoint;
            }
        }

        public override void UpdateMetaPublicPropertiesFrom(CheckSystemRestore anotherObj)
        {
        }
    }
}
