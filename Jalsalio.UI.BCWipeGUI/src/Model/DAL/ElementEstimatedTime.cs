/*
 * Wraps a JSON list of task elements under the entity name "elementEstimatedTime". Only the
 * reference update does work: it adopts the other object's list and then passes this object's
 * current Parent back to SetParent.
 */
using System.Collections.Generic;
using Jalsalio.UI.BCWipeGUI.Model.DAL.Interfaces;
using Jalsalio.UI.BCWipeGUI.Model.DAL.Task;
using Jalsalio.UI.Shared.BCWipe.Model.DAL;
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipeGUI.Model.DAL
{
    public class ElementEstimatedTime : BCWipeJsonDalObject<ElementEstimatedTime>
    {

        [JsonProperty(PropertyName = "elements")]
        public IList<TaskElement> Elements { get; set; }

        #region Implementation of IBCWipeJsonDALObject

        [JsonIgnore]
        public override string JsonEntityName => "elementEstimatedTime";

        public override void UpdateReferencePublicPropertiesFrom(ElementEstimatedTime anotherObj)
        {
            // The list object is shared, not copied, so later edits made through either object are
            // visible in both.
            Elements = anotherObj.Elements;
            SetParent(Parent);
        }
        public override void UpdateValuePublicPropertiesFrom(ElementEstimatedTime anotherObj)
        {
        }
        public override void UpdateMetaPublicPropertiesFrom(ElementEstimatedTime anotherObj)
        {
        }
        #endregion
    }
}
