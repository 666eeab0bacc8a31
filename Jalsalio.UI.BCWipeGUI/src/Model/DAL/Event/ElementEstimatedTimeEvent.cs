/*
 * Builds an event of the ElementEstimatedTime kind, either empty or from a general Event whose
 * values, parent and estimated-time elements it takes over. After the base copy, the override
 * relabels the event name and copies the id, message type, task set and user fields.
 */
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipeGUI.Model.DAL.Event {
    public class ElementEstimatedTimeEvent : Event {

        [JsonIgnore]
        public ElementEstimatedTime ElementEstimatedTime => AuxElementEstimatedTimeStructure;

        public ElementEstimatedTimeEvent() {
            EventName = EventName.ElementEstimatedTime;
        }

        public ElementEstimatedTimeEvent(Event e) {
            UpdateValuePublicPropertiesFrom(e);

            //Copy EventStructure if it exists
            if (e.AuxElementEstimatedTimeStructure != null) {
                // The new structure receives only the source's Elements; when the source has no
                // structure this one stays unset.
                AuxElementEstimatedTimeStructure = new ElementEstimatedTime();
                AuxElementEstimatedTimeStructure.Elements = e.AuxElementEstimatedTimeStructure.Elements;
            }
            SetParent(e.Parent);
        }

        public override void UpdateValuePublicPropertiesFrom(Event e) {
            base.UpdateValuePublicPropertiesFrom(e);

            EventName = EventName.ElementEstimatedTime;
            EventId = e.EventId;
            Id = e.Id;
            IsIdOnlySerialization = e.IsIdOnlySerialization;
            MessageType = e.MessageType;
            TaskSetId = e.TaskSetId;
            UserId = e.UserId;
        }
    }
}
