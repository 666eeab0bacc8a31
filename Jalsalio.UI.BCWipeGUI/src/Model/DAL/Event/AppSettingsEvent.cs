/*
 * Turns a general Event into an app settings event by copying its values, its parent and its
 * AuxAppSettingsStructure reference, and exposes that structure under a typed name kept out of
 * JSON.
 */
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipeGUI.Model.DAL.Event
{
    public class AppSettingsEvent : Event {

        public AppSettingsEvent() { }

        public AppSettingsEvent(Event e) {
            UpdateValuePublicPropertiesFrom(e);

            //Copy EventStructure if it exists
            if (e.AuxAppSettingsStructure != null)
                AuxAppSettingsStructure = e.AuxAppSettingsStructure;

            SetParent(e.Parent);

        }

        [JsonIgnore]
        public AppSettings AppSettingsStructure { get => AuxAppSettingsStructure; set => AuxAppSettingsStructure = value; }

    }
}
