/*
 * Severity codes with explicit values 0, 100 and 101.
 */
namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks
{
    public enum TaskStatusCodeSeverity
    {
        Ok = 0,

        Warn = 100,

        Err = 101,
    }
}
