using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model.DAL {

	/// <summary>
	/// Represents UserInput.json
	/// </summary>
	public class UserInputValues :
		BCWipeFamilyJsonDalObject<UserInputValues> {

		/// <summary>
		/// "on" = true, "off" = false, Information statement = null
		/// </summary>
		[System.Obsolete("A low level JSON serialization code, should not be called directly")]
		[JsonProperty(PropertyName = "state")]
		public string JsonState { get; set; }

		/// <summary>
		/// "on" = true, "off" = false, Information statement = null
		/// </summary>
		[JsonIgnore]
		public bool? State {
			// Only "on" and "off" give a value. Any other text, including null or an empty string,
			// reads as null, the information-statement case.
			get => (JsonState == "on" || JsonState == "off")
				? JsonState == "on"
				: (bool?)null;
			// Setting null writes an empty string, not null, so "state" is still written to JSON.
			// Reading it back still gives null.
			set => JsonState = value.HasValue
				? value.Value ? "on" : "off"
				: string.Empty;
		}

		/// <summary>
		/// Radio button Id
		/// </summary>
		[JsonProperty(PropertyName = "radioButton")]
		public string RadioButton { get; set; }

		/// <summary>
		/// Sets PropertyNames to their file names for PrivacyState.json
		/// </summary>
		[JsonIgnore]
		public override string JsonEntityName => "recommended";

		/// <inheritdoc/>
		public override void UpdateMetaPublicPropertiesFrom(UserInputValues anotherObj) {
		}

		/// <inheritdoc/>
		public override void UpdateReferencePublicPropertiesFrom(UserInputValues anotherObj) {
		}

		/// <inheritdoc/>
		public override void UpdateValuePublicPropertiesFrom(UserInputValues anotherObj) {
			// The raw JSON text is copied, not State, so values other than "on" and "off" survive
			// the update.
			JsonState = anotherObj.JsonState;
			RadioButton = anotherObj.RadioButton;
		}
	}
}
