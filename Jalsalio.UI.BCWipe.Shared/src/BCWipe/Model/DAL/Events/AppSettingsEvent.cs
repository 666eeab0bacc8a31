namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Events {
    using Newtonsoft.Json;

    /// <summary>
    /// Represents a settings change event
    /// </summary>
    public class AppSettingsEvent : Event {
        /// <summary>
        /// Initializes a new instance of the <see cref="AppSettingsEvent"/> class.
        /// </summary>
        public AppSettingsEvent() {
            // This constructor alone sets the event name; the copy constructor takes it from the
            // source event.
            this.EventName = EventName.AppSettingsSave;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Event"/> class.
        /// by copying (assigning) event members from another event <paramref name="e"/>
        /// </summary>
        /// <param name="e">Another event.</param>
        public AppSettingsEvent(Event e) {
            // Values are copied first, then the settings object is shared by reference and not
            // cloned. A null source structure leaves this one unchanged.
            this.UpdateValuePublicPropertiesFrom(e);
            if(null != e.InternalAppSettingsStructure) {
                this.InternalAppSettingsStructure = e.InternalAppSettingsStructure;
            }
            // The parent is taken from the source event, so the new event sits in the same place
            // as the one it replaces.
            this.SetParent(e.Parent);
        }

        /// <summary>
        /// Gets or sets the app settings structure.
        /// </summary>
        [JsonIgnore]
        public AppSettings AppSettingsStructure {
            get {
                return this.InternalAppSettingsStructure;
            }
            set {
                this.InternalAppSettingsStructure = value;
            }
        }
    }
}
