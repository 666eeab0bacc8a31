/*
 * Link holds a display name and a URL from the linkname and linkurl JSON keys. The value merge
 * overwrites both, nulls included, and Group and GroupElement store a clone of a source link
 * during their reference merges.
 */
namespace Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model.DAL
{
    using Newtonsoft.Json;
    using PrivacyGuard.Model.DAL;
    using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;

    public class Link : BCWipeFamilyJsonDalObject<Link>
    {
        #region Json Properties

        [JsonProperty(PropertyName="linkname")]
        public string Name { get; set; }

        [JsonProperty(PropertyName="linkurl")]
        public string Url { get; set; }

        #endregion

        public override string JsonEntityName => "link";

        #region JSON

        public override void UpdateMetaPublicPropertiesFrom(Link anotherObj)
        {}

        public override void UpdateReferencePublicPropertiesFrom(Link anotherObj)
        {}

        public override void UpdateValuePublicPropertiesFrom(Link anotherObj)
        {
            // Unlike the ?? merges in GroupElement, a null source value clears the current one
            // here.
            Name = anotherObj.Name;
            Url = anotherObj.Url;
        }

        #endregion
    }
}
