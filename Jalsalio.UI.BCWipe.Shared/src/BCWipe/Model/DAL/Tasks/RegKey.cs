/*
 * Holds one registry name/value pair as a JSON object. Both strings default to empty, and only
 * these two values are copied on update because the class has no nested objects or meta data.
 */
using Newtonsoft.Json;
using System;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks
{
    /// <summary>
    /// Registry key instance.
    /// </summary>
    public class RegKey : BCWipeFamilyJsonDalObject<RegKey>
    {
        #region DAL Value Public Properties
        [JsonIgnore]
        public override string JsonEntityName => "regKey";

        [JsonProperty("name")]
        public string Name { get; set; } = String.Empty;
        [JsonProperty("value")]
        public string Value { get; set; } = String.Empty;
        #endregion

        public override void UpdateReferencePublicPropertiesFrom(RegKey anotherObj)
        { }

        public override void UpdateValuePublicPropertiesFrom(RegKey anotherObj)
        {
            Name = anotherObj.Name;
            Value = anotherObj.Value;
        }

        public override void UpdateMetaPublicPropertiesFrom(RegKey anotherObj)
        { }

        [System.Obsolete("Files class does not implement IUniquelyIdentified interface")]
        public override bool IsIdOnlySerialization
        {
            get => false;
            // Reads always return false; any assignment, even of false, throws
            // MemberAccessException.
            set => throw new System.MemberAccessException("RegKey class does not implement IUniquelyIdentified interface");
        }
    }
}
