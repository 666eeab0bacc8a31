/*
 * Keeps a task's elements in the inherited AuxElements collection and merges incoming elements by
 * Id. An incoming element whose Id is already present only adds clones of its sub-elements to the
 * existing one. A new Id gets a clone appended, with this task as its parent. Elements, Collection
 * and the indexer all read the same AuxElements, and the copy constructor shares the source task's
 * collection instead of copying it.
 */
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Interfaces;
using Jalsalio.UI.BCWipe.Shared.Properties;
using Jalsalio.UI.MVVM.Extensions;
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Collections.ObjectModel;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Task
{
    public class ElementsTask : Task, ICollectionContaining
    {
        [JsonIgnore]
        public ObservableCollection<TaskElement> Elements { get => AuxElements; set => AuxElements = value; }

        [JsonIgnore]
        public new System.Collections.Generic.ICollection<BCWipeFamilyJsonDalObject> Collection => Elements?.Cast<BCWipeFamilyJsonDalObject>().ToList();

        public override void SetParent(BCWipeFamilyJsonDalObject obj)
        {
            base.SetParent(obj);
            if (AuxElements != null)
            {
                foreach (var element in AuxElements)
                {
                    element.SetParent(this);
                }
            }
        }
        public ElementsTask() : base()
        {
            AuxElements = new ObservableCollection<TaskElement>();
            FilesCount = 0;
        }

        public ElementsTask(Task task) : base()
        {
            DisplayName = task.DisplayName;
            // The collection is shared with the source task, so later additions through either
            // task show in both.
            AuxElements = task.AuxElements;
            EstimatedTime = task.EstimatedTime;
            FilesCount = task.FilesCount;
            IsIdOnlySerialization = task.IsIdOnlySerialization;
            Size = task.Size;
            Type = task.Type;

            // Runs last, so the elements taken from the source are re-parented to this new task.
            SetParent(task.Parent);
        }

        public override void AddElement(TaskElement element)
        {
            TaskElement old = null;
            // Merge case: the existing element keeps its own fields and only gains clones of the
            // incoming sub-elements, which go through its AddSubElement.
            if ((old = GetElement(element.Id)) != null)
            {
                if (old.SubElements == null && element.SubElements != null)
                    old.SubElements = new ObservableCollection<TaskSubElement>();

                if (element.SubElements != null)
                {
                    foreach (TaskSubElement subElement in element.SubElements)
                    {
                        old.AddSubElement(subElement.Clone());
                    }
                }
            }
            else
            {
                // A clone is stored, so the caller's object is never kept or re-parented.
                TaskElement newElement = element.Clone();
                newElement.SetParent(this);
                if (Elements == null)
                {
                    Elements = new ObservableCollection<TaskElement>();
                }
                Elements.Add(newElement);
            }
        }

        public void Add(BCWipeFamilyJsonDalObject obj)
        {
            TaskElement element = null;
            // Anything that is not a TaskElement, including null, raises ArgumentException.
            if ((element = obj as TaskElement) != null)
            {
                AddElement(element);
            }
            else
            {
                throw new ArgumentException("Argument is not castable to the TaskElement class.", nameof(obj));
            }
        }

        public TaskElement GetElement(string id)
        {
            if (AuxElements == null)
                return null;
            // Linear search with ordinal string comparison, and the first match wins.
            foreach (TaskElement element in AuxElements)
            {
                if (element.Id == id)
                    return element;
            }

            return null;
        }

        public TaskElement this[string id]
        {
            get
            {
                return this.GetElement(id);
            }
        }

        public TaskElement CustomRegKeysElement
        {
            get
            {
                // Finds the element with the fixed Id "additionalRegistryKeys", or returns null.
                foreach (TaskElement el in Elements)
                {
                    if (el.Id == "additionalRegistryKeys")
                        return el;
                }
                return null;
            }
        }
    }
}
