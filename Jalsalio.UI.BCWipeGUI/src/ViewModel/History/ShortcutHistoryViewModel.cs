/*
 * Exposes a wipe-task history entry as a bindable view model that is either a group of child
 * entries or a leaf holding task history tree elements. The SizeMb and Files totals count only
 * checked items. When the entry is a group they recurse through Shortcuts; otherwise they read
 * Stat1 as a byte count and Stat2 as a file count from each checked element. A filtered collection
 * view over TaskHistoryElements hides elements flagged as hidden, and CheckAll works through that
 * view. The shared DisplayString is resolved from the MvvmLight SimpleIoc container when the entry
 * is built.
 */
using Jalsalio.UI.BCWipeGUI.Model.DAL.Task;
using Jalsalio.UI.Utils;
using Jalsalio.UI.UserControls.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;

namespace Jalsalio.UI.BCWipeGUI.ViewModel.History
{
    public class ShortcutHistoryViewModel : GalaSoft.MvvmLight.ViewModelBase, IShortcutViewModel
    {
        /// <summary>
        /// Totals are summed in bytes and divided by ByteUtils.BytesInMegabyte once at the end.
        /// Each child's megabyte value is first scaled back to bytes so that both branches add the
        /// same unit. For example, two checked children of 2.5 MB each give 5 MB. An entry with no
        /// checked items returns 0.
        /// </summary>
        public double SizeMb
        {
            get
            {
                double size = 0.0;
                if (Shortcuts.Count > 0)
                {
                    // A non-empty Shortcuts list makes this entry a group, so its own
                    // TaskHistoryElements are ignored and each checked child's SizeMb is used,
                    // recursively if the child is also a group.
                    foreach (ShortcutHistoryViewModel item in Shortcuts)
                    {
                        if (item.IsChecked)
                        {
                            try
                            {
                                double itemSize = item.SizeMb * ByteUtils.BytesInMegabyte;
                                size += itemSize;
                            }
                            catch (InvalidCastException exc)
                            {
                                // Any InvalidCastException raised while reading a child's size is
                                // rethrown wrapped in a TypeInitializationException named after
                                // double.
                                throw new TypeInitializationException(typeof(double).Name, exc);
                            }
                        }
                    }
                }
                else
                {
                    foreach (var itemElement in TaskHistoryElements)
                    {
                        // An element whose IsChecked is null (indeterminate) is skipped just like
                        // an unchecked one. Only an explicit true counts.
                        if (itemElement.IsChecked.HasValue)
                        {
                            if (itemElement.IsChecked.Value)
                            {
                                try
                                {
                                    // Stat1 is taken as a byte count here; an InvalidCastException
                                    // from the explicit conversion is rethrown as a
                                    // TypeInitializationException.
                                    double itemSize = (double) itemElement.Stat1;
                                    size += itemSize;
                                }
                                catch (InvalidCastException exc)
                                {
                                    throw new TypeInitializationException(typeof(double).Name, exc);
                                }
                            }
                        }
                    }
                }
                return size / ByteUtils.BytesInMegabyte;
            }
        }

        /// <summary>
        /// Uses the same group-or-leaf choice as SizeMb, summing checked children's Files or the
        /// Stat2 value of elements explicitly checked true.
        /// </summary>
        public int Files
        {
            get
            {
                int filesCount = 0;
                if (Shortcuts.Count > 0)
                {
                    foreach (ShortcutHistoryViewModel item in Shortcuts)
                    {
                        if (item.IsChecked)
                        {
                            try
                            {
                                int itemFiles = item.Files;
                                filesCount += itemFiles;
                            }
                            catch (InvalidCastException exc)
                            {
                                throw new TypeInitializationException(typeof(int).Name, exc);
                            }
                        }
                    }
                }
                else
                {
                    foreach (var itemElement in TaskHistoryElements)
                    {
                        if (itemElement.IsChecked.HasValue)
                        {
                            if (itemElement.IsChecked.Value)
                            {
                                try
                                {
                                    // The explicit cast of Stat2 to int can raise
                                    // InvalidCastException, which is rethrown wrapped in a
                                    // TypeInitializationException.
                                    int itemFiles = (int) itemElement.Stat2;
                                    filesCount += itemFiles;
                                }
                                catch (InvalidCastException exc)
                                {
                                    throw new TypeInitializationException(typeof(int).Name, exc);
                                }
                            }
                        }
                    }
                }
                return filesCount;
            }
        }

        #region M-VM interface
        public DisplayString DisplayString { get; private set; }

        /// <summary>
        /// Created over the TaskHistoryElements instance by RefreshVisibleView, so assigning a new
        /// list to TaskHistoryElements needs another RefreshVisibleView call before the view
        /// reflects it.
        /// </summary>
        public ICollectionView VisibleTaskHistoryElements { get; set; }

        public string Id { get; set; }

        public Icon Icon { get; set; }

        public string Name { get; set; }

        public string ActionsText { get; set; }

        public string Tag { get; set; }

        /// <summary>
        /// Grouping depends only on whether Shortcuts has entries, the same test SizeMb and Files
        /// use to choose their branch.
        /// </summary>
        public bool IsGroup
        {
            get
            {
                return Shortcuts.Count > 0;
            }
        }

        public IList<TreeViewElementViewModel> TaskHistoryElements { get; set; } = new List<TreeViewElementViewModel>();

        /// <summary>
        /// auxiliary shortcuts for a tree of history element
        /// </summary>
        public IList<ShortcutHistoryViewModel> Shortcuts { get; set; } = new List<ShortcutHistoryViewModel>();

        /// <summary>
        /// New entries start checked, so a parent group counts them in its totals until they are
        /// unchecked.
        /// </summary>
        public bool IsChecked { get; set; } = true;
        #endregion

        public ShortcutHistoryViewModel()
        {
            // The DisplayString type must already be registered with SimpleIoc when an entry is
            // created.
            DisplayString = (DisplayString)(GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance(typeof(DisplayString)));
            // Property initializers have already run, so the first view wraps the empty
            // TaskHistoryElements list.
            RefreshVisibleView();
        }

        /// <summary>
        /// Sets up the data source of the collection view.
        /// </summary>
        public void RefreshVisibleView()
        {
            this.VisibleTaskHistoryElements = new CollectionViewSource { Source = this.TaskHistoryElements }.View;
            // Objects that are not TreeViewElementViewModel are rejected outright, and hidden
            // elements are filtered out of the view.
            this.VisibleTaskHistoryElements.Filter = obj =>
            {
                var element = obj as TreeViewElementViewModel;
                if (element == null)
                {
                    return false;
                }
                return !element.IsHidden;
            };
        }

        /// <summary>
        /// Returns true only when the element's Id exactly matches one of the listed ids, using
        /// List.Contains with default case-sensitive string equality.
        /// </summary>
        public static bool IsEssential(TaskElement element)
        {
            return _essentialTaskElementIds.Contains(element.Id);
        }

        private static IList<string> _essentialTaskElementIds = new List<string>()
        {
            "temp",                     // Temporary Internet Files
            "recycleBin",               // Recycle Bin
            "windowsExplorerHistory",   // Windows Explorer History
            "recentFolder"              // Recent Folders
        };

        /// <summary>
        /// Only elements that pass the view's filter are set to checked, so hidden elements keep
        /// whatever IsChecked value they had.
        /// </summary>
        public void CheckAll()
        {
            foreach (var item in VisibleTaskHistoryElements)
            {
                ((TreeViewElementViewModel)item).IsChecked = true;
            }
        }
    }
}
