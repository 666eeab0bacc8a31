/*
 * Groups a wiping scheme name, a task-set log file path and task-set options as one record.
 */
using Jalsalio.UI.BCWipeGUI.ViewModel.Task;

namespace Jalsalio.UI.BCWipeGUI.ViewModel
{
    public class Recent
    {
        public string WipingSchemeName { get; set; }
        public string TaskSetLogFilePath { get; set; }
        public TaskSetOptionsViewModel TaskSetOptionsViewModel { get; set; }
    }
}
