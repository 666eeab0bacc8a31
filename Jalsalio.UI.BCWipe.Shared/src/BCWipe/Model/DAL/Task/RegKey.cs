/*
 * Represents one registry entry as a name and value pair, serialized under the entity name
 * "regKey", with both fields starting as empty strings. Only the value copy step carries data: the
 * reference and meta copy steps do nothing, and id-only serialization is fixed off.
 */
using Jalsalio.UI.BCWipe.Shared.Properties;
using Jalsalio.UI.MVVM.Extensions;
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Newtonsoft.Json;
using System;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Task
{
    public class RegKey : BCWipeJsonDalObject<RegKey>
    {
        [JsonIgnore]
        public override string JsonEntityName { get => "regKey"; }
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; } = String.Empty;
        [JsonProperty(PropertyName = "value")]
        public string Value { get; set; } = String.Empty;

        public override void UpdateReferencePublicPropertiesFrom(RegKey anotherObj)
        {
        }

        public override void UpdateValuePublicPropertiesFrom(RegKey anotherObj)
        {
            Name = anotherObj.Name;
            Value = anotherObj.Value;
        }

        public override void UpdateMetaPublicPropertiesFrom(RegKey anotherObj)
        {
        }

        [Obsolete("Files class does not implement IUniquelyIdentified interface")]
        public override bool IsIdOnlySerialization
        {
            get
            {
                return false;
            }
            // Reading always gives false, and any set throws MemberAccessException, so code that
            // copies this flag between objects has to skip this type.
            set
            {
                throw new MemberAccessException("RegKey class does not implement IUniquelyIdentified interface");
            }
        }
        public override void SetParent(JsonDalObject obj)
        {
            base.SetParent(obj);
        }
    }
}
