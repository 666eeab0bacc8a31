/*
 * Task status codes reusing the TaskSetStatus numbers 0, 5 and 12.
 */
using System.Threading.Tasks;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks
{
    public enum TaskStatus
    {
        NoStatus = 0,

        Started = 5,
        Finished = 12
    }
}
