/*
 * Holds one sub-element of a task as a JSON object: identity, display name, size, file count,
 * estimated time, check flag, status, and optional lists of Files and RegKey children. Raw wire
 * strings and numbers sit behind typed properties. Children added through AddFiles or AddRegKey
 * are stored as clones whose parent is set to this element. The Update methods merge another
 * instance: scalar fields only where the source has a value, and child lists by replacement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Interfaces;
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Jalsalio.UI.Utils;
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks
{
    public class TaskSubElement : BCWipeFamilyJsonDalObject<TaskSubElement>, ICollectionContaining
    {
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        [JsonProperty(PropertyName = "estimatedTime")]
        public long? JsonEstimatedTime { get; set; }

        [Obsolete("A low level JSON serialization code, should not be called directly")]
        [JsonProperty(PropertyName = "checked")]
        public string JsonChecked { get; set; }

        /// <summary>
        /// Each new instance gets a distinct id from a fresh GUID, until deserialization or
        /// UpdateValuePublicPropertiesFrom overwrites it.
        /// </summary>
        [JsonProperty(PropertyName = "subElementId")]
        public string Id { get; set; } = "TaskSubElement_" + Guid.NewGuid();

        public const string IdDirectorySlacks = "directoryNodes";
        public const string IdFileSlacks = "fileSlacks";
        public const string IdFreeSpace = "space";


        [JsonProperty(PropertyName = "displayName")]
        public string DisplayName
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "size")]
        public long? Size { get; set; } = null;

        [JsonProperty(PropertyName = "filesCount")]
        public int? FilesCount { get; set; } = null;


        /// <summary>
        /// A missing value reads as TimeSpan.MaxValue. The setter always stores a millisecond
        /// count, so it never restores null.
        /// </summary>
        [JsonIgnore]
        public TimeSpan EstimatedTime
        {
            get
            {
                if (JsonEstimatedTime == null)
                {
                    return TimeSpan.MaxValue;
                }
                return DateTimeUtils.MillisecondsToTimeSpan((long) JsonEstimatedTime);
            }
            set
            {
                JsonEstimatedTime = DateTimeUtils.TimeSpanToUnixTimeMs(value);
            }
        }
        
        /// <summary>
        /// Only the exact string on is true; null, off or anything else is false. Setting always
        /// writes on or off.
        /// </summary>
        [JsonIgnore]
        public bool Checked
        {
            get
            {
                return JsonChecked == "on";
            }
            set
            {
                JsonChecked = value ? "on" : "off";
            }
        }


        [JsonProperty(PropertyName = "files")]
        public IList<Files> Files
        {
            get;
            set;
        }

        /// <summary>
        /// Returns a snapshot of the Files list typed as the base type; null when there are no
        /// Files.
        /// </summary>
        [JsonIgnore]
        public System.Collections.Generic.ICollection<BCWipeFamilyJsonDalObject> Collection
        {
            get
            {
                // Builds a new list on each call, so adding to the result does not change Files;
                // use Add for that.
                return Files?.Cast<BCWipeFamilyJsonDalObject>().ToList();
            }
        }


        [JsonProperty(PropertyName = "regKeys")]
        public IList<RegKey> RegKeys
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "status")]
        public string JsonStatus
        {
            get;
            set;
        }

        /// <summary>
        /// Uses the same mapping as TaskState.Status: only STARTED and FINISHED are recognised, and
        /// NoStatus is stored as null.
        /// </summary>
        [JsonIgnore]
        public TaskStatus Status
        {
            get
            {
                switch (JsonStatus)
                {
                    case "STARTED":
                        return TaskStatus.Started;
                    case "FINISHED":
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
                        JsonStatus = "STARTED";
                        break;
                    case TaskStatus.Finished:
                        JsonStatus = "FINISHED";
                        break;
                    default:
                        JsonStatus = null;
                        break;
                }
            }
        }

        [JsonProperty(PropertyName = "known")]
        public bool? Known
        {
            get;
            set;
        }


        [JsonProperty(PropertyName = "percent")]
        [Obsolete("Service assumes property only deserializable but not serializable")]
        public int? Percent { get; set; }

        [JsonIgnore]
        public override string JsonEntityName => "taskSubElement";

        /// <summary>
        /// Both child lists start as null and are created on the first add.
        /// </summary>
        public TaskSubElement()
        {
            Files = null;
            RegKeys = null;
        }

        /// <summary>
        /// Sets this element's parent, then points every Files and RegKey child it already holds at
        /// this element. Lists that were assigned directly, such as by deserialization, need this
        /// step.
        /// </summary>
        public override void SetParent(JsonDalObject obj)
        {
            base.SetParent(obj);
            if (Files != null)
            {
                foreach (Files f in Files)
                    f.SetParent(this);
            }

            if (RegKeys != null)
            {
                foreach (RegKey r in RegKeys)
                    r.SetParent(this);
            }

        }

        /// <summary>
        /// Id is always taken from the source. Every other field is copied only when the source
        /// value is non-null, so a partial update keeps existing data. For example, a source with
        /// Size null leaves a current Size of 10 unchanged.
        /// </summary>
        public override void UpdateValuePublicPropertiesFrom(TaskSubElement e)
        {
            Id = e.Id;
            if (e.DisplayName != null)
                DisplayName = e.DisplayName;
            if (e.FilesCount != null)
                FilesCount = e.FilesCount;
            if (e.JsonEstimatedTime != null)
                JsonEstimatedTime = e.JsonEstimatedTime;
            if (e.Size != null)
                Size = e.Size;
            if (e.JsonChecked != null)
                JsonChecked = e.JsonChecked;
            if (e.Percent != null)
                Percent = e.Percent;
            if (e.Known != null)
                Known = e.Known;
            if (e.JsonStatus != null)
                JsonStatus = e.JsonStatus;
        }
        /// <summary>
        /// Replaces the children rather than merging them. Existing lists are cleared and refilled
        /// with clones of the source's children, so nothing is shared. If the source list is null,
        /// an existing list here is left empty but not set to null.
        /// </summary>
        public override void UpdateReferencePublicPropertiesFrom(TaskSubElement subElement)
        {
            if (Files != null)
            {
                Files.Clear();
            }
            if (subElement.Files != null)
            {
                foreach (Files f in subElement.Files)
                {
                    AddFiles(f.Clone());
                }
            }

            if (RegKeys != null)
            {
                RegKeys.Clear();
            }
            if (subElement.RegKeys != null)
            {
                foreach (RegKey r in subElement.RegKeys)
                {
                    AddRegKey(r.Clone());
                }
            }


        }

        public override void UpdateMetaPublicPropertiesFrom(TaskSubElement anotherObj)
        {

        }

        [JsonIgnore]
        public bool HasFiles => Files != null && Files.Count > 0;

        [JsonIgnore]
        public bool HasRegKeys => RegKeys != null && RegKeys.Count > 0;


        /// <summary>
        /// Stores a clone of the argument with its parent set to this element, so the caller's
        /// object stays detached. The list is created on first use.
        /// </summary>
        public void AddFiles(Files files)
        {
            Files f = files.Clone();
            f.SetParent(this);
            if (Files == null)
                Files = new List<Files>();
            Files.Add(f);
        }

        /// <summary>
        /// Entry point for generic collection code. Only Files instances are accepted; any other
        /// object, including null, throws ArgumentException.
        /// </summary>
        public void Add(BCWipeFamilyJsonDalObject obj)
        {
            Files files;
            if ((files = (obj as Files)) != null)
            {
                AddFiles(files);
            }
            else
                throw new ArgumentException("Argument is not castable to the Files class.", nameof(obj));
        }

        /// <summary>
        /// Follows the same cloning and parent rules as AddFiles, for RegKey children.
        /// </summary>
        public void AddRegKey(RegKey regKey)
        {
            RegKey r = regKey.Clone();
            r.SetParent(this);
            if (RegKeys == null)
                RegKeys = new List<RegKey>();
            RegKeys.Add(r);
        }
    }
}
