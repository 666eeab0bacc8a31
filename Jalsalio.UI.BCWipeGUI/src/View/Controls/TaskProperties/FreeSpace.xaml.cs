/*
 * A WPF user control that edits the free-space wiping part of a task. A toggle switch turns the
 * section on or off, and a data grid lists volumes with a checkbox per row. All state lives in the
 * VolumeElementsTaskViewModel taken from DataContext: the control writes its IsTurnedOn flag and
 * each row's IsCheckedOnly, then raises property-changed notifications so bindings and time
 * estimates refresh. The first render sets localized headers and syncs the switch and expander
 * from the model. Validate rejects an enabled section with no volume checked, and the button or a
 * double-click opens a reserved-space dialog for the selected volume.
 */
using Jalsalio.UI.BCWipeGUI.Model;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.BCWipeGUI.ViewModel.Task;
using Jalsalio.UI.BCWipeGUI.ViewModel.Volume;
using Jalsalio.UI.UserControls;
using Jalsalio.UI.UserControls.ViewModel;
using Jalsalio.UI.Windows;
using MahApps.Metro.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using CheckBox = System.Windows.Controls.CheckBox;

namespace Jalsalio.UI.BCWipeGUI.View.Controls.TaskProperties
{
    /// <summary>
    /// FreeSpace
    /// </summary>
    public partial class FreeSpace : UserControl, ICheckableControl, IValidated
    {
        /// <summary>
        /// Resolved from the SimpleIoc container in the constructor; supplies the localized column
        /// headers and message texts.
        /// </summary>
        public DisplayString DisplayString { get; set; }
        /// <summary>
        /// When true, rows whose view model is not yet initialized start unchecked in
        /// CheckBoxChecked_Loaded instead of copying IsCheckedOnly.
        /// </summary>
        public bool IsCreation { get; set; } = false;

        /// <summary>
        /// Proxies the view model's IsTurnedOn: reads false and ignores writes while DataContext is
        /// not a VolumeElementsTaskViewModel.
        /// </summary>
        public bool IsChecked {
            get {
                return ViewModel != null && ViewModel.IsTurnedOn;
            }
            set {
                if (ViewModel != null) {
                    ViewModel.IsTurnedOn = value;
                    // Raised explicitly after the direct assignment so elements bound to
                    // IsTurnedOn reread it.
                    ViewModel.RaisePropertyChanged(nameof(ViewModel.IsTurnedOn));
                }
            }
        }
        /// <summary>
        /// Null for any other DataContext type; OnRender, Validate and most handlers dereference it
        /// without a check.
        /// </summary>
        VolumeElementsTaskViewModel ViewModel { get { return DataContext as VolumeElementsTaskViewModel; } }
        MainViewModel MainViewModel { get; set; }

        /// <summary>
        /// Both services are resolved before InitializeComponent, so they are set before any
        /// handler raised while the XAML loads.
        /// </summary>
        public FreeSpace() {
            DisplayString = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<DisplayString>();
            MainViewModel = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<MainViewModel>();
            InitializeComponent();
        }

        // Fix for translating content
        private bool _isInit = true;
        /// <summary>
        /// Runs on each render pass; the _isInit block runs only on the first.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext) {
            base.OnRender(drawingContext);
            if (_isInit) {
                ViewModel.ActualizeCheckedElementsSubelements();

                // "Volume", "Capacity", "FreeSpace", "ReservedSpace"
                DataGridVolumes.Columns[0].Header = DisplayString.Volume;
                // Indexes 0 to 3 follow the grid's column order, so reordering columns in the XAML
                // means changing these indexes.
                DataGridVolumes.Columns[1].Header = DisplayString.Capacity;
                DataGridVolumes.Columns[2].Header = DisplayString.FreeSpace;
                DataGridVolumes.Columns[3].Header = DisplayString.ReservedSpace;

                ToggleSwitchEnabled.IsOn = ViewModel.IsTurnedOn;
                // The expander opens only when the section is on.
                ExpanderContent.IsExpanded = ToggleSwitchEnabled.IsOn;

                _isInit = false;
            }

            // Every render re-evaluates the enabled controls, resets the filter to all volumes and
            // notifies VolumesView.
            ActualizeControls();
            ViewModel.FilterVolumesViewAll();
            ViewModel.RaisePropertyChanged(nameof(ViewModel.VolumesView));
        }

        void ToggleControlTurnedOn() {
            // Sets the view model's flag to the switch's state through IsChecked, which is a no-op
            // while DataContext is not a VolumeElementsTaskViewModel.
            IsChecked = ToggleSwitchEnabled.IsOn;
            ActualizeControls();
        }

        private void ActualizeControls() {
            // The null checks let this run even when the named elements do not exist yet.
            if (CheckBoxHideMapped != null) {
                CheckBoxHideMapped.IsEnabled = IsChecked;
            }
            if (ButtonManageReservedSpace != null) {
                // Needs both the section on and a selected row; for example, on with no selection
                // leaves the button disabled.
                ButtonManageReservedSpace.IsEnabled = IsChecked && DataGridVolumes.SelectedItem != null;
            }
        }

        /// <summary>
        /// A disabled section is always valid; silent suppresses only the message box, not the
        /// false result.
        /// </summary>
        public bool Validate(bool silent = false) {
            if (IsChecked) {
                // Only the top-level elements' IsCheckedOnly flags count.
                var isAnyVolumeChecked = ViewModel.RecordsTreeViewModel.Elements.Any(volumeVM => volumeVM.IsCheckedOnly);
                if (!isAnyVolumeChecked) {
                    if (!silent) {
                        MessageBox.Show(
                            String.Format(DisplayString.ErrorNoDisksSelectedInCommand, DisplayString.WipeFreeSpace),
                            DisplayString.NotLocalize_BCWipe,
                            MessageBoxImage.Hand
                        );
                    }
                    return false;
                }
            }

            return true;
        }

        private void ToggleSwitchEnabled_Click(object sender, RoutedEventArgs e) {
            ToggleControlTurnedOn();
        }

        /// <summary>
        /// Sets only the switch's IsOn; this handler does not itself call ToggleControlTurnedOn.
        /// </summary>
        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e) {
            ToggleSwitchEnabled.IsOn = !ToggleSwitchEnabled.IsOn;
        }

        /// <summary>
        /// Finds the volume in MainViewModel whose Path equals the selected row's Id and gives the
        /// dialog a newly created VolumeViewModel filled from it, not the instance held by
        /// MainViewModel.
        /// </summary>
        private void ManageSelectedVolumeReservedSpace() {
            if (DataGridVolumes.SelectedItem == null) {
                MessageBox.Show(
                    DisplayString.ErrorReservedSpaceVolumeNotChecked,
                    MessageBoxImage.Hand
                );
                return;
            }

            foreach (VolumeViewModel volumeViewModel in MainViewModel.VolumeViewModels) {
                // If the selected item is not a TreeViewElementViewModel, no volume matches and no
                // dialog opens.
                var row = DataGridVolumes.SelectedItem as TreeViewElementViewModel;
                if (row != null && volumeViewModel.Path == row.Id) {
                    Window dialog = new WindowManageReservedSpace2(new VolumeViewModel() {
                        MainViewModel = volumeViewModel.MainViewModel,
                        MainVolumeDiagramBrushes = volumeViewModel.MainVolumeDiagramBrushes,
                        FreeSpaceMb = volumeViewModel.FreeSpaceMb,
                        Icon = volumeViewModel.Icon,
                        Id = volumeViewModel.Id,
                        InternetHistoryMb = volumeViewModel.InternetHistoryMb,
                        IsChecked = volumeViewModel.IsChecked,
                        IsComplete = volumeViewModel.IsComplete,
                        IsSsd = volumeViewModel.IsSsd,
                        IsSystem = volumeViewModel.IsSystem,
                        Label = volumeViewModel.Label,
                        LocalHistoryMb = volumeViewModel.LocalHistoryMb,
                        Path = volumeViewModel.Path,
                        ReservedSpaceMb = volumeViewModel.ReservedSpaceMb,
                        ReservedSpacePercent = volumeViewModel.ReservedSpacePercent,
                        ReservedSpaceToFreeSpacePercent = volumeViewModel.ReservedSpaceToFreeSpacePercent,
                        SizeMb = volumeViewModel.SizeMb,
                        ThresholdPercent = volumeViewModel.ThresholdPercent,
                        ThresholdSizeMb = volumeViewModel.ThresholdSizeMb,
                        Type = volumeViewModel.Type,
                        UsedSpaceMb = volumeViewModel.UsedSpaceMb,
                        VisualRecommendedMarkMargin = volumeViewModel.VisualRecommendedMarkMargin,
                    });
                    // The owner ties the dialog to the window containing this control; ShowDialog
                    // blocks until it closes, and break stops at the first matching path.
                    dialog.Owner = Window.GetWindow(this);
                    dialog.ShowDialog();
                    break;
                }
            }
        }

        private void ButtonManageReservedSpace_Click(object sender, RoutedEventArgs e) {
            ManageSelectedVolumeReservedSpace();
        }

        private void CheckBoxHideMapped_Checked(object sender, RoutedEventArgs e) {
            ViewModel.FilterVolumesViewNonNetwork();
            ViewModel.RaisePropertyChanged(nameof(ViewModel.VolumesView));
            // Network drives are unchecked after the filter hides them, so hidden rows do not stay
            // checked.
            ViewModel.UncheckNetworkDrives();
        }

        private void CheckBoxHideMapped_Unchecked(object sender, RoutedEventArgs e) {
            // Showing all volumes again does not re-check drives that hiding unchecked.
            ViewModel.FilterVolumesViewAll();
            ViewModel.RaisePropertyChanged(nameof(ViewModel.VolumesView));
        }

        private void CheckBoxChecked_Checked(object sender, RoutedEventArgs e) {
            ((sender as CheckBox).DataContext as TreeViewElementViewModel).IsCheckedOnly = true;
            // The row's own view model is read from the checkbox's DataContext before the
            // estimates are refreshed.
            RaiseEstimatedTimePropertiesChanged();
        }

        private void CheckBoxChecked_Unchecked(object sender, RoutedEventArgs e) {
            ((sender as CheckBox).DataContext as TreeViewElementViewModel).IsCheckedOnly = false;
            RaiseEstimatedTimePropertiesChanged();
        }

        /// <summary>
        /// Notifies both this task's view model and its TaskSetViewModel; the latter uses nameof on
        /// ViewModel, so the task set needs properties with the same names.
        /// </summary>
        void RaiseEstimatedTimePropertiesChanged() {
            ViewModel.RaisePropertyChanged(nameof(ViewModel.EstimatedTime));
            ViewModel.RaisePropertyChanged(nameof(ViewModel.EffectiveEstimatedTime));
            ViewModel.RaisePropertyChanged(nameof(ViewModel.EstimatedTimeDisplay));
            ViewModel.RaisePropertyChanged(nameof(ViewModel.IsEstimatedTimeShown));

            ViewModel.TaskSetViewModel.RaisePropertyChanged(nameof(ViewModel.EstimatedTime));
            ViewModel.TaskSetViewModel.RaisePropertyChanged(nameof(ViewModel.EstimatedTimeDisplay));
        }

        private void DataGridVolumes_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            ActualizeControls();
        }

        private void DataGridVolumes_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            ManageSelectedVolumeReservedSpace();
        }

        /// <summary>
        /// Runs when each row's checkbox loads and decides its initial state.
        /// </summary>
        private void CheckBoxChecked_Loaded(object sender, RoutedEventArgs e) {
            CheckBox checkBox = sender as CheckBox;
            TreeViewElementViewModel checkBoxDataContext = checkBox.DataContext as TreeViewElementViewModel;
            if (checkBoxDataContext != null) {
                if (!checkBoxDataContext.IsInitialized && IsCreation) {
                    // Assigning IsChecked raises the Checked or Unchecked handler above when the
                    // value changes, which writes IsCheckedOnly and refreshes the estimates.
                    checkBox.IsChecked = false;
                } else {
                    checkBox.IsChecked = checkBoxDataContext.IsCheckedOnly;
                }
                ViewModel.ActualizeSubElementsFromOptions(checkBoxDataContext);
                // Marked after syncing, so a later Loaded for the same row takes the stored
                // IsCheckedOnly even while IsCreation is true.
                checkBoxDataContext.IsInitialized = true;
            } else {
                // The checkbox is left unchanged and only a warning is logged.
                Logger.Instance.Log("Warning: checkBox.DataContext is null");
            }
        }
    }
}
