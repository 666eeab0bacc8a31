/*
 * Models wipe tasks, their elements and task-set options as JSON-mapped objects, and merges fresh
 * copies of them into existing instances. Task maps its string taskType to a TaskType enum and
 * holds either a list of TaskElement items or one type-specific body. TaskElement holds
 * sub-elements, registry keys, file sets and volumes. Each class splits merging into value,
 * reference and meta steps, and SetParent links children back to their owner after any merge or
 * add. Collections merge by key: matching items are updated in place, missing ones are added as
 * clones, and local items absent from the source are removed.
 */
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Interfaces;
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Jalsalio.UI.Utils;

using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Task
{
    #region TaskObjects
    public class Task : BCWipeJsonDalObject<Task>
    {
        #region Consts

        /// <summary>
        /// Raw values of the JSON taskType field; the Type property translates between these
        /// strings and TaskType in both directions, so a new task kind needs a constant here and a
        /// case in both the getter and the setter.
        /// </summary>
        public const string JsonTypeLocalHistory =  "localHistoryTask";
        public const string JsonTypeInternetHistory = "internetHistoryTask";
        public const string JsonTypeTransparentWiping = "transparentWipingTask";
        public const string JsonTypeSwapFileEncryption = "swapFileEncryptionTask";
        public const string JsonTypeFreeSpace = "freeSpaceTask";
        public const string JsonTypeDeleteWithWiping = "deleteFilesTask";

        #endregion
        #region Members

        #region JsonMembers

        [JsonProperty(PropertyName = "taskType")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public string JsonTaskType { get; set; }
        [JsonProperty(PropertyName = "estimatedTime")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public long? JsonEstimatedTime { get; set; }
        /// <summary>
        /// Holds the child elements for history, free-space and delete tasks; it stays null after
        /// construction until AddElement or deserialization fills it.
        /// </summary>
        [JsonProperty(PropertyName = "elements")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public ObservableCollection<TaskElement> AuxElements { get; set; }
        /// <summary>
        /// Body used only when the task is TransparentWiping; UpdateReferencePublicPropertiesFrom
        /// and SetParent skip it while it is null.
        /// </summary>
        [JsonProperty(PropertyName = "bodyTW")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public TransparentWipingBody AuxTwBody { get; set; }
        /// <summary>
        /// Body used only when the task is SwapFileEncryption, merged and parented the same way as
        /// AuxTwBody.
        /// </summary>
        [JsonProperty(PropertyName = "bodySFE")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public SwapFileEncryptionBody AuxSfeBody { get; set; }

        #endregion JsonMembers
        #region NonJsonMembersAccessors

        /// <remarks>This or <see cref="AuxElements"/> should be used as a read only element</remarks>>
        [JsonIgnore]
        public ObservableCollection<TaskElement> Elements
        {
            get
            {
                return AuxElements;
            }
        }

        /// <summary>
        /// Serialized as taskId but has no setter: the value is the numeric value of Type, so it
        /// follows JsonTaskType and an unknown type string yields the value of TaskType.Undefined.
        /// </summary>
        [JsonProperty(PropertyName = "taskId")]
        public long Id 
        {
            get 
            {
                return (int)Type;       
            }
        }

        [JsonProperty(PropertyName = "enabled")]
        public bool? Enabled { get; set; }

        /// <summary>
        /// Derived entirely from JsonTaskType; a null or unrecognized string reads back as
        /// Undefined rather than throwing.
        /// </summary>
        [JsonIgnore]
        public TaskType Type
        {
            get
            {
                if (JsonTaskType != null)
                {

                    switch (JsonTaskType)
                    {
                        case JsonTypeLocalHistory:
                            return TaskType.WipeLocalHistory;  
                        case JsonTypeInternetHistory:
                            return TaskType.WipeInternetHistory;
                        case JsonTypeDeleteWithWiping:
                            return TaskType.DeleteWithWiping;
                        case JsonTypeFreeSpace:
                            return TaskType.WipeFreeSpace;
                        case JsonTypeTransparentWiping:
                            return TaskType.TransparentWiping;
                        case JsonTypeSwapFileEncryption:
                            return TaskType.SwapFileEncryption;
                        default:
                            return TaskType.Undefined;
                    }
                }
                else
                {
                    return TaskType.Undefined;
                }
            }

            set
            {
                switch (value)
                {
                    case TaskType.WipeLocalHistory:
                        JsonTaskType = JsonTypeLocalHistory;
                        break;
                    case TaskType.WipeInternetHistory:
                        JsonTaskType = JsonTypeInternetHistory;
                        break;
                    case TaskType.DeleteWithWiping:
                        JsonTaskType = JsonTypeDeleteWithWiping;
                        break;
                    case TaskType.WipeFreeSpace:
                        JsonTaskType = JsonTypeFreeSpace;
                        break;
                    case TaskType.TransparentWiping:
                        JsonTaskType = JsonTypeTransparentWiping;
                        break;
                    case TaskType.SwapFileEncryption:
                        JsonTaskType = JsonTypeSwapFileEncryption;
                        break;
                    // Undefined and any unmapped enum value store an empty string; because no
                    // constant equals "", the getter then reads back Undefined, so Type =
                    // Undefined followed by reading Type round-trips.
                    default:
                        JsonTaskType = string.Empty;
                        break;
                }
            }
        }

        [JsonProperty(PropertyName = "displayName")]
        public string DisplayName { get; set; }

        [JsonProperty(PropertyName = "size")]
        public long? Size { get; set; }

        [JsonProperty(PropertyName = "filesCount")]
        public long? FilesCount { get; set; }

        /// <summary>
        /// The getter returns TimeSpan.MaxValue when the value is missing or negative, so an
        /// unknown time sorts after every real estimate; for example JsonEstimatedTime = 90000
        /// reads as 1 minute 30 seconds.
        /// </summary>
        [JsonIgnore]
        public TimeSpan EstimatedTime
        {
            get
            {
                if (IsEstimatedTimeInvalid || !JsonEstimatedTime.HasValue)
                {
                    return TimeSpan.MaxValue;
                }
                else
                {
                    return TimeSpan.FromMilliseconds(JsonEstimatedTime.Value);
                }
            }
            
            set
            {
                // Checks the currently stored value, not the incoming one: while JsonEstimatedTime
                // is negative any assignment stores 0, otherwise it stores the total milliseconds,
                // truncated toward zero by the cast to long.
                JsonEstimatedTime = IsEstimatedTimeInvalid ? 0 : (long?)value.TotalMilliseconds;
            }
        }

        [JsonProperty(PropertyName = "percent")]
        [Obsolete("Warning: service assumes property only deserializable but not serializable therefore set accessor usage with subsequent serialization is not supported")]
        public int? Percent { get; set; }

        /// <summary>
        /// Kept outside JSON; it is carried between instances only by
        /// UpdateMetaPublicPropertiesFrom, which stores a clone.
        /// </summary>
        [JsonIgnore]
        private TaskState _metaState;
        [JsonIgnore]
        public TaskState MetaState
        {
            get 
            {
                return _metaState;
            }

            set
            {
                _metaState = value;
            }
        }

        /// <summary>
        /// Uses a lifted comparison, so a null JsonEstimatedTime gives false here; only a stored
        /// negative number marks the estimate invalid.
        /// </summary>
        [JsonIgnore]
        public bool IsEstimatedTimeInvalid { get { return JsonEstimatedTime < 0; } }

        /// <summary>
        /// True for the two history kinds and free-space wiping only; DeleteWithWiping is reported
        /// by IsFilesTask instead, even though both kinds keep their items in Elements.
        /// </summary>
        [JsonIgnore]
        public bool IsElementsTask
        {
            get { return Type == TaskType.WipeInternetHistory || Type == TaskType.WipeLocalHistory || Type == TaskType.WipeFreeSpace; }
        }

        [JsonIgnore]
        public bool IsFilesTask
        {
            get { return Type == TaskType.DeleteWithWiping; }
        }

        [JsonIgnore]
        public bool IsTransparentWipingTask
        {
            get { return Type == TaskType.TransparentWiping; }
        }

        [JsonIgnore]
        public bool IsSwapFileEncryptionTask
        {
            get { return Type == TaskType.SwapFileEncryption; }
        }
        #endregion NonJsonMembersAccessors

        #endregion Members
        #region Methods

        #region Constructors

        [Obsolete("A low level JSON serialization code. Should not be called directly, use derivative constructor instead")]
        public Task()
        {
            // Leaves the element list unallocated, which is why every reader of AuxElements checks
            // for null first.
            AuxElements = null;
        }

        #endregion Constructors

        #region Other Methods

        #region NonJsonMembersAccessors

        [JsonIgnore]
        public override string JsonEntityName
        {
            get { return "task"; }
        }

        #endregion NonJsonMembersAccessors
        #region JsonMembersAccessors

        /// <summary>
        /// Partial update: only fields set in the source overwrite this instance, so a sparse
        /// message from the service keeps the values it omits.
        /// </summary>
        public override void UpdateValuePublicPropertiesFrom(Task t)
        {
            if (t.DisplayName != null)
            {
                DisplayName = t.DisplayName;
            }

            if (t.FilesCount.HasValue)
            {
                FilesCount = t.FilesCount;
            }

            if (t.JsonEstimatedTime.HasValue)
            {
                JsonEstimatedTime = t.JsonEstimatedTime;
            }

            if (t.Size.HasValue)
            {
                Size = t.Size;
            }

            if (t.Enabled.HasValue)
            {
                Enabled = t.Enabled;
            }

            // Copying the raw string first keeps a task type this code does not recognize: such a
            // string maps to Undefined, so the Type step below is skipped and the raw value
            // survives.
            if (t.JsonTaskType != null)
            {
                JsonTaskType = t.JsonTaskType;
            }

            // For a known type this writes back the same constant string that the previous step
            // copied, so the two steps agree.
            if (t.Type != TaskType.Undefined)
            {
                Type = t.Type;
            }

            if (t.Percent.HasValue)
            {
                Percent = t.Percent;
            }
        }

        /// <summary>
        /// Only one branch runs, chosen by the source's Type; a body is merged only when the source
        /// supplies one, so a missing body in the source leaves the local body untouched.
        /// </summary>
        public override void UpdateReferencePublicPropertiesFrom(Task anotherObj)
        {
            if (anotherObj.Type == TaskType.TransparentWiping && anotherObj.AuxTwBody != null)
            {
                if (AuxTwBody == null)
                {
                    // A missing local body is created empty and then filled from the source by a
                    // value step and then a reference step, so the source body instance itself is
                    // never adopted.
                    AuxTwBody = new TransparentWipingBody();
                }
                AuxTwBody.UpdateValuePublicPropertiesFrom(anotherObj.AuxTwBody);
                AuxTwBody.UpdateReferencePublicPropertiesFrom(anotherObj.AuxTwBody);
            }
            else if (anotherObj.Type == TaskType.SwapFileEncryption && anotherObj.AuxSfeBody != null)
            {
                if (AuxSfeBody == null)
                {
                    AuxSfeBody = new SwapFileEncryptionBody();
                }
                AuxSfeBody.UpdateValuePublicPropertiesFrom(anotherObj.AuxSfeBody);
                AuxSfeBody.UpdateReferencePublicPropertiesFrom(anotherObj.AuxSfeBody);
            }
            else if (anotherObj.Type == TaskType.WipeInternetHistory || anotherObj.Type == TaskType.WipeLocalHistory || anotherObj.Type == TaskType.DeleteWithWiping || anotherObj.Type == TaskType.WipeFreeSpace)
            {
                if (anotherObj.AuxElements != null)
                {
                    foreach (TaskElement element in anotherObj.AuxElements)
                    {
                        TaskElement e = GetElement(element.Id);
                        if (e != null)
                        {
                            e.UpdateValuePublicPropertiesFrom(element);
                            e.UpdateReferencePublicPropertiesFrom(element);
                        }
                        else
                        {
                            AddElement(element);
                        }
                    }
                }

                // Removals are gathered first because an ObservableCollection cannot be changed
                // while it is being enumerated. Any local element whose Id is absent from the
                // source is removed, so a source with null AuxElements clears every local element.
                IList<TaskElement> elementsForDeletion = new List<TaskElement>();
                if (AuxElements != null)
                {
                    foreach (TaskElement element in AuxElements)
                    {
                        if (anotherObj.GetElement(element.Id) == null)
                        {
                            elementsForDeletion.Add(element);
                        }
                    }

                    foreach (TaskElement element in elementsForDeletion)
                    {
                        AuxElements.Remove(element);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces MetaState with a clone so the two tasks do not share one state object; a null
        /// source state leaves the current state in place.
        /// </summary>
        public override void UpdateMetaPublicPropertiesFrom(Task anotherObj)
        {
            if (anotherObj.MetaState != null)
            {
                MetaState = anotherObj.MetaState.Clone();
            }
        }
        #endregion JsonMembersAccessors
        #region OtherMethods

        /// <summary>
        /// Re-links the bodies and each element to this task; run it after deserialization or after
        /// swapping child objects so every child's Parent points here.
        /// </summary>
        public override void SetParent(JsonDalObject obj)
        {
            base.SetParent(obj);

            if (AuxTwBody != null)
            {
                AuxTwBody.SetParent(this);
            }

            if (AuxSfeBody != null)
            {
                AuxSfeBody.SetParent(this);
            }

            if (Elements != null)
            {
                foreach (TaskElement element in Elements)
                {
                    element.SetParent(this);
                }
            }
        }

        /// <summary>
        /// Stores a clone, not the caller's instance, and parents the clone to this task, so later
        /// changes to the argument do not reach the task.
        /// </summary>
        public virtual void AddElement(TaskElement element)
        {
            TaskElement e = element.Clone();
            e.SetParent(this);

            if (AuxElements == null)
            {
                AuxElements = new ObservableCollection<TaskElement>();
            }

            AuxElements.Add(e);
        }

        /// <summary>
        /// Linear scan by Id; returns the first match, or null when the list is null or holds no
        /// such Id.
        /// </summary>
        private TaskElement GetElement(string id)
        {
            if (AuxElements != null)
            {
                foreach (TaskElement element in AuxElements)
                {
                    if (element.Id == id)
                        return element;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds the next Id from the greatest existing Id under the default string ordering:
        /// StringUtils.GetNextChar replaces its last character, and when that returns null an "a"
        /// is appended, so a largest Id "9" becomes "9a" in that case. An empty or null list yields
        /// "1".
        /// </summary>
        public string GetUniqueTaskElementId()
        {
            if (AuxElements == null || AuxElements.Count == 0)
            {
                return "1";
            }
            else
            {
                string newId = AuxElements.OrderBy(element => element.Id).Last().Id;

                char? newChar = StringUtils.GetNextChar(newId.ElementAt(newId.Length - 1));

                if (newChar != null)
                {
                    newId = newId.Substring(0, newId.Length - 1) + newChar;
                }
                else
                {
                    newId = newId + "a";
                }

                return newId;
            }
        }
        #endregion OtherMethods

        #endregion Other Methods
        #endregion Methods
    }
    public class TaskElement : BCWipeJsonDalObject<TaskElement>, ICollectionContaining
    {
        #region Consts

        public const string IdCustomRegKeysElement = "additionalRegistryKeys";
        public const string NameCustomRegKeysElement = "Additional Registry Keys";

        #endregion

        #region Members

        #region JsonMemebers

        /// <summary>
        /// Defaults to a GUID-based string, so elements created without an explicit Id do not
        /// collide when merges match elements by Id.
        /// </summary>
        [JsonProperty(PropertyName = "elementId")]
        public string Id { get; set; } = "TaskElement_" + Guid.NewGuid().ToString();

        [Obsolete("A low level JSON serialization code, should not be called directly")]
        [JsonProperty(PropertyName = "estimatedTime")]
        public long? JsonEstimatedTime { get; set; }
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        [JsonProperty(PropertyName = "checked")]
        public string JsonChecked { get; set; }

        #endregion JsonMemebers

        #region Properties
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

        /// <summary>
        /// Unlike Task.EstimatedTime, a missing, zero or negative value reads as TimeSpan.Zero
        /// here, not as MaxValue.
        /// </summary>
        [JsonIgnore]
        public TimeSpan EstimatedTime
        {
            get
            {
                if (!JsonEstimatedTime.HasValue || JsonEstimatedTime.Value <= 0)
                {
                    return TimeSpan.Zero;
                }
                else
                {
                    return DateTimeUtils.MillisecondsToTimeSpan(JsonEstimatedTime.Value);
                }
            }

            // Stores the result of DateTimeUtils.TimeSpanToUnixTimeMs cast to long, so the JSON
            // value is whatever that helper returns for the given span.
            set
            {
                JsonEstimatedTime = (long)DateTimeUtils.TimeSpanToUnixTimeMs(value);
            }
        }

        /// <summary>
        /// Only the exact string "on" counts as checked; null, "off" or any other text reads as
        /// false, and writing always stores "on" or "off".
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

        [JsonProperty(PropertyName = "subElements")]
        public IList<TaskSubElement> SubElements { get; set; }

        [JsonProperty(PropertyName = "status")]
        public string JsonStatus { get; set; }
        /// <summary>
        /// Maps "STARTED" and "FINISHED"; any other or null string reads as NoStatus, and setting
        /// NoStatus stores null.
        /// </summary>
        [JsonIgnore]
        public TaskStatus Status
        {
            get
            {
                switch (JsonStatus)
                {
                    case "STARTED": return TaskStatus.Started;
                    case "FINISHED": return TaskStatus.Finished;
                    default: return TaskStatus.NoStatus;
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
        public bool? Known { get; set; }

        [Obsolete("Service assumes property only deserializable but not serializable")]
        [JsonProperty(PropertyName = "percent")]
        public int? Percent { get; set; }

        #endregion Properties
        #region NonJsonMembersAccessors

        /// <summary>
        /// Builds a new list on each read, so adding to or removing from the result does not change
        /// SubElements; it is null when SubElements is null.
        /// </summary>
        [JsonIgnore]
        public ICollection<BCWipeFamilyJsonDalObject> Collection => SubElements?.Cast<BCWipeFamilyJsonDalObject>().ToList();

        [JsonIgnore]
        public override string JsonEntityName
        {
            get { return "element"; }
        }

        #endregion NonJsonMembersAccessors

        #endregion Members

        #region Methods

        #region Constructors

        public TaskElement()
        {
        }

        #endregion Constructors

        #region Other Methods

        #region Copy

        /// <summary>
        /// Re-parents sub-elements and volumes only; registry keys and file sets get their parent
        /// when added through AddRegKey or AddFiles.
        /// </summary>
        public override void SetParent(JsonDalObject obj)
        {
            base.SetParent(obj);

            if (SubElements != null)
            {
                foreach (TaskSubElement element in SubElements)
                {
                    element.SetParent(this);
                }
            }

            if (Volumes != null)
            {
                foreach (Volume volume in Volumes)
                {
                    volume.SetParent(this);
                }
            }
        }

        /// <summary>
        /// Id is copied unconditionally, so this instance takes on the source's identity; the other
        /// fields follow the same only-when-set rule as Task.
        /// </summary>
        public override void UpdateValuePublicPropertiesFrom(TaskElement e)
        {
            Id = e.Id;

            if (e.DisplayName != null)
            {
                DisplayName = e.DisplayName;
            }

            if (e.FilesCount.HasValue)
            {
                FilesCount = e.FilesCount;
            }

            if (e.JsonEstimatedTime.HasValue)
            {
                JsonEstimatedTime = e.JsonEstimatedTime;
            }

            if (e.Size.HasValue)
            {
                Size = e.Size;
            }

            if (e.JsonChecked != null)
            {
                JsonChecked = e.JsonChecked;
            }

            if (e.Percent.HasValue)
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
        /// Merges four child lists, each by its own key: sub-elements by Id, registry keys by Name,
        /// file sets by StringRepresentation and volumes by Uuid. Each pass updates matches in
        /// place, adds clones of new items, then removes local items the source lacks, so a null
        /// list in the source empties the matching local list.
        /// </summary>
        public override void UpdateReferencePublicPropertiesFrom(TaskElement element)
        {
            if (element.SubElements != null)
            {
                foreach (TaskSubElement subElement in element.SubElements)
                {
                    TaskSubElement s = GetSubElement(subElement.Id);

                    if (s != null)
                    {
                        s.UpdateValuePublicPropertiesFrom(subElement);
                        s.UpdateReferencePublicPropertiesFrom(subElement);
                    }
                    else
                    {
                        // AddSubElement clones its argument again and sets the parent on that
                        // copy.
                        AddSubElement(subElement.Clone());
                    }
                }
            }

            IList<TaskSubElement> subElementsForDeletion = new List<TaskSubElement>();

            if (SubElements != null)
            {
                foreach (TaskSubElement subElement in SubElements)
                {
                    if (element.GetSubElement(subElement.Id) == null)
                    {
                        subElementsForDeletion.Add(subElement);
                    }
                }
            }

            // Runs outside the null check above; when SubElements is null the deletion list is
            // empty, so this loop does nothing.
            foreach (TaskSubElement subElementForDeletion in subElementsForDeletion)
            {
                SubElements.Remove(subElementForDeletion);
            }

            if (element.RegKeys != null)
            {
                foreach (RegKey regKey in element.RegKeys)
                {
                    RegKey r = GetRegKey(regKey.Name);

                    if (r != null)
                    {
                        r.UpdateValuePublicPropertiesFrom(regKey);
                        r.UpdateReferencePublicPropertiesFrom(regKey);
                    }
                    else
                    {
                        AddRegKey(regKey.Clone());
                    }
                }
            }

            IList<RegKey> regKeysForDeletion = new List<RegKey>();

            if (RegKeys != null)
            {
                foreach (RegKey regKey in RegKeys)
                {
                    if (element.GetRegKey(regKey.Name) == null)
                    {
                        regKeysForDeletion.Add(regKey);
                    }
                }
            }

            foreach (RegKey regKeyForDeletion in regKeysForDeletion)
            {
                RegKeys.Remove(regKeyForDeletion);
            }

            if (element.Files != null)
            {
                foreach (Files files in element.Files)
                {
                    // GetFiles trims the value it looks up but compares it with the stored
                    // representation as is.
                    Files f = GetFiles(files.StringRepresentation);

                    if (f != null)
                    {
                        f.UpdateValuePublicPropertiesFrom(files);
                        f.UpdateReferencePublicPropertiesFrom(files);
                    }
                    else
                    {
                        AddFiles(files.Clone());
                    }
                }
            }

            IList<Files> filesForDeletion = new List<Files>();

            if (Files != null)
            {
                foreach (Files files in Files)
                {
                    if (element.GetFiles(files.StringRepresentation) == null)
                    {
                        filesForDeletion.Add(files);
                    }
                }
            }

            foreach (Files filesForDeletion1 in filesForDeletion)
            {
                Files.Remove(filesForDeletion1);
            }

            if (element.Volumes != null)
            {
                foreach (Volume volume in element.Volumes)
                {
                    Volume v = GetVolume(volume.Uuid);

                    if (v != null)
                    {
                        v.UpdateValuePublicPropertiesFrom(volume);
                        v.UpdateReferencePublicPropertiesFrom(volume);
                    }
                    else
                    {
                        AddVolume(volume.Clone());
                    }
                }
            }

            IList<Volume> volumesForDeletion = new List<Volume>();

            if (Volumes != null)
            {
                foreach (Volume volume in Volumes)
                {
                    if (element.GetVolume(volume.Uuid) == null)
                    {
                        volumesForDeletion.Add(volume);
                    }
                }
            }

            foreach (Volume volumeForDeletion in volumesForDeletion)
            {
                Volumes.Remove(volumeForDeletion);
            }
        }

        /// <summary>
        /// TaskElement carries no meta state, so the meta merge step has nothing to copy.
        /// </summary>
        public override void UpdateMetaPublicPropertiesFrom(TaskElement anotherObj)
        {
        }

        #endregion Copy
        #region JsonMembersAccessors

        /// <summary>
        /// True when this element has at least one file set of its own or any sub-element reports
        /// files; a null list counts as empty.
        /// </summary>
        [JsonIgnore]
        public bool HasFiles
        {
            get
            {
                if (Files != null && Files.Count > 0)
                {
                    return true;
                }

                if (SubElements != null)
                {
                    foreach (TaskSubElement subElement in SubElements)
                    {
                        if (subElement.HasFiles)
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
                    foreach (TaskSubElement subElement in SubElements)
                    {
                        if (subElement.HasRegKeys)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// A snapshot of the list is taken first so each recorded index still refers to its
        /// original position after earlier removals shift the live list. For each pair with equal
        /// names the later index is recorded, so the first occurrence of a name survives; for names
        /// A, B, A the indices recorded are [2] and the result is A, B.
        /// </summary>
        public void DistinctRegKeys()
        {
            if (RegKeys != null)
            {
                IList<RegKey> regKeys = new List<RegKey>();

                for (int i = 0; i < RegKeys.Count; i++)
                {
                    regKeys.Add(RegKeys[i]);
                }

                List<int> indices = new List<int>();

                for (int i = 0; i < RegKeys.Count; i++)
                {
                    for (int j = i + 1; j < RegKeys.Count; j++)
                    {
                        if (RegKeys[i].Name == RegKeys[j].Name)
                        {
                            indices.Add(Math.Max(i, j));
                        }
                    }
                }

                // An index can be recorded more than once when a name repeats three or more times;
                // the later Remove call for that item finds nothing and returns false.
                foreach (int i in indices)
                {
                    RegKeys.Remove(regKeys[i]);
                }
            }
        }

        #endregion JsonMembersAccessors
        #region OtherMethods

        #region ICollectionContaining

        /// <summary>
        /// Delegates Id generation to the owning Task so the new Id is unique among that task's
        /// elements; throws when Parent is null or is not a Task.
        /// </summary>
        public string GetTaskUniqueTaskElementId()
        {
            if (Parent != null && Parent is Task parentTask)
            {
                return parentTask.GetUniqueTaskElementId();
                
            }
            else
            {
                throw new InvalidCastException("Task element " + DisplayName + "(" + Id + ") parent is not a task.");
            }
        }

        /// <summary>
        /// A new Id adds a parented clone. An existing Id is not replaced: the incoming Files and
        /// RegKeys are appended to the existing sub-element in new lists, without cloning and
        /// without removing duplicates.
        /// </summary>
        public void AddSubElement(TaskSubElement subElement)
        {
            TaskSubElement existing = null;
            if ((existing = GetSubElement(subElement.Id)) == null)
            {
                TaskSubElement s = subElement.Clone();
                s.SetParent(this);

                if (SubElements == null)
                {
                    SubElements = new List<TaskSubElement>();
                }

                SubElements.Add(s);
            }
            else
            {
                if (subElement.Files != null)
                {
                    existing.Files = (existing.Files ?? new List<Files>()).Concat(subElement.Files).ToList();
                }

                if (subElement.RegKeys != null)
                {
                    existing.RegKeys = (existing.RegKeys ?? new List<RegKey>()).Concat(subElement.RegKeys).ToList();
                }
            }
        }
        /// <summary>
        /// Entry point for the ICollectionContaining contract; only TaskSubElement instances are
        /// accepted, anything else throws ArgumentException.
        /// </summary>
        public void Add(BCWipeFamilyJsonDalObject obj)
        {
            if (obj is TaskSubElement subElement)
            {
                AddSubElement(subElement);
            }
            else
            {
                throw new ArgumentException("Argument is not castable to the TaskSubElement class.", "obj");
            }
        }

        #endregion ICollectionContaining
        #region Other

        /// <summary>
        /// Like the other Add methods, adds a parented clone and creates the list on first use.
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

        public void AddRegKey(RegKey regKey)
        {
            RegKey r = regKey.Clone();
            r.SetParent(this);

            if (RegKeys == null)
            {
                RegKeys = new List<RegKey>();
            }

            RegKeys.Add(r);
        }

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

        public RegKey GetRegKey(string name)
        {
            if (RegKeys != null)
            {
                foreach (RegKey r in RegKeys)
                {
                    if (r.Name == name)
                        return r;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first file set whose representation equals the trimmed argument, or null.
        /// </summary>
        public Files GetFiles(string representation)
        {
            if (Files != null)
            {
                foreach (Files f in Files)
                {
                    if (f.StringRepresentation == representation.Trim())
                        return f;
                }
            }

            return null;
        }

        /// <summary>
        /// Matches on the trimmed Uuid; returns null when Volumes is null or nothing matches.
        /// </summary>
        public Volume GetVolume(string uuid)
        {
            if (Volumes != null)
            {
                foreach (Volume v in Volumes)
                {
                    if (v.Uuid == uuid.Trim())
                        return v;
                }
            }

            return null;
        }

        public TaskSubElement GetSubElement(string id)
        {
            if (SubElements != null)
            {
                foreach (TaskSubElement s in SubElements)
                {
                    if (s.Id == id)
                        return s;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null for an unknown Id rather than throwing.
        /// </summary>
        public TaskSubElement this[string id] => GetSubElement(id);

        #endregion Other

        #endregion OtherMethods

        #endregion Other Methods
        #endregion Methods
    }

    public class TaskSetOptions : BCWipeJsonDalObject<TaskSetOptions>
    {
        #region Members
        #region JsonMembers

        [JsonProperty(PropertyName = "wipeScheme")]
        public string WipeSchemeName { get; set; }

        [JsonProperty(PropertyName = "verifyLastPass")]
        public bool? VerifyLastPass { get; set; }

        [JsonProperty(PropertyName = "wipeFileSlacks")]
        public bool? WipeFileSlacks { get; set; }

        [JsonProperty(PropertyName = "wipeDirectorySlacks")]
        public bool? WipeDirectorySlacks { get; set; }

        [JsonProperty(PropertyName = "wipeNtfsMftRecords")]
        public bool? WipeNtfsMftRecords { get; set; }

        [JsonProperty(PropertyName = "wipeNtfsTransactionLogFile")]
        public bool? WipeNtfsTransactionLogFile { get; set; }

        [JsonProperty(PropertyName = "writeLog")]
        public bool? WriteLog { get; set; }

        [JsonProperty(PropertyName = "logFilePath")]
        public string LogFilePath { get; set; }

        [JsonProperty(PropertyName = "useSkippedList")]
        public bool? UseSkippedList { get; set; }

        [JsonProperty(PropertyName = "skippedList")]
        public IList<string> SkippedList { get; set; }

        #endregion JsonMembers
        #region NonJsonMembers

        [JsonIgnore]
        public override string JsonEntityName
        {
            get { return "options"; }
        }
        #endregion NonJsonMembers
        #endregion
        #region Methods
        #region Other Methods

        /// <summary>
        /// Unlike the Task and TaskElement merges, every field is copied even when the source value
        /// is null, so a sparse source clears local options.
        /// </summary>
        public override void UpdateValuePublicPropertiesFrom(TaskSetOptions options)
        {
            VerifyLastPass = options.VerifyLastPass;
            WipeDirectorySlacks = options.WipeDirectorySlacks;
            WipeFileSlacks = options.WipeFileSlacks;
            WipeNtfsMftRecords = options.WipeNtfsMftRecords;
            WipeNtfsTransactionLogFile = options.WipeNtfsTransactionLogFile;
            WipeSchemeName = options.WipeSchemeName;
            WriteLog = options.WriteLog;
            LogFilePath = options.LogFilePath;
            UseSkippedList = options.UseSkippedList;
        }

        /// <summary>
        /// Refills the existing SkippedList instance when there is one instead of replacing it, so
        /// holders of that reference see the new entries; a null source list leaves the local list
        /// unchanged.
        /// </summary>
        public override void UpdateReferencePublicPropertiesFrom(TaskSetOptions options)
        {
            if (options.SkippedList != null)
            {
                if (SkippedList != null)
                {
                    SkippedList.Clear();
                }
                else
                {
                    SkippedList = new List<string>();
                }

                foreach (string dir in options.SkippedList)
                {
                    SkippedList.Add(dir);
                }
            }
        }

        public override void UpdateMetaPublicPropertiesFrom(TaskSetOptions anotherObj)
        {
        }

        /// <summary>
        /// Options have no child objects to re-parent, so only the base link is set.
        /// </summary>
        public override void SetParent(JsonDalObject obj)
        {
            base.SetParent(obj);
        }
        #endregion Other Methods
        #endregion Methods
    }
    #endregion
}
