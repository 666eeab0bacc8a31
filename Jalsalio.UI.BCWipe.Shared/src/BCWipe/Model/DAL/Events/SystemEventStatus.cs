/*
 * Typed status of a SystemEvent; Undefined covers unknown JSON status text.
 */
namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Events
{
    public enum SystemEventStatus
    {
        Undefined,

        Error,

        StopMessage,

        Details
    }
}
