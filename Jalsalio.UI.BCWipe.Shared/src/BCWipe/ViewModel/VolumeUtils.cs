/*
 * Builds view models for volume and drive lists and formats volume names for display.
 * CreateVolumeViewModels wraps each model volume and pre-checks those named by a task.
 * CreateDriveTreeViewElementViewModels takes those volume view models and groups them, matched by
 * mount point, under one tree element per drive with size details and a total.
 * GetJustifiedVolumeName is a separate string helper that moves the drive letter to the front.
 */
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Notifications;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Volume;
using Jalsalio.UI.UserControls.ViewModel;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows.Diagnostics;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using GalaSoft.MvvmLight.Ioc;
using System.Windows.Media;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel
{
    public class VolumeUtils
    {
        public const string TagDisconnected = "Disconnected";

        public static ObservableCollection<VolumeViewModel> CreateVolumeViewModels(IEnumerable<Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Volume> volumes, IDictionary<VolumeSpaceKind, Brush> volumeDiagramBrushes = null, ElementsTask volumesTask = null)
        {
            ObservableCollection<VolumeViewModel> volumeViewModels = new ObservableCollection<VolumeViewModel>();
            // A null volumes argument yields an empty collection, never null.
            if (volumes != null)
            {
                foreach (var volume in volumes)
                {
                    VolumeViewModel volumeViewModel = new VolumeViewModel(volume);
                    volumeViewModels.Add(volumeViewModel);
                }
                // preset volumes from admin task
                if (volumesTask != null && volumesTask.Elements != null)
                {
                    // Each task element checks the first volume whose Id or Path equals the
                    // element Id. Elements that match no volume are ignored, and no volume is
                    // unchecked here.
                    foreach (TaskElement element in volumesTask.Elements)
                    {
                        VolumeViewModel vm = volumeViewModels.FirstOrDefault(volumeVM => volumeVM.Id == element.Id || volumeVM.Path == element.Id);
                        if (vm != null)
                        {
                            vm.IsChecked = true;
                        }
                    }
                }
            }
            return volumeViewModels;
        }
        public static IList<TreeViewElementViewModel> CreateDriveTreeViewElementViewModels(IEnumerable<Drive> drives, IEnumerable<VolumeViewModel> volumeViewModels)
        {
            IList<TreeViewElementViewModel> driveViewModels = new List<TreeViewElementViewModel>();
            if (drives != null)
            {
                // The display strings come from the main view model in SimpleIoc and label each
                // volume's detail lines.
                BCWipeMainViewModel MainVM = SimpleIoc.Default.GetInstance<BCWipeMainViewModel>();
                DisplayStringBCWipe8 displayString = MainVM.DisplayString as DisplayStringBCWipe8;

                foreach (var drive in drives)
                {
                    string driveId = string.Empty;
                    string driveName;
                    // A drive with a disk number gets that number as its Id and a name such as
                    // "Model (Disk 2)". Without one, the Id stays empty and the name is the model
                    // alone, or an empty string when the model is null.
                    if (drive.DiskNumber.HasValue)
                    {
                        driveId = $"{drive.DiskNumber.Value}";
                        driveName = drive.Model + " (Disk " + driveId + ")";
                    }
                    else
                    {
                        driveName = drive.Model ?? "";
                    }
                    TreeViewElementViewModel driveViewModel = new TreeViewElementViewModel()
                    {
                        Id = driveId,
                        Tag = drive.DiskNumber,
                        Name = driveName,
                        Stat2 = string.Empty
                    };

                    double driveSizeMB = 0;
                    if (drive.VolumeInfos != null)
                    {
                        foreach (VolumeInfo volumeInfo in drive.VolumeInfos)
                        {
                            // Volumes with no mount point are skipped, as are mount points with no
                            // matching volume view model, so neither appears under the drive.
                            if (volumeInfo.MountPoint == null)
                            {
                                continue;
                            }
                            VolumeViewModel vm = volumeViewModels.FirstOrDefault(vvm => vvm.MountPoint == volumeInfo.MountPoint);
                            string volumeName = volumeInfo.MountPoint;
                            if (vm != null)
                            {
                                volumeName = vm.Name;
                                TreeViewSubElementViewModel volumeViewModel = new TreeViewSubElementViewModel()
                                {
                                    Id = volumeInfo.MountPoint,
                                    Name = volumeName,
                                    Element = driveViewModel,
                                    IsChecked = vm.IsOnSsd
                                };
                                // Only SSD volumes add to the drive total and start checked; other
                                // volumes are listed but unchecked.
                                if (vm.IsOnSsd)
                                {
                                    driveSizeMB += vm.WipedMb * ByteUtils.BytesInMegabyte;
                                }

                                string size = vm.DisplaySize;
                                string wipedData = vm.DisplayWiped;
                                string freeSpace = vm.DisplayFreeSpace;
                                string reservedSpace = vm.DisplayReservedSpace;
                                string reservedSpacePercent = vm.DisplayReservedSpacePercent;

                                // Four detail lines in a fixed order: size, wiped data, free
                                // space, and reserved space followed by its percent in
                                // parentheses.
                                volumeViewModel.Details = new ObservableCollection<string>();
                                volumeViewModel.Details.Add(StringUtils.CapitalizeStart(displayString.Size) + ": " + size);
                                volumeViewModel.Details.Add(StringUtils.CapitalizeStart(displayString.WipedData) + ": " + wipedData);
                                volumeViewModel.Details.Add(StringUtils.CapitalizeStart(displayString.FreeSpace) + ": " + freeSpace);
                                volumeViewModel.Details.Add(StringUtils.CapitalizeStart(displayString.ReservedSpace) + ": " + reservedSpace + " (" + reservedSpacePercent + ")");

                                // An invalid volume marks the whole drive invalid but is still
                                // added as a sub-element.
                                if (vm == null || vm.IsInvalid)
                                {
                                    DebugLogger.Instance.Log($"Volume {volumeInfo.MountPoint} on drive {drive.Model} (Disk {drive.DiskNumber}) cannot be found among valid volumes", DebugLogger.LogLevel.Warning);
                                    driveViewModel.IsValid = false;
                                }
                                driveViewModel.SubElements.Add(volumeViewModel);
                            }
                        }
                    }
                    // Drives left with no volume sub-elements are dropped. The total was scaled by
                    // BytesInMegabyte for each volume and is divided back here, so Stat1 is the
                    // sum of WipedMb over the SSD volumes; for example, 100 and 50 give 150.
                    if (driveViewModel.SubElements.Count > 0)
                    {
                        driveViewModel.Stat1 = driveSizeMB / ByteUtils.BytesInMegabyte;
                        driveViewModels.Add(driveViewModel);
                    }
                }
            }
            return driveViewModels;
        }

        /// <summary>
        /// Moves the drive letter ahead of the label. For "Local Disk (C:)" the result starts as
        /// "C:", and the label is the text before "(" less one character plus the text after ")",
        /// giving "C: (Local Disk)". A name with no colon, or with the colon first, is returned
        /// unchanged; a null input throws on Contains.
        /// </summary>
        public static string GetJustifiedVolumeName(string modelVolumeName)
        {
            string newVolumeName = modelVolumeName;

            string str = modelVolumeName;
            if (str.Contains(":") && modelVolumeName.IndexOf(':') > 0)
            {
                newVolumeName = string.Empty;
                // Only the single character just before the first colon is kept as the drive
                // letter.
                newVolumeName += str[modelVolumeName.IndexOf(':') - 1].ToString() + ":";

                if (modelVolumeName.Contains("(") && modelVolumeName.Contains(")"))
                {
                    var volumeLabel = string.Empty;
                    volumeLabel = modelVolumeName.Substring(0, System.Math.Max(0, modelVolumeName.IndexOf('(') - 1)) + " " + modelVolumeName.Substring(modelVolumeName.IndexOf(')') + 1).Trim();
                    // The label always holds at least the joining space, so Last has an element;
                    // one trailing space is removed when the text after ")" is empty.
                    if (volumeLabel.Last() == ' ')
                    {
                        volumeLabel = volumeLabel.Substring(0, volumeLabel.Length - 1);
                    }
                    newVolumeName = newVolumeName + " " + "(" + volumeLabel + ")";
                }
            }
            return newVolumeName;
        }
    }
}
