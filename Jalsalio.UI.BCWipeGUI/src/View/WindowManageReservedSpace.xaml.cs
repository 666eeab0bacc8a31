/*
 * A dialog for one volume's reserved-space threshold, set as a percent with a slider. The
 * constructor binds the volume and pulls shared DisplayString and MainViewModel instances from the
 * MvvmLight container. ActualizeSliderRelatedProperties caps the percent at the volume's available
 * space and refreshes the percent and size labels. OK rounds the slider value, saves it through
 * MainViewModel and raises change notices so bound views refresh.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.BCWipeGUI.ViewModel.Volume;
using Jalsalio.UI.Utils;

namespace Jalsalio.UI.BCWipeGUI.View
{
    /// <summary>
    /// Interaction logic for WindowManageReservedSpace.xaml
    /// </summary>
    public partial class WindowManageReservedSpace : Window
    {
        /// <summary>
        /// Supplies the short unit names used for size labels and the help error text.
        /// </summary>
        public DisplayString DisplayString { get; set; }
        public MainViewModel MainViewModel { get; set; }

        /// <summary>
        /// Backing field; write through ThresholdPercent so the labels stay in step.
        /// </summary>
        double _thresholdPercent;
        private VolumeViewModel ViewModel => DataContext as VolumeViewModel;
        /// <summary>
        /// Setting this refreshes and clamps the labels, and may call back into itself once when
        /// the value is capped.
        /// </summary>
        public double ThresholdPercent
        {
            get
            {
                return this._thresholdPercent;
            }
            set
            {
                this._thresholdPercent = value;
                ActualizeSliderRelatedProperties(this._thresholdPercent);
            }
        }
        /// <summary>
        /// Fixed indices, 2 for used space and 1 for free.
        /// </summary>
        public int VolumeDiagramBrushIndexUsed { get { return 2; } }
        public int VolumeDiagramBrushIndexFree { get { return 1; } }

        public WindowManageReservedSpace(VolumeViewModel volume)
        {
            this.DataContext = volume;
            DisplayString = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<DisplayString>();
            MainViewModel = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<MainViewModel>();
            // Hooked before InitializeComponent so the slider is synced with the view model after
            // first render.
            ContentRendered += WindowManageReservedSpace_ContentRendered;
            InitializeComponent();
            // The guard keeps a null volume from reaching the ViewModel reads below.
            if (volume != null)
            {
                ThresholdPercent = ViewModel.ThresholdPercent;
            }
        }

        private void WindowManageReservedSpace_ContentRendered(object sender, EventArgs e)
        {
            SliderReservedSpace.Value = ViewModel.ThresholdPercent;
            ActualizeSliderRelatedProperties(ViewModel.ThresholdPercent);
        }

        private void ActualizeSliderRelatedProperties(double newValue)
        {
            // Values above the available percent are capped: setting ThresholdPercent re-enters
            // with the capped value, which takes the else branch.
            if (newValue > ViewModel.AvailableSpacePercent)
            {
                ThresholdPercent = ViewModel.AvailableSpacePercent;
                TextBlockThresholdSizeMb.Text = StringUtils.MegabytesToString(ViewModel.FreeSpaceMb, DisplayString.BytesShort, DisplayString.KilobytesShort, DisplayString.MegabytesShort, DisplayString.GigabytesShort, DisplayString.TerabytesShort) ?? "";
                SliderReservedSpace.Value = ViewModel.AvailableSpacePercent;

            }
            else
            {
                // Ensures both text blocks exist before the writes below.
                if (TextBlockReservedSpacePercent == null) TextBlockReservedSpacePercent = new TextBlock();
                if (TextBlockThresholdSizeMb == null) TextBlockThresholdSizeMb = new TextBlock();
            }

            TextBlockReservedSpacePercent.Text = $"{ThresholdPercent}%";
            // The size label ends as ThresholdPercent of SizeMb, e.g. 25 on a 200000 MB volume
            // gives 50000 MB to format.
            TextBlockThresholdSizeMb.Text = StringUtils.MegabytesToString(ThresholdPercent * ViewModel.SizeMb / 100, DisplayString.BytesShort, DisplayString.KilobytesShort, DisplayString.MegabytesShort, DisplayString.GigabytesShort, DisplayString.TerabytesShort) ?? "";
        }

        private void SliderReservedSpace_MouseUp(object sender, MouseButtonEventArgs e)
        {

        }

        private void ButtonHelp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the reserved-space topic of the BCWipe help file.
                HelpUtils.ShowHtmlHelp(HelpUtils.HelpFile.BCWipe, HelpUtils.HelpTopic.ReservedSpace);
            }
            catch (FileNotFoundException)
            {
                // A missing help file is reported in a message box.
                MessageBox.Show(DisplayString.ErrorHelpFileNotFound, MessageBoxImage.Hand, false, "", null, null);
            }
        }

        private void ButtonDisable_Click(object sender, RoutedEventArgs e)
        {
            // Zeroes the reserved percent and moves the slider and labels to 0.
            ViewModel.ReservedSpacePercent = 0;
            SliderReservedSpace.Value = ViewModel.ReservedSpacePercent;
            ThresholdPercent = 0;

            ActualizeSliderRelatedProperties(ThresholdPercent);
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            // Adds 0.5 before truncating, so 24.6 stores 25 and 24.4 stores 24.
            ViewModel.ThresholdPercent = (int)(SliderReservedSpace.Value + 0.5); //Rounding
            try
            {
                MainViewModel.SaveReservedSpace(ViewModel);
                MainViewModel.UpdateVolumeReservedSpaceThresholdSize(ViewModel);
                // Blocks the UI thread for half a second before the window closes.
                Thread.Sleep(500);
            }
            finally
            {
                // Runs even if saving throws, so bound views still refresh; the exception then
                // skips Close.
                ViewModel.RaisePropertyChanged("ThresholdPercent");
                ViewModel.RaisePropertyChanged("ThresholdSizeMb");
                ViewModel.RaisePropertyChanged("DisplayThresholdPercent");
                ViewModel.RaisePropertyChanged("DisplayThresholdSize");
            }
            Close();
        }

        private void Grid_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            // Marks the event handled so the default tooltip never shows, even with no diagram
            // child.
            e.Handled = true;
            foreach (var c in (sender as Grid).Children)
            {
                if (c is UserControls.LinearDiagram ld)
                {
                    // Builds a tooltip at the mouse from the first LinearDiagram child's tooltip
                    // content.
                    var t = new ToolTip
                    {
                        StaysOpen = false,
                        Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse,
                        HorizontalOffset = -1,
                        VerticalOffset = -18,
                        Content = ld.ToolTip
                    };
                    // Closes the tooltip once the mouse leaves it.
                    t.MouseLeave += (s, ev) => (s as ToolTip).IsOpen = false;

                    t.IsOpen = true;
                    return;
                }
            }
        }
    }

}
