/*
 * Holds notification settings for one disk by adding a disk number to the wiped-data trigger it
 * inherits. Conversion to a NotificationType runs the parent conversion and then sets the disk
 * number, and Clone goes through that conversion. State shared through the main view model decides
 * the rest: the active SSD drive setting drives IsActive, and the drive tree and volume list drive
 * Volumes. StartFreeSpaceWiping builds an automatic-wipe notification for the disk and runs it
 * through the main view model's default command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Notifications;
using static Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Volume;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Volume;
using Jalsalio.UI.MVVM.Model.DAL;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.UserControls.ViewModel;
using Jalsalio.UI.Windows.Diagnostics;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Notifications
{
    public class NotificationTypeDriveViewModel : NotificationTypeWipedDataViewModel
    {
        /// <summary>
        /// -1 marks a view model with no disk; IsActive stays false for it even if the active
        /// setting also holds -1.
        /// </summary>
        public const int DiskNumberUndefined = -1;
        public const string PrefixTaskSet = "TaskSetDisk";

        public int DiskNumber { get; set; } = DiskNumberUndefined;

        /// <summary>
        /// True only when an active SSD drive entry exists, its disk number equals this one, and
        /// that number is defined; disk 2 against active disk 2 gives true, -1 against -1 gives
        /// false.
        /// </summary>
        public bool IsActive =>
            MainViewModel.AppSettingsViewModel.NotificationTypeViewModels.SsdDriveActive != null
            && MainViewModel.AppSettingsViewModel.NotificationTypeViewModels.SsdDriveActive.DiskNumber == DiskNumber
            && MainViewModel.AppSettingsViewModel.NotificationTypeViewModels.SsdDriveActive.DiskNumber != DiskNumberUndefined;

        public IEnumerable<VolumeViewModel> Volumes
        {
            get
            {
                // Names of the checked sub-elements under this disk's tree element. Each volume
                // with a non-null mount point is kept when any name contains that mount point, so
                // a checked name containing "C:\" keeps the volume mounted at "C:\". With no tree
                // element for the disk, the result is empty.
                IList<string> mountPoints = new List<string>();
                TreeViewElementViewModel elementViewModel = GetDriveElementViewModel();
                if (elementViewModel != null)
                {
                    foreach (TreeViewSubElementViewModel item in elementViewModel.SubElements)
                    {
                        if (item.IsChecked)
                        {
                            mountPoints.Add(item.Name);
                        }
                    }
                    return MainViewModel.VolumeViewModels.Where(volumeViewModel => mountPoints.Any(mountPoint =>
                        volumeViewModel.MountPoint != null && mountPoint.Contains(volumeViewModel.MountPoint)));
                }
                return new List<VolumeViewModel>();
            }
        }

        /// <summary>
        /// Only the disk number is set, and the trigger settings keep their defaults.
        /// </summary>
        public NotificationTypeDriveViewModel(int diskNumber)
        {
            DiskNumber = diskNumber;
        }

        /// <summary>
        /// A null disk number in the DAL object leaves DiskNumber at -1.
        /// </summary>
        public NotificationTypeDriveViewModel(NotificationType notificationType) : base(notificationType)
        {
            if (notificationType.DiskNumber != null)
            {
                DiskNumber = notificationType.DiskNumber.Value;
            }
        }

        public static explicit operator NotificationType(NotificationTypeDriveViewModel viewModel)
        {
            // Casting to the parent type first selects the parent operator, which fills the action
            // and wiped-data trigger before the disk number is added.
            NotificationType notificationType = (NotificationType)(NotificationTypeWipedDataViewModel)viewModel;
            notificationType.DiskNumber = viewModel.DiskNumber;
            return notificationType;
        }
        
        public override void UpdateFrom(IViewModel viewModel, bool preserveOriginalInfo = false)
        {
            // Each level of UpdateFrom checks the source type on its own and passes false for
            // preserveOriginalInfo, whatever the caller gave.
            base.UpdateFrom(viewModel, preserveOriginalInfo: false);
            if (viewModel is NotificationTypeDriveViewModel viewModelType)
            {
                DiskNumber = viewModelType.DiskNumber;
            }
            else
            {
                throw new System.TypeAccessException($"View model is an object of type {viewModel.GetType()}");
            }
        }

        public override void RaisePropertiesChanged()
        {
            base.RaisePropertiesChanged();
            RaisePropertyChanged(nameof(DiskNumber));
        }

        public override IViewModel Clone()
        {
            // The copy holds only what the conversion to NotificationType carries, which is the
            // action, the wiped-data trigger and the disk number.
            return new NotificationTypeDriveViewModel((NotificationType)this);
        }

        public TreeViewElementViewModel GetDriveElementViewModel()
        {
            // The tree element id is the bare disk number, such as "2" for disk 2, unlike the
            // "disk2" form used as the notification element id below.
            string elementId = $"{DiskNumber}";
            return MainViewModel.DriveElementsViewModel.CustomRecordsTreeViewModel.GetElement(elementId);
        }

        public bool StartFreeSpaceWiping(bool ssd = true)
        {
            // Only SSD free space wiping is accepted, and any other request throws.
            if (!ssd)
                throw new NotSupportedException("Actions other than SSD free space wiping are currently not supported");

            long taskId = MainViewModel.GetNewViewModelId();
            string elementId = $"disk{DiskNumber}";
            // Disk 2 with new task id 17 gives "TaskSetDisk2_17".
            string idForLists = $"{PrefixTaskSet}{DiskNumber}_{taskId}";
            // The configured wiped-data size becomes the limit for the automatic wipe.
            NotificationViewModel notificationViewModel = new NotificationViewModel(new NotificationInfo
            {
                ActionType = NotificationActionType.AutomaticallyWipe,
                ElementId = elementId,
                Id = idForLists,
                TaskId = taskId,
                TypeId = NotificationTypeId.VolumesOnSsd,
                Limit = WipedDataSizeGb
            });
            NotificationViewModel executedViewModel = null;
            // If the command does not complete and assign a result, executedViewModel stays null
            // and the method returns false.
            DebugLogger.Instance.Try(() => executedViewModel = MainViewModel.ExecuteNotificationDefaultCommand(notificationViewModel, true));
            return executedViewModel != null;
        }
    }
}
