/*
 * Drives a slider that chooses what share of a volume's free plus reserved space stays free, with
 * the rest shown as reserved, reading all sizes from a VolumeViewModel taken from the DataContext.
 * Mouse, drag and key handlers snap the slider to its maximum while available space is too low, to
 * the minimum when it falls below it, or to the recommended mark when released next to it. Each
 * snap writes the view model, raises its change notification, moves the slider and then recomputes
 * the free and reserved labels. Size changes reposition the recommended mark, whose margin is
 * computed from the slider's rendered width.
 */
#region Using directives

using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.BCWipeGUI.ViewModel.Volume;
using Jalsalio.UI.Utils;

#endregion

namespace Jalsalio.UI.BCWipeGUI.View.Controls
{
    /// <summary>
    /// Interaction logic for ControlReservedSpace.xaml
    /// </summary>
    public partial class ControlReservedSpace : UserControl
    {
        /// <summary>
        /// Cached copy of the last value returned by the ThresholdPercent getter; the setter does
        /// not write it.
        /// </summary>
        public double _thresholdPercent;

        /// <summary>
        /// Lets OnRender fill the recommended-space warning only on the first render; it is cleared
        /// even when no VolumeViewModel is present yet, and then the warning is not filled on later
        /// renders.
        /// </summary>
        private bool _isInit = true;

        #region Dependency properties

        public static readonly DependencyProperty ThresholdPercentProperty = DependencyProperty.Register(
            "ThresholdPercent",
            typeof(double),
            typeof(ControlReservedSpace),
            new FrameworkPropertyMetadata(null));

        #endregion

        #region Public properties

        /// <summary>
        /// Both accessors refresh the labels, and the getter also moves the slider to the
        /// dependency property's value, so reading this property changes the UI.
        /// </summary>
        public double ThresholdPercent
        {
            get
            {
                // update slider with latest property data
                SliderFreeSpace.Value = (double)GetValue(ThresholdPercentProperty);
                ActualizeSliderRelatedProperties(SliderFreeSpace.Value);
                _thresholdPercent = SliderFreeSpace.Value;
                return _thresholdPercent;
            }
            // The slider is set first and the dependency property then stores the slider's value,
            // so the stored number is the one the slider kept after clamping to its range, for
            // example 100 rather than 150 when Maximum is 100.
            set
            {
                SliderFreeSpace.Value = value;
                // update dependency property with latest slider data
                SetValue(ThresholdPercentProperty, SliderFreeSpace.Value);
                ActualizeSliderRelatedProperties(SliderFreeSpace.Value);
            }
        }

        public DisplayString DisplayString { get; set; }

        /// <summary>
        /// Null when the DataContext is not a VolumeViewModel; only OnRender checks for this, and
        /// the other handlers need the view model to be in place.
        /// </summary>
        public VolumeViewModel ViewModel => DataContext as VolumeViewModel;

        [SuppressMessage("ReSharper", "UnusedMember.Global")]
        public bool IsEnabledDerived
        {
            get
            {
                return IsEnabled;
            }
            // Besides enabling or disabling the control, dims the main grid to half opacity while
            // it is disabled.
            set
            {
                IsEnabled = value;
                GridMain.Opacity = IsEnabled ? 1 : 0.5;
            }
        }

        #endregion

        #region Constructors

        public ControlReservedSpace()
        {
            // Resolved before InitializeComponent, while TextBlockUsed can only be filled after
            // it, once the named elements exist.
            DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();

            InitializeComponent();

            TextBlockUsed.Text = DisplayString.Used;

            IsVisibleChanged += ControlReservedSpace_IsVisibleChanged;
            // The recommended mark's margin depends on the slider's ActualWidth, so it is
            // recomputed on each resize.
            SizeChanged += ControlReservedSpace_SizeChanged;
        }
        #endregion
        
        #region Event handlers

        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            if (_isInit)
            {
                if (ViewModel != null)
                {
                    // Coefficient 0.155 gives (int)15.5 = 15, the number put into the warning
                    // format.
                    TextBlockRecommendedWarning.Text = string.Format(DisplayString.WarningReservedSpaceTooLowFreeSpace, (int)(ViewModel.RecommendedFreeSpaceCoef * 100));                   
                }
                _isInit = false;
            }
        }

        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        private void ControlReservedSpace_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        private void ControlReservedSpace_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ActualizeVisualViewModelParams();
        }

        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        private void SliderFreeSpace_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Only reacts when the pointer is over the slider and the left button is not held, so
            // changes made during a drag are left to DragCompleted.
            if (SliderFreeSpace.IsMouseOver && System.Windows.Input.Mouse.LeftButton != System.Windows.Input.MouseButtonState.Pressed)
            {
                // The check against 100 skips snapping when the slider already sits at 100.
                if (ViewModel.IsAvailableSpaceTooLow && SliderFreeSpace.Value != 100)
                {
                    SetMaximumThresholdSizeMb();
                }
            }
            ActualizeSliderRelatedProperties(SliderFreeSpace.Value);
        }

        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        private void SliderFreeSpace_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            // Disable tooltip in case it is on top of the mark
            var mousePos = System.Windows.Input.Mouse.GetPosition(RectangleRecommendedMark);
            // The tooltip is cancelled whenever the pointer is more than 10 units from the mark's
            // top-left corner on either axis, so it opens only near the mark.
            if (Math.Abs(mousePos.Y) > 10 || Math.Abs(mousePos.X) > 10)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// At exactly the minimum a Right step is still allowed, because only Left could take the
        /// value below the minimum.
        /// </summary>
        private void SliderFreeSpace_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Arrow keys are allowed, but they snap to the maximum when space is too low, or to
            // the minimum when the value is below it (or at it, for Left). Handling the event stops the slider's
            // own step in those cases.
            if (e.Key == System.Windows.Input.Key.Left || e.Key == System.Windows.Input.Key.Right)
            {
                if (ViewModel.IsAvailableSpaceTooLow)
                {
                    SetMaximumThresholdSizeMb();
                    e.Handled = true;
                }
                else if (SliderFreeSpace.Value < ViewModel.MinFreeSpaceFromAvailablePercent
                    || (e.Key == System.Windows.Input.Key.Left && SliderFreeSpace.Value <= ViewModel.MinFreeSpaceFromAvailablePercent))
                {
                    SetMinimumThresholdSizeMb();
                    e.Handled = true;
                }
            }
            else if (e.Key != System.Windows.Input.Key.Tab)
            {
                // Home, End, Page Up, Page Down and the other keys are swallowed so only the
                // arrows move the slider, while Tab still moves focus.
                e.Handled = true;
            }
        }

        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        private void SliderFreeSpace_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (ViewModel.IsAvailableSpaceTooLow)
            {
                SetMaximumThresholdSizeMb();
            }
            else
            {
#pragma warning disable S2583, S3776
                // Trick: to display the change of the min size due to binding realign with delay
                System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    // BeginInvoke runs this after the current input handling, and the 200 ms wait
                    // comes before the minimum check, so the check reads the view model after the
                    // mouse-up has been applied.
                    System.Threading.Thread.Sleep(200);
                    if (ViewModel.IsThresholdLowerThanMinFreeSpace)
                    {
                        SetMinimumThresholdSizeMb();
                    }
                }));
#pragma warning restore S2583, S3776
            }
        }

        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        [SuppressMessage("ReSharper", "UnusedParameter.Global")]
        private void SliderFreeSpace_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            if (ViewModel.IsAvailableSpaceTooLow)
            {
                if (SliderFreeSpace.Value != 100)
                {
                    SetMaximumThresholdSizeMb();
                }
            }
            else
            {
                // The position is relative to the mark's top-left corner, using the same 10-unit
                // square as the tooltip test.
                var mousePos = System.Windows.Input.Mouse.GetPosition(RectangleRecommendedMark);
                // Disable snapping in case it is on top of the mark, if not...
                if (Math.Abs(mousePos.Y) <= 10 && Math.Abs(mousePos.X) <= 10)
                {
                    SetRecommendedThresholdSizeMb();
                }
                else
                {
                    // Going through the property setter stores the dropped value in the dependency
                    // property and refreshes the labels before the minimum check below.
                    ThresholdPercent = SliderFreeSpace.Value;
                    // This path compares against MinFreeSpacePercent, while the keyboard handler
                    // and SetMinimumThresholdSizeMb use MinFreeSpaceFromAvailablePercent.
                    if (SliderFreeSpace.Value < ViewModel.MinFreeSpacePercent)
                    {
                        SetMinimumThresholdSizeMb();
                    }
                }
            }
        }

        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        private void ButtonUsed_Click(object sender, RoutedEventArgs e)
        {
            SetMinimumThresholdSizeMb();
        }

        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        private void ButtonRecommendedMark_Click(object sender, RoutedEventArgs e)
        {
            // Falls back to the minimum when the recommended size is not above it, so this button
            // never sets a threshold below the minimum.
            if (ViewModel.RecommendedFreeSpaceMb > ViewModel.MinFreeSpaceMb)
            {
                SetRecommendedThresholdSizeMb();
            }
            else
            {
                SetMinimumThresholdSizeMb();
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The slider percent is of free plus reserved space, while the shown percent is of the
        /// whole volume; with 400 MB free, 100 MB reserved, 1000 MB size and the slider at 50,
        /// spacePercent is 50 * 500 / 1000 + 0.05 = 25.05, spaceMb is 250.5, reserved is 249.5, and
        /// the label shows 25.
        /// </summary>
        private void ActualizeSliderRelatedProperties(double freeThresholdPercent)
        {
            var spacePercent = (freeThresholdPercent * (ViewModel.FreeSpaceMb + ViewModel.ReservedSpaceMb) / ViewModel.SizeMb) + 0.05;
            var spaceMb = spacePercent * ViewModel.SizeMb / 100;
            // At 0 and 100 the endpoints are pinned exactly, so the free label shows 0 or all 500
            // MB with no 0.05 offset, and the reserved label shows the rest.
            if (freeThresholdPercent <= 0)
            {
                spaceMb = 0;
            }
            else if (freeThresholdPercent >= 100)
            {
                spaceMb = ViewModel.FreeSpaceMb + ViewModel.ReservedSpaceMb;
            }
            
            var reservedSpaceMb = ViewModel.FreeSpaceMb + ViewModel.ReservedSpaceMb - spaceMb;
            if (freeThresholdPercent <= 0)
            {
                reservedSpaceMb = ViewModel.FreeSpaceMb + ViewModel.ReservedSpaceMb;
            }
            else if (freeThresholdPercent >= 100)
            {
                reservedSpaceMb = 0;
            }

            // The cast truncates, so 25.05 and 25.99 both show as 25.
            TextBlockFreePercent.Text = $"{(int)spacePercent}";
            TextBlockFree.Text = StringUtils.MegabytesToString(
                spaceMb,
                DisplayString.BytesShort,
                DisplayString.KilobytesShort,
                DisplayString.MegabytesShort,
                DisplayString.GigabytesShort,
                DisplayString.TerabytesShort) ?? "";

            TextBlockReserved.Text = StringUtils.MegabytesToString(
                reservedSpaceMb,
                DisplayString.BytesShort,
                DisplayString.KilobytesShort,
                DisplayString.MegabytesShort,
                DisplayString.GigabytesShort,
                DisplayString.TerabytesShort) ?? "";
        }

        /// <summary>
        /// The init parameter is not read in this method.
        /// </summary>
        public void ActualizeVisualViewModelParams(bool init = false)
        {
            const double warningLabelWidth = 5;
            const double arrowWidth = 5;

            var marginOffset = 0d;
            // The product is not negative when the recommended size, SizeMb * coefficient, fits
            // within free plus reserved space, given a non-negative width.
            if (SliderFreeSpace.ActualWidth * (1 - ViewModel.SizeMb * ViewModel.RecommendedFreeSpaceCoef / (ViewModel.FreeSpaceMb + ViewModel.ReservedSpaceMb)) >= 0
            && !ViewModel.IsAvailableSpaceTooLow)
            {
                // With width 315, coefficient 0.2, size 1000 MB and 500 MB available, the offset
                // is 5 + 0.205 * 1000 * 300 / 500 = 128.
                marginOffset = warningLabelWidth + (ViewModel.RecommendedFreeSpaceCoef + 0.005) * ViewModel.SizeMb * (SliderFreeSpace.ActualWidth - 15)
                    / (ViewModel.FreeSpaceMb + ViewModel.ReservedSpaceMb);
            }
            else
            {
                // When the recommended size does not fit, or space is too low, the mark is placed
                // at the right end, arrowWidth short of the slider's edge.
                marginOffset = SliderFreeSpace.ActualWidth - arrowWidth;
            }

            ViewModel.VisualRecommendedMarkMargin = new Thickness(marginOffset, 0, 0, 0);
            // Raised explicitly after the assignment so the binding on the mark's margin picks up
            // the new Thickness.
            ViewModel.RaisePropertyChanged("VisualRecommendedMarkMargin");
        }

        public void SetRecommendedThresholdSizeMb()
        {
            // With coefficient 0.2 and size 1000 MB the threshold becomes 203 MB; the slider then
            // takes the percent the view model reports after this change.
            ViewModel.ThresholdSizeMb = (ViewModel.RecommendedFreeSpaceCoef + 0.003) * ViewModel.SizeMb;
            ViewModel.RaisePropertyChanged("ThresholdSizeMb");
            SliderFreeSpace.Value = ViewModel.ThresholdPercent;
            ActualizeSliderRelatedProperties(SliderFreeSpace.Value);
        }

        /// <summary>
        /// Both the view model and the slider get the slider's Maximum, so the two stay equal after
        /// a snap.
        /// </summary>
        public void SetMaximumThresholdSizeMb()
        {
            ViewModel.ThresholdPercent = SliderFreeSpace.Maximum;
            ViewModel.RaisePropertyChanged("ThresholdPercent");
            SliderFreeSpace.Value = SliderFreeSpace.Maximum;
            ActualizeSliderRelatedProperties(SliderFreeSpace.Value);
        }

        /// <summary>
        /// The minimum comes from MinFreeSpaceFromAvailablePercent, and the slider is set from the
        /// view model value just written.
        /// </summary>
        public void SetMinimumThresholdSizeMb()
        {
            ViewModel.ThresholdPercent = ViewModel.MinFreeSpaceFromAvailablePercent;
            ViewModel.RaisePropertyChanged("ThresholdPercent");
            SliderFreeSpace.Value = ViewModel.ThresholdPercent;
            ActualizeSliderRelatedProperties(SliderFreeSpace.Value);
        }

        /// <summary>
        /// Swallows every key but Tab, so Space or Enter cannot trigger the button while focus can
        /// still move on.
        /// </summary>
        private void ButtonUsed_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key != System.Windows.Input.Key.Tab)
            {
                e.Handled = true;
            }
        }

        #endregion
    }
}
