/*
 * Code-behind for the schedule-by-event options: it labels four frequency radio buttons from
 * DisplayString, copies their checked states from a ScheduleViewModel on Refresh, and can lock
 * them against input through IsReadOnly. When the control becomes visible, it marks the schedule
 * as ASAP and tells the parent view model to refresh its next-execution time.
 */
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.BCWipeGUI.ViewModel.Task;
using System.Windows;
using System.Windows.Controls;

namespace Jalsalio.UI.BCWipeGUI.View.Controls.TaskProperties.Schedule
{
    /// <summary>
    /// Interaction logic for ScheduleByEvent.xaml
    /// </summary>
    public partial class ScheduleByEvent : UserControl
    {
        #region Properties and Fields

        public static readonly DependencyProperty IsReadOnlyProperty =
                           DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(ScheduleByEvent), new FrameworkPropertyMetadata(null));

        #endregion

        #region Properties

        /// <summary>
        /// Null when DataContext is not a ScheduleViewModel; Refresh and the visibility handler
        /// assume it is one.
        /// </summary>
        private ScheduleViewModel ViewModel { get { return DataContext as ScheduleViewModel; } }

        #endregion

        #region Properties [IsReadOnlyProperty]

        public bool IsReadOnly
        {
            // Reading the property also applies the stored flag to the radio buttons, so a read
            // brings the UI back in line with the stored value.
            get
            {
                var b = (bool)GetValue(IsReadOnlyProperty);
                SetReadOnly(b);
                return b;
            }
            set
            {
                SetReadOnly(value);
                SetValue(IsReadOnlyProperty, value);
            }
        }

        private void SetReadOnly(bool readOnly = true)
        {
            // Read-only mode makes the buttons ignore mouse hits and skips them in tab order, but
            // leaves them visible and keeps their checked state.
            RadioButtonAlways.IsHitTestVisible = !readOnly;
            RadioButtonAlways.IsTabStop = !readOnly;
            RadioButtonOnceADay.IsHitTestVisible = !readOnly;
            RadioButtonOnceADay.IsTabStop = !readOnly;
            RadioButtonOnceAMonth.IsHitTestVisible = !readOnly;
            RadioButtonOnceAMonth.IsTabStop = !readOnly;
            RadioButtonOnceAWeek.IsHitTestVisible = !readOnly;
            RadioButtonOnceAWeek.IsTabStop = !readOnly;
        }

        #endregion

        #region Methods

        public ScheduleByEvent()
        {
            InitializeComponent();

            var displayString = SimpleIoc.Default.GetInstance<DisplayString>();
            RadioButtonAlways.Content = displayString.Always;
            RadioButtonOnceADay.Content = displayString.OnceADay;
            RadioButtonOnceAWeek.Content = displayString.OnceAWeek;
            RadioButtonOnceAMonth.Content = displayString.OnceAMonth;
        }

        public void Refresh()
        {
            // Refresh copies the state one way, from view model to buttons; it sets four separate
            // IsChecked values rather than choosing just one.
            RadioButtonAlways.IsChecked = ViewModel.IsAlways;
            RadioButtonOnceADay.IsChecked = ViewModel.IsOnceADay;
            RadioButtonOnceAWeek.IsChecked = ViewModel.IsOnceAWeek;
            RadioButtonOnceAMonth.IsChecked = ViewModel.IsOnceAMonth;
        }

        #endregion

        #region Events

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Becoming visible sets IsAsap and raises the notifications, so the parent's
            // next-execution display and fixed-time flag are read again.
            if((bool)e.NewValue)
            {
                ViewModel.IsAsap = true;
                ViewModel.RaisePropertyChanged("IsAsap");

                ViewModel.Parent.RaisePropertyChanged("NextExecutionTimeDisplay");
                ViewModel.Parent.RaisePropertyChanged("NextExecutionTimeFixed");
            }
        }

        #endregion
    }
}
