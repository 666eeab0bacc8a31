using Jalsalio.UI.MVVM.ViewModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace Jalsalio.UI.UserControls.ViewModel
{
    /// <summary>
    /// Represents the model for tree view
    /// </summary>
    public class TreeViewModel : ViewModelBase
    {
        #region Public properties

        /// <summary>
        /// Indicates if there are elements in the tree view model
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // Treats a null list the same as an empty one, because the Elements setter accepts
                // null.
                return Elements == null || Elements.Count == 0;
            }
        }

        /// <summary>
        /// Style of 2 state checkbox
        /// </summary>
        public Style CheckBox2StateStyle { get; set; }
        /// <summary>
        /// Style of 3 state checkbox
        /// </summary>
        public Style CheckBox3StateStyle { get; set; }
        /// <summary>
        /// Style of text
        /// </summary>
        public Style ElementTextBlockStyle { get; set; }

        /// <summary>
        /// Elements of the treeview
        /// </summary>
        public IList<TreeViewElementViewModel> Elements
        {
            get
            {
                return _Elements;
            }
            set
            {
                _Elements = value;
            }
        }

        /// <summary>
        /// Gets element by given id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public TreeViewElementViewModel GetElement(string id)
        {
            // Elements must not be null here, or the loop throws. Ids are compared with ordinal
            // string equality, and the first match wins. Null means no element has that id.
            foreach (var el in Elements)
            {
                if (el.Id == id)
                {
                    return el;
                }
            }

            return null;
        }

        /// <summary>
        /// Read only view on elements
        /// </summary>
        public ICollectionView ReadOnlyItemsView { get; set; }

        /// <summary>
        /// Indicates whether to shows checkboxes
        /// </summary>
        public bool ShowCheckBoxes { get; set; } = true;

        /// <summary>
        /// Indicates whether sub element should be checkable (otherwise, only elements can be checkable)
        /// </summary>
        public bool IsSubElementCheckable { get; set; } = true;
        #endregion

        #region Private fields
        /// <summary>
        /// This initializer gives even the parameterless constructor a usable, non-null list.
        /// </summary>
        private IList<TreeViewElementViewModel> _Elements = new List<TreeViewElementViewModel>();

        #endregion

        #region Constructors

        /// <summary>
        /// This constructor leaves ReadOnlyItemsView null; only the other constructor builds a
        /// default view.
        /// </summary>
        public TreeViewModel()
        {
        }

        /// <summary>
        /// Initializes fields
        /// </summary>
        /// <param name="readOnlyItemsView"></param>
        public TreeViewModel(ICollectionView readOnlyItemsView = null)
        {
            Elements = new List<TreeViewElementViewModel>();
            // The default view wraps this exact list instance. Assigning another list to Elements
            // later does not move the view to it.
            this.ReadOnlyItemsView = readOnlyItemsView == null ? CollectionViewSource.GetDefaultView(Elements) : readOnlyItemsView;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Checks all elements
        /// </summary>
        public void CheckAll()
        {
            foreach (var el in this.Elements)
            {
                el.IsChecked = true;
                // Bindings to IsCheckedDisplay are notified explicitly after each element's check
                // state is set.
                el.RaisePropertyChanged("IsCheckedDisplay");
            }
        }

        /// <summary>
        /// Unchecks all elements
        /// </summary>
        public void UncheckAll()
        {
            foreach (var el in this.Elements)
            {
                // Same explicit IsCheckedDisplay notification as in CheckAll, so displayed
                // checkboxes refresh.
                el.IsChecked = false;
                el.RaisePropertyChanged("IsCheckedDisplay");
            }
        }
        #endregion
    }
}
