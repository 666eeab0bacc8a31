/*
 * HierachicalPath reuses the PrivacyState shape to address a single node: each nested list holds
 * just one entry at index 0. The Category, Group, Element and Action properties read and write
 * that first entry at each level. A getter returns null when a list is missing or empty, and a
 * setter creates the list when it is absent. The levels must be filled top-down, as the GetPath
 * methods do by chaining: setting Group before Category, Element before Group, or Action before
 * Element throws InvalidOperationException. These four properties are marked JsonIgnore, so the
 * path reaches JSON only through what PrivacyState itself serializes.
 */
namespace Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model.DAL
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// Represents a path in the PrivacyGuard hierarchical structure.
    /// </summary>
    public class HierachicalPath : 
        PrivacyState 
    {
        #region Non-Json Properties

        [JsonIgnore]
        public Category Category
        {
            get
            {
                // Null when Categories is missing or empty, so each deeper getter also yields
                // null.
                return Categories != null && Categories.Count > 0 ? Categories[0] : null;
            }

            set
            {
                if (Categories != null)
                {
                    if (Categories.Count > 0)
                    {
                        // An existing first slot is overwritten rather than appended to, so
                        // reassigning keeps this level at one entry. Any entries past index 0 stay
                        // as they are.
                        Categories[0] = value;
                        return;
                    }

                    Categories.Add(value);
                }
                else
                {
                    Categories = new List<Category>
                    {
                        value
                    };
                }
            }
        }

        [JsonIgnore]
        public Group Group
        {
            get
            {
                // Reads through the Category getter, so a path without a category reports no
                // group.
                return Category != null
                           ? Category.Groups != null && Category.Groups.Count > 0 ? Category.Groups[0] : null
                           : null;
            }

            set
            {
                // Writes into the category object at index 0 itself.
                if (Category != null)
                {
                    if (Category.Groups != null)
                    {
                        if (Category.Groups.Count > 0)
                        {
                            Category.Groups[0] = value;
                            return;
                        }

                        Category.Groups.Add(value);
                    }
                    else
                    {
                        Category.Groups = new List<Group>
                        {
                            value
                        };
                    }
                }
                else 
                {
                    // A group cannot be attached until a category exists.
                    throw new InvalidOperationException("Path does not contain a category");
                }
            }
        }

        [JsonIgnore]
        public GroupElement Element
        {
            get
            {
                return Group != null
                           ? Group.Elements != null && Group.Elements.Count > 0 ? Group.Elements[0] : null
                           : null;
            }

            set
            {
                if (Group != null)
                {
                    if (Group.Elements != null)
                    {
                        if (Group.Elements.Count > 0)
                        {
                            Group.Elements[0] = value;
                            return;
                        }

                        Group.Elements.Add(value);
                    }
                    else
                    {
                        Group.Elements = new List<GroupElement>
                        {
                            value
                        };
                    }
                }
                else
                {
                    // An element cannot be attached until a group exists.
                    throw new InvalidOperationException("Path does not contain a group");
                }
            }
        }

        [JsonIgnore]
        public Action Action
        {
            get
            {
                // The chain Element, Group, Category is re-evaluated on each read.
                return Element != null
                           ? Element.Actions != null && Element.Actions.Count > 0 ? Element.Actions[0] : null
                           : null;
            }

            set
            {
                if (Element != null)
                {
                    if (Element.Actions != null)
                    {
                        if (Element.Actions.Count > 0)
                        {
                            Element.Actions[0] = value;
                            return;
                        }

                        Element.Actions.Add(value);
                    }
                    else 
                    {
                        // Paths built by GroupElement.GetHierarchicalPath hold a new element with
                        // no action list, so Action.GetPath takes this branch and creates the
                        // list.
                        Element.Actions = new List<Action>
                        {
                            value
                        };
                    }
                }
                else
                {
                    // An action cannot be attached until an element exists.
                    throw new InvalidOperationException("Path does not contain an element");
                }
            }
        }

        #endregion
    }
}
