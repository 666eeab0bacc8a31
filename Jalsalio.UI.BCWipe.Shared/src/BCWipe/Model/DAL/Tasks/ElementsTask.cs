/*
 * Keeps a task's list of TaskElement objects, merges incoming elements by Id and keeps each stored
 * element parented to this task. AddElement stores a clone for a new Id; for an Id already present
 * it merges only the incoming sub-elements. Add is the untyped entry point that forwards to it.
 * Lookups scan the list in order and return the first match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Interfaces;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks
{
    using ICollection = System.Collections.ICollection;
    using System.Collections.ObjectModel;

    using Newtonsoft.Json;

    public class ElementsTask : Task, ICollectionContaining
    {
        [JsonIgnore]
        public IList<TaskElement> Elements
        {
            // Elements is a view over InternalElements from the Task base, so replacing it
            // replaces the list the base class holds.
            get => InternalElements;
            set => InternalElements = value;
        } // list of TaskElement

        [JsonIgnore]
        public ICollection<BCWipeFamilyJsonDalObject> Collection =>
            Elements?.Cast<BCWipeFamilyJsonDalObject>().ToList();

        /// <summary>
        /// Sets a reference to a parent.
        /// </summary>
        /// 
        /// <param name="obj">Reference to a parent object.</param>
        public override void SetParent(BCWipeFamilyJsonDalObject obj)
        {
            base.SetParent(obj);
            // Each stored element gets this task as its parent, not the object passed in.
            if (InternalElements != null)
            {
                foreach (var element in InternalElements)
                    element.SetParent(this);
            }
        }

        public ElementsTask() : base()
        {
            InternalElements = new ObservableCollection<TaskElement>();
            FilesCount = 0;
        }

        public ElementsTask(Task task)
        {
            DisplayName = task.DisplayName;
            // The source task's element list is taken by reference, and the SetParent call below
            // then re-parents those shared elements to this new task.
            InternalElements = task.InternalElements;
            EstimatedTime = task.EstimatedTime;
            FilesCount = task.FilesCount;
            IsIdOnlySerialization = task.IsIdOnlySerialization;
            Size = task.Size;
            Type = task.Type;
            SetParent(task.Parent);
        }

        public override void AddElement(TaskElement element)
        {
            TaskElement te;
            if ((te = GetElement(element.Id)) == null)
            {
                // No existing element with the same Id found => creating a copy of the new element and adding it to the list
                var newElement = element.Clone();
                // The clone, not the caller's object, is what gets stored and parented here.
                newElement.SetParent(this);
                if (Elements == null)
                    Elements = new ObservableCollection<TaskElement>();
                Elements.Add(newElement);
            }
            else
            {
                // existing element found => updating the existing element

                // updating TaskSubElements
                if (te.SubElements == null && element.SubElements != null)
                    te.SubElements = new ObservableCollection<TaskSubElement>();

                // Only sub-elements are merged into an existing element; its other fields, such as
                // Status or Percent, keep their values. Example: adding Id "C:\" a second time
                // passes each of the new element's sub-elements to AddSubElement as a clone.
                if (element.SubElements != null)
                    foreach (var tse in element.SubElements)
                    {
                        te.AddSubElement(tse.Clone());
                    }
            }
        }

        public void Add(BCWipeFamilyJsonDalObject obj)
        {
            if (obj is TaskElement element)
            {
                AddElement(element);
                return;
            }

            // Any other object type, including null, ends here.
            throw new ArgumentException("Argument is not castable to the TaskElement class.", nameof(obj));
        }

        public TaskElement GetElement(string id)
        {
            // Returns null when the element list is null or no Id matches.
            if (InternalElements == null)
                return null;
            foreach (var element in InternalElements)
            {
                // String == is ordinal and case-sensitive, so "c:\" does not match "C:\".
                if (element.Id == id)
                    return element;
            }

            return null;
        }

        /// <summary>
        /// Same as GetElement: a missing Id yields null rather than an exception.
        /// </summary>
        public TaskElement this[string id] => GetElement(id);

        public TaskElement CustomRegKeysElement
        {
            get
            {
                // Unlike GetElement, this expects Elements to be non-null.
                foreach (var el in Elements)
                    if (el.Id == "additionalRegistryKeys")
                        return el;
                return null;
            }
        }
    }
}
