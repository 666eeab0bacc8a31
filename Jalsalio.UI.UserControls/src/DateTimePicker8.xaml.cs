/*
 * Lets the user pick a date and/or time through combo boxes bound to a DateTimePickerViewModel,
 * which the control creates and sets as its own DataContext. The CLR wrappers mirror the
 * dependency properties DateTime, IsDate, IsTime and ValidationErrorString into that view model.
 * DateTime is also mirrored by OnDateTimeChanged, the path bindings take. After DateTime changes,
 * DataContext is cleared and restored so every binding re-reads the view model. Combo selection
 * changes raise SelectedDateChanged or SelectedTimeChanged, with duplicates filtered through one
 * shared last-raised value, and Validate reports a value below the view model's minimum with a
 * warning dialog.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.Resources.Strings;
using Jalsalio.UI.UserControls.DateTimeDelegates;
using Jalsalio.UI.UserControls.Dialogs;
using Jalsalio.UI.UserControls.ViewModel;
using Jalsalio.UI.Utils;

namespace Jalsalio.UI.UserControls
{
    /// <summary>
    ///     Interaction logic for DateTimePicker8.xaml
    /// </summary>
    public partial class DateTimePicker8 : UserControl, IValidated
    {
        #region Fields

        /// <summary>
        /// Callers replace this delegate to observe date changes; the default keeps it non-null so
        /// ComboBoxDateComponent_SelectionChanged can call it without a check.
        /// </summary>
        public SelectedDateChangedDelegate SelectedDateChanged = Functions.Empty2Args.Invoke;

        /// <summary>
        /// Same role as SelectedDateChanged, called from ComboBoxTimeComponent_SelectionChanged.
        /// </summary>
        public SelectedTimeChangedDelegate SelectedTimeChanged = Functions.Empty2Args.Invoke;
        /// <summary>
        /// Validate shows its warning only when the current DateTime differs from this value, which
        /// starts one day before the control was constructed.
        /// </summary>
        private DateTime _dateTimeWarned = System.DateTime.Now.AddDays(-1);

        /// <summary>
        /// Both selection handlers share this field, so an event is raised only when the full
        /// date-time differs from the last one raised by either handler. A null DateTime maps to
        /// MinValue, which equals this initial value, so a picker with no value raises nothing
        /// until a value is chosen.
        /// </summary>
        private DateTime _lastRaisedEventDate = System.DateTime.MinValue;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// DataContext must be set before IsDate and IsTime, whose setters write to ViewModel, and
        /// before InitializeComponent so the XAML bindings find the view model at once.
        /// </summary>
        public DateTimePicker8()
        {
            DisplayString = new DisplayString();
            DataContext = new DateTimePickerViewModel();
            IsDate = true;
            IsTime = true;
            InitializeComponent();
        }

        #endregion Constructors

        #region Properties

        public DisplayString DisplayString { get; }

        /// <summary>
        /// Null whenever DataContext is not a DateTimePickerViewModel, including while the DateTime
        /// refresh briefly sets it to null.
        /// </summary>
        private DateTimePickerViewModel ViewModel => DataContext as DateTimePickerViewModel;

        public DateTime? DateTime
        {
            get
            {
                // Reading also pushes the view model's value into the dependency property, so
                // bindings to DateTimeProperty catch up with changes made on the view model.
                SetValue(DateTimeProperty, ViewModel.DateTime);
                return ViewModel.DateTime;
            }
            set
            {
                // SetValue runs OnDateTimeChanged only when the value changes; the next lines
                // repeat its work so a setter call also refreshes when the dependency property
                // already held this value.
                SetValue(DateTimeProperty, value);
                ViewModel.DateTime = value;
                var o = DataContext;
                // Clearing and restoring DataContext makes every binding in the control re-read
                // the view model.
                DataContext = null;
                DataContext = o;
            }
        }

        public bool IsTime
        {
            get
            {
                // Each read copies the dependency value into the view model, so a value set by
                // binding, which bypasses this wrapper, reaches the view model once something
                // reads IsTime, as OnRender does.
                ViewModel.IsTime = (bool)GetValue(IsTimeProperty);
                return (bool)GetValue(IsTimeProperty);
            }
            set
            {
                SetValue(IsTimeProperty, value);
                ViewModel.IsTime = value;
            }
        }

        public bool IsDate
        {
            get
            {
                ViewModel.IsDate = (bool)GetValue(IsDateProperty);
                return ViewModel.IsDate;
            }
            set
            {
                SetValue(IsDateProperty, value);
                ViewModel.IsDate = value;
            }
        }

        public string ValidationErrorString
        {
            get
            {
                ViewModel.ValidationErrorString = (string)GetValue(ValidationErrorStringProperty);
                return (string)GetValue(ValidationErrorStringProperty);
            }
            set
            {
                SetValue(ValidationErrorStringProperty, value);
                ViewModel.ValidationErrorString = value;
            }
        }

        /// <summary>
        /// FromNow lives only on the view model with no dependency property, and OnRender
        /// overwrites it from TextBlockFromNow's text.
        /// </summary>
        public bool FromNow
        {
            get => ViewModel.FromNow;
            set => ViewModel.FromNow = value;
        }

        public static readonly DependencyProperty DateTimeProperty =
            DependencyProperty.Register("DateTime", typeof(DateTime?), typeof(DateTimePicker8), new FrameworkPropertyMetadata(OnDateTimeChanged));

        /// <summary>
        /// Bindings set DateTimeProperty without calling the CLR setter, so this callback carries a
        /// bound value into the view model. The inequality check skips the DataContext refresh when
        /// the view model already holds the value, as after the DateTime getter pushed it.
        /// </summary>
        private static void OnDateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (DateTimePicker8)d;
            var value = (DateTime?)e.NewValue;
            if (picker.ViewModel.DateTime != value)
            {
                picker.ViewModel.DateTime = value;
                var o = picker.DataContext;
                picker.DataContext = null;
                picker.DataContext = o;
            }
        }

        public static readonly DependencyProperty IsTimeProperty =
            DependencyProperty.Register("IsTime", typeof(bool), typeof(DateTimePicker8), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty IsDateProperty =
            DependencyProperty.Register("IsDate", typeof(bool), typeof(DateTimePicker8), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty ValidationErrorStringProperty =
            DependencyProperty.Register("ValidationErrorString", typeof(string), typeof(DateTimePicker8), new FrameworkPropertyMetadata(null));

        #endregion Properties

        #region Methods

        /// <summary>
        /// Each render re-syncs the view model: reading IsDate and IsTime copies their dependency
        /// values in, FromNow is parsed from text, and TooltipText is refreshed.
        /// </summary>
        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            var dt = IsDate;
            var tt = IsTime;
            base.OnRender(drawingContext);
            // bool.Parse accepts only True or False, ignoring case and surrounding whitespace, and
            // throws FormatException for any other text.
            ViewModel.FromNow = bool.Parse(TextBlockFromNow.Text);
            ViewModel.IsDate = IsDate;
            ViewModel.IsTime = IsTime;
            ViewModel.RaisePropertyChanged("TooltipText");
        }

        /// <summary>
        /// Returns false only when the control is visible, hit-testable and the view model's silent
        /// check fails; a hidden or non-interactive picker passes. With silent set, the dialog is
        /// skipped but IsValid is still cleared. A null DateTime returns false without touching
        /// IsValid.
        /// </summary>
        public bool Validate(bool silent = false)
        {
            if (IsVisible && IsHitTestVisible && !ViewModel.Validate(true))
            {
                if (DateTime != null)
                {
                    if (_dateTimeWarned != DateTime.Value)
                    {
                        if (!silent)
                        {
                            // The message fills DisplayString.ErrorValueLowerThanAllowed with
                            // MinAllowedDate in the g pattern, the current culture's short date
                            // plus short time.
                            Dialogs.MessageBox.Show(
                                new ViewMessage
                                {
                                    Kind = ViewMessage.MessageKind.Warning,
                                    Text = string.Format(
                                        DisplayString.ErrorValueLowerThanAllowed,
                                        ViewModel.MinAllowedDate.ToString(
                                            "g", CultureInfo.CurrentCulture
                                        )
                                    )
                                }, null
                            );
                        }

                        ViewModel.IsValid = false;
                        ViewModel.RaisePropertyChanged("IsValid");
                    }
                }

                return false;
            }

            return true;
        }

        public bool IsValid => ViewModel.IsValid;

        /// <summary>
        /// ViewModel is null while the DateTime refresh has DataContext cleared, so selection
        /// changes fired then are ignored. A duplicate value returns before TooltipText is raised,
        /// but the tooltip is still refreshed when SuspendDateTimeChangedRaise blocks the event.
        /// </summary>
        private void ComboBoxDateComponent_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ViewModel != null)
            {
                if (!ViewModel.SuspendDateTimeChangedRaise)
                {
                    var d = DateTime != null ? DateTime.Value : System.DateTime.MinValue;
                    if (_lastRaisedEventDate == d)

                        return;
                    _lastRaisedEventDate = d;

                    // Only the date part is sent: a value at 14:30 arrives as midnight of the same
                    // day.
                    SelectedDateChanged(this, new SelectedDateChangedEventArgs(d.Date));
                }

                ViewModel.RaisePropertyChanged("TooltipText");
            }
        }

        private void ComboBoxTimeComponent_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Validate runs first without silent, so an invalid value may show the warning dialog,
            // and then neither the tooltip nor the event is updated.
            if (ViewModel != null && Validate())
            {
                ViewModel.RaisePropertyChanged("TooltipText");
                if (!ViewModel.SuspendDateTimeChangedRaise)
                {
                    var d = DateTime != null ? DateTime.Value : System.DateTime.MinValue;
                    if (_lastRaisedEventDate == d)

                        return;
                    _lastRaisedEventDate = d;

                    // Only the time part is sent, so 14:30 on any day arrives as 14:30:00.
                    SelectedTimeChanged(this, new SelectedTimeChangedEventArgs(d.TimeOfDay));
                }
            }
        }

        /// <summary>
        /// Focus in either combo box highlights both borders together, and losing focus resets
        /// both; a non-hit-testable picker keeps its look. FindResource throws if the style key is
        /// not found.
        /// </summary>
        private void ComboBoxTimeComponent_GotFocus(object sender, RoutedEventArgs e)
        {
            if (IsHitTestVisible)
            {
                var style = FindResource("BorderAccent2Style") as Style;
                BorderTime.Style = style;
                BorderDate.Style = style;
            }
        }

        private void ComboBoxTimeComponent_LostFocus(object sender, RoutedEventArgs e)
        {
            if (IsHitTestVisible)
            {
                var style = FindResource("BorderGrayStyle") as Style;
                BorderTime.Style = style;
                BorderDate.Style = style;
            }
        }

        private void ComboBoxDateComponent_GotFocus(object sender, RoutedEventArgs e)
        {
            if (IsHitTestVisible)
            {
                var style = FindResource("BorderAccent2Style") as Style;
                BorderTime.Style = style;
                BorderDate.Style = style;
            }
        }

        private void ComboBoxDateComponent_LostFocus(object sender, RoutedEventArgs e)
        {
            if (IsHitTestVisible)
            {
                var style = FindResource("BorderGrayStyle") as Style;
                BorderTime.Style = style;
                BorderDate.Style = style;
            }
        }

        private void TextBlockFromNow_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void TextBlockDateTime_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void TheDateTimePicker_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ViewModel.IsVisible = (bool)e.NewValue;
        }

        /// <summary>
        /// Expects at least twelve captions starting with January; extra entries are ignored, and a
        /// shorter array throws IndexOutOfRangeException after the earlier months were already set.
        /// Each caption is announced for binding, then copied into the matching entry of
        /// ViewModel.Months, which must hold twelve items.
        /// </summary>
        public string[] MonthCaptions
        {
            set
            {
                ViewModel.January = value[0];
                ViewModel.RaisePropertyChanged("January");
                ViewModel.February = value[1];
                ViewModel.RaisePropertyChanged("February");
                ViewModel.March = value[2];
                ViewModel.RaisePropertyChanged("March");
                ViewModel.April = value[3];
                ViewModel.RaisePropertyChanged("April");
                ViewModel.May = value[4];
                ViewModel.RaisePropertyChanged("May");
                ViewModel.June = value[5];
                ViewModel.RaisePropertyChanged("June");
                ViewModel.July = value[6];
                ViewModel.RaisePropertyChanged("July");
                ViewModel.August = value[7];
                ViewModel.RaisePropertyChanged("August");
                ViewModel.September = value[8];
                ViewModel.RaisePropertyChanged("September");
                ViewModel.October = value[9];
                ViewModel.RaisePropertyChanged("October");
                ViewModel.November = value[10];
                ViewModel.RaisePropertyChanged("November");
                ViewModel.December = value[11];
                ViewModel.RaisePropertyChanged("December");

                ViewModel.Months[0].SetDisplayValue(ViewModel.January);
                ViewModel.Months[1].SetDisplayValue(ViewModel.February);
                ViewModel.Months[2].SetDisplayValue(ViewModel.March);
                ViewModel.Months[3].SetDisplayValue(ViewModel.April);
                ViewModel.Months[4].SetDisplayValue(ViewModel.May);
                ViewModel.Months[5].SetDisplayValue(ViewModel.June);
                ViewModel.Months[6].SetDisplayValue(ViewModel.July);
                ViewModel.Months[7].SetDisplayValue(ViewModel.August);
                ViewModel.Months[8].SetDisplayValue(ViewModel.September);
                ViewModel.Months[9].SetDisplayValue(ViewModel.October);
                ViewModel.Months[10].SetDisplayValue(ViewModel.November);
                ViewModel.Months[11].SetDisplayValue(ViewModel.December);
            }
        }

        #endregion Methods
    }
}
