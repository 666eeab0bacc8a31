/*
 * Holds the optional fields of one notification record: a type, an id, an action type, a task id,
 * an element id and a numeric limit, each of which may be left unset.
 */
namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Notifications
{
    public class NotificationInfo
    {
        public NotificationTypeId? TypeId
        {
            get;
            set;
        }
        public string Id
        {
            get; set;
        }
        public NotificationActionType? ActionType
        {
            get; set;
        }
        public long? TaskId
        {
            get; set;
        }
        public string ElementId
        {
            get;
            set;
        }
        public double? Limit
        {
            get; set;
        }
    }
}
