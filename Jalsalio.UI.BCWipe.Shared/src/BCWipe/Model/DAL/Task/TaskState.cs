/*
 * Holds one task status event as JSON: task set, session, task type, status, event code, time and
 * message. The typed properties TaskType, Status and EventDate convert to and from raw JSON
 * members that are private or marked obsolete, so the serializer sees strings and Unix-millisecond
 * longs while callers work with enums and DateTime. StatusCodeSeverity derives a severity band
 * from EventCode on each read. UpdateValuePublicPropertiesFrom copies the event fields, session,
 * task set and status from another instance but not the task type. The reference and meta update
 * overrides do nothing.
 */
namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Task
{
    using Jalsalio.UI.Utils;
    using Newtonsoft.Json;
    using System;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;

    public class TaskState : BCWipeJsonDalObject<TaskState>
    {
        /// <summary>
        /// Wire strings for the status field, reused by TaskSubElement. The Status getter maps
        /// STARTED and FINISHED and sends any other string, NO_STATUS included, to NoStatus; the
        /// setter writes null for NoStatus, never JsonNoStatus.
        /// </summary>
        public const string JsonNoStatus = "NO_STATUS";
        public const string JsonStatusStarted = "STARTED";
        public const string JsonStatusFinished = "FINISHED";

        /// <summary>
        /// Starts at -1, which stays when the JSON has no taskSetId.
        /// </summary>
        [JsonProperty(PropertyName = "taskSetId")]
        public long TaskSetId { get; set; } = -1;

        [JsonProperty(PropertyName = "sessionId")]
        [SuppressMessage("Microsoft.Usage", "CA2227", Justification = "Property is not actually used")]
        public string SessionId { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "taskType")]
        [SuppressMessage("Microsoft.Usage", "CA2227", Justification = "Property is not actually used")]
        [SuppressMessage("Microsoft.Usage", "CA1720", Justification = "Part of model that works with serializer.")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public string JsonTaskType { get; set; }

        /// <summary>
        /// Private, yet still read and written by Newtonsoft because of JsonProperty; code reaches
        /// it only through Status.
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        [SuppressMessage("Microsoft.Usage", "CA2227", Justification = "The property is overbuilt with TaskStatus property")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        private string JsonStatus { get; set; }

        [JsonProperty(PropertyName = "eventCode")]
        [SuppressMessage("Microsoft.Usage", "CA2227", Justification = "Property is not actually used")]
        public long EventCode { get; set; }

        /// <summary>
        /// Initialized to the current local time at construction, so a new instance carries its
        /// creation time until EventDate is set or JSON overwrites it.
        /// </summary>
        [JsonProperty(PropertyName = "eventDate")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        private long JsonEventDate = DateTime.Now.LocalDateTimeToUnixTimeMs();

        [JsonProperty(PropertyName = "eventMessage")]
        [SuppressMessage("Microsoft.Usage", "CA2227", Justification = "Property is not actually used")]
        public string EventMessage { get; set; } = string.Empty;

        #region Aux - for constructing the object
        /// <summary>
        /// Kept out of JSON; nothing in this class reads or fills it.
        /// </summary>
        [JsonIgnore]
        [AllowNull]
        [SuppressMessage("Microsoft.Usage", "CA2227", Justification = "Part of model that is constructed with serializer.")]
        public ObservableCollection<TaskElement> MetaElements { get; set; }
        #endregion

        #region Aux - for using generally
        /// <summary>
        /// The numeric TaskType. For example, "swapFileEncryptionTask" gives 5, while a missing or
        /// unknown type gives -1.
        /// </summary>
        [JsonIgnore]
        [SuppressMessage("Microsoft.Performance", "CA1819", Justification = "According to the task value should be write only")]
        public long TaskId
        {
            get
            {
                return (long)TaskType;
            }
        }

        /// <summary>
        /// Converted on every access; only the long field is stored, so the value always
        /// round-trips through the Unix-millisecond form.
        /// </summary>
        [JsonIgnore]
        public DateTime EventDate
        {
            get { return JsonEventDate.UnixTimeMsToLocalDateTime(); }
            set { JsonEventDate = value.LocalDateTimeToUnixTimeMs(); }
        }

        [SuppressMessage("Microsoft.Naming", "CA1720")]
        [JsonIgnore]
        [SuppressMessage("Microsoft.Performance", "CA1819", Justification = "Because of complexity of logic, internal properties of composite type cannot be used. So the getter returns a Value.")]
        public TaskType TaskType
        {
            get
            {
                // A null type reads as Undefined, and so does any unlisted string, including the
                // empty string the setter writes.
                if (JsonTaskType == null) { return TaskType.Undefined; }
                switch (JsonTaskType)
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
                    default:
                        return TaskType.Undefined;
                }
            }

            set
            {
                // Undefined, or any value without a case, writes an empty string rather than null;
                // the getter reads that back as Undefined.
                switch (value)
                {
                    case TaskType.WipeLocalHistory:
                        JsonTaskType = "localHistoryTask";
                        break;
                    case TaskType.WipeInternetHistory:
                        JsonTaskType = "internetHistoryTask";
                        break;
                    case TaskType.DeleteWithWiping:
                        JsonTaskType = "deleteFilesTask";
                        break;
                    case TaskType.WipeFreeSpace:
                        JsonTaskType = "freeSpaceTask";
                        break;
                    case TaskType.TransparentWiping:
                        JsonTaskType = "transparentWipingTask";
                        break;
                    case TaskType.SwapFileEncryption:
                        JsonTaskType = "swapFileEncryptionTask";
                        break;
                    default:
                        JsonTaskType = string.Empty;
                        break;
                }
            }
        }

        [JsonIgnore]
        public TaskStatus Status
        {
            get
            {
                // Exact, case-sensitive match. For example, "started" in lower case reads as
                // NoStatus.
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
                    // NoStatus and any unlisted value clear the raw field to null.
                    default:
                        JsonStatus = null;
                        break;
                }
            }
        }

        [JsonIgnore]
        public TaskStatusCodeSeverity StatusCodeSeverity
        {
            get
            {
                // Bands are 0 for Ok, 1 to 100 for Warn and above 100 for Err; a negative code
                // throws. For example, 57 gives Warn, 250 gives Err and -3 throws
                // ArgumentException. The enum numbers mark band edges, not the code itself.
                if (EventCode == 0) { return TaskStatusCodeSeverity.Ok; }
                if (EventCode > 0 && EventCode <= 100) { return TaskStatusCodeSeverity.Warn; }
                if (EventCode > 100) { return TaskStatusCodeSeverity.Err; }
                throw new ArgumentException($"Incorrect parameter value: eventCode = {EventCode}");
            }
        }
        #endregion

        #region BCWipeJsonDalObject
        [JsonIgnore]
        public override string JsonEntityName
        {
            get
            {
                // Entity name used for this object in the JSON layer.
                return "taskStatus";
            }
        }

        /// <summary>
        /// EventDate is copied through the DateTime property, and Status through its typed
        /// property, so a raw status other than STARTED or FINISHED arrives as null. JsonTaskType
        /// and MetaElements are left unchanged.
        /// </summary>
        public override void UpdateValuePublicPropertiesFrom(TaskState status)
        {
            EventCode = status.EventCode;
            EventDate = status.EventDate;
            EventMessage = status.EventMessage;
            this.IsIdOnlySerialization = status.IsIdOnlySerialization;
            SessionId = status.SessionId;
            TaskSetId = status.TaskSetId;
            Status = status.Status;
        }

        /// <summary>
        /// Empty: this type holds no child objects to copy.
        /// </summary>
        public override void UpdateReferencePublicPropertiesFrom(TaskState anotherObj)
        {
        }

        public override void UpdateMetaPublicPropertiesFrom(TaskState anotherObj)
        {
        }

        /// <summary>
        /// Adds nothing to the base behaviour; there are no children to re-parent.
        /// </summary>
        public override void SetParent(Jalsalio.UI.MVVM.Model.DAL.Json.JsonDalObject obj)
        {
            base.SetParent(obj);
        }
        #endregion
    }
}
