/*
 * Category is the top of the category, group and element hierarchy: an id, a display name and a
 * list of groups. Merging joins groups by Id through UpdatedConcat, and BuildParentStructure then
 * parents every group to this category and recurses. Equality is mutual inclusion, delegated group
 * by group to Group.IncludesWithSameValues. Because a category has no parent to climb, GetPath
 * creates a new path whose category carries only this Id.
 */
namespace Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model.DAL
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;
    using Jalsalio.UI.MVVM.Model;
    using Newtonsoft.Json;

    public class Category : 
        BCWipeFamilyJsonDalObject<Category>, 
        IUniquelyIdentified,
        IEquatable<Category>
    {
        #region Json Properties

        [JsonIgnore]
        public string IdPropertyName { get; } = nameof(Category.Id);

        [JsonProperty(PropertyName = "categoryId")]
        public string Id { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "category")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "groups")]
        public IList<Group> Groups { get; set; }
        
        [JsonIgnore]
        public override string HierarchicalPathJson => GetPath().ToString();

        #endregion

        public const string IdWindows = "windows";

        public Category()
        {
        }

        /// <summary>
        /// Copies only the groups, each through the Group copy constructor. Id and Name keep their
        /// defaults, and otherCategory.Groups must not be null or the foreach throws.
        /// </summary>
        public Category(Category otherCategory)
        {
            Groups = new List<Group>();

            foreach (var g in otherCategory.Groups)
            {
                Groups.Add(new Group(g));
            }
        }

        [JsonIgnore]
        public override string JsonEntityName => "category";

        #region JSON Serialization

        public override void UpdateMetaPublicPropertiesFrom(Category anotherObj)
        {}

        public override void UpdateReferencePublicPropertiesFrom(Category anotherObj)
        {
            // Groups is made non-null first so UpdatedConcat always gets a list to merge into,
            // even when the source has no groups.
            if (Groups == null)
            {
                Groups = new List<Group>();
            }

            if (anotherObj.Groups != null)
            {
                // Groups with equal Id are matched between the two lists.
                Groups = BCWipeFamilyJsonDalObject<Group>.UpdatedConcat(Groups, anotherObj.Groups, (obj1, obj2) => obj1.Id == obj2.Id);
            }
        }

        public override void UpdateValuePublicPropertiesFrom(Category anotherObj)
        {
            // A null in the source keeps the current value, so a merge can set Id and Name but
            // never clear them.
            Id = anotherObj.Id ?? Id;
            Name = anotherObj.Name ?? Name;
        }

        public override void BuildParentStructure()
        {
            base.BuildParentStructure();
            if (Groups != null)
            {
                foreach (var group in Groups)
                {
                    group.SetParent(this);
                    group.BuildParentStructure();
                }
            }
        }

        #endregion

        public HierachicalPath GetPath()
        {
            // The path's category is a new object carrying only Id. Later Group, Element and
            // Action setters on the path attach to it and never touch this instance.
            var path = new HierachicalPath
            {
                Category = new Category { Id = Id }
            };
            return path;
        }

        // Category A includes category B if category A contains all the groups which are contained in category B group,
        // and all group elements contained in groups contained in category B group are equal (by element id) to group elements in groups contained in category A,
        // The elements must have the same value as well
        public bool IncludesWithSameValues(Category other, Func<GroupElement, bool> elementCondition)
        {
            // Loops over this category's groups and looks each one up by Id in other. It returns
            // false at the first group with no match or whose elements fail the group-level
            // comparison, and it returns true when Groups is empty.
            foreach (var otherGroup in Groups)
            {
                var group = other.Groups.FirstOrDefault(gr => gr.Id == otherGroup.Id);
                // Both ternary branches call the same group check; passing a null condition is
                // equivalent to the overload without one.
                if (elementCondition == null ? group == null || !otherGroup.IncludesWithSameValues(group) : group == null || !otherGroup.IncludesWithSameValues(group, elementCondition))
                {
                    return false;
                }
            }

            return true;
        }

        public bool IncludesWithSameValues(Category other)
        {
            return IncludesWithSameValues(other, null);
        }

        public bool Equals(Category other)
        {
            // Inclusion must hold in both directions. The group-level check skips counterpart
            // elements whose Enabled is false, so such elements never make two categories unequal.
            return IncludesWithSameValues(other) && other.IncludesWithSameValues(this);
        }

        public void CreateElementsDictionary()
        {
            // Each group builds its own Id lookup with Dictionary.Add, which throws if two
            // elements in one group share an Id.
            foreach (var group in Groups)
            {
                group.CreateElementsDictionary();
            }
        }
    }
}
