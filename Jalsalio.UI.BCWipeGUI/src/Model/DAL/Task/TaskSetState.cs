/*
 * Describes one task-set status event for JSON: which task set, user and session it concerns, when
 * it happened, its status string and an optional LastStatus text. Status is stored as an
 * upper-case string in JsonStatus. Two static helpers convert between those strings and
 * TaskSetStatus, and TaskSet calls the enum-to-string helper as a fallback. IsDisplay and
 * IsProgress divide statuses into two groups. LastStatus is parsed as in TaskSet, as a message
 * followed by a final token carrying a hex millisecond time, to build date and display strings.
 */
using System;
using System.Globalization;
using Jalsalio.UI.BCWipeGUI.Model.DAL.Interfaces;
using Newtonsoft.Json;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Shared.BCWipe.Model.DAL;

namespace Jalsalio.UI.BCWipeGUI.Model.DAL.Task
{
    /// <summary>
    /// Status event with JSON entity name taskSetStatus; only value fields take part in merging, as
    /// the reference and meta merges are empty.
    /// </summary>
    public class TaskSetState : BCWipeJsonDalObject<TaskSetState>, IEvent
    {
        /// <summary>
        /// Wire strings for each TaskSetStatus. GetTaskSetStatus, GetTaskSetJsonStatus and the
        /// Status setter all rely on these constants, so changing one changes both reading and
        /// writing of JSON.
        /// </summary>
        public const string JsonNoStatus = "NO_STATUS";
        public const string JsonStatusAssigned = "ASSIGNED";
        public const string JsonStatusModified = "MODIFIED";
        public const string JsonStatusDeleted = "DELETED";
        public const string JsonStatusError = "ERROR";
        public const string JsonStatusStarted = "STARTED";
        public const string JsonStatusStopped = "STOPPED";
        public const string JsonStatusIsNotStarted = "IS_NOT_STARTED";
        public const string JsonStatusQueued = "QUEUED";
        public const string JsonStatusQueuedAsap = "QUEUED_ASAP";
        public const string JsonStatusPause = "PAUSE";
        public const string JsonStatusResume = "RESUME";
        public const string JsonStatusFinished = "FINISHED";
        public const string JsonStatusDetails = "DETAILS";
        public const string JsonStatusArrived = "ARRIVED";
        
        /// <summary>
        /// Status
        /// </summary>
        [JsonIgnore]
        public TaskSetStatus Status
        {
            get
            {
                // Reading goes through GetTaskSetStatus, so the stored text is matched
                // case-insensitively and unknown text reads as Undefined.
                return GetTaskSetStatus(JsonStatus);
            }
            set
            {
                // Undefined and any value without a case here write an empty string, which
                // GetTaskSetStatus reads back as Undefined. NoStatus writes NO_STATUS explicitly
                // and reads back as NoStatus.
                switch (value)
                {
                    case TaskSetStatus.NoStatus:
                        JsonStatus = JsonNoStatus;
                        break;
                    case TaskSetStatus.Assigned:
                        JsonStatus = JsonStatusAssigned;
                        break;
                    case TaskSetStatus.Modified:
                        JsonStatus = JsonStatusModified;
                        break;
                    case TaskSetStatus.Deleted:
                        JsonStatus = JsonStatusDeleted;
                        break;
                    case TaskSetStatus.Error:
                        JsonStatus = JsonStatusError;
                        break;
                    case TaskSetStatus.Started:
                        JsonStatus = JsonStatusStarted;
                        break;
                    case TaskSetStatus.Stopped:
                        JsonStatus = JsonStatusStopped;
                        break;
                    case TaskSetStatus.Queued:
                        JsonStatus = JsonStatusQueued;
                        break;
                    case TaskSetStatus.QueuedAsap:
                        JsonStatus = JsonStatusQueuedAsap;
                        break;
                    case TaskSetStatus.Finished:
                        JsonStatus = JsonStatusFinished;
                        break;
                    case TaskSetStatus.IsNotStarted:
                        JsonStatus = JsonStatusIsNotStarted;
                        break;
                    case TaskSetStatus.Pause:
                        JsonStatus = JsonStatusPause;
                        break;
                    case TaskSetStatus.Resume:
                        JsonStatus = JsonStatusResume;
                        break;
                    case TaskSetStatus.Details:
                        JsonStatus = JsonStatusDetails;
                        break;
                    case TaskSetStatus.Arrived:
                        JsonStatus = JsonStatusArrived;
                        break;
                    default:
                        JsonStatus = String.Empty;
                        break;
                }
            }
        }

        /// <summary>
        /// A setter for serialization purposes
        /// </summary>
        [JsonProperty(PropertyName = "eventDate")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public long JsonEventDate { get; set; } = DateTimeUtils.LocalDateTimeToUnixTimeMs(DateTime.Now);

        /// <summary>
        /// Event date
        /// </summary>
        [JsonIgnore]
        public DateTime EventDate
        {
            get
            {
                // Converts the millisecond field, which defaults to the current time at
                // construction, so a new event is dated now until it is set or deserialized.
                return DateTimeUtils.UnixTimeMsToLocalDateTime(JsonEventDate);

            }
            set
            {
                // Stored back as a Unix millisecond count in the JSON field.
                JsonEventDate = DateTimeUtils.LocalDateTimeToUnixTimeMs(value);
            }
        }

        /// <summary>
        /// Status string
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public string JsonStatus { get; set; } = JsonNoStatus;

        /// <summary>
        /// Session id
        /// </summary>
        [JsonProperty(PropertyName = "sessionId")]
        public string SessionId { get; set; } = String.Empty;

        /// <summary>
        /// Task set id
        /// </summary>
        [JsonProperty(PropertyName = "taskSetId")]
        public long TaskSetId { get; set; } = TaskSet.IdUndefined;

        /// <summary>
        /// Event id
        /// </summary>
        [JsonProperty(PropertyName = "eventId")]
        public long EventId { get; set; } = -1;

        /// <summary>
        /// User id
        /// </summary>
        [JsonProperty(PropertyName = "userId")]
        public string UserId { get; set; } = String.Empty;

        /// <summary>
        /// Last status information
        /// </summary>
        [JsonProperty(PropertyName = "lastStatus")]
        public string LastStatus { get; set; }

        /// <summary>
        /// Entity name
        /// </summary>
        [JsonIgnore]
        public override string JsonEntityName => "taskSetStatus";

        /// <summary>
        /// Copies every value field from anotherObj. EventDate and Status pass through their typed
        /// properties, so a raw status finished arrives as FINISHED and an unknown string such as
        /// xyz arrives as an empty string rather than verbatim.
        /// </summary>
        public override void UpdateValuePublicPropertiesFrom(TaskSetState anotherObj)
        {
            this.EventId = anotherObj.EventId;
            this.EventDate = anotherObj.EventDate;
            this.EventId = anotherObj.EventId;
            this.LastStatus = anotherObj.LastStatus;
            this.SessionId = anotherObj.SessionId;
            this.Status = anotherObj.Status;
            this.TaskSetId = anotherObj.TaskSetId;
            this.UserId = anotherObj.UserId;
        }

        /// <summary>
        /// This type has no reference properties, so there is nothing to merge here.
        /// </summary>
        public override void UpdateReferencePublicPropertiesFrom(TaskSetState anotherObj)
        {
        }

        /// <summary>
        /// Likewise there is no meta state, so this merge does nothing.
        /// </summary>
        public override void UpdateMetaPublicPropertiesFrom(TaskSetState anotherObj)
        {
        }

        /// <summary>
        /// Upper-cases the input first, so finished and FINISHED both give Finished. Null and
        /// unknown text give Undefined. ToUpper follows the current culture.
        /// </summary>
        public static TaskSetStatus GetTaskSetStatus(string JsonStatus)
        {
            if (JsonStatus == null)
                return TaskSetStatus.Undefined;
            switch (JsonStatus.ToUpper())
            {
                case TaskSetState.JsonNoStatus : return TaskSetStatus.NoStatus;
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
                case TaskSetState.JsonStatusQueuedAsap:
                    return TaskSetStatus.QueuedAsap;
                case TaskSetState.JsonStatusStarted:
                    return TaskSetStatus.Started;
                case TaskSetState.JsonStatusIsNotStarted:
                    return TaskSetStatus.IsNotStarted;
                case TaskSetState.JsonStatusStopped:
                    return TaskSetStatus.Stopped;
                case TaskSetState.JsonStatusFinished:
                    return TaskSetStatus.Finished;
                case TaskSetState.JsonStatusPause:
                    return TaskSetStatus.Pause;
                case TaskSetState.JsonStatusResume:
                    return TaskSetStatus.Resume;
                case TaskSetState.JsonStatusArrived:
                    return TaskSetStatus.Arrived;
                case TaskSetState.JsonStatusDetails:
                    return TaskSetStatus.Details;
                default:
                    return TaskSetStatus.Undefined;
            }
        }

        /// <summary>
        /// Maps a status to its wire string. Deleted and Undefined have no case here and return an
        /// empty string, as does any other unlisted value.
        /// </summary>
        public static string GetTaskSetJsonStatus(TaskSetStatus status)
        {
            switch (status)
            {
                case TaskSetStatus.NoStatus : return TaskSetState.JsonNoStatus;
                case TaskSetStatus.Assigned :
                    return TaskSetState.JsonStatusAssigned;
                case TaskSetStatus.Modified:
                    return TaskSetState.JsonStatusModified;
                case TaskSetStatus.Error:
                    return TaskSetState.JsonStatusError;
                case TaskSetStatus.Started:
                    return TaskSetState.JsonStatusStarted;
                case TaskSetStatus.Stopped:
                    return TaskSetState.JsonStatusStopped;
                case TaskSetStatus.IsNotStarted:
                    return TaskSetState.JsonStatusIsNotStarted;
                case TaskSetStatus.Queued:
                    return TaskSetState.JsonStatusQueued;
                case TaskSetStatus.QueuedAsap:
                    return TaskSetState.JsonStatusQueuedAsap;
                case TaskSetStatus.Finished:
                    return TaskSetState.JsonStatusFinished;
                case TaskSetStatus.Pause:
                    return TaskSetState.JsonStatusPause;
                case TaskSetStatus.Resume:
                    return TaskSetState.JsonStatusResume;
                case TaskSetStatus.Details:
                    return TaskSetState.JsonStatusDetails;
                case TaskSetStatus.Arrived:
                    return TaskSetState.JsonStatusArrived;
                default:
                    return String.Empty;
            }
        }

        public bool IsDisplay
        {
            get
            {
                // True for Assigned, Modified, Deleted and Error only.
                return ((this.Status == TaskSetStatus.Assigned) || (this.Status == TaskSetStatus.Modified)
                    || (this.Status == TaskSetStatus.Deleted) || (this.Status == TaskSetStatus.Error));
            }
        }

        public bool IsProgress
        {
            get
            {
                // Exact complement of IsDisplay, so every other status, including Undefined and
                // NoStatus, counts as progress.
                return !this.IsDisplay;
            }
        }

        string LastStatusDateDisplay
        {
            get
            {
                // Private helper that formats the LastStatus time with
                // DateTimeToShortDisplayString, passing the words yesterday, today and tomorrow.
                // It returns an empty string when LastStatus is empty, has no space, or its hex
                // part does not parse.
                if (String.IsNullOrEmpty(LastStatus))
                    return String.Empty;
                var splittedStatus = LastStatus.Split(' ');
                if ((splittedStatus != null) && (splittedStatus.Length >= 2))
                {
                    // Parses the last token after its first two characters as hex, the same slice
                    // that LastStatusDateTime reads.
                    ulong unixTime = 0;
                    // The FormatException, OverflowException and ArgumentNullException should never occur in this statement.
                    if (ulong.TryParse(splittedStatus[splittedStatus.Length - 1].Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out unixTime))
                    {
                        try
                        {
                            return DateTimeUtils.UnixTimeMsToLocalDateTime((long)unixTime).DateTimeToShortDisplayString("yesterday", "today", "tomorrow");
                        }
                        catch (ArgumentException)
                        {
                            // An ArgumentException from the conversion gives an empty string
                            // instead of propagating.
                            return String.Empty;
                        }
                    }
                }
                return String.Empty;
            }
        }

        public DateTime? LastStatusDateTime
        {
            get
            {
                // Same parsing as TaskSet.LastStatusDateTime: at least one space, a last token of
                // two or more characters, and the rest of that token after its first two
                // characters read as hex milliseconds. For example, a token ab3E8 gives 1000 ms;
                // any other shape gives null.
                if (string.IsNullOrEmpty(LastStatus))
                    return null;
                var splittedStatus = LastStatus.Split(' ');
                if ((splittedStatus != null) && (splittedStatus.Length >= 2) && (splittedStatus[splittedStatus.Length - 1].Length >= 2))
                {
                    ulong unixTime = 0;
                    // The FormatException, OverflowException and ArgumentNullException should never occur in this statement.  
                    if (ulong.TryParse(LastStatus.Substring(LastStatus.Length - splittedStatus[splittedStatus.Length - 1].Length + 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out unixTime))
                    {
                        try
                        {
                            // An ArgumentException from the conversion gives null instead of
                            // propagating.
                            return DateTimeUtils.UnixTimeMsToLocalDateTime((long)unixTime);
                        } catch(ArgumentException)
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
                // Returns the text before the last space: for "Wiping done 12ab" the length 16
                // minus token length 4 minus 1 gives 11 characters, "Wiping done"; a string whose
                // only space is leading gives an empty string.
                if (string.IsNullOrEmpty(LastStatus))
                    return string.Empty;
                var splittedStatus = LastStatus.Split(' ');
                if ((splittedStatus == null) || (splittedStatus.Length < 2))
                    return GetTaskSetJsonStatus(Status);

                // A LastStatus with no space returns the status string above instead of reaching
                // Substring.
                return LastStatus.Substring(0, LastStatus.Length - splittedStatus[splittedStatus.Length - 1].Length - 1);
            }
        }

        public string LastStatusDisplay
        {
            get
            {
                // Falls back to the raw LastStatus when no time parses; otherwise it rebuilds the
                // text as the message part plus the time in the current culture's g (short date,
                // short time) format.
                if (string.IsNullOrEmpty(LastStatus))
                    return null;
                var splittedStatus = LastStatus.Split(' ');
                if (!LastStatusDateTime.HasValue)
                    return LastStatus;
                if ((splittedStatus == null) || (splittedStatus.Length == 0))
                    return GetTaskSetJsonStatus(Status);

                return LastStatusStatusString + " " + LastStatusDateTime.Value.ToString("g");
            }
        }
    }
}
