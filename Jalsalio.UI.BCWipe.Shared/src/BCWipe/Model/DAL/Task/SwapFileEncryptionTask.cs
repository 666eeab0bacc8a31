/*
 * Specializes a task for swap-file encryption, keeping its settings in the inherited AuxSfeBody
 * that Body exposes. Clone makes a base clone and wraps it with the copy constructor.
 */
using System;
using Jalsalio.UI.BCWipe.Shared.Properties;
using Jalsalio.UI.MVVM.Extensions;
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Task
{
    public class SwapFileEncryptionTask : Task
    {
        [JsonIgnore]
        public SwapFileEncryptionBody Body { get => AuxSfeBody; set => AuxSfeBody = value; }

        public SwapFileEncryptionTask() : base()
        {
            Type = TaskType.SwapFileEncryption;
            AuxSfeBody = new SwapFileEncryptionBody();
        }

        public SwapFileEncryptionTask(Task task) : base()
        {
            UpdateValuePublicPropertiesFrom(task);
            // The body object is shared with the source task, not copied.
            Body = task.AuxSfeBody;
            IsIdOnlySerialization = task.IsIdOnlySerialization;
            SetParent(task.Parent);
        }

        public override void UpdateReferencePublicPropertiesFrom(Task task)
        {
            // Copies the source body's values into this task's existing body object in place.
            AuxSfeBody.UpdateValuePublicPropertiesFrom(task.AuxSfeBody);
            AuxSfeBody.UpdateReferencePublicPropertiesFrom(task.AuxSfeBody);
        }

        [Obsolete("Not obsolete. Overriding is system-intended.")]
        public override Task Clone()
        {
            return new SwapFileEncryptionTask(base.Clone());
        }
    }
}
