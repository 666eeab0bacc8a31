/*
 * Defines the task record exchanged as JSON, whose fields cover every task kind: a type string,
 * timing and size figures, an element list for element-based tasks, and a body for transparent
 * wiping or swap-file encryption. Typed properties such as Type and EstimatedTime convert the raw
 * JSON fields on each read and write. Updating from another task runs as three separate passes:
 * value fields copied only when the source has them, reference content merged (bodies updated,
 * elements added, updated or removed by Id), and meta state cloned.
 */
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Jalsalio.UI.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Jalsalio.UI.BCWipeGUI.Model.DAL.Task
{
    /// <summary>
    /// WORKAROUND: 
    /// The boxing trick must be used with the datagrid to cast the collection of tasks to base type to enable draggin of rows
    /// The boxing can be done only in the viewmodel because Tasks cannot inherit from Collection
    /// </summary>
    public class Task : BCWipeJsonDalObject<Task>
    {
        #region Constants

        /// <summary>
        /// These are the values of "taskType"; Type converts between them and TaskType, and any
        /// other string reads as Undefined.
        /// </summary>
        public const string JsonTypeLocalHistory = "localHistoryTask";
        public const string JsonTypeInternetHistory = "internetHistoryTask";
        public const string JsonTypeTransparentWiping = "transparentWipingTask";
        public const string JsonTypeSwapFileEncryption = "swapFileEncryptionTask";
        public const string JsonTypeFreeSpace = "freeSpaceTask";
        public const string JsonTypeDeleteWithWiping = "deleteFilesTask";

        #endregion


        #region Private fields

        /// <summary>
        /// Local state only, never serialized.
        /// </summary>
        [JsonIgnore]
        private TaskState _metaState;


        #endregion


        #region Public properties

        [Obsolete("A low level JSON serialization code, should not be called directly")]
        [JsonProperty(PropertyName = "taskType")]
        public string JsonTaskType { get; set; }

        [Obsolete("A low level JSON serialization code, should not be called directly")]
        [JsonProperty(PropertyName = "estimatedTime")]
        public long? JsonEstimatedTime { get; set; }

        /// <summary>
        /// Stays null until deserialization or the first element add; element lookups treat null as
        /// an empty list.
        /// </summary>
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        [JsonProperty(PropertyName = "elements")]
        public ObservableCollection<TaskElement> AuxElements { get; set; }

        [Obsolete("A low level JSON serialization code, should not be called directly")]
        [JsonProperty(PropertyName = "bodyTW")]
        public TransparentWipingBody AuxTwBody { get; set; }

        [Obsolete("A low level JSON serialization code, should not be called directly")]
        [JsonProperty(PropertyName = "bodySFE")]
        public SwapFileEncryptionBody AuxSfeBody { get; set; }


        /// <summary>
        /// Serialized but computed from the numeric value of the Type enum, so a task without a
        /// recognised type string reports the value of Undefined; it has no setter.
        /// </summary>
        [JsonProperty(PropertyName = "taskId")]
        public long Id { get { return (int) Type; } }

        [JsonProperty(PropertyName = "enabled")]
        public bool? Enabled { get; set; }


        /// <summary>
        /// A null, empty or unrecognised type string reads as Undefined, and setting Undefined or
        /// any unlisted member stores an empty string, which in turn reads back as Undefined.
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
                return TaskType.Undefined;
            }
            set
            {
               switch(value)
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
        /// Provides access to derivative field of JSON prop
        /// </summary>
        [JsonIgnore]
        public TimeSpan EstimatedTime
        {
            get
            {
                // A missing value and a negative value both read as TimeSpan.MaxValue; otherwise
                // the value is taken as milliseconds, so 1500 reads as 1.5 seconds.
                if (IsEstimatedTimeInvalid || !JsonEstimatedTime.HasValue)
                {
                    return TimeSpan.MaxValue;
                }
                else
                {
                    return TimeSpan.FromMilliseconds(JsonEstimatedTime.Value);
                }
            }

            /// <summary>
            /// workaround to eliminate errors of the millisec float time calculation 
            /// where it's greater than 0.1 but less than 1, which equals 0 in a long datatype assignment
            /// </summary>
            set
            {
                // If the value stored at the moment is negative it becomes 0 whatever is assigned;
                // otherwise TotalMilliseconds is truncated, so 1.9 ms is stored as 1.
                JsonEstimatedTime = IsEstimatedTimeInvalid ? new long?(0) : JsonEstimatedTime = (long)value.TotalMilliseconds;
            }
        }

        [JsonProperty(PropertyName = "percent")]
        [Obsolete("Warning: service assumes property only deserializable but not serializable therefore set accessor usage with subsequent serialization is not supported")]
        public int? Percent { get; set; }

        /// <summary>
        /// Local state of a task determined on serveral param including but not limitated to progress percent.
        /// progress percent is wrong reliable source of task state.
        /// </summary>
        [JsonIgnore]
        public TaskState MetaState
        {
            get { return _metaState; }
            set { _metaState = value; }
        }


        [JsonIgnore]
        public bool IsEstimatedTimeInvalid
        {
            // A null value compares as false, so only a negative estimate counts as invalid, not a
            // missing one.
            get { return JsonEstimatedTime < 0; }
        }

        [JsonIgnore]
        public bool IsElementsTask
        {
            get
            {
                // DeleteWithWiping is reported by IsFilesTask instead, although
                // UpdateReferencePublicPropertiesFrom merges its elements like these three.
                return Type == TaskType.WipeInternetHistory || Type == TaskType.WipeLocalHistory || Type == TaskType.WipeFreeSpace;
            }
        }

        [JsonIgnore]
        public bool IsFilesTask
        {
            get
            {
                return Type == TaskType.DeleteWithWiping;
            }
        }

        [JsonIgnore]
        public bool IsTransparentWipingTask
        {
            get
            {
                return Type == TaskType.TransparentWiping;
            }
        }

        [JsonIgnore]
        public bool IsSwapFileEncryptionTask
        {
            get
            {
                return Type == TaskType.SwapFileEncryption;
            }
        }



        #endregion


        /// <summary>
        /// Leaves AuxElements null, and Type reads as Undefined because no type string is set yet.
        /// </summary>
        [Obsolete("A low level JSON serialization code. Should not be called directly, use derivative constructor instead")]
        public Task()
        {
            AuxElements = null;
        }


        #region Interfaces Implementation
        
        [JsonIgnore]
        public override string JsonEntityName
        {
            get
            {
                return "task";
            }
        }



        #region ICopyUpdatable<Task>

        /// <summary>
        /// Only fields present on the source are copied, so a partial update leaves the rest
        /// untouched; e.g. a source carrying only Percent = 40 changes Percent alone. JsonTaskType
        /// is copied as-is first, then Type, when recognised, rewrites it from the enum, so an
        /// unrecognised source string is still carried over.
        /// </summary>
        public override void UpdateValuePublicPropertiesFrom(Task t)
        {
            // Update value-like properties
            if (t.DisplayName != null)
            {
                this.DisplayName = t.DisplayName;
            }

            if (t.FilesCount.HasValue)
            {
                this.FilesCount = t.FilesCount;
            }

            if (t.JsonEstimatedTime.HasValue)
            {
                this.JsonEstimatedTime = t.JsonEstimatedTime;
            }

            if(t.Size.HasValue)
            {
                this.Size = t.Size;
            }
            
            if (t.Enabled.HasValue)
            {
                this.Enabled = t.Enabled;
            }

            if(t.JsonTaskType != null)
            {
                this.JsonTaskType = t.JsonTaskType;
            }

            if(t.Type != TaskType.Undefined)
            {
                this.Type = t.Type;
            }

            if(t.Percent.HasValue)
            {
                this.Percent = t.Percent;
            }

            // no reasons to copy Id

        }

        /// <summary>
        /// Only the body that matches the source's Type is updated, and it is created first if
        /// missing. For element-based types, elements are matched by Id: found ones are updated in
        /// place, new ones are added as clones, and ones absent from the source are removed; e.g.
        /// local ids {1,2} merged with source ids {2,3} update 2, add a clone of 3 and drop 1.
        /// </summary>
        public override void UpdateReferencePublicPropertiesFrom(Task anotherObj)
        {
            if(anotherObj.Type == TaskType.TransparentWiping && anotherObj.AuxTwBody != null)
            {
                if(AuxTwBody == null)
                {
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

            // element-based tasks are tasks and have elements
            if (anotherObj.Type == TaskType.WipeInternetHistory || anotherObj.Type == TaskType.WipeLocalHistory
                || anotherObj.Type == TaskType.DeleteWithWiping || anotherObj.Type == TaskType.WipeFreeSpace)
            {
                // add or update elements
                if(anotherObj.AuxElements != null)
                {
                    foreach (TaskElement element in anotherObj.AuxElements)
                    {
                        TaskElement thisExistingElement = GetElement(element.Id);

                        if (thisExistingElement != null)
                        {
                            thisExistingElement.UpdateValuePublicPropertiesFrom(element);
                            thisExistingElement.UpdateReferencePublicPropertiesFrom(element);

                        }
                        else
                        {
                            AddElement(element); // element construct unroll itself to ref prop 
                        }
                    }
                }

                // remove redundant elements
                IList<TaskElement> elementsToRemoveList = new List<TaskElement>();
                // Removals are collected first and applied after the loop because an
                // ObservableCollection cannot be changed while it is being enumerated. A source
                // with null AuxElements matches no Id, so every local element is removed.
                if (AuxElements != null)
                {
                    foreach (TaskElement thisElement in AuxElements)
                    {
                        if (anotherObj.GetElement(thisElement.Id) == null)
                        {
                            elementsToRemoveList.Add(thisElement);
                        }
                    }

                    foreach (TaskElement elementToRemove in elementsToRemoveList)
                    {
                        AuxElements.Remove(elementToRemove);
                    }
                }

            }
        }



        /// <summary>
        /// A null source state leaves the current state unchanged; otherwise the result of
        /// MetaState.Clone() is stored.
        /// </summary>
        public override void UpdateMetaPublicPropertiesFrom(Task anotherObj)
        {
            if (anotherObj.MetaState != null)
            {
                this.MetaState = anotherObj.MetaState.Clone();
            }
                

            // Other meta properties come here.

        }
        #endregion

        #endregion

        #region Methods
        /// <summary>
        /// Does not acttualy add element but clones it and added its clone to the collection of the task elements.
        /// Source object still has parent and this access chain point to the original 
        /// object that provided cloning source for the actaully added object.
        /// </summary>
        /// <param name="element"></param>
        private void AddElement(TaskElement element)
        {
            TaskElement clone = element.Clone();
            clone.SetParent(this);

            if (AuxElements == null)
            {
                AuxElements = new ObservableCollection<TaskElement>();
            }

            AuxElements.Add(clone);
        }

        /// <summary>
        /// Same Id lookup as in ElementsTask, used by the merge so that it works on any Task,
        /// including ones that are not ElementsTask.
        /// </summary>
        private TaskElement GetElement(string id)
        {

            if (AuxElements != null)
            {
                foreach (TaskElement el in this.AuxElements)
                {
                    if(el.Id == id)
                    {
                        return el;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Builds an Id by changing the last character of the highest existing Id in string order,
        /// or returns "1" for an empty list. StringUtils.GetNextChar supplies the replacement
        /// character; when it returns null, "a" is appended instead, so a highest Id of "7" would
        /// then become "7a".
        /// </summary>
        public string GetUniqueTaskElementId()
        {
            if (AuxElements == null || AuxElements.Count == 0)
                return "1";


            // OrderBy compares the ids as strings, so "10" sorts before "9" and "9" is taken as
            // the highest.
            string newId = AuxElements.OrderBy(element => element.Id).Last().Id;

            // newId was taken from an existing element, so the condition is false on the first
            // check and the loop exits at once.
            do
            {
                // Attention: This is a workaround. This is how to prevent DRT change the source. Don't move or remove this code!
            } while (!AuxElements.Any(element => element.Id == newId));

            char? nextChar = StringUtils.GetNextChar(newId[newId.Length - 1]);

            if (nextChar != null)
            {
                return newId.Substring(0, newId.Length - 1) + (char)nextChar; ;
            }
            else
            {
                return newId + "a";
            }
        }
        #endregion
    }
}
