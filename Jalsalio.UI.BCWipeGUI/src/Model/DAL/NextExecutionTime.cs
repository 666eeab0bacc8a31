/*
 * Carries a Schedule under the JSON key schedule and keeps that schedule's parent link pointing at
 * the owning NextExecutionTime.
 */
using Jalsalio.UI.BCWipeGUI.Model.DAL.Schedule;
using Jalsalio.UI.Shared.BCWipe.Model.DAL;
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace Jalsalio.UI.BCWipeGUI.Model.DAL
{
    public class NextExecutionTime : BCWipeJsonDalObject<NextExecutionTime>
    {
        [JsonProperty(PropertyName = "schedule")]
        public Schedule.Schedule Schedule { get; set; }

        [JsonIgnore]
        public override string JsonEntityName
        {
            get { return "nextExecutionTime"; }
        }

        /// <summary>
        /// The schedule is cloned rather than shared, with null staying null. SetParent is then
        /// re-run with the current parent so the new clone gets this object as its parent.
        /// </summary>
        public override void UpdateReferencePublicPropertiesFrom(NextExecutionTime anotherObj)
        {
            this.Schedule = anotherObj.Schedule?.Clone();
            this.SetParent(this.Parent);
        }

        [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "Override method, implementation does nothing")]
        public override void UpdateValuePublicPropertiesFrom(NextExecutionTime anotherObj)
        {
        }

        [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "Override method, implementation does nothing")]
        public override void UpdateMetaPublicPropertiesFrom(NextExecutionTime anotherObj)
        {
        }

        /// <summary>
        /// The cast with ?. skips this step when Schedule is null or is not a BCWipeJsonDalObject.
        /// </summary>
        public override void SetParent(BCWipeJsonDalObject obj)
        {
            base.SetParent(obj);
            (Schedule as BCWipeJsonDalObject)?.SetParent(this);
        }
    }
}
