/*
 * Function holds a single name for an action's function object. Merging copies Name outright, so a
 * null source name clears it; Action replaces its function through Clone.
 */
namespace Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model.DAL
{
    using Newtonsoft.Json;
    using PrivacyGuard.Model.DAL;
    using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;

    public class Function : BCWipeFamilyJsonDalObject<Function>
    {
        #region Json Properties

        [JsonProperty(PropertyName="name")]
        public string Name
        {
            get;
            set;
        }
        
        #endregion
    
        public override string JsonEntityName => "function";

        #region JSON Serialization

        public override void UpdateMetaPublicPropertiesFrom(Function anotherObj)
        {}

        public override void UpdateReferencePublicPropertiesFrom(Function anotherObj)
        {}

        public override void UpdateValuePublicPropertiesFrom(Function anotherObj)
        {
            // Unlike the null-coalescing merges in Category and GroupElement, a null here
            // overwrites the current name.
            Name = anotherObj.Name;
        }


        #endregion
    }
}
