/*
 * Holds the editable schedule of a task set and converts it to and from the stored Schedule
 * object. The kind is held twice. Kind drives the display texts and flags, while
 * SelectedRegularityEntry drives the explicit conversion to Schedule, so any code that changes one
 * must keep the other in step. The Schedule constructor sets both from whichever sub-schedule is
 * present, and the conversion writes at most one sub-schedule back.
 * ActualizeNextExecutionTimeDisplay sends the converted schedule to the service model under the
 * parent's id and raises change notifications on this model and on the parent TaskSetViewModel.
 */
namespace Jalsalio.UI.BCWipeGUI.ViewModel.Task
{
#region Using Directives

using System;
using System.Collections.ObjectModel;
using System.Globalization;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipeGUI.Model.DAL.Schedule;
using Jalsalio.UI.MVVM.Model;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.UserControls.ViewModel.ListEntry;
using Jalsalio.UI.Utils;

#endregion

public partial class ScheduleViewModel : GalaSoft.MvvmLight.ViewModelBase, IViewModel
{
  #region Fields

  private RegularityListEntry _SelectedRegularityEntry;
  /// <summary>
  /// IsCalculated and IsNotValid read and write these two flags. Each setter clears the other flag
  /// when it sets its own to true, so the two are never true together. IsNextExecutionTimeShown is
  /// true only when both are false.
  /// </summary>
  private bool _isCalculated;
  private bool _isNotValid;
  private ScheduleKind _kind;

  #endregion

  #region Properties

  /// <summary>
  /// The default start is the current time passed through DateTimeUtils.RoundToMinute, plus five
  /// minutes. A new one-time schedule that is switched off ASAP therefore starts a little in the
  /// future, not in the past.
  /// </summary>
  public DateTime DateTime { get; set; } = DateTimeUtils.RoundToMinute(DateTime.Now).AddMinutes(5);
  public long           ViewModelId { set; get; }
  public DisplayString  DisplayString { private set; get; }
  public MainViewModel  MainViewModel { set; get; }
  public TaskSetViewModel Parent { set; get; }

  /// <summary>
  /// The setter notifies the save-button text and tooltip. Those two read Kind and IsAsap, not this
  /// entry.
  /// </summary>
  public RegularityListEntry SelectedRegularityEntry
  {
    get => _SelectedRegularityEntry;
    set
    {
      _SelectedRegularityEntry = value;
      RaisePropertyChanged(()=>SaveButtonText);
      RaisePropertyChanged(()=>SaveButtonTooltip);
    }
  }

  /// <summary>
  /// The setter looks the entry up by its display text and takes the first match. If no entry
  /// matches, the selection becomes null, and the getter and the Schedule conversion both read
  /// members of the selected entry.
  /// </summary>
  public string SelectedRegularityName
  {
    get => SelectedRegularityEntry.DisplayValue;
    set 
    {
      foreach (RegularityListEntry regularityListEntry in RegularityEntries)
      {
        if (regularityListEntry.DisplayValue == value)
        {
          SelectedRegularityEntry = regularityListEntry;
          return;
        }
      }

      SelectedRegularityEntry = null;
    }
  }

  /// <summary>
  /// A one-time ASAP schedule shows the ASAP text. A one-time schedule dated today gets the
  /// yesterday/today/tomorrow wording with its first letter capitalized, and any other date gets
  /// the culture's "g" short date and time. Periodic kinds show only the "t" time of day, and event
  /// kinds show an empty string.
  /// </summary>
  public string DisplayDateTime
  {
    get
    {
      if (Kind == ScheduleKind.Once)
      {
        if (IsAsap)
        {
          return DisplayString.Asap;
        }
        
        if (DateTime.Date == DateTime.Now.Date)
        {
          return StringUtils.DateTimeToShortDisplayString(DateTime, DisplayString.Yesterday,
                                                     DisplayString.Today, DisplayString.Tomorrow).CapitalizeStart();
        }
        else
        {
          return DateTime.ToString("g", CultureInfo.CurrentCulture);
        }
      }
      else if (Kind == ScheduleKind.Daily || Kind == ScheduleKind.Weekly || Kind == ScheduleKind.Monthly)
      {
        return DateTime.ToString("t", CultureInfo.CurrentCulture);
      }
      else
      {
        return string.Empty;
      }
    }
  }

  public bool IsNotOnce           => Kind       != ScheduleKind.Once;
  public bool IsWeekly            => Kind       == ScheduleKind.Weekly;
  public bool IsMonthly           => Kind       == ScheduleKind.Monthly;
  public bool IsWeeklyOrMonthly   => Kind       == ScheduleKind.Weekly || Kind == ScheduleKind.Monthly;
  /// <summary>
  /// &amp;&amp; binds tighter than ||, so this is true for any weekly schedule, and for a monthly
  /// one only in weekday mode (EveryDays 0).
  /// </summary>
  public bool IsWeeklyScheduleNeeded => Kind == ScheduleKind.Weekly || Kind == ScheduleKind.Monthly && !IsOnDay;

  public bool IsNotRegularly => !IsByEvent;
  public bool IsNotRegularlyAndNotOnce => !IsByEvent && Kind != ScheduleKind.Once;
  /// <summary>
  /// Only a one-time schedule that is not ASAP can end up in the past by its time; other kinds are
  /// never in the past.
  /// </summary>
  public bool IsInPast => (Kind == ScheduleKind.Once && !IsAsap && DateTime < DateTime.Now);
  /// <summary>
  /// Because this uses &gt; where IsInPast uses &lt;, a one-time schedule whose time equals the
  /// current time is neither assigned nor in the past.
  /// </summary>
  public bool IsAssigned => Kind != ScheduleKind.Once || IsAsap || DateTime > DateTime.Now;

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

  public bool IsNextExecutionTimeShown => !_isCalculated && !IsNotValid;

  /// <summary>
  /// ASAP is on by default, so a new one-time schedule shows the save-and-start button text.
  /// </summary>
  private bool _IsAsap = true;
  public bool IsAsap
  {
    get => _IsAsap;
    set
    {
      _IsAsap = value;
      RaisePropertyChanged(()=>SaveButtonText);
      RaisePropertyChanged(()=>SaveButtonTooltip);
    }
  }

  public ObservableCollection<RegularityListEntry> RegularityEntries { set; get; } = new ObservableCollection<RegularityListEntry>();

  public string SaveButtonText
  {
    get
    {
      if (Kind == ScheduleKind.Once && IsAsap)
      {
        return DisplayString.SaveAndStart;
      }
      else
      {
        return DisplayString.Save;
      }
    }
  }

  public string SaveButtonTooltip
  {
    get
    {
      if (Kind == ScheduleKind.Once && IsAsap)
      {
        return DisplayString.TooltipSaveAndStartTask;
      }
      else
      {
        return DisplayString.TooltipSaveTaskSet;
      }
    }
  }

  public bool IsDaily => Kind == ScheduleKind.Daily;

  public bool  RemoveAfterWiping { set; get; }
  /// <summary>
  /// EveryDays has two uses. For a daily schedule it is the interval in days. For a monthly
  /// schedule it is only a mode flag, set to 1 for on-day or 0 for weekday mode.
  /// </summary>
  public int   EveryDays { set; get; }  = 1;
  public ObservableCollection<StringIndexedListEntry> Days { set; get; } = new ObservableCollection<StringIndexedListEntry>();

  private int _selectedDay = 1;
  /// <summary>
  /// Holds the day of month for a monthly on-day schedule, matching the 1 to 31 entries built into
  /// Days. Loading a weekday-mode monthly schedule sets it to 0, which makes SelectedDayChosen
  /// false.
  /// </summary>
  public int SelectedDay
  {
    get => _selectedDay;
    set => _selectedDay = value;
  }
  
  public bool SelectedDayChosen => SelectedDay > 0;
  public bool IsOnDay => EveryDays > 0;

  public int EveryWeeks { set; get; } = 1;
  public ObservableCollection<DayOfWeek> DaysOfWeek { set; get; } = new ObservableCollection<DayOfWeek>();
  /// <summary>
  /// Joins the short day names with ", " and then cuts the trailing separator. Two days give "A,
  /// B", and an empty list gives an empty string.
  /// </summary>
  public string DaysOfWeekDisplay
  {
    get
    {
      string display = string.Empty;
      foreach (DayOfWeek dayOfWeek in DaysOfWeek)
      {
        display += GetDayOfWeekDisplayShort(dayOfWeek);
        display += ", ";
      }
      if (display.Length >= 2)
      {
        display = display.Substring(0, display.Length - 2);
      }
      return display;
    }
  }

  public ObservableCollection<int> ItemsInARow { set; get; } = new ObservableCollection<int>();
  /// <summary>
  /// Builds the same comma-joined list as DaysOfWeekDisplay, but from ordinal words with a
  /// lowercase first letter, one for each stored number.
  /// </summary>
  public string ItemsInARowDisplay
  {
    get
    {
      string display = string.Empty;
      foreach (int itemInARow in ItemsInARow)
      {
        display += itemInARow.GetOrdinal(DisplayString.Last, DisplayString.OrdinalFirstEnding, DisplayString
          .OrdinalSecondEnding, DisplayString.OrdinalThirdEnding, DisplayString.OrdinalCommonEnding).UncapitalizeStart();
        display += ", ";
      }
      if (display.Length >= 2)
      {
        display = display.Substring(0, display.Length - 2);
      }
      return display;
    }
  }

  /// <summary>
  /// All twelve months are selected by default, so a new monthly schedule runs in every month.
  /// </summary>
  public ObservableCollection<DateTimeUtils.MonthOfYear> MonthsOfYear { set; get; } = new ObservableCollection<DateTimeUtils.MonthOfYear>
  {
    DateTimeUtils.MonthOfYear.January,
    DateTimeUtils.MonthOfYear.February,
    DateTimeUtils.MonthOfYear.March,
    DateTimeUtils.MonthOfYear.April,
    DateTimeUtils.MonthOfYear.May,
    DateTimeUtils.MonthOfYear.June,
    DateTimeUtils.MonthOfYear.July,
    DateTimeUtils.MonthOfYear.August,
    DateTimeUtils.MonthOfYear.September,
    DateTimeUtils.MonthOfYear.October,
    DateTimeUtils.MonthOfYear.November,
    DateTimeUtils.MonthOfYear.December,
  };

  public bool IsOnceADay   { set; get; }
  public bool IsOnceAWeek  { set; get; }
  public bool IsOnceAMonth { set; get; }
  /// <summary>
  /// Only one of these four flags is expected to be true. The conversion to Schedule tests them in
  /// the order Always, OnceADay, OnceAWeek and falls back to OnceAMonth. Since IsAlways starts
  /// true, a new event schedule is stored as Always.
  /// </summary>
  public bool IsAlways     { set; get; } = true;

  public ScheduleKind Kind
  {
    get => _kind;
    set
    {
      _kind = value;
      RaisePropertyChanged(()=>SaveButtonText);
      RaisePropertyChanged(()=>SaveButtonTooltip);
    }
  }

  /// <summary>
  /// Periodic kinds end with ", " so that the caller can append the time text. One-time and event
  /// kinds get no separator.
  /// </summary>
  public string DisplayKind
  {
    get
    {
      switch (Kind)
      {
        case ScheduleKind.Once:       { return string.Empty; }
        case ScheduleKind.Daily:      { return DisplayString.Daily   + ", ";  }
        case ScheduleKind.Weekly:     { return DisplayString.Weekly  + ", ";  }
        case ScheduleKind.Monthly:    { return DisplayString.Monthly + ", ";  }
        case ScheduleKind.AtStartup:  { return DisplayString.AtStartup;       }
        case ScheduleKind.AtUserLogon:{ return DisplayString.AtUserLogon;     }
        case ScheduleKind.AtUserLogoffShutdown: { return DisplayString.AtUserLogoffShutdown; }
        default: { return string.Empty; }
      }
    }
  }

  public bool IsEveryPeriod => Kind == ScheduleKind.Daily     || Kind == ScheduleKind.Weekly     || Kind == ScheduleKind.Monthly;
  public bool IsByEvent     => Kind == ScheduleKind.AtStartup || Kind == ScheduleKind.AtUserLogon|| Kind == ScheduleKind.AtUserLogoffShutdown;
  public bool IsAtStartup   => Kind == ScheduleKind.AtStartup;
  public bool IsAtUserLogon => Kind == ScheduleKind.AtUserLogon;
  public bool IsAtUserLogoffShutdown => Kind == ScheduleKind.AtUserLogoffShutdown;
  #endregion

  #region Constructor

  public ScheduleViewModel(TaskSetViewModel parent)
  {
    // Initialize assigns MainViewModel from the container again after this line.
    MainViewModel = SimpleIoc.Default.GetInstance<MainViewModel>();
    Parent = parent;
    Initialize();
  }

  /// <summary>
  /// Builds the view model from a stored schedule, the reverse of the explicit conversion to
  /// Schedule: the sub-schedule that is set gives the kind, the selected regularity entry and its
  /// values. A null schedule keeps the defaults of a new one.
  /// </summary>
  public ScheduleViewModel(Schedule schedule, TaskSetViewModel parent) : this(parent)
  {
    // A null schedule keeps the one-time ASAP defaults and the Once entry that Initialize
    // selected.
    if (schedule == null)
    {
      return;
    }
    ScheduleRegularly byEvent = null;
    RegularityEvent regularityEvent = RegularityEvent.Undefined;
    // The checks run in a fixed order, so if several sub-schedules were set, the first one found
    // wins. The event branches store the sub-schedule in byEvent and the matching RegularityEvent,
    // which the selection step below uses.
    if (schedule.ScheduleOnce != null)
    {
      Kind              = ScheduleKind.Once;
      DateTime          = schedule.ScheduleOnce.StartTime;
      IsAsap            = schedule.ScheduleOnce.Asap;
      // The stored flag is nullable, and only an explicit true turns it on. Null and false both
      // load as false.
      RemoveAfterWiping = schedule.ScheduleOnce.RemoveAfterWiping == true;
    }
    else if (schedule.ScheduleDaily != null)
    {
      Kind      = ScheduleKind.Daily;
      DateTime  = schedule.ScheduleDaily.StartTime;
      EveryDays = schedule.ScheduleDaily.EveryDays;
    }
    else if (schedule.ScheduleWeekly != null)
    {
      Kind       = ScheduleKind.Weekly;
      DateTime   = schedule.ScheduleWeekly.StartTime;
      EveryWeeks = schedule.ScheduleWeekly.EveryWeeks;
      DaysOfWeek = new ObservableCollection<DayOfWeek>(schedule.ScheduleWeekly.DaysOfWeek);
    }
    else if (schedule.ScheduleMonthly != null)
    {
      Kind         = ScheduleKind.Monthly;
      DateTime     = schedule.ScheduleMonthly.StartTime;
      MonthsOfYear = new ObservableCollection<DateTimeUtils.MonthOfYear>(schedule.ScheduleMonthly.MonthsOfYear);
      // A stored day above zero is the on-day mode (EveryDays 1), zero the weekday mode (0).
      EveryDays    = schedule.ScheduleMonthly.EveryDays > 0 ? 1 : 0;
      // Example: a stored day of 15 gives EveryDays 1 and SelectedDay 15, which is on-day mode. A
      // stored 0 gives EveryDays 0 and SelectedDay 0, and only then are the weekday and ordinal
      // lists loaded.
      SelectedDay  = schedule.ScheduleMonthly.EveryDays;
      if (!IsOnDay)
      {
        DaysOfWeek  = new ObservableCollection<DayOfWeek>(schedule.ScheduleMonthly.DaysOfWeek);
        ItemsInARow = new ObservableCollection<int>(schedule.ScheduleMonthly.ItemsInARow);
      }
    }
    else if ((byEvent = schedule.ScheduleAtUserLogon) != null)
    {
      Kind            = ScheduleKind.AtUserLogon;
      regularityEvent = RegularityEvent.Logon;
    }
    else if ((byEvent = schedule.ScheduleAtStartup) != null)
    {
      Kind            = ScheduleKind.AtStartup;
      regularityEvent = RegularityEvent.Startup;
    }
    else if ((byEvent = schedule.ScheduleAtUserLogoffShutdown) != null)
    {
      Kind            = ScheduleKind.AtUserLogoffShutdown;
      regularityEvent = RegularityEvent.LogoffShutdown;
    }

    // A stored When value that matches none of the four cases leaves all four flags false, and the
    // conversion to Schedule then writes OnceAMonth.
    if (byEvent != null)
    {
      IsAlways     = byEvent.When == Regularity.Always;
      IsOnceADay   = byEvent.When == Regularity.OnceADay;
      IsOnceAWeek  = byEvent.When == Regularity.OnceAWeek;
      IsOnceAMonth = byEvent.When == Regularity.OnceAMonth;
    }

    RegularityViewType viewType = Kind == ScheduleKind.Daily   ? RegularityViewType.Daily :
                                  Kind == ScheduleKind.Weekly  ? RegularityViewType.Weekly :
                                  Kind == ScheduleKind.Monthly ? RegularityViewType.Monthly :
                                  IsByEvent                    ? RegularityViewType.ByEvent : RegularityViewType.Once;
    // Period kinds match the first entry of their view type. Event kinds also need a matching Tag,
    // and object.Equals compares the boxed enum values, so an entry built elsewhere with the same
    // event still matches.
    foreach (RegularityListEntry entry in RegularityEntries)
    {
      if (entry.ViewType == viewType && (!IsByEvent || Equals(entry.Tag, regularityEvent)))
      {
        SelectedRegularityEntry = entry;
        break;
      }
    }
  }

  #endregion

  #region Methods
  
  /// <summary>
  /// With a request, the schedule is sent to the service model and the parent's display text is
  /// refreshed. Without one, only the parent's fixed text is refreshed. In both cases the display
  /// text, this model's display flags and the parent's ScheduleViewModel are raised afterwards.
  /// With no parent, only this model's notifications are raised.
  /// </summary>
  public void ActualizeNextExecutionTimeDisplay(bool requestNextExecutionTime = true)
  {
    if (requestNextExecutionTime)
    {
      SendNextExecutionTimeRequest();
      SetCalculatedDisplayMode();
    }
    else
    {
      Parent?.RaisePropertyChanged(()=>Parent.NextExecutionTimeFixed);
    }

    Parent?.RaisePropertyChanged(()=>Parent.NextExecutionTimeDisplay);

    RaiseDisplayPropertiesChanged();
    Parent?.RaisePropertyChanged(()=>Parent.ScheduleViewModel);
  }

  /// <summary>
  /// Raises only the display flags listed here. DetailsDisplay, IsMonthly, IsDaily and the
  /// save-button texts are not included.
  /// </summary>
  public void RaiseDisplayPropertiesChanged()
  {
    RaisePropertyChanged(()=>DisplayDateTime);
    RaisePropertyChanged(()=>DisplayKind);
    RaisePropertyChanged(()=>IsNotOnce);
    RaisePropertyChanged(()=>IsWeekly);
    RaisePropertyChanged(()=>IsNotRegularlyAndNotOnce);
    RaisePropertyChanged(()=>IsNotRegularly);
  }

  /// <summary>
  /// The explicit conversion reads SelectedRegularityEntry, so a request needs a selected entry. A
  /// copy that has no parent sends nothing.
  /// </summary>
  public void SendNextExecutionTimeRequest()
  {
    if (Parent != null)
    {
      MainViewModel.ServiceModel.SendNextExecutionTimeEvent(Parent.ViewModelId, (Schedule)this);
    }
  }

  public void SetCalculatedDisplayMode()
  {
    if (Parent != null)
    {
      Parent.RaisePropertyChanged(()=>Parent.NextExecutionTimeDisplay);
    }
  }

  /// <summary>
  /// Marks the parent's next execution time as DateTimeUtils.DateTimeNotValid and replaces its
  /// fixed text with the warning. Each change is raised so that bound views update.
  /// </summary>
  public void SetNotEnoughDataDisplayMode()
  {
    if (Parent != null)
    {
      Parent.NextExecutionTime      = DateTimeUtils.DateTimeNotValid;
      Parent.RaisePropertyChanged(()=>Parent.NextExecutionTimeDisplay);
      Parent.NextExecutionTimeFixed = DisplayString.WarningNotEnoughValidDataSupplied;
      Parent.RaisePropertyChanged(()=>Parent.NextExecutionTimeFixed);
    }
  }

  private void Initialize()
  {
    // DisplayString has to be resolved before the entries and day labels below, because all of
    // their texts come from it.
    DisplayString   = SimpleIoc.Default.GetInstance<DisplayString>();
    MainViewModel   = SimpleIoc.Default.GetInstance<MainViewModel>();

    // The four period entries have a null Tag. The three event entries below carry their
    // RegularityEvent as Tag, and that Tag is what the conversion and the event lookups use to
    // tell them apart.
    RegularityEntries.Add(new RegularityListEntry(DisplayString.Once,    RegularityViewType.Once,    null));
    RegularityEntries.Add(new RegularityListEntry(DisplayString.Daily,   RegularityViewType.Daily,   null));
    RegularityEntries.Add(new RegularityListEntry(DisplayString.Weekly,  RegularityViewType.Weekly,  null));
    RegularityEntries.Add(new RegularityListEntry(DisplayString.Monthly, RegularityViewType.Monthly, null));

    RegularityEntries.Add(new RegularityListEntry(DisplayString.AtUserLogon,   RegularityViewType.ByEvent, RegularityEvent.Logon));
    RegularityEntries.Add(new RegularityListEntry(DisplayString.AtStartup,     RegularityViewType.ByEvent, RegularityEvent.Startup));
    RegularityEntries.Add(new RegularityListEntry(DisplayString.AtUserLogoffShutdown, RegularityViewType.ByEvent, RegularityEvent.LogoffShutdown));
    SelectedRegularityEntry = RegularityEntries[0];

    // Builds one labelled entry for each day from 1 to 31, indexed by the day number that
    // SelectedDay uses.
    for (int i = 1; i <= 31; i++)
    {
      Days.Add(new StringIndexedListEntry(i, i.GetOrdinal(DisplayString.Last, DisplayString.OrdinalFirstEnding, DisplayString.OrdinalSecondEnding, DisplayString.OrdinalThirdEnding, DisplayString.OrdinalCommonEnding)));
    }
    
    SelectedDay = 1;
  }

  /// <summary>
  /// Period entries are matched by their Value read as a RegularityViewType. Event entries are
  /// matched by Tag with ==, which on object operands compares references, so the match finds an
  /// entry whose Tag is the same boxed object. UpdateFrom calls this after adopting the other
  /// model's RegularityEntries, so that object is present.
  /// </summary>
  public void SelectRegularityEntry(RegularityListEntry entryToSelect)
  {
    if ((RegularityViewType)entryToSelect.Value != RegularityViewType.ByEvent)
    {
      foreach (RegularityListEntry regularityListEntry in RegularityEntries)
      {
        if (regularityListEntry.Value is RegularityViewType && 
            (RegularityViewType)regularityListEntry.Value == (RegularityViewType)entryToSelect.Value)
        {
          SelectedRegularityEntry = regularityListEntry;
          return;
        }
      }
    }
    else
    {
      foreach (RegularityListEntry regularityListEntry in RegularityEntries)
      {
        if (regularityListEntry.Value is RegularityViewType && 
            regularityListEntry.Tag == entryToSelect.Tag)
        {
          SelectedRegularityEntry = regularityListEntry;
          return;
        }
      }
    }
  }

  /// <summary>
  /// Picks the sub-schedule from the selected entry's Value, not from Kind. A Value that is not a
  /// RegularityViewType gives a Schedule with no sub-schedule, and an unknown view type gives null.
  /// </summary>
  public static explicit operator Schedule(ScheduleViewModel viewModel)
  {
    Schedule schedule = new Schedule();

    if (viewModel.SelectedRegularityEntry.Value is RegularityViewType)
    {
      switch ((RegularityViewType)viewModel.SelectedRegularityEntry.Value)
      {
        case RegularityViewType.Once:
        {
          schedule.ScheduleOnce = new ScheduleOnce();
          schedule.ScheduleOnce.StartTime = viewModel.DateTime;
          schedule.ScheduleOnce.Asap = viewModel.IsAsap;
          // Only true is stored. False becomes null, which the loading constructor reads back as
          // false.
          schedule.ScheduleOnce.RemoveAfterWiping = viewModel.RemoveAfterWiping ? (bool?)true : null;
          break;
        }

        case RegularityViewType.Daily:
        {
          schedule.ScheduleDaily = new ScheduleDaily();
          schedule.ScheduleDaily.StartTime = viewModel.DateTime;
          schedule.ScheduleDaily.EveryDays = viewModel.EveryDays;
          break;
        }

        case RegularityViewType.Weekly:
        {
          schedule.ScheduleWeekly = new ScheduleWeekly();
          schedule.ScheduleWeekly.StartTime = viewModel.DateTime;
          schedule.ScheduleWeekly.EveryWeeks = viewModel.EveryWeeks;
          schedule.ScheduleWeekly.DaysOfWeek = viewModel.DaysOfWeek;
          break;
        }

        case RegularityViewType.Monthly:
        {
          schedule.ScheduleMonthly = new ScheduleMonthly();
          schedule.ScheduleMonthly.StartTime = viewModel.DateTime;
          schedule.ScheduleMonthly.MonthsOfYear = viewModel.MonthsOfYear;
          // IsOnDay is EveryDays > 0, so the monthly mode is chosen by EveryDays even though the
          // day itself comes from SelectedDay.
          if (viewModel.IsOnDay)
          {
            // Example: SelectedDay 15 is stored as 15, and reloading gives EveryDays 1 and
            // SelectedDay 15. The weekday and ordinal lists are not written in this mode.
            schedule.ScheduleMonthly.EveryDays = viewModel.SelectedDay;
          }
          else
          {
            // A stored 0 is what the loading constructor reads as weekday mode.
            schedule.ScheduleMonthly.EveryDays = 0; // Not specified, 
            schedule.ScheduleMonthly.DaysOfWeek = viewModel.DaysOfWeek;
            schedule.ScheduleMonthly.ItemsInARow = viewModel.ItemsInARow;
          }
          break;
        }

        case RegularityViewType.ByEvent:
        {
          if (viewModel.SelectedRegularityEntry.Tag != null && (RegularityEvent)viewModel.SelectedRegularityEntry.Tag == RegularityEvent.Logon)
          {
            schedule.ScheduleAtUserLogon = new ScheduleRegularly();
            schedule.ScheduleAtUserLogon.When = 
              viewModel.IsAlways     ? Regularity.Always :
              viewModel.IsOnceADay   ? Regularity.OnceADay :
              viewModel.IsOnceAWeek  ? Regularity.OnceAWeek :
              Regularity.OnceAMonth;
          }
          else if (viewModel.SelectedRegularityEntry.Tag != null && (RegularityEvent)viewModel.SelectedRegularityEntry.Tag == RegularityEvent.Startup)
          {
            schedule.ScheduleAtStartup = new ScheduleRegularly();
            schedule.ScheduleAtStartup.When = 
              viewModel.IsAlways     ? Regularity.Always :
              viewModel.IsOnceADay   ? Regularity.OnceADay :
              viewModel.IsOnceAWeek  ? Regularity.OnceAWeek :
              Regularity.OnceAMonth;
          }
          else if (viewModel.SelectedRegularityEntry.Tag != null && (RegularityEvent)viewModel.SelectedRegularityEntry.Tag == RegularityEvent.LogoffShutdown)
          {
            schedule.ScheduleAtUserLogoffShutdown = new ScheduleRegularly();
            schedule.ScheduleAtUserLogoffShutdown.When = 
              viewModel.IsAlways     ? Regularity.Always :
              viewModel.IsOnceADay   ? Regularity.OnceADay :
              viewModel.IsOnceAWeek  ? Regularity.OnceAWeek :
              Regularity.OnceAMonth;
          }
          else
          {
            // A missing or unrecognized Tag is stored as a logon schedule.
            schedule.ScheduleAtUserLogon = new ScheduleRegularly();
            schedule.ScheduleAtUserLogon.When = 
              viewModel.IsAlways     ? Regularity.Always :
              viewModel.IsOnceADay   ? Regularity.OnceADay :
              viewModel.IsOnceAWeek  ? Regularity.OnceAWeek :
              Regularity.OnceAMonth;
          }
          break;
        }
        default: { return null; }
      }
    }
    return schedule;
  }
  #endregion

  #region IViewModel

  /// <summary>
  /// Copies the scalar settings and takes over the other model's collection instances, including
  /// RegularityEntries, so afterwards both models share those lists. RemoveAfterWiping, ViewModelId
  /// and Parent keep their current values.
  /// </summary>
  public void UpdateFrom(IViewModel viewModel, bool preserveCheckedElements = false)
  {
    if (viewModel is ScheduleViewModel scheduleViewModel)
    {
      DateTime     = scheduleViewModel.DateTime;
      Kind         = scheduleViewModel.Kind;
      IsAsap       = scheduleViewModel.IsAsap;
      EveryDays    = scheduleViewModel.EveryDays;
      EveryWeeks   = scheduleViewModel.EveryWeeks;
      SelectedDay  = scheduleViewModel.SelectedDay;

      IsAlways     = scheduleViewModel.IsAlways;
      IsOnceADay   = scheduleViewModel.IsOnceADay;
      IsOnceAMonth = scheduleViewModel.IsOnceAMonth;
      IsOnceAWeek  = scheduleViewModel.IsOnceAWeek;

      Days         = scheduleViewModel.Days;
      ItemsInARow  = scheduleViewModel.ItemsInARow;
      DaysOfWeek   = scheduleViewModel.DaysOfWeek;
      MonthsOfYear = scheduleViewModel.MonthsOfYear;
      RegularityEntries = scheduleViewModel.RegularityEntries;

      // The selection is resolved against the entries adopted just above, matching the other
      // model's selected entry by view type or by Tag.
      if (scheduleViewModel.SelectedRegularityEntry.Value is RegularityViewType)
      {
        SelectRegularityEntry(scheduleViewModel.SelectedRegularityEntry);
      }
    }
  }

  public void ProcessDalObject(MVVM.Model.DAL.DalObject tmjo)
  {
  }


  public void SaveSettings()
  {
  }

  public void RestoreSettings()
  {
  }

  #endregion

  #region Enums

  /// <summary>
  /// The first four values are the one-time and periodic kinds. The last three are the event kinds,
  /// which IsByEvent groups together.
  /// </summary>
  public enum ScheduleKind
  {
    Once,
    Daily,
    Weekly,
    Monthly,
    AtStartup,
    AtUserLogon,
    AtUserLogoffShutdown
  }

  public enum RegularityEvent
  {
    /// <summary>
    /// Placeholder used while loading a schedule that is not event-driven. No regularity entry
    /// carries it as a Tag.
    /// </summary>
    Undefined,
    Startup,
    Logon,
    LogoffShutdown
  }

  #endregion

  /// <summary>
  /// Copies by converting to Schedule and loading the result into a new model with no parent and a
  /// fresh id from MainViewModel. Only what the conversion writes survives. For example, an on-day
  /// monthly schedule comes back with empty weekday and ordinal lists.
  /// </summary>
  public ScheduleViewModel Copy()
  {
    return new ScheduleViewModel((Schedule)this, null)
    {
      ViewModelId = MainViewModel.GetNewViewModelId()
    };
  }

  /// <summary>
  /// Returns the text for the first of OnceADay, OnceAWeek or OnceAMonth that is set. Always, or no
  /// flag at all, gives an empty string.
  /// </summary>
  private string PeriodityDisplay
  {
    get
    {
      if (IsOnceADay)
      {
        return DisplayString.OnceADay;
      }
      else if (IsOnceAWeek)
      {
        return DisplayString.OnceAWeek;
      }
      else if (IsOnceAMonth)
      {
        return DisplayString.OnceAMonth;
      }
      return string.Empty;
    }
  }

  public string DetailsDisplay
  {
    get
    {
      // A past one-time schedule shows the not-assigned text before any kind-specific text. Every
      // "t" and "d" format below uses the current culture.
      if (IsInPast)
      {
        return DisplayString.NotAssigned;
      }
      else if (Kind == ScheduleKind.Once)
      {
        if (IsAsap)
        {
          return DisplayString.Asap;
        }
        else
        {
          return string.Format(DisplayString.AtDefinedTime, DateTime.ToString("t"), DateTime.ToString("d"));
        }
      }
      else if (Kind == ScheduleKind.Daily)
      {
        // The every-days suffix appears only when EveryDays is above 0. Example: EveryDays 3
        // appends the every-days text formatted with 3.
        return string.Format(DisplayString.AtTime, DateTime.ToString("t")) + (IsOnDay ? " " + string.Format(DisplayString.EveryDays, EveryDays) : string.Empty);
      }
      else if (Kind == ScheduleKind.Weekly)
      {
        return string.Format(DisplayString.OnDayAtTime, DaysOfWeekDisplay, DateTime.ToString("t"));
      }
      else if (Kind == ScheduleKind.Monthly)
      {
        if (IsOnDay)
        {
          return string.Format(DisplayString.OnOrdinalDayAtTime, SelectedDay.GetOrdinal(DisplayString.Last, DisplayString.OrdinalFirstEnding, DisplayString.OrdinalSecondEnding, DisplayString.OrdinalThirdEnding, DisplayString.OrdinalCommonEnding), DateTime.ToString("t"));
        }
        else
        {
          // In weekday mode the ordinal list and the day list fill the same placeholder as the
          // single ordinal day of on-day mode, joined by a space.
          return string.Format(DisplayString.OnOrdinalDayAtTime, ItemsInARowDisplay + " " + DaysOfWeekDisplay, DateTime.ToString("t"));
        }
      }
      else if (Kind == ScheduleKind.AtStartup)
      {
        return PeriodityDisplay ?? "";
      }
      else if (Kind == ScheduleKind.AtUserLogon)
      {
        return PeriodityDisplay ?? "";
      }
      else if (Kind == ScheduleKind.AtUserLogoffShutdown)
      {
        return PeriodityDisplay ?? "";
      }

      return string.Empty;
    }
  }

  /// <summary>
  /// Resolves DisplayString from the container on every call, so this works without an instance. A
  /// value outside the seven days returns an empty string.
  /// </summary>
  public static string GetDayOfWeekDisplayShort(DayOfWeek dayOfWeek)
  {
    DisplayString displayString = SimpleIoc.Default.GetInstance<DisplayString>();
    switch (dayOfWeek)
    {
      case DayOfWeek.Sunday: return displayString.SundayShort;
      case DayOfWeek.Monday: return displayString.MondayShort;
      case DayOfWeek.Tuesday: return displayString.TuesdayShort;
      case DayOfWeek.Wednesday: return displayString.WednesdayShort;
      case DayOfWeek.Thursday: return displayString.ThursdayShort;
      case DayOfWeek.Friday: return displayString.FridayShort;
      case DayOfWeek.Saturday: return displayString.SaturdayShort;
      default: return string.Empty;
    }
  }

  public void RaisePropertiesChanged()
  {
  }

  public ViewBindables ViewBindables { get; set; }

  /// <summary>
  /// Returns a new model that is independent of this one and has no Parent.
  /// </summary>
  public IViewModel Clone()
  {
    return Copy();
  }

  /// <summary>
  /// This method always throws, so IViewModel callers must not use it on a schedule.
  /// </summary>
  public void ApplyRecentValues()
  {
    throw new NotSupportedException();
  }
}
}
