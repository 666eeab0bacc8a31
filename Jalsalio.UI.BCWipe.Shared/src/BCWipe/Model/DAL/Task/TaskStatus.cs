/*
 * Three task statuses whose numbers match the same-named TaskSetStatus members.
 */
namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Task
{
    public enum TaskStatus
    {
        NoStatus,
        Started = 5,
        Finished = 12
    }
}
