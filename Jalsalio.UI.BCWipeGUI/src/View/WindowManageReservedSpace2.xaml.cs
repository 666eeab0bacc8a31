/*
 * A WPF dialog that edits one volume's reserved-space threshold. The VolumeViewModel passed in
 * becomes the DataContext, and the shared DisplayString and MainViewModel come from SimpleIoc.
 * When the ControlReservedSpace loads, its ThresholdPercent is bound two-way to the view model,
 * and the checkbox switches the control on or off. OK checks the management restriction, stores -1
 * when the reservation is disabled, saves through MainViewModel, raises change notifications and
 * closes.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipeGUI.View.Controls;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.BCWipeGUI.ViewModel.Volume;

namespace Jalsalio.UI.BCWipeGUI.View
{
    /// <summary>
    /// Interaction logic for WindowManageReservedSpace2.xaml
    /// </summary>
    public partial class WindowManageReservedSpace2
    {
        private double _thresholdPercent;
        public DisplayString DisplayString { get; set; }
        public MainViewModel MainViewModel { get; set; }
        /// <summary>
        /// Null when DataContext is not a VolumeViewModel, as when the window is built with a null
        /// volume.
        /// </summary>
        public VolumeViewModel ViewModel => DataContext as VolumeViewModel;

        public double ThresholdPercent
        {
            get { return _thresholdPercent; }
            set
            {
                _thresholdPercent = value;
                ActualizeSliderRelatedProperties(_thresholdPercent);
            }
        }

        public WindowManageReservedSpace2(VolumeViewModel volume)
        {
            // DataContext and both services are set before InitializeComponent, so bindings
            // created from the XAML can resolve against them.
            DataContext = volume;
            DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();
            MainViewModel = SimpleIoc.Default.GetInstance<MainViewModel>();
            ContentRendered += WindowManageReservedSpace2_ContentRendered;
            InitializeComponent();
            if (volume != null)
                ThresholdPercent = ViewModel.ThresholdPercent;
        }

        /// <summary>
        /// After first render, the control's enabled state is made to match the checkbox; an
        /// undetermined (null) checkbox counts as enabled.
        /// </summary>
        void WindowManageReservedSpace2_ContentRendered(object sender, EventArgs e)
        {
            ActualizeSliderRelatedProperties(ViewModel.ThresholdPercent);
            // control property update
            ControlReservedSpace.IsEnabledDerived = CheckBoxEnableReservedSpace.IsChecked ?? true;
        }

        private void ActualizeSliderRelatedProperties(double newValue)
        {
        }

        /// <summary>
        /// Escape closes without saving.
        /// </summary>
        private void TheWindowManageReservedSpace_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                Close();
        }

        private void ButtonReservedSpaceReadMore_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                HelpUtils.ShowHtmlHelp(HelpUtils.HelpFile.BCWipe, HelpUtils.HelpTopic.ReservedSpace);
            }
            catch (System.IO.FileNotFoundException)
            {
                // A missing help file produces an error box instead of an exception.
                MessageBox.Show(DisplayString.ErrorHelpFileNotFound, MessageBoxImage.Error);
            }
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            Boolean restrictLocalMwManualStart;

            // check if in restriction
            if (MainViewModel.IsJcmManagedAndRegistryKeyExisting)
            {
                MainViewModel.ReadRegistryJcmFlags();
                restrictLocalMwManualStart = MainViewModel.IsClientManualRunPrevented;
                if (restrictLocalMwManualStart)
                {
                    MessageBox.Show(DisplayString.ErrorLocalUserWipingPreventedJcm, MessageBoxImage.Error);
                    return;
                }
            }

            // check if reservation should be changed
            if (!CheckBoxEnableReservedSpace.IsChecked.Value)
            {
                // remove the threshold setting
                ViewModel.ThresholdPercent = -1;
            }

            // save changes
            try
            {
                MainViewModel.SaveReservedSpace(ViewModel);
                MainViewModel.UpdateVolumeReservedSpaceThresholdSize(ViewModel);
                MainViewModel.UpdateViewModelsVolume();
                System.Threading.Thread.Sleep(500);   // delay update because of the communication with the local MW (updating client)
            }
            finally
            {
                ViewModel.RaisePropertyChanged(nameof(ViewModel.ThresholdPercent));
                ViewModel.RaisePropertyChanged(nameof(ViewModel.ThresholdSizeMb));
                ViewModel.RaisePropertyChanged(nameof(ViewModel.DisplayThresholdPercent));
                ViewModel.RaisePropertyChanged(nameof(ViewModel.DisplayThresholdSize));
                Close();
            }
        }

        private void ControlReservedSpace_Loaded(object sender, RoutedEventArgs e)
        {
            // The binding keeps the control and ViewModel.ThresholdPercent in step, and the
            // assignment below pushes the current value at once.
            var controlReservedSpace = sender as ControlReservedSpace;
            (sender as ControlReservedSpace).SetBinding(ControlReservedSpace.ThresholdPercentProperty, new Binding
            {
                Source = ViewModel,
                Path = new PropertyPath(nameof(ViewModel.ThresholdPercent)),
                Mode = BindingMode.TwoWay
            });
            controlReservedSpace.ThresholdPercent = ViewModel.ThresholdPercent;

            // check correct checkbox setting
            if (ViewModel.ThresholdSizeMb != -1)
                CheckBoxEnableReservedSpace.IsChecked = true;
        }

        private void CheckBoxEnableReservedSpace_Unchecked(object sender, RoutedEventArgs e)
        {
            // Acts only while the checkbox has keyboard focus, so changes made while it lacks
            // focus do nothing here.
            if (CheckBoxEnableReservedSpace.IsKeyboardFocused)
            {
                ControlReservedSpace.IsEnabledDerived = false;
            }
        }

        private void CheckBoxEnableReservedSpace_Checked(object sender, RoutedEventArgs e)
        {
            if (CheckBoxEnableReservedSpace.IsKeyboardFocused)
            {
                // Starting size: maximum if space is too low or the threshold is under the minimum
                // free space; otherwise recommended if it exceeds the minimum (e.g. 2048 MB
                // against 1024 MB); otherwise minimum.
                if (ViewModel.IsAvailableSpaceTooLow || ViewModel.IsThresholdLowerThanMinFreeSpace)
                {
                    ControlReservedSpace.SetMaximumThresholdSizeMb();
                }
                else if (ViewModel.RecommendedFreeSpaceMb > ViewModel.MinFreeSpaceMb)
                {
                    ControlReservedSpace.SetRecommendedThresholdSizeMb();
                }
                else
                {
                    ControlReservedSpace.SetMinimumThresholdSizeMb();
                }
                ControlReservedSpace.IsEnabledDerived = true;

                // Re-raised so warning bindings reflect the newly chosen size.
                ViewModel.RaisePropertyChanged(nameof(ViewModel.IsThresholdLowerThanMinFreeSpace));
                ViewModel.RaisePropertyChanged(nameof(ViewModel.IsAvailableSpaceTooLow));
                ViewModel.RaisePropertyChanged(nameof(ViewModel.IsReservedSpaceNotRecommended));
            }
        }
    }
}
