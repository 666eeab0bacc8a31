/*
 * Lists task-set states by explicit number: Finished is 12 though declared before Pause (10) and
 * Resume (11), and Undefined is -1, not 0.
 */
namespace Jalsalio.UI.BCWipeGUI.Model.DAL.Task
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
        Pause = 10,
        Resume = 11,
        Details = 13,
        Arrived = 14,
        Undefined = -1
    }
}
