using Jalsalio.UI.BCWipeGUI.Model;

using Jalsalio.UI.UserControls.ViewModel;
using Jalsalio.UI.UserControls.ViewModel.ListEntry;

using GalaSoft.MvvmLight;

using Newtonsoft.Json;

using System;
using System.Timers;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Collections;
using System.ComponentModel;
using System.Windows;

using System.Windows.Data;
using System.Windows.Threading;
using System.Windows.Resources;
using System.Xml.Linq;

namespace Jalsalio.UI.BCWipeGUI.ViewModel.Task
{
    ///<summary>
    ///The volume wiping task
    ///</summary>
    public class VolumeElementsTaskViewModel : ElementsTaskViewModel
    {
        /// <summary>
        /// CollectionView of the volumes
        /// </summary>
        public ICollectionView VolumesView { get; set; }

        /// <summary>        
        /// ctor
        /// </summary>
        public VolumeElementsTaskViewModel() : base()
        {            
            this.RecordsTreeViewModel = new TreeViewModel(VolumesView);
        }
        /// <summary>
        /// Overrided to preserve the checkbox states of elements
        /// </summary>
        /// <param name="viewModel">The task source view model</param>
        /// <param name="preserveCheckedElements">If true the checkbox states are preserved</param>
        public override void UpdateFrom(ElementsTaskViewModel viewModel, bool preserveCheckedElements = false)
        {
            // Tick states are captured with their element ids before the base update, since
            // base.UpdateFrom is called without preserving them.
            IList<bool> toBePreserved = new List<bool>();
            IList<string> preservedIds = new List<string>();
            foreach(TreeViewElementViewModel elem in this.Elements)
            {
                toBePreserved.Add(elem.IsCheckedOnly);
                preservedIds.Add(elem.Id);
            }

            // Passing false here leaves restoring to this override, which works by element id.
            base.UpdateFrom(viewModel, false);

            if (preserveCheckedElements)
            {
                // Each saved state goes back to the element with the same id; elements without a
                // saved state keep their current state.
                foreach (TreeViewElementViewModel elem in this.Elements)
                {
                    int i = preservedIds.IndexOf(elem.Id);
                    // IsCheckedOnly is set instead of IsChecked, so only the volume's own box is
                    // restored.
                    if (i >= 0)
                    {
                        elem.IsCheckedOnly = toBePreserved[i];
                    }
                }
            }
            // A view is built only when none exists or it has no source. An existing filtered view
            // is kept and just refreshed.
            if (this.VolumesView == null || this.VolumesView.SourceCollection == null)
                FilterVolumesViewAll();
            VolumesView?.Refresh();
        }
        /// <summary>
        /// Create new collection view from the volumes with no filter.
        /// </summary>
        public void FilterVolumesViewAll()
        {
            // A new CollectionViewSource gives a fresh view each call, so filters set on the
            // previous VolumesView are dropped. Bindings to the old instance keep showing it
            // unless they are rebound.
            this.VolumesView = new CollectionViewSource() { Source = this.RecordsTreeViewModel.Elements }.View;
            this.VolumesView.Filter = null;
        }
        /// <summary>
        /// Create new collection view from the volumes with filter out the network ones
        /// </summary>
        public void FilterVolumesViewNonNetwork()
        {
            this.VolumesView = new CollectionViewSource() { Source = this.RecordsTreeViewModel.Elements }.View;
            // Elements whose Tag2 is not a DriveType, or that are not TreeViewElementViewModel,
            // are hidden too, not only network drives.
            this.VolumesView.Filter = (obj) =>
            {
                TreeViewElementViewModel volume = obj as TreeViewElementViewModel;
                if (volume != null)
                {
                    if (volume.Tag2 is DriveType)
                    {
                        DriveType dt = (DriveType)volume.Tag2;
                        return dt != DriveType.Network;
                    }
                }
                return false;
            };
        }
        /// <summary>
        /// Uncheck all the network volumes
        /// </summary>
        public void UncheckNetworkDrives()
        {
            foreach (TreeViewElementViewModel node in this.RecordsTreeViewModel.Elements)
            {
                if (node.Tag2 is DriveType)
                {
                    DriveType dt = (DriveType)node.Tag2;
                    if (dt == DriveType.Network)
                    {
                        // IsChecked is set here rather than IsCheckedOnly, unlike the restore in
                        // UpdateFrom.
                        node.IsChecked = false;
                    }
                }
            }
        }
        /// <summary>
        /// Inits the collection for the checked items only
        /// </summary>
        /// <param name="source">The source collection</param>
        public override void InitCheckedItemsView(IEnumerable<TreeViewElementViewModel> source)
        {
            CheckedItemsView = new CollectionViewSource() { Source = source}.View;
            // The cast is unchecked, so any item that is not a TreeViewElementViewModel throws a
            // NullReferenceException while filtering.
            CheckedItemsView.Filter = (obj) =>
            {
                return (obj as TreeViewElementViewModel).IsCheckedOnly;
            };
            // Enumerating the view applies the filter, so only ticked volumes get their own
            // checked-items view of sub-elements.
            foreach( TreeViewElementViewModel element in CheckedItemsView)
            {
                element.InitCheckedItemsView(element.SubElements);
                element.CheckedItemsView.Refresh();
                element.RaisePropertyChanged("CheckedItemsView");
            }
        }

        /// <summary>
        /// Calculates the estimated time to run
        /// </summary>
        public override TimeSpan EstimatedTime
        {
            get
            {
                // The sum is TimeSpan.Zero when nothing is ticked. For example, ticked volumes of
                // 1:30 and 0:45 give 2:15.
                TimeSpan totalTimeSpan = TimeSpan.Zero;

                foreach (TreeViewElementViewModel volume in this.Elements)
                {
                    if (volume.IsCheckedOnly)
                    {
                        totalTimeSpan += volume.EstimatedTime;
                    }
                }
                return totalTimeSpan;
            }            
        }
        /// <summary>
        /// Actualizes all the checkboxes in options page, for newly inserted volumes
        /// </summary>
        /// <param name="volumeElement">The volume element to be actualized</param>
        public void ActualizeSubElementsFromOptions(TreeViewElementViewModel volumeElement)
        {
            // The volume's own tick is saved first because setting sub-element ticks can change
            // the parent's state. It is put back at the end.
            bool isChecked = volumeElement.IsCheckedOnly;
            foreach (TreeViewSubElementViewModel subElement in volumeElement.SubElements)
            {
                if (subElement.Id == "directoryNodes")
                {
                    subElement.IsChecked = this.TaskSetViewModel.OptionsViewModel.WipeDirectorySlacks;
                } else if (subElement.Id == "fileSlacks")
                {
                    subElement.IsChecked = this.TaskSetViewModel.OptionsViewModel.WipeFileSlacks;
                } else if (subElement.Id == "space")
                {
                    // Free space is always ticked. Sub-elements with other Ids keep their current
                    // state.
                    subElement.IsChecked = true;
                }
            }
            volumeElement.IsCheckedOnly = isChecked;
        }
        /// <summary>
        /// Actualizes subelements from options
        /// </summary>
        public void ActualizeCheckedElementsSubelements()
        {
            // Where never returns null, so the null check always passes. An empty result just
            // skips the loop.
            IEnumerable<TreeViewElementViewModel> checkeds = Elements.Where(el => el.IsCheckedOnly);
            if (checkeds != null)
            {
                foreach(TreeViewElementViewModel checkedElement in checkeds)
                {
                    ActualizeSubElementsFromOptions(checkedElement);
                }
            }
        }
    }
}
