/*
 * GetEnabled wraps a reference to another group element. GroupElement.DependentOn uses the Id of
 * that element to find the element it depends on anywhere in the privacy state.
 */
namespace Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model.DAL
{
    using Newtonsoft.Json;
    using PrivacyGuard.Model.DAL;
    using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;

    public class GetEnabled : BCWipeFamilyJsonDalObject<GetEnabled>
    {
        #region Json Properties

        [JsonProperty(PropertyName = "element")]
        public GroupElement Element { get; set; }

        #endregion

        [JsonIgnore]
        public override string JsonEntityName => "getEnabled";


        #region JSON Serialization

        public override void UpdateMetaPublicPropertiesFrom(GetEnabled anotherObj)
        {}

        public override void UpdateReferencePublicPropertiesFrom(GetEnabled anotherObj)
        {
            // A null in the source keeps the current element. Otherwise the source's instance is
            // shared, not copied.
            Element = anotherObj.Element ?? Element;
        }

        public override void UpdateValuePublicPropertiesFrom(GetEnabled anotherObj)
        {
        }

        #endregion
    }
}
