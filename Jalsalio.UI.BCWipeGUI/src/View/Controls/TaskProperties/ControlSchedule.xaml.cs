/*
 * A WPF user control lets the user pick how often a task runs from a regularity combo box, and
 * shows the matching tab (once, daily, weekly, monthly or by event), which hosts a nested schedule
 * control. Choosing an entry sets the view model's Kind, selects the tab, and then raises change
 * notifications for many derived view-model flags so bound elements re-read them. DataBind runs on
 * every render and whenever the combo box's data context changes; it points the selection back at
 * an entry from the view model's current entry list. Read-only state is pushed to the combo box,
 * the tab control and the five nested controls. Validation is handed to the nested control for the
 * active regularity.
 */
using Jalsalio.UI.BCWipeGUI.View.Controls.TaskProperties.Schedule;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.BCWipeGUI.ViewModel.Task;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ComboBox = Jalsalio.UI.UserControls.ComboBox;

namespace Jalsalio.UI.BCWipeGUI.View.Controls.TaskProperties
{
    /// <summary>
    ///     Interaction logic for ControlSchedule.xaml
    /// </summary>
    public partial class ControlSchedule : UserControl, Jalsalio.UI.UserControls.IValidated, Jalsalio.UI.UserControls.Interfaces.ICustomBindable
    {
        /// <summary>
        ///     Mouse Left Button Up Click
        /// </summary>
        public event MouseButtonEventHandler MouseLeftButtonClick;

        /// <summary>
        /// Resolved from the SimpleIoc container in the constructor; only used to supply the tab
        /// headers.
        /// </summary>
        private DisplayString DisplayString { get; set; }

        /// <summary>
        /// Starts empty and is overwritten from the parent view model's NextExecutionTimeDisplay
        /// each time SetReadOnly runs.
        /// </summary>
        public string NextExecutionTimeFixed { get; set; } = "";

        /// <summary>
        /// Null whenever DataContext is not a ScheduleViewModel. DataBind and DataBindToSource
        /// check for this, but SetReadOnly, Validate and SelectRegularityTabItem dereference it
        /// directly.
        /// </summary>
        private ScheduleViewModel ViewModel => this.DataContext as ScheduleViewModel;

        [Obsolete("The member is not intended to be called from the outside of implementing class")]
        public ViewModelBase ViewModelBase => this.DataContext as ViewModelBase;

        public ControlSchedule()
        {
            // Resolved before InitializeComponent, and the headers are assigned after it, because
            // the tab items only exist once the XAML has been loaded.
            DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();
            this.InitializeComponent();
            TabItemOnce.Header = DisplayString.Once;
            TabItemDaily.Header = DisplayString.Daily;
            TabItemWeekly.Header = DisplayString.Weekly;
            TabItemMonthly.Header = DisplayString.Monthly;
            TabItemByEvent.Header = DisplayString.ByEvent;
            // An empty handler means the Invoke in Schedule_MouseLeftButtonUp has a target even
            // when nobody has subscribed.
            this.MouseLeftButtonClick = (sender, args) => { };
            // Starts the combo box on its first regularity entry.
            this.ComboBoxRegularity.SelectedIndex = 0;

            // Passing true for handledEventsToo means mouse-ups that child controls have already
            // marked handled still reach Schedule_MouseLeftButtonUp.
            AddHandler(MouseLeftButtonUpEvent, new RoutedEventHandler(Schedule_MouseLeftButtonUp), true);
        }

        [Obsolete("The member is not intended to be called from the outside of implementing class")]
        public void DataBind()
        {
            // Nothing happens without a view model or a current selection.
            if (ViewModel != null && ViewModel.SelectedRegularityEntry != null)
            {
                UserControls.ViewModel.ListEntry.RegularityViewType oldViewType = (UserControls.ViewModel.ListEntry.RegularityViewType)ViewModel.SelectedRegularityEntry.Value;

                if (oldViewType != UserControls.ViewModel.ListEntry.RegularityViewType.AtStartupUserLogonLogoffShutdown)
                {
                    // The entry list may hold different instances from the stored selection, so
                    // the entry with the same view type is looked up again. FirstOrDefault yields
                    // null when no entry has that type.
                    ViewModel.SelectedRegularityEntry = ViewModel.RegularityEntries.FirstOrDefault(entry => (UserControls.ViewModel.ListEntry.RegularityViewType)entry.Value == oldViewType);

                    // Returns early, but the else branch below raises the same notification after
                    // the block.
                    ViewModel.RaisePropertyChanged(nameof(ViewModel.SelectedRegularityEntry));
                    return;
                }
                else
                {
                    // All event-based entries share one view type and differ only by Tag, so they
                    // are matched by Tag instead. The == here compares the object references.
                    object oldTag = ViewModel.SelectedRegularityEntry.Tag;
                    ViewModel.SelectedRegularityEntry = ViewModel.RegularityEntries.FirstOrDefault(entry => entry.Tag == oldTag);
                }

                ViewModel.RaisePropertyChanged(nameof(ViewModel.SelectedRegularityEntry));
            }
        }

        [Obsolete("The member is not intended to be called from the outside of implementing class")]
        public void DataBindToSource()
        {
            // Called after Kind changes so every flag derived from the schedule kind is re-read by
            // its bindings. Each call is a no-op when there is no view model.
            ViewModel?.RaisePropertyChanged(nameof(ViewModel.DaysOfWeek));
            ViewModel?.RaisePropertyChanged(nameof(ViewModel.IsInPast));
            ViewModel?.RaisePropertyChanged(nameof(ViewModel.IsNotRegularly));
            ViewModel?.RaisePropertyChanged(nameof(ViewModel.IsAlways));
            ViewModel?.RaisePropertyChanged(nameof(ViewModel.IsAsap));
            ViewModel?.RaisePropertyChanged(nameof(ViewModel.IsAssigned));
            ViewModel?.RaisePropertyChanged(nameof(ViewModel.IsByEvent));
            ViewModel?.RaisePropertyChanged(nameof(ViewModel.IsCalculated));
            ViewModel?.RaisePropertyChanged(nameof(ViewModel.IsEveryPeriod));
            ViewModel?.RaisePropertyChanged(nameof(ViewModel.IsMonthly));
            ViewModel?.RaisePropertyChanged(nameof(ViewModel.IsNotOnce));
            ViewModel?.RaisePropertyChanged(nameof(ViewModel.IsNotRegularly));
            ViewModel?.RaisePropertyChanged(nameof(ViewModel.IsNotRegularlyAndNotOnce));
            ViewModel?.RaisePropertyChanged(nameof(ViewModel.IsNotValid));
            ViewModel?.RaisePropertyChanged(nameof(ViewModel.IsOnceADay));
            ViewModel?.RaisePropertyChanged(nameof(ViewModel.IsOnceAMonth));
            ViewModel?.RaisePropertyChanged(nameof(ViewModel.IsOnceAWeek));
            ViewModel?.RaisePropertyChanged(nameof(ViewModel.IsOnDay));
            ViewModel?.RaisePropertyChanged(nameof(ViewModel.IsWeekly));
            ViewModel?.RaisePropertyChanged(nameof(ViewModel.IsWeeklyOrMonthly));
            ViewModel?.RaisePropertyChanged(nameof(ViewModel.IsWeeklyScheduleNeeded));
        }
        /// <summary>
        /// Registered with no change callback, so setting the value through a binding does not
        /// itself call SetReadOnly.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(nameof(IsReadOnly), typeof(bool), typeof(ControlSchedule), new FrameworkPropertyMetadata(default(PropertyChangedCallback)));
        public bool IsReadOnly
        {
            // Reading the property re-applies the stored value via SetReadOnly. A value that
            // arrived through a binding reaches the controls only when something reads it.
            get
            {
                bool value = (bool)GetValue(IsReadOnlyProperty);
                SetReadOnly(value);
                return value;
            }
            set
            {
                SetReadOnly(value);
                this.SetValue(IsReadOnlyProperty, value);
            }
        }

        /// <summary>
        /// DataBind runs on every render pass, so the combo selection is re-resolved against the
        /// entry list each time the control is redrawn.
        /// </summary>
        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            DataBind();
        }

        /// <summary>
        /// Requires ViewModel and its Parent to be non-null. The parent's current next-execution
        /// text is captured into NextExecutionTimeFixed first.
        /// </summary>
        private void SetReadOnly(bool readOnly = true)
        {
            NextExecutionTimeFixed = this.ViewModel.Parent.NextExecutionTimeDisplay;

            // The tab control is made unclickable and skipped by keyboard navigation instead of
            // being disabled.
            TabControlRegularityView.IsHitTestVisible = !readOnly;
            TabControlRegularityView.IsTabStop = !readOnly;

            ComboBoxRegularity.IsReadOnly = readOnly;
            ScheduleOnce.IsReadOnly = readOnly;
            ScheduleDaily.IsReadOnly = readOnly;
            ScheduleWeekly.IsReadOnly = readOnly;
            ScheduleMonthly.IsReadOnly = readOnly;
            ScheduleByEvent.IsReadOnly = readOnly;

            // The parent's next-execution text gets a change notification only when editing is
            // turned back on, so the displayed time can update again.
            if (readOnly == false)
            {
                this.ViewModel.Parent.RaisePropertyChanged(nameof(ViewModel.Parent.NextExecutionTimeDisplay));
            }
        }

        /// <summary>
        /// Forwards the refresh to each of the five nested schedule controls.
        /// </summary>
        public void Refresh()
        {
            ScheduleOnce.Refresh();
            ScheduleDaily.Refresh();
            ScheduleWeekly.Refresh();
            ScheduleMonthly.Refresh();
            ScheduleByEvent.Refresh();
        }

        /// <summary>
        ///     Validate data.
        /// </summary>
        /// <param name="silent">If TRUE, no dialog box is displayed in case of a validation error; otherwise, FALSE</param>
        /// <returns></returns>
        public bool Validate(bool silent = false)
        {
            // Only the control for the selected regularity is checked. For example, with Weekly
            // selected, an invalid daily setup is ignored and the result is ScheduleWeekly's.
            // Event-based and unlisted types return true without any check.
            switch (this.ViewModel.SelectedRegularityEntry.ViewType)
            {
                case UserControls.ViewModel.ListEntry.RegularityViewType.Once:
                    {
                        if (!ScheduleOnce.Validate(silent)) return false;
                        break;
                    }

                case UserControls.ViewModel.ListEntry.RegularityViewType.Daily:
                    {
                        if (!ScheduleDaily.Validate(silent)) return false;
                        break;
                    }

                case UserControls.ViewModel.ListEntry.RegularityViewType.Weekly:
                    {
                        if (!ScheduleWeekly.Validate(silent)) return false;
                        break;
                    }

                case UserControls.ViewModel.ListEntry.RegularityViewType.Monthly:
                    {
                        if (!ScheduleMonthly.Validate(silent)) return false;
                        break;
                    }

                case UserControls.ViewModel.ListEntry.RegularityViewType.AtStartupUserLogonLogoffShutdown: break;
            }

            return true;
        }

        /// <summary>
        /// Re-resolves the selection whenever the combo box gets a new data context.
        /// </summary>
        private void ComboBoxRegularity_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DataBind();
        }

        /// <summary>
        /// Maps the chosen entry's view type to both a ScheduleKind and a tab. View types not
        /// listed leave both unchanged.
        /// </summary>
        private void SelectRegularityTabItem(UserControls.ViewModel.ListEntry.RegularityListEntry entry)
        {
            switch (entry.ViewType)
            {
                case UserControls.ViewModel.ListEntry.RegularityViewType.Once:
                    ViewModel.Kind = ScheduleViewModel.ScheduleKind.Once;
                    TabItemOnce.IsSelected = true;
                    break;

                case UserControls.ViewModel.ListEntry.RegularityViewType.Daily:
                    ViewModel.Kind = ScheduleViewModel.ScheduleKind.Daily;
                    TabItemDaily.IsSelected = true;
                    break;

                case UserControls.ViewModel.ListEntry.RegularityViewType.Weekly:
                    ViewModel.Kind = ScheduleViewModel.ScheduleKind.Weekly;
                    TabItemWeekly.IsSelected = true;
                    break;

                case UserControls.ViewModel.ListEntry.RegularityViewType.Monthly:
                    ViewModel.Kind = ScheduleViewModel.ScheduleKind.Monthly;
                    TabItemMonthly.IsSelected = true;
                    break;

                case UserControls.ViewModel.ListEntry.RegularityViewType.AtStartupUserLogonLogoffShutdown:
                    // Event entries carry the specific event in Tag. A null Tag, or a value
                    // outside the three listed, falls back to AtStartup.
                    if (entry.Tag != null)
                    {
                        switch ((ScheduleViewModel.RegularityEvent)entry.Tag)
                        {
                            case ScheduleViewModel.RegularityEvent.Startup:
                                ViewModel.Kind = ScheduleViewModel.ScheduleKind.AtStartup;
                                break;
                            case ScheduleViewModel.RegularityEvent.Logon:
                                ViewModel.Kind = ScheduleViewModel.ScheduleKind.AtUserLogon;
                                break;
                            case ScheduleViewModel.RegularityEvent.LogoffShutdown:
                                ViewModel.Kind = ScheduleViewModel.ScheduleKind.AtUserLogoffShutdown;
                                break;
                            default:
                                ViewModel.Kind = ScheduleViewModel.ScheduleKind.AtStartup;
                                break;
                        }
                    }
                    else
                    {
                        ViewModel.Kind = ScheduleViewModel.ScheduleKind.AtStartup;
                    }

                    // All three event kinds share the by-event tab.
                    TabItemByEvent.IsSelected = true;
                    break;
            }
        }

        private void ComboBoxRegularity_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A change that only removes the selection adds no items and is ignored. Otherwise
            // only the first added item is used.
            if (e.AddedItems.Count == 0) return;
            UserControls.ViewModel.ListEntry.RegularityListEntry entry = e.AddedItems[0] as UserControls.ViewModel.ListEntry.RegularityListEntry;
            SelectRegularityTabItem(entry);

            // Runs after Kind has been set, so the derived flags are raised against the new kind.
            DataBindToSource();
        }

        /// <summary>
        /// Forwards every left mouse-up within the control as MouseLeftButtonClick, with this
        /// control as sender and null event arguments.
        /// </summary>
        public void Schedule_MouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            MouseLeftButtonClick.Invoke(this, null);
        }
    }
}
