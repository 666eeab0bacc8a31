/*
 * Describes one status event for a task set: session, task set, event and user ids, a status
 * string, a free-form last status and an event time in milliseconds. GetTaskSetStatus maps status
 * strings to the TaskSetStatus enum, and GetTaskSetJsonStatus maps them back. The typed Status
 * property goes through these, so unknown strings are normalized when copied. The view members
 * classify statuses for display and split LastStatus into status text and a hexadecimal timestamp.
 */
using System;
using System.Globalization;

using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Interfaces;
using Jalsalio.UI.Utils;
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks
{
    public class TaskSetState : BCWipeFamilyJsonDalObject<TaskSetState>, IEvent
    {
        #region Constants

        /// <summary>
        /// Wire values of the status field. GetTaskSetStatus upper-cases its input before matching,
        /// so received text may use any casing.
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
        public const string JsonStatusPaused = "PAUSED";
        public const string JsonStatusResumed = "RESUMED";
        public const string JsonStatusFinished = "FINISHED";
        public const string JsonStatusDetails = "DETAILS";
        public const string JsonStatusArrived = "ARRIVED";

        #endregion

        #region JSON Serialization

        [JsonIgnore]
        public override string JsonEntityName => "taskSetStatus";

        [JsonProperty(PropertyName = "sessionId")]
        public string SessionId { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "taskSetId")]
        public long TaskSetId { get; set; } = -1;
        
        [JsonProperty(PropertyName = "eventId")]
        public long EventId { get; set; } = -1;

        [JsonProperty(PropertyName = "userId")]
        public string UserId { get; set; } = string.Empty;
        
        /// <summary>
        /// Defaults to NO_STATUS, so a new event reads as NoStatus rather than Undefined.
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        [System.Obsolete("A low level JSON serialization code, should not be called directly")]
        public string JsonStatus { get; set; } = JsonNoStatus;

        /// <summary>
        /// Reading goes through GetTaskSetStatus. Writing covers every status that has a wire
        /// value; anything else, including Undefined, writes an empty string, which reads back as
        /// Undefined.
        /// </summary>
        [JsonIgnore]
        public TaskSetStatus Status
        {
            get { return GetTaskSetStatus(this.JsonStatus); }
            set {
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
                    case TaskSetStatus.Paused:
                        JsonStatus = JsonStatusPaused;
                        break;
                    case TaskSetStatus.Resumed:
                        JsonStatus = JsonStatusResumed;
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
        

        [JsonProperty(PropertyName = "lastStatus")]
        public string LastStatus
        {
            get; 
            set;
        }
        
        /// <summary>
        /// Defaults to the time the object is constructed, converted to milliseconds through
        /// DateTimeUtils.
        /// </summary>
        [JsonProperty(PropertyName = "eventDate")]
        [System.Obsolete("A low level JSON serialization code, should not be called directly")]
        public long JsonEventDate { get; set; } = DateTimeUtils.LocalDateTimeToUnixTimeMs(DateTime.Now);

        /// <summary>
        /// Typed view over JsonEventDate; each get converts the stored milliseconds to local time
        /// again.
        /// </summary>
        [JsonIgnore]
        public DateTime EventDate
        {
            get { return DateTimeUtils.UnixTimeMsToLocalDateTime(this.JsonEventDate); }
            set { JsonEventDate = DateTimeUtils.LocalDateTimeToUnixTimeMs(value); }
        }

        #endregion // JSON Serialization

        #region Methods
        /// <summary>
        /// Status is copied through the enum rather than as raw text, so "queued" in the source
        /// becomes "QUEUED" here and an unrecognized string becomes empty.
        /// </summary>
        public override void UpdateValuePublicPropertiesFrom(TaskSetState anotherObj)
        {
            EventId = anotherObj.EventId;
            EventDate = anotherObj.EventDate;
            EventId = anotherObj.EventId;
            LastStatus = anotherObj.LastStatus;
            this.SessionId = anotherObj.SessionId;
            Status = anotherObj.Status;
            TaskSetId = anotherObj.TaskSetId;
            UserId = anotherObj.UserId;

        }

        /// <summary>
        /// An event holds no child objects, so there is nothing to merge here.
        /// </summary>
        public override void UpdateReferencePublicPropertiesFrom(TaskSetState anotherObj)
        {
            
        }

        /// <summary>
        /// Events carry no meta fields, so this merge does nothing.
        /// </summary>
        public override void UpdateMetaPublicPropertiesFrom(TaskSetState anotherObj)
        {
        }

        #region Static methods for view

        /// <summary>
        /// Null and unrecognized text both return Undefined, while "NO_STATUS" gives NoStatus.
        /// Matching uses the upper-cased input, so "paused" gives Paused.
        /// </summary>
        public static TaskSetStatus GetTaskSetStatus(string JsonStatus)
        {
            if (JsonStatus == null)
            {
                return TaskSetStatus.Undefined;
            }

            switch (JsonStatus.ToUpper())
            {
                case JsonNoStatus:
                    return TaskSetStatus.NoStatus;
                case JsonStatusAssigned:
                    return TaskSetStatus.Assigned;
                case JsonStatusModified:
                    return TaskSetStatus.Modified;
                case JsonStatusDeleted:
                    return TaskSetStatus.Deleted;
                case JsonStatusError:
                    return TaskSetStatus.Error;
                case JsonStatusQueued:
                    return TaskSetStatus.Queued;
                case JsonStatusQueuedAsap:
                    return TaskSetStatus.QueuedAsap;
                case JsonStatusStarted:
                    return TaskSetStatus.Started;
                case JsonStatusIsNotStarted:
                    return TaskSetStatus.IsNotStarted;
                case JsonStatusStopped:
                    return TaskSetStatus.Stopped;
                case JsonStatusFinished:
                    return TaskSetStatus.Finished;
                case JsonStatusPaused:
                    return TaskSetStatus.Paused;
                case JsonStatusResumed:
                    return TaskSetStatus.Resumed;
                case JsonStatusArrived:
                    return TaskSetStatus.Arrived;
                case JsonStatusDetails:
                    return TaskSetStatus.Details;
                default:
                    return TaskSetStatus.Undefined;
            }
        }

        /// <summary>
        /// Inverse of GetTaskSetStatus for every status with a wire value. Undefined and any other
        /// value give an empty string.
        /// </summary>
        public static string GetTaskSetJsonStatus(TaskSetStatus status)
        {
            switch (status)
            {
                case TaskSetStatus.NoStatus:
                    return JsonNoStatus;
                case TaskSetStatus.Assigned:
                    return JsonStatusAssigned;
                case TaskSetStatus.Modified:
                    return JsonStatusModified;
                case TaskSetStatus.Deleted:
                    return JsonStatusDeleted;
                case TaskSetStatus.Error:
                    return JsonStatusError;
                case TaskSetStatus.Started:
                    return JsonStatusStarted;
                case TaskSetStatus.Stopped:
                    return JsonStatusStopped;
                case TaskSetStatus.IsNotStarted:
                    return JsonStatusIsNotStarted;
                case TaskSetStatus.Queued:
                    return JsonStatusQueued;
                case TaskSetStatus.QueuedAsap:
                    return JsonStatusQueuedAsap;
                case TaskSetStatus.Finished:
                    return JsonStatusFinished;
                case TaskSetStatus.Paused:
                    return JsonStatusPaused;
                case TaskSetStatus.Resumed:
                    return JsonStatusResumed;
                case TaskSetStatus.Details:
                    return JsonStatusDetails;
                case TaskSetStatus.Arrived:
                    return JsonStatusArrived;
                default:
                    return string.Empty;
            }
        }

        #endregion // Static methods for view

        #endregion // Methods

        #region View

        /// <summary>
        /// Is task set in one of the states to be displayed in the UI.
        /// </summary>
        public bool IsStatusDisplay
        {
            get { 
                // True only for Assigned, Modified, Deleted and Error. Status is parsed again from
                // JsonStatus for each comparison.
                return (Status == TaskSetStatus.Assigned 
                    || Status == TaskSetStatus.Modified 
                    || Status == TaskSetStatus.Deleted 
                    || Status == TaskSetStatus.Error); 
            
            }
        }

        /// <summary>
        /// Is task set in one of the states to be displayed in the UI.
        /// </summary>
        public bool IsStatusProgress
        {
          get
          {
            // Negation of IsStatusDisplay, so Undefined, NoStatus and every queued, running or
            // finished state count as progress.
            if (IsStatusDisplay)
            {
              return false;
            }
            return true;
          }
        }

        /// <summary>
        /// Parses the same way as TaskSet.LastStatusDateTime: the last space-separated token, minus
        /// its first two characters, is read as hex milliseconds, so "PAUSED xxFF" gives 255.
        /// Returns null for a single token, a short or non-hex token, or an ArgumentException from
        /// the conversion.
        /// </summary>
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

                    // Skips two characters of the last token.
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
        /// Unlike the TaskSet version, a single-token value returns the wire text of Status instead
        /// of an empty string. Otherwise the last token and the space before it are cut, so "PAUSED
        /// xxFF" gives 11 - 4 - 1 = 6 characters, "PAUSED".
        /// </summary>
        public string LastStatusStatusString
        {
            get
            {
                if (string.IsNullOrEmpty(LastStatus))
                    return string.Empty;

                string[] s = LastStatus.Split(' ');
                if (s == null || s.Length < 2)
                {
                    return TaskSetState.GetTaskSetJsonStatus(this.Status);
                }
                return LastStatus.Substring(0, LastStatus.Length - s[s.Length - 1].Length - 1);
            }
        }

        /// <summary>
        /// Returns null for a null or empty LastStatus. Shows the raw LastStatus when no timestamp
        /// parses; otherwise returns the status text plus the date in the culture's short "g"
        /// format.
        /// </summary>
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


        #endregion // View
    }
}
