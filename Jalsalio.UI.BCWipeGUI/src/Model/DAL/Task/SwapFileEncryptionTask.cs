/*
 * Builds a task whose payload is a swap-file encryption body, exposed as Body over the base
 * class's serialized AuxSfeBody, and converts plain Task objects into this type.
 */
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipeGUI.Model.DAL.Task
{
    public class SwapFileEncryptionTask : Task
    {
        [JsonIgnore]
        public SwapFileEncryptionBody Body
        {
            get { return AuxSfeBody; }
            set { AuxSfeBody = value; }
        }


        public SwapFileEncryptionTask()
        {
            Type = TaskType.SwapFileEncryption;
            AuxSfeBody = new SwapFileEncryptionBody();
        }


        /// <summary>
        /// Copies only the source's non-null value fields and then takes over the source's body
        /// object itself, so both tasks refer to the same body afterwards.
        /// </summary>
        public SwapFileEncryptionTask(Task task)
        {
            // Not to use UpdatePropertiesFrom to avoid unnecessary Body ending operations
            this.UpdateValuePublicPropertiesFrom(task);
            this.Body = task.AuxSfeBody;
            IsIdOnlySerialization = task.IsIdOnlySerialization;
            SetParent(task.Parent);
        }

        #region Interfaces implementation



        /// <summary>
        /// Copies only the body's values into the existing AuxSfeBody, without the base method's
        /// element merge or body creation, so both this task's body and the source's must be
        /// non-null.
        /// </summary>
        public override void UpdateReferencePublicPropertiesFrom(Task task)
        {
            AuxSfeBody.UpdateValuePublicPropertiesFrom(task.AuxSfeBody);
            AuxSfeBody.UpdateReferencePublicPropertiesFrom(task.AuxSfeBody);
        }

        #endregion

        /// <summary>
        /// Clones whole Task object with all including tree of elements
        /// </summary>
        /// <returns></returns>
        [System.Obsolete("Not obsolete. Overriding is system-intended.")]
        public override Task Clone()
        {
            // Wraps the base clone in a new SwapFileEncryptionTask so the result keeps the derived
            // type and takes over the clone's body.
            return new SwapFileEncryptionTask(base.Clone());
        }
    }
}
