using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;
using Newtonsoft.Json;
using System;

namespace Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model.DAL {
  /// <summary>
  /// Represents Signature of PrivacyState.json and LogClean.json
  /// </summary>
  public class Signature : BCWipeFamilyJsonDalObject<Signature> {

    /// <summary>
    /// Date of signature in string format.
    /// </summary>
    [JsonProperty(PropertyName = "date")]
    public string JsonDate { get; set; }

    /// <summary>
    /// Date of signature.
    /// </summary>
    [JsonIgnore]
    public DateTime? Date {
      // The date is parsed again on every read using the current culture, so the result can depend
      // on the machine's regional settings.
      get {
        DateTime? result = null;
        try {
          // A null or unparsable JsonDate gives null instead of throwing, so callers must treat
          // null as no valid date.
          result = DateTime.Parse(JsonDate);
        } catch (Exception) {
          //Invalid date
        }
        return result;
      }
    }

    /// <summary>
    /// Signature in base64 format.
    /// </summary>
    [JsonProperty(PropertyName = "base64")]
    public string Base64 { get; set; }

    /// <summary>
    /// Sets PropertyNames to their file names for PrivacyState.json
    /// </summary>
    public override string JsonEntityName => "signature";

    /// <inheritdoc/>
    public override void UpdateMetaPublicPropertiesFrom(Signature anotherObj) {
    }

    /// <inheritdoc/>
    public override void UpdateReferencePublicPropertiesFrom(Signature anotherObj) {
    }

    /// <inheritdoc/>
    public override void UpdateValuePublicPropertiesFrom(Signature anotherObj) {
      // The date is copied as raw text, so an invalid date string is kept unchanged and Date still
      // reads it as null.
      JsonDate = anotherObj.JsonDate;
      Base64 = anotherObj.Base64;
    }
  }
}
