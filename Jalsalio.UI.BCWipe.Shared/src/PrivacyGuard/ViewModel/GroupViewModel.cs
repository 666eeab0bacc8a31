/*
 * Wraps a Group data object for binding by building one GroupElementViewModel per element and
 * copying the id, name, description and link. The group-level states are recomputed from the
 * elements on every read, so nothing is cached. Selecting the group hands it to the owning
 * CategoryViewModel. UpdateFrom merges another group's elements by Id, and RaisePropertiesChanged
 * then refreshes the bindings. The explicit cast back to Group carries the elements, Id, Name and
 * Description, and Clone round-trips through that cast.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model.DAL;
using Jalsalio.UI.MVVM.Model.DAL;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.Utils;

namespace Jalsalio.UI.BCWipe.Shared.PrivacyGuard.ViewModel
{
    public class GroupViewModel : Jalsalio.UI.MVVM.ViewModel.ViewModelBase, IEquatable<GroupViewModel>, IViewModel
    {
        public ViewBindables ViewBindables { get; set; }
        public long ViewModelId { get; set; }

        /// <summary>
        /// Assigned only by the data constructor. Instances made by the parameterless constructor,
        /// GetDefault or Clone have no category, and IsSelected relies on it when set to true.
        /// </summary>
        public CategoryViewModel Category { get; private set; } = null;
        public IList<GroupElementViewModel> Elements { get; set; } = new List<GroupElementViewModel>();
        private string _id = String.Empty;

        public string Id
        {
            get => _id;
            set
            {
                _id = value;
                RaisePropertyChanged("Id");
            }
        }
        private string _name = String.Empty;

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        private string _description;

        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                RaisePropertyChanged("Description");
            }
        }

        private System.Windows.Media.Brush _visualGroupItemBackground;

        /// <summary>
        /// The background the view paints this group's item with (normal, selected or highlighted).
        /// </summary>
        public System.Windows.Media.Brush VisualGroupItemBackground
        {
            get => _visualGroupItemBackground;
            set
            {
                _visualGroupItemBackground = value;
                RaisePropertyChanged("VisualGroupItemBackground");
            }
        }

        private bool _isSelected;

        /// <summary>
        /// Raises no change notification itself; RaisePropertiesChanged raises IsSelected. Setting
        /// true passes this group to Category.InternalSelectGroup, while setting false only stores
        /// the flag.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                if (_isSelected)
                {
                    Category.InternalSelectGroup(this);
                }
            }
        }

        /// <summary>
        /// Reads true only when every element suppresses save/load, and an empty Elements list also
        /// reads true. Writing pushes the same value to each element.
        /// </summary>
        public bool SuppressSaveLoad
        {
            get
            {
                foreach (GroupElementViewModel el in Elements)
                {
                    if (!el.SuppressSaveLoad)
                    {
                        return false;
                    }
                }
                return true;
            }
            set
            {
                foreach (GroupElementViewModel el in Elements)
                {
                    el.SuppressSaveLoad = value;
                }
            }
        }

        /// <summary>
        /// Counts the elements flagged IsRecommended, returned as a double. Example: three
        /// elements, two of them recommended, gives 2.
        /// </summary>
        public double RecommendedElementsCount
        {
            get
            {
                double result = 0;
                foreach (GroupElementViewModel el in Elements)
                {
                    if (el.IsRecommended)
                    {
                        result++;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Reading this has a side effect. A recommended element whose DependentOn element is off
        /// is forced to State false before its IsAsRecommended is checked. Otherwise an element
        /// with radio buttons counts only if IsAsRecommendedRadioButton also holds, and one without
        /// radio buttons counts on IsAsRecommended alone.
        /// </summary>
        public double AsRecommendedElementsCount
        {
            get
            {
                double result = 0;
                foreach (GroupElementViewModel el in Elements)
                {
                    if (el.IsRecommended)
                    {
                        GroupElementViewModel el_dep = el.DependentOn;
                        if (el_dep != null && !el_dep.State)
                        {
                            el.State = false;  // Propagate apparent dependency.
                            if (el.IsAsRecommended)
                            {
                                result++;
                            }
                        }
                        else // element active by the dependency value or doesn't depend at all
                        {
                            if (el.IsAsRecommended)
                            {
                                if (el.RadioButtons != null && el.RadioButtons.Count > 0)
                                {
                                    if (el.IsAsRecommendedRadioButton)
                                    {
                                        result++;
                                    }
                                }
                                else
                                {
                                    result++;
                                }
                            }
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Each element passes if it is not recommended, is disabled, already matches its
        /// recommendation, or depends on an element whose State is off. Example: an enabled
        /// recommended element that does not match still passes when its dependency is off. An
        /// empty group reads true.
        /// </summary>
        public bool IsAsRecommended
        {
            get
            {
                bool result = true;
                foreach (GroupElementViewModel el in Elements)
                {
                    bool val = !el.IsRecommended || !el.IsEnabled || el.IsAsRecommended;
                    GroupElementViewModel el_dep = el.DependentOn;
                    if (el_dep != null)
                    {
                        val = val || !el_dep.State;
                    }
                    result &= val;
                }
                return result;
            }
        }

        /// <summary>
        /// Same rule as IsAsRecommended, but on each element's IsOfFullPrivacy: an element passes
        /// when it is full-privacy, disabled, or its dependency's State is off. An empty group
        /// reads true.
        /// </summary>
        public bool IsOfFullPrivacy
        {
            get
            {
                bool result = true;
                foreach (GroupElementViewModel el in Elements)
                {
                    bool val = el.IsOfFullPrivacy || !el.IsEnabled;
                    GroupElementViewModel el_dep = el.DependentOn;
                    if (el_dep != null)
                    {
                        val = val || !el_dep.State;
                    }
                    result &= val;
                }
                return result;
            }
        }

        private string _linkName;
        public string LinkName
        {
            get => _linkName;
            set
            {
                _linkName = value;
                RaisePropertyChanged("LinkName");
            }
        }
        private string _linkUrl;
        public string LinkUrl
        {
            get => _linkUrl;
            set
            {
                _linkUrl = value;
                RaisePropertyChanged("LinkUrl");
                // IsLinkPresent depends only on the URL, so it is raised here rather than from
                // LinkName.
                RaisePropertyChanged("IsLinkPresent");
            }
        }

        public bool IsLinkPresent
        {
            // Only null counts as absent. The constructor turns a link with no Url into an empty
            // string, so such a link still reads as present.
            get => _linkUrl != null;
        }

        /// <summary>
        /// True as soon as any element reports a recent change; false for an empty group.
        /// </summary>
        public bool IsRecentlyChanged => Elements.Any(el => el.IsRecentlyChanged);

        public GroupViewModel()
            : base()
        {
        }

        public GroupViewModel(Group group, CategoryViewModel categoryViewModel) : this()
        {
            // The elements are built before Category is assigned, and each one receives this
            // group.
            foreach (GroupElement elem in group.Elements)
            {
                Elements.Add(new GroupElementViewModel(elem, this));
            }
            Category = categoryViewModel;
            Id = group.Id;
            Name = group.Name == null ? string.Empty : group.Name;
            // A Descriptions list takes priority over the single Description string.
            if (group.Descriptions == null)
            {
                Description = group.Description == null ? null : group.Description;
            }
            else
            {
                foreach (string line in group.Descriptions)
                {
                    // Description starts null. Concatenating onto a null string treats it as
                    // empty, so the first line needs no special case.
                    Description += line;
                    Description += "\n";
                }

                // Example: lines "A" and "B" build "A\nB\n"; the trailing newline is cut to give
                // "A\nB". An empty list leaves Description null, and it is then left as is.
                if (!string.IsNullOrEmpty(Description))
                {
                    Description = Description.Substring(0, Description.Length - 1);  // remove last "\n"
                }
            }

            if (group.Link != null)
            {
                // A link without a name falls back to "Information"; a missing URL becomes an
                // empty string.
                LinkName = group.Link.Name != null ? group.Link.Name : "Information";
                LinkUrl = group.Link.Url != null ? group.Link.Url : String.Empty;
            }
        }

        public void ProcessDalObject(DalObject dalObject)
        {
        }

        /// <summary>
        /// Merges in two passes. First, each local element takes its values from the element with
        /// the same Id in the other group, with false passed on to the element. Second, elements
        /// found only in the other group are added as the same instances, not copies. Id, Name and
        /// Description are not taken, and any other IViewModel throws TypeInitializationException.
        /// </summary>
        public void UpdateFrom(IViewModel viewModel, bool preserveOriginalInfo = false)
        {
            if (viewModel is GroupViewModel grpVm)
            {
                foreach (GroupElementViewModel elementViewModel in Elements)
                {
                    GroupElementViewModel correspondingElement = grpVm.Elements.FirstOrDefault(el => el.Id == elementViewModel.Id);
                    if (correspondingElement != null)
                    {
                        elementViewModel.UpdateFrom(correspondingElement, false);
                    }
                }
                foreach (GroupElementViewModel elementViewModel in grpVm.Elements)
                {
                    GroupElementViewModel correspondingElement = Elements.FirstOrDefault(el => el.Id == elementViewModel.Id);
                    if (correspondingElement == null)
                    {
                        Elements.Add(elementViewModel);
                    }
                }
                LinkName = grpVm.LinkName;
                LinkUrl = grpVm.LinkUrl;
                // Refreshes bindings for the merged elements and the aggregate flags that depend
                // on them.
                RaisePropertiesChanged();
            }
            else
            {
                throw new TypeInitializationException(typeof(GroupViewModel).FullName, null);
            }
        }

        /// <summary>
        /// Elements stays unassigned on the Group when the view model has none. Link name and URL
        /// are not written, and groupViewModel is dereferenced without a null check.
        /// </summary>
        public static explicit operator Group(GroupViewModel groupViewModel)
        {
            Group group = new Group();

            if (groupViewModel.Elements != null && groupViewModel.Elements.Count > 0)
            {
                group.Elements = new List<GroupElement>();
                foreach (GroupElementViewModel elementViewModel in groupViewModel.Elements)
                {
                    group.Elements.Add((GroupElement)elementViewModel);
                }
            }

            group.Id = groupViewModel.Id;
            group.Name = groupViewModel.Name;
            group.Description = groupViewModel.Description;

            return group;
        }
        public IViewModel Clone()
        {
            // Round-trips through the Group cast and the data constructor, so the copy has fresh
            // element view models and no Category. Its link fields come only from what the cast
            // writes.
            return new GroupViewModel((Group)this, null);
        }

        /// <summary>
        /// Raises the collection first, then each element's own properties, then the group-level
        /// flags computed from them.
        /// </summary>
        public void RaisePropertiesChanged()
        {
            RaisePropertyChanged(nameof(GroupViewModel.Elements));
            foreach(var elem in Elements)
            {
                elem.RaisePropertiesChanged();
            }
            RaisePropertyChanged(nameof(GroupViewModel.Name));
            RaisePropertyChanged(nameof(GroupViewModel.IsSelected));
            RaisePropertyChanged(nameof(GroupViewModel.IsAsRecommended));
            RaisePropertyChanged(nameof(GroupViewModel.IsOfFullPrivacy));
            RaisePropertyChanged(nameof(GroupViewModel.IsRecentlyChanged));
        }

        public void PostDataLoaded()
        {
            // Forwards the post-load step to each element in list order.
            foreach (GroupElementViewModel elem in Elements)
            {
                elem.PostDataLoaded();
            }
        }

        public void ApplyRecentValues()
        {
        }

        public void SetNotRecentlyChanged()
        {
            // Clears the recent-change mark on every element, after which IsRecentlyChanged reads
            // false unless an element keeps its own mark.
            foreach (GroupElementViewModel elem in Elements)
            {
                elem.SetNotRecentlyChanged();
            }
        }

        public static GroupViewModel GetDefault()
        {
            return new GroupViewModel();
        }

        public bool Equals(GroupViewModel other)
        {
            // Checks only that every local element has an equal element with the same Id in other.
            // Extra elements in other are ignored. Example: local {a} against other {a, b} gives
            // true, but local {a, b} against other {a} gives false.
            foreach (GroupElementViewModel element in Elements)
            {
                GroupElementViewModel otherElement = other.Elements.FirstOrDefault(e => e.Id == element.Id);
                if (otherElement == null || !element.Equals(otherElement))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
