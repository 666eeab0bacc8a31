using Newtonsoft.Json;
using System.Collections.Generic;

namespace Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model.DAL
{
    /// <summary>
    /// Every shortcut below reads and writes only index 0 of its collection, so a path built
    /// through them names a single category, group, element and action.
    /// </summary>
    public class Path : PrivacyState
    {
        /// <summary>
        /// A category part of a composite access path.
        /// It provides access to individual items of the <c>Categories</c> collection for convenience.
        /// However, it corresponds to the first element of the collection only, not to a selected one.
        /// If there are no items in the collection, it's <c>null</c>.
        /// </summary>
        [JsonIgnore]
        public Category Category
        {
            get
            {
                // A null or empty Categories list yields null here, and the deeper getters then
                // cascade to null as well.
                return Categories != null && Categories.Count > 0 ? Categories[0] : null;
            }
            set
            {
                // Setting replaces the first category in place, appends when the list is empty, or
                // creates the list when it is null; items after the first are left untouched.
                if (Categories != null)
                {
                    if (Categories.Count > 0)
                        Categories[0] = value;
                    else
                        Categories.Add(value);
                }
                else
                    Categories = new List<Category>() { value };
            }
        }

        /// <summary>
        /// A group part of a composite access path.
        /// It provides access to individual items of the <c>Category.Groups</c> collection for convenience.
        /// However, it corresponds to the first element of the collection only, not to a selected one.
        /// If there are no items in the collection, it's <c>null</c>.
        /// </summary>
        /// <exception cref="System.InvalidOperationException"><c>Category</c> item is not initialized yet</exception>
        [JsonIgnore]
        public Group Group
        {
            get
            {
                if (Category != null)
                    return Category.Groups != null && Category.Groups.Count > 0 ? Category.Groups[0] : null;
                else
                    return null;
            }
            set
            {
                // Unlike Category, a group cannot be created without an owner, so Category must be
                // set before Group is assigned.
                if (Category != null)
                {
                    if (Category.Groups != null)
                    {
                        if (Category.Groups.Count > 0)
                            Category.Groups[0] = value;
                        else
                            Category.Groups.Add(value);
                    }
                    else
                        Category.Groups = new List<Group>() { value };
                }
                else
                    throw new System.InvalidOperationException("Path does not contain a category");
            }
        }

        /// <summary>
        /// An element part of a composite access path.
        /// It provides access to individual items of the <c>Group.Elements</c> collection for convenience.
        /// However, it corresponds to the first element of the collection only, not to a selected one.
        /// If there are no items in the collection, it's <c>null</c>.
        /// </summary>
        /// <exception cref="System.InvalidOperationException"><c>Group</c> item is not initialized yet</exception>
        [JsonIgnore]
        public GroupElement Element
        {
            get
            {
                if (Group != null)
                    return Group.Elements != null && Group.Elements.Count > 0 ? Group.Elements[0] : null;
                else
                    return null;
            }
            set
            {
                // Group must exist first, so assigning in the order Category, Group, Element,
                // Action avoids the exception.
                if (Group != null)
                {
                    if (Group.Elements != null)
                    {
                        if (Group.Elements.Count > 0)
                            Group.Elements[0] = value;
                        else
                            Group.Elements.Add(value);
                    }
                    else
                        Group.Elements = new List<GroupElement>() { value };
                }
                else
                    throw new System.InvalidOperationException("Path does not contain a group");
            }
        }

        /// <summary>
        /// An action part of a composite access path.
        /// It provides access to individual items of the <c>Element.Actions</c> collection for convenience.
        /// However, it corresponds to the first element of the collection only, not to a selected one.
        /// If there are no items in the collection, it's <c>null</c>.
        /// </summary>
        /// <exception cref="System.InvalidOperationException"><c>Element</c> item is not initialized yet</exception>
        [JsonIgnore]
        public Action Action
        {
            get
            {
                if (Element != null)
                    return Element.Actions != null && Element.Actions.Count > 0 ? Element.Actions[0] : null;
                else
                    return null;
            }
            set
            {
                // Element must exist first; assigning Action on a path without one throws.
                if (Element != null)
                {
                    if (Element.Actions != null)
                    {
                        if (Element.Actions.Count > 0)
                            Element.Actions[0] = value;
                        else
                            Element.Actions.Add(value);
                    }
                    else
                        Element.Actions = new List<Action>() { value };
                }
                else
                    throw new System.InvalidOperationException("Path does not contain an element");
            }
        }
    }
}
