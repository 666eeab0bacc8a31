/*
 * Edits a weekly schedule: a time of day, a week interval typed in TextBoxEveryWeeks and a set of
 * weekdays, stored in ScheduleViewModel. Changes to the time or the days validate all inputs
 * silently. They then store DateTime as tomorrow's date plus the chosen time and ask the view
 * model for the next execution time, or switch it to the not-enough-data display. Becoming visible
 * sends a request, and hiding copies the selected days into the view model. IsReadOnly blocks
 * input, and _isInit holds back time-change requests until the first render.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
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
    /// Interaction logic for ScheduleWeekly.xaml
    /// </summary>
    public partial class ScheduleWeekly : ICustomBindable, IValidated
    {
        /// <summary>The display string.</summary>
        private DisplayString DisplayString { get; set; }

        /// <summary>
        /// Null when DataContext is not a ScheduleViewModel; most handlers dereference it without a
        /// check.
        /// </summary>
        private ScheduleViewModel ViewModel => DataContext as ScheduleViewModel;

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            nameof(IsReadOnly),
            typeof(bool),
            typeof(ScheduleWeekly),
            new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Both accessors call SetReadOnly; a bound value bypasses the wrapper, so the flags are
        /// reapplied whenever code here reads IsReadOnly.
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

        /// <summary>
        /// Blocks mouse and keyboard focus on the time picker, the interval box and the weekday
        /// selector, while leaving them visible.
        /// </summary>
        private void SetReadOnly(bool readOnly = true)
        {
            DateTimePickerDefinedTime.IsHitTestVisible = !readOnly;
            DateTimePickerDefinedTime.IsTabStop = !readOnly;
            TextBoxEveryWeeks.IsHitTestVisible = !readOnly;
            TextBoxEveryWeeks.IsTabStop = !readOnly;
            DaysOfWeek.IsHitTestVisible = !readOnly;
            DaysOfWeek.IsTabStop = !readOnly;
        }

        [Obsolete("The member is not intended to be called from the outside of implementing class")]
        public ViewModelBase ViewModelBase => DataContext as ViewModelBase;

        [Obsolete("The member is not intended to be called from the outside of implementing class")]
        public void DataBind()
        {
            // Copies the selector's chosen days into the view model, or null if the selector
            // itself is null, and notifies listeners.
            ViewModel.DaysOfWeek = (DaysOfWeek?.Values);
            ViewModel.RaisePropertyChanged(nameof(ViewModel.DaysOfWeek));
        }

        [Obsolete("The member is not intended to be called from the outside of implementing class")]
        public void DataBindToSource() { }

        /// <summary>
        /// To prevent redundant queries of the execution time during the graphics initialization. 
        /// </summary>
        private bool _isInit = true;

        public ScheduleWeekly()
        {
            DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();

            InitializeComponent();

            DataContextChanged += ScheduleWeekly_DataContextChanged;
            DateTimePickerDefinedTime.SelectedTimeChanged += DateTimePickerDefinedTime_SelectedTimeChanged;
            DaysOfWeek.SelectedDaysOfWeekChanged += DaysOfWeek_SelectedDaysOfWeekChanged;
        }

        /// <summary>
        /// Runs on each render, resetting the picker flag and the weekday captions and tooltips.
        /// Clearing _isInit here allows time changes to send requests.
        /// </summary>
        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            DateTimePickerDefinedTime.FromNow = true;
            DaysOfWeek.WeekDaysCaptions = Utils.GetWeekDaysShort(DisplayString);
            DaysOfWeek.WeekDaysTooltips = Utils.GetWeekDaysLong(DisplayString);

            _isInit = false;
        }

        /// <summary>
        /// The interval must parse as a positive int: "abc", "0" and "-2" fail, "2" passes. At
        /// least one weekday must be selected. silent suppresses the message boxes but not the
        /// false result.
        /// </summary>
        public bool Validate(bool silent = false)
        {
            int periodicity;
            if (!int.TryParse(TextBoxEveryWeeks.Text, out periodicity) || periodicity <= 0)
            {
                if (!silent)
                {
                    MessageBox.Show(DisplayString.ErrorValueMustBePositiveInteger, DisplayString.NotLocalize_BCWipe,
                                    MessageBoxImage.Hand);
                }
                return false;
            }

            if (DaysOfWeek.Values == null || DaysOfWeek.Values.Count() <= 0)
            {
                if (!silent)
                {
                    MessageBox.Show(
                        string.Format(DisplayString.ErrorNotSpecifiedRecordProperty, string.Empty, DisplayString.Weekdays),
                        DisplayString.Schedule, MessageBoxImage.Hand);
                }
                return false;
            }

            return true;
        }

        private void ScheduleWeekly_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldValue = e.OldValue as ScheduleViewModel;
            if (oldValue != null)
            {
                var viewModel = ViewModel;
            }
        }

        #region Event handlers

        /// <summary>
        /// On show, a valid schedule sends a request only when editable, while an invalid one sets
        /// not-enough-data even when read-only. On hide, DataBind copies the selected days into the
        /// view model.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var isVisible = (bool)e.NewValue;
            if (isVisible)
            {
                if (Validate(true))
                {
                    if (!IsReadOnly)
                    {
                        ViewModel.SendNextExecutionTimeRequest();
                    }
                }
                else
                {
                    ViewModel.SetNotEnoughDataDisplayMode();
                }
            }
            else
            {
                // Lost focus
                if (ViewModel != null)
                {
                    DataBind();
                }
            }
        }

        private void DateTimePickerDefinedTime_SelectedTimeChanged(object sender, SelectedTimeChangedEventArgs e)
        {
            // Null when the parent is not a TabItem, and processing then continues; changes are
            // skipped only inside an unselected tab.
            var isTabSelected = (Parent as System.Windows.Controls.TabItem)?.IsSelected;
            if (isTabSelected != null && !(bool)isTabSelected)
            {
                return;
            }

            if (IsReadOnly)
            {
                return;
            }

            if (Validate(true))
            {
                // The date part is always tomorrow: any day now with 14:00 picked gives tomorrow
                // at 14:00.
                ViewModel.DateTime = DateTime.Now.AddDays(1).Date + e.TimeOfDay;

                // During initialization DateTime is still stored, but no request is sent.
                if (!_isInit)
                {
                    ViewModel.SendNextExecutionTimeRequest();
                }
            }
            else
            {
                ViewModel.SetNotEnoughDataDisplayMode();
            }
        }

        private void DaysOfWeek_SelectedDaysOfWeekChanged(object sender, SelectedDaysOfWeekChangedEventArgs e)
        {
            if (IsReadOnly)
            {
                return;
            }

            // Unlike the time handler, this one has no _isInit check, so days changed before the
            // first render can already send a request.
            if (!Validate(true))
            {
                ViewModel.SetNotEnoughDataDisplayMode();
                return;
            }

            // Without a picked time there is nothing to combine with tomorrow's date, so the view
            // model is left unchanged.
            if (DateTimePickerDefinedTime.DateTime == null)
            {
                return;
            }

            ViewModel.DateTime = DateTime.Now.AddDays(1).Date + DateTimePickerDefinedTime.DateTime.Value.TimeOfDay;
            // Copies the event's days into a new collection rather than sharing the event's
            // sequence.
            ViewModel.DaysOfWeek = new ObservableCollection<DayOfWeek>(e.DaysOfWeek);
            ViewModel.RaisePropertyChanged(nameof(ViewModel.DaysOfWeek));

            ViewModel.SendNextExecutionTimeRequest();
        }
        #endregion
        /// <summary>
        /// Pushes the view model into the controls; unlike ScheduleOnce.Refresh, it requires a
        /// ScheduleViewModel DataContext.
        /// </summary>
        public void Refresh()
        {
            DateTimePickerDefinedTime.DateTime = ViewModel.DateTime;
            DaysOfWeek.Values = ViewModel.DaysOfWeek;
        }
        /// <summary>
        /// Seeds the picker from ViewModel.DateTime, binds it two-way to that property, and raises
        /// DateTime so listeners read the current value.
        /// </summary>
        private void DateTimePickerDefinedTime_Loaded(object sender, RoutedEventArgs e)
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

            ViewModel.RaisePropertyChanged(nameof(ViewModel.DateTime));
        }

        /// <summary>
        /// Binds the selector's Values two-way to ViewModel.DaysOfWeek, then assigns the current
        /// days so the selector shows them.
        /// </summary>
        private void DaysOfWeek_Loaded(object sender, RoutedEventArgs e)
        {
            var daysOfWeek = (sender as DaysOfWeek);
            
            (sender as DaysOfWeek).SetBinding(
                Jalsalio.UI.UserControls.DaysOfWeek.ValuesProperty,
                new System.Windows.Data.Binding
                {
                    Source = ViewModel,
                    Path = new PropertyPath(nameof(ViewModel.DaysOfWeek)),
                    Mode = System.Windows.Data.BindingMode.TwoWay
                });

            daysOfWeek.Values = ViewModel.DaysOfWeek;
        }
    }
}
