/*
 * Models a named wiping scheme as a list of pass strings, serialized as "name" and "passes". The
 * name is its identity, and User finds, merges and replaces schemes by it. The value update copies
 * the passes into this scheme's own list, so the source list is never shared.
 */
using Jalsalio.UI.MVVM.Model;
using Jalsalio.UI.Shared.BCWipe.Model.DAL;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Jalsalio.UI.BCWipeGUI.Model.DAL
{
    public class WipingScheme : BCWipeJsonDalObject<WipingScheme>, IUniquelyIdentified
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "passes")]
        public IList<string> Passes { get; set; }

        [JsonIgnore]
        public override string JsonEntityName => "wipingScheme";

        [JsonIgnore]
        public string IdPropertyName { get; } = "Name";

        /// <summary>
        /// If the source has no passes, this scheme's passes are left unchanged. Otherwise the list
        /// is cleared and refilled in place, or created if it was null. For example, passes [a, b]
        /// updated from [c] become [c] in the same list instance, so anyone holding that list sees
        /// the change.
        /// </summary>
        public override void UpdateValuePublicPropertiesFrom(WipingScheme e)
        {
            Name = e.Name;

            if (e.Passes != null)
            {
                // Copy passes of the other scheme
                if (Passes == null)
                {
                    Passes = new List<string>();
                }
                else
                {
                    Passes.Clear();
                }

                foreach (var item in e.Passes)
                {
                    Passes.Add(item);
                }
            }
        }

        public override void UpdateReferencePublicPropertiesFrom(WipingScheme anotherObj) { }

        public override void UpdateMetaPublicPropertiesFrom(WipingScheme anotherObj) { }
    }
}
