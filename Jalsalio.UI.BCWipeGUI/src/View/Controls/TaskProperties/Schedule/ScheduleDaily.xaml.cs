/*
 * A WPF user control edits a daily schedule: a time of day in a date-time picker and a repeat
 * interval in days, both copied to and from the ScheduleViewModel found in DataContext. DataBind
 * copies view model values into the controls, and DataBindToSource writes them back. Visibility
 * changes drive both: hiding writes back, and showing rebinds, validates and either requests a
 * next execution time or freezes the displayed one. OnRender does the first bind and clears
 * _isInit, which stops picker changes made during setup from sending requests.
 */
namespace Jalsalio.UI.BCWipeGUI.View.Controls.TaskProperties.Schedule
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using Jalsalio.UI.UserControls;
    using Jalsalio.UI.UserControls.Interfaces;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Ioc;
    using Jalsalio.UI.BCWipeGUI.ViewModel;
    using Jalsalio.UI.BCWipeGUI.ViewModel.Task;
    using Jalsalio.UI.UserControls.DateTimeDelegates;
    using MessageBox = Jalsalio.UI.BCWipeGUI.View.MessageBox;

    /// <summary>
    /// Interaction logic for ScheduleDaily.xaml
    /// </summary>
    public partial class ScheduleDaily : UserControl, IValidated, ICustomBindable
    {
        /// <summary>
        /// Stays true until the first OnRender. While it is true, picker time changes still update
        /// the view model but send no next-execution request.
        /// </summary>
        private bool _isInit = true;
        public DisplayString DisplayString { get; set; }
        public MainViewModel MainViewModel { get; set; }

        private ScheduleViewModel ViewModel => DataContext as ScheduleViewModel;

        [System.Obsolete("The member is not intended to be called from the outside of implementing class")]
        public ViewModelBase ViewModelBase => DataContext as ViewModelBase;

        public ScheduleDaily()
        {
            MainViewModel = SimpleIoc.Default.GetInstance<MainViewModel>();
            DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();
            InitializeComponent();
            DataContextChanged += ScheduleDaily_DataContextChanged;
            this.DateTimePickerDefinedTime.SelectedTimeChanged += DateTimePickerDefinedTime_SelectedTimeChanged;
        }

        [System.Obsolete("The member is not intended to be called from the outside of implementing class")]
        public void DataBind()
        {
            this.DateTimePickerDefinedTime.FromNow = false;
            // Combines tomorrow's date with the stored time of day. For example, a stored time of
            // 14:30 shows as tomorrow at 14:30, whatever date was stored.
            this.DateTimePickerDefinedTime.DateTime = DateTime.Now.AddDays(1).Date + this.ViewModel.DateTime.TimeOfDay;
            this.DateTimePickerDefinedTime.FromNow = true;

            this.TextBoxEveryDays.Text = string.Format("{0}", this.ViewModel.EveryDays);
        }

        [System.Obsolete("The member is not intended to be called from the outside of implementing class")]
        public void DataBindToSource()
        {
            if (this.ViewModel != null)
            {
                // Keeps the view model's date and replaces only its time of day. If the picker has
                // no value, the time falls back to 00:10.
                this.ViewModel.DateTime = this.ViewModel.DateTime.Date + (this.DateTimePickerDefinedTime.DateTime.HasValue ? this.DateTimePickerDefinedTime.DateTime.Value.TimeOfDay : new TimeSpan(0, 10, 0));
                this.ViewModel.RaisePropertyChanged("DateTime");

                int everyDays = 1;
                // Text that does not parse leaves EveryDays unchanged. Zero and negative numbers
                // do parse and are stored here; only Validate rejects them.
                if (int.TryParse(this.TextBoxEveryDays.Text, out everyDays))
                {
                    this.ViewModel.EveryDays = everyDays;
                    // IsOnDay is notified only when the interval is something other than 1.
                    if (this.ViewModel.EveryDays != 1)
                    {
                        this.ViewModel.RaisePropertyChanged("IsOnDay");
                    }
                }

                this.ViewModel.RaisePropertyChanged("SelectedDay");
            }
        }

        public static readonly DependencyProperty IsReadOnlyProperty =
                                    DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(ScheduleDaily),
                                    new FrameworkPropertyMetadata());

        /// <summary>
        /// WPF bindings set the dependency property without calling this setter. The getter
        /// therefore reapplies SetReadOnly from the stored value on every read, keeping the
        /// picker's lock in step.
        /// </summary>
        public bool IsReadOnly
        {
            set
            {
                SetReadOnly(value);
                SetValue(IsReadOnlyProperty, value);
            }
            get
            {
                var readOnly = (bool)GetValue(IsReadOnlyProperty);
                SetReadOnly(readOnly);
                return readOnly;
            }
        }

        private void SetReadOnly(bool readOnly = true)
        {
            // Only the picker is locked; the day-interval text box stays editable.
            this.DateTimePickerDefinedTime.IsHitTestVisible = !readOnly;
            this.DateTimePickerDefinedTime.IsTabStop = !readOnly;
        }

        /// <summary>
        /// Runs on every render, not just the first, so each render overwrites the controls from
        /// the view model.
        /// </summary>
        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            this.DateTimePickerDefinedTime.FromNow = true;
            DataBind();
            this._isInit = false;
        }

        public void Refresh()
        {
            // Sets the picker to the full stored DateTime, unlike DataBind, which moves the date
            // to tomorrow.
            this.DateTimePickerDefinedTime.DateTime = this.ViewModel.DateTime;
        }

        public bool Validate(bool silent = false)
        {
            int days;
            // Only positive integers pass. For example, "3" passes, while "0", "-2" and empty text
            // fail. In silent mode no message is shown, but the result is still false.
            if (!int.TryParse(this.TextBoxEveryDays.Text, out days) || days <= 0)
            {
                if (!silent)
                {
                    MessageBox.Show(this.DisplayString.ErrorValueMustBePositiveInteger, this.DisplayString.NotLocalize_BCWipe, MessageBoxImage.Error, false, "", null, null);
                }

                return false;
            }

            return true;
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When the control is hidden, control values go back to the view model. When it is
            // shown again, it rebinds from the view model.
            if (!(bool)e.NewValue)
            {
                DataBindToSource();
                return;
            }

            DataBind();

            if (Validate(true))
            {
                // An editable schedule recalculates and asks for a new next execution time. A
                // read-only one copies the parent's displayed next time into its fixed value.
                if (!this.IsReadOnly)
                {
                    this.ViewModel.SetCalculatedDisplayMode();
                    this.ViewModel.SendNextExecutionTimeRequest();
                    this.MainViewModel.RaisePropertyChanged("OperationInProgress");
                }
                else
                {
                    var parent = this.ViewModel.Parent;
                    if (parent != null)
                    {
                        parent.NextExecutionTimeFixed = parent.NextExecutionTimeDisplay;
                    }
                }

                return;
            }
            else
            {
                this.ViewModel.SetNotEnoughDataDisplayMode();
            }
        }

        void ScheduleDaily_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Rebinds only when one ScheduleViewModel replaces another. The first assignment is
            // left to OnRender.
            if (e.OldValue is ScheduleViewModel && this.ViewModel != null)
            {
                DataBind();
            }
        }

        private void DateTimePickerDefinedTime_SelectedTimeChanged(object sender, SelectedTimeChangedEventArgs e)
        {
            TabItem tabItem = this.Parent as TabItem;
            // Time changes from a picker hosted in an unselected tab item do not reach the view
            // model.
            if (tabItem == null || tabItem.IsSelected)
            {
                // Stores today's date plus the picked time; DataBindToSource later keeps whatever
                // date is stored here.
                this.ViewModel.DateTime = DateTime.Now.Date + e.TimeOfDay;
                if (!this.IsReadOnly && this.Validate(true) && !this._isInit)
                {
                    this.ViewModel.SendNextExecutionTimeRequest();
                }
            }
        }

        /// <summary>
        /// Seeds the picker from the view model, then binds it two-way to DateTime. Raising
        /// DateTime afterwards pushes the current value through the new binding.
        /// </summary>
        private void DateTimePickerDefinedTime_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as DateTimePicker).DateTime = this.ViewModel.DateTime;
            (sender as DateTimePicker).SetBinding(DateTimePicker.DateTimeProperty, new Binding()
            {
                Source = this.ViewModel,
                Path = new PropertyPath("DateTime", new object[] { }),
                Mode = BindingMode.TwoWay
            });

            this.ViewModel.RaisePropertyChanged("DateTime");
        }
    }
}
