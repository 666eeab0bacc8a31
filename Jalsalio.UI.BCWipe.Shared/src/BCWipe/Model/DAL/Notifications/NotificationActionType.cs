/*
 * Lists notification action choices. Undefined is 0, and the rest take implicit values 1 to 8 in
 * declaration order.
 */
namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Notifications
{
    public enum NotificationActionType
    {
        Undefined,

        NotifyMe,

        AutomaticallyWipe,

        NotifyMeAndAutomaticallyWipe,

        WipeAtLogoffShutdown,

        Revert,

        RevertAndNotifyMe,

        WipeFreeSpaceAtLogoff,

        HighLightOnly,
    }
}
