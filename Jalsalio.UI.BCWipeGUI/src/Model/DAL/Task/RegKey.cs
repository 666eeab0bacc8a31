/*
 * Stores a name/value string pair serialized under "name" and "value", both starting as empty
 * strings. Value updates copy the two strings, while reference and meta updates leave the object
 * unchanged because it has no nested objects or meta state.
 */
using Jalsalio.UI.Shared.BCWipe.Model.DAL;
using Newtonsoft.Json;
using System;

namespace Jalsalio.UI.BCWipeGUI.Model.DAL.Task
{
    public class RegKey : BCWipeJsonDalObject<RegKey>
    {
        #region Interfaces Implementation

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "value")]
        public string Value { get; set; } = string.Empty;


        [JsonIgnore]
        public override string JsonEntityName
        {
            get { return "regKey"; }
        }


        #region ICopyUpdatable<RegKey> implementation

        /// <summary>
        /// This entity is appendix of the parent and should not have own reference or id identifiable properties. 
        /// </summary>
        /// <param name="anotherObj"></param>
        public override void UpdateReferencePublicPropertiesFrom(RegKey anotherObj)
        {
            
        }
        
        /// <summary>
        /// Both strings are copied as they are, so a null Name or Value on the source replaces the
        /// empty-string default with null.
        /// </summary>
        public override void UpdateValuePublicPropertiesFrom(RegKey anotherObj)
        {
            Name = anotherObj.Name;
            Value = anotherObj.Value;
        }

        public override void UpdateMetaPublicPropertiesFrom(RegKey anotherObj)
        {
            // There is nothing with Meta
        }

        #endregion


        /// <summary>
        /// Reading always gives false and any assignment throws MemberAccessException, so a caller
        /// that sets this flag on every entity type fails on RegKey.
        /// </summary>
        [Obsolete("Files class does not implement IUniquelyIdentified interface")]
        public override bool IsIdOnlySerialization
        {
            get
            {
                return false;
            }
            set
            {
                throw new MemberAccessException("RegKey class does not implement IUniquelyIdentified interface");
            }
        }


        #endregion

        public RegKey()
        {

        }
    }
}
