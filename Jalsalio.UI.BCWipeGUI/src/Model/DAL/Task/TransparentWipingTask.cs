namespace Jalsalio.UI.BCWipeGUI.Model.DAL.Task
{
    using System;
    using Newtonsoft.Json;

    /// <summary>
    /// Defines the <see cref="TransparentWipingTask" />.
    /// Transparent wiping task DAL. 
    /// </summary>
    public class TransparentWipingTask : Task
    {
        /// <summary>
        /// Gets or sets the Body value of the  <see cref="TransparentWipingTask" />.
        /// </summary>
        [JsonIgnore]
        public TransparentWipingBody Body
        {
            // The body lives in AuxTwBody on the base Task, so base-level copying and cloning
            // carry it along.
            get { return this.AuxTwBody; }
            set { this.AuxTwBody = value; }
        }
                
        /// <summary>
        /// Initializes a new instance of the TransparentWipingTask class.
        /// </summary>
        public TransparentWipingTask()
        {
            this.Type = TaskType.TransparentWiping;
            this.AuxTwBody = new TransparentWipingBody();
        }

        /// <summary>
        /// Initializes a new instance of the TransparentWipingTask class with given task parameters.
        /// </summary>
        /// <param name="task">A task object.</param>
        public TransparentWipingTask(Task task)
        {
            // A null task leaves the new object without a type or body, unlike the parameterless
            // constructor, so Body is null afterwards.
            if (task == null)
            {
                return;
            }
            this.UpdateValuePublicPropertiesFrom(task);
            // The body object is taken by reference, so the new task and the source task share the
            // same body instance.
            this.Body = task.AuxTwBody;
            this.IsIdOnlySerialization = task.IsIdOnlySerialization;
            this.SetParent(task.Parent);
        }
        
        /// <summary>
        /// Updates object with a given one's reference properties, mainly sub-elements.
        /// </summary>
        /// <param name="task">The object to update data with.</param>
        public override void UpdateReferencePublicPropertiesFrom(Task task)
        {
            // The update goes into the existing body, which must not be null; a task built from a
            // null task would throw here.
            this.AuxTwBody.UpdateValuePublicPropertiesFrom(task.AuxTwBody);
            this.AuxTwBody.UpdateReferencePublicPropertiesFrom(task.AuxTwBody);
        }

        /// <summary>
        ///  Creates a deep clone of the current <see cref="TransparentWipingTask" />.
        /// </summary>
        /// <returns>A task clone.</returns>
        [Obsolete("Not obsolete. Overriding is system-intended.")]
        public override Task Clone()
        {
            // The base clone is rewrapped so the result is a TransparentWipingTask, and it shares
            // the cloned task's body.
            return new TransparentWipingTask(base.Clone());
        }        
    }
}
