using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Event
{
    /// <summary>
    /// Represents event  with application settings information.
    /// </summary>
    public class AppSettingsEvent : Event
    {
        /// <summary>
        /// Design Time constructor.
        /// </summary>
        public AppSettingsEvent()
        {
            // The parameterless form is always tagged as a settings-save event.
            EventName = EventName.AppSettingsSave;
        }

        /// <summary>
        /// Constructor. Initializes the object according to specified <see cref="Event" /> class object.
        /// </summary>
        /// <param name="e">Event.</param>
        public AppSettingsEvent(Event e)
        {
            // Values come from the source event; the settings structure is shared by reference,
            // not copied.
            UpdateValuePublicPropertiesFrom(e);
            if (e.AuxAppSettingsStructure != null)
                AuxAppSettingsStructure = e.AuxAppSettingsStructure;

            // Adopts the source's parent without registering this new object with that parent.
            SetParent(e.Parent);
        }

        [JsonIgnore]
        public Model.DAL.AppSettings AppSettingsStructure
        {
            get => AuxAppSettingsStructure;
            set => AuxAppSettingsStructure = value;
        }
    }
}
