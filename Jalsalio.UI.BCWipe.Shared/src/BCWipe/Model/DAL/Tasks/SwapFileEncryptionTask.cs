/*
 * Task wrapper whose payload is a SwapFileEncryptionBody kept in the base class's InternalSfeBody.
 * The copy constructor shares the source's body, while UpdateReferencePublicPropertiesFrom copies
 * the source body's values into this task's own body.
 */
using System;

using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks
{
    /// <summary>
    /// Represents a Swap File Encryption task.
    /// </summary>
    public class SwapFileEncryptionTask : Tasks.Task
    {
        #region Json properties
        [JsonIgnore]
        public SwapFileEncryptionBody Body { get => InternalSfeBody; set => InternalSfeBody = value; }
        #endregion

        #region Constructors & Destructors
        public SwapFileEncryptionTask() : base()
        {
            Type = TaskType.SwapFileEncryption;
            InternalSfeBody = new SwapFileEncryptionBody();
        }

        public SwapFileEncryptionTask(Task task)
        {
            this.UpdateValuePublicPropertiesFrom(task);
            // The body is shared by reference with the source task, not copied.
            Body = task.InternalSfeBody;
            IsIdOnlySerialization = task.IsIdOnlySerialization;
            this.SetParent(task.Parent);
        }
        #endregion

        #region Public members
        public override void UpdateReferencePublicPropertiesFrom(Tasks.Task task)
        {
            // A null source or a null source body leaves the current body untouched.
            if (task?.InternalSfeBody == null)
                return;
            if (InternalSfeBody == null)
                InternalSfeBody = new SwapFileEncryptionBody();
            InternalSfeBody.UpdateValuePublicPropertiesFrom(task.InternalSfeBody);
            InternalSfeBody.UpdateReferencePublicPropertiesFrom(task.InternalSfeBody);
        }

        [System.Obsolete("Not obsolete. Overriding is system-intended.")]
        public override Tasks.Task Clone() => new SwapFileEncryptionTask(base.Clone());
        #endregion
    }
}
