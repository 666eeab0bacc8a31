using Jalsalio.UI.MVVM.ViewModel;
using System;
using System.Collections.ObjectModel;

namespace Jalsalio.UI.UserControls.ViewModel
{
    /// <summary>
    /// represents the model for subelements in tree view
    /// </summary>
    public class TreeViewSubElementViewModel : ViewModelBase
    {
        #region Public properties
        /// <summary>
        /// Parent element
        /// </summary>
        public TreeViewElementViewModel Element { get; set; }
        /// <summary>
        /// Sort property
        /// </summary>
        public int SortProperty { get; set; }
        /// <summary>
        /// Indicates whether the subelement is visible
        /// </summary>
        public bool IsVisible { get; set; } = true;
        /// <summary>
        /// Name of the element
        /// </summary>
        public string Name { get; set; } = "SubElement";
        /// <summary>
        /// Id
        /// </summary>
        public string Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }
        /// <summary>
        /// Detail list
        /// </summary>
        public ObservableCollection<string> Details
        {
            get
            {
                return _Details;
            }
            set
            {
                _Details = value;
            }
        }

        /// <summary>
        /// Internal check
        /// </summary>
        public bool InternalIsChecked
        {
            // Write-only access that sets the flag without the parent update and notifications
            // that IsChecked performs.
            set
            {
                _isChecked = value;
            }
        }

        /// <summary>
        /// Indicates whether the subelement is checked
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                // Checking a sub element marks the parent as IsCheckedOnly. Unchecking never
                // clears it, so the parent keeps that state until it is changed elsewhere.
                if (_isChecked && Element != null)
                {
                    Element.IsCheckedOnly = true;
                }

                // The parent is notified on every set, checked or not. No notification is raised
                // for this sub element's own IsChecked.
                Element?.RaisePropertyChanged("IsChecked");
                Element?.RaisePropertyChanged("IsCheckedOnly");
            }
        }

        /// <summary>
        /// Indicates whether the subelement can checked or not
        /// </summary>
        public bool IsLeaf { get; set; }

        /// <summary>
        /// Indicates whether the checkbox of the subelement should be shown
        /// </summary>
        public bool ShowCheckBox
        {
            get
            {
                // Leaves never show a checkbox.
                return !IsLeaf;
            }
        }

        /// <summary>
        /// Indicates whether to show details
        /// </summary>
        public bool HasDetails
        {
            get
            {
                // A leaf always reports details, even when Details is null or empty.
                return IsLeaf || (Details != null && Details.Count > 0);
            }
        }

        /// <summary>
        /// Indicates whether the element is completed
        /// </summary>
        public bool IsComplete
        {
            get
            {
                return _isComplete;
            }
            set
            {
                _isComplete = value;
            }
        }

        /// <summary>
        /// Indicates whether the element is in progress
        /// </summary>
        public bool IsInProgress
        {
            get
            {
                // Completion wins: with both flags set, the sub element reads as not in progress.
                return !IsComplete && _isInProgress;
            }
            set
            {
                _isInProgress = value;
            }
        }

        /// <summary>
        /// Estimated time
        /// </summary>
        public TimeSpan EstimatedTime
        {
            get
            {
                // Unchecked sub elements contribute zero, so a sum covers checked ones only. For
                // example, 5 min checked plus 3 min unchecked sums to 5 min.
                if (!IsChecked) return TimeSpan.Zero;
                return _EstimatedTime;
            }
            set
            {
                _EstimatedTime = value;
            }
        }
        #endregion

        #region Private fields

        private string _id;
        private ObservableCollection<string> _Details;
        public bool _isChecked;
        private bool _isComplete;
        private bool _isInProgress;
        public TimeSpan _EstimatedTime = TimeSpan.Zero;

        #endregion

        #region Constructors

        public TreeViewSubElementViewModel()
        {
        }

        public TreeViewSubElementViewModel(TreeViewSubElementViewModel subElement)
        {
            // Details is copied into a new collection, so changes to the copy's list do not reach
            // the source.
            Details = new ObservableCollection<string>();
            if (subElement.Details != null)
            {
                foreach (var e in subElement.Details)
                {
                    Details.Add(e);
                }
            }

            // This reads the stored field, so copying an unchecked source keeps its stored
            // estimate rather than TimeSpan.Zero.
            EstimatedTime = subElement._EstimatedTime;
            Id = subElement.Id;
            // Element is not copied and is still null here, so this set touches no parent.
            IsChecked = subElement.IsChecked;
            IsLeaf = subElement.IsLeaf;
            IsVisible = subElement.IsVisible;
            Name = subElement.Name;
            SortProperty = subElement.SortProperty;
        }

        #endregion
    }
}
