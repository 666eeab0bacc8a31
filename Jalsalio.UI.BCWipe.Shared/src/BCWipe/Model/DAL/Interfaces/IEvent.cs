/*
 * Requires an event to expose a settable numeric EventId, which WipingSchemeEvent provides.
 */
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Events;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Interfaces
{
    public interface IEvent
    {
        #region Properties

        long EventId { get; set; }
        
        #endregion
        
    }
}
