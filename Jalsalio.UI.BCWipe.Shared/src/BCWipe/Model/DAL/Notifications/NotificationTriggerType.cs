/*
 * Lists trigger kinds. Values run 0 to 2, then StopProcessMonitor is pinned to 5 and later members
 * are 6 to 8.
 */
namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Notifications
{
    public enum NotificationTriggerType
    {
        Undefined,

        SizeExceeds,

        FreeSpaceSizeLessThan,

        StopProcessMonitor = 5,

        StateIsChanged,

        WipedDataSizeExceeds,

        StartTaskBySchedule
    }
}
