/*
 * Models a JSON data object holding a "files" list of strings, identified by the entity name
 * "list". The three update-from overrides have empty bodies, so calling them leaves this instance
 * unchanged.
 */
using System.Collections.Generic;

using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;

using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model.DAL
{
    public class List : BCWipeFamilyJsonDalObject<List>
    {
        [JsonProperty(PropertyName = "files")]
        public IList<string> Files { get; set; }
        /// <summary>
        /// JsonIgnore keeps the entity name out of the serialized JSON.
        /// </summary>
        [JsonIgnore]
        public override string JsonEntityName
        {
            get
            {
                return "list";
            }
        }

        public override void UpdateMetaPublicPropertiesFrom(List anotherObj)
        {
        }

        public override void UpdateReferencePublicPropertiesFrom(List anotherObj)
        {
        }

        public override void UpdateValuePublicPropertiesFrom(List anotherObj)
        {
        }
    }
}
