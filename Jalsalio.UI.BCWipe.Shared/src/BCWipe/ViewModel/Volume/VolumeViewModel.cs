/*
 * Holds one volume's space figures in megabytes, converted from the byte counts of a
 * Model.DAL.Volume, and derives from them percentages, display strings, low-space warnings and the
 * segments of a linear space diagram. A reserved-space threshold is kept alongside, with -1
 * meaning disabled, and is expressed either in megabytes or as a percentage of free plus reserved
 * space. The explicit operator turns the view model back into a DAL volume. UpdateFrom and
 * UpdatedConcatenate merge refreshed volumes into existing instances, matched by MountPoint.
 * ActualizeDiagramItems fills the diagram dictionary and can run only once per instance, because
 * each kind is added rather than replaced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.Utils;
using Jalsalio.UI.UserControls.ViewModel;
using Brush = System.Windows.Media.Brush;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Volume
{
    public class VolumeViewModel: GalaSoft.MvvmLight.ViewModelBase, IShortcutViewModel
    {
        #region constants

        /// <summary>
        /// Put in front of the number that GetDiskNumber extracts, so "disk3" is shown as "Disk 3".
        /// </summary>
        public const string PrefixDiskNumberDisplay = "Disk ";
        public const int TimeoutSaveReservedSpaceMs = 50;

        #endregion
        private bool _IsInvalid;

        public ViewBindables ViewBindables { get; set; }
        /// <summary>
        /// Marks the reserved space as disabled. IsReservedSpaceDisabled compares against it with
        /// exact equality, so only this value, set through DisableReservedSpace, counts as
        /// disabled.
        /// </summary>
        public double ThresholdSizeMbDisabled => -1;
        /// <summary>
        /// Resolved from the SimpleIoc container on every access and used for all megabyte
        /// formatting and fixed texts.
        /// </summary>
        public DisplayString DisplayString => SimpleIoc.Default.GetInstance<DisplayString>();
        
        public BCWipeMainViewModel MainViewModel { get; set; }

        public IDictionary<VolumeSpaceKind, System.Windows.Media.Brush> MainVolumeDiagramBrushes;

        public bool IsChecked { get; set; }
        /// <summary>
        /// Shows MountPoint, so "C:\" shows as "C:" and an empty Path as the generic volume text.
        /// </summary>
        public string Name
        {
            get
            {
                // With a label the result is, for example, "C: (System)"; without one it is just
                // the mount point.
                if (!string.IsNullOrEmpty(Label))
                {
                    return MountPoint + " (" + Label + ")";
                }

                return MountPoint;
            }
            // Name is read-only; the setter exists but always throws.
            set => throw new InvalidOperationException("Property is not settable");
        }

        public string NameAndDisplaySize => Name + " – " + DisplaySize;

        public int ContractedLength => 38;

        /// <summary>
        /// Only the label is shortened, to ContractedLength - 16 = 22 characters via
        /// StringUtils.ContractTo; the mount point and size text stay whole.
        /// </summary>
        public string ContractedNameAndDisplaySize =>
            (string.IsNullOrEmpty(Label)
                ? MountPoint
                : MountPoint + " (" +
                  StringUtils.ContractTo(ContractedLength - 16, Label) + ")") + " – " + DisplaySize;

        public string Id { get; set; } = string.Empty;
        public string Label { get; set; } = string.Empty;
        public Enums.Icon Icon { get; set; }
        private string _path = string.Empty;

        public string Path
        {
            get => _path;
            // Upper-cases every assigned path, while null stays null, which is why MountPoint
            // checks for null.
            set => _path = value?.ToUpper();
        }

        public string MountPoint
        {
            get
            {
                if (Path != null && Path.Length > 0)
                {
                    // Drops one trailing backslash, so "D:\DATA\" becomes "D:\DATA". An empty or
                    // null path falls back to the generic volume text. UpdatedConcatenate uses
                    // this value to match volumes.
                    if (Path.Last() == '\\')
                        return Path.Substring(0, Path.Length - 1).ToUpper();
                    return Path;
                }
                else
                    return DisplayString.Volume;
            }
        }

        public DriveType Type { get; set; }

        /// <summary>
        /// The icon is shown for system volumes and for any volume whose type is not fixed.
        /// </summary>
        public bool IsIconVisible => IsSystem || Type != DriveType.Fixed;
        public bool IsComplete { get; set; }
        public bool IsSystem { get; set; }
        public bool IsOnSsd { get; set; }
        public bool IsNetwork { get; set; }

        public bool IsInvalid
        {
            get => _IsInvalid;
            set => _IsInvalid = value;
        }

        /// <summary>
        /// An SSD is recommended 20% free space and other drives 15%; for a 100000 MB SSD,
        /// RecommendedFreeSpaceMb is 20000.
        /// </summary>
        public double RecommendedFreeSpaceCoef => IsOnSsd ? 0.2d : 0.15d;

        public double RecommendedFreeSpaceMb => RecommendedFreeSpaceCoef * SizeMb;
        /// <summary>
        /// Takes the numeric value of ByteUtils.BytesInKilobyte as an amount of megabytes; the two
        /// percent properties below divide it by total size and by free plus reserved space.
        /// </summary>
        public double MinFreeSpaceMb => ByteUtils.BytesInKilobyte;

        public double MinFreeSpacePercent => 100 * MinFreeSpaceMb / SizeMb;

        public double MinFreeSpaceFromAvailablePercent => 100 * MinFreeSpaceMb / (FreeSpaceMb + ReservedSpaceMb);

        /// <summary>
        /// Reserved space counts as available here, since it is added to free space before the
        /// comparison.
        /// </summary>
        public bool IsAvailableSpaceTooLow =>
            (FreeSpaceMb + ReservedSpaceMb) < MinFreeSpaceMb;

        /// <summary>
        /// Applies only while reserved space is enabled, so a disabled threshold of -1 never
        /// triggers it.
        /// </summary>
        public bool IsThresholdLowerThanMinFreeSpace =>
            !IsReservedSpaceDisabled && ThresholdSizeMb < MinFreeSpaceMb;

        /// <summary>
        /// False whenever the threshold warning above is true, so the two warnings are never raised
        /// together.
        /// </summary>
        public bool IsReservedSpaceNotRecommended =>
            !IsThresholdLowerThanMinFreeSpace && (FreeSpaceMb + ReservedSpaceMb) < SizeMb * RecommendedFreeSpaceCoef;

        public bool IsSystemRestoreActive { get; set; }

        private double _SizeMb;

        public double SizeMb
        {
            get => _SizeMb;
            set => _SizeMb = value;
        }

        public string DisplaySize => DisplayString.MegabytesToString(SizeMb);

        public double InternetHistoryMb { get; set; }

        public string DisplayInternetHistory => DisplayString.MegabytesToString(InternetHistoryMb);
        public string DisplayStatInternetHistory => DisplayString.InternetHistory + " - " + DisplayInternetHistory;
        public VolumeSpaceKind BrushLegendKeyInternetHistory => VolumeSpaceKind.InternetHistory;
        public bool VisibleInternetHistory => InternetHistoryMb != 0;
        public double LocalHistoryMb { get; set; }

        public string DisplayLocalHistory => DisplayString.MegabytesToString(LocalHistoryMb);
        public string DisplayStatLocalHistory => DisplayString.LocalHistory + " - " + DisplayLocalHistory;
        public VolumeSpaceKind BrushLegendKeyLocalHistory => VolumeSpaceKind.LocalHistory;
        public bool VisibleLocalHistory => LocalHistoryMb != 0;
        public double ReservedSpaceMb { get; set; }

        /// <summary>
        /// The percentage is relative to total size. Setting 5 on a 200000 MB volume stores 10000
        /// MB and notifies the display properties that depend on reserved space;
        /// ReservedSpacePercent itself is not notified.
        /// </summary>
        public double ReservedSpacePercent
        {
            get => ReservedSpaceMb * 100 / SizeMb;
            set
            {
                ReservedSpaceMb = value * SizeMb / 100;
                RaisePropertyChanged(() => DisplayReservedSpace);
                RaisePropertyChanged(() => DisplayReservedSpacePercent);
                RaisePropertyChanged("DisplayNotFreeSpacePercent");
                RaisePropertyChanged(() => DisplayAvailableSpace);
                RaisePropertyChanged(() => DisplayAvailableSpacePercent);
            }
        }

        /// <summary>
        /// Same conversion as ReservedSpacePercent, but relative to FreeSpaceMb rather than total
        /// size.
        /// </summary>
        public double ReservedSpaceToFreeSpacePercent
        {
            get => ReservedSpaceMb * 100 / FreeSpaceMb;
            set
            {
                ReservedSpaceMb = value * FreeSpaceMb / 100;
                RaisePropertyChanged(() => DisplayReservedSpace);
                RaisePropertyChanged(() => DisplayReservedSpacePercent);
                RaisePropertyChanged(() => DisplayReservedSpaceToFreeSpacePercent);
                RaisePropertyChanged("DisplayNotFreeSpacePercent");
            }
        }

        /// <summary>
        /// Divides by AvailableSpaceMb, which is total size minus used space, not free plus
        /// reserved space.
        /// </summary>
        public double FreeSpaceToAvailableSpacePercent => FreeSpaceMb * 100 / AvailableSpaceMb;

        public string DisplayReservedSpace
        {
            get
            {
                // A negative reserved amount is shown as zero.
                var reservedMB = ReservedSpaceMb >= 0 ? ReservedSpaceMb : 0;
                return DisplayString.MegabytesToString(reservedMB);
            }
        }

        public string DisplayStatReservedSpace => DisplayString.ReservedSpace + " - " + DisplayReservedSpace + " (" +
                                                  DisplayReservedSpacePercent + ")";

        public string DisplayReservedSpacePercent
        {
            get
            {
                var reservedMB = ReservedSpaceMb >= 0 ? ReservedSpaceMb : 0;
                // Rounded to whole percent by the f0 format: 10000 MB of 200000 MB gives "5%".
                var percent = reservedMB * 100 / SizeMb;
                return $"{percent:f0}%";
            }
        }

        /// <summary>
        /// Unlike the two properties above, this one does not clamp a negative reserved amount.
        /// </summary>
        public string
            DisplayReservedSpaceToFreeSpacePercent =>
                $"{ReservedSpaceMb * 100 / FreeSpaceMb:f0}%";

        public VolumeSpaceKind BrushLegendKeyReserved => VolumeSpaceKind.Reserved;
        public bool VisibleReserved => ReservedSpaceMb != 0;
        public double UsedSpaceMb { get; set; }

        /// <summary>
        /// The int cast truncates, so 33.9% becomes 33.
        /// </summary>
        public int UsedSpacePercent => (int)(UsedSpaceMb * 100 / SizeMb);

        /// <summary>
        /// UsedSpaceMb includes both histories and the reserved space, so they are subtracted here
        /// to show only plain used space, matching the Used diagram segment.
        /// </summary>
        public string DisplayUsedSpace => DisplayString.MegabytesToString(UsedSpaceMb - LocalHistoryMb -
            InternetHistoryMb - ReservedSpaceMb);
        public string DisplayStatUsedSpace => DisplayString.Used + " - " + DisplayUsedSpace;
        public int BrushLegendKeyUsed => 2;
        public bool VisibleUsed => UsedSpaceMb != 0;
        public double FreeSpaceMb { get; set; }

        /// <summary>
        /// Computed from total minus used space, not from FreeSpaceMb.
        /// </summary>
        public int FreeSpacePercent => (int)((SizeMb - UsedSpaceMb) * 100 / SizeMb);

        public string DisplayFreeSpace => DisplayString.MegabytesToString(FreeSpaceMb);
        public string DisplayStatFreeSpace => DisplayString.Free + " - " + DisplayFreeSpace;

        public double AvailableSpaceMb => SizeMb - UsedSpaceMb;

        public string DisplayAvailableSpace => DisplayString.MegabytesToString(AvailableSpaceMb);

        public int AvailableSpacePercent => (int)(AvailableSpaceMb * 100 / SizeMb);

        public string DisplayAvailableSpacePercent => $"{AvailableSpacePercent}%";

        public string DisplayMinimalFreeSpace => DisplayString.MegabytesToString(SizeMb - ReservedSpaceMb);

        public string DisplayCurrentFreeSpace => DisplayString.MegabytesToString(FreeSpaceMb - ReservedSpaceMb);

        public VolumeSpaceKind BrushLegendKeyFree => VolumeSpaceKind.Free;
        public bool IsVisibleFree => FreeSpaceMb != 0;

        /// <summary>
        /// Keyed by space kind. UpdateFrom copies the reference, so two view models may then share
        /// one dictionary.
        /// </summary>
        protected IDictionary<VolumeSpaceKind, LinearDiagramItemViewModel> DiagramItems { get; private set; }

        public IList<LinearDiagramItemViewModel> DiagramItemsAll
        {
            get
            {
                // Copies the values into a new list in dictionary enumeration order.
                IList<LinearDiagramItemViewModel> list = new List<LinearDiagramItemViewModel>();
                foreach (var item in DiagramItems.Values)
                    list.Add(item);
                return list;
            }
        }

        /// <summary>
        /// Needs both Available and Used entries; before ActualizeDiagramItems has run, the indexer
        /// throws KeyNotFoundException.
        /// </summary>
        public IList<LinearDiagramItemViewModel> DiagramItemsAvailableUsed =>
            new List<LinearDiagramItemViewModel>
            {
                DiagramItems[VolumeSpaceKind.Available],
                DiagramItems[VolumeSpaceKind.Used]
            };

        /// <summary>
        /// The brushes must contain Used, InternetHistory, LocalHistory, Free and Available;
        /// Reserved is optional. Example: size 1000, used 600, histories 50 and 30, reserved 20 and
        /// free 400 give Used 50%, InternetHistory 5%, LocalHistory 3%, Free 40%, Reserved 2% and
        /// Available 42%. Available overlaps Free and Reserved. A second call on the same instance
        /// throws from AddDiagramItem.
        /// </summary>
        public void ActualizeDiagramItems(IDictionary<VolumeSpaceKind, Brush> volumeDiagramBrushes)
        {
            // Used excludes the histories and reserved space, which get their own segments.
            AddDiagramItem(VolumeSpaceKind.Used, new LinearDiagramItemViewModel
            {
                Brush = volumeDiagramBrushes[VolumeSpaceKind.Used],
                Percent = (UsedSpaceMb - InternetHistoryMb - LocalHistoryMb - ReservedSpaceMb) * 100 / SizeMb
            });
            AddDiagramItem(VolumeSpaceKind.InternetHistory, new LinearDiagramItemViewModel
            {
                Brush = volumeDiagramBrushes[VolumeSpaceKind.InternetHistory],
                Percent = InternetHistoryMb * 100 / SizeMb
            });
            AddDiagramItem(VolumeSpaceKind.LocalHistory, new LinearDiagramItemViewModel
            {
                Brush = volumeDiagramBrushes[VolumeSpaceKind.LocalHistory],
                Percent = LocalHistoryMb * 100 / SizeMb
            });
            AddDiagramItem(VolumeSpaceKind.Free, new LinearDiagramItemViewModel
            {
                Brush = volumeDiagramBrushes[VolumeSpaceKind.Free],
                Percent = FreeSpaceMb * 100 / SizeMb
            });

            if (volumeDiagramBrushes.ContainsKey(VolumeSpaceKind.Reserved))
            {
                var brush = volumeDiagramBrushes[VolumeSpaceKind.Reserved];
                AddDiagramItem(VolumeSpaceKind.Reserved, new LinearDiagramItemViewModel
                {
                    Brush = brush,
                    Percent = ReservedSpaceMb * 100 / SizeMb
                });
            }

            AddDiagramItem(VolumeSpaceKind.Available, new LinearDiagramItemViewModel
            {
                Brush = volumeDiagramBrushes[VolumeSpaceKind.Available],
                Percent = (FreeSpaceMb + ReservedSpaceMb) * 100 / SizeMb
            });
        }

        private double _ThresholdSizeMb;

        public double ThresholdSizeMb
        {
            get => _ThresholdSizeMb;
            set => _ThresholdSizeMb = value;
        }

        /// <summary>
        /// The percentage is relative to free plus reserved space. A disabled or negative threshold
        /// reads as 0. With 300 MB free and 100 MB reserved, setting 25 stores 100 MB.
        /// </summary>
        public double ThresholdPercent
        {
            get
            {
                if (ThresholdSizeMb < 0)
                    return 0;
                return ThresholdSizeMb * 100 / (FreeSpaceMb + ReservedSpaceMb);
            }

            set
            {
                // Zero or a negative percentage disables reserved space instead of storing a size.
                if (value <= 0)
                {
                    DisableReservedSpace();
                    return;
                }

                ThresholdSizeMb = value * (FreeSpaceMb + ReservedSpaceMb) / 100;
            }
        }

        /// <summary>
        /// Adding 0.5 before the int cast rounds to the nearest whole percent for positive values:
        /// 12.6 becomes 13.
        /// </summary>
        public int ThresholdPercentToFreeSpace => (int)(ThresholdSizeMb * 100 / FreeSpaceMb + 0.5);

        public bool IsReservedSpaceDisabled => ThresholdSizeMb == ThresholdSizeMbDisabled;
        public string DisplayThresholdSize => DisplayString.MegabytesToString(ThresholdSizeMb);
        /// <summary>
        /// The double is formatted without a format string, so fractions are shown in full.
        /// </summary>
        public string DisplayThresholdPercent => $"{ThresholdPercent}%";
        public string DisplayThresholdPercentToFreeSpace => $"{ThresholdPercentToFreeSpace}%";

        public void DisableReservedSpace()
        {
            ThresholdSizeMb = ThresholdSizeMbDisabled;
        }

        public double WipedMb { get; set; }

        /// <summary>
        /// Truncated by the int cast, as with UsedSpacePercent.
        /// </summary>
        public int WipedPercent => (int)(WipedMb * 100 / SizeMb);

        public string DisplayWiped => DisplayString.MegabytesToString(WipedMb);

        public VolumeViewModel()
        {
            // Every instance starts with an empty diagram dictionary, and the converting
            // constructor chains here first.
            DiagramItems = new Dictionary<VolumeSpaceKind, LinearDiagramItemViewModel>();
        }

        public VolumeViewModel(Model.DAL.Volume volume): this()
        {
            // Each byte count that is null leaves its megabyte property at 0; otherwise it is
            // divided by ByteUtils.BytesInMegabyte.
            if (volume.FreeSpace != null)
                FreeSpaceMb = (double)volume.FreeSpace.Value / ByteUtils.BytesInMegabyte;
            if (volume.InternetHistory != null)
                InternetHistoryMb = (double)volume.InternetHistory.Value / ByteUtils.BytesInMegabyte;
            if (volume.LocalHistory != null)
                LocalHistoryMb = (double)volume.LocalHistory.Value / ByteUtils.BytesInMegabyte;
            if (volume.ReservedSpace != null)
                ReservedSpaceMb = (double)volume.ReservedSpace.Value / ByteUtils.BytesInMegabyte;
            if (volume.TotalSpace != null)
                SizeMb = (double)volume.TotalSpace.Value / ByteUtils.BytesInMegabyte;
            if (volume.UsedSpace != null)
                UsedSpaceMb = (double)volume.UsedSpace.Value / ByteUtils.BytesInMegabyte;
            Label = volume.Label;
            Path = volume.Path;
            Id = volume.Uuid;
            // Fixed, Removable and Remote map to the matching DriveType; every other type becomes
            // Unknown.
            Type = (DriveType)(
                volume.Type == VolumeType.Fixed ? DriveType.Fixed :
                    volume.Type == VolumeType.Removable ? DriveType.Removable :
                    volume.Type == VolumeType.Remote ? DriveType.Network : DriveType.Unknown);
            // A true System flag gives the Hdd icon whatever the type; otherwise the icon follows
            // the type, with Other as fallback.
            Icon = (Enums.Icon)(
                            (volume.System != null) && (volume.System.Value) ? Enums.Icon.Hdd :
                    volume.Type == VolumeType.Fixed ? Enums.Icon.Hdd :
                    volume.Type == VolumeType.Removable ? Enums.Icon.USB :
                    volume.Type == VolumeType.Remote ? Enums.Icon.NetworkDrive : Enums.Icon.Other);
            IsSystem = volume.IsSystem;
            IsOnSsd = volume.IsOnSsd;
            // A missing threshold and the -1 marker both leave reserved space disabled.
            if (volume.ThresholdSize != null && volume.ThresholdSize.Value != -1)
                ThresholdSizeMb = (double)volume.ThresholdSize.Value / ByteUtils.BytesInMegabyte;
            else
                DisableReservedSpace();

            if (volume.Invalid == null)
                IsInvalid = false;
            else
                IsInvalid = volume.Invalid.Value;
        }

        #region Explicit conversions

        public static explicit operator Model.DAL.Volume(VolumeViewModel volumeViewModel)
        {
            // A disabled threshold is written back as -1 bytes; otherwise the whole megabyte
            // product is converted to long.
            long thresholdSize = !volumeViewModel.IsReservedSpaceDisabled
                ? (long) (volumeViewModel.ThresholdSizeMb * ByteUtils.BytesInMegabyte)
                : -1;
            // For the other sizes the long cast binds to the megabyte value before the
            // multiplication, so fractions are dropped first: 1.7 MB is written as 1 times
            // ByteUtils.BytesInMegabyte.
            return new Model.DAL.Volume()
            {
                FreeSpace = (long) volumeViewModel.FreeSpaceMb * ByteUtils.BytesInMegabyte,
                InternetHistory = (long) volumeViewModel.InternetHistoryMb * ByteUtils.BytesInMegabyte,
                Label = volumeViewModel.Label,
                LocalHistory = (long) volumeViewModel.LocalHistoryMb * ByteUtils.BytesInMegabyte,
                Path = volumeViewModel.Path,
                ReservedSpace = (long) volumeViewModel.ReservedSpaceMb * ByteUtils.BytesInMegabyte,
                ThresholdSize = thresholdSize,
                ThresholdPart = (long)(thresholdSize / volumeViewModel.SizeMb),
                TotalSpace = (long) volumeViewModel.SizeMb * ByteUtils.BytesInMegabyte,
                Type = (VolumeType)(
                    volumeViewModel.Type == DriveType.Fixed ? VolumeType.Fixed :
                    volumeViewModel.Type == DriveType.Removable ? VolumeType.Removable :
                    volumeViewModel.Type == DriveType.Network ? VolumeType.Remote :
                    VolumeType.Undefined),
                System = volumeViewModel.IsSystem,
                Ssd = volumeViewModel.IsOnSsd,
                UsedSpace = (long) volumeViewModel.UsedSpaceMb * ByteUtils.BytesInMegabyte,
                Uuid = volumeViewModel.Id,
                Invalid = volumeViewModel.IsInvalid
            };
        }

        #endregion

        #region Methods
        /// <summary>
        /// Dictionary.Add throws ArgumentException when the kind is already present. Both diagram
        /// lists are notified after each addition.
        /// </summary>
        public void AddDiagramItem(VolumeSpaceKind spaceKind, LinearDiagramItemViewModel diagramItem)
        {
            DiagramItems.Add(spaceKind, diagramItem);
            RaisePropertyChanged(() => DiagramItemsAll);
            RaisePropertyChanged(() => DiagramItemsAvailableUsed);
        }

        /// <summary>
        /// Reads the element's nullable check state as the SSD flag, with null counting as false.
        /// </summary>
        public static bool IsDriveSsd(TreeViewElementViewModel driveElement)
        {
            if (driveElement.IsChecked != null)
                return driveElement.IsChecked.Value;
            else
                return false;
        }

        /// <summary>
        /// Removes the first four characters without checking them, so "disk3" gives "3"; a shorter
        /// string gives an empty result.
        /// </summary>
        public static string GetDiskNumber(string diskNumberStr)
        {
            if (diskNumberStr.Length < "disk".Length)
                return string.Empty;

            return diskNumberStr.Substring("disk".Length);
        }

        public static string GetDiskNumberDisplay(string diskNumberStr)
        {
            return PrefixDiskNumberDisplay + GetDiskNumber(diskNumberStr);
        }

        /// <summary>
        /// Sets current object from another object.
        /// </summary>
        public virtual void UpdateFrom(VolumeViewModel viewModel)
        {
            if (ViewBindables != null)
            {
                if (viewModel.ViewBindables != null)
                    ViewBindables.UpdateFrom(viewModel.ViewBindables);
            }
            else if (viewModel.ViewBindables != null)
                ViewBindables = viewModel.ViewBindables;

            FreeSpaceMb = viewModel.FreeSpaceMb;
            InternetHistoryMb = viewModel.InternetHistoryMb;
            IsChecked = viewModel.IsChecked;
            IsComplete = viewModel.IsComplete;
            IsSystemRestoreActive = viewModel.IsSystemRestoreActive;
            Label = viewModel.Label;
            LocalHistoryMb = viewModel.LocalHistoryMb;
            Path = viewModel.Path;
            ReservedSpaceMb = viewModel.ReservedSpaceMb;
            SizeMb = viewModel.SizeMb;
            ThresholdSizeMb = viewModel.ThresholdSizeMb;
            Type = viewModel.Type;
            UsedSpaceMb = viewModel.UsedSpaceMb;
            WipedMb = viewModel.WipedMb;
            DiagramItems = viewModel.DiagramItems;
            Icon = viewModel.Icon;
            Id = viewModel.Id;
            IsOnSsd = viewModel.IsOnSsd;
            IsSystem = viewModel.IsSystem;
            IsInvalid = viewModel.IsInvalid;
        }

        public static IList<VolumeViewModel> UpdatedConcatenate(IList<VolumeViewModel> list1, IList<VolumeViewModel> list2)
        {
            // Passes Collections a merge step that copies v2 into v1 through UpdateFrom and a
            // match test on MountPoint; how the two lists are combined is decided by
            // Collections.UpdatedConcatenateComplexType.
            return Collections<VolumeViewModel, int>.UpdatedConcatenateComplexType(list1, list2, delegate (VolumeViewModel v1, VolumeViewModel v2)
            {
                v1.UpdateFrom(v2);
            }, (v1, v2) => v1.MountPoint == v2.MountPoint);
        }
        #endregion
    }
}
