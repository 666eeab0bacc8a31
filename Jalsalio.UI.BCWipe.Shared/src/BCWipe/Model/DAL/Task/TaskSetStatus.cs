/*
 * Names the states a task set can report; the numbers are explicit and not in declaration order
 * (Finished is 12, after Paused 10 and Resumed 11), with Undefined at -1.
 */
namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Task
{
    public enum TaskSetStatus
    {
        NoStatus = 0,
        Assigned = 1,
        Modified = 2,
        Deleted = 3,
        Error = 4,
        Started = 5,
        Stopped = 6,
        IsNotStarted = 7,
        Queued = 8,
        QueuedAsap = 9,
        Finished = 12,
        Paused = 10,
        Resumed = 11,
        Details = 13,
        Arrived = 14,
        Undefined = -1
    };
}
