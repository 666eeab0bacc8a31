/*
 * Wraps a list of TaskElement entries as the JSON entity "elementEstimatedTime". A merge takes the
 * other object's Elements list and then re-applies this object's parent. The value and meta merges
 * do nothing.
 */
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL
{
    public class ElementEstimatedTime : BCWipeFamilyJsonDalObject<ElementEstimatedTime>
    {
        [JsonProperty(PropertyName = "elements")]
        public IList<TaskElement> Elements { get; set; }

        public ElementEstimatedTime()
        {
        }

        [JsonIgnore]
        [SuppressMessage("Usage", "CA2214:Do not call overridable methods in constructors", Justification = "<Pending>")]
        public override string JsonEntityName
        {
            get
            {
                return "elementEstimatedTime";
            }
        }

        public override void UpdateReferencePublicPropertiesFrom(ElementEstimatedTime anotherObj)
        {
            // Assigns the other object's list reference rather than copying it, so both objects
            // then share one list.
            this.Elements = anotherObj.Elements;
            SetParent(Parent);
        }

        public override void UpdateValuePublicPropertiesFrom(ElementEstimatedTime anotherObj)
        {
        }

        public override void UpdateMetaPublicPropertiesFrom(ElementEstimatedTime anotherObj)
        {
        }
    }
}
