/*
 * Numbers task kinds from 0, with Undefined at -1, so an unset field reads as WipeLocalHistory.
 */
namespace Jalsalio.UI.BCWipeGUI.Model.DAL.Task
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
