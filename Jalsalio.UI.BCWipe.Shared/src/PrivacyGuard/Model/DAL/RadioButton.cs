/*
 * Holds one radio button of the JSON model and merges another instance into itself through the
 * base class's update hooks. The reference hook merges description lists, the value hook copies id
 * and name, and the meta hook does nothing.
 */
using System.Collections.Generic;
using System.Linq;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model.DAL {

    /// <summary>
    /// Represents a recommended radio button
    /// </summary>
    public class RadioButton : BCWipeFamilyJsonDalObject<RadioButton> {

    /// <summary>
    /// Button Id
    /// </summary>
    [JsonProperty(PropertyName = "buttonId")]
    public string Id { get; set; }

    /// <summary>
    /// Button Name
    /// </summary>
    [JsonProperty(PropertyName = "buttonName")]
    public string Name { get; set; }

    /// <summary>
    /// Descriptions
    /// </summary>
    [JsonProperty(PropertyName = "descriptions")]
    public IList<string> Descriptions { get; set; }

    /// <summary>
    /// Sets PropertyNames to their file names for PrivacyState.json
    /// </summary>
    [JsonIgnore]
    public override string JsonEntityName => "radioButton";

    /// <inheritdoc/>
    public override void UpdateMetaPublicPropertiesFrom(RadioButton anotherObj) {
    }

    /// <inheritdoc/>
    public override void UpdateReferencePublicPropertiesFrom(RadioButton anotherObj) {
      // Starts from an empty list so the merge below always has a non-null left side.
      if (Descriptions == null) {
        Descriptions = new List<string>();
      }

      // A null incoming list leaves the current descriptions unchanged.
      if (anotherObj.Descriptions != null) {
        // The merged result is cast back to string and copied into a new List, so Descriptions
        // gets a fresh reference rather than being changed in place.
        Descriptions = Jalsalio.UI.Utils.Collections<object, string>.UpdatedConcatenateSimpleType(
          Descriptions,
          anotherObj.Descriptions,
          description => description,
          (d1, d2) => d1 = d2)
          .Cast<string>()
          .ToList();
      }
    }

    /// <inheritdoc/>
    public override void UpdateValuePublicPropertiesFrom(RadioButton anotherObj) {
      // Overwrites without checks, so a null Id or Name on the source clears this one.
      Id = anotherObj.Id;
      Name = anotherObj.Name;
    }
  }
}
