/*
 * A Task specialized for transparent wiping that exposes the base's AuxTwBody as Body. The default
 * constructor sets the type and a fresh body. The copying constructor takes values, body,
 * serialization flag and parent from an existing Task, which is how Clone turns the base clone
 * back into this type.
 */
namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Task
{
    using Model.DAL;
    using MVVM.Model.DAL.Json;
    using Interfaces;
    using Newtonsoft.Json;
    using System;
    using System.Diagnostics.CodeAnalysis;

    public class TransparentWipingTask : Task
    {
        [JsonIgnore]
        public TransparentWipingBody Body { get { return this.AuxTwBody; } set { this.AuxTwBody = value; } }

        public TransparentWipingTask() : base()
        {
            Type = TaskType.TransparentWiping;
            this.AuxTwBody = new TransparentWipingBody();
        }

        public TransparentWipingTask(Task task) : base()
        {
            // A null source leaves only what the base constructor set.
            if (task == null) { return; }
            this.UpdateValuePublicPropertiesFrom(task);
            // Shares the source's body object instead of copying it.
            Body = task.AuxTwBody;
            this.IsIdOnlySerialization = task.IsIdOnlySerialization;
            this.SetParent(task.Parent);
        }

        [SuppressMessage("Microsoft.Design", "CA1062", Justification = "Is checked within the method")]
        public override void UpdateReferencePublicPropertiesFrom(Task task)
        {
            // Updates the existing body in place, values first, then references, so anything
            // holding this Body sees the new data.
            this.AuxTwBody.UpdateValuePublicPropertiesFrom(task.AuxTwBody);
            this.AuxTwBody.UpdateReferencePublicPropertiesFrom(task.AuxTwBody);
        }

        [Obsolete("Not obsolete. Overriding is system-intended.")]
        public override Task Clone()
        {
            // Wraps the base clone so the copy keeps the TransparentWipingTask type.
            return new TransparentWipingTask(base.Clone());
        }
    }
}
