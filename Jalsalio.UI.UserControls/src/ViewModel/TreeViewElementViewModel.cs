/*
 * Models one top-level row of a tree view with three status columns, progress, time estimates and
 * a list of sub-elements, and derives its check state from those sub-elements. IsChecked combines
 * the element's own flag with the states of its non-leaf sub-elements. When the owning
 * TreeViewModel allows it, IsChecked also pushes a new state down to every sub-element.
 * CheckedItemsView is a filtered, sorted view over the sub-elements, built by the constructors or
 * InitCheckedItemsView. The flag state goes through replaceable get and set delegates, and the
 * copy constructor duplicates the sub-elements and most settings of another element.
 */
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.Resources.Strings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Jalsalio.UI.UserControls.ViewModel
{
    public class TreeViewElementViewModel : ViewModelBase
    {
        /// <summary>
        /// Fetched from IocProvider on every read instead of being stored.
        /// </summary>
        public  DisplayString DisplayString => IocProvider.Instance.GetService<DisplayString>();
        public delegate bool GetIsFlaggedDelegate(TreeViewElementViewModel element);
        public delegate void SetIsFlaggedDelegate(TreeViewElementViewModel element, bool isFlagged);

        /// <summary>
        /// By default these read and write this element's own _isFlagged. They take the element as
        /// an argument, so one pair can serve many elements, and replacing them moves where
        /// IsFlagged is stored.
        /// </summary>
        public GetIsFlaggedDelegate GetIsFlagged;
        public SetIsFlaggedDelegate SetIsFlagged;

        private bool _isFlagged;

        /// <summary>
        /// Is TreeViewElementViewModel initialized;
        /// If not it can be modified by TreeViewModel
        /// </summary>
        public bool IsInitialized { get; set; }

        /// <summary>
        /// Icon in TreeViewElement.
        /// </summary>
        public BitmapImage Icon { get; set; }

        /// <summary>
        /// Tooltip for icon.
        /// </summary>
        public string IconTooltip { get; set; }

        public string Id { get; set; } = "";

        /// <summary>
        /// A private auto-property used as the backing store for Name; it starts as "Element".
        /// </summary>
        private string _name { get; set; } = "Element";

        /// <summary>
        /// Element name => used as Column 1
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
            }
        }

        private string _originalName;

        /// <summary>
        /// Element name without modification like added popup;
        /// For non modified name returns default Name
        /// </summary>
        public string OriginalName
        {
            get
            {
                // Any explicit value wins, even an empty string; only null falls back to Name.
                if(_originalName != null)
                {
                    return _originalName;
                }
                return Name;
            }
            set
            {
                _originalName = value;
            }
        }


        private object _Stat1 = string.Empty;

        /// <summary>
        /// Element status => used as Column 2
        /// </summary>
        public object Stat1
        {
            get { return _Stat1; }
            set
            {
                _Stat1 = value;
            }
        }

        public string Stat1Display
        {
            get
            {
                // A string is returned as it is; any other value goes through string.Format, so
                // null gives an empty string and 42 gives "42".
                string stat1String = Stat1 as string;
                if (stat1String != null)
                    return stat1String;

                return string.Format("{0}", Stat1);
            }
        }

        public object Stat2 { get; set; } = string.Empty;
        public string Stat2Display
        {
            get
            {
                // Same conversion as Stat1Display, applied to Stat2.
                string stat2String = Stat2 as string;
                if (stat2String != null)
                    return stat2String;

                return string.Format("{0}", Stat2);
            }
        }

        public object Stat3 { get; set; } = string.Empty;
        public string StringValueStat3
        {
            get
            {
                // Same conversion as Stat1Display, applied to Stat3.
                string stat3String = Stat3 as string;
                if (stat3String != null)
                    return stat3String;

                return string.Format("{0}", Stat3);
            }
        }
        /// <summary>
        /// Custom Object associated with this element
        /// </summary>
        public object Tag { get; set; }
        /// <summary>
        /// Custom Object associated with this element
        /// </summary>
        public object Tag2 { get; set; }

        /// <summary>
        /// Element is completed => its task is completed
        /// </summary>
        public bool IsComplete { get; set; }

        private bool _isInProgress;
        /// <summary>
        /// Element is in progress => its sub-element (scanner job) in the controlling it are active
        /// </summary>
        public bool IsInProgress
        {
            get
            {
                // A completed element never reports progress, whatever value was last assigned.
                return (!IsComplete && _isInProgress);
            }
            set
            {
                _isInProgress = value;
            }
        }

        /// <summary>
        /// Overall progress percent (averaged progress of sub-elements)
        /// </summary>
        public int ProgressPercent { get; set; }

        public TimeSpan EstimatedTimeCalculated
        {
            get
            {
                // Only an explicit false returns zero; a mixed (null) state still adds up the
                // checked sub-elements.
                if (IsChecked == false)
                    return TimeSpan.Zero;

                TimeSpan result = TimeSpan.Zero;
                if (SubElements == null) return result;
                foreach (var el in SubElements)
                {
                    // Only checked sub-elements count: checked ones of 5 and 10 minutes plus an
                    // unchecked one of 20 minutes give 15 minutes.
                    if (el.IsChecked)
                        result += el.EstimatedTime;
                }
                return result;
            }
        }


        public TimeSpan EstimatedTimeFixed { get; set; } = TimeSpan.Zero;
        public TimeSpan EstimatedTime {
            get
            {
                // A positive calculated sum wins; otherwise EstimatedTimeFixed is used, e.g. when
                // no sub-element is checked.
                if (EstimatedTimeCalculated > TimeSpan.Zero)
                    return EstimatedTimeCalculated;
                return EstimatedTimeFixed;
            }
        }

        /// <summary>
        /// Tree view item model, whit wich this element is associated
        /// </summary>
        public TreeViewModel Tree { get; set; }

        public ICollectionView CheckedItemsView { get; set; }
        public IList<TreeViewSubElementViewModel> SubElements { get; set; }

        /// <summary>
        /// Linear search that returns the first sub-element with a matching Id, or null if none
        /// matches; SubElements must not be null.
        /// </summary>
        public TreeViewSubElementViewModel GetSubElement(string id)
        {
            foreach (var subElement in SubElements)
            {
                if (subElement.Id == id)
                {
                    return subElement;
                }
            }
            return null;
        }

        public bool IsHidden { get; set; }

        /// <summary>
        /// Used on view and matching with IsChecked from sub-element (in the case of IsLeaf is false)
        /// </summary>
        public bool? IsChecked {
            get {
                // When the element's own flag is cleared, it is unchecked whatever its
                // sub-elements say.
                if(!_isChecked)
                {
                    return false;
                }

                // Only non-leaf sub-elements are compared: all true gives true, all false gives
                // false, and any disagreement gives null (mixed). E.g. two non-leaf children, one
                // true and one false, give null; leaf children never affect the result.
                if ( HasNotOnlyLeafSubElements)
                {
                    if (SubElements == null) return false;

                    bool? result = null;
                    foreach (var sub in SubElements)
                    {
                        if (sub.IsLeaf) continue;
                        if (result != null && result != sub.IsChecked)
                            return null;
                        result = sub.IsChecked;
                    }
                    return result;
                }

                // all sub-elements are leafs
                return this._isChecked;
            }
            set {
                // A null value toggles the current state, so the current state must then be true
                // or false, because .Value on a null IsChecked throws InvalidOperationException.
                bool val = value.HasValue ? value.Value : !IsChecked.Value;
                _isChecked = val;

                // Pushing the state down needs an owning Tree that allows sub-element checking.
                // Each sub-element's InternalIsChecked is set, and its own IsChecked change is
                // raised through the ObservableObjectBase base class.
                if (Tree != null && Tree.IsSubElementCheckable)
                {
                    // all sub-items will be in the same state as the main item
                    foreach (var sub in SubElements)
                    {
                        sub.InternalIsChecked = val;
                        ((ObservableObjectBase)sub).RaisePropertyChanged(nameof(IsChecked));
                    }
                }

                // Both properties are raised because IsCheckedOnly reads the same field.
                RaisePropertyChanged(nameof(IsChecked));
                RaisePropertyChanged(nameof(IsCheckedOnly));
            }
        }

        private bool _isChecked;

        /// <summary>
        /// Flag IsChecked: It should be true only for leaf elements; otherwise use IsChecked
        /// </summary>
        public bool IsCheckedOnly
        {
            get
            {
                return _isChecked;
            }
            set
            {
                // Writes the field directly and skips the push to sub-elements that the IsChecked
                // setter does.
                _isChecked = value;
                RaisePropertyChanged(nameof(IsChecked));
                RaisePropertyChanged(nameof(IsCheckedOnly));
            }
        }
        /// <summary>
        /// Flag IsFlagged: It is user input to evaluate.
        /// </summary>
        public bool IsFlagged
        {
            get
            {
                // Goes through GetIsFlagged and SetIsFlagged; with the default delegates this
                // reads and writes _isFlagged.
                return GetIsFlagged(this);
            }
            set
            {
                SetIsFlagged(this, value);
            }
        }
        /// <summary>
        /// True as soon as one sub-element is not a leaf; SubElements must not be null.
        /// </summary>
        public bool HasNotOnlyLeafSubElements  {
            get 
            {
                foreach (var sub in SubElements)
                {
                    if (!sub.IsLeaf) return true;
                }
                return false;
            }
        }

        public bool HasSubElements
        {
            get
            {
                return SubElements.Count > 0;
            }
        }

        public bool IsEnabled { get; set; } = true;

        public bool IsValid { get; set; } = true;

        public TreeViewElementViewModel()
        {
            // The default delegates keep the flag in the element they are given.
            this.GetIsFlagged = element => element._isFlagged;
            this.SetIsFlagged = (element, isFlagged) => element._isFlagged = isFlagged;
            SubElements = new List<TreeViewSubElementViewModel>();
            CheckedItemsView = new CollectionViewSource { Source= SubElements }.View;
            if (CheckedItemsView != null)
            {
                // Shows sub-elements that are visible and not checked, sorted ascending by
                // SortProperty, which the sort names as a string.
                CheckedItemsView.Filter = new Predicate<object>((obj) => (obj as TreeViewSubElementViewModel).IsVisible && !(obj as TreeViewSubElementViewModel).IsChecked);

                CheckedItemsView.SortDescriptions.Add(new SortDescription("SortProperty", ListSortDirection.Ascending));
            }
        }

        public TreeViewElementViewModel(TreeViewElementViewModel elementVM)
        {
            // Shares the source element's delegates; the default ones act on the element they are
            // passed, so the copy keeps its own flag, which starts false.
            this.GetIsFlagged = elementVM.GetIsFlagged;
            this.SetIsFlagged = elementVM.SetIsFlagged;
            SubElements = new List<TreeViewSubElementViewModel>();

            // Each sub-element is copied with its own copy constructor and given this element as
            // its parent, so the source and the copy hold different sub-element objects.
            foreach (TreeViewSubElementViewModel sub in elementVM.SubElements)
            {
                TreeViewSubElementViewModel subTreeViewElement = new TreeViewSubElementViewModel(sub);
                subTreeViewElement.Element = this;
                SubElements.Add(subTreeViewElement);
            }

            // Same visible-and-unchecked filter and SortProperty sort as the default constructor.
            CheckedItemsView = new CollectionViewSource { Source = SubElements }.View;
            CheckedItemsView.Filter = new Predicate<object>((obj) => (obj as TreeViewSubElementViewModel).IsVisible && !(obj as TreeViewSubElementViewModel).IsChecked);
            CheckedItemsView.SortDescriptions.Add(new SortDescription("SortProperty", ListSortDirection.Ascending));

            // Tree, IsHidden, EstimatedTimeFixed, IsEnabled, IsValid and an explicitly set
            // OriginalName are not copied and keep their defaults.
            Id = elementVM.Id;
            // Goes through the IsChecked setter after SubElements is filled, while Tree is still
            // null, so nothing is pushed to the copied sub-elements. A mixed (null) source state
            // is taken as a toggle from the copy's initial false and so becomes true.
            IsChecked = elementVM.IsChecked;
            IsComplete = elementVM.IsComplete;
            // Copies the computed value, which is false when the source is complete.
            IsInProgress = elementVM.IsInProgress;
            IsInitialized = elementVM.IsInitialized;
            Name = elementVM.Name;
            ProgressPercent = elementVM.ProgressPercent;
            Stat1 = elementVM.Stat1;
            Stat2 = elementVM.Stat2;
            Stat3 = elementVM.Stat3;
            Tag = elementVM.Tag;
            Tag2 = elementVM.Tag2;

            Icon = elementVM.Icon;
            IconTooltip = elementVM.IconTooltip;

        }

        /// <summary>
        /// Replaces CheckedItemsView with a view over the given source that shows only checked
        /// sub-elements, with no visibility test, sorted ascending by SortProperty.
        /// </summary>
        public void InitCheckedItemsView(IEnumerable<TreeViewSubElementViewModel> source)
        {
            this.CheckedItemsView = new CollectionViewSource { Source = source }.View;
            CheckedItemsView.Filter = new Predicate<object>((obj) => (obj as TreeViewSubElementViewModel).IsChecked);
            CheckedItemsView.SortDescriptions.Add(new SortDescription("SortProperty", ListSortDirection.Ascending));
        }
    }
}
