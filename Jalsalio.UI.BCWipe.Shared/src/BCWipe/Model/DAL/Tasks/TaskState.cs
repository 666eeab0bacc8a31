/*
 * Represents one task status event in JSON form: the task set and session it belongs to, the task
 * type, a start or finish status, an event time, and an event code with a message. Wire values are
 * kept in raw string and millisecond fields, and typed properties translate them both ways,
 * mapping unknown strings to Undefined or NoStatus. StatusCodeSeverity derives a three-level
 * severity from the event code.
 */
using System;
using System.Collections.Generic;
using Jalsalio.UI.Utils;
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks
{
    public class TaskState: BCWipeFamilyJsonDalObject<TaskState>
    {

        #region Json Properties
        /// <summary>
        /// Defaults to -1 until a value is set or deserialized.
        /// </summary>
        [JsonProperty(PropertyName = "taskSetId")]
        public long TaskSetId { get; set; }=-1;

        [JsonProperty(PropertyName = "sessionId")]
        public string SessionId { get; set; }=string.Empty;


        [Obsolete("A low level JSON serialization code, should not be called directly")]
        [JsonProperty(PropertyName = "taskType")]
        public string JsonTaskType { get; set; }

        /// <summary>
        /// Private but marked for the serializer, so it is still read and written. It starts at the
        /// time of construction, in Unix milliseconds.
        /// </summary>
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        [JsonProperty(PropertyName = "eventDate")]
        private long JsonEventDate = DateTimeUtils.LocalDateTimeToUnixTimeMs(DateTime.Now);

        [Obsolete("A low level JSON serialization code, should not be called directly")]
        [JsonProperty(PropertyName = "status")]
        private string JsonStatus
        {
            get; set;
        }

        /// <summary>
        /// Wire strings for the status field. NoStatus is written as null rather than JsonNoStatus,
        /// though reading NO_STATUS still yields NoStatus through the default case.
        /// </summary>
        public const string JsonNoStatus = "NO_STATUS";
        public const string JsonStatusStarted = "STARTED";
        public const string JsonStatusFinished = "FINISHED";


        [JsonProperty(PropertyName = "eventCode")]
        public long EventCode { get; set; }

        [JsonProperty(PropertyName = "eventMessage")]
        public string EventMessage { get; set; } = string.Empty;
        #endregion

        #region Non-Json Properties
        /// <summary>
        /// Round-trips through whole Unix milliseconds, so a stored DateTime loses anything finer
        /// than one millisecond.
        /// </summary>
        [JsonIgnore]
        public DateTime EventDate
        {
            get
            {
                return DateTimeUtils.UnixTimeMsToLocalDateTime(JsonEventDate);
            }
            set
            {
                JsonEventDate = DateTimeUtils.LocalDateTimeToUnixTimeMs(value);
            }
        }

        /// <summary>
        /// A null or unrecognised string reads as Undefined. Setting Undefined or any other
        /// unlisted value writes an empty string, which reads back as Undefined. For example,
        /// setting WipeFreeSpace writes freeSpaceTask, and reading it returns WipeFreeSpace.
        /// </summary>
        [JsonIgnore]
        public Task.TaskType TaskType
        {
            get
            {
                if (JsonTaskType != null)
                {
                    switch (JsonTaskType)
                    {
                        case "localHistoryTask":
                            return Task.TaskType.WipeLocalHistory;
                        case "internetHistoryTask":
                            return Task.TaskType.WipeInternetHistory;
                        case "deleteFilesTask":
                            return Task.TaskType.DeleteWithWiping;
                        case "freeSpaceTask":
                            return Task.TaskType.WipeFreeSpace;
                        case "transparentWipingTask":
                            return Task.TaskType.TransparentWiping;
                        case "swapFileEncryptionTask":
                            return Task.TaskType.SwapFileEncryption;
                        case "physicalDiskVolumesTask":
                            return Task.TaskType.PhysicalDiskVolumes;
                        default:
                            return Task.TaskType.Undefined;

                    }
                }
                else
                {
                    return Task.TaskType.Undefined;
                }



            }
            set
            {
                switch (value)
                {
                    case Task.TaskType.WipeLocalHistory:
                        JsonTaskType = "localHistoryTask";
                        break;
                    case Task.TaskType.WipeInternetHistory:
                        JsonTaskType = "internetHistoryTask";
                        break;
                    case Task.TaskType.DeleteWithWiping:
                        JsonTaskType = "deleteFilesTask";
                        break;
                    case Task.TaskType.WipeFreeSpace:
                        JsonTaskType = "freeSpaceTask";
                        break;
                    case Task.TaskType.TransparentWiping:
                        JsonTaskType = "transparentWipingTask";
                        break;
                    case Task.TaskType.SwapFileEncryption:
                        JsonTaskType = "swapFileEncryptionTask";
                        break;
                    case Task.TaskType.PhysicalDiskVolumes:
                        JsonTaskType = "physicalDiskVolumesTask";
                        break;
                    default:
                        JsonTaskType = string.Empty;
                        break;
                }
            }
        }

        /// <summary>
        /// Only STARTED and FINISHED map to values. Everything else reads as NoStatus, and setting
        /// NoStatus clears the string to null.
        /// </summary>
        [JsonIgnore]
        public TaskStatus Status
        {
            get
            {
                switch (JsonStatus)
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
                        JsonStatus = JsonStatusStarted;
                        break;
                    case TaskStatus.Finished:
                        JsonStatus = JsonStatusFinished;
                        break;
                    default:
                        JsonStatus = null;
                        break;
                }
            }
        }
        #endregion Non-Json Properties

        /// <summary>
        /// Code 0 is Ok, 1 to 100 is Warn and anything above 100 is Err; for example, 100 gives
        /// Warn and 101 gives Err. A negative code falls outside every range, so the getter throws
        /// ArgumentException.
        /// </summary>
        [JsonIgnore]
        public TaskStatusCodeSeverity StatusCodeSeverity
        {
            get
            {
                if (EventCode == 0)
                    return TaskStatusCodeSeverity.Ok;

                if (EventCode > 0 && EventCode <= 100)
                    return TaskStatusCodeSeverity.Warn;

                if (EventCode > 100)
                    return TaskStatusCodeSeverity.Err;

                throw new ArgumentException($"Incorrect parameter value: eventCode = {EventCode}");
            }
        }

        /// <summary>
        /// Not serialized; kept only in memory alongside the state.
        /// </summary>
        [JsonIgnore]
        public IList<TaskElement> MetaElements { get; set; }

        [JsonIgnore]
        public override string JsonEntityName => "taskStatus";

        /// <summary>
        /// Copies through the typed properties, so Status is normalised: a source string other than
        /// STARTED or FINISHED becomes null here. The task type and MetaElements are not copied.
        /// </summary>
        public override void UpdateValuePublicPropertiesFrom(TaskState status)
        {
            EventCode = status.EventCode;
            EventDate = status.EventDate;
            EventMessage = status.EventMessage;
            IsIdOnlySerialization = status.IsIdOnlySerialization;
            SessionId = status.SessionId;
            TaskSetId = status.TaskSetId;
            Status = status.Status;
        }
        /// <summary>
        /// There is no reference or meta data to merge, so both of these methods are empty.
        /// </summary>
        public override void UpdateReferencePublicPropertiesFrom(TaskState anotherObj)
        {
            
        }

        public override void UpdateMetaPublicPropertiesFrom(TaskState anotherObj)
        {
            
        }
        public TaskState() { }
    }
}
