namespace Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model.DAL
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;
    using Jalsalio.UI.Windows.Diagnostics;
    using Newtonsoft.Json;

    /// <summary>
    /// Second level node: a group of elements inside a category, matched by Id.
    /// </summary>
    public class Group : 
        BCWipeFamilyJsonDalObject<Group>,
        IEquatable<Group>
    {
        #region Json Properties

        [JsonProperty(PropertyName = "groupId")]
        public string Id { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "groupName")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "descriptions")]
        public IList<string> Descriptions { get; set; }

        [JsonProperty(PropertyName = "link")]
        public Link Link { get; set; }

        [JsonProperty(PropertyName = "elements")]
        public IList<GroupElement> Elements { get; set; }

        /// <summary>
        /// Filled only by CreateElementsDictionary and stays null until then.
        /// </summary>
        [JsonIgnore]
        public IDictionary<string, GroupElement> ElementsDictionary { get; private set; }
        #endregion

        [JsonIgnore]
        public override string HierarchicalPathJson => GetPath().ToString();

        public const string IdNotifications = "notifications";

        public Group()
        {
        }

        /// <summary>
        /// Copies only the element list via the GroupElement copy constructor; other fields stay
        /// default. Throws if the source has no elements.
        /// </summary>
        public Group(Group otherGroup)
        {
            Elements = new List<GroupElement>();

            foreach (var e in otherGroup.Elements)
            {
                Elements.Add(new GroupElement(e));
            }
        }

        [JsonIgnore]
        public override string JsonEntityName => "group";

        #region JSON Serialization

        public override void UpdateMetaPublicPropertiesFrom(Group anotherObj)
        {}

        public override void UpdateReferencePublicPropertiesFrom(Group anotherObj)
        {
            // Elements is made non-null first so the merge below always has a list to work on.
            if (Elements == null)
            {
                Elements = new List<GroupElement>();
            }

            if (anotherObj.Elements != null)
            {
                // Elements are matched by their Id during the merge.
                Elements = BCWipeFamilyJsonDalObject<GroupElement>.UpdatedConcat(Elements, anotherObj.Elements, (obj1, obj2) => obj1.Id == obj2.Id);
            }

            // A null incoming Link keeps the current one; a non-null one replaces it with a clone.
            if (anotherObj.Link != null)
            {
                Link = anotherObj.Link.Clone();
            }
        }

        public override void UpdateValuePublicPropertiesFrom(Group anotherObj)
        {
            Id = anotherObj.Id ?? Id;
            Name = anotherObj.Name ?? Name;
            Description = anotherObj.Description ?? Description;
            // The descriptions list is shared with the other copy, not cloned.
            Descriptions = anotherObj.Descriptions ?? Descriptions;
        }

        public override void BuildParentStructure()
        {
            base.BuildParentStructure();
            if (Elements != null)
            {
                foreach (var element in Elements)
                {
                    element.SetParent(this);
                    element.BuildParentStructure();
                }
            }
        }

        #endregion

        /// <exception cref="InvalidOperationException">The parent object is not a <see cref="Category"/>.</exception>
        public HierachicalPath GetPath()
        {
            // Only a group attached under a Category has a path; otherwise this throws.
            var category = Parent as Category;
            if (category == null)
            {
                throw new InvalidOperationException("Group parent object is not a category");
            }

            var path = category.GetPath();
            // Only the Id goes into the path, keeping the path detached from the live tree.
            path.Group = new Group { Id = Id };
            return path;
        }

        // Group A includes group B if group A contains all the group elements included in group B.
        // By all the group elements we mean all elements included in category.json and operating.json files,
        // none no less than this
        // The values (state, radio button) of the included elements must be equal too
        public bool IncludesWithSameValues(Group other, Func<GroupElement, bool> elementCondition)
        {
            // Loops over this group's elements and looks each up in other; a missing one logs and
            // fails.
            foreach (var otherElement in Elements)
            {
                var element = other.Elements.FirstOrDefault(el => el.Id == otherElement.Id);

                if (element == null)
                {
                    DebugLogger.Instance.Log($"Included group does not contain element with Id = \"{otherElement.Id}\"", (int) DebugLogger.LogLevel.EventLogLevelLocalDebug);
                    return false;
                }

                // An element explicitly disabled in other is skipped, so its value never causes a
                // mismatch; a null Enabled is still compared.
                if (element.Enabled != null && (bool) element.Enabled == false)
                {
                    // This check is required in case a user has a "blocked" (i.e. unchangeable) record
                    // in operating.hive json for a key that does not exist in category.json, therefore a new element for this key has been added
                    // in loadFile(category.bcwipe)
                    // However, since element is enabled in highify.html (i.e. everything looks good from the user point of view), the element's value
                    // is saved in browsers.json file. It leads to the situation when the element will be registrered as changed value on exit PG and
                    // and WIPEr will think that the "changed" state is chosen in settings, particularly, it prevents the start of snapshot depending on PG state.
                    continue;
                }

                // With no condition every element is compared; with one, only elements passing it
                // are.
                if (elementCondition == null || elementCondition(otherElement))
                {
                    if (!otherElement.Equals(element))
                        return false;
                }
            }
            return true;
        }

        public bool IncludesWithSameValues(Group other)
        {
            return IncludesWithSameValues(other, null);
        }

        public bool Equals(Group other)
        {
            // Symmetric check so an extra element on either side makes the groups unequal.
            return IncludesWithSameValues(other) && other.IncludesWithSameValues(this);
        }

        public void CreateElementsDictionary()
        {
            // Rebuilds the lookup from scratch; a duplicate element Id throws from Add.
            ElementsDictionary = new Dictionary<string, GroupElement>(Elements.Count);
            foreach (var element in Elements)
            {
                ElementsDictionary.Add(new KeyValuePair<string, GroupElement>(element.Id, element));
            }
        }
    }
}
