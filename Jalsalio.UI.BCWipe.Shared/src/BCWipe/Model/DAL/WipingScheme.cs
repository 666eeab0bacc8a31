/*
 * A named wiping scheme with its list of passes, identified by Name. Updates copy the name and
 * refill the pass list.
 */
using System;
using System.Collections.Generic;
using Jalsalio.UI.MVVM.Model;
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL
{
    public class WipingScheme : BCWipeFamilyJsonDalObject<WipingScheme>, IUniquelyIdentified
    {
        #region DAL
        [JsonProperty("name")]
        public string Name { get; set; } = String.Empty;

        [JsonProperty("passes")]
        public IList<string> Passes { get; set; }

        [JsonIgnore]
        public string IdPropertyName { get; } = nameof(Name);
        #endregion

        [JsonIgnore]
        public override string JsonEntityName => "wipingScheme";

        public WipingScheme() : base()
        {
        }

        public override void UpdateValuePublicPropertiesFrom(WipingScheme e)
        {
            Name = e.Name;
            // A null source list leaves this scheme's passes untouched. Otherwise the existing
            // list is cleared and refilled in place, so references to it see the new passes.
            // Example: passes {"a","b"} updated from {"c"} become {"c"} in the same list object.
            if (e.Passes != null)
            {
                if (Passes == null)
                    Passes = new List<string>();
                else
                    Passes.Clear();

                foreach (var p in e.Passes)
                    Passes.Add(p);
            }
        }

        public override void UpdateReferencePublicPropertiesFrom(WipingScheme anotherObj)
        {
        }

        public override void UpdateMetaPublicPropertiesFrom(WipingScheme anotherObj)
        {
        }
    }
}
