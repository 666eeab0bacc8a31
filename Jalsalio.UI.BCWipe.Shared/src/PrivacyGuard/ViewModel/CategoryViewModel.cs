/*
 * Holds one category of groups for the privacy guard screen: it builds GroupViewModel children
 * from a Category model, tracks which group is selected and aggregates counts and flags over the
 * groups for binding. Selection of the category itself is reported to the owning
 * PrivacyStateViewModel through IsSelected, while Select changes only the field. UpdateFrom merges
 * another category's groups by Id, and the explicit conversion to Category turns the groups back
 * into model objects. The aggregate properties are computed on each read, so
 * RaisePropertiesChanged has to be called after the groups change for bindings to refresh.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model.DAL;
using Jalsalio.UI.MVVM.Model.DAL;
using Jalsalio.UI.MVVM.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Jalsalio.UI.BCWipe.Shared.PrivacyGuard.ViewModel
{
    /// <summary>
    /// View model of the BCWipe privacy guard application category.
    /// </summary>
    public class CategoryViewModel : Jalsalio.UI.MVVM.ViewModel.ViewModelBase, IEquatable<CategoryViewModel>, IViewModel
    {
        /// <summary>
        /// Returns a new empty instance on every read, with no groups, no privacy state and Index
        /// -1.
        /// </summary>
        public static CategoryViewModel Default => new CategoryViewModel();

        public ViewBindables ViewBindables { get; set; }

        public long ViewModelId { get; set; }

        public PrivacyStateViewModel PrivacyStateViewModel { get; private set; }

        private string _id = string.Empty;

        public string Id
        {
            get => _id; set
            {
                _id = value;
                RaisePropertyChanged(nameof(Id));
            }
        }

        private string _name = string.Empty;
        public string Name
        {
            get => _name; set
            {
                _name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// Filled by the constructor or by UpdateFrom; every aggregate property below reads from
        /// this list.
        /// </summary>
        public IList<GroupViewModel> Groups { get; set; } = new List<GroupViewModel>();

        /// <summary>
        /// Position given by the creator; -1 when none was passed.
        /// </summary>
        public int Index { get; set; } = -1;
        public CategoryViewModel()
        {
        }

        public IViewModel Clone()
        {
            // The clone gets no privacy state and Index -1, and its groups are new GroupViewModel
            // objects built from the converted Group models.
            IViewModel clone = (IViewModel)new CategoryViewModel(
                (Category)this,
                null);
            return clone;
        }

        /// <summary>
        /// Each Group model becomes a GroupViewModel with this category as its parent. The first
        /// group is then selected; with no groups the obsolete InternalSelectGroup(null) installs
        /// GroupViewModel.GetDefault() as SelectedGroup. PrivacyStateViewModel, Id, Name and Index
        /// are assigned only afterwards, so they still hold their defaults while the groups are
        /// built and selected.
        /// </summary>
        public CategoryViewModel(Category category, PrivacyStateViewModel privacyState, int index = -1)
        {
            if (category.Groups != null && category.Groups.Count > 0)
            {
                Groups.Clear();
                foreach (Group dalGroup in category.Groups)
                {
                    GroupViewModel group = new GroupViewModel(dalGroup, this);
                    Groups.Add(group);
                    // Runs once per added group, refreshing every group added so far.
                    RaisePropertiesChanged();
                }
            }
            if (Groups.Count > 0)
            {
                Groups[0].IsSelected = true;
            }
            else
            {
#pragma warning disable CS0618 // Type or member is obsolete
                InternalSelectGroup(null);
#pragma warning restore CS0618 // Type or member is obsolete
            }

            PrivacyStateViewModel = privacyState;
            Id = category.Id;
            // A null model name becomes an empty string.
            Name = (category.Name == null) ? string.Empty : category.Name;
            Index = index;
        }
        public void ProcessDalObject(DalObject dalObject)
        {
        }

        /// <summary>
        /// Merges by group Id. For example, with our groups A and B and the other's B' and C, B is
        /// updated from B', C is added, and A is left as it is. Added groups are the other
        /// category's own GroupViewModel instances, not copies. The privacy state reference is
        /// taken from the other category; a different view model type raises
        /// TypeInitializationException.
        /// </summary>
        public void UpdateFrom(IViewModel viewModel, bool preserveOriginalInfo = false)
        {
            if (viewModel is CategoryViewModel categoryViewModel)
            {
                PrivacyStateViewModel = categoryViewModel.PrivacyStateViewModel;
                // First, update all groups of our groups, for which exists a corresponding group in inspected category.
                foreach (GroupViewModel firstGroup in Groups)
                {
                    GroupViewModel matchedGroup = categoryViewModel.Groups.FirstOrDefault(g => g.Id == firstGroup.Id);
                    if (matchedGroup != null)
                        firstGroup.UpdateFrom(matchedGroup);
                }
                // Then, add all groups, which are not in our category.
                foreach (GroupViewModel secondGroup in categoryViewModel.Groups)
                {
                    if (Groups.FirstOrDefault(g => g.Id == secondGroup.Id) == null)
                    {
                        Groups.Add(secondGroup);
                    }
                }
                RaisePropertiesChanged();
                return;
            }
            throw new TypeInitializationException(typeof(CategoryViewModel).FullName, null);
        }

        public static explicit operator Category(CategoryViewModel categoryViewModel)
        {
            Category categoryModel = new Category();
            // With no groups, Groups on the new Category is not assigned and keeps Category's
            // default; otherwise each GroupViewModel goes through its own explicit conversion to
            // Group.
            if (categoryViewModel.Groups != null && categoryViewModel.Groups.Count > 0)
            {
                categoryModel.Groups = new List<Group>();
                foreach (GroupViewModel group in categoryViewModel.Groups)
                {
                    categoryModel.Groups.Add((Group)group);
                }
            }
            categoryModel.Id = categoryViewModel.Id;
            categoryModel.Name = categoryViewModel.Name;
            return categoryModel;
        }

        public void SetNotRecentlyChanged()
        {
            // Passes the call to every group.
            foreach (GroupViewModel group in Groups)
            {
                group.SetNotRecentlyChanged();
            }
        }

        public void RaisePropertiesChanged()
        {
            // Group notifications come before the category's computed properties, which read their
            // values from the groups.
            RaisePropertyChanged(nameof(Groups));
            foreach (GroupViewModel group in Groups)
            {
                group.RaisePropertiesChanged();
            }
            RaisePropertyChanged(nameof(SelectedGroup));
            RaisePropertyChanged(nameof(IsSingleGroup));
            RaisePropertyChanged(nameof(Name));
            RaisePropertyChanged(nameof(IsSelected));
            RaisePropertyChanged(nameof(IsAsRecommended));
            RaisePropertyChanged(nameof(IsRecentlyChanged));
            RaisePropertyChanged(nameof(ElementsCount));
            RaisePropertyChanged(nameof(RecommendedElementsCount));
            RaisePropertyChanged(nameof(AsRecommendedElementsCount));
        }


        [Obsolete("This method is for inner purposes only, use GroupViewModel.IsSelected instead")]
        public void InternalSelectGroup(GroupViewModel group = null)
        {
            // With null, SelectedGroup becomes the default group and every group is deselected.
            // Otherwise the group with the matching Id becomes SelectedGroup and all others are
            // deselected, so the stored SelectedGroup is the instance from Groups, not necessarily
            // the argument.
            if (group == null)
            {
                SelectedGroup = GroupViewModel.GetDefault();
            }
            foreach (GroupViewModel dalGroup in Groups)
            {
                if (group != null && dalGroup.Id == group.Id)
                {
                    SelectedGroup = dalGroup;
                }
                else
                {
                    dalGroup.IsSelected = false;
                    //HACK: Postponed property change notification causes loop in controls refresh state.
                    // (The bug is with some reason extremely hard to catch on single-stepping - with "postponed change notification" the exact problematic state is difficult to catch.)
                    dalGroup.RaisePropertyChanged(nameof(dalGroup.IsSelected));
                }
            }
            RaisePropertyChanged(nameof(Groups));
            RaisePropertyChanged(nameof(SelectedGroup));
        }

        #region CategoryViewModel Member Fields

        /// <summary>
        /// Null when the main view model's DisplayString is of another type, because of the as
        /// cast.
        /// </summary>
        private DisplayStringPrivacyGuard2 DisplayString => MainViewModel.DisplayString as DisplayStringPrivacyGuard2;

        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            // Setting true or false always calls SelectCategoryInternal, with this category or
            // with null, so PrivacyStateViewModel must already be set.
            set
            {
                _isSelected = value;

                if (_isSelected)
                    PrivacyStateViewModel.SelectCategoryInternal(this);
                else
                    PrivacyStateViewModel.SelectCategoryInternal(null);
            }
        }

        public string TooltipHeader => IsSelected ? "Collapse" : "Expand";

        #endregion

        #region Group Methods

        /// <summary>
        /// Resolved from the SimpleIoc default container when the instance is created.
        /// </summary>
        public PrivacyGuardMainViewModel MainViewModel { get; private set; } = SimpleIoc.Default.GetInstance<PrivacyGuardMainViewModel>();

        private GroupViewModel _selectedGroup;

        public GroupViewModel SelectedGroup
        {
            get { return _selectedGroup; }
            // Private, so selection goes through InternalSelectGroup; it raises IsSelected on the
            // newly selected group as well as SelectedGroup here.
            private set
            {
                _selectedGroup = value;
                _selectedGroup.RaisePropertyChanged("IsSelected");
                RaisePropertyChanged("SelectedGroup");
            }
        }

        public bool SuppressSaveLoad
        {
            // Reads true only when every group suppresses save/load, and also when there are no
            // groups; setting it writes the same value to every group.
            get => Groups.All(gr => gr.SuppressSaveLoad);
            set
            {
                foreach (GroupViewModel group in Groups)
                {
                    group.SuppressSaveLoad = value;
                }
            }
        }

        /// <summary>
        /// Number of elements in groups.
        /// </summary>
        public int ElementsCount
        {
            get
            {
                // Sum of Elements.Count over all groups; 0 when there are none.
                int elementsCount = 0;
                foreach (GroupViewModel group in Groups)
                {
                    elementsCount += group.Elements.Count;
                }
                return elementsCount;
            }
        }

        public double RecommendedElementsCount
        {
            get
            {
                // Each group's value is added into a double; the result is 0 with no groups.
                double recommendedElementsCount = 0;
                foreach (GroupViewModel group in Groups)
                {
                    recommendedElementsCount += group.RecommendedElementsCount;
                }
                return recommendedElementsCount;
            }
        }

        public double AsRecommendedElementsCount
        {
            get
            {
                double asRecommendedElementsCount = 0;
                foreach (GroupViewModel group in Groups)
                {
                    asRecommendedElementsCount += group.AsRecommendedElementsCount;
                }
                return asRecommendedElementsCount;
            }
        }

        /// <summary>
        /// Is group set as recommended all.
        /// </summary>
        public bool IsAsRecommended
        {
            // All returns true for an empty list, so a category without groups counts as
            // recommended, and likewise as of full privacy below.
            get => Groups.All(gr => gr.IsAsRecommended);
        }

        /// <summary>
        /// Is group set as fullest privacy all.
        /// </summary>
        public bool IsOfFullPrivacy
        {
            get => Groups.All(gr => gr.IsOfFullPrivacy);
        }

        /// <summary>
        /// Is category consist of one group. (For UI display)
        /// </summary>
        public bool IsSingleGroup => Groups.Count == 1;

        /// <summary>
        /// Is category consist of recently changed group.
        /// </summary>
        public bool IsRecentlyChanged => Groups.Any(g => g.IsRecentlyChanged == true);

        /// <summary>
        /// Data have been extracted from the file system and this category has suppress save/load disabled.
        /// Perform any operations that require access to file system e.g. reading/writing files.
        /// </summary>
        public void PostDataLoaded()
        {
            // Forwards to each group in list order.
            foreach (GroupViewModel group in Groups)
            {
                group.PostDataLoaded();
            }
        }

        #endregion

        public void Select(bool isSelected = true)
        {
            // Unlike the IsSelected setter, this neither notifies the privacy state nor raises
            // property changes.
            _isSelected = isSelected;
        }

        public void ApplyRecentValues()
        {
        }

        public bool Equals(CategoryViewModel other)
        {
            // Checks one direction: true when every group here has an equal group with the same Id
            // in other. Groups only in other don't change the result, and a category with no
            // groups equals any other.
            foreach (var group in Groups)
            {
                var otherGroup = other.Groups.FirstOrDefault(g => g.Id == group.Id);
                if (otherGroup == null)
                    return false;
                if (!group.Equals(otherGroup))
                    return false;
            }
            return true;
        }
    }
}
