/*
 * Holds one task element as a JSON-mapped object with sub-elements, file sets, registry keys and
 * volumes, and merges another instance's state into it. UpdateValuePublicPropertiesFrom copies
 * scalar fields, skipping those the source leaves null. UpdateReferencePublicPropertiesFrom
 * reconciles each child list by key: matching children are merged in place, unmatched ones are
 * cloned in through the Add methods, and children the source lacks are removed. The Add methods
 * clone their argument and set this element as the clone's parent. SetParent passes the parent
 * link down to existing sub-elements. Wrapper properties turn the raw JSON strings and numbers
 * into bool, TaskStatus and TimeSpan values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Jalsalio.UI.BCWipeGUI.Model.DAL.Interfaces;
using Newtonsoft.Json;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Shared.BCWipe.Model.DAL;

namespace Jalsalio.UI.BCWipeGUI.Model.DAL.Task
{
    public class TaskElement : BCWipeJsonDalObject<TaskElement>, ICollectionContaining
    {
        #region Constants

        public const string IdCustomRegKeysElement = "additionalRegistryKeys";
        public const string NameCustomRegKeysElement = "Additional Registry Keys";
        #endregion

        #region Properties

        /// <summary>
        /// Raw numeric value behind EstimatedTime, converted by DateTimeUtils in both directions;
        /// callers use EstimatedTime instead.
        /// </summary>
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        [JsonProperty(PropertyName = "estimatedTime")]
        public long? JsonEstimatedTime { get; set; }

        /// <summary>
        /// Raw "on"/"off" string behind Checked; any other value, including null, reads as
        /// unchecked.
        /// </summary>
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        [JsonProperty(PropertyName = "checked")]
        public string JsonChecked { get; set; }

        [JsonProperty(PropertyName = "displayName")]
        public string DisplayName { get; set; }

        [JsonProperty(PropertyName = "size")]
        public long? Size { get; set; }

        [JsonProperty(PropertyName = "files")]
        public IList<Files> Files { get; set; }

        [JsonProperty(PropertyName = "regKeys")]
        public IList<RegKey> RegKeys { get; set; }

        [JsonProperty(PropertyName = "volumes")]
        public IList<Volume> Volumes { get; set; }

        [JsonProperty(PropertyName = "filesCount")]
        public int? FilesCount { get; set; }

        [JsonIgnore]
        public TimeSpan EstimatedTime
        {
            get
            {
                // Null, zero and negative raw values all read as TimeSpan.Zero, so a missing
                // estimate never reaches the converter.
                if (JsonEstimatedTime.HasValue && JsonEstimatedTime.Value > 0)
                {
                    return DateTimeUtils.MillisecondsToTimeSpan(JsonEstimatedTime.Value);
                }
                return TimeSpan.Zero;
            }
            set
            {
                JsonEstimatedTime = DateTimeUtils.TimeSpanToUnixTimeMs(value);
            }
        }

        [JsonIgnore]
        public bool Checked
        {
            // Exact, case-sensitive comparison: "ON" or null both give false.
            get { return JsonChecked == "on"; }
            set { JsonChecked = value ? "on" : "off"; }
        }

        [JsonProperty(PropertyName = "subElements")]
        public IList<TaskSubElement> SubElements { get; set; }

        [JsonProperty(PropertyName = "status")]
        public string JsonStatus { get; set; }

        [JsonIgnore]
        public TaskStatus Status
        {
            get
            {
                // Only the two exact strings are recognised; anything else, null included, reads
                // as NoStatus.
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
                    // NoStatus writes null, and UpdateValuePublicPropertiesFrom skips null
                    // sources, so merging a NoStatus element does not clear an existing status on
                    // the target.
                    default:
                        JsonStatus = null;
                        break;
                }
            }
        }

        [JsonProperty(PropertyName = "known")]
        public bool? Known { get; set; }

        [Obsolete("Service assumes property only deserializable but not serializable")]
        [JsonProperty(PropertyName = "percent")]
        public int? Percent { get; set; }

        /// <summary>
        /// Generates a new ID for each new instance of TaskElement.
        /// </summary>
        [JsonProperty(PropertyName = "elementId")]
        public string Id { get; set; } = "TaskElement_" + Guid.NewGuid().ToString();

        /// <summary>
        /// A copy of the sub-elements typed as the base class; a null SubElements list yields null.
        /// </summary>
        [JsonIgnore]
        public ICollection<BCWipeJsonDalObject> Collection => SubElements?.Cast<BCWipeJsonDalObject>().ToList();

        #endregion

        #region IBCWipeJsonSerializable interface

        [JsonIgnore]
        public override string JsonEntityName => "element";

        /// <summary>
        /// Only sub-elements are re-linked here; Files, RegKeys and Volumes get this element as
        /// parent only when added through AddFiles, AddRegKey or AddVolume.
        /// </summary>
        public override void SetParent(BCWipeJsonDalObject obj)
        {
            base.SetParent(obj);
            if (SubElements != null)
            {
                foreach (TaskSubElement tse in SubElements)
                {
                    tse.SetParent(this);
                }
            }
        }
        #endregion

        #region Methods

        #region BCWipe DAL overriden methods

        /// <summary>
        /// Id is copied unconditionally; every other field only when the source has it set.
        /// Example: a source with just JsonStatus "FINISHED" changes this element's Id and status,
        /// while DisplayName, Size and the rest keep their current values.
        /// </summary>
        public override void UpdateValuePublicPropertiesFrom(TaskElement e)
        {
            Id = e.Id;
            if (e.DisplayName != null)
            {
                DisplayName = e.DisplayName;
            }
            if (e.FilesCount != null)
            {
                FilesCount = e.FilesCount;
            }
            if (e.JsonEstimatedTime != null)
            {
                JsonEstimatedTime = e.JsonEstimatedTime;
            }
            if (e.Size != null)
            {
                Size = e.Size;
            }
            if (e.JsonChecked != null)
            {
                JsonChecked = e.JsonChecked;
            }
            if (e.Percent != null)
            {
                Percent = e.Percent;
            }
            if (e.Known != null)
            {
                Known = e.Known;
            }
            if (e.JsonStatus != null)
            {
                JsonStatus = e.JsonStatus;
            }
        }

        /// <summary>
        /// Each of the four lists follows the same pattern, keyed by sub-element Id, RegKey Name,
        /// Files StringRepresentation and Volume Uuid. Matches get both the value and reference
        /// merges; unmatched entries are added as clones; own entries whose key the source lacks
        /// are removed. Removals are collected first so no list is changed while it is being
        /// enumerated.
        /// </summary>
        public override void UpdateReferencePublicPropertiesFrom(TaskElement element)
        {
            if (element.SubElements != null)
            {
                foreach (TaskSubElement ese in element.SubElements)
                {
                    TaskSubElement tse = GetSubElement(ese.Id);
                    if (tse != null)
                    {
                        tse.UpdateValuePublicPropertiesFrom(ese);
                        tse.UpdateReferencePublicPropertiesFrom(ese);
                    }
                    else
                    {
                        // AddSubElement clones again, so this element never shares the source's
                        // sub-element objects.
                        AddSubElement(ese.Clone());
                    }
                }
            }

            //remove those which arn't in instance
            IList<TaskSubElement> subElementsRemove = new List<TaskSubElement>();
            if (SubElements != null)
            {
                foreach (TaskSubElement tse in SubElements)
                {
                    if (element.GetSubElement(tse.Id) == null)
                        subElementsRemove.Add(tse);
                }
            }

            // If the source's SubElements is null, every own sub-element fails the lookup and is
            // removed, leaving an empty list rather than null. Example: own [A, B], source null
            // gives [].
            foreach (TaskSubElement tse in subElementsRemove) { SubElements.Remove(tse); }

            if (element.RegKeys != null)
                foreach (RegKey erk in element.RegKeys)
                {
                    // Matching uses the first key with this name, so with duplicate names only the
                    // first entry is ever merged.
                    RegKey rk = GetRegKey(erk.Name);
                    if (rk != null)
                    {
                        rk.UpdateValuePublicPropertiesFrom(erk);
                        rk.UpdateReferencePublicPropertiesFrom(erk);
                    }
                    else
                    {
                        AddRegKey(erk.Clone());
                    }
                }
            //remove those which arn't in instance
            IList<RegKey> regKeysRemove = new List<RegKey>();
            if (RegKeys != null)
            {
                foreach (RegKey rk in RegKeys)
                {
                    if (element.GetRegKey(rk.Name) == null)
                        regKeysRemove.Add(rk);
                }
            }

            foreach (RegKey rk in regKeysRemove) { RegKeys.Remove(rk); }

            if (element.Files != null)
                foreach (Files ef in element.Files)
                {
                    // GetFiles trims the lookup value but compares it with the stored string as
                    // is, and throws NullReferenceException if StringRepresentation is null.
                    Files f = GetFiles(ef.StringRepresentation);
                    if (f != null)
                    {
                        f.UpdateValuePublicPropertiesFrom(ef);
                        f.UpdateReferencePublicPropertiesFrom(ef);
                    }
                    else
                    {
                        AddFiles(ef.Clone());
                    }
                }
            //remove those which arn't in instance
            IList<Files> fileRemove = new List<Files>();
            if (Files != null)
            {
                foreach (Files f in Files)
                {
                    if (element.GetFiles(f.StringRepresentation) == null)
                        fileRemove.Add(f);
                }
            }

            foreach (Files f in fileRemove) { Files.Remove(f); }

            if (element.Volumes != null)
                foreach (Volume ev in element.Volumes)
                {
                    // Same trimming rule as GetFiles; a null Uuid throws NullReferenceException.
                    Volume v = GetVolume(ev.Uuid);
                    if (v != null)
                    {
                        v.UpdateValuePublicPropertiesFrom(ev);
                        v.UpdateReferencePublicPropertiesFrom(ev);
                    }
                    else
                    {
                        AddVolume(ev.Clone());
                    }
                }
            //remove those which arn't in instance
            IList<Volume> volRemove = new List<Volume>();
            if (Volumes != null)
            {
                foreach (Volume v in Volumes)
                {
                    if (element.GetVolume(v.Uuid) == null)
                        volRemove.Add(v);
                }
            }

            foreach (Volume v in volRemove) { Volumes.Remove(v); }
        }


        /// <summary>
        /// No meta properties exist on this type, so the merge leaves the element unchanged.
        /// </summary>
        public override void UpdateMetaPublicPropertiesFrom(TaskElement anotherObj)
        {

        }

        #endregion

        /// <summary>
        /// True when this element has at least one file set of its own or any sub-element reports
        /// HasFiles; the check stops at the first hit.
        /// </summary>
        [JsonIgnore]
        public bool HasFiles
        {
            get {
                if (Files != null && Files.Count > 0)
                {
                    return true;
                }
                if (SubElements != null)
                {
                    foreach (TaskSubElement tse in SubElements)
                    {
                        if (tse.HasFiles)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        [JsonIgnore]
        public bool HasRegKeys
        {
            get
            {
                if (RegKeys != null && RegKeys.Count > 0)
                {
                    return true;
                }
                if (SubElements != null)
                {
                    foreach (TaskSubElement tse in SubElements)
                    {
                        if (tse.HasRegKeys)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Keeps the first RegKey of each name and removes later duplicates; throws if RegKeys is
        /// null. The snapshot lets indices found on the original order still name the right objects
        /// while RegKeys shrinks.
        /// </summary>
        public void DistinctRegKeys()
        {
            IList<RegKey> tempList = new List<RegKey>();
            for (int i = 0; i < RegKeys.Count; i++)
            {
                tempList.Add(RegKeys[i]);
            }
            IList<int> numindex = new List<int>();
            for (int i = 0; i < RegKeys.Count; i++)
            {
                for (int j = i + 1; j < RegKeys.Count; j++)
                {
                    if(RegKeys[i].Name == RegKeys[j].Name)
                    {
                        // Since j > i, this is always j, so earlier entries survive. Example:
                        // names [a, b, a, a] give pairs (0,2), (0,3), (2,3) and indices 2, 3, 3;
                        // the repeated 3 only retries removing an item that is already gone, and
                        // [a, b] remains.
                        numindex.Add(Math.Max(i, j));
                    }
                }
            }
            foreach (int index in numindex)
            {
                RegKeys.Remove(tempList[index]);
            }
        }

        /// <summary>
        /// Needs a Task parent; a null parent or any other parent type throws InvalidCastException
        /// naming this element's display name and Id.
        /// </summary>
        public String GetTaskUniqueTaskElementId()
        {
            if (Parent != null)
            {
                Task task = Parent as Task;
                if (task != null)
                    return task.GetUniqueTaskElementId();
            }
            throw new InvalidCastException("Task element " + DisplayName + "(" + Id + ") parent is not a task.");
        }

        /// <summary>
        /// A new Id is added as a clone parented to this element. For an existing Id, the incoming
        /// Files and RegKeys are appended to the existing sub-element's lists without cloning,
        /// re-parenting or removing duplicates. The incoming sub-element's other properties are
        /// ignored.
        /// </summary>
        public void AddSubElement(TaskSubElement subElement)
        {
            TaskSubElement tse = null;
            if ((tse = GetSubElement(subElement.Id)) == null)
            {
                TaskSubElement c = subElement.Clone();
                c.SetParent(this);
                if (SubElements == null)
                {
                    SubElements = new List<TaskSubElement>();
                }
                SubElements.Add(c);
            }
            else
            {
                if (subElement.Files != null)
                    tse.Files = (tse.Files ?? new List<Files>()).Concat(subElement.Files).ToList();
                if (subElement.RegKeys != null)
                    tse.RegKeys = (tse.RegKeys ?? new List<RegKey>()).Concat(subElement.RegKeys).ToList();
            }
        }

        /// <summary>
        /// A null argument or one that is not a TaskSubElement throws ArgumentException.
        /// </summary>
        public void Add(BCWipeJsonDalObject obj)
        {
            TaskSubElement sbe;
            if ((sbe = obj as TaskSubElement) != null)
            {
                AddSubElement(sbe);
                return;
            }
            throw new ArgumentException("Argument is not castable to the TaskSubElement class.", "obj");
        }

        /// <summary>
        /// Stores a parented clone, so later changes to the caller's object do not reach this
        /// element; unlike AddSubElement, no duplicate check is made.
        /// </summary>
        public void AddFiles(Files files)
        {
            Files f = files.Clone();
            f.SetParent(this);
            if (Files == null)
            {
                Files = new List<Files>();
            }
            Files.Add(f);
        }

        /// <summary>
        /// Same clone-and-parent rule as AddFiles; duplicate names are allowed, see
        /// DistinctRegKeys.
        /// </summary>
        public void AddRegKey(RegKey regKey)
        {
            RegKey rk = regKey.Clone();
            rk.SetParent(this);
            if (RegKeys == null)
            {
                RegKeys = new List<RegKey>();
            }
            RegKeys.Add(rk);
        }

        /// <summary>
        /// Same clone-and-parent rule as AddFiles, with no check for an existing Uuid.
        /// </summary>
        public void AddVolume(Volume volume)
        {
            Volume v = volume.Clone();
            v.SetParent(this);
            if (Volumes == null)
            {
                Volumes = new List<Volume>();
            }
            Volumes.Add(v);
        }

        /// <summary>
        /// Exact name comparison; returns the first match, or null when RegKeys is null or has no
        /// match.
        /// </summary>
        public RegKey GetRegKey(string name)
        {
            if (RegKeys != null)
            {
                foreach (RegKey rk in RegKeys)
                {
                    if (rk.Name == name)
                    {
                        return rk;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A null representation throws NullReferenceException from Trim.
        /// </summary>
        public Files GetFiles(string representation)
        {
            if (Files != null)
            {
                foreach (Files f in Files)
                {
                    if (f.StringRepresentation == representation.Trim())
                    {
                        return f;
                    }
                }
            }
            return null;
        }

        public Volume GetVolume(string uuid)
        {
            if (Volumes != null)
            {
                foreach (Volume v in Volumes)
                {
                    if (v.Uuid == uuid.Trim())
                    {
                        return v;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Exact Id comparison; null when SubElements is null or no Id matches.
        /// </summary>
        public TaskSubElement GetSubElement(string id)
        {
            if (SubElements != null)
            {
                foreach (TaskSubElement tse in SubElements)
                {
                    if (tse.Id == id)
                    {
                        return tse;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Read-only lookup that returns null for an unknown Id instead of throwing.
        /// </summary>
        public TaskSubElement this[string id]
        {
            get {
                return GetSubElement(id);
            }
        }


        #endregion
    }
}
