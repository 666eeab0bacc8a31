namespace Jalsalio.UI.BCWipeGUI.Model.DAL.Task
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Newtonsoft.Json;

    using Jalsalio.UI.BCWipeGUI.Model.DAL.Interfaces;
    using Jalsalio.UI.Shared.BCWipe.Model.DAL;
    using Jalsalio.UI.Utils;

    /// <summary>
    /// Task sub element DAL. 
    /// One sub element per file.
    /// </summary>
    /// <remarks>source files, file slacks, reg keys .eg.</remarks>
    public class TaskSubElement :
        BCWipeJsonDalObject<TaskSubElement>,
        ICollectionContaining
    {
        /// <summary>
        /// Directory slacks id
        /// </summary>
        public const string IdDirectorySlacks = "directoryNodes";

        /// <summary>
        /// File slacks id
        /// </summary>
        public const string IdFileSlacks = "fileSlacks";

        /// <summary>
        /// Free space wiping id
        /// </summary>
        public const string IdFreeSpace = "space";

        /// <summary>
        /// Gets or sets the estimated time
        /// </summary>
        [JsonProperty(PropertyName = "estimatedTime")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public long? JsonEstimatedTime { get; set; }

        /// <summary>
        /// Gets or sets the checked flag
        /// </summary>
        [JsonProperty(PropertyName = "checked")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public string JsonChecked { get; set; }
        
        /// <summary>
        /// Gets or sets the display name
        /// </summary>
        [JsonProperty(PropertyName = "displayName")]
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the size
        /// </summary>
        [JsonProperty(PropertyName = "size")]
        public long? Size { get; set; }        

        /// <summary>
        /// Gets or sets the file count
        /// </summary>
        [JsonProperty(PropertyName = "filesCount")]
        public int? FilesCount { get; set; }

        /// <summary>
        /// Gets or sets the estimated total wipe time
        /// </summary>
        [JsonIgnore]
        public TimeSpan EstimatedTime
        {
            // A missing estimate reads as TimeSpan.MaxValue, so callers must test for that value
            // before doing arithmetic with it.
            get { return this.JsonEstimatedTime == null ? TimeSpan.MaxValue : DateTimeUtils.MillisecondsToTimeSpan((long)this.JsonEstimatedTime); }            
            // Assigning TimeSpan.MaxValue stores a number instead of null, so a missing estimate
            // does not survive a read and write back.
            set { this.JsonEstimatedTime = DateTimeUtils.TimeSpanToUnixTimeMs(value); }
        }

        /// <summary>
        /// Gets or sets the checked state as a boolean value
        /// </summary>
        [JsonIgnore]
        public bool Checked
        {
            // Only the exact string "on" counts as checked; null, "off" or any other value reads
            // as false.
            get { return this.JsonChecked == "on"; }
            set { this.JsonChecked = value ? "on" : "off"; }
        }

        /// <summary>
        /// Gets or sets the list of files in this element
        /// </summary>
        [JsonProperty(PropertyName = "files")]
        public IList<Files> Files { get; set; }

        /// <summary>
        /// Gets or sets the collection.
        /// </summary>
        [JsonIgnore]
        public ICollection<BCWipeJsonDalObject> Collection
        {
            get
            {
                // A copy of the Files list typed as the base class is returned; a null Files
                // list yields null.
                return this.Files?.Cast<BCWipeJsonDalObject>().ToList();
            }
        }

        /// <summary>
        /// Gets or sets the reg keys
        /// </summary>
        [JsonProperty(PropertyName = "regKeys")]
        public IList<RegKey> RegKeys { get; set; }

        /// <summary>
        /// Gets or sets the status
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public string JsonStatus { get; set; }

        /// <summary>
        /// Gets or sets a task status
        /// </summary>
        [JsonIgnore]
        public TaskStatus Status
        {
            get
            {
                // The literals here have to match the status strings TaskState uses, since both
                // describe the same service values.
                switch (this.JsonStatus)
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
                        this.JsonStatus = "STARTED";
                        break;
                    case TaskStatus.Finished:
                        this.JsonStatus = "FINISHED";
                        break;
                    default:
                        // NoStatus is written as null, so the status field carries no value.
                        this.JsonStatus = null;
                        break;
                }
            }
        }
        
        /// <summary>
        /// Gets or sets whether directory nodes are known, currently used to indicate that directory should be deleted (together with the directory itself) if empty
        /// </summary>
        [JsonProperty(PropertyName = "known")]
        public bool? Known { get; set; }

        /// <summary>
        /// Gets or sets the currently wiping percentage rate.
        /// </summary>
        [JsonProperty(PropertyName = "percent")]
        [Obsolete("Service assumes property only deserializable but not serializable")]
        public int? Percent { get; set; }

        /// <summary>
        /// Gets or sets the id, made of TaskSubElement_ and a one-time guid
        /// </summary>
        [JsonProperty(PropertyName = "subElementId")]
        public string Id { get; set; } = "TaskSubElement_" + Guid.NewGuid().ToString();

        /// <summary>
        /// Initializes a new instance of the TaskSubElement class
        /// </summary>
        public TaskSubElement()
        {
            // Null, not an empty list, marks "no files", so HasFiles and the Add methods have to
            // handle both null and empty.
            this.Files = null;
            this.RegKeys = null;
        }
        
        /// <summary>
        /// Gets a string name to serialize this object's entity-type to JSON
        /// </summary>
        [JsonIgnore]
        public override string JsonEntityName
        {
            get
            {
                return "taskSubElement";
            }
        }

        /// <summary>
        /// Sets a given object as parent to this
        /// </summary>
        /// <param name="obj">parent object</param>
        public override void SetParent(BCWipeJsonDalObject obj)
        {
            base.SetParent(obj);
            // Children get this element as their parent whatever the argument, so parent links
            // stay correct after deserialization.
            if (this.Files != null)
            {
                foreach (Files e in this.Files)
                {
                    e.SetParent(this);
                }
            }
            if (this.RegKeys != null)
            {
                foreach (RegKey reg in this.RegKeys)
                {
                    reg.SetParent(this);
                }
            }
        }
        
        /// <summary>
        /// Updates object with a given one's value properties
        /// </summary>
        /// <param name="e">source</param>
        public override void UpdateValuePublicPropertiesFrom(TaskSubElement e)
        {
            // Id is always overwritten, while the other fields are copied only when the source
            // value is not null, so a partial update keeps known values.
            this.Id = e.Id;
            
            if (e.DisplayName != null)
            {
                this.DisplayName = e.DisplayName;
            }

            if (e.FilesCount != null)
            {
                this.FilesCount = e.FilesCount.Value;
            }

            if (e.JsonEstimatedTime != null)
            {
                this.JsonEstimatedTime = e.JsonEstimatedTime.Value;
            }

            if (e.Size != null)
            {
                this.Size = e.Size;
            }

            if (e.JsonChecked != null)
            {
                this.JsonChecked = e.JsonChecked;
            }

            if (e.Percent != null)
            {
                this.Percent = e.Percent.Value;
            }

            if (e.Known != null)
            {
                this.Known = e.Known;
            }

            if (e.JsonStatus != null)
            {
                this.JsonStatus = e.JsonStatus;
            }
        }

        /// <summary>
        /// Updates object with a name properties
        /// </summary>
        /// <param name="subElement">source</param>
        public override void UpdateReferencePublicPropertiesFrom(TaskSubElement subElement)
        {
            // files
            if (this.Files != null)
            {
                // The lists are cleared rather than replaced, so a caller holding the same list
                // reference sees the new contents.
                this.Files.Clear();
            }

            if (subElement.Files != null)
            {
                foreach (Files file in subElement.Files)
                {
                    // The item is cloned here and AddFiles clones it again, so the stored item is
                    // the second copy and the source is never shared.
                    this.AddFiles(file.Clone());
                }
            }

            // reg keys
            if (this.RegKeys != null)
            {
                this.RegKeys.Clear();
            }

            if (subElement.RegKeys != null)
            {
                foreach (RegKey key in subElement.RegKeys)
                {
                    this.AddRegKey(key.Clone());
                }
            }
        }

        /// <summary>
        /// Updates object with a given one's meta properties
        /// </summary>
        /// <param name="anotherObj">The object to update metadata with.</param>
        public override void UpdateMetaPublicPropertiesFrom(TaskSubElement anotherObj)
        {
        }

        /// <summary>
        /// Gets a value indicating whether there is at least one file inside
        /// </summary>
        [JsonIgnore]
        public bool HasFiles
        {
            get
            {
                return this.Files != null && this.Files.Count > 0;
            }
        }

        /// <summary>
        /// Gets a value indicating whether there is at least one reg key inside
        /// </summary>
        [JsonIgnore]
        public bool HasRegKeys
        {
            get
            {
                return this.RegKeys != null && this.RegKeys.Count > 0;
            }
        }

        /// <summary>
        /// Adds a given Files object to this
        /// </summary>
        /// <param name="files">A file object to add</param>
        public void AddFiles(Files files)
        {
            // A clone is stored, so the caller's object keeps its own parent and later changes to
            // it do not reach this element.
            Files f = files.Clone();
            f.SetParent(this);
            if (this.Files == null)
            {
                this.Files = new List<Files>();
            }
            this.Files.Add(f);
        }

        /// <summary>
        /// Adds a given object as a child to this one
        /// </summary>
        /// <param name="obj">a child object to add</param>
        public void Add(BCWipeJsonDalObject obj)
        {
            Files currentFile = obj as Files;
            if (currentFile != null)
            {
                AddFiles(currentFile);
            }
            else
            {
                // Only Files children can be added through the generic interface; registry keys
                // have to go through AddRegKey.
                throw new ArgumentException("Argument is not castable to the Files class.", "obj");
            }
        }

        /// <summary>
        /// Adds a reg key
        /// </summary>
        /// <param name="regKey">regKey</param>
        public void AddRegKey(RegKey regKey)
        {
            // The same ownership rule as AddFiles applies: the stored key is a clone that has this
            // element as its parent.
            RegKey newRegKey = regKey.Clone();
            newRegKey.SetParent(this);
            if (this.RegKeys == null)
            {
                this.RegKeys = new List<RegKey>();
            }
            this.RegKeys.Add(newRegKey);
        }
    }
}
