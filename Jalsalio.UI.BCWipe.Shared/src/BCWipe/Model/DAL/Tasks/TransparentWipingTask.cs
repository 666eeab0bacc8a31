/*
 * Specialises a task for transparent wiping by exposing the inherited InternalTwBody as Body. It
 * can be built fresh, with its type set and an empty body, or from a generic task. Clone rebuilds
 * this subtype from the base clone, so the result stays a TransparentWipingTask.
 */
using System;
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks
{
    public class TransparentWipingTask : Task
    {
        [JsonIgnore]
        public TransparentWipingBody Body
        {
            get
            {
                return InternalTwBody;
            }
            set
            {
                InternalTwBody = value;
            }
        }

        public TransparentWipingTask()
        {
            Type = TaskType.TransparentWiping;

            InternalTwBody = new TransparentWipingBody();
        }
        /// <summary>
        /// A null task copies nothing, and neither the type nor the body is set here. Otherwise the
        /// body is shared by reference with the source, not copied.
        /// </summary>
        public TransparentWipingTask(Task task)
        {
            if (task == null)
                return;

            base.UpdateValuePublicPropertiesFrom(task);

            Body = task.InternalTwBody;


            IsIdOnlySerialization = task.IsIdOnlySerialization;
            SetParent(task.Parent);


        }
        public override void UpdateReferencePublicPropertiesFrom(Task task)
        {
            InternalTwBody.UpdateValuePublicPropertiesFrom(task.InternalTwBody);
            InternalTwBody.UpdateReferencePublicPropertiesFrom(task.InternalTwBody);
        }

        [Obsolete("Not obsolete. Overriding is system-intended.")]
        public override Task Clone()
        {
            return new TransparentWipingTask(base.Clone());
        }
    }
}
