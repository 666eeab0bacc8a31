/*
 * Severity bands that TaskState derives from EventCode; the numbers mark band edges.
 */
namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Task
{
    public enum TaskStatusCodeSeverity
    {
        Ok = 0,
        Warn = 100,
        Err = 101,
    }
}
