namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Events {
    using Newtonsoft.Json;

    /// <summary>
    /// Represents an event of the ElementEstimatedTime type (that allows updating estimated times for a file element(s) that are to be wiped).
    /// </summary>
    public class ElementEstimatedTimeEvent : Event {
        /// <summary>
        /// Initializes a new instance of the <see cref="ElementEstimatedTimeEvent"/> class.
        /// </summary>
        public ElementEstimatedTimeEvent() {
            this.EventName = EventName.ElementEstimatedTime;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ElementEstimatedTimeEvent"/> class
        /// by updating from another event.
        /// </summary>
        /// <param name="e">Another event.</param>
        public ElementEstimatedTimeEvent(Event e) {
            // The overridden copy below forces the event name to ElementEstimatedTime, whatever
            // the source event says.
            this.UpdateValuePublicPropertiesFrom(e);
            if(null != e.InternalElementEstimatedTimeStructure) {
                // A new container is created, but the Elements collection is the same instance as
                // the source's, so changes to it show in both events.
                this.InternalElementEstimatedTimeStructure = new ElementEstimatedTime();
                this.InternalElementEstimatedTimeStructure.Elements =
                    e.InternalElementEstimatedTimeStructure.Elements;
            }
            this.SetParent(e.Parent);
        }

        /// <summary>
        /// Gets the element estimated time structure.
        /// </summary>
        [JsonIgnore]
        public ElementEstimatedTime ElementEstimatedTime {
            get {
                return this.InternalElementEstimatedTimeStructure;
            }
        }

        /// <summary>
        /// Updates the value public properties from another event.
        /// </summary>
        /// <param name="e">Another event.</param>
        public override void UpdateValuePublicPropertiesFrom(Event e) {
            base.UpdateValuePublicPropertiesFrom(e);
            // The name is fixed after the base copy, so a base event of any name becomes this
            // type.
            this.EventName = EventName.ElementEstimatedTime;
            this.EventId = e.EventId;
            this.Id = e.Id;
            this.IsIdOnlySerialization = e.IsIdOnlySerialization;
            this.MessageType = e.MessageType;
            this.TaskSetId = e.TaskSetId;
            this.UserId = e.UserId;
        }
    }
}
