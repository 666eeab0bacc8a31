/*
 * A WPF user control that edits an optional date and time, keeping its state in a
 * DateTimePickerViewModel that it holds as its own DataContext. Public CLR and dependency
 * properties write through to that view model, and a date-time change sets DataContext to null and
 * back so bindings against it are re-evaluated. The combo box selection handlers raise
 * SelectedDateChanged or SelectedTimeChanged, skipping a value equal to the last one raised; the
 * time handler runs Validate first. OnRender collapses the date or time column when that part is
 * off and copies IsDate, IsTime and the FromNow text into the view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Jalsalio.UI.Resources.Strings;
using Jalsalio.UI.UserControls.ViewModel;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.UserControls.DateTimeDelegates;
using Jalsalio.UI.Utils;

namespace Jalsalio.UI.UserControls
{
    /// <summary>
    /// Interaction logic for DateTimePicker.xaml
    /// </summary>
    public partial class DateTimePicker : UserControl, IValidated
    {
        public DisplayString DisplayString { get; private set; }
 
        #region Dependency Properties
        /// <summary>
        /// Binding changes to DateTime go through OnDateTimeChanged into the view model; the view
        /// model is what the combo boxes actually edit.
        /// </summary>
        public static readonly DependencyProperty DateTimeProperty =
            DependencyProperty.Register("DateTime", typeof(DateTime?), typeof(DateTimePicker),
            new FrameworkPropertyMetadata(OnDateTimeChanged));

        private static void OnDateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (DateTimePicker)d;
            var value = (DateTime?)e.NewValue;
            // Values are compared first, so when the CLR getter pushes the view model's own value
            // back into this property, the callback does nothing.
            if (picker.ViewModel.DateTime != value)
            {
                picker.ViewModel.DateTime = value;
                // Assigning the same reference to DataContext raises no change, so it is cleared
                // and restored to make every binding read the new value.
                var vm = picker.DataContext;
                picker.DataContext = null;
                picker.DataContext = vm;
            }
        }

        public static readonly DependencyProperty IsTimeProperty =
                    DependencyProperty.Register("IsTime", typeof(bool), typeof(DateTimePicker),
            new FrameworkPropertyMetadata());

        public static readonly DependencyProperty IsDateProperty =
                   DependencyProperty.Register("IsDate", typeof(bool), typeof(DateTimePicker),
            new FrameworkPropertyMetadata());

        public static readonly DependencyProperty ValidationErrorStringProperty =
           DependencyProperty.Register("ValidationErrorString", typeof(string), typeof(DateTimePicker),
            new FrameworkPropertyMetadata());
        #endregion

        #region Properties Declaration
        /// <summary>
        /// Returns null if DataContext is replaced by another type; most members use it without a
        /// null check, and only the selection handlers test for null.
        /// </summary>
        private DateTimePickerViewModel ViewModel
        {
            get { return this.DataContext as DateTimePickerViewModel; }
        }
        
        public DateTime? DateTime 
        {
            get
            {
                // Reading copies the view model's value into the dependency property, so bound
                // targets catch up with edits made through the combo boxes; the callback then sees
                // equal values and stops.
                SetValue(DateTimeProperty, ViewModel.DateTime);
                return ViewModel.DateTime;
            }
            set
            {
                // SetValue runs first and, when the value differs, its callback already updates
                // the view model and resets DataContext; the next lines then repeat both steps
                // unconditionally.
                SetValue(DateTimeProperty, value);
                ViewModel.DateTime = value;
                var vm = DataContext;
                this.DataContext = null;
                this.DataContext = vm;
            }
        }

        public bool IsTime
        {
            get
            {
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
                // Reading also pushes the dependency property value into the view model as a side
                // effect.
                ViewModel.IsDate = ((bool)GetValue(IsDateProperty));
                return (bool)GetValue(IsDateProperty);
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
                ViewModel.ValidationErrorString = ((string)GetValue(ValidationErrorStringProperty));
                return (string)GetValue(ValidationErrorStringProperty);
            }
            set
            {
                SetValue(ValidationErrorStringProperty, value);
                ViewModel.ValidationErrorString = value;
            }
        }

        /// <summary>
        /// Not a dependency property: the value lives only in the view model, and each OnRender
        /// overwrites it from TextBlockFromNow.
        /// </summary>
        public bool FromNow
        {
            get { return ViewModel.FromNow; }
            set { ViewModel.FromNow = value; }
        }
        #endregion

        /// <summary>
        /// Public delegate fields rather than events; the constructor sets them to no-op lambdas so
        /// the handlers can invoke them without a null check, and assigning null makes those calls
        /// throw.
        /// </summary>
        public SelectedDateChangedDelegate SelectedDateChanged;
        public SelectedTimeChangedDelegate SelectedTimeChanged;
        /// <summary>
        /// Validate marks the view model invalid only when the current value differs from this; it
        /// starts one day before construction time.
        /// </summary>
        private DateTime _dateTimeWarned = System.DateTime.Now.AddDays(-1);
        /// <summary>
        /// Starts at MinValue, the same value the handlers use for a null DateTime, so with no
        /// value chosen the first selection change raises nothing: null gives MinValue, which
        /// equals this field, and the handler returns.
        /// </summary>
        private DateTime _lastRaisedEventDate = System.DateTime.MinValue;
        
        #region Constructor
        /// <summary>
        /// DataContext must be set before IsDate and IsTime, because their setters write into
        /// ViewModel and would throw on null; InitializeComponent comes last, so named elements
        /// exist only after it.
        /// </summary>
        public DateTimePicker()
        {
            DisplayString = new DisplayString();
            DataContext = new DateTimePickerViewModel();
            SelectedDateChanged = (arg, e) => { };
            SelectedTimeChanged = (arg, e) => { };
            IsDate = true;
            IsTime = true;
            InitializeComponent();
        }

        #endregion
        
        #region OnRender
        protected override void OnRender(DrawingContext drawingContext)
        {
            if (!IsDate)
            {
                ColumnDefinitionDate.Width = new GridLength(0);
            }
            if (!IsTime)
            {
                ColumnDefinitionTime.Width = new GridLength(0);
            }
            base.OnRender(drawingContext);
            // bool.Parse throws FormatException unless the text reads True or False, ignoring case
            // and surrounding spaces.
            ViewModel.FromNow = bool.Parse(this.TextBlockFromNow.Text);
            ViewModel.IsDate = IsDate;
            ViewModel.IsTime = IsTime;
            ViewModel.RaisePropertyChanged("TooltipText");
        }
        #endregion //End OnRender

        #region IValidated Interface

        /// <summary>
        /// A hidden picker, or one that ignores hit testing, always counts as valid. The view model
        /// is validated silently; the visible invalid flag is set only when silent is false, a
        /// value is present and it differs from _dateTimeWarned, yet false is returned either way.
        /// Reading DateTime here also syncs the dependency property.
        /// </summary>
        public bool Validate(bool silent = false)
        {
            if ((IsVisible) && (this.IsHitTestVisible))
            {
                if (!ViewModel.Validate(true))
                {
                    if (!silent)
                    {
                        if (DateTime != null)
                        {
                            if (_dateTimeWarned != DateTime.Value)
                            {
                                ViewModel.IsValid = false;
                                ViewModel.RaisePropertyChanged("IsValid");
                            }
                        }
                    }
                    return false;
                }
            }
            return true;
        }

        public bool IsValid
        {
            get { return ViewModel.IsValid; }
        }
        #endregion IValidated Interface

        #region Start Event Handling

        #region Selection and focus event Handling
        /// <summary>
        /// No validation happens here. When the view model suspends raising, only the tooltip is
        /// refreshed; when the value repeats the last raised one, the method returns before
        /// refreshing it. The event carries only the date part.
        /// </summary>
        private void ComboBoxDateComponent_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ViewModel != null)
            {
                if (!ViewModel.SuspendDateTimeChangedRaise)
                {
                    var dateTimeValue = (DateTime != null) ? DateTime.Value : System.DateTime.MinValue;
                    if (_lastRaisedEventDate == dateTimeValue)
                    {
                        return;
                    }
                    _lastRaisedEventDate = dateTimeValue;
                    SelectedDateChanged((object)this, new SelectedDateChangedEventArgs(dateTimeValue.Date));
                }
                ViewModel.RaisePropertyChanged("TooltipText");
            }
        }

        /// <summary>
        /// Runs Validate non-silently first, so an invalid selection raises nothing and leaves the
        /// tooltip as it was. It shares _lastRaisedEventDate with the date handler: if a date
        /// change already raised 10:30 on a given day, a time change that yields that same value is
        /// skipped.
        /// </summary>
        private void ComboBoxTimeComponent_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ViewModel != null)
            {
                if (Validate(false))
                {
                    ViewModel.RaisePropertyChanged("TooltipText");
                    if (!ViewModel.SuspendDateTimeChangedRaise)
                    {
                        var dateTimeValue = (DateTime != null) ? DateTime.Value : System.DateTime.MinValue;
                        if (_lastRaisedEventDate == dateTimeValue)
                        {
                            return;
                        }
                        _lastRaisedEventDate = dateTimeValue;
                        SelectedTimeChanged((object)this, new SelectedTimeChangedEventArgs(dateTimeValue.TimeOfDay));
                    }
                }
            }
        }

        /// <summary>
        /// Both borders get the accent style together, so focus on either combo box highlights the
        /// whole control; FindResource throws if the key cannot be resolved.
        /// </summary>
        private void ComboBoxTimeComponent_GotFocus(object sender, RoutedEventArgs e)
        {
            if (IsHitTestVisible)
            {
                var style = this.FindResource("BorderAccent2Style") as Style;
                BorderTime.Style = style;   
                BorderDate.Style = style;
            }
        }

        /// <summary>
        /// Restores the gray style on both borders; the date handlers below do the same for the
        /// date combo box.
        /// </summary>
        private void ComboBoxTimeComponent_LostFocus(object sender, RoutedEventArgs e)
        {
            if (IsHitTestVisible)
            {
                var style = this.FindResource("BorderGrayStyle") as Style;
                BorderTime.Style = style;
                BorderDate.Style = style; 
            }
        }

        private void ComboBoxDateComponent_GotFocus(object sender, RoutedEventArgs e)
        {
            if (IsHitTestVisible)
            {
                var style = this.FindResource("BorderAccent2Style") as Style;
                BorderTime.Style = style;
                BorderDate.Style = style;
            }
        }

        private void ComboBoxDateComponent_LostFocus(object sender, RoutedEventArgs e)
        {
            if (IsHitTestVisible)
            {
                var style = this.FindResource("BorderGrayStyle") as Style;
                BorderTime.Style = style;
                BorderDate.Style = style;
            }
        }
        #endregion

        private void TextBlockFromNow_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        private void TextBlockDateTime_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        private void TheDateTimePicker_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Mirrors the control's visibility into the view model.
            ViewModel.IsVisible = ((bool)e.NewValue);
        }
        #endregion

        /// <summary>
        /// Write-only; index 0 is January, and at least 12 entries are needed. A shorter array
        /// throws IndexOutOfRangeException after the earlier months have already been applied.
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

                // Pushes the new captions into the Months items shown in the list, which therefore
                // needs at least 12 entries in calendar order.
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
    }
}
