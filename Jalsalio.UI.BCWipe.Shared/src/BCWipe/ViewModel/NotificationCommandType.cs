/*
 * Lists notification commands: Undefined (0), Wipe (1) and Restore (2).
 */
namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel
{
    public enum NotificationCommandType
    {
        Undefined,

        Wipe,

        Restore
    }
}
