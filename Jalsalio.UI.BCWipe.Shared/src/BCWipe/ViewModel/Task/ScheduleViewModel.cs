/*
 * Holds the editable state of one task-set schedule for the UI and converts it to and from the
 * stored Schedule model. A stored schedule comes in through the schedule-based constructor, which
 * sets Kind, the matching regularity entry and the period values. The explicit conversion to
 * Schedule reads them back, but it is driven by SelectedRegularityEntry rather than Kind, so the
 * two are kept in step separately. Display properties turn the state into localized text from the
 * container's DisplayString. Next-execution-time requests go to the main view model's model, keyed
 * by a view model id, and the parent TaskSetViewModel is told to refresh its next-execution
 * display.
 */
namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Task
{
    using System;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Ioc;
    using GalaSoft.MvvmLight.Messaging;
    using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Schedule;
    using Jalsalio.UI.MVVM.ViewModel;
    using Jalsalio.UI.UserControls.ViewModel.ListEntry;
    using Jalsalio.UI.Utils;
    using static Jalsalio.UI.Utils.DateTimeUtils;
    using ScheduleOnce = Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Schedule.ScheduleOnce;

    public partial class ScheduleViewModel : Jalsalio.UI.MVVM.ViewModel.ViewModelBase, IViewModel
    {
        /// <summary>
        /// Kind of trigger the schedule uses. Daily, Weekly and Monthly are the periodic kinds and
        /// the three At kinds are event-driven. OnDemand has no entry in RegularityEntries.
        /// </summary>
        public enum ScheduleKind
        {
            Once,
            Daily,
            Weekly,
            Monthly,
            AtStartup,
            AtUserLogon,
            AtUserLogoffShutdown,
            OnDemand,
        }

        #region Fields

        /// <summary>
        /// Backing field for SelectedRegularityEntry. It becomes null when SelectedRegularityName
        /// is set to a name that no entry has.
        /// </summary>
        private RegularityListEntry _SelectedRegularityEntry;

        /// <summary>
        /// Through the two properties, setting either flag to true clears the other one. Both false
        /// means the next execution time is shown.
        /// </summary>
        private bool _isCalculated;

        private bool _isNotValid;

        /// <summary>
        /// Backing field for Kind. The enum default makes a new instance start as Once.
        /// </summary>
        private ScheduleKind _kind;
        #endregion // Fields

        #region Properties

        public Jalsalio.UI.MVVM.ViewModel.ViewBindables ViewBindables { get; set; }

        /// <summary>
        /// Key for next-execution-time requests from SendNextExecutionTimeRequest when no other id
        /// is given. Copy gives each copy a fresh one from the main view model.
        /// </summary>
        public long ViewModelId { get; set; }

        /// <summary>
        /// Resolved from the IoC container in Initialize, before any localized list is filled.
        /// Every display property reads its strings from it.
        /// </summary>
        public DisplayString DisplayString { get; private set; }

        public BCWipeMainViewModel MainViewModel { get; set; }

        /// <summary>
        /// Owning task set. The parameterless constructor and Copy leave it null; task-set requests
        /// then throw, while display refreshes skip it.
        /// </summary>
        public TaskSetViewModel Parent { get; set; }

        /// <summary>
        /// Seven choices built by RefillLocalizedStringsDataSources in a fixed order, with Once
        /// first. Index 0 is the default and fallback selection.
        /// </summary>
        public ObservableCollection<RegularityListEntry> RegularityEntries { get; set; } = new ObservableCollection<RegularityListEntry>();

        /// <summary>
        /// Decides which sub-schedule the conversion to Schedule writes. The setter raises change
        /// notifications for the save button text and tooltip only, not for this property itself.
        /// </summary>
        public RegularityListEntry SelectedRegularityEntry
        {
            get => _SelectedRegularityEntry;
            set
            {
                _SelectedRegularityEntry = value;
                RaisePropertyChanged(nameof(this.SaveButtonText));
                RaisePropertyChanged(nameof(this.SaveButtonTooltip));
            }
        }

        /// <summary>
        /// Looks entries up by their localized DisplayValue, and the first match wins. A name that
        /// matches none, null included, clears the selection to null.
        /// </summary>
        public string SelectedRegularityName
        {
            get
            {
                if (SelectedRegularityEntry != null)
                {
                    return SelectedRegularityEntry.DisplayValue;
                }
                return null;
            }
            set
            {
                foreach (RegularityListEntry entry in RegularityEntries)
                {
                    if (entry.DisplayValue == value)
                    {
                        SelectedRegularityEntry = entry;
                        return;
                    }
                }
                SelectedRegularityEntry = null;
            }
        }

        /// <summary>
        /// Short time text for the schedule list. Once shows the ASAP label, a time for today
        /// through DisplayString, or otherwise short date and time ('g') in the current culture.
        /// Periodic kinds show only the time of day ('t'), event kinds show their label and
        /// OnDemand an empty string.
        /// </summary>
        public string DisplayDateTime
        {
            get
            {
                if (this.Kind == ScheduleKind.Once)
                {
                    if (this.IsAsap)
                        return this.DisplayString.Asap;
                    if (DateTime.Date == System.DateTime.Now.Date)
                    {
                        return this.DisplayString.GetDisplayDateTime(DateTime);
                    }
                    else
                    {
                        return DateTime.ToString("g", CultureInfo.CurrentCulture);
                    }
                }
                else if (this.Kind == ScheduleKind.Daily || this.Kind == ScheduleKind.Weekly || this.Kind == ScheduleKind.Monthly)
                {
                    return DateTime.ToString("t", CultureInfo.CurrentCulture);
                }
                else if (this.Kind == ScheduleKind.AtStartup)
                {
                    return this.DisplayString.AtStartup;
                }
                else if (this.Kind == ScheduleKind.AtUserLogoffShutdown)
                {
                    return this.DisplayString.AtUserLogoffShutdown;
                }
                else if (this.Kind == ScheduleKind.AtUserLogon)
                {
                    return this.DisplayString.AtUserLogon;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public bool IsNotOnce => (this.Kind != ScheduleKind.Once);

        public bool IsWeekly => (this.Kind == ScheduleKind.Weekly);

        public bool IsMonthly => (this.Kind == ScheduleKind.Monthly);

        public bool IsWeeklyOrMonthly => this.IsWeekly || this.IsMonthly;

        /// <summary>
        /// True when weekdays must be picked: always for Weekly, and for Monthly when SelectedDay
        /// is zero or negative (weekday mode).
        /// </summary>
        public bool IsWeeklyScheduleNeeded => (this.IsWeekly || (this.IsMonthly && !this.IsOnDay));

        /// <summary>
        /// True for every kind that is not event-driven, so for Once, the periodic kinds and
        /// OnDemand.
        /// </summary>
        public bool IsNotRegularly => !(this.IsByEvent);

        public bool IsNotRegularlyAndNotOnce => !(this.IsByEvent) && this.Kind != ScheduleKind.Once;

        /// <summary>
        /// Both compare strictly with the current time, so a Once time exactly equal to now is
        /// neither in the past nor assigned. ASAP Once schedules and every non-Once kind count as
        /// assigned.
        /// </summary>
        public bool IsInPast => !this.IsAsap && this.Kind == ScheduleKind.Once && DateTime < System.DateTime.Now;

        public bool IsAssigned => this.IsAsap || this.Kind != ScheduleKind.Once || DateTime > System.DateTime.Now;

        /// <summary>
        /// Setting true clears IsNotValid; setting false leaves IsNotValid unchanged.
        /// </summary>
        public bool IsCalculated
        {
            get => _isCalculated;
            set
            {
                if (value && _isNotValid)
                {
                    _isNotValid = false;
                }
                _isCalculated = value;
            }
        }

        /// <summary>
        /// Setting true clears IsCalculated; setting false leaves IsCalculated unchanged.
        /// </summary>
        public bool IsNotValid
        {
            get => _isNotValid;
            set
            {
                if (value && _isCalculated)
                {
                    _isCalculated = false;
                }
                _isNotValid = value;
            }
        }

        /// <summary>
        /// Shown only while neither IsCalculated nor IsNotValid is set.
        /// </summary>
        public bool IsNextExecutionTimeShown => !(_isCalculated || IsNotValid);

        /// <summary>
        /// Defaults to the current time rounded to the minute plus five minutes, evaluated when the
        /// instance is created. An ASAP Once schedule loaded from storage keeps this default
        /// because its StartTime is not read.
        /// </summary>
        public DateTime DateTime { get; set; } = DateTimeUtils.RoundToMinute(System.DateTime.Now).AddMinutes(5);

        /// <summary>
        /// New schedules start as ASAP.
        /// </summary>
        private bool _IsAsap = true;

        public bool IsAsap
        {
            get => _IsAsap;
            set
            {
                _IsAsap = value;
                RaisePropertyChanged(nameof(this.SaveButtonText));
                RaisePropertyChanged(nameof(this.SaveButtonTooltip));
            }
        }

        /// <summary>
        /// Gives "save and start" only for an ASAP Once schedule. That is why the setters of Kind,
        /// IsAsap and SelectedRegularityEntry raise notifications for this text and the tooltip.
        /// </summary>
        public string SaveButtonText
        {
            get
            {
                if (this.Kind == ScheduleKind.Once && this.IsAsap)
                {
                    return this.DisplayString.SaveAndStart;
                }
                else
                {
                    return this.DisplayString.Save;
                }
            }
        }

        public string SaveButtonTooltip
        {
            get
            {
                if (this.Kind == ScheduleKind.Once && this.IsAsap)
                {
                    return this.DisplayString.TooltipSaveAndStartTask;
                }
                else
                {
                    return this.DisplayString.TooltipSaveTaskSet;
                }
            }
        }

        public bool IsDaily => (this.Kind == ScheduleKind.Daily);

        /// <summary>
        /// Day interval for Daily. DetailsDisplay shows it only when it is greater than 1.
        /// </summary>
        public int EveryDays { get; set; } = 1;

        /// <summary>
        /// Written to the Schedule only for Once and event-driven schedules, as true or null, never
        /// false.
        /// </summary>
        public bool RemoveAfterWiping { get; set; }

        /// <summary>
        /// Ordinal day labels 1 to 31, rebuilt by RefillLocalizedStringsDataSources. Each entry
        /// carries its day number as index.
        /// </summary>
        public ObservableCollection<StringIndexedListEntry> Days { get; set; } = new ObservableCollection<StringIndexedListEntry>();

        /// <summary>
        /// Day of month for Monthly. 1 to 31 means on that day, and zero or less means weekday mode
        /// (see IsOnDay). The conversion stores 0 for any value that is not above zero.
        /// </summary>
        private int _selectedDay = 1;

        public int SelectedDay
        {
            get => _selectedDay;
            set
            {
                _selectedDay = value;
            }
        }

        public bool IsOnDay => (this.SelectedDay > 0);

        public int EveryWeeks { get; set; } = 1;

        /// <summary>
        /// The weekly text gets an every-N-weeks prefix only when EveryWeeks differs from 1. For
        /// example, 2 gives the prefix and 1 does not.
        /// </summary>
        public bool IsOnWeek => this.EveryWeeks != 1;

        /// <summary>
        /// Weekdays for Weekly, and for Monthly in weekday mode together with ItemsInARow.
        /// </summary>
        public ObservableCollection<System.DayOfWeek> DaysOfWeek { get; set; } = new ObservableCollection<System.DayOfWeek>();

        /// <summary>
        /// Joins the short plural day names with ', ' and cuts the last separator. For example,
        /// Monday and Friday give their two names separated by ', ', and an empty collection gives
        /// an empty string.
        /// </summary>
        public string DaysOfWeekDisplay
        {
            get
            {
                string result = string.Empty;
                foreach (System.DayOfWeek oDayOfWeek in this.DaysOfWeek)
                {
                    result += ScheduleViewModel.GetDayOfWeekDisplayShort(oDayOfWeek);
                    result += ", ";
                }
                if (result.Length >= 2)
                {
                    result = result.Substring(0, result.Length - 2);
                }

                return result;
            }
        }

        /// <summary>
        /// Positions used in Monthly weekday mode. Their text comes from
        /// StringUtils.GetOrdinalLong.
        /// </summary>
        public ObservableCollection<int> ItemsInARow { get; set; } = new ObservableCollection<int>();

        /// <summary>
        /// Each ordinal is uncapitalized, loses its last character and gets ', ' appended. The
        /// trailing separator is cut at the end, so an empty collection yields an empty string.
        /// </summary>
        public string ItemsInARowDisplay
        {
            get
            {
                string result = string.Empty;
                foreach (int iItemsInARow in this.ItemsInARow)
                {
                    result += StringUtils
                       .GetOrdinalLong(iItemsInARow, this.DisplayString.LastPlural, this.DisplayString.FirstPlural, this.DisplayString.SecondPlural,
                                       this.DisplayString.ThirdPlural, this.DisplayString.FourthPlural)
                       .UncapitalizeStart();
                    result = result.Substring(0, result.Length - 1);
                    result += ", ";
                }
                if (result.Length >= 2)
                {
                    result = result.Substring(0, result.Length - 2);
                }

                return result;
            }
        }

        /// <summary>
        /// All twelve months are selected by default. A stored monthly schedule replaces the
        /// collection.
        /// </summary>
        public ObservableCollection<MonthOfYear> MonthsOfYear { get; set; } = new ObservableCollection<MonthOfYear>
        {
            MonthOfYear.January,
            MonthOfYear.February,
            MonthOfYear.March,
            MonthOfYear.April,
            MonthOfYear.May,
            MonthOfYear.June,
            MonthOfYear.July,
            MonthOfYear.August,
            MonthOfYear.September,
            MonthOfYear.October,
            MonthOfYear.November,
            MonthOfYear.December
        };

        /// <summary>
        /// Frequency flags for event-driven schedules. The schedule-based constructor sets each one
        /// by comparing it with the stored Regularity.
        /// </summary>
        public bool IsOnceADay { get; set; }

        public bool IsOnceAWeek { get; set; }

        public bool IsOnceAMonth { get; set; }

        /// <summary>
        /// Starts true, so a new event schedule converts to Regularity.Always whatever the other
        /// flags hold.
        /// </summary>
        public bool IsAlways { get; set; } = true;

        /// <summary>
        /// Setting Kind does not change SelectedRegularityEntry, and the conversion to Schedule
        /// follows the entry. The setter also refreshes the save button text and tooltip.
        /// </summary>
        public ScheduleKind Kind
        {
            get => _kind;
            set
            {
                _kind = value;
                RaisePropertyChanged(nameof(this.SaveButtonText));
                RaisePropertyChanged(nameof(this.SaveButtonTooltip));
            }
        }

        /// <summary>
        /// Periodic labels end with ', ', while event labels carry no separator. Once and OnDemand
        /// give an empty string.
        /// </summary>
        public string DisplayKind
        {
            get
            {
                switch ( Kind )
                {
                    case ScheduleKind.Once:
                        return string.Empty;
                    case ScheduleKind.Daily:
                        return DisplayString.Daily + ", ";
                    case ScheduleKind.Weekly:
                        return DisplayString.Weekly + ", ";
                    case ScheduleKind.Monthly:
                        return DisplayString.Monthly + ", ";
                    case ScheduleKind.AtStartup:
                        return DisplayString.AtStartup;
                    case ScheduleKind.AtUserLogon:
                        return DisplayString.AtUserLogon;
                    case ScheduleKind.AtUserLogoffShutdown:
                        return DisplayString.AtUserLogoffShutdown;
                    default:
                        return string.Empty;
                }

            }
        }

        /// <summary>
        /// The periodic kinds. Once and OnDemand are the only kinds that fall in neither this group
        /// nor IsByEvent.
        /// </summary>
        public bool IsEveryPeriod => (this.Kind == ScheduleKind.Daily || this.Kind == ScheduleKind.Weekly || this.Kind == ScheduleKind.Monthly);

        public bool IsByEvent => (this.Kind == ScheduleKind.AtStartup || this.Kind == ScheduleKind.AtUserLogon || this.Kind == ScheduleKind.AtUserLogoffShutdown);

        public bool IsAtStartup => (this.Kind == ScheduleKind.AtStartup);

        public bool IsAtUserLogon => (this.Kind == ScheduleKind.AtUserLogon);

        public bool IsAtUserLogoffShutdown => (this.Kind == ScheduleKind.AtUserLogoffShutdown);
        #endregion // Properties

        #region Methods

        #region cTors
        /// <summary>
        /// Resolves the main view model from the container and leaves Parent null. As a result,
        /// SendTaskSetNextExecutionTimeRequest throws InvalidOperationException on this instance.
        /// </summary>
        public ScheduleViewModel()
        {
            MainViewModel = SimpleIoc.Default.GetInstance<BCWipeMainViewModel>();
            Initialize();
        }

        /// <summary>
        /// Uses the given main view model or falls back to the container's one. Initialize runs
        /// only after Parent is set.
        /// </summary>
        public ScheduleViewModel(TaskSetViewModel parent, BCWipeMainViewModel mainViewModel = null)
        {
            if (mainViewModel == null)
            {
                MainViewModel = SimpleIoc.Default.GetInstance<BCWipeMainViewModel>();
            }
            else
            {
                MainViewModel = mainViewModel;
            }
            Parent = parent;

            Initialize();
        }

        /// <summary>
        /// Builds the view model from a stored schedule, the reverse of the explicit conversion to
        /// Schedule: the sub-schedule that is set gives the kind, the selected regularity entry and
        /// its values. Without a stored schedule (null) the defaults of a new schedule stay.
        /// </summary>
        public ScheduleViewModel(Model.DAL.Schedule.Schedule schedule, TaskSetViewModel parent, BCWipeMainViewModel mainViewModel = null)
            : this(parent, mainViewModel)
        {
            if (schedule == null)
            {
                return;
            }
            // Receives the matching event sub-schedule inside the conditions below and stays null
            // for every other kind. That way the frequency block below runs only for event kinds.
            ScheduleRegularly byEvent = null;
            // Sub-schedules are tested in this order, and the first non-null one decides the kind.
            // Any later ones are ignored.
            if (schedule.ScheduleOnce != null)
            {
                Kind = ScheduleKind.Once;
                IsAsap = schedule.ScheduleOnce.Asap;
                // ASAP keeps the default DateTime, since the stored StartTime is not read.
                if (!IsAsap)
                {
                    DateTime = schedule.ScheduleOnce.StartTime;
                }
                // A null stored flag reads as false.
                RemoveAfterWiping = schedule.ScheduleOnce.RemoveAfterWiping == true;
            }
            else if (schedule.ScheduleDaily != null)
            {
                Kind = ScheduleKind.Daily;
                DateTime = schedule.ScheduleDaily.StartTime;
                EveryDays = schedule.ScheduleDaily.EveryDays;
            }
            else if (schedule.ScheduleWeekly != null)
            {
                Kind = ScheduleKind.Weekly;
                DateTime = schedule.ScheduleWeekly.StartTime;
                EveryWeeks = schedule.ScheduleWeekly.EveryWeeks;
                DaysOfWeek = new ObservableCollection<System.DayOfWeek>(schedule.ScheduleWeekly.DaysOfWeek);
            }
            else if (schedule.ScheduleMonthly != null)
            {
                Kind = ScheduleKind.Monthly;
                DateTime = schedule.ScheduleMonthly.StartTime;
                MonthsOfYear = new ObservableCollection<MonthOfYear>(schedule.ScheduleMonthly.MonthsOfYear);
                // EveryDays holds the day of month here. A value of 0 switches to weekday mode,
                // which loads the weekdays and their positions instead.
                SelectedDay = schedule.ScheduleMonthly.EveryDays;
                if (!IsOnDay)
                {
                    DaysOfWeek = new ObservableCollection<System.DayOfWeek>(schedule.ScheduleMonthly.DaysOfWeek);
                    ItemsInARow = new ObservableCollection<int>(schedule.ScheduleMonthly.ItemsInARow);
                }
            }
            else if ((byEvent = schedule.ScheduleAtUserLogon) != null)
            {
                Kind = ScheduleKind.AtUserLogon;
            }
            else if ((byEvent = schedule.ScheduleAtStartup) != null)
            {
                Kind = ScheduleKind.AtStartup;
            }
            else if ((byEvent = schedule.ScheduleAtUserLogoffShutdown) != null)
            {
                Kind = ScheduleKind.AtUserLogoffShutdown;
            }
            else if (schedule.ScheduleOnDemand != null)
            {
                Kind = ScheduleKind.OnDemand;
            }

            if (byEvent != null)
            {
                IsAlways = byEvent.When == Regularity.Always;
                IsOnceADay = byEvent.When == Regularity.OnceADay;
                IsOnceAWeek = byEvent.When == Regularity.OnceAWeek;
                IsOnceAMonth = byEvent.When == Regularity.OnceAMonth;
                RemoveAfterWiping = byEvent.RemoveAfterWiping == true;
            }

            // OnDemand has no regularity entry, so the selection stays on the first one, Once.
            RegularityViewType viewType = Kind == ScheduleKind.Daily ? RegularityViewType.Daily :
                Kind == ScheduleKind.Weekly ? RegularityViewType.Weekly :
                Kind == ScheduleKind.Monthly ? RegularityViewType.Monthly :
                IsByEvent ? RegularityViewType.ByEvent : RegularityViewType.Once;
            // Only the event kinds need a moment, because their three entries all share
            // ViewType.ByEvent.
            RegularityMoment? moment = Kind == ScheduleKind.AtUserLogon ? RegularityMoment.Logon :
                Kind == ScheduleKind.AtStartup ? RegularityMoment.Startup :
                Kind == ScheduleKind.AtUserLogoffShutdown ? RegularityMoment.LogoffShutdown : (RegularityMoment?)null;
            // First throws if no entry matches. The chained constructor's Initialize has already
            // filled all seven entries, so every kind finds one.
            SelectedRegularityEntry = RegularityEntries.First(entry => entry.ViewType == viewType && (moment == null || (RegularityMoment)entry.Tag == moment));
        }
        #endregion // cTors

        /// <summary>
        /// Used for a task set not yet stored. With a request, it sends the current schedule for
        /// calculation and refreshes the parent's next-execution text; without one, it refreshes
        /// the parent's fixed text. Either way it then raises the parent's display, this instance's
        /// display properties and the parent's ScheduleViewModel. With a request and no Parent, it
        /// throws before anything is raised.
        /// </summary>
        public void ActualizeNextExecutionTimeDisplay(bool requestNextExecutionTime = true)
        {
            if(requestNextExecutionTime)
            {
                SendTaskSetNextExecutionTimeRequest();
                SetCalculatedDisplayMode();
            }
            else
            {
                Parent?.RaisePropertyChanged(nameof(Parent.NextExecutionTimeFixed));
            }
            Parent?.RaisePropertyChanged(nameof(Parent.NextExecutionTimeDisplay));
            RaiseDisplayPropertiesChanged();
            Parent?.RaisePropertyChanged(nameof(Parent.ScheduleViewModel));
        }

        /// <summary>
        /// Follows the same sequence as ActualizeNextExecutionTimeDisplay, but the request names
        /// the stored task set by its Id instead of sending this schedule.
        /// </summary>
        public void ActualizeNextExecutionTimeDisplayForExistingTaskSet(bool requestNextExecutionTime = true)
        {
            if(requestNextExecutionTime)
            {
                SendTaskSetNextExecutionTimeRequest(true);
                SetCalculatedDisplayMode();
            }
            else
            {
                Parent?.RaisePropertyChanged(nameof(Parent.NextExecutionTimeFixed));
            }
            Parent?.RaisePropertyChanged(nameof(Parent.NextExecutionTimeDisplay));
            RaiseDisplayPropertiesChanged();
            Parent?.RaisePropertyChanged(nameof(Parent.ScheduleViewModel));
        }

        /// <summary>
        /// Raises only these six properties. FullDisplay, DetailsDisplay and the save button texts
        /// are not refreshed here.
        /// </summary>
        public void RaiseDisplayPropertiesChanged()
        {
            RaisePropertyChanged(nameof(this.DisplayDateTime));
            RaisePropertyChanged(nameof(this.DisplayKind));
            RaisePropertyChanged(nameof(this.IsNotOnce));
            RaisePropertyChanged(nameof(this.IsWeekly));
            RaisePropertyChanged(nameof(this.IsNotRegularlyAndNotOnce));
            RaisePropertyChanged(nameof(this.IsNotRegularly));
        }

        /// <summary>
        /// Requires Parent, whose ViewModelId keys the request. A new task set sends a Schedule
        /// converted from this view model; an existing one sends the parent's Id instead.
        /// </summary>
        public void SendTaskSetNextExecutionTimeRequest(bool isTaskSetExisting = false)
        {
            TaskSetViewModel oPar = Parent;
            if (oPar == null)
            {
                throw new InvalidOperationException();
            }
            else
            {
                if (!isTaskSetExisting)
                {
                    MainViewModel.Model.SendEventNextExecutionTime(oPar.ViewModelId, (Model.DAL.Schedule.Schedule)this, null);
                }
                else
                {
                    MainViewModel.Model.SendEventNextExecutionTime(oPar.ViewModelId, oPar.Id);
                }
            }
        }

        /// <summary>
        /// Works without Parent. It keys the request by the given id or by this instance's
        /// ViewModelId, and always sends the converted schedule.
        /// </summary>
        public void SendNextExecutionTimeRequest(long? viewModelId = null)
        {
            if (viewModelId != null)
            {
                MainViewModel.Model.SendEventNextExecutionTime((long)viewModelId, (Model.DAL.Schedule.Schedule)this, null);
            }
            else
            {
                MainViewModel.Model.SendEventNextExecutionTime(ViewModelId, (Model.DAL.Schedule.Schedule)this, null);
            }
        }


        /// <summary>
        /// Only raises the parent's NextExecutionTimeDisplay; it does not change IsCalculated.
        /// </summary>
        public void SetCalculatedDisplayMode()
        {
            if (Parent != null)
            {
                Parent.RaisePropertyChanged(nameof(Parent.NextExecutionTimeDisplay));
            }
        }

        /// <summary>
        /// Sets the parent's next execution time to DateTimeUtils.DateTimeNotValid and shows the
        /// not-enough-data warning as fixed text. Nothing happens without Parent.
        /// </summary>
        public void SetNotEnoughDataDisplayMode()
        {
            if (Parent != null)
            {
                Parent.NextExecutionTime = DateTimeUtils.DateTimeNotValid;
                Parent.RaisePropertyChanged(nameof(Parent.NextExecutionTimeDisplay));
                Parent.NextExecutionTimeFixed = DisplayString.WarningNotEnoughValidDataSupplied;
                Parent.RaisePropertyChanged(nameof(Parent.NextExecutionTimeFixed));
            }
        }

        /// <summary>
        /// DisplayString must be resolved first, because the refill reads localized strings from
        /// it. On the first call no entry is selected yet, so the refill also falls back to entry
        /// 0.
        /// </summary>
        private void Initialize()
        {
            DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();
            RefillLocalizedStringsDataSources();
            SelectedRegularityEntry = RegularityEntries[0];
            SelectedDay = 1; // Default value is 1, not 0, because 0 for this is "not on the day".
        }

        /// <summary>
        /// Rebuilds both localized lists, for example after a language change, and reselects the
        /// entry that matches the previous selection.
        /// </summary>
        public void RefillLocalizedStringsDataSources()
        {
            RegularityEntries.Clear();
            // Order matters here: index 0 (Once) is the default and the fallback selection.
            RegularityEntries.Add(new RegularityListEntry(DisplayString.Once, RegularityViewType.Once));
            RegularityEntries.Add(new RegularityListEntry(DisplayString.Daily, RegularityViewType.Daily));
            RegularityEntries.Add(new RegularityListEntry(DisplayString.Weekly, RegularityViewType.Weekly));
            RegularityEntries.Add(new RegularityListEntry(DisplayString.Monthly, RegularityViewType.Monthly));
            RegularityEntries.Add(new RegularityListEntry(DisplayString.AtUserLogon, RegularityViewType.ByEvent, RegularityMoment.Logon));
            RegularityEntries.Add(new RegularityListEntry(DisplayString.AtStartup, RegularityViewType.ByEvent, RegularityMoment.Startup));
            RegularityEntries.Add(new RegularityListEntry(DisplayString.AtUserLogoffShutdown, RegularityViewType.ByEvent, RegularityMoment.LogoffShutdown));
            // Keeps the previous choice across a language refill by matching on ViewType. All
            // three event entries share ViewType.ByEvent, so they are also matched on their Tag.
            RegularityListEntry oPar = RegularityEntries.FirstOrDefault(delegate (RegularityListEntry entry)
            {
                return SelectedRegularityEntry != null && entry.ViewType == SelectedRegularityEntry.ViewType && object.Equals(entry.Tag, SelectedRegularityEntry.Tag);
            });
            SelectedRegularityEntry = oPar != null ? oPar : RegularityEntries[0];

            // Each day from 1 to 31 gets its ordinal label, indexed by the day number.
            Days.Clear();
            for (int i = 1; i <= 31; i++)
            {
                Days.Add(new StringIndexedListEntry(i, StringUtils
                    .GetOrdinal(i, DisplayString.LastCapsStart, DisplayString.OrdinalFirstEnding, DisplayString.OrdinalSecondEnding, DisplayString.OrdinalThirdEnding, DisplayString.OrdinalCommonEnding)));
            }
        }

        /// <summary>
        /// Selects the local entry that matches entryToSelect, which may belong to another list.
        /// Non-event entries match on view type and event entries on Tag. With no match, the
        /// selection stays unchanged; a Value that is not a RegularityViewType throws on the cast.
        /// </summary>
        public void SelectRegularityEntry(RegularityListEntry entryToSelect)
        {
            if ((RegularityViewType)entryToSelect.Value != RegularityViewType.ByEvent)
            {
                foreach (RegularityListEntry entry in RegularityEntries)
                {
                    if (entry.Value is RegularityViewType type && type == (RegularityViewType)entryToSelect.Value)
                    {
                        SelectedRegularityEntry = entry;
                        return;
                    }
                }
            }
            else
            {
                foreach (RegularityListEntry entry in RegularityEntries)
                {
                    if (entry.Value is RegularityViewType type && entry.Tag == entryToSelect.Tag)
                    {
                        SelectedRegularityEntry = entry;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a Schedule with at most one sub-schedule set, chosen by SelectedRegularityEntry
        /// rather than Kind. For example, an OnDemand schedule stays on the Once entry and so
        /// converts to a ScheduleOnce. A Value that is not a RegularityViewType yields a Schedule
        /// with no sub-schedule, and an unknown view type yields null.
        /// </summary>
        public static explicit operator Model.DAL.Schedule.Schedule(ScheduleViewModel viewModel)
        {
            Model.DAL.Schedule.Schedule oResult = new Model.DAL.Schedule.Schedule();

            if (viewModel.SelectedRegularityEntry.Value is RegularityViewType)
            {
                switch ((RegularityViewType)viewModel.SelectedRegularityEntry.Value)
                {
                    case RegularityViewType.Once:
                        oResult.ScheduleOnce = new ScheduleOnce();
                        oResult.ScheduleOnce.StartTime = viewModel.DateTime;
                        oResult.ScheduleOnce.Asap = viewModel.IsAsap;
                        // RemoveAfterWiping is stored as true or null, never false, here and for
                        // the event schedules.
                        oResult.ScheduleOnce.RemoveAfterWiping = viewModel.RemoveAfterWiping ? (bool?)true : null;
                        break;
                    case RegularityViewType.Daily:
                        oResult.ScheduleDaily = new ScheduleDaily();
                        oResult.ScheduleDaily.StartTime = viewModel.DateTime;
                        oResult.ScheduleDaily.EveryDays = viewModel.EveryDays;
                        break;
                    case RegularityViewType.Weekly:
                        oResult.ScheduleWeekly = new ScheduleWeekly();
                        oResult.ScheduleWeekly.StartTime = viewModel.DateTime;
                        oResult.ScheduleWeekly.EveryWeeks = viewModel.EveryWeeks;
                        oResult.ScheduleWeekly.DaysOfWeek = viewModel.DaysOfWeek;
                        break;
                    case RegularityViewType.Monthly:
                        oResult.ScheduleMonthly = new ScheduleMonthly();
                        oResult.ScheduleMonthly.StartTime = viewModel.DateTime;
                        oResult.ScheduleMonthly.MonthsOfYear = viewModel.MonthsOfYear;
                        // EveryDays 0 marks weekday mode when the schedule-based constructor reads
                        // it back. For example, SelectedDay 15 stores 15, while SelectedDay 0
                        // stores 0 plus the weekdays and their positions.
                        if (viewModel.IsOnDay)
                        {
                            oResult.ScheduleMonthly.EveryDays = viewModel.SelectedDay;
                        }
                        else
                        {
                            oResult.ScheduleMonthly.EveryDays = 0;
                            oResult.ScheduleMonthly.DaysOfWeek = viewModel.DaysOfWeek;
                            oResult.ScheduleMonthly.ItemsInARow = viewModel.ItemsInARow;
                        }
                        break;
                    case RegularityViewType.ByEvent:
                        // The entry's Tag tells the three event entries apart. A null or unmatched
                        // Tag falls back to an AtUserLogon schedule.
                        if (viewModel.SelectedRegularityEntry.Tag != null && (RegularityMoment)viewModel.SelectedRegularityEntry.Tag == RegularityMoment.Logon)
                        {
                            oResult.ScheduleAtUserLogon = new ScheduleRegularly();
                            // IsAlways takes precedence, then once a day, then once a week.
                            // Anything else becomes OnceAMonth, so IsOnceAMonth is never read here.
                            oResult.ScheduleAtUserLogon.When = viewModel.IsAlways ? Regularity.Always :
                                (viewModel.IsOnceADay ? Regularity.OnceADay :
                                (viewModel.IsOnceAWeek ? Regularity.OnceAWeek : Regularity.OnceAMonth));
                            oResult.ScheduleAtUserLogon.RemoveAfterWiping = viewModel.RemoveAfterWiping ? (bool?)true : null;
                        }
                        else if (viewModel.SelectedRegularityEntry.Tag != null && (RegularityMoment)viewModel.SelectedRegularityEntry.Tag == RegularityMoment.Startup)
                        {
                            oResult.ScheduleAtStartup = new ScheduleRegularly();
                            oResult.ScheduleAtStartup.When = viewModel.IsAlways ? Regularity.Always :
                                (viewModel.IsOnceADay ? Regularity.OnceADay :
                                (viewModel.IsOnceAWeek ? Regularity.OnceAWeek : Regularity.OnceAMonth));
                            oResult.ScheduleAtStartup.RemoveAfterWiping = viewModel.RemoveAfterWiping ? (bool?)true : null;
                        }
                        else if (viewModel.SelectedRegularityEntry.Tag != null && (RegularityMoment)viewModel.SelectedRegularityEntry.Tag == RegularityMoment.LogoffShutdown)
                        {
                            oResult.ScheduleAtUserLogoffShutdown = new ScheduleRegularly();
                            oResult.ScheduleAtUserLogoffShutdown.When = viewModel.IsAlways ? Regularity.Always :
                                (viewModel.IsOnceADay ? Regularity.OnceADay :
                                (viewModel.IsOnceAWeek ? Regularity.OnceAWeek : Regularity.OnceAMonth));
                            oResult.ScheduleAtUserLogoffShutdown.RemoveAfterWiping = viewModel.RemoveAfterWiping ? (bool?)true : null;
                        }
                        else
                        {
                            oResult.ScheduleAtUserLogon = new ScheduleRegularly();
                            oResult.ScheduleAtUserLogon.When = viewModel.IsAlways ? Regularity.Always :
                                (viewModel.IsOnceADay ? Regularity.OnceADay :
                                (viewModel.IsOnceAWeek ? Regularity.OnceAWeek : Regularity.OnceAMonth));
                            oResult.ScheduleAtUserLogon.RemoveAfterWiping = viewModel.RemoveAfterWiping ? (bool?)true : null;
                        }
                        break;
                    default:
                        return null;
                }
            }

            return oResult;
        }

        /// <summary>
        /// Takes over another ScheduleViewModel's values and ignores other view model types. The
        /// collections, RegularityEntries included, are assigned as references, so both instances
        /// then share them. ViewModelId, Parent and MainViewModel are left as they are.
        /// </summary>
        public void UpdateFrom(IViewModel viewModel, bool preserveCheckedElements = false)
        {
            if (viewModel is ScheduleViewModel scheduleViewModel)
            {
                this.DateTime = scheduleViewModel.DateTime;
                this.Kind = scheduleViewModel.Kind;
                this.IsAsap = scheduleViewModel.IsAsap;
                this.EveryDays = scheduleViewModel.EveryDays;
                this.EveryWeeks = scheduleViewModel.EveryWeeks;
                this.SelectedDay = scheduleViewModel.SelectedDay;
                this.IsAlways = scheduleViewModel.IsAlways;
                this.IsOnceADay = scheduleViewModel.IsOnceADay;
                this.IsOnceAMonth = scheduleViewModel.IsOnceAMonth;
                this.IsOnceAWeek = scheduleViewModel.IsOnceAWeek;
                this.Days = scheduleViewModel.Days;
                this.ItemsInARow = scheduleViewModel.ItemsInARow;
                this.DaysOfWeek = scheduleViewModel.DaysOfWeek;
                this.MonthsOfYear = scheduleViewModel.MonthsOfYear;
                this.RegularityEntries = scheduleViewModel.RegularityEntries;
                // This check keeps the cast inside SelectRegularityEntry from throwing. The
                // matching entry is then looked up in the now shared list.
                if (scheduleViewModel.SelectedRegularityEntry.Value is RegularityViewType)
                {
                    this.SelectRegularityEntry(scheduleViewModel.SelectedRegularityEntry);
                }
            }
        }

        /// <summary>
        /// Round-trips through Schedule and the schedule-based constructor, with no Parent and the
        /// container's main view model, and gives the copy a new ViewModelId. Anything Schedule
        /// does not store returns to its default, such as the DateTime of an ASAP Once schedule.
        /// </summary>
        public ScheduleViewModel Copy()
        {
            ScheduleViewModel oResult = new ScheduleViewModel((Model.DAL.Schedule.Schedule)this, null, null);
            oResult.ViewModelId = MainViewModel.GetNewViewModelId();
            return oResult;
        }

        /// <summary>
        /// The IViewModel clone is the same round-trip copy.
        /// </summary>
        public IViewModel Clone()
        {
            return Copy();
        }

        /// <summary>
        /// Not supported: calling any of these three IViewModel members throws
        /// NotSupportedException.
        /// </summary>
        public void ProcessDalObject(MVVM.Model.DAL.DalObject dalObject)
        {
            throw new NotSupportedException();
        }

        public void RaisePropertiesChanged()
        {
            throw new NotSupportedException();
        }

        public void ApplyRecentValues()
        {
            throw new NotSupportedException();
        }

        #region PSEUDOCONST ENUMBOX

        /// <summary>
        /// Returns the label of the first set flag among once a day, once a week and once a month.
        /// IsAlways alone, or no flag at all, gives an empty string.
        /// </summary>
        private string PeriodityDisplay
        {
            get
            {
                if (this.IsOnceADay)
                    return DisplayString.OnceADay;

                if (this.IsOnceAWeek)
                    return DisplayString.OnceAWeek;

                if (this.IsOnceAMonth)
                    return DisplayString.OnceAMonth;

                return string.Empty;
            }
        }

        /// <summary>
        /// Detail text without the kind label. An expired Once time gives the not-assigned text
        /// before any kind is considered.
        /// </summary>
        public string DetailsDisplay
        {
            get
            {
                if (IsInPast)
                {
                    return DisplayString.NotAssigned;
                }
                if (this.Kind == ScheduleKind.Once)
                {
                    if (this.IsAsap)
                        return this.DisplayString.Asap;

                    // The 'f' format uses the current culture and gives the long date with a short
                    // time.
                    return (DateTime).ToString("f");
                }
                else if (this.Kind == ScheduleKind.Daily)
                {
                    // Daily reads IsOnDay, which depends on SelectedDay. With the default day 1,
                    // it gives the time and a space, then the every-days text and another space
                    // when EveryDays is above 1, for example for EveryDays 3.
                    return (this.IsOnDay
                                ? string.Format(this.DisplayString.AtTime, DateTime.ToString("t")) + " " +
                                  (EveryDays > 1 ? string.Format(this.DisplayString.EveryDays, EveryDays).UncapitalizeStart() + " " : string.Empty)
                                : string.Format(this.DisplayString.AtTime, DateTime.ToString("t"))).CapitalizeStart();
                }
                else if (this.Kind == ScheduleKind.Weekly)
                {
                    // With EveryWeeks 2 the text starts with the every-weeks phrase, followed by
                    // the uncapitalized day-and-time phrase. With 1 it has only the latter.
                    return (this.IsOnWeek
                                ? string.Format(this.DisplayString.EveryWeeks, EveryWeeks) + " " +
                                  string.Format(this.DisplayString.OnDayAtTime, DaysOfWeekDisplay, DateTime.ToString("t")).UncapitalizeStart()
                                : string.Format(this.DisplayString.OnDayAtTime, DaysOfWeekDisplay, DateTime.ToString("t"))).CapitalizeStart();
                }
                else if (this.Kind == ScheduleKind.Monthly)
                {
                    // Day mode names the ordinal day through StringUtils.GetOrdinal, for example
                    // for SelectedDay 3. Weekday mode combines ItemsInARowDisplay and
                    // DaysOfWeekDisplay with the time.
                    if (this.IsOnDay)
                        return string.Format(this.DisplayString.OnOrdinalDayAtTime,
                            StringUtils.GetOrdinal(SelectedDay, DisplayString.LastCapsStart, DisplayString.OrdinalFirstEnding, DisplayString.OrdinalSecondEnding, DisplayString.OrdinalThirdEnding, DisplayString.OrdinalCommonEnding),
                            DateTime.ToString("t"));
                    else
                        return string.Format(this.DisplayString.OnWeekDaysAtTime, ItemsInARowDisplay, DaysOfWeekDisplay, DateTime.ToString("t"));
                }
                else if (this.Kind == ScheduleKind.AtStartup || this.Kind == ScheduleKind.AtUserLogon || this.Kind == ScheduleKind.AtUserLogoffShutdown)
                {
                    return this.DisplayString.ByEvent;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gives the kind label, ': ' and the uncapitalized detail text. ASAP Once shows only the
        /// ASAP label, and event kinds name their event instead of the details.
        /// </summary>
        public string FullDisplay
        {
            get
            {
                // IsInPast is already false for ASAP schedules, so this matches only an expired
                // Once time.
                if (!IsAsap && IsInPast)
                {
                    return DisplayString.NotAssigned;
                }
                if (this.Kind == ScheduleKind.Once)
                {
                    if (this.IsAsap)
                        return this.DisplayString.Asap;

                    return DisplayString.AtSetTime.CapitalizeStart() + ": " + DetailsDisplay.UncapitalizeStart();
                }
                else if (this.Kind == ScheduleKind.Daily)
                {
                    return this.DisplayString.Daily.CapitalizeStart() + ": " + DetailsDisplay.UncapitalizeStart();
                }
                else if (this.Kind == ScheduleKind.Weekly)
                {
                    return this.DisplayString.Weekly.CapitalizeStart() + ": " + DetailsDisplay.UncapitalizeStart();
                }
                else if (this.Kind == ScheduleKind.Monthly)
                {
                    return this.DisplayString.Monthly.CapitalizeStart() + ": " + DetailsDisplay.UncapitalizeStart();
                }
                else if (this.Kind == ScheduleKind.AtStartup)
                {
                    return this.DisplayString.ByEvent.CapitalizeStart() + ": " + this.DisplayString.AtStartup.UncapitalizeStart();
                }
                else if (this.Kind == ScheduleKind.AtUserLogon)
                {
                    return this.DisplayString.ByEvent.CapitalizeStart() + ": " + this.DisplayString.AtUserLogon.UncapitalizeStart();
                }
                else if (this.Kind == ScheduleKind.AtUserLogoffShutdown)
                {
                    return this.DisplayString.ByEvent.CapitalizeStart() + ": " + this.DisplayString.AtUserLogoffShutdown.UncapitalizeStart();
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Static, so it resolves DisplayString from the container on each call. Values outside the
        /// seven days give an empty string.
        /// </summary>
        public static string GetDayOfWeekDisplayShort(System.DayOfWeek dayOfWeek)
        {
            var simple = SimpleIoc.Default.GetInstance<DisplayString>();
            switch (dayOfWeek)
            {
                case System.DayOfWeek.Sunday:
                    return simple.SundayPlural;
                case System.DayOfWeek.Monday:
                    return simple.MondayPlural;
                case System.DayOfWeek.Tuesday:
                    return simple.TuesdayPlural;
                case System.DayOfWeek.Wednesday:
                    return simple.WednesdayPlural;
                case System.DayOfWeek.Thursday:
                    return simple.ThursdayPlural;
                case System.DayOfWeek.Friday:
                    return simple.FridayPlural;
                case System.DayOfWeek.Saturday:
                    return simple.SaturdayPlural;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Stored in the Tag of the three event entries to tell them apart. None of the entries
        /// built here uses Undefined.
        /// </summary>
        public enum RegularityMoment
        {
            Undefined,
            Startup,
            Logon,
            LogoffShutdown
        }
        #endregion // PSEUDOCONST ENUMBOX

        #endregion Methods
    }
}
