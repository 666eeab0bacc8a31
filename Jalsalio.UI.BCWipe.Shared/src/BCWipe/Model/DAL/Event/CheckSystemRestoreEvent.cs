using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Event
{
    /// <summary>
    /// Represents information about Windows OS system restore functionalities
    /// (avoid wiping of system restore folders and delete all system restore files).
    /// </summary>
    public class CheckSystemRestoreEvent : Event
    {
        /// <summary>
        /// Design Time constructor.
        /// </summary>
        public CheckSystemRestoreEvent()
        {
        }

        /// <summary>
        /// Constructor. Initializes the object according to specified <see cref="Event" /> class object.
        /// </summary>
        /// <param name="e">Event.</param>
        public CheckSystemRestoreEvent(Event e)
        {
            // Values (the event name and ids) come from the source event, then the restore settings.
            UpdateValuePublicPropertiesFrom(e);
            UpdateReferencePublicPropertiesFrom(e);
            SetParent(e.Parent);
        }

        /// <summary>
        /// Gets or sets the System Restore settings.
        /// </summary>
        [JsonIgnore]
        public CheckSystemRestore SystemRestoreSetting
        {
            get => AuxCheckSystemRestore;
            set => AuxCheckSystemRestore = value;
        }

        /// <summary>
        /// Updates reference public data properties from another instance ones.
        /// </summary>
        /// <param name="e">Event.</param>
        public override void UpdateReferencePublicPropertiesFrom(Event e)
        {
            base.UpdateReferencePublicPropertiesFrom(e);
            // The restore settings are shared by reference with the source event.
            AuxCheckSystemRestore = e.AuxCheckSystemRestore;
        }
    }
}
