/*
 * Holds a task's list of elements and merges incoming elements into it by Id. Elements and the
 * interface Collection both read the base class's AuxElements, so the JSON "elements" data is the
 * single store for both. Added elements are cloned and re-parented to this task, and an element
 * whose Id already exists has its sub-elements merged instead of being added twice. The
 * Task-taking constructor turns a plain deserialized Task into this type and re-parents its
 * elements.
 */
using Jalsalio.UI.BCWipeGUI.Model.DAL.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Jalsalio.UI.BCWipeGUI.Model.DAL.Task
{
    public class ElementsTask : Task, ICollectionContaining
    {
        /// <summary>
        /// Ignored by JSON because the same list is already serialized through AuxElements under
        /// "elements".
        /// </summary>
        [JsonIgnore]
        public ObservableCollection<TaskElement> Elements
        { 
            get { return AuxElements; } 
            set { AuxElements = value; }
        }


        #region Interfaces implementation

        /// <summary>
        /// A copy of the element collection typed as the shared base type; a null Elements
        /// collection yields null.
        /// </summary>
        [JsonIgnore]
        public ICollection<Shared.BCWipe.Model.DAL.BCWipeJsonDalObject> Collection => Elements?.Cast<Shared.BCWipe.Model.DAL.BCWipeJsonDalObject>().ToList();

        #endregion


        /// <summary>
        /// Sets this task's own parent first and then points every current element at this task, so
        /// the parent chain stays consistent after a task is attached or converted.
        /// </summary>
        public override void SetParent(Shared.BCWipe.Model.DAL.BCWipeJsonDalObject obj)
        {
            base.SetParent(obj);
            if (AuxElements != null)
            {
                foreach (TaskElement element in AuxElements)
                {
                    element.SetParent(this);
                }
            }
        }

        
        /// <summary>
        /// Starts with an empty element list and a FilesCount of 0, whereas the base constructor
        /// leaves AuxElements null.
        /// </summary>
        public ElementsTask() : base()
        {
            AuxElements = new ObservableCollection<TaskElement>();
            FilesCount = 0;
        }

        /// <summary>
        /// The new task shares the source's element collection instance rather than building a new
        /// one, and SetParent then re-parents those elements to this object; Enabled and Percent
        /// are not carried over.
        /// </summary>
        public ElementsTask(Task task)
        {
            DisplayName = task.DisplayName;
            AuxElements = task.AuxElements;
            EstimatedTime = task.EstimatedTime;
            FilesCount = task.FilesCount;
            IsIdOnlySerialization = task.IsIdOnlySerialization;
            Size = task.Size;
            Type = task.Type;

            this.SetParent(task.Parent);
        }

        /// <summary>
        /// For a new Id a clone is added with this task as parent, so the caller's object is never
        /// inserted itself. For an existing Id each incoming sub-element is cloned and passed to
        /// the stored element's AddSubElement; e.g. a stored "3" plus an incoming "3" with two
        /// sub-elements leaves one element "3" that has received two cloned sub-elements.
        /// </summary>
        public void AddElement(TaskElement element)
        {
            TaskElement oldElement = null;
            if ((oldElement = GetElement(element.Id)) == null)
            {
                TaskElement clone = element.Clone();
                clone.SetParent(this);

                if (Elements == null)
                {
                    Elements = new ObservableCollection<TaskElement>();
                }

                Elements.Add(clone);
            }
            else
            {
                // The stored element gets a SubElements collection only when the incoming one has
                // sub-elements, so a merge with none leaves it null.
                if (oldElement.SubElements == null && element.SubElements != null)
                {
                    oldElement.SubElements = new ObservableCollection<TaskSubElement>();
                }

                if (element.SubElements != null)
                {
                    foreach (TaskSubElement newEl in element.SubElements)
                    {
                        oldElement.AddSubElement(newEl.Clone());
                    }
                }

            }
        }

        /// <summary>
        /// The as cast yields null both for a null argument and for a non-TaskElement, so either
        /// case throws ArgumentException.
        /// </summary>
        public void Add(Shared.BCWipe.Model.DAL.BCWipeJsonDalObject obj)
        {
            var element = obj as TaskElement;
            
            if (element != null)
            {
                this.AddElement(element);
            }
            else
            {
                throw new ArgumentException("Argument is not castable to the TaskElement class.", nameof(obj));
            }           
        }


        /// <summary>
        /// Linear scan that returns the first element with an equal Id, or null when none matches
        /// or the collection itself is null.
        /// </summary>
        public TaskElement GetElement(string id)
        {
            if (this.AuxElements == null)
            {
                return null;
            }

            foreach (TaskElement el in this.AuxElements)
            {
                if (el.Id == id)
                {
                    return el;
                }
            }
            return null;
        }

        #region Indexers

        /// <summary>
        /// Returns null for an unknown id rather than throwing.
        /// </summary>
        public TaskElement this[string id]
        {
            get
            {
                return GetElement(id);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Looks up the element with the fixed Id "additionalRegistryKeys" and returns null when
        /// the task has none.
        /// </summary>
        public TaskElement CustomRegKeysElement
        {
            get
            {
                foreach (TaskElement el in Elements)
                {
                    if(el.Id == "additionalRegistryKeys")
                    {
                        return el;
                    }
                }

                return null;
            }
        }

        #endregion
    }
}
