/*
 * Task kinds; TaskState maps each member except Undefined to a JSON name, and TaskId returns the
 * number.
 */
namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Task
{
    public enum TaskType
    {
        Undefined = -1,
        WipeLocalHistory = 0,
        WipeInternetHistory = 1,
        DeleteWithWiping = 2,
        WipeFreeSpace = 3,
        TransparentWiping = 4,
        SwapFileEncryption = 5
    }
}
