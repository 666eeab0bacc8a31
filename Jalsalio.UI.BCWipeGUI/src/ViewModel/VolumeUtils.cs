/*
 * Builds the volume list for the UI from the volumes in the service model's computer state. It
 * converts byte counts to megabytes, picks an icon, computes a scaled threshold and takes the
 * drive type from the matching DriveInfo entry. It also marks as checked the volumes named by an
 * optional task.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Jalsalio.UI.BCWipeGUI.Model.DAL;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipeGUI.Model.DAL.Task;
using Jalsalio.UI.BCWipeGUI.ViewModel.Volume;
using Jalsalio.UI.Utils;

namespace Jalsalio.UI.BCWipeGUI.ViewModel
{
    public class VolumeUtils
    {
        /// <summary>
        /// MainViewModel must be registered and its ServiceModel.ComputerState must be non-null;
        /// with no task passed, every volume stays unchecked.
        /// </summary>
        public static ObservableCollection<VolumeViewModel> CreateVolumeViewModels(ElementsTask volumesTask = null)
        {
            var items = new ObservableCollection<VolumeViewModel>();
            var mainViewModel = SimpleIoc.Default.GetInstance<MainViewModel>();
            // Drives are read once, before the loop, and then matched to volumes by name.
            var driveInfoArray = DriveInfo.GetDrives();

            foreach (Model.DAL.Volume volume in mainViewModel.ServiceModel.ComputerState.Volumes)
            {
                // Icon rule: a system volume always gets Hdd; otherwise Fixed gives Hdd, Removable
                // gives USB, Remote gives NetworkDrive, and any other type gives Other. Missing
                // sizes become 0 MB.
                var viewModel = new VolumeViewModel
                {
                    Id = volume.Uuid,
                    Icon = volume.System == true ? Icon.Hdd : volume.Type == VolumeType.Fixed ? Icon.Hdd : volume.Type == VolumeType.Removable ? Icon.USB : volume.Type == VolumeType.Remote ? Icon.NetworkDrive : Icon.Other,
                    Path = volume.MountPoint,
                    Label = volume.Label,
                    IsSystem = volume.System ?? false,
                    IsSsd = volume.Ssd ?? false,
                    UsedSpaceMb = volume.UsedSpace == null ? 0 : volume.UsedSpace.Value / (double)ByteUtils.BytesInMegabyte,
                    InternetHistoryMb = volume.InternetHistory == null ? 0 : volume.InternetHistory.Value / (double)ByteUtils.BytesInMegabyte,
                    LocalHistoryMb = volume.LocalHistory == null ? 0 : volume.LocalHistory.Value / (double)ByteUtils.BytesInMegabyte,
                    FreeSpaceMb = volume.FreeSpace == null ? 0 : volume.FreeSpace.Value / (double)ByteUtils.BytesInMegabyte,
                    ReservedSpaceMb = volume.ReservedSpace == null ? 0 : volume.ReservedSpace.Value / (double)ByteUtils.BytesInMegabyte,
                    SizeMb = volume.TotalSpace == null ? 0 : volume.TotalSpace.Value / (double)ByteUtils.BytesInMegabyte,
                };

                // A negative stored threshold, or any missing free, total or threshold value,
                // yields -1.
                if (volume.ThresholdSize != null && volume.ThresholdSize.Value < 0)
                {
                    viewModel.ThresholdSizeMb = -1;
                }
                else if ((volume.FreeSpace != null) && (volume.TotalSpace != null) && (volume.ThresholdSize != null))
                {
                    var freeSpaceMb = volume.FreeSpace.Value / ByteUtils.BytesInMegabyte;
                    var totalSpaceMb = volume.TotalSpace.Value / ByteUtils.BytesInMegabyte;
                    var thresholdSizeMb = volume.ThresholdSize.Value / ByteUtils.BytesInMegabyte;
                    // f1 is a double, so the reserved term is divided in floating point.
                    double f1 = 0;
                    if (volume.ReservedSpace != null)
                    {
                        f1 = volume.ReservedSpace.Value;
                    }

                    // Scales the threshold by total over (free + reserved). For example, threshold
                    // 1024 MB, total 10000 MB, free 4000 MB and reserved 1000 MB give 1024 × 10000
                    // / 5000 = 2048.
                    viewModel.ThresholdSizeMb = (thresholdSizeMb * totalSpaceMb) /
                                                (freeSpaceMb + f1 / ByteUtils.BytesInMegabyte);
                }
                else
                {
                    viewModel.ThresholdSizeMb = -1;
                }

                DriveInfo driveInfo = null;
                // Needs an exact match between drive name and mount point; with no match, Type
                // keeps its default.
                foreach (var drive in driveInfoArray)
                {
                    if (drive.Name == volume.MountPoint)
                    {
                        driveInfo = drive;
                        break;
                    }
                }

                if (driveInfo != null)
                {
                    viewModel.Type = driveInfo.DriveType;
                }

                // Called after all sizes are set, so the diagram reflects the final values.
                viewModel.ActualizeDiagramItems();

                items.Add(viewModel);
            }

            if (volumesTask != null)
            {
                if (volumesTask.Elements != null)
                {
                    foreach (TaskElement element in volumesTask.Elements)
                    {
                        // An element id may be either a volume uuid or a mount path. Elements
                        // matching no volume are ignored, and duplicates only set the same flag
                        // again.
                        var volumeViewModel = items.FirstOrDefault(volumeVM => (volumeVM.Id == element.Id) || (volumeVM.Path == element.Id));
                        if (volumeViewModel != null)
                        {
                            volumeViewModel.IsChecked = true;
                        }
                    }
                }
            }

            return items;
        }
    }
}
