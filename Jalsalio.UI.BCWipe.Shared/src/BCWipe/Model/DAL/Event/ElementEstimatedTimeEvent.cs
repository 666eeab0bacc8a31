using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Event
{
    /// <summary>
    /// Represents event with estimated time information.
    /// </summary>
    public class ElementEstimatedTimeEvent : Event
    {
        /// <summary>
        /// Design Time constructor.
        /// </summary>
        public ElementEstimatedTimeEvent()
        {
            EventName = EventName.ElementEstimatedTime;
        }

        /// <summary>
        /// Constructor. Initializes the object according to specified <see cref="Event" /> class object.
        /// </summary>
        /// <param name="e">Event.</param>
        public ElementEstimatedTimeEvent(Event e)
        {
            // The override below forces EventName to ElementEstimatedTime whatever the source
            // says.
            UpdateValuePublicPropertiesFrom(e);
            if (e.AuxElementEstimatedTimeStructure != null)
            {
                // A new wrapper is created, but the Elements collection inside it is still shared
                // with the source.
                AuxElementEstimatedTimeStructure = new ElementEstimatedTime();
                AuxElementEstimatedTimeStructure.Elements = e.AuxElementEstimatedTimeStructure.Elements;
            }
            SetParent(e.Parent);
        }

        /// <summary>
        /// contains estimated time information for task set or for individual tasks belongs to given task set
        /// </summary>
        [JsonIgnore]
        public ElementEstimatedTime ElementEstimatedTime
        {
            get => AuxElementEstimatedTimeStructure;
        }

        /// <summary>
        /// Updates value public data properties from another instance values.
        /// </summary>
        /// <param name="e">Event.</param>
        public override void UpdateValuePublicPropertiesFrom(Event e)
        {
            base.UpdateValuePublicPropertiesFrom(e);
            // Set after the base copy so the estimated-time name always wins.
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
