/*
 * Carries license status read from JSON: a registration switch, heading and description texts, a
 * link with its text, a button caption, demo and expiry flags, and the days left.
 */
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipeGUI.Model.DAL
{
    public class LicenseInfo
    {
        [JsonProperty(PropertyName = "enableRegistration")]
        public bool EnableRegistration { get; set; }

        [JsonProperty(PropertyName = "heading")]
        public string Heading { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "link")]
        public string Link { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "linkText")]
        public string LinkText { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "button")]
        public string Button { get; set; } = string.Empty;

        /// <summary>
        /// Defaults to true, so a payload without "demo" reads as a demo license; the text fields
        /// default to empty strings rather than null.
        /// </summary>
        [JsonProperty(PropertyName = "demo")]
        public bool Demo { get; set; } = true;

        [JsonProperty(PropertyName = "expired")]
        public bool Expired { get; set; }

        [JsonProperty(PropertyName = "daysLeft")]
        public int DaysLeft { get; set; }
    }
}
