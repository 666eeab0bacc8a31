/*
 * Models one element of a task in JSON: an optional size, file count, estimated time, checked
 * flag, status and child lists of Files and RegKey objects. The typed wrappers EstimatedTime,
 * Checked and Status translate the raw JSON members. Children added through AddFiles, AddRegKey or
 * Add are stored as clones parented to this element, and SetParent re-parents children that
 * deserialization placed in the lists. UpdateValuePublicPropertiesFrom merges only non-null
 * values, with Id always copied. UpdateReferencePublicPropertiesFrom replaces both child lists
 * with clones of the source's children.
 */
namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Task
{
    using System.Diagnostics.CodeAnalysis;
    using System.Collections.Generic;
    using System.Linq;
    using Interfaces;
    using Utils;
    using MVVM.Model.DAL.Json;
    using Newtonsoft.Json;
    using System;

    public class TaskSubElement : BCWipeJsonDalObject<TaskSubElement>, ICollectionContaining
    {
        public const string IdDirectorySlacks = "directoryNodes";
        public const string IdFileSlacks = "fileSlacks";
        public const string IdFreeSpace = "space";

        /// <summary>
        /// Each new instance gets a distinct GUID-based id until JSON or
        /// UpdateValuePublicPropertiesFrom overwrites it.
        /// </summary>
        [JsonProperty(PropertyName = "subElementId")]
        [AllowNull]
        public string Id { get; set; } = $"TaskSubElement_{Guid.NewGuid().ToString()}";

        [JsonProperty(PropertyName = "displayName")]
        [AllowNull]
        public string DisplayName { get; set; }

        [JsonProperty(PropertyName = "size")]
        [SuppressMessage("Microsoft.Usage", "CA2227", Justification = "Is it planned to use this property outside the current class.")]
        public long? Size { get; set; }

        [JsonProperty(PropertyName = "filesCount")]
        [SuppressMessage("Microsoft.Usage", "CA2227", Justification = "Is it planned to use this property outside the current class.")]
        public int? FilesCount { get; set; }

        [JsonIgnore]
        [SuppressMessage("Microsoft.Usage", "CA2227", Justification = "Is it planned to use this property as Setter.")]
        public TimeSpan EstimatedTime
        {
            get
            {
                // A missing estimate reads as TimeSpan.MaxValue rather than zero. The setter
                // always stores a value, so it never restores the null state.
                return (JsonEstimatedTime.HasValue) ? JsonEstimatedTime.Value.MillisecondsToTimeSpan() : TimeSpan.MaxValue;
            }
            set
            {
                JsonEstimatedTime = value.TimeSpanToUnixTimeMs();
            }
        }

        [Obsolete("A low level JSON serialization code, should not be called directly")]
        [JsonProperty(PropertyName = "estimatedTime")]
        [AllowNull]
        public long? JsonEstimatedTime { get; set; }


        [Obsolete("A low level JSON serialization code, should not be called directly")]
        [JsonProperty(PropertyName = "checked")]
        [AllowNull]
        public string JsonChecked { get; set; }

        [JsonIgnore]
        [SuppressMessage("Microsoft.Usage", "CA2227", Justification = "Is it planned to use this property as Setter.")]
        public bool Checked
        {
            get
            {
                // True only for the exact string "on"; null, "off" or any other text reads false.
                // The setter writes only "on" or "off", never null.
                return JsonChecked == "on";
            }
            set
            {
                JsonChecked = value ? "on" : "off";
            }
        }

        [JsonProperty(PropertyName = "files")]
        [AllowNull]
        public IList<Files> Files { get; set; }

        /// <summary>
        /// The ICollectionContaining view covers Files only; RegKeys are not part of it.
        /// </summary>
        [JsonIgnore]
        public ICollection<BCWipeFamilyJsonDalObject> Collection
        {
            get
            {
                // A copy of Files rather than a view; it yields null when Files is null.
                return Files?.Cast<BCWipeFamilyJsonDalObject>().ToList();
            }
        }


        [JsonProperty(PropertyName = "regKeys")]
        [AllowNull]
        public IList<RegKey> RegKeys { get; set; }

        /// <summary>
        /// Public here, unlike in TaskState, so UpdateValuePublicPropertiesFrom can merge the raw
        /// string directly.
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        [AllowNull]
        [SuppressMessage("Microsoft.Usage", "CA2227", Justification = "Part of model that works with serializer.")]
        [SuppressMessage("Microsoft.Usage", "CA1720", Justification = "Part of model that works with serializer.")]
        public string JsonStatus { get; set; }

        [JsonIgnore]
        [SuppressMessage("Microsoft.Usage", "CA2227", Justification = "Service assumes property only deserializable but not serializable")]
        public TaskStatus Status
        {
            get
            {
                // Same mapping as TaskState.Status, built on its constants, so a raw value other
                // than STARTED or FINISHED reads as NoStatus.
                switch (JsonStatus)
                {
                    case TaskState.JsonStatusStarted:
                        return TaskStatus.Started;
                    case TaskState.JsonStatusFinished:
                        return TaskStatus.Finished;
                    default:
                        return TaskStatus.NoStatus;
                }
            }
            set
            {
                switch (value)
                {
                    case TaskStatus.Started:
                        JsonStatus = TaskState.JsonStatusStarted;
                        break;
                    case TaskStatus.Finished:
                        JsonStatus = TaskState.JsonStatusFinished;
                        break;
                    default:
                        JsonStatus = null;
                        break;
                }
            }
        }

        /// <summary>
        /// Nullable so the merge can tell a missing value from false.
        /// </summary>
        [JsonProperty(PropertyName = "known")]
        [AllowNull]
        public bool? Known { get; set; }

        [Obsolete("Service assumes property only deserializable but not serializable")]
        [JsonProperty(PropertyName = "percent")]
        [AllowNull]
        public int? Percent { get; set; }

        /// <summary>
        /// Both lists start null: HasFiles and HasRegKeys read false, and the Add methods create
        /// each list on first use.
        /// </summary>
        public TaskSubElement()
        {
            Files = null;
            RegKeys = null;
        }

        #region BCWipeJsonDalObject
        [JsonIgnore]
        public override string JsonEntityName
        {
            get
            {
                return "taskSubElement";
            }
        }

        public override void SetParent(JsonDalObject obj)
        {
            base.SetParent(obj);
            // Points children read from JSON back at this element; with null lists only this
            // element's own parent is set.
            if (Files != null) { foreach (Files file in Files) { file.SetParent(this); } }
            if (RegKeys != null) { foreach (RegKey regKey in RegKeys) { regKey.SetParent(this); } }
        }

        #region Update...From()
        /// <summary>
        /// Id is copied even when it is null; every other field is taken only when the source holds
        /// a value. For example, if Size is 100 and e.Size is null, Size stays 100, so a partial
        /// update carrying only status and percent leaves the rest intact.
        /// </summary>
        public override void UpdateValuePublicPropertiesFrom(TaskSubElement e)
        {
            Id = e.Id;
            if (e.DisplayName != null) { DisplayName = e.DisplayName; }
            if (e.FilesCount != null) { FilesCount = e.FilesCount; }
            if (e.JsonEstimatedTime != null) { JsonEstimatedTime = e.JsonEstimatedTime; }
            if (e.Size != null) { Size = e.Size; }
            if (e.JsonChecked != null) { JsonChecked = e.JsonChecked; }
            if (e.Percent != null) { Percent = e.Percent; }
            if (e.Known != null) { Known = e.Known; }
            if (e.JsonStatus != null) { JsonStatus = e.JsonStatus; }
        }

        /// <summary>
        /// Existing children are cleared first. A null source list leaves this list empty, or null
        /// if it was null. Each source child is cloned, and AddFiles or AddRegKey clones it again
        /// and parents that copy, so no child object is shared with subElement.
        /// </summary>
        public override void UpdateReferencePublicPropertiesFrom(TaskSubElement subElement)
        {
            if (Files != null) { Files.Clear(); }
            if (subElement.Files != null) { foreach (Files file in subElement.Files) { AddFiles(file.Clone()); } }
            if (RegKeys != null) { RegKeys.Clear(); }
            if (subElement.RegKeys != null) { foreach (RegKey regKey in subElement.RegKeys) { AddRegKey(regKey.Clone()); } }
        }
        #endregion
        #region MetaObject
        public override void UpdateMetaPublicPropertiesFrom(TaskSubElement anotherObj)
        {
        }
        #endregion

        #endregion

        #region AuxProperties
        /// <summary>
        /// False both for a null list and for an empty one.
        /// </summary>
        [JsonIgnore]
        public bool HasFiles
        {
            get
            {
                return Files != null && Files.Count > 0;
            }
        }

        [JsonIgnore]
        public bool HasRegKeys
        {
            get
            {
                return RegKeys != null && RegKeys.Count > 0;
            }
        }
        #endregion

        #region AuxMethods
        [SuppressMessage("Microsoft.Design", "CA1062", Justification = "It is intendent for parameter to be used only in generating new object")]
        public void AddFiles(Files files)
        {
            Files files_ = files.Clone();
            files_.SetParent(this);
            if (Files == null) { Files = new List<Files>(); }
            Files.Add(files_);
        }

        [SuppressMessage("Microsoft.Design", "CA1062", Justification = "It is intendent for parameter to be used only in generating new object")]
        public void Add(BCWipeFamilyJsonDalObject obj)
        {
            // Only Files instances are accepted; a RegKey, any other subtype, or null fails the
            // type test and throws ArgumentException.
            if (obj is Files)
            {
                AddFiles(obj as Files);
            }
            else
            {
                throw new ArgumentException("Argument is not castable to the Files class.", nameof(obj));
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062", Justification = "It is intendent for parameter to be used only in generating new object")]
        [SuppressMessage("Microsoft.Naming", "CA1716", Justification = "Is it planned to use this type in another language")]
        public void AddRegKey(RegKey regKey)
        {
            // Same clone, parent and lazy-create steps as AddFiles, applied to RegKeys.
            RegKey regKey_ = regKey.Clone();
            regKey_.SetParent(this);
            if (RegKeys == null) { RegKeys = new List<RegKey>(); }
            RegKeys.Add(regKey_);
        }
        #endregion
    }
}
