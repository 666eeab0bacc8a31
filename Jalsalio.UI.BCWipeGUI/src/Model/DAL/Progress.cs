/*
 * Carries a progress report under the JSON entity name progress: percent, details, remaining time,
 * identifiers and a task list. TimeLeft wraps the raw millisecond value JsonTimeLeft, and the
 * update methods copy scalars by value and tasks as clones.
 */
using Jalsalio.UI.BCWipeGUI.Model.DAL.Interfaces;
using Jalsalio.UI.BCWipeGUI.Model.DAL.Task;
using Jalsalio.UI.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Jalsalio.UI.BCWipeGUI.Model.DAL
{
    [JsonObject]
    public class Progress : BCWipeJsonDalObject<Progress>, IEvent
    {
        [JsonIgnore]
        public TimeSpan TimeLeft
        {
            // Any failure yields TimeSpan.Zero. A null JsonTimeLeft makes .Value throw, and NaN or
            // a value beyond TimeSpan's range makes FromMilliseconds throw; both are caught here.
            get
            {
                TimeSpan ret = TimeSpan.Zero;

                try
                {
                    ret = TimeSpan.FromMilliseconds(JsonTimeLeft.Value);
                }
                catch { }

                return ret;
            }

            set
            {
                // The cast to long truncates to whole milliseconds, so 1.9 ms is stored as 1.
                JsonTimeLeft = (long)value.TotalMilliseconds;
            }
        }

        [JsonProperty(PropertyName = "timeLeft")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public double? JsonTimeLeft { get; set; }

        [JsonProperty(PropertyName = "sessionId")]
        public string SessionId { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "eventId")]
        public long EventId { get; set; } = -1L;

        [JsonProperty(PropertyName = "taskSetId")]
        public long TaskSetId { get; set; }

        /// <summary>
        /// Set at construction from UserUtils.GetCurrentUserSID; a userId present in the JSON
        /// replaces it.
        /// </summary>
        [JsonProperty(PropertyName = "userId")]
        public string UserId { get; set; } = UserUtils.GetCurrentUserSID();

        public const double PercentInternal = -1;

        [JsonProperty(PropertyName = "percent")]
        public double Percent { get; set; }

        [JsonProperty(PropertyName = "details")]
        public string Details { get; set; }

        /// <summary>
        /// Starts as an empty list so UpdateReferencePublicPropertiesFrom can clear and refill it
        /// on a freshly constructed object.
        /// </summary>
        [JsonProperty(PropertyName = "tasks")]
        public IList<Task.Task> Tasks { get; set; } = new List<Task.Task>();

        [JsonIgnore]
        public override string JsonEntityName
        {
            get { return "progress"; }
        }

        public override void UpdateReferencePublicPropertiesFrom(Progress anotherObj)
        {
            // The tasks are deep-copied so they are not shared with the source; the remaining time
            // is copied by the value update method.
            this.Tasks.Clear();
            foreach (Task.Task elem in anotherObj.Tasks)
            {
                this.Tasks.Add(elem.Clone());
            }
        }

        /// <summary>
        /// Copies every serialized scalar, including the raw JsonTimeLeft, so TimeLeft here then
        /// reads the same as on the source.
        /// </summary>
        public override void UpdateValuePublicPropertiesFrom(Progress anotherObj)
        {
            this.EventId = anotherObj.EventId;
            this.Percent = anotherObj.Percent;
            this.Details = anotherObj.Details;
            this.SessionId = anotherObj.SessionId;
            this.TaskSetId = anotherObj.TaskSetId;
            this.UserId = anotherObj.UserId;
            this.JsonTimeLeft = anotherObj.JsonTimeLeft;
        }

        public override void UpdateMetaPublicPropertiesFrom(Progress anotherObj)
        {
        }
    }
}
