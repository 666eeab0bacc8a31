namespace Jalsalio.UI.BCWipeGUI.Model.DAL.Task
{
    using System;
    using System.Collections.ObjectModel;
    using Newtonsoft.Json;

    using Jalsalio.UI.Shared.BCWipe.Model.DAL;
    using Jalsalio.UI.Utils;

    /// <summary>
    /// Task execution status DAL
    /// </summary>
    public class TaskState : BCWipeJsonDalObject<TaskState>
    {
        /// <summary>
        /// Used for Seriealization/Deserialization by Json.NET
        /// </summary>
        [JsonProperty(PropertyName = "taskType")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public string JsonTaskType { get; set; }

        /// <summary>
        /// A JSON value that corresponds to an undefined status of an executed task.
        /// </summary>
        public const string JsonNoStatus = "NO_STATUS";

        /// <summary>
        /// A JSON value that corresponds to a value of a status of a task that is yet not finished, i. e., in progress as being wiped.
        /// </summary>
        public const string JsonStatusStarted = "STARTED";

        /// <summary>
        /// A JSON value that corresponds to a value of a status of a task that is finished, i. e., whose source (a file, a directory, a system file, a space, etc.), have been wiped, and there is nothing to wipe anymore.
        /// </summary>
        public const string JsonStatusFinished = "FINISHED";

        /// <summary>
        /// Used for Seriealization/Deserialization by Json.NET
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        private string JsonStatus { get; set; }
        
        /// <summary>
        /// An identifier of the task the status corresponds to
        /// </summary>
        [JsonIgnore]
        public long TaskId
        {
            // The identifier is derived from the task type, not stored, so every status of the
            // same task type shares one TaskId.
            get
            {
                // Undefined and any unknown taskType string therefore map to the numeric value of
                // TaskType.Undefined.
                return (int)this.TaskType;
            }
        }

        /// <summary>
        /// When the status was put
        /// </summary>
        [JsonIgnore]
        public DateTime EventDate
        {
            get
            {
                // The wire value is Unix time in milliseconds; the getter converts it to local
                // time, so the JSON always holds the UTC-based number.
                return DateTimeUtils.UnixTimeMsToLocalDateTime(this.JsonEventDate);
            }
            set
            {
                this.JsonEventDate = DateTimeUtils.LocalDateTimeToUnixTimeMs(value);
            }
        }

        /// <summary>
        /// A task type for an associated execution status
        /// </summary>
        [JsonIgnore]
        public TaskType TaskType
        {
            get
            {
                // A missing taskType in the incoming JSON leaves this null; it reads as Undefined
                // rather than throwing.
                if (this.JsonTaskType != null)
                {
                    switch (this.JsonTaskType)
                    {
                        case "localHistoryTask":
                            return TaskType.WipeLocalHistory;
                        case "internetHistoryTask":
                            return TaskType.WipeInternetHistory;
                        case "deleteFilesTask":
                            return TaskType.DeleteWithWiping;
                        case "freeSpaceTask":
                            return TaskType.WipeFreeSpace;
                        case "transparentWipingTask":
                            return TaskType.TransparentWiping;
                        case "swapFileEncryptionTask":
                            return TaskType.SwapFileEncryption;
                        // Unrecognised strings from the service fall back to Undefined instead of
                        // failing deserialization.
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
                // This mapping must stay the exact inverse of the getter, or a value would not
                // survive a write and read back.
                switch (value)
                {
                    case TaskType.WipeLocalHistory:
                        this.JsonTaskType = "localHistoryTask";
                        break;
                    case TaskType.WipeInternetHistory:
                        this.JsonTaskType = "internetHistoryTask";
                        break;
                    case TaskType.DeleteWithWiping:
                        this.JsonTaskType = "deleteFilesTask";
                        break;
                    case TaskType.WipeFreeSpace:
                        this.JsonTaskType = "freeSpaceTask";
                        break;
                    case TaskType.TransparentWiping:
                        this.JsonTaskType = "transparentWipingTask";
                        break;
                    case TaskType.SwapFileEncryption:
                        this.JsonTaskType = "swapFileEncryptionTask";
                        break;
                    default:
                        // Undefined is written as an empty string, which the getter reads back as
                        // Undefined through the default branch.
                        this.JsonTaskType = string.Empty;
                        break;
                }
            }
        }

        /// <summary>
        /// Gets or sets a task status
        /// </summary>
        [JsonIgnore]
        public TaskStatus Status
        {
            get
            {
                // Any value other than STARTED or FINISHED, including NO_STATUS and null, reads as
                // NoStatus.
                switch (this.JsonStatus)
                {
                    case JsonStatusStarted:
                        return TaskStatus.Started;
                    case JsonStatusFinished:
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
                        this.JsonStatus = JsonStatusStarted;
                        break;
                    case TaskStatus.Finished:
                        this.JsonStatus = JsonStatusFinished;
                        break;
                    default:
                        // NoStatus is written as null rather than JsonNoStatus, so the status
                        // field carries no value for it.
                        this.JsonStatus = null;
                        break;
                }
            }
        }

        /// <summary>
        /// Gets or sets the task status code.
        /// </summary>
        [JsonProperty(PropertyName = "eventCode")]
        public long EventCode { get; set; }

        /// <summary>
        /// Gets or sets the detailed status info
        /// </summary>
        [JsonIgnore]
        public ObservableCollection<TaskElement> MetaElements { get; set; }

        /// <summary>
        /// Gets a string name to serialize this object's entity-type to JSON
        /// </summary>
        [JsonIgnore]
        public override string JsonEntityName
        {
            get
            {
                return "taskStatus";
            }
        }

        /// <summary>
        /// Updates object with a given one's value properties
        /// </summary>
        /// <param name="status"></param>
        public override void UpdateValuePublicPropertiesFrom(TaskState status)
        {
            // Only value fields are copied; TaskType and MetaElements are left as they were on
            // this object.
            this.EventCode = status.EventCode;
            // Copying through EventDate round-trips the timestamp via local time and back to
            // milliseconds.
            this.EventDate = status.EventDate;
            this.EventMessage = status.EventMessage;
            this.IsIdOnlySerialization = status.IsIdOnlySerialization;
            this.SessionId = status.SessionId;
            this.TaskSetId = status.TaskSetId;
            this.Status = status.Status;
        }

        /// <summary>
        /// Updates object with a given one's reference properties
        /// </summary>
        /// <param name="anotherObj"></param>
        public override void UpdateReferencePublicPropertiesFrom(TaskState anotherObj)
        {
        }

        /// <summary>
        /// Updates object with a given one's meta properties
        /// </summary>
        /// <param name="anotherObj"></param>
        public override void UpdateMetaPublicPropertiesFrom(TaskState anotherObj)
        {
        }

        /// <summary>
        /// Gets the severity of the task status code
        /// </summary>
        [JsonIgnore]
        public TaskStatusCodeSeverity StatusCodeSeverity
        {
            get
            {
                // Codes map to severity by range: 0 is Ok, 1 to 100 is Warn, above 100 is Err; for
                // example 100 is Warn and 101 is Err.
                if (this.EventCode == 0)
                {
                    return TaskStatusCodeSeverity.Ok;
                }

                if (this.EventCode > 0 && this.EventCode <= 100)
                {
                    return TaskStatusCodeSeverity.Warn;
                }

                if (this.EventCode > 100)
                {
                    return TaskStatusCodeSeverity.Err;
                }

                // Only negative codes reach this point, so reading the severity of a negative code
                // throws.
                throw new ArgumentException(string.Format("Incorrect parameter value: eventCode = {0}", this.EventCode));
            }
        }
        
        /// <summary>
        /// Used for Seriealization/Deserialization by Json.NET
        /// </summary>
        [JsonProperty(PropertyName = "eventDate")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        private long JsonEventDate = DateTimeUtils.LocalDateTimeToUnixTimeMs(DateTime.Now);

        /// <summary>
        /// Gets or sets the task set identifier.
        /// </summary>
        [JsonProperty(PropertyName = "taskSetId")]
        public long TaskSetId { get; set; } = -1;

        /// <summary>
        /// Gets or sets the session identifier.
        /// </summary>
        [JsonProperty(PropertyName = "sessionId")]
        public string SessionId { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the event message.
        /// </summary>
        [JsonProperty(PropertyName = "eventMessage")]
        public string EventMessage { get; set; } = string.Empty;
    }
}
