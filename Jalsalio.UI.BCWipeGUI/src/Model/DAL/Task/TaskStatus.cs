// ReSharper disable once CheckNamespace
namespace Jalsalio.UI.BCWipeGUI.Model.DAL.Task
{
    /// <summary>
    /// The numbers match the TaskSetStatus members of the same names: NoStatus 0, Started 5 and
    /// Finished 12.
    /// </summary>
    public enum TaskStatus
    {
        NoStatus = 0,
        Started = 5,
        Finished = 12
    }

    public enum TaskStatusCodeSeverity
    {
        Ok = 0,
        Warn = 100,
        Err = 101
    }

    
}
