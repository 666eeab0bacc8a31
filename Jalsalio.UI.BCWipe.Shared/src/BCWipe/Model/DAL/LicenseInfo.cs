/*
 * Carries license state read from JSON under Newtonsoft property names. Text fields start empty,
 * and Demo and Expired start true, so a JSON object that omits them reads as a demo, expired
 * license.
 */
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL
{

	public class LicenseInfo
	{
		[JsonProperty(PropertyName = "enableRegistration")]
		public bool EnableRegistration { get; set; }

		[JsonProperty(PropertyName = "daysLeft")]
		public int DaysLeft{ get; set; }

		[JsonProperty(PropertyName = "enterprise")]
		public bool Enterprise { get; set; }

		/// <summary>
		/// Has no default, so it is null when the JSON omits it, unlike the text fields below.
		/// </summary>
		[JsonProperty(PropertyName = "activationStatus")]
		public string ActivationStatus { get; set; }
		/// <summary>
		/// Always true: it reads no other field and is left out of JSON.
		/// </summary>
		[JsonIgnore]
		public bool IsValid { get { return true; } }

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

		[JsonProperty(PropertyName = "demo")]
		public bool Demo { get; set; } = true;

		[JsonProperty(PropertyName = "expired")]
		public bool Expired { get; set; } = true;
	}
}
