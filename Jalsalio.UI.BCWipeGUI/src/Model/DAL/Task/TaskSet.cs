/*
 * Models a task set for JSON serialization: a list of Task objects plus options, a schedule,
 * status, size and timing fields. Child options, schedule and tasks are linked back to this set
 * through SetParent. Typed properties such as Status, AssignedDate and EstimatedTime wrap raw
 * JSON-mapped fields, converting between enum values, local DateTime or TimeSpan values and
 * millisecond counts. The Update*From methods merge a freshly received copy into an existing
 * instance, covering value fields, the task list matched by Id, and UI-only meta fields.
 * LastStatus text is split at its last space into a message part and a final token holding a hex
 * millisecond time for display.
 */
using Jalsalio.UI.BCWipeGUI.Model.DAL.Interfaces;
using Jalsalio.UI.BCWipeGUI.Model.DAL.Schedule;
using Jalsalio.UI.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalsalio.UI.BCWipeGUI.Model.DAL.Task
{
    /// <summary>
    /// Task set whose JSON entity name is taskSet; through ICollectionContaining it also exposes
    /// Tasks as a generic collection via Collection and Add.
    /// </summary>
    public class TaskSet : BCWipeJsonDalObject<TaskSet>, ICollectionContaining
    {
        public const string ServiceDefinedNameTransparentWiping = "transparentWipingTask";
        public const string ServiceDefinedNameSwapFileEncryption = "swapFileEncryptionTask";
        /// <summary>
        /// Sentinel for an id that has not been assigned; it is the default for Id here and for
        /// TaskSetId in TaskSetState.
        /// </summary>
        public const long IdUndefined = -1;
        public const string DisplayNameTransparentWiping = "transparentWipingTask";
        public const string DisplayNameSwapFileEncryption = "swapFileEncryptionTask";
        public const string DisplayNameUserHistoryUpper = "USER_HISTORY_TASK";

        /// <summary>
        /// Raw status text as it appears in JSON; code reads and writes it through Status, which
        /// maps the known strings to TaskSetStatus values.
        /// </summary>
        [JsonProperty(PropertyName = "status"), Obsolete("A low level JSON serialization code, should not be called directly")]
        public string JsonStatus { get; set; }
        [JsonIgnore]
        public DateTime AssignedDate
        {
            get
            {
                // A null timestamp reads as DateTime.MinValue, and so does one whose conversion
                // throws ArgumentException, so this getter does not propagate that exception.
                try
                {
                    return JsonAssignedDate.HasValue ? DateTimeUtils.UnixTimeMsToLocalDateTime(JsonAssignedDate.Value) : DateTime.MinValue;
                }
                catch (ArgumentException)
                {
                    return DateTime.MinValue;
                }
            }
            set => JsonAssignedDate = DateTimeUtils.LocalDateTimeToUnixTimeMs(value);
        }
        [JsonIgnore]
        public TaskSetStatus Status
        {
            get
            {
                // Matching is exact and case-sensitive: null gives Undefined, while any other
                // unlisted text, such as QUEUED_ASAP, ARRIVED or lower-case finished, gives
                // NoStatus. TaskSetState.GetTaskSetStatus instead upper-cases first and maps
                // unknown text to Undefined.
                switch (JsonStatus)
                {
                    case null: return TaskSetStatus.Undefined;
                    case "ASSIGNED": return TaskSetStatus.Assigned;
                    case "MODIFIED": return TaskSetStatus.Modified;
                    case "DELETED": return TaskSetStatus.Deleted;
                    case "ERROR": return TaskSetStatus.Error;
                    case "STARTED": return TaskSetStatus.Started;
                    case "STOPPED": return TaskSetStatus.Stopped;
                    case "QUEUED": return TaskSetStatus.Queued;
                    case "FINISHED": return TaskSetStatus.Finished;
                    case "PAUSE": return TaskSetStatus.Pause;
                    case "RESUME": return TaskSetStatus.Resume;
                    case "DETAILS": return TaskSetStatus.Details;
                    default: return TaskSetStatus.NoStatus;
                }
            }
            set
            {
                // Undefined clears the raw field to null. NoStatus and every value without a case
                // here, such as QueuedAsap, IsNotStarted or Arrived, write NO_STATUS, so they read
                // back as NoStatus rather than as themselves.
                switch (value)
                {
                    case TaskSetStatus.Undefined: JsonStatus = null; break;
                    case TaskSetStatus.Assigned: JsonStatus = "ASSIGNED"; break;
                    case TaskSetStatus.Modified: JsonStatus = "MODIFIED"; break;
                    case TaskSetStatus.Deleted: JsonStatus = "DELETED"; break;
                    case TaskSetStatus.Error: JsonStatus = "ERROR"; break;
                    case TaskSetStatus.Started: JsonStatus = "STARTED"; break;
                    case TaskSetStatus.Stopped: JsonStatus = "STOPPED"; break;
                    case TaskSetStatus.Queued: JsonStatus = "QUEUED"; break;
                    case TaskSetStatus.Finished: JsonStatus = "FINISHED"; break;
                    case TaskSetStatus.Pause: JsonStatus = "PAUSE"; break;
                    case TaskSetStatus.Resume: JsonStatus = "RESUME"; break;
                    case TaskSetStatus.Details: JsonStatus = "DETAILS"; break;
                    default: JsonStatus = "NO_STATUS"; break;
                }
            }
        }
        [JsonProperty(PropertyName = "displayName")]
        public string DisplayName { get; set; }
        [JsonProperty(PropertyName = "taskSetId")]
        public long Id { get; set; } = IdUndefined;
        [JsonProperty(PropertyName = "size")]
        public long? Size { get; set; }
        [JsonProperty(PropertyName = "filesCount")]
        public long? FilesCount { get; set; }
        [JsonIgnore]
        public TimeSpan EstimatedTime
        {
            // A null raw value reads as TimeSpan.MinValue. The raw field starts at 0, so a new
            // instance reads as the conversion of 0 ms until set.
            get => JsonEstimatedTime.HasValue ? DateTimeUtils.MillisecondsToTimeSpan(JsonEstimatedTime.Value) : TimeSpan.MinValue;
            set => JsonEstimatedTime = DateTimeUtils.TimeSpanToUnixTimeMs(value);
        }
        [JsonProperty(PropertyName = "estimatedTime"), Obsolete("A low level JSON serialization code, should not be called directly")]
        public long? JsonEstimatedTime { get; set; } = 0;
        [JsonProperty(PropertyName = "options")]
        public TaskSetOptions Options
        {
            get => _options;
            set
            {
                // The new options are stored first and then linked back to this set; a null value
                // is stored as is and SetParent is not called.
                _options = value;
                _options?.SetParent(this);
            }
        }
        [JsonProperty(PropertyName = "schedule")]
        public Schedule.Schedule Schedule
        {
            get => _schedule;
            set
            {
                // As with Options, the assigned schedule is linked back to this set; null is
                // allowed and is what the constructor assigns.
                _schedule = value;
                _schedule?.SetParent(this);
            }
        }
        [JsonProperty(PropertyName = "assignedDate"), Obsolete("A low level JSON serialization code, should not be called directly")]
        public long? JsonAssignedDate { get; set; } = 0;
        [JsonProperty(PropertyName = "tasks")]
        public IList<Task> Tasks { get; set; } = new List<Task>();
        [JsonProperty(PropertyName = "lastStatus")]
        public string LastStatus { get; set; }

        /// <summary>
        /// UI-side progress value, excluded from JSON; UpdateMetaPublicPropertiesFrom copies it
        /// between instances.
        /// </summary>
        [JsonIgnore]
        public double MetaPercent { get; set; }
        [JsonIgnore]
        public TaskSetState MetaState { get; set; }
        [JsonIgnore]
        public ICollection<BCWipeJsonDalObject> Collection => Tasks?.Cast<BCWipeJsonDalObject>().ToList();

        [JsonIgnore]
        private TaskSetOptions _options;
        [JsonIgnore]
        private Schedule.Schedule _schedule;
        
        public TaskSet()
        {
            // AssignedDate starts as the current local time. Newtonsoft.Json runs this constructor
            // before it populates properties, so an assignedDate present in the JSON replaces this
            // value.
            this.AssignedDate = DateTime.Now;
            this.Schedule = null;
        }

        #region [ IJsonDALObject ]
        [JsonIgnore]
        public override string JsonEntityName => "taskSet";

        public override void UpdateValuePublicPropertiesFrom(TaskSet ts)
        {
            // Dates, counts and size are always overwritten from ts, even with null, and Id is
            // copied as is. The raw status and DisplayName are kept when ts has null for them.
            JsonAssignedDate = ts.JsonAssignedDate;
            JsonEstimatedTime = ts.JsonEstimatedTime;
            if (ts.JsonStatus != null)
                JsonStatus = ts.JsonStatus;
            Id = ts.Id;
            if (ts.DisplayName != null)
                DisplayName = ts.DisplayName;
            FilesCount = ts.FilesCount;
            Size = ts.Size;
            // When ts has no status (raw status null, so Undefined) its LastStatus is copied even
            // when null, clearing ours. Otherwise a null LastStatus in ts leaves ours untouched.
            if (ts.Status == TaskSetStatus.Undefined)
                LastStatus = ts.LastStatus;
            else
                if (ts.LastStatus != null)
                LastStatus = ts.LastStatus;
        }

        public override void UpdateReferencePublicPropertiesFrom(TaskSet taskSet)
        {
            // Synchronises Tasks with taskSet by Id. Tasks missing from taskSet are collected
            // first and removed in a second loop, because removing from Tasks while enumerating it
            // in the same foreach would invalidate the enumerator.
            IList<Task> deleteList = new List<Task>();
            foreach (Task task in Tasks)
            {
                if (taskSet.GetTask(task.Id) == null)
                    deleteList.Add(task);
            }
            foreach(Task task in deleteList)
                Tasks.Remove(task);

            // Existing tasks are updated in place, value properties before reference properties,
            // so the objects already held stay the same. Unknown ids go through AddTask and are
            // stored as parented clones.
            foreach (Task nTask in taskSet.Tasks)
            {
                Task oTask = GetTask(nTask.Id);
                if (oTask != null)
                {
                    oTask.UpdateValuePublicPropertiesFrom(nTask);
                    oTask.UpdateReferencePublicPropertiesFrom(nTask);
                }
                else
                    AddTask(nTask);
            }

            // Options and Schedule are replaced by clones and never shared with taskSet; a null in
            // taskSet keeps the current value rather than clearing it.
            if (taskSet.Options != null)
                Options = taskSet.Options.Clone();
            if (taskSet.Schedule != null)
                Schedule = taskSet.Schedule.Clone();
        }

        public override void UpdateMetaPublicPropertiesFrom(TaskSet anotherObj)
        {
            // Copies only non-JSON state. MetaState is cloned when present, MetaPercent is always
            // copied, and per-task meta is copied for tasks found by Id. Tasks are neither added
            // nor removed here.
            if (anotherObj.MetaState != null)
                MetaState = anotherObj.MetaState.Clone();
            MetaPercent = anotherObj.MetaPercent;
            
            foreach (Task anotherTask in anotherObj.Tasks)
            {
                Task oldTask = GetTask(anotherTask.Id);
                if (oldTask != null)
                    oldTask.UpdateMetaPublicPropertiesFrom(anotherTask);
            }
        }

        [Obsolete("Not obsolete. Overriding is system-intended.")]
        public override TaskSet Clone()
        {
            // The copy's Id is assigned explicitly from this instance after base.Clone returns.
            TaskSet newTaskSet = base.Clone();
            newTaskSet.Id = Id;
            return newTaskSet;
        }
        #endregion

        #region [ Tasks manipulation methods ]
        public void AddTask(Task task)
        {
            // The stored task is a clone parented to this set, so the caller's instance is neither
            // added nor re-parented. A null Tasks list is created on demand.
            Task newClone = task.Clone();
            newClone.SetParent(this);
            if (Tasks == null)
                Tasks = new List<Task>();
            Tasks.Add(newClone);
        }

        public void Add(BCWipeJsonDalObject obj)
        {
            // Only Task instances are accepted; anything else throws ArgumentException naming obj.
            if (obj is Task task)
                AddTask(task);
            else
                throw new ArgumentException("Argument is not castable to the Task class.", nameof(obj));
        }

        public Task GetTask(long id)
        {
            // Linear search that returns the first task with the id, or null. With duplicate ids
            // the later ones are never returned. Tasks must be non-null here, unlike in AddTask.
            foreach (Task task in Tasks)
            {
                if (task.Id == id)
                    return task;
            }
            return null;
        }

        /// <summary>
        /// Replaces the task with specified id by the given task
        /// </summary>
        /// <param name="id"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        public bool SetTask(long id, Task t)
        {
            // Unlike AddTask, the given instance itself is stored, not a clone, and it is parented
            // to this set. Only the first matching slot is replaced; false means no task had the
            // id.
            for (int i = 0; i < Tasks.Count; i++)
                if (Tasks[i].Id == id)
                {
                    t.SetParent(this);
                    Tasks[i] = t;
                    return true;
                }
            return false;
        }

        public Task this[long id] => GetTask(id);

        public Task GetTask(TaskType type)
        {
            // Returns the first task of the given type, or null when none matches.
            foreach (Task task in Tasks)
            {
                if (task.Type == type)
                    return task;
            }
            return null;
        }

        public Task this[TaskType type] => GetTask(type);
        #endregion

        /// <summary>
        /// Gets unique task set id assigned to the current user.
        /// </summary>
        /// <returns>Unique id.</returns>
        /// <exception cref="InvalidCastException"/>
        public long GetUserUniqueTaskSetId()
        {
            // New ids come from the owning User. A null parent or any other parent type falls
            // through to the InvalidCastException.
            if (Parent != null)
            {
                if (Parent is User user)
                {
                    return user.GetNewTaskSetId();
                }
            }
            throw new InvalidCastException($"Task set {DisplayName}({Id}) parent is not a user.");
        }

        public DateTime? LastStatusDateTime
        {
            get
            {
                // LastStatus is expected as message text, a space, then a final token whose
                // characters after the first two are a hex millisecond count; any other shape
                // yields null.
                if (string.IsNullOrEmpty(LastStatus))
                    return null;
                var splittedStatus = LastStatus.Split(' ');
                // At least one space is required, and the last token needs two or more characters.
                // A token of exactly two leaves an empty hex part, which TryParse rejects.
                if ((splittedStatus != null) && (splittedStatus.Length >= 2) && (splittedStatus[splittedStatus.Length - 1].Length >= 2))
                {
                    // The substring starts two characters into the last token: for a last token
                    // ab1F4 the parsed text is 1F4, which is 500 ms. The parsed ulong is cast to
                    // long before conversion.
                    ulong unixTime = 0;
                    // The FormatException, OverflowException and ArgumentNullException should never occur in this statement.
                    if (ulong.TryParse(LastStatus.Substring(LastStatus.Length - splittedStatus[splittedStatus.Length - 1].Length + 2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out unixTime))
                    {
                        try
                        {
                            // An ArgumentException from the conversion gives null instead of
                            // propagating.
                            return DateTimeUtils.UnixTimeMsToLocalDateTime((long)unixTime);
                        }
                        catch (ArgumentException)
                        {
                            return null;
                        }
                    }
                }
                return null;
            }
        }

        public string LastStatusStatusString
        {
            get
            {
                // Returns the text before the last space. For "Wiping done 12ab" (16 characters,
                // last token 4) the start index is 16 - 4 - 1 = 11, giving "Wiping done".
                if (string.IsNullOrEmpty(LastStatus))
                    return string.Empty;
                var splittedStatus = LastStatus.Split(' ');
                if ((splittedStatus == null) || (splittedStatus.Length == 0))
                    return TaskSetState.GetTaskSetJsonStatus(Status);

                // With no space the only token is the whole string and the index is -1; with only
                // a leading space it is 0. Both cases return the empty string.
                var startIndex = LastStatus.Length - splittedStatus[splittedStatus.Length - 1].Length - 1;
                if (startIndex > 0 && LastStatus.Length >= startIndex && LastStatus.Length - splittedStatus[splittedStatus.Length - 1].Length - 1 > 0)
                    return LastStatus.Substring(0, LastStatus.Length - splittedStatus[splittedStatus.Length - 1].Length - 1);

                return string.Empty;
            }
        }

        public string LastStatusDisplay
        {
            get
            {
                // Shows the raw LastStatus when no time parses from it; otherwise it shows the
                // message part plus the time in the current culture's g (short date, short time)
                // format.
                if (string.IsNullOrEmpty(LastStatus))
                    return null;
                var splittedStatus = LastStatus.Split(' ');
                if (!LastStatusDateTime.HasValue)
                    return LastStatus;
                if ((splittedStatus == null) || (splittedStatus.Length == 0))
                    return TaskSetState.GetTaskSetJsonStatus(Status);

                return LastStatusStatusString + " " + LastStatusDateTime.Value.ToString("g");
            }
        }
    }
}
