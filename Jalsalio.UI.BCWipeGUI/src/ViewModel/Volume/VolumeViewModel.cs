/*
 * Presents one storage volume as a bindable view model that converts byte counts from
 * Model.DAL.Volume into megabytes and derives from them percentages, localized display strings,
 * warning flags and linear diagram segments. Size, used, free, reserved, history and threshold
 * values live in megabyte properties. Almost every other member computes its result from these on
 * each read, so derived values follow whenever the base values change. ActualizeDiagramItems fills
 * a per-kind segment dictionary that the DiagramItemsAll and DiagramItemsAvailableUsed lists read
 * from. The explicit conversion turns the view model back into a Model.DAL.Volume in bytes. Both
 * constructors resolve DisplayString and MainViewModel from the MvvmLight SimpleIoc container, so
 * both must be registered first.
 */
using Jalsalio.UI.BCWipeGUI.Model.DAL;
using Jalsalio.UI.UserControls.ViewModel;
using Jalsalio.UI.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Jalsalio.UI.BCWipeGUI.ViewModel.Volume
{
    public class VolumeViewModel : GalaSoft.MvvmLight.ViewModelBase, IShortcutViewModel
    {
        #region M-VM interface
        public DisplayString DisplayString { get; set; }

        public MainViewModel MainViewModel { get; set; }

        public bool IsChecked { get; set; }

        public string Id { get; set; } = string.Empty;

        public string Name
        {
            get
            {
                if (!string.IsNullOrEmpty(Label))
                {
                    // Uses MountPoint, which drops a trailing backslash and falls back to a
                    // localized word when Path is null or empty, and appends the label in parentheses.
                    return MountPoint + " (" + Label + ")";
                }
                else
                {
                    return MountPoint;
                }
            }
            set
            {
                // Name is always derived from MountPoint and Label, so any assignment throws
                // InvalidOperationException.
                throw new InvalidOperationException("Property is not settable");
            }
        }

        public Icon Icon { get; set; }

        /// <summary>
        /// Only one trailing backslash is removed, so a Path of "C:\" becomes "C:". A null or empty
        /// Path falls back to the localized DisplayString.Volume text.
        /// </summary>
        public string MountPoint
        {
            get
            {
                if (Path != null && Path.Length > 0)
                {
                    if (Path.Last() == '\\')
                    {
                        return Path.Substring(0, Path.Length - 1);
                    }
                    else
                    {
                        return Path;
                    }
                }
                else
                {
                    return DisplayString.Volume;
                }
            }
        }

        public System.IO.DriveType Type { get; set; }

        public bool IsSystem { get; set; }

        public bool IsIconVisible
        {
            get
            {
                // The icon shows for system volumes and for every drive type other than Fixed,
                // including Unknown.
                return IsSystem || Type != System.IO.DriveType.Fixed;
            }
        }

        private bool _isComplete = false;

        public bool IsComplete { get { return _isComplete; } set { _isComplete = value; } }

        public bool IsSsd { get; set; }

        /// <summary>
        /// SSDs use a coefficient of 0.20 and every other volume uses 0.15; the coefficient scales
        /// SizeMb in RecommendedFreeSpaceMb and IsReservedSpaceNotRecommended.
        /// </summary>
        public double RecommendedFreeSpaceCoef
        {
            get
            {
                if (IsSsd)
                {
                    return DefaultSsdReservedSpaceTresholdCoef;
                }

                return DefaultHddReservedSpaceTresholdCoef;
            }
        }

        public double RecommendedFreeSpaceMb
        {
            get
            {
                // For example, a 500000 MB HDD gives 0.15 × 500000 = 75000 MB.
                return RecommendedFreeSpaceCoef * SizeMb;
            }
        }

        public double MinFreeSpaceMb
        {
            get
            {
                // Fixed at 1024 MB and used as the floor in the percentage and warning properties
                // below.
                return 1024.0;
            }
        }

        public double MinFreeSpacePercent
        {
            get
            {
                // For example, a 102400 MB volume gives 100 × 1024 / 102400 = 1%. With SizeMb 0
                // the double division yields infinity rather than throwing.
                return 100.0 * MinFreeSpaceMb / SizeMb;
            }
        }

        public double MinFreeSpaceFromAvailablePercent
        {
            get
            {
                // Measured against free plus reserved space, the space still available for data.
                return 100.0 * MinFreeSpaceMb / (FreeSpaceMb + ReservedSpaceMb);
            }
        }

        public bool IsAvailableSpaceTooLow
        {
            get
            {
                // For example, 600 MB free plus 300 MB reserved is 900 MB, below the 1024 MB
                // minimum, so this is true.
                return (FreeSpaceMb + ReservedSpaceMb) < MinFreeSpaceMb;
            }
        }

        public bool IsThresholdLowerThanMinFreeSpace
        {
            get
            {
                // The -1 sentinel counts as disabled rather than as too low. Any other threshold
                // under 1024 MB, such as 512, makes this true.
                return ThresholdSizeMb != ThresholdSizeMbDisabled && ThresholdSizeMb < MinFreeSpaceMb;
            }
        }

        public bool IsReservedSpaceNotRecommended
        {
            get
            {
                // Suppressed while the threshold warning applies. Otherwise, for a 100000 MB HDD
                // with 10000 MB free and 2000 MB reserved, 12000 is below 0.15 × 100000 = 15000,
                // so this is true.
                return !IsThresholdLowerThanMinFreeSpace && ((FreeSpaceMb + ReservedSpaceMb) < SizeMb * RecommendedFreeSpaceCoef);
            }
        }

        public double SizeMb { get; set; }

        public string DisplaySize
        {
            get
            {
                // DisplayString supplies the localized unit abbreviations, which
                // StringUtils.MegabytesToString uses to format the megabyte value.
                return StringUtils.MegabytesToString(SizeMb, DisplayString.BytesShort, DisplayString.KilobytesShort, DisplayString.MegabytesShort, DisplayString.GigabytesShort, DisplayString.TerabytesShort);
            }
        }


        double _internetHistoryMb;

        public double InternetHistoryMb
        {
            get
            {
                return _internetHistoryMb;
            }
            set
            {
                _internetHistoryMb = value;
            }
        }

        public string DisplayInternetHistory
        {
            get
            {
                return StringUtils.MegabytesToString(InternetHistoryMb, DisplayString.BytesShort, DisplayString.KilobytesShort, DisplayString.MegabytesShort, DisplayString.GigabytesShort, DisplayString.TerabytesShort);
            }
        }

        public string DisplayStatInternetHistory
        {
            get
            {
                return DisplayString.InternetHistory + " - " + DisplayInternetHistory;
            }
        }

        public VolumeSpaceKind BrushLegendKeyInternetHistory
        {
            get
            {
                return VolumeSpaceKind.InternetHistory;
            }
        }

        public bool VisibleInternetHistory
        {
            get
            {
                // Visibility uses an exact double comparison with zero, so any nonzero size,
                // however small, shows the legend entry.
                return InternetHistoryMb != 0;
            }
        }


        double _localHistoryMb;

        public double LocalHistoryMb
        {
            get
            {
                return _localHistoryMb;
            }
            set
            {
                _localHistoryMb = value;
            }
        }

        public string DisplayLocalHistory
        {
            get
            {
                return StringUtils.MegabytesToString(LocalHistoryMb, DisplayString.BytesShort, DisplayString.KilobytesShort, DisplayString.MegabytesShort, DisplayString.GigabytesShort, DisplayString.TerabytesShort);
            }
        }

        public string DisplayStatLocalHistory
        {
            get
            {
                return DisplayString.LocalHistory + " - " + DisplayLocalHistory;
            }
        }

        public VolumeSpaceKind BrushLegendKeyLocalHistory
        {
            get
            {
                return VolumeSpaceKind.LocalHistory;
            }
        }

        public bool VisibleLocalHistory
        {
            get
            {
                return (LocalHistoryMb != 0);
            }
        }


        public double ReservedSpaceMb { get; set; }

        /// <summary>
        /// The getter expresses reserved space as a share of the whole volume. The setter converts
        /// back: with SizeMb 200000, setting 10 stores 20000 MB. It then raises change
        /// notifications for the listed display names so that bound text re-reads.
        /// </summary>
        public double ReservedSpacePercent
        {
            get
            {
                return ((ReservedSpaceMb * 100.0) / SizeMb);
            }
            set
            {
                ReservedSpaceMb = (value * SizeMb) / 100.0;
                RaisePropertyChanged("DisplayReservedSpace");
                RaisePropertyChanged("DisplayReservedSpacePercent");
                RaisePropertyChanged("DisplayNotFreeSpacePercent");
                RaisePropertyChanged("DisplayAvailableSpace");
                RaisePropertyChanged("DisplayAvailableSpacePercent");
            }
        }

        /// <summary>
        /// Unlike ReservedSpacePercent, this is relative to FreeSpaceMb. With 50000 MB free,
        /// setting 20 stores 10000 MB as reserved.
        /// </summary>
        public double ReservedSpaceToFreeSpacePercent
        {
            get
            {
                return ((ReservedSpaceMb * 100.0) / FreeSpaceMb);
            }
            set
            {
                ReservedSpaceMb = (value * FreeSpaceMb) / 100.0;
                RaisePropertyChanged("DisplayReservedSpace");
                RaisePropertyChanged("DisplayReservedSpacePercent");
                RaisePropertyChanged("DisplayReservedSpaceToFreeSpacePercent");
                RaisePropertyChanged("DisplayNotFreeSpacePercent");
            }
        }

        public double FreeSpaceToAvailableSpacePercent
        {
            get
            {
                // The denominator is AvailableSpaceMb (SizeMb minus UsedSpaceMb), not free plus
                // reserved. For example, 40000 free out of 50000 available gives 80.
                return FreeSpaceMb * 100.0 / AvailableSpaceMb;
            }
        }

        public string DisplayReservedSpace
        {
            get
            {
                return StringUtils.MegabytesToString(ReservedSpaceMb, DisplayString.BytesShort, DisplayString.KilobytesShort, DisplayString.MegabytesShort, DisplayString.GigabytesShort, DisplayString.TerabytesShort);
            }
        }

        public string DisplayStatReservedSpace
        {
            get
            {
                return DisplayString.ReservedSpace + " - " + DisplayReservedSpace + " (" + DisplayReservedSpacePercent + ")";
            }
        }

        public string DisplayReservedSpacePercent
        {
            get
            {
                double tmp = ((ReservedSpaceMb * 100.0) / SizeMb);
                // The f0 format rounds to a whole number, so 12.6 shows as "13%".
                return string.Format("{0:f0}%", tmp);
            }
        }

        public string DisplayReservedSpaceToFreeSpacePercent
        {
            get
            {
                return string.Format("{0:f0}%", ((ReservedSpaceMb * 100.0) / FreeSpaceMb));
            }
        }

        public VolumeSpaceKind BrushLegendKeyReserved
        {
            get
            {
                return VolumeSpaceKind.Reserved;
            }
        }

        public bool VisibleReserved
        {
            get
            {
                return (ReservedSpaceMb != 0);
            }
        }


        double _usedSpaceMb;

        public double UsedSpaceMb
        {
            get
            {
                return _usedSpaceMb;
            }
            set
            {
                _usedSpaceMb = value;
            }
        }

        /// <summary>
        /// The int cast truncates toward zero, so 33.7% becomes 33.
        /// </summary>
        public int UsedSpacePercent
        {
            get
            {
                return (int)((UsedSpaceMb * 100.0) / SizeMb);
            }
        }

        public string DisplayUsedSpace
        {
            get
            {
                // Excludes the history and reserved portions so that the text matches the Used
                // segment that ActualizeDiagramItems draws.
                return StringUtils.MegabytesToString(UsedSpaceMb - LocalHistoryMb - InternetHistoryMb - ReservedSpaceMb, DisplayString.BytesShort, DisplayString.KilobytesShort, DisplayString.MegabytesShort, DisplayString.GigabytesShort, DisplayString.TerabytesShort);
            }
        }

        public string DisplayStatUsedSpace
        {
            get
            {
                return DisplayString.Used + " - " + DisplayUsedSpace;
            }
        }

        /// <summary>
        /// Unlike the other legend keys, this one exposes the enum as its int value.
        /// </summary>
        public int BrushLegendKeyUsed
        {
            get
            {
                return (int)VolumeSpaceKind.Used;
            }
        }

        public bool VisibleUsed
        {
            get
            {
                return (UsedSpaceMb != 0);
            }
        }


        double _freeSpaceMb;

        public double FreeSpaceMb
        {
            get
            {
                return _freeSpaceMb;
            }
            set
            {
                _freeSpaceMb = value;
            }
        }

        public int FreeSpacePercent
        {
            get
            {
                // Derived from SizeMb minus UsedSpaceMb rather than from FreeSpaceMb, so the two
                // can disagree when they are not consistent with each other.
                return (int)(((SizeMb - UsedSpaceMb) * 100.0) / SizeMb);
            }
        }

        public string DisplayFreeSpace
        {
            get
            {
                return StringUtils.MegabytesToString(FreeSpaceMb, DisplayString.BytesShort, DisplayString.KilobytesShort, DisplayString.MegabytesShort, DisplayString.GigabytesShort, DisplayString.TerabytesShort);
            }
        }

        public string DisplayStatFreeSpace
        {
            get
            {
                return DisplayString.Free + " - " + DisplayFreeSpace;
            }
        }

        public double AvailableSpaceMb
        {
            get
            {
                // Everything not counted as used, including any reserved part; for example, 100000
                // MB size and 60000 MB used give 40000 MB.
                return (SizeMb - UsedSpaceMb);
            }
        }

        public string DisplayAvailableSpace
        {
            get
            {
                return StringUtils.MegabytesToString(AvailableSpaceMb, DisplayString.BytesShort, DisplayString.KilobytesShort, DisplayString.MegabytesShort, DisplayString.GigabytesShort, DisplayString.TerabytesShort);
            }
        }

        public int AvailableSpacePercent
        {
            get
            {
                return (int)((AvailableSpaceMb * 100.0) / SizeMb);
            }
        }

        public string DisplayAvailableSpacePercent
        {
            get
            {
                return string.Format("{0}%", AvailableSpacePercent);
            }
        }

        public string DisplayMinimalFreeSpace
        {
            get
            {
                // Formats the volume size minus the reserved space.
                return StringUtils.MegabytesToString(SizeMb - ReservedSpaceMb, DisplayString.BytesShort, DisplayString.KilobytesShort, DisplayString.MegabytesShort, DisplayString.GigabytesShort, DisplayString.TerabytesShort);
            }
        }

        public string DisplayCurrentFreeSpace
        {
            get
            {
                // Formats the free space minus the reserved space.
                return StringUtils.MegabytesToString(FreeSpaceMb - ReservedSpaceMb, DisplayString.BytesShort, DisplayString.KilobytesShort, DisplayString.MegabytesShort, DisplayString.GigabytesShort, DisplayString.TerabytesShort);
            }
        }

        public VolumeSpaceKind BrushLegendKeyFree
        {
            get
            {
                return VolumeSpaceKind.Free;
            }
        }

        public bool IsVisibleFree
        {
            get
            {
                return (FreeSpaceMb != 0);
            }
        }

        /// <summary>
        /// Holds at most one segment per space kind, because AddDiagramItem uses Dictionary.Add.
        /// </summary>
        protected IDictionary<VolumeSpaceKind, LinearDiagramItemViewModel> DiagramItems { get; private set; }
        /// <summary>
        /// Builds a new list on every read, so callers get a snapshot rather than a live
        /// collection.
        /// </summary>
        public IList<LinearDiagramItemViewModel> DiagramItemsAll
        {
            get
            {
                IList<LinearDiagramItemViewModel> diagramItemsAll = new List<LinearDiagramItemViewModel>();
                foreach (LinearDiagramItemViewModel item in DiagramItems.Values)
                {
                    diagramItemsAll.Add(item);
                }
                return diagramItemsAll;
            }
        }
        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException unless ActualizeDiagramItems has
        /// already added the Available and Used segments.
        /// </summary>
        public IList<LinearDiagramItemViewModel> DiagramItemsAvailableUsed
        {
            get
            {
                return new List<LinearDiagramItemViewModel>
                {
                    DiagramItems[VolumeSpaceKind.Available],
                    DiagramItems[VolumeSpaceKind.Used]
                };
            }
        }
        /// <summary>
        /// Copied from MainViewModel.VolumeDiagramBrushes in both constructors, while
        /// ActualizeDiagramItems reads the brushes through MainViewModel directly.
        /// </summary>
        public IDictionary<VolumeSpaceKind, Brush> MainVolumeDiagramBrushes;
        /// <summary>
        /// Adds six segments as percentages of SizeMb. For example, with size 1000, used 600,
        /// internet history 50, local history 30, reserved 20 and free 400, the results are Used
        /// 50, InternetHistory 5, LocalHistory 3, Reserved 2, Free 40 and Available 42. Available
        /// overlaps Free and Reserved and is paired with Used in DiagramItemsAvailableUsed. A
        /// second call on the same instance makes Dictionary.Add throw ArgumentException for the
        /// Used key.
        /// </summary>
        public void ActualizeDiagramItems()
        {
            AddDiagramItem(VolumeSpaceKind.Used, new LinearDiagramItemViewModel()
            {
                Brush = MainViewModel.VolumeDiagramBrushes[VolumeSpaceKind.Used],
                Percent = (UsedSpaceMb - InternetHistoryMb - LocalHistoryMb - ReservedSpaceMb) * 100.0 / SizeMb
            });
            AddDiagramItem(VolumeSpaceKind.InternetHistory, new LinearDiagramItemViewModel()
            {
                Brush = MainViewModel.VolumeDiagramBrushes[VolumeSpaceKind.InternetHistory],
                Percent = InternetHistoryMb * 100.0 / SizeMb
            });
            AddDiagramItem(VolumeSpaceKind.LocalHistory, new LinearDiagramItemViewModel()
            {
                Brush = MainViewModel.VolumeDiagramBrushes[VolumeSpaceKind.LocalHistory],
                Percent = LocalHistoryMb * 100.0 / SizeMb
            });
            AddDiagramItem(VolumeSpaceKind.Free, new LinearDiagramItemViewModel()
            {
                Brush = MainViewModel.VolumeDiagramBrushes[VolumeSpaceKind.Free],
                Percent = FreeSpaceMb * 100.0 / SizeMb
            });
            AddDiagramItem(VolumeSpaceKind.Reserved, new LinearDiagramItemViewModel()
            {
                Brush = MainViewModel.VolumeDiagramBrushes[VolumeSpaceKind.Reserved],
                Percent = ReservedSpaceMb * 100.0 / SizeMb
            });
            AddDiagramItem(VolumeSpaceKind.Available, new LinearDiagramItemViewModel()
            {
                Brush = MainViewModel.VolumeDiagramBrushes[VolumeSpaceKind.Available],
                Percent = (FreeSpaceMb + ReservedSpaceMb) * 100.0 / SizeMb
            });
        }

        /// <summary>
        /// The -1 sentinel marks a disabled threshold. The constructor and the conversion operator
        /// also use it for the byte value.
        /// </summary>
        public const int ThresholdSizeMbDisabled = -1;

        /// <summary>
        /// Starts at 0, which counts as enabled; only -1 means disabled.
        /// </summary>
        private double _ThresholdSizeMb = 0.0;

        public double ThresholdSizeMb { get { return _ThresholdSizeMb; } set { _ThresholdSizeMb = value; } }

        /// <summary>
        /// The getter reports 0 for any negative threshold, including the disabled sentinel. The
        /// setter treats zero or a negative percent as disabling and stores -1. Otherwise the
        /// percent is taken of free plus reserved space: with 8000 MB free and 2000 MB reserved, 25
        /// stores 2500 MB.
        /// </summary>
        public double ThresholdPercent
        {
            get
            {
                if (ThresholdSizeMb < 0)
                {
                    return 0.0;
                }
                else
                {
                    return (ThresholdSizeMb * 100.0) / (FreeSpaceMb + ReservedSpaceMb);
                }
            }
            set
            {
                if (value <= 0)
                {
                    ThresholdSizeMb = -1;
                    return;
                }
                ThresholdSizeMb = (value * (FreeSpaceMb + ReservedSpaceMb)) / 100.0;
            }
        }

        public int ThresholdPercentToFreeSpace
        {
            get
            {
                // Adding 0.5 before the int cast rounds to the nearest whole percent for
                // non-negative values; 2500 MB of 8000 MB free gives 31.25 + 0.5, which truncates
                // to 31.
                return (int)(((ThresholdSizeMb * 100.0) / FreeSpaceMb) + 0.5);
            }
        }

        public bool IsReservedSpaceThresholdDisabled
        {
            get
            {
                return ThresholdSizeMb == ThresholdSizeMbDisabled;
            }
        }

        public string DisplayThresholdSize
        {
            get
            {
                return StringUtils.MegabytesToString(ThresholdSizeMb, DisplayString.BytesShort, DisplayString.KilobytesShort, DisplayString.MegabytesShort, DisplayString.GigabytesShort, DisplayString.TerabytesShort);
            }
        }

        public string DisplayThresholdPercent
        {
            get
            {
                // Formats the raw double with no precision specifier, so fractional percentages
                // show all their digits.
                return string.Format("{0}%", ThresholdPercent);
            }
        }

        public string DisplayThresholdPercentToFreeSpace
        {
            get
            {
                return string.Format("{0}%", ThresholdPercentToFreeSpace);
            }
        }

        public Thickness VisualRecommendedMarkMargin { get; set; } = new Thickness(-100, 0, 10, 0);
        #endregion

        public string Label { get; set; } = string.Empty;

        public string Path { get; set; } = string.Empty;

        /// <summary>
        /// Reserved-space coefficients returned by RecommendedFreeSpaceCoef for HDD and SSD
        /// volumes.
        /// </summary>
        const double DefaultHddReservedSpaceTresholdCoef = 0.15;
        const double DefaultSsdReservedSpaceTresholdCoef = 0.20;

        public VolumeViewModel()
        {
            DisplayString = (DisplayString)(GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance(typeof(DisplayString)));
            MainViewModel = (MainViewModel)(GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance(typeof(MainViewModel)));
            DiagramItems = new Dictionary<VolumeSpaceKind, LinearDiagramItemViewModel>();
            // MainViewModel must expose VolumeDiagramBrushes by this point, because the value is
            // read during construction.
            MainVolumeDiagramBrushes = MainViewModel.VolumeDiagramBrushes;
        }

        public VolumeViewModel(Model.DAL.Volume volume)
        {
            DisplayString = (DisplayString)(GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance(typeof(DisplayString)));
            MainViewModel = (MainViewModel)(GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance(typeof(MainViewModel)));
            DiagramItems = new Dictionary<VolumeSpaceKind, LinearDiagramItemViewModel>();
            MainVolumeDiagramBrushes = MainViewModel.VolumeDiagramBrushes;
            // Each nullable byte count is converted to megabytes only when present; a null field
            // leaves that property at 0.
            if (volume.FreeSpace != null)
            {
                FreeSpaceMb = ((double)volume.FreeSpace) / ByteUtils.BytesInMegabyte;
            }
            if (volume.InternetHistory != null)
            {
                InternetHistoryMb = ((double)volume.InternetHistory) / ByteUtils.BytesInMegabyte;
            }
            if (volume.LocalHistory != null)
            {
                LocalHistoryMb = ((double)volume.LocalHistory) / ByteUtils.BytesInMegabyte;
            }
            if (volume.ReservedSpace != null)
            {
                ReservedSpaceMb = ((double)volume.ReservedSpace) / ByteUtils.BytesInMegabyte;
            }
            if (volume.TotalSpace != null)
            {
                SizeMb = ((double)volume.TotalSpace) / ByteUtils.BytesInMegabyte;
            }
            if (volume.UsedSpace != null)
            {
                UsedSpaceMb = ((double)volume.UsedSpace) / ByteUtils.BytesInMegabyte;
            }
            Label = volume.Label;
            Path = volume.MountPoint;
            Id = volume.Uuid;
            // Fixed, Removable and Remote map to their DriveType counterparts; any other
            // VolumeType becomes Unknown.
            Type =
                  volume.Type == VolumeType.Fixed ? System.IO.DriveType.Fixed
                : volume.Type == VolumeType.Removable ? System.IO.DriveType.Removable
                : volume.Type == VolumeType.Remote ? System.IO.DriveType.Network
                : System.IO.DriveType.Unknown;
            IsSystem = (volume.System != null) ? (bool)volume.System : false;
            IsSsd = (volume.Ssd != null) ? (bool)volume.Ssd : false;
            // A null threshold or the -1 byte sentinel both disable the threshold; any other byte
            // value is converted to megabytes.
            if (volume.ThresholdSize != null && volume.ThresholdSize != ThresholdSizeMbDisabled)
            {
                ThresholdSizeMb = ((double)volume.ThresholdSize) / ByteUtils.BytesInMegabyte;
            }
            else
            {
                ThresholdSizeMb = ThresholdSizeMbDisabled;
            }
        }

        /// <summary>
        /// Every size except the threshold is truncated to whole megabytes before being scaled back
        /// to bytes, so 1.7 MB comes back as exactly one megabyte's worth of bytes. The threshold
        /// is multiplied first and keeps its fraction. ThresholdPart divides the threshold bytes by
        /// SizeMb and truncates the result.
        /// </summary>
        public static explicit operator Model.DAL.Volume(VolumeViewModel volumeViewModel)
        {
            Model.DAL.Volume volume = new Model.DAL.Volume();
            volume.FreeSpace = ((long)volumeViewModel.FreeSpaceMb) * ByteUtils.BytesInMegabyte;
            volume.InternetHistory = ((long)volumeViewModel.InternetHistoryMb) * ByteUtils.BytesInMegabyte;
            volume.Label = volumeViewModel.Label;
            volume.LocalHistory = ((long)volumeViewModel.LocalHistoryMb) * ByteUtils.BytesInMegabyte;
            volume.MountPoint = volumeViewModel.Path;
            volume.ReservedSpace = ((long)volumeViewModel.ReservedSpaceMb) * ByteUtils.BytesInMegabyte;
            if (volumeViewModel.ThresholdSizeMb != ThresholdSizeMbDisabled)
            {
                volume.ThresholdSize = (long)(volumeViewModel.ThresholdSizeMb * ByteUtils.BytesInMegabyte);
            }
            else
            {
                volume.ThresholdSize = -1;
            }
            volume.ThresholdPart = (long)(volume.ThresholdSize / volumeViewModel.SizeMb);
            volume.TotalSpace = ((long)volumeViewModel.SizeMb) * ByteUtils.BytesInMegabyte;
            // The reverse mapping sends Unknown and every other DriveType to VolumeType.Undefined.
            volume.Type =
                  volumeViewModel.Type == System.IO.DriveType.Fixed ? VolumeType.Fixed
                : volumeViewModel.Type == System.IO.DriveType.Removable ? VolumeType.Removable
                : volumeViewModel.Type == System.IO.DriveType.Network ? VolumeType.Remote
                : VolumeType.Undefined;
            volume.System = volumeViewModel.IsSystem;
            volume.Ssd = volumeViewModel.IsSsd;
            volume.UsedSpace = ((long)volumeViewModel.UsedSpaceMb) * ByteUtils.BytesInMegabyte;
            volume.Uuid = volumeViewModel.Id;
            return volume;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if the kind is already present. Both list
        /// properties are then re-announced so that bound diagrams rebuild from the updated
        /// dictionary.
        /// </summary>
        public void AddDiagramItem(VolumeSpaceKind spaceKind, LinearDiagramItemViewModel diagramItem)
        {
            DiagramItems.Add(spaceKind, diagramItem);
            RaisePropertyChanged("DiagramItemsAll");
            RaisePropertyChanged("DiagramItemsAvailableUsed");
        }
    }
}
