namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Events {
    using Newtonsoft.Json;

    /// <summary>
    /// Repesents a CheckSystemRestore event.
    /// </summary>
    public class CheckSystemRestoreEvent : Event {

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckSystemRestoreEvent"/> class.
        /// </summary>
        public CheckSystemRestoreEvent() {
        }

        /// <summary>
        /// Creates a new instance of <see cref="CheckSystemRestoreEvent"/> by updating from another (probably base) <paramref name="e"/>
        /// </summary>
        /// <param name="e">Another event (most likely a base class instance)</param>
        public CheckSystemRestoreEvent(Event e) {
            // As for the other event types, the values (event name, ids, message type) are copied
            // first, then the restore setting.
            this.UpdateValuePublicPropertiesFrom(e);
            this.UpdateReferencePublicPropertiesFrom(e);
            this.SetParent(e.Parent);
        }

        /// <summary>
        /// Gets or sets the system restore setting.
        /// </summary>
        [JsonIgnore]
        public CheckSystemRestore SystemRestoreSetting {
            get {
                return this.InternalCheckSystemRestore;
            }
            set {
                this.InternalCheckSystemRestore = value;
            }
        }

        /// <summary>
        /// Updates the reference public properties from another event.
        /// </summary>
        /// <param name="e">E.</param>
        public override void UpdateReferencePublicPropertiesFrom(Event e) {
            base.UpdateReferencePublicPropertiesFrom(e);
            // The restore setting is shared by reference with the source event, and a null on the
            // source is copied as null.
            this.InternalCheckSystemRestore = e.InternalCheckSystemRestore;
        }
    }
}
