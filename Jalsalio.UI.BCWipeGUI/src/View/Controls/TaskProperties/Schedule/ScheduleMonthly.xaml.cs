/*
 * Runs the monthly schedule editor. Values flow from a ScheduleViewModel taken from DataContext
 * into the child pickers through DataBind, Refresh and the Loaded handlers, which set up two-way
 * bindings. User changes flow back through handlers that validate the selection, copy it to the
 * view model and ask it for a new next-execution time. The radio buttons switch between a fixed
 * day of the month and weekdays with positions in a month, and the months selection counts in both
 * modes. The _isInit flag holds from construction until the end of the first OnRender and holds
 * back some of those requests.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.BCWipeGUI.ViewModel.Task;
using Jalsalio.UI.UserControls;
using Jalsalio.UI.UserControls.Interfaces;
using Jalsalio.UI.UserControls.ViewModel.ListEntry;
using GalaSoft.MvvmLight;
using Jalsalio.UI.UserControls.DateTimeDelegates;

namespace Jalsalio.UI.BCWipeGUI.View.Controls.TaskProperties.Schedule
{
    public partial class ScheduleMonthly : UserControl, IValidated, ICustomBindable
    {
        /// <summary>
        /// Backs IsReadOnly. The CLR wrapper, not a change callback, pushes the value into the
        /// child controls, so a value set by binding or SetValue reaches them only when the wrapper
        /// is next used.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
        "IsReadOnly", typeof(Boolean), typeof(ScheduleMonthly), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Localized captions and messages, resolved from the SimpleIoc container in the
        /// constructor.
        /// </summary>
        private DisplayString DisplayString { get; set; }
        /// <summary>
        /// Null when DataContext is absent or is not a ScheduleViewModel. Handlers below that use
        /// it without a null check rely on it being set.
        /// </summary>
        private ScheduleViewModel ViewModel { get { return DataContext as ScheduleViewModel; } }


        public bool IsReadOnly
        {
            get
            {
                // Reading the property also reapplies the value to the child controls. Each
                // handler that checks IsReadOnly therefore resyncs their input state as a side
                // effect.
                var isReadOnly = (bool)GetValue(IsReadOnlyProperty);
                this.SetReadOnly(isReadOnly);
                return isReadOnly;
            }
            set
            {
                this.SetReadOnly(value);
                this.SetValue(IsReadOnlyProperty, value);
            }
        }

        /// <summary>
        /// Blocks both mouse hits and keyboard focus while leaving the controls visible. It covers
        /// the time picker, both radio buttons, the day combo box, and the weekday and month
        /// selectors.
        /// </summary>
        private void SetReadOnly(bool readOnly = true)
        {
            DateTimePickerDefinedTime.IsHitTestVisible = !readOnly;
            DateTimePickerDefinedTime.IsTabStop = !readOnly;
            RadioButtonOnDay.IsHitTestVisible = !readOnly;
            RadioButtonOnDay.IsTabStop = !readOnly;
            RadioButtonOnDefinedWeekday.IsHitTestVisible = !readOnly;
            RadioButtonOnDefinedWeekday.IsTabStop = !readOnly;
            ComboBoxOnDay.IsHitTestVisible = !readOnly;
            ComboBoxOnDay.IsTabStop = !readOnly;
            DaysOfWeek.IsHitTestVisible = !readOnly;
            DaysOfWeek.IsTabStop = !readOnly;
            MonthsOfYear.IsHitTestVisible = !readOnly;
            MonthsOfYear.IsTabStop = !readOnly;
        }
        /// <summary>
        /// Returns the same DataContext as ViewModel, typed as the MVVM Light base class.
        /// </summary>
        public ViewModelBase ViewModelBase { get { return DataContext as ViewModelBase; } }

        /// <summary>
        /// The member is not intended to be called from the outside of implementing class.
        /// </summary>
        [Obsolete("The member is not intended to be called from the outside of implementing class")]
        public void DataBind()
        {
            // Day mode is chosen only when IsOnDay is set and SelectedDay is above zero. A day of
            // 0 falls back to weekday mode, which is why ActualizeNextExecutionTimeTextOnWeekDay
            // resets SelectedDay to 0.
            if (this.ViewModel.IsOnDay && ViewModel.SelectedDay > 0)
            {
                RadioButtonOnDay.IsChecked = true;
            }
            else
            {
                RadioButtonOnDefinedWeekday.IsChecked = true;
                ItemsInARow.Values = this.ViewModel.ItemsInARow;
                DaysOfWeek.Values = this.ViewModel.DaysOfWeek;
            }
            MonthsOfYear.Values = this.ViewModel.MonthsOfYear;

            // FromNow is switched off only around this assignment. The picker then gets tomorrow's
            // date joined to the view model's time of day: a stored 08:30 on any date becomes
            // tomorrow at 08:30.
            DateTimePickerDefinedTime.FromNow = false;
            DateTimePickerDefinedTime.DateTime = DateTime.Now.AddDays(1).Date + ViewModel.DateTime.TimeOfDay;
            DateTimePickerDefinedTime.FromNow = true;
        }
        /// <summary>
        /// The member is not intended to be called from the outside of implementing class.
        /// </summary>
        [Obsolete("The member is not intended to be called from the outside of implementing class")]
        public void DataBindToSource()
        {
        }

        /// <summary>
        /// Stays true from construction until the end of the first OnRender. Meanwhile, time-picker
        /// changes, day-mode radio checks and combo selections send no next-execution request.
        /// </summary>
        private bool _isInit = true;

        public ScheduleMonthly()
        {
            // Captions are read from this instance after InitializeComponent, because the named
            // buttons exist only from then on.
            this.DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();

            InitializeComponent();

            ButtonOnDay.Content = this.DisplayString.OnDay;
            ButtonOnDefinedWeekday.Content = this.DisplayString.OnDefinedWeekDay;

            // Subscribed after InitializeComponent so that the named child controls already exist.
            DataContextChanged += ScheduleMonthly_DataContextChanged;
            DateTimePickerDefinedTime.SelectedTimeChanged += DateTimePickerDefinedTime_SelectedTimeChanged;
            DaysOfWeek.SelectedDaysOfWeekChanged += DaysOfWeek_SelectedDaysOfWeekChanged;
            ItemsInARow.SelectedItemsInARowChanged += ItemsInARow_SelectedItemsInARowChanged;
            MonthsOfYear.SelectedMonthsOfYearChanged += MonthsOfYear_SelectedMonthsOfYearChanged;
        }

        /// <summary>
        /// Runs on every render pass, not just the first. Each pass rebinds from the view model,
        /// rechecks whether there is enough data and reassigns the weekday and position captions.
        /// Only after that is _isInit cleared.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            if (this.ViewModel != null)
            {
                DataBind();
            }

            DateTimePickerDefinedTime.FromNow = true;
            // Day mode only flags missing data, while weekday mode also zeroes SelectedDay when
            // the data is valid.
            if (this.ViewModel != null && this.ViewModel.IsOnDay)
            {
                this.ActualizeNextExecutionTimeTextOnDay();
            }
            else if (this.ViewModel != null)
            {
                this.ActualizeNextExecutionTimeTextOnWeekDay();
            }

            DaysOfWeek.WeekDaysCaptions = Utils.GetWeekDaysShort(this.DisplayString);
            DaysOfWeek.WeekDaysTooltips = Utils.GetWeekDaysLong(this.DisplayString);
            ItemsInARow.ItemsInARowCaptions = Utils.GetItemsInARow(this.DisplayString);

            _isInit = false;
        }

        /// <summary>
        /// Months are required in both modes; positions and weekdays are checked only while the
        /// weekday radio button is checked. Every caller in this class passes silent true and uses
        /// only the result. Day mode with one month chosen passes even if no day is selected.
        /// </summary>
        public bool Validate(bool silent = false)
        {
            if (MonthsOfYear.Values == null || MonthsOfYear.Values.Count() <= 0)
            {
                if (!silent)
                {
                    MessageBox.Show(
                        string.Format(DisplayString.ErrorNotSpecifiedRecordProperty, DisplayString.EntityNames.Year, DisplayString.EntityNames.Months),
                        DisplayString.Schedule, MessageBoxImage.Error, false, "", null, null);
                }
                return false;
            }
            if (RadioButtonOnDefinedWeekday.IsChecked == true)
            {
                if (ItemsInARow.Values == null || ItemsInARow.Values.Count() <= 0)
                {
                    if (!silent)
                    {
                        MessageBox.Show(
                            string.Format(DisplayString.ErrorNotSpecifiedRecordProperty, string.Empty, DisplayString.Weekdays),
                            DisplayString.Schedule, MessageBoxImage.Error, false, "", null, null);
                    }
                    return false;
                }
                if (DaysOfWeek.Values == null || DaysOfWeek.Values.Count() <= 0)
                {
                    if (!silent)
                    {
                        MessageBox.Show(
                                                    string.Format(DisplayString.ErrorNotSpecifiedRecordProperty, string.Empty, DisplayString.Weekdays),
                            DisplayString.Schedule, MessageBoxImage.Error, false, "", null, null);
                    }
                    return false;
                }
            }


            return true;
        }

        /// <summary>
        /// Unlike DataBind, copies the view model's stored DateTime unchanged and sets both radio
        /// buttons explicitly. It then pushes only the values of the active mode, plus months.
        /// </summary>
        public void Refresh()
        {
            this.DateTimePickerDefinedTime.DateTime = this.ViewModel.DateTime;
            this.RadioButtonOnDay.IsChecked = this.ViewModel.IsOnDay;
            this.RadioButtonOnDefinedWeekday.IsChecked = !this.ViewModel.IsOnDay;

            if (this.ViewModel.IsOnDay)
            {
                this.ComboBoxOnDay.SelectedValue = this.ViewModel.SelectedDay;
                // Raised after the combo box is set so that bindings on SelectedDay pick up the
                // value again.
                this.ViewModel.RaisePropertyChanged(() => this.ViewModel.SelectedDay);
            }
            else
            {
                this.ItemsInARow.Values = this.ViewModel.ItemsInARow;
                this.DaysOfWeek.Values = this.ViewModel.DaysOfWeek;
            }

            this.MonthsOfYear.Values = this.ViewModel.MonthsOfYear;
        }

        private void ActualizeNextExecutionTimeTextOnDay()
        {
            if (!Validate(true))
            {
                this.ViewModel.SetNotEnoughDataDisplayMode();
            }
        }
        /// <summary>
        /// Valid weekday data clears SelectedDay to 0, so a later DataBind will not choose day mode
        /// even if IsOnDay is still true.
        /// </summary>
        private void ActualizeNextExecutionTimeTextOnWeekDay()
        {
            if (Validate(true))
            {
                ViewModel.SelectedDay = 0;
            }
            else
            {
                this.ViewModel.SetNotEnoughDataDisplayMode();
            }
        }

        private void ScheduleMonthly_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Rebinds only when an earlier ScheduleViewModel is replaced; the first assignment is
            // picked up by OnRender.
            if ((this.ViewModel != null) && e.OldValue is ScheduleViewModel && this.ViewModel != null)
            {
                DataBind();
            }
        }

        /// <summary>
        /// On hide, only DataBindToSource is called. On show, it rebinds and then either requests a
        /// fresh next-execution time (only when editable) or switches to not-enough-data mode. When
        /// read-only and valid, the display mode is left as it is.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (Equals(e.NewValue, false))
            {
                if (this.ViewModel != null)
                {
                    DataBindToSource();
                }
                return;
            }
            if (this.ViewModel != null)
            {
                DataBind();
            }

            if (Validate(true))
            {
                if (!this.IsReadOnly)
                {
                    this.ViewModel.SetCalculatedDisplayMode();
                    this.ViewModel.SendNextExecutionTimeRequest();
                }
            }
            else
            {
                this.ViewModel.SetNotEnoughDataDisplayMode();
            }
        }

        /// <summary>
        /// Clicking the label button selects its radio button, whose Checked handler does the work.
        /// IsOnDay is raised even if the button was already checked.
        /// </summary>
        private void ButtonOnDay_Click(object sender, RoutedEventArgs e)
        {
            if (RadioButtonOnDay.IsChecked == false)
            {
                RadioButtonOnDay.IsChecked = true;
            }
            ViewModel.RaisePropertyChanged(() => ViewModel.IsOnDay);
        }
        private void ButtonOnDefinedWeekday_Click(object sender, RoutedEventArgs e)
        {
            if (RadioButtonOnDefinedWeekday.IsChecked == false)
            {
                RadioButtonOnDefinedWeekday.IsChecked = true;
            }
        }

        /// <summary>
        /// EveryDays is set to 1 here and to 0 by the weekday handler, on every check including
        /// during initialization.
        /// </summary>
        private void RadioButtonOnDay_Checked(object sender, RoutedEventArgs e)
        {
            this.ViewModel.EveryDays = 1;

            if (!_isInit)
            {
                ActualizeNextExecutionTimeTextOnDay();
            }

            ViewModel.RaisePropertyChanged(() => ViewModel.SelectedDay);
            ViewModel.RaisePropertyChanged(() => ViewModel.SelectedDayChosen);
        }
        private void RadioButtonOnDefinedWeekday_Checked(object sender, RoutedEventArgs e)
        {
            this.ViewModel.EveryDays = 0;

            // Runs even while _isInit is set, unlike the day-mode handler.
            ActualizeNextExecutionTimeTextOnWeekDay();

            ViewModel.RaisePropertyChanged(() => ViewModel.SelectedDay);
            ViewModel.RaisePropertyChanged(() => ViewModel.SelectedDayChosen);
        }
        private void DateTimePickerDefinedTime_SelectedTimeChanged(object sender, SelectedTimeChangedEventArgs e)
        {
            // Reacts only when the control is not hosted directly in a TabItem or its tab is
            // selected, so changes on an unselected tab send nothing.
            var parent = this.Parent as TabItem;
            if (parent == null || parent.IsSelected)
            {
                if (!this.IsReadOnly)
                {
                    if (Validate(true))
                    {
                        // IsAsap is set whenever the data validates, including during
                        // initialization. Only the request itself waits for _isInit to clear.
                        ViewModel.IsAsap = true;
                        if (!_isInit)
                        {
                            this.ViewModel.SendNextExecutionTimeRequest();
                        }
                    }
                    else
                    {
                        this.ViewModel.SetNotEnoughDataDisplayMode();
                    }
                }
            }
        }
        private void DaysOfWeek_SelectedDaysOfWeekChanged(object sender, SelectedDaysOfWeekChangedEventArgs e)
        {
            if (!this.IsReadOnly)
            {
                if (Validate(true))
                {
                    // Without a time in the picker, nothing is copied and no request is sent.
                    if (!this.DateTimePickerDefinedTime.DateTime.HasValue) { return; }
                    // Places the next run one month ahead at the picker's time. At 10:00 on day 15
                    // with the picker at 22:30, the result is day 15 of next month at 22:30.
                    // AddMonths clamps day 31 to the last day of a shorter month.
                    this.ViewModel.DateTime = DateTime.Now.AddMonths(1).Date + this.DateTimePickerDefinedTime.DateTime.Value.TimeOfDay;
                    // The event's selection is copied only after validation, and Validate reads
                    // the control's Values rather than the event arguments.
                    ViewModel.DaysOfWeek = e.DaysOfWeek;
                    this.ViewModel.SendNextExecutionTimeRequest();

                    ViewModel.RaisePropertyChanged(() => ViewModel.SelectedDay);
                    ViewModel.RaisePropertyChanged(() => ViewModel.SelectedDayChosen);
                }
                else
                {
                    ViewModel.SetNotEnoughDataDisplayMode();
                }
            }
        }
        private void ItemsInARow_SelectedItemsInARowChanged(object sender, SelectedItemsInARowChangedEventArgs e)
        {
            if (!this.IsReadOnly)
            {
                if (Validate(true))
                {
                    if (!this.DateTimePickerDefinedTime.DateTime.HasValue) { return; }
                    // Same one-month-ahead date as in the weekday handler, joined to the picker's
                    // time of day.
                    this.ViewModel.DateTime = DateTime.Now.AddMonths(1).Date + this.DateTimePickerDefinedTime.DateTime.Value.TimeOfDay;
                    ViewModel.ItemsInARow = e.ItemsInARow;
                    this.ViewModel.SendNextExecutionTimeRequest();

                    ViewModel.RaisePropertyChanged(() => ViewModel.SelectedDay);
                    ViewModel.RaisePropertyChanged(() => ViewModel.SelectedDayChosen);
                }
                else
                {
                    ViewModel.SetNotEnoughDataDisplayMode();
                }
            }
        }
        private void MonthsOfYear_SelectedMonthsOfYearChanged(object sender, SelectedMonthsOfYearChangedEventArgs e)
        {
            if (!this.IsReadOnly)
            {
                if (Validate(true))
                {
                    if (!this.DateTimePickerDefinedTime.DateTime.HasValue) { return; }
                    // Unlike the weekday and position handlers, this puts the date one day ahead
                    // rather than a month.
                    this.ViewModel.DateTime = DateTime.Now.AddDays(1).Date + this.DateTimePickerDefinedTime.DateTime.Value.TimeOfDay;
                    ViewModel.MonthsOfYear = e.MonthsOfYear;
                    this.ViewModel.SendNextExecutionTimeRequest();
                }
                else
                {
                    ViewModel.SetNotEnoughDataDisplayMode();
                }
            }
        }
        /// <summary>
        /// Sends nothing while _isInit is set, but still raises IsOnDay whenever the control is
        /// editable and has a view model.
        /// </summary>
        private void ComboBoxOnDay_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!this.IsReadOnly && ViewModel != null)
            {
                if (!_isInit)
                {
                    if (Validate(true))
                    {
                        if (e.AddedItems.Count > 0)
                        {
                            // The selected item is cast to StringIndexedListEntry, viewed as
                            // ListEntry, and its Value is cast to int. An item of any other type
                            // throws InvalidCastException.
                            ViewModel.SelectedDay = (int)((ListEntry)(StringIndexedListEntry)e.AddedItems[0]).Value;
                        }
                        // The request is sent only while the control is visible; SelectedDay is
                        // updated either way.
                        if (IsVisible)
                        {
                            ViewModel.SendNextExecutionTimeRequest();
                        }
                    }
                    else
                    {
                        ViewModel.SetNotEnoughDataDisplayMode();
                    }
                }
                ViewModel.RaisePropertyChanged(() => ViewModel.IsOnDay);
            }
        }

        private void DateTimePickerDefinedTime_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as DateTimePicker).DateTime = ViewModel.DateTime;
            (sender as DateTimePicker).SetBinding(DateTimePicker.DateTimeProperty, new System.Windows.Data.Binding() { Source = ViewModel, Path = new PropertyPath("DateTime"), Mode = System.Windows.Data.BindingMode.TwoWay });
            // The picker is seeded from the view model before the two-way binding is set. Raising
            // DateTime afterwards refreshes other listeners on that property.
            ViewModel.RaisePropertyChanged(() => ViewModel.DateTime);
        }
        /// <summary>
        /// Binds Values two-way to ViewModel.ItemsInARow, then assigns the current list directly so
        /// the control shows it at once.
        /// </summary>
        private void ItemsInARow_Loaded(object sender, RoutedEventArgs e)
        {
            var itemsInARow = sender as ItemsInARow;
            (sender as ItemsInARow).SetBinding(ItemsInARow.ValuesProperty, new System.Windows.Data.Binding() { Source = ViewModel, Path = new PropertyPath("ItemsInARow"), Mode = System.Windows.Data.BindingMode.TwoWay });
            itemsInARow.Values = ViewModel.ItemsInARow;
        }
        /// <summary>
        /// Same pattern as ItemsInARow_Loaded, bound to ViewModel.DaysOfWeek.
        /// </summary>
        private void DaysOfWeek_Loaded(object sender, RoutedEventArgs e)
        {
            var daysOfWeek = sender as DaysOfWeek;
            (sender as DaysOfWeek).SetBinding(DaysOfWeek.ValuesProperty, new System.Windows.Data.Binding() { Source = ViewModel, Path = new PropertyPath("DaysOfWeek"), Mode = System.Windows.Data.BindingMode.TwoWay });
            daysOfWeek.Values = ViewModel.DaysOfWeek;
        }
        /// <summary>
        /// Same pattern as ItemsInARow_Loaded, bound to ViewModel.MonthsOfYear, which Validate
        /// requires in both modes.
        /// </summary>
        private void MonthsOfYear_Loaded(object sender, RoutedEventArgs e)
        {
            var monthsOfYear = sender as MonthsOfYear;
            (sender as MonthsOfYear).SetBinding(MonthsOfYear.ValuesProperty, new System.Windows.Data.Binding() { Source = ViewModel, Path = new PropertyPath("MonthsOfYear"), Mode = System.Windows.Data.BindingMode.TwoWay });
            monthsOfYear.Values = ViewModel.MonthsOfYear;
        }
    }
}
