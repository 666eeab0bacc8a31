/*
 * Requires a schedule to expose its start both as a nullable raw number and as a DateTime.
 */
using System;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Schedule
{
    public interface IScheduleKind
    {
        long? JsonStartTime { get; set; }

        DateTime StartTime { get; set; }
    }
}
