/*
 * Holds one request awaiting an answer: an id, an Information naming the action and entity,
 * creation and last-check times, and a warning count. RequestTracker updates LastCheckDateTime and
 * WarnedTimes while the request waits at the head of its queue, and hands the request to its event
 * handlers in TimeoutElapsedEventArgs.
 */
using System;

namespace Jalsalio.UI.Windows
{
    public class Request
    {
        public class Information
        {
            public object Action { get; set; }
            public object EntityType { get; set; }

            public string EntityName { get; set; }

            public Information(object action, object entityType)
            {
                Action = action;
                EntityType = entityType;
            }

            /// <summary>
            /// Joins the three parts with spaces and trims the end, so a null EntityName leaves no
            /// trailing space: Action "Start", EntityType "Service" and no name give "Start
            /// Service".
            /// </summary>
            public override string ToString()
            {
                var entityNameStr = string.Empty;
                if (EntityName != null)
                {
                    entityNameStr = EntityName;
                }

                return string.Format("{0} {1} {2}", Action, EntityType, entityNameStr).TrimEnd();
            }
        }

        public bool IsCritical { get; set; }
        public Information Info { get; set; }
        public string Id { get; set; } = null;
        /// <summary>
        /// Marks the start of the current timeout window; it is set at creation and reset by
        /// RequestTracker after each warning.
        /// </summary>
        public DateTime LastCheckDateTime { get; set; }
        public DateTime DateTime { get; set; }
        public long WarnedTimes { get; set; }
        /// <summary>
        /// Microseconds. Only greater than zero values count.
        /// </summary>
        public long AssignedTime { get; set; } = -1;

        /// <param name="id"></param>
        /// <param name="info"></param>
        /// <param name="isCritical"></param>
        /// <param name="assignedTime">Microseconds. Only greater than zero values count.</param>
        public Request(string id, Information info, bool isCritical = false, long assignedTime = -1)
        {
            IsCritical = isCritical;
            Info = info;
            Id = id;
            WarnedTimes = 0;
            // Both times start at local now, so the first timeout window runs from creation.
            DateTime = System.DateTime.Now;
            LastCheckDateTime = System.DateTime.Now;
            AssignedTime = assignedTime;
        }

        /// <summary>
        /// The id is the decimal text of eventId, e.g. 42 gives "42", so the same event always maps
        /// to the same id.
        /// </summary>
        public static string GetUniqueId(long eventId)
        {
            return string.Format("{0}", eventId);
        }

        public class TimeoutElapsedEventArgs
        {
            public Request Request { get; set; }

            public TimeoutElapsedEventArgs(Request request)
            {
                Request = request;
            }
        }
    }
}
