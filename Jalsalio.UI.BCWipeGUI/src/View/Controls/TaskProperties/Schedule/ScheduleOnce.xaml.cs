/*
 * Edits a one-time schedule, either ASAP or a chosen date and time, held in
 * ScheduleViewModel.IsAsap and DateTime. Picker date and time events merge the picked part into
 * ViewModel.DateTime, then validate. On success they ask the view model for the next execution
 * time; on failure they briefly publish an invalid DateTime so the parent's
 * NextExecutionTimeDisplay refreshes. The radio buttons switch between the modes and set the
 * display mode. Visibility changes re-raise notifications and request a time if none is shown.
 * _isInit suppresses requests until the first render, and IsReadOnly blocks input on the picker
 * and the radio buttons.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.BCWipeGUI.ViewModel.Task;
using Jalsalio.UI.UserControls;
using Jalsalio.UI.UserControls.Interfaces;
using Jalsalio.UI.Utils;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.UserControls.DateTimeDelegates;

namespace Jalsalio.UI.BCWipeGUI.View.Controls.TaskProperties.Schedule
{
    /// <summary>
    /// Interaction logic for ScheduleOnce.xaml
    /// </summary>
    public partial class ScheduleOnce : IValidated, ICustomBindable
    {
        [SuppressMessage("StyleCop.CSharp.OrderingRules", "*:*", Justification = "Reviewed. Suppression is OK here.")]
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            nameof(IsReadOnly),
            typeof(bool),
            typeof(ScheduleOnce),
            new FrameworkPropertyMetadata(null));

        /// <summary>The display string.</summary>
        private DisplayString DisplayString { get; set; }

        /// <summary>
        /// Both accessors call SetReadOnly. A value set through a binding or XAML bypasses this
        /// wrapper, so the input flags follow it the next time code here reads IsReadOnly.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                var value = (bool)GetValue(IsReadOnlyProperty);
                SetReadOnly(value);
                return value;
            }

            set
            {
                SetReadOnly(value);
                SetValue(IsReadOnlyProperty, value);
            }
        }

        private ScheduleViewModel ViewModel => DataContext as ScheduleViewModel;

        public ViewModelBase ViewModelBase => DataContext as ViewModelBase;

        /// <summary>
        /// Raises change notifications so bound UI re-reads the ASAP flag and the parent's
        /// next-execution-time values; called when the control becomes visible.
        /// </summary>
        public void DataBind()
        {
            ViewModel.RaisePropertyChanged(nameof(ViewModel.IsAsap));
            ViewModel.Parent.RaisePropertyChanged(nameof(ViewModel.Parent.NextExecutionTimeDisplay));
            ViewModel.Parent.RaisePropertyChanged(nameof(ViewModel.Parent.NextExecutionTimeFixed));
        }

        /// <summary>
        /// Has no body, so the calls to it below write nothing back to the view model.
        /// </summary>
        public void DataBindToSource() { }

        /// <summary>
        /// To prevent redundant queries of the execution time during the graphics initialization. 
        /// </summary>
        private bool _isInit = true;

        public ScheduleOnce()
        {
            DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();

            InitializeComponent();

            RadioButtonAsap.Content = DisplayString.Asap;
            ButtonDefinedTime.Content = DisplayString.AtSetTime;
            DateTimePickerDefinedDateTime.FromNow = true;
            DateTimePickerDefinedDateTime.SelectedDateChanged += DateTimePickerDefinedDateTime_SelectedDateChanged;
            DateTimePickerDefinedDateTime.SelectedTimeChanged += DateTimePickerDefinedDateTime_SelectedTimeChanged;
        }

        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            // Resyncs the radio buttons from the view model on every render. _isInit is cleared
            // only after the base render, so picker events raised while the control is being built
            // send no requests.
            RadioButtonAsap.IsChecked = ViewModel.IsAsap;
            RadioButtonAtDefinedTime.IsChecked = !ViewModel.IsAsap;

            DateTimePickerDefinedDateTime.FromNow = true;
            DateTimePickerDefinedDateTime.MonthCaptions = Utils.GetYearMonthsLong(DisplayString);

            base.OnRender(drawingContext);

            _isInit = false;
        }

        /// <summary>
        /// Toggle control (read-only / writable) wrt.
        /// the desired schedule strategy (Asap / AtDefinedTime)
        /// </summary>
        /// <param name="readOnly"></param>
        private void SetReadOnly(bool readOnly = true)
        {
            // Controls stay visible but take no mouse or keyboard focus; readOnly true sets each
            // IsHitTestVisible and IsTabStop to false.
            DateTimePickerDefinedDateTime.IsHitTestVisible = !readOnly;
            DateTimePickerDefinedDateTime.IsTabStop = !readOnly;
            RadioButtonAsap.IsHitTestVisible = !readOnly;
            RadioButtonAsap.IsTabStop = !readOnly;
            RadioButtonAtDefinedTime.IsHitTestVisible = !readOnly;
            RadioButtonAtDefinedTime.IsTabStop = !readOnly;
        }
        /// <summary>
        /// Pushes the view model into the controls; does nothing when DataContext is not a
        /// ScheduleViewModel.
        /// </summary>
        public void Refresh()
        {
            if (ViewModel != null)
            {
                DateTimePickerDefinedDateTime.DateTime = ViewModel.DateTime;
                RadioButtonAsap.IsChecked = ViewModel.IsAsap;
                RadioButtonAtDefinedTime.IsChecked = !ViewModel.IsAsap;
            }
        }
        /// <summary>
        /// ASAP mode is always valid without consulting the picker. Otherwise both the picker's own
        /// Validate, given the same silent flag, and its IsValid must hold.
        /// </summary>
        public bool Validate(bool silent = false)
        {
            if (ViewModel.IsAsap)
            {
                return true;
            }

            if (!DateTimePickerDefinedDateTime.Validate(silent) || !DateTimePickerDefinedDateTime.IsValid)
                return false;

            return true;
        }

        #region Event handlers

        private void DateTimePickerDefinedDateTime_SelectedDateChanged(object sender, SelectedDateChangedEventArgs e)
        {
            // Takes the date from the event and keeps the stored time of day, so picking day D
            // with 10:30 stored gives D at 10:30. The value is stored even in ASAP mode, so it
            // survives a switch back.
            ViewModel.DateTime = e.Date + ViewModel.DateTime.TimeOfDay;
            if (ViewModel.IsAsap)
            {
                return;
            }

            DateTimePickerDefinedDateTime.FromNow = true;
            ValidateDateTimePickerAndUpdateNET();
        }

        private void DateTimePickerDefinedDateTime_SelectedTimeChanged(object sender, SelectedTimeChangedEventArgs e)
        {
            // Despite its name, this holds the TabItem's IsSelected. It is null when the parent is
            // not a TabItem, and processing then continues; it skips only when hosted in an
            // unselected tab.
            var selectedIndex = (Parent as System.Windows.Controls.TabItem)?.IsSelected;
            if (selectedIndex != null && selectedIndex == false)
            {
                return;
            }

            // Keeps the stored date and replaces only the time of day.
            ViewModel.DateTime = ViewModel.DateTime.Date + e.TimeOfDay;
            if (ViewModel.IsAsap)
            {
                return;
            }

            DateTimePickerDefinedDateTime.FromNow = true;
            ValidateDateTimePickerAndUpdateNET();
        }

        private void ValidateDateTimePickerAndUpdateNET()
        {
            // Do not send requests during initialization.
            if (_isInit)
            {
                return;
            }

            // A valid value triggers a new request only when the control is editable;
            // DataBindToSource writes nothing here.
            if (Validate(true))
            {
                DataBindToSource();
                if (!IsReadOnly)
                {
                    ViewModel.ActualizeNextExecutionTimeDisplay(true);
                }
            }
            else
            {
                // While the DateTimeNotValid value is in place, the parent is told
                // NextExecutionTimeDisplay changed so its display is recomputed from it. The
                // finally block restores the user's value even if the notification throws. Holding
                // UILock keeps code on other threads that takes the same lock from running between
                // the swap and the restore.
                var oldDateTime = ViewModel.DateTime;

                lock (ViewModel.MainViewModel.UILock)
                {
                    try
                    {
                        ViewModel.DateTime = DateTimeUtils.DateTimeNotValid;
                        ViewModel.Parent.RaisePropertyChanged(nameof(ViewModel.Parent.NextExecutionTimeDisplay));
                    }
                    finally
                    {
                        ViewModel.DateTime = oldDateTime;
                    }
                }
            }
        }

        /// <summary>
        /// Acts only when the defined-time radio is not yet checked. Checking it also raises
        /// RadioButtonAtDefinedTime_Checked, and the validation call then follows.
        /// </summary>
        private void ButtonDefinedTime_Click(object sender, RoutedEventArgs e)
        {
            if (RadioButtonAtDefinedTime.IsChecked == false)
            {
                RadioButtonAtDefinedTime.IsChecked = true;

                if (!IsReadOnly)
                {
                    ValidateDateTimePickerAndUpdateNET();
                }
            }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // On hide, DataBindToSource is called; on show, DataBind re-raises the notifications.
            // In defined-time mode, a request is sent only when no next time is displayed yet and
            // the control is editable.
            var isVisible = (bool)e.NewValue;
            if (!isVisible)
            {
                // Lost focus
                if (ViewModel != null)
                {
                    DataBindToSource();
                }
            }
            else
            {
                // Gained focus
                if (ViewModel != null)
                {
                    DataBind();
                }

                if (!ViewModel.IsAsap)
                {
                    // To avoid clearing of the schedule execution time field if it already calculated:

                    // If the "Date & Time" field is empty/invalid -
                    // it is guaranteed that the "Schedule execution time" field is empty too. 
                    // If the "Date & Time" field is valid and the "Execution time" field is empty - it can mean
                    // that the first request has not been answered yet.
                    if (string.IsNullOrEmpty(ViewModel.Parent.NextExecutionTimeDisplay) && !IsReadOnly)
                    {
                        if (Validate(true))
                        {
                            ViewModel.SendNextExecutionTimeRequest();
                        }
                        else
                        {
                            ViewModel.SetNotEnoughDataDisplayMode();
                        }
                    }
                }
                else
                {
                    // Force display to the ASAP state if necessary
                    ViewModel.IsAsap = true;
                    // These three notifications match DataBind, so the ASAP state and the parent's
                    // execution time redraw together.
                    ViewModel.RaisePropertyChanged(nameof(ViewModel.IsAsap));
                    ViewModel.Parent.RaisePropertyChanged(nameof(ViewModel.Parent.NextExecutionTimeDisplay));
                    ViewModel.Parent.RaisePropertyChanged(nameof(ViewModel.Parent.NextExecutionTimeFixed));
                }
            }
        }

        private void RadioButtonAsap_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.IsAsap = true; // Another way to clear the execution time field
        }

        private void RadioButtonAsap_Checked(object sender, RoutedEventArgs e)
        {
            // Checked also fires when IsChecked is set from code, as in OnRender and Refresh; the
            // IsVisible guard limits view-model updates to a control that is shown.
            if (IsVisible)
            {
                ViewModel.IsAsap = true;
                ViewModel.Parent.RaisePropertyChanged(nameof(ViewModel.Parent.NextExecutionTimeDisplay));
                ViewModel.Parent.RaisePropertyChanged(nameof(ViewModel.Parent.NextExecutionTimeFixed));
            }
        }

        private void RadioButtonAtDefinedTime_Click(object sender, RoutedEventArgs e)
        {
            if (!IsReadOnly)
            {
                // Calls the picker's Validate without the silent flag, unlike the silent checks
                // elsewhere in this class.
                if (DateTimePickerDefinedDateTime.Validate())
                {
                    ViewModel.SendNextExecutionTimeRequest();
                    ViewModel.SetCalculatedDisplayMode();
                }
                else
                {
                    ViewModel.SetNotEnoughDataDisplayMode();
                }
            }
        }

        private void RadioButtonAtDefinedTime_Checked(object sender, RoutedEventArgs e)
        {
            if (IsVisible)
            {
                // Leaving ASAP mode first, then choosing the display mode from the picker's
                // validity: calculated after a request, or not enough data.
                ViewModel.IsAsap = false;
                if (DateTimePickerDefinedDateTime.Validate())
                {
                    ViewModel.SendNextExecutionTimeRequest();
                    ViewModel.SetCalculatedDisplayMode();
                }
                else
                {
                    ViewModel.SetNotEnoughDataDisplayMode();
                }
            }
        }

        /// <summary>
        /// Seeds the picker from ViewModel.DateTime and binds it two-way to that property. It then
        /// sets the value again and raises DateTime so listeners read the current value, and gives
        /// the picker its error text.
        /// </summary>
        private void DateTimePickerDefinedDateTime_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as DateTimePicker).DateTime = ViewModel.DateTime;

            (sender as DateTimePicker).SetBinding(
                DateTimePicker.DateTimeProperty,
                new System.Windows.Data.Binding
                {
                    Source = ViewModel,
                    Path = new PropertyPath(nameof(ViewModel.DateTime)),
                    Mode = System.Windows.Data.BindingMode.TwoWay
                });

            var dateTimePikcer = (sender as DateTimePicker);
            dateTimePikcer.DateTime = ViewModel.DateTime;
            ViewModel.RaisePropertyChanged(nameof(ViewModel.DateTime));
            dateTimePikcer.ValidationErrorString = DisplayString.ErrorSelectDateTimeInTheFuture;
        }
        #endregion
    }
}
