/*
 * Dependency maps a JSON object holding a regKey object and a state string, under the entity name
 * "dependsOff". Only the value merge does any work: it copies both members outright, and the meta
 * and reference merges are empty.
 */
namespace Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model.DAL
{
    using Newtonsoft.Json;
    using PrivacyGuard.Model.DAL;
    using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;

    public class Dependency : BCWipeFamilyJsonDalObject<Dependency>
    {
        #region Json Properties

        [JsonProperty(PropertyName="regKey")]
        public RegKey RegKey { get; set; }

        [JsonProperty(PropertyName="state")]
        public string State { get; set; }
        
        #endregion

        public override string JsonEntityName => "dependsOff";


        #region JSON Serialization

        public override void UpdateMetaPublicPropertiesFrom(Dependency anotherObj)
        {}

        public override void UpdateReferencePublicPropertiesFrom(Dependency anotherObj)
        {}

        public override void UpdateValuePublicPropertiesFrom(Dependency anotherObj)
        {
            // The source's RegKey instance is shared, not cloned, and a null in the source clears
            // this one.
            RegKey = anotherObj.RegKey;
            State = anotherObj.State;
        }

        #endregion
    }
}
