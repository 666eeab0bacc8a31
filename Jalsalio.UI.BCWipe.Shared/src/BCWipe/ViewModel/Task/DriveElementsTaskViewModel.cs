/*
 * Links drive tree elements to the SSD notification settings and builds the filtered, sorted view
 * of checked drives. The constructor gives every element in CustomRecordsTreeViewModel.Elements a
 * pair of delegates. These delegates read and write the WipedDataUsed flag of the SSD entry whose
 * disk number, as text, equals the element's Id. InitSsdsView builds the checked-items view on the
 * UI dispatcher and then sorts it by Tag.
 */
using GalaSoft.MvvmLight;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Notifications;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Volume;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using static Jalsalio.UI.UserControls.ViewModel.TreeViewElementViewModel;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Task
{
    public class DriveElementsTaskViewModel : ElementsTaskViewModel
    {
        public GetIsFlaggedDelegate ElementGetIsFlagged
        {
            get
            {
                // The lookup runs each time the delegate is called, so it reads the current
                // SsdDrives list. For example, DiskNumber 3 matches an element whose Id is "3". An
                // element with no matching SSD reads as not flagged.
                return
                element =>
                {
                    NotificationTypeDriveViewModel ssd = MainViewModel.AppSettingsViewModel
                        .NotificationTypeViewModels.SsdDrives.FirstOrDefault(s =>
                        $"{s.DiskNumber}" == ((UserControls.ViewModel.TreeViewElementViewModel)element).Id);
                    if (ssd == null)
                        return false;
                    return ssd.WipedDataUsed;
                };
            }
        }

        public SetIsFlaggedDelegate ElementSetIsFlagged
        {
            get
            {
                // If no SSD matches the element's Id, the call does nothing. Otherwise the flag is
                // stored and PropertyChanged is raised by hand, so bindings to WipedDataUsed
                // update.
                return (element, isFlagged) =>
                     {
                         NotificationTypeDriveViewModel ssd = MainViewModel.AppSettingsViewModel
                             .NotificationTypeViewModels.SsdDrives.FirstOrDefault(s =>
                             $"{s.DiskNumber}" == element.Id);
                         if (ssd != null)
                         {
                             ssd.WipedDataUsed = isFlagged;
                             ssd.RaisePropertyChanged(nameof(ssd.WipedDataUsed));
                         }

                     };
            }
        }

        public ICollectionView SsdsView => CheckedItemsView;

        public DriveElementsTaskViewModel()
        {
            UpdateElementsIsFlaggedFunctions(ElementGetIsFlagged, ElementSetIsFlagged);
        }

        /// <summary>
        /// Each element gets the same delegate pair, so all flag reads and writes go through the
        /// SSD settings lookup.
        /// </summary>
        public void UpdateElementsIsFlaggedFunctions(GetIsFlaggedDelegate getIsFlagged, SetIsFlaggedDelegate setIsFlagged)
        {
            foreach (var customRecordsTreeViewModel in CustomRecordsTreeViewModel.Elements)
            {
                customRecordsTreeViewModel.GetIsFlagged = getIsFlagged;
                customRecordsTreeViewModel.SetIsFlagged = setIsFlagged;
            }
        }

        public override void InitCheckedItemsViewSource(IEnumerable<UserControls.ViewModel.TreeViewElementViewModel> source, bool nonEmptyOnly = false)
        {
            // Invoke runs the delegate synchronously on the UI thread, because the
            // CollectionViewSource and its view are created there.
            System.Windows.Application.Current.Dispatcher.Invoke(
            delegate
            {
                CheckedItemsViewSource = new CollectionViewSource
                {
                    Source = source
                };

                CheckedItemsViewSource.IsLiveFilteringRequested = true;

                CheckedItemsViewSource.Filter += (src, args) =>
                {
                    bool isIn = false;
                    var element = args.Item as UserControls.ViewModel.TreeViewElementViewModel;
                    // An element passes only if at least one sub-element's Id contains the mount
                    // point of a volume that is not invalid.
                    foreach (var volumeSubElement in element.SubElements)
                    {
                        VolumeViewModel volume = MainViewModel.VolumeViewModels.FirstOrDefault(
                            v => volumeSubElement.Id.Contains(v.MountPoint));
                        if (volume != null && !volume.IsInvalid)
                        {
                            isIn = true;
                            break;
                        }
                    }
                    if (!isIn)
                    {
                        args.Accepted = false;
                        return;
                    }
                    // The element must be checked or indeterminate (IsChecked null), and at least
                    // one sub-element must be checked. For example, a partly checked drive with
                    // one checked volume is accepted, while IsChecked false is rejected.
                    args.Accepted = (!((UserControls.ViewModel.TreeViewElementViewModel)args.Item).IsChecked.HasValue ||
                        ((UserControls.ViewModel.TreeViewElementViewModel)args.Item).IsChecked == true) && ((UserControls.ViewModel.TreeViewElementViewModel)args.Item).SubElements.Where(se => se.IsChecked).Count() > 0;
                };
                // Only parents that passed the filter get their own checked-items view built and
                // refreshed.
                foreach (UserControls.ViewModel.TreeViewElementViewModel parent in CheckedItemsViewSource.View)
                {
                    parent.InitCheckedItemsView(parent.SubElements);
                    parent.CheckedItemsView.Refresh();
                    parent.RaisePropertyChanged(nameof(parent.CheckedItemsView));
                }
            });
        }

        public void InitSsdsView(IEnumerable<UserControls.ViewModel.TreeViewElementViewModel> source)
        {
            InitCheckedItemsViewSource(source, true);
            // The Tag sort is added after Invoke has returned, so the view set up by the call
            // above is the one sorted.
            CheckedItemsView.SortDescriptions.Add(new SortDescription("Tag", ListSortDirection.Ascending));
        }
    }
}
