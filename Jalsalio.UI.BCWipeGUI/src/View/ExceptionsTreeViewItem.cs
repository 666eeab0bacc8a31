/*
 * Tree node with a title, two flags and child nodes; the child collection is created in the
 * constructor, so it starts empty, not null.
 */
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace Jalsalio.UI.BCWipeGUI.View
{
    public class ExceptionsTreeViewItem : Visual
    {
        public ExceptionsTreeViewItem()
        {
            Items = new ObservableCollection<ExceptionsTreeViewItem>();
        }

        public string Title { get; set; }
        public bool IsSystem { get; set; }
        /// <summary>
        /// Starts as true; neither flag raises change notifications.
        /// </summary>
        public bool IsVisible { get; set; } = true;

        public ObservableCollection<ExceptionsTreeViewItem> Items { get; set; }
    }
}
