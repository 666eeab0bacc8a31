/*
 * Models one task set as a JSON data object: a display name, size and file count, a list of Task
 * children, optional options and schedule, and a status stored as a JSON string with a typed enum
 * view. Dates and durations are stored as millisecond longs and exposed as DateTime and TimeSpan
 * wrappers that fall back to minimum values. Children are pointed back at this set through
 * SetParent whenever they are added or reparented. The three Update…From methods merge another
 * instance in stages: plain values, then tasks, options and schedule, then progress meta data.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Interfaces;
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Jalsalio.UI.Utils;
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks
{
    public class TaskSet : BCWipeFamilyJsonDalObject<TaskSet>, ICollectionContaining
    {
        #region Misc. constants

        /// <summary>
        /// Default unitinialized progress bar value.
        /// <seealso cref="MetaPercent"/>
        /// </summary>
        public const int PercentUninitialized = -2;

        /// <summary>
        /// Undefined (dummy) value for the task set ID.
        /// </summary>
        public const long IdUndefined = -1;

        /// <summary>
        /// IsUserHistory compares this against DisplayName after upper-casing it, so this text
        /// matches in any casing.
        /// </summary>
        public const string DisplayNameUserHistoryUpper = "USER_HISTORY_TASK";

        public const string DisplayNameTransparentWiping = "transparentWipingTask";
        public const string DisplayNameSwapFileEncryption = "swapFileEncryptionTask";

        #endregion // Misc. constants

        #region Constructors
        /// <summary>
        /// Sets the assigned date to the current local time, which replaces the zero default of
        /// JsonAssignedDate; the schedule starts empty.
        /// </summary>
        public TaskSet()
        {
            this.AssignedDate = DateTime.Now;
            this.Schedule = null;
        }
        #endregion // Constructors

        #region JSON Serialization

        [JsonIgnore]
        public override string JsonEntityName => "taskSet";

        /// <summary>
        /// Reads and writes JsonAssignedDate. A missing value, or one the conversion rejects with
        /// ArgumentException, reads as DateTime.MinValue instead of throwing.
        /// </summary>
        [JsonIgnore()]
        public DateTime AssignedDate
        {
            get
            {
                try
                {
                    return (JsonAssignedDate.HasValue)? DateTimeUtils.UnixTimeMsToLocalDateTime(JsonAssignedDate.Value) : DateTime.MinValue;
                }
                catch (ArgumentException ex)
                {
                    return DateTime.MinValue;
                }
            }
            // Stored as milliseconds through DateTimeUtils; the getter reverses the conversion.
            set { JsonAssignedDate = DateTimeUtils.LocalDateTimeToUnixTimeMs(value); }
        }

        /// <summary>
        /// The title of where this task is created from. Example: USER_HISTORY.
        /// </summary>
        [JsonProperty(PropertyName = "displayName")]
        public string DisplayName { get; set; }

        /// <summary>
        /// Total length of files in bytes. It is >= 0 if defined, else -1.
        /// </summary>
        [JsonProperty(PropertyName = "size")]
        public long? Size { get; set; }

        /// <summary>
        /// The TaskSet Id.
        /// </summary>
        [JsonProperty(PropertyName = "taskSetId")]
        public long Id { get; set; } = IdUndefined;


        /// <summary>
        /// Sorting files by count. Dummy value.
        /// </summary>
        [JsonProperty(PropertyName = "filesCount")]
        public long? FilesCount { get; set; }

        [JsonProperty(PropertyName = "tasks")]
        public IList<Task> Tasks { get; set; } = new List<Task>();

        /// <summary>
        /// A null JsonEstimatedTime reads as TimeSpan.MinValue; otherwise the stored milliseconds
        /// are converted back to a TimeSpan.
        /// </summary>
        [JsonIgnore()]
        public TimeSpan EstimatedTime
        {
            get
            {
                if (!JsonEstimatedTime.HasValue)
                {
                    return TimeSpan.MinValue;
                }
                return DateTimeUtils.MillisecondsToTimeSpan(JsonEstimatedTime.Value);
            }
            set { JsonEstimatedTime = DateTimeUtils.TimeSpanToUnixTimeMs(value); }
        }

        [JsonIgnore]
        private TaskSetOptions _options = null;

        /// <summary>
        /// Setting a non-null value also sets its parent to this set, so options that are
        /// deserialized or assigned here refer back to their owner.
        /// </summary>
        [JsonProperty(PropertyName = "options")]
        public TaskSetOptions Options
        {
            get { return _options; }
            set
            {
                _options = value;
                if (_options != null)
                {
                    _options.SetParent(this);
                }
            }
        }


        

        [JsonIgnore]
        private Schedule.Schedule _schedule = null;

        /// <summary>
        /// Same parent linking as Options: a non-null schedule is pointed at this set when
        /// assigned, and null just clears the field.
        /// </summary>
        [JsonProperty(PropertyName = "schedule")]
        public Schedule.Schedule Schedule
        {
            get{ return _schedule; }
            set
            {
                _schedule = value;
                if (_schedule != null)
                {
                    _schedule.SetParent(this);
                }
            }
        }
        [JsonProperty(PropertyName = "lastStatus")]
        public string LastStatus { get; set; }

        /// <summary>
        /// Duplicates <see cref="TaskSetState"/> for easy access.
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        [System.Obsolete("A low level JSON serialization code, should not be called directly")]
        public string JsonStatus { get; set; }

        /// <summary>
        /// The getter matches JsonStatus exactly and case-sensitively. Null reads as Undefined, and
        /// any other unlisted text, including NO_STATUS, reads as NoStatus. The setter writes null
        /// for Undefined. Statuses without a case here, such as QueuedAsap, IsNotStarted and
        /// Arrived, write NO_STATUS, so setting QueuedAsap reads back as NoStatus.
        /// </summary>
        [JsonIgnore]
        public TaskSetStatus Status
        {
            get
            {
                switch (JsonStatus)
                {
                    case null:
                        return TaskSetStatus.Undefined;
                    case TaskSetState.JsonStatusAssigned:
                        return TaskSetStatus.Assigned;
                    case TaskSetState.JsonStatusModified:
                        return TaskSetStatus.Modified;
                    case TaskSetState.JsonStatusDeleted:
                        return TaskSetStatus.Deleted;
                    case TaskSetState.JsonStatusError:
                        return TaskSetStatus.Error;
                    case TaskSetState.JsonStatusQueued:
                        return TaskSetStatus.Queued;
                    case TaskSetState.JsonStatusStarted:
                        return TaskSetStatus.Started;
                    case TaskSetState.JsonStatusStopped:
                        return TaskSetStatus.Stopped;
                    case TaskSetState.JsonStatusFinished:
                        return TaskSetStatus.Finished;
                    case TaskSetState.JsonStatusPaused:
                        return TaskSetStatus.Paused;
                    case TaskSetState.JsonStatusResumed:
                        return TaskSetStatus.Resumed;
                    case TaskSetState.JsonStatusDetails:
                        return TaskSetStatus.Details;
                    default:
                        return TaskSetStatus.NoStatus;
                }
            }
            set
            {
                switch (value)
                {
                    case TaskSetStatus.Undefined:
                        JsonStatus = null;
                        break;
                    case TaskSetStatus.Assigned:
                        JsonStatus = TaskSetState.JsonStatusAssigned;
                        break;
                    case TaskSetStatus.Modified:
                        JsonStatus = TaskSetState.JsonStatusModified;
                        break;
                    case TaskSetStatus.Deleted:
                        JsonStatus = TaskSetState.JsonStatusDeleted;
                        break;
                    case TaskSetStatus.Error:
                        JsonStatus = TaskSetState.JsonStatusError;
                        break;
                    case TaskSetStatus.Started:
                        JsonStatus = TaskSetState.JsonStatusStarted;
                        break;
                    case TaskSetStatus.Stopped:
                        JsonStatus = TaskSetState.JsonStatusStopped;
                        break;
                    case TaskSetStatus.Queued:
                        JsonStatus = TaskSetState.JsonStatusQueued;
                        break;
                    case TaskSetStatus.Finished:
                        JsonStatus = TaskSetState.JsonStatusFinished;
                        break;
                    case TaskSetStatus.Paused:
                        JsonStatus = TaskSetState.JsonStatusPaused;
                        break;
                    case TaskSetStatus.Resumed:
                        JsonStatus = TaskSetState.JsonStatusResumed;
                        break;
                    case TaskSetStatus.Details:
                        JsonStatus = TaskSetState.JsonStatusDetails;
                        break;
                    default:
                        JsonStatus = TaskSetState.JsonNoStatus;
                        break;
                }
            }
        }

        /// <summary>
        /// The date when was this task set assigned.
        /// </summary>
        [JsonProperty(PropertyName = "assignedDate")]
        [System.Obsolete("A low level JSON serialization code, should not be called directly")]
        public long? JsonAssignedDate { get; set; } = (long)0;

        [JsonProperty(PropertyName = "estimatedTime")]
        [System.Obsolete("A low level JSON serialization code, should not be called directly")]
        public long? JsonEstimatedTime { get; set; } = (long)0;
        #endregion // JSON Serialization

        #region Meta

        /// <summary>
        /// Ready estimate (0..100=%).
        /// </summary>
        [JsonIgnore()]
        public double MetaPercent { get; set; }

        /// <summary>
        /// The task state mainly received from Wiper and translated by Business Logic.
        /// </summary>
        [JsonIgnore()]
        public TaskSetState MetaState { get; set; }

        #endregion // Meta

        #region Non Public, non-DAL objects

        /// <summary>
        /// Builds a new list from Tasks on each call, so adding to or removing from the returned
        /// collection leaves Tasks unchanged. It is null when Tasks is null.
        /// </summary>
        [JsonIgnore]
        public ICollection<BCWipeFamilyJsonDalObject> Collection => Tasks?.Cast<BCWipeFamilyJsonDalObject>().ToList();

        ICollection<BCWipeFamilyJsonDalObject> ICollectionContaining.Collection => Tasks?.Cast<BCWipeFamilyJsonDalObject>().ToList();

        /// <summary>
        /// Compares the upper-cased display name, so "user_history_task" matches. A null name never
        /// counts as user history.
        /// </summary>
        [JsonIgnore]
        public bool IsUserHistory
        {
            get
            {
                return (DisplayName != null && DisplayName.ToUpper() == DisplayNameUserHistoryUpper);
            }
        }

        #endregion // Non DAL

        #region Methods
        /// <summary>
        /// Copies dates, id, counts and size unconditionally, and copies status and display name
        /// only when the source has them. LastStatus is copied even when null if the source status
        /// is Undefined (its JsonStatus is null); otherwise only a non-null value overwrites it.
        /// The method ends by adopting the source's parent, and through SetParent this also
        /// re-links options, schedule and tasks to this set.
        /// </summary>
        public override void UpdateValuePublicPropertiesFrom(TaskSet ts)
        {
            JsonAssignedDate = ts.JsonAssignedDate;
            JsonEstimatedTime = ts.JsonEstimatedTime;
            if (ts.JsonStatus != null)
                JsonStatus = ts.JsonStatus;
            Id = ts.Id;
            if (ts.DisplayName != null)
                DisplayName = ts.DisplayName;
            FilesCount = ts.FilesCount;
            Size = ts.Size;
            if (ts.Status == TaskSetStatus.Undefined)
            {
                LastStatus = ts.LastStatus;
            }
            else
            {
                if (ts.LastStatus != null)
                    LastStatus = ts.LastStatus;
            }
            
            
            SetParent(ts.Parent);
            
        }

        /// <summary>
        /// Syncs the task list to the source by Id in three passes. Tasks missing from the source
        /// are collected first and removed after the loop, because removing while enumerating Tasks
        /// would throw. Tasks found in both sets are updated in place, and new ones are added as
        /// clones. Options and schedule are replaced by clones only when the source has them; a
        /// null in the source keeps the current ones.
        /// </summary>
        public override void UpdateReferencePublicPropertiesFrom(TaskSet taskSet)
        {
            // clean tasks
            IList<Task> removed = new List<Task>();
            foreach (var t in Tasks)
            {
                if (taskSet.GetTask(t.Id) == null)
                {
                    removed.Add(t);
                }
            }
            foreach (var t in removed)
            {
                Tasks.Remove(t);
            }
            // add or update
            foreach (var tsk in taskSet.Tasks)
            {
                Task thisTaskSetTask = GetTask(tsk.Id);
                if (thisTaskSetTask != null)
                {
                    thisTaskSetTask.UpdateValuePublicPropertiesFrom(tsk);
                    thisTaskSetTask.UpdateReferencePublicPropertiesFrom(tsk);
                }
                else
                {
                    AddTask(tsk);
                }

            }
            if (taskSet.Options != null)
            {
                Options = taskSet.Options.Clone();
            }
            if (taskSet.Schedule != null)
                Schedule = taskSet.Schedule.Clone();
        }

        /// <summary>
        /// Copies progress meta data only. The meta state is cloned rather than shared, and a
        /// source task with no matching Id here is skipped rather than added.
        /// </summary>
        public override void UpdateMetaPublicPropertiesFrom(TaskSet anotherObj)
        {
            if (anotherObj.MetaState != null)
                MetaState = anotherObj.MetaState.Clone();
            MetaPercent = anotherObj.MetaPercent;
            foreach (Task tsk in anotherObj.Tasks)
            {
                if (GetTask(tsk.Id) != null)
                {
                    GetTask(tsk.Id).UpdateMetaPublicPropertiesFrom(tsk);
                }

            }

        }
        /// <summary>
        /// After base.Clone, Id is set explicitly so the copy keeps this set's Id.
        /// </summary>
        [Obsolete("Not obsolete. Overriding is system-intended.")]
        public override TaskSet Clone()
        {
            var clone = base.Clone();
            clone.Id = this.Id;
            return clone;
        }

        /// <summary>
        /// Runs on every reparent, so each current option, schedule and task object points at this
        /// set even after those members were replaced.
        /// </summary>
        public override void SetParent(JsonDalObject obj)
        {
            base.SetParent(obj);
            if (Options != null)
                Options.SetParent(this);
            if (Schedule != null)
                Schedule.SetParent(this);
            if (Tasks != null)
            {
                foreach (Task task in Tasks)
                {
                    task.SetParent(this);
                }
            }
        }

        /// <summary>
        /// Stores a clone parented to this set, so later changes to the caller's task do not reach
        /// the list. Creates the list first if it is null.
        /// </summary>
        public void AddTask(Task task)
        {
            var newTask = task.Clone();
            newTask.SetParent(this);
            if (Tasks == null)
                Tasks = new List<Task>();
            Tasks.Add(newTask);
        }

        /// <summary>
        /// Accepts only Task instances. Any other object, or null, raises ArgumentException.
        /// </summary>
        public void Add(BCWipeFamilyJsonDalObject obj)
        {
            if (obj is Task task)
            {
                AddTask(task);
                return;
            }
            throw new ArgumentException("Argument is not castable to the Task class.", nameof(obj));
        }

        /// <summary>
        /// Linear search that returns the first task with the given Id, or null when none matches.
        /// With duplicate Ids, the later tasks are never returned.
        /// </summary>
        public Task GetTask(long id)
        {
            foreach (var t in Tasks)
            {
                if (t.Id == id)
                    return t;
            }
            return null;
        }

        /// <summary>
        /// Replaces the first task with the given Id at the same index. It stores the given object
        /// itself, not a clone, after parenting it. Returns false and adds nothing when no task has
        /// that Id.
        /// </summary>
        public bool SetTask(long id, Task t)
        {
            bool taskFound = false;
            int taskId;
            for (taskId = 0; taskId < Tasks.Count; taskId++)
            {
                if (Tasks[taskId].Id == id)
                {
                    taskFound = true;
                    break;
                }
            }
            if (taskFound)
            {
                t.SetParent(this);
                Tasks[taskId] = t;
                return true;
            }
            return false;
        }

        public Task this[long id] => GetTask(id);

        /// <summary>
        /// Returns the first task of the given type, or null.
        /// </summary>
        public Task GetTask(Task.TaskType type)
        {
            foreach (Task t in Tasks)
            {
                if (t.Type == type)
                    return t;
            }
            return null;
        }

        public Task this[Task.TaskType type] => GetTask(type);


        #region User Task Set
        /// <summary>
        /// Use this method to obtain taskSetId
        /// </summary>
        /// <returns></returns>
        public long GetUserUniqueTaskSetId()
        {

            // Only a User parent can supply a new id; a null or non-User parent ends in
            // InvalidCastException.
            if (Parent != null)
            {
                if (Parent is User user)
                {
                    return user.GetNewTaskSetId();
                }

            }
            throw new InvalidCastException($"Task set {DisplayName}({Id}) parent is not a user.");
        }

        #endregion // User Task Set

        /// <summary>
        /// For "STARTED xx1F", the tokens are "STARTED" and "xx1F". The substring starts at 12 - 4
        /// + 2 = 10, giving hex "1F" = 31, which is passed to
        /// DateTimeUtils.UnixTimeMsToLocalDateTime. Returns null for a single token, a last token
        /// shorter than two characters, a remainder that is not hex (including an empty one), or an
        /// ArgumentException from the conversion.
        /// </summary>
        [JsonIgnore]
        public DateTime? LastStatusDateTime
        {
            get
            {
                if (string.IsNullOrEmpty(LastStatus))
                    return null;

                string[] s = LastStatus.Split(' ');
                if (s != null && s.Length >= 2 && s[s.Length - 1].Length >= 2)
                {
                    ulong dateInMilliseconds = 0;
               
                    // The start index is the last token's start plus 2, which skips the prefix.
                    if (ulong.TryParse(LastStatus.Substring(LastStatus.Length - s[s.Length - 1].Length + 2),
                        NumberStyles.HexNumber, CultureInfo.InvariantCulture,
                        out dateInMilliseconds))
                    {
                        try
                        {
                            return DateTimeUtils.UnixTimeMsToLocalDateTime((long)dateInMilliseconds);
                        }
                        catch (ArgumentException ex)
                        {
                            return null;
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Returns LastStatus without its last token and the space before it: for "STARTED xx1F",
        /// 12 - 4 - 1 = 7 gives "STARTED". A single-token value gives a length of -1 and yields
        /// string.Empty.
        /// </summary>
        [JsonIgnore]
        public string LastStatusStatusString
        {
            get
            {
                if (string.IsNullOrEmpty(LastStatus))
                    return string.Empty;

                string[] s = LastStatus.Split(' ');
                if (s == null || s.Length == 0)
                {
                    return TaskSetState.GetTaskSetJsonStatus(Status);
                }

                var len = LastStatus.Length - s[s.Length - 1].Length - 1;
                if (len>0 && LastStatus.Length >= len)
                {
                    if ((LastStatus.Length - s[s.Length - 1].Length - 1) > 0)
                    {
                        var substring = LastStatus.Substring(0, LastStatus.Length - s[s.Length - 1].Length - 1);
                        return substring;
                    }    
                }
                
                return string.Empty;
            }
        }

        /// <summary>
        /// Falls back to the raw LastStatus when no timestamp can be parsed. Otherwise it joins the
        /// status text with the date in "g" format, the current culture's short date and short
        /// time.
        /// </summary>
        [JsonIgnore]
        public string LastStatusDisplay
        {
            get
            {
                if (string.IsNullOrEmpty(LastStatus))
                    return null;

                string[] s = LastStatus.Split(' ');
                if (!LastStatusDateTime.HasValue)
                {
                    return LastStatus;
                }
                if (s == null || s.Length == 0)
                {
                    return TaskSetState.GetTaskSetJsonStatus(Status);
                }
                return this.LastStatusStatusString + " " + LastStatusDateTime.Value.ToString("g");
            }
        }

        #endregion // Methods
    }
}
