using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model.DAL {

	/// <summary>
	/// Represents RegKeys of PrivacyState.json
	/// </summary>
	public class RegKey : BCWipeFamilyJsonDalObject<RegKey> {

		/// <summary>
		/// Name of the value in the registry key
		/// </summary>
		[JsonProperty(PropertyName = "keyName")]
		public string Name { get; set; } = string.Empty;

		/// <summary>
		/// Type of value
		/// </summary>
		[System.Obsolete("A low level JSON serialization code, should not be called directly")]
		[JsonProperty(PropertyName = "valueType")]
		public string JsonValueType { get; set; }

		/// <summary>
		/// Name of the value in the registry key
		/// </summary>
		[JsonProperty(PropertyName = "valueName")]
		public string ValueName { get; set; }

		/// <summary>
		/// On or Off state ("1" is 'on', "0" is 'off')
		/// </summary>
		[JsonProperty(PropertyName = "state")]
		public string State { get; set; }

		/// <summary>
		/// Sets PropertyNames to their file names for PrivacyState.json
		/// </summary>
		public override string JsonEntityName => "regKey";

		/// <inheritdoc/>
		public override void UpdateMetaPublicPropertiesFrom(RegKey anotherObj) {
		}

		/// <inheritdoc/>
		public override void UpdateReferencePublicPropertiesFrom(RegKey anotherObj) {
		}

		/// <inheritdoc/>
		public override void UpdateValuePublicPropertiesFrom(RegKey anotherObj) {
			// All four fields are overwritten, nulls included. The raw JsonValueType is copied so
			// an unparsed type string stays unchanged.
			JsonValueType = anotherObj.JsonValueType;
			Name = anotherObj.Name;
			State = anotherObj.State;
			ValueName = anotherObj.ValueName;
		}
	}
}
