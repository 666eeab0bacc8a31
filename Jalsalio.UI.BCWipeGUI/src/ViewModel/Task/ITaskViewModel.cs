/*
 * Contract for a task view model that holds an id, a status, raw and display progress, and a link
 * to its TaskSetViewModel, and that takes a BCWipeJsonDalObject through ProcessObject.
 * ProgressPercentDisplay cannot be set through this interface.
 */
using Jalsalio.UI.BCWipeGUI.Model.DAL.Task;
using static Jalsalio.UI.BCWipeGUI.Model.DAL.Volume;
using Jalsalio.UI.Resources;
using Jalsalio.UI.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.Utils;

namespace Jalsalio.UI.BCWipeGUI.ViewModel.Task
{
    public interface ITaskViewModel
    {
        long TaskId { get; set; }
        TaskStatus Status { get; set; }
        double ProgressPercent { get; set; }
        int ProgressPercentDisplay { get; }
        TaskSetViewModel TaskSetViewModel { get; set; }
        void ProcessObject(BCWipeJsonDalObject tmjo);

    }
}
