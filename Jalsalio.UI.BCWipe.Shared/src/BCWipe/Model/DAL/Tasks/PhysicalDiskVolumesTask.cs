using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks
{
    /// <summary>
    /// Performs task of Wiping Physical Disk's Volumes.
    /// </summary>
    public class PhysicalDiskVolumesTask : Task
    {
        #region Json properties

        /// <summary>
        /// Sets the Id property of the first element in the Elements list 
        /// of the task. Returns this property with respect to the
        /// Elements list.
        /// </summary>
        [JsonIgnore]
        public string DiskNumberStr
        {
            // The disk number is held as the Id of the first element; null when there are no
            // elements.
            get
            {
                var elements = Elements;
                return elements?.FirstOrDefault()?.Id;
            }

            set
            {
                // Creates the list and a first element on demand so the setter never fails on an
                // empty task.
                if (Elements == null)
                    InternalElements = new List<TaskElement>();
                if (Elements.Count <= 0)
                    AddElement(new TaskElement());
                Elements[0].Id = value;
            }
        }

        #endregion

        /// <summary>
        /// The default constructor.
        /// </summary>
        public PhysicalDiskVolumesTask() : base()
        {
            Type = TaskType.PhysicalDiskVolumes;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// 
        /// <param name="task">The Task to be copied from.</param>
        public PhysicalDiskVolumesTask(Task task)
        {
            // Shares the source's element list; only the value properties are copied.
            this.UpdateValuePublicPropertiesFrom(task);
            InternalElements = task.InternalElements;
            IsIdOnlySerialization = task.IsIdOnlySerialization;
            this.SetParent(task.Parent);
        }

        [System.Obsolete("Not obsolete. Overriding is system-intended.")]
        public override Task Clone()
        {
            // Wraps the base clone so the copy keeps this derived type.
            return new PhysicalDiskVolumesTask(base.Clone());
        }
    }

}
