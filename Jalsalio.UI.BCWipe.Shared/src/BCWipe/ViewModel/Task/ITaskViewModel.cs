/*
 * Describes a task's view model: its task type, on/off switch, status, progress and owning
 * TaskSetViewModel, plus a method that takes a DAL object to process.
 */
using System.Threading.Tasks;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Task
{
    public interface ITaskViewModel
    {
        #region Properties

        BCWipe.Model.DAL.Tasks.Task.TaskType TaskType { get; set; }

        bool IsTurnedOn { get; set; }

        /// <summary>
        /// Qualified as Model.DAL.Tasks.TaskStatus because the System.Threading.Tasks using also
        /// brings in a TaskStatus, and the bare name would be ambiguous.
        /// </summary>
        Model.DAL.Tasks.TaskStatus Status { get; set; }

        double ProgressPercent { get; set; }

        int ProgressPercentDisplay { get; }

        TaskSetViewModel TaskSetViewModel { get; set; }

        #endregion

        void ProcessDalObject(Model.DAL.BCWipeFamilyJsonDalObject tmjo);
    }
}
