// ReSharper disable once CheckNamespace
namespace Jalsalio.UI.BCWipeGUI.Model.DAL.Interfaces
{
    /// <summary>
    /// Id under which the scheduler and the front end match events.
    /// </summary>
    public interface IEvent
    {
        long EventId { get; set; }
    }
}
