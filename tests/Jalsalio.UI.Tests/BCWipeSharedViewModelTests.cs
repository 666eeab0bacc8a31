/*
 * Tests view models of the shared BCWipe and Privacy Guard code outside their usual start-up. It
 * covers the demo-scheme check, the saving of a ScheduleViewModel into each kind of stored
 * Schedule, the chosen event surviving a language refill, the privacy level worked out from a
 * parsed state packet, and the merge of recent values. View models that need services are made
 * with GetUninitializedObject and given by hand only the members the tested code reads. The
 * Privacy Guard services go once into the shared SimpleIoc.Default container.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Schedule;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Task;
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model.DAL;
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.ViewModel;
using Jalsalio.UI.UserControls.ViewModel.ListEntry;
using Xunit;
using static Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Task.ScheduleViewModel;

namespace Jalsalio.UI.Tests
{
    // BCWipeMainViewModel holds WPF enum fields, so it does not load here, and neither does code
    // that resolves it (its own members, ScheduleViewModel's constructors, AppSettingsViewModel's
    // ApplyRecentValues, IocServices): these tests go through the parts of the view models beside it.
    public class BCWipeSharedViewModelTests
    {
        [Fact]
        public void OnlyOnePassSchemesAreDemoWipingSchemes()
        {
            // Only the one-pass schemes answer true; the multi-pass and SSD schemes answer false.
            Assert.True(TaskSetOptionsViewModel.IsDemoWipingScheme(AppSettingsViewModel.WipingSchemeNameOneRandomPath));
            Assert.True(TaskSetOptionsViewModel.IsDemoWipingScheme(AppSettingsViewModel.WipingSchemeNameBritishOnePass));
            Assert.False(TaskSetOptionsViewModel.IsDemoWipingScheme(AppSettingsViewModel.WipingSchemeNameDodE));
            Assert.False(TaskSetOptionsViewModel.IsDemoWipingScheme(AppSettingsViewModel.WipingSchemeNameJalsalioSsd));
        }

        // The view model is made without its constructor (see above) and saved through its
        // conversion to the stored Schedule, as SaveTaskSet saves it.
        private static Schedule Saved(RegularityViewType type, Action<ScheduleViewModel> set, RegularityMoment? moment = null)
        {
            // GetUninitializedObject skips every constructor and field initializer, so each member
            // the conversion needs must be set here or by the set callback.
            var viewModel = (ScheduleViewModel)RuntimeHelpers.GetUninitializedObject(typeof(ScheduleViewModel));
            viewModel.SelectedRegularityEntry = new RegularityListEntry(null, type, moment);
            // A fixed start time keeps the saved schedules independent of the clock.
            viewModel.DateTime = new DateTime(2030, 5, 6, 7, 8, 0);
            set(viewModel);
            return (Schedule)viewModel;
        }

        [Fact]
        public void ScheduleViewModelIsSavedAsTheScheduleOfItsKind()
        {
            var once = Saved(RegularityViewType.Once, vm => { vm.IsAsap = true; vm.RemoveAfterWiping = true; }).ScheduleOnce;
            // With IsAsap set, the saved Once schedule has no start time, although Saved gave the
            // view model a DateTime.
            Assert.True(once.Asap && once.RemoveAfterWiping == true && once.JsonStartTime == null);
            Assert.Equal(3, Saved(RegularityViewType.Daily, vm => vm.EveryDays = 3).ScheduleDaily.EveryDays);

            var weekly = Saved(RegularityViewType.Weekly, vm => { vm.EveryWeeks = 2; vm.DaysOfWeek = new ObservableCollection<DayOfWeek> { DayOfWeek.Friday }; }).ScheduleWeekly;
            // A chosen day is saved as true and a day not chosen as null rather than false, as
            // OnMonday shows.
            Assert.True(weekly.EveryWeeks == 2 && weekly.OnFriday == true && weekly.OnMonday == null);

            // A nonzero SelectedDay is saved as the day of the month in EveryDays. MonthsOfYear
            // gets an empty collection because the uninitialized view model would otherwise hold
            // null there.
            Assert.Equal(15, Saved(RegularityViewType.Monthly, vm => { vm.SelectedDay = 15; vm.MonthsOfYear = new ObservableCollection<Utils.DateTimeUtils.MonthOfYear>(); }).ScheduleMonthly.EveryDays);
            var byWeekday = Saved(RegularityViewType.Monthly, vm =>
            {
                // SelectedDay 0 leaves EveryDays at 0, and the weeks in the month come from
                // ItemsInARow instead.
                vm.SelectedDay = 0;
                vm.MonthsOfYear = new ObservableCollection<Utils.DateTimeUtils.MonthOfYear> { Utils.DateTimeUtils.MonthOfYear.March };
                vm.DaysOfWeek = new ObservableCollection<DayOfWeek> { DayOfWeek.Monday };
                // The value 2 comes back as TheSecond and EntryValueLast as TheLast; March is
                // checked as month 3 through IsInMonth.
                vm.ItemsInARow = new ObservableCollection<int> { 2, Utils.GeneralUtils.EntryValueLast };
            }).ScheduleMonthly;
            Assert.True(byWeekday.EveryDays == 0 && byWeekday.TheSecond == true && byWeekday.TheLast == true && byWeekday.IsOn(DayOfWeek.Monday) && byWeekday.IsInMonth(3));

            // For ByEvent, the moment given to the list entry picks which Schedule member is
            // filled (logon, startup or logoff/shutdown), and the Is... flag that is set gives its
            // When value.
            Assert.Equal(Regularity.OnceAWeek, Saved(RegularityViewType.ByEvent, vm => vm.IsOnceAWeek = true, RegularityMoment.Logon).ScheduleAtUserLogon.When);
            Assert.Equal(Regularity.OnceADay, Saved(RegularityViewType.ByEvent, vm => vm.IsOnceADay = true, RegularityMoment.Startup).ScheduleAtStartup.When);
            Assert.Equal(Regularity.Always, Saved(RegularityViewType.ByEvent, vm => vm.IsAlways = true, RegularityMoment.LogoffShutdown).ScheduleAtUserLogoffShutdown.When);
        }

        // A language change refills the regularity list (RefillLocalizedStringsDataSources) and
        // selects the entry matching the one chosen before.
        [Fact]
        public void LanguageRefillKeepsTheChosenEventOfTheSchedule()
        {
            var viewModel = (ScheduleViewModel)RuntimeHelpers.GetUninitializedObject(typeof(ScheduleViewModel));
            // The uninitialized view model holds null for these members, so the refill is given a
            // DisplayString and empty lists to fill.
            typeof(ScheduleViewModel).GetProperty(nameof(ScheduleViewModel.DisplayString)).SetValue(viewModel, new Jalsalio.UI.BCWipe.Shared.DisplayString());
            viewModel.RegularityEntries = new ObservableCollection<RegularityListEntry>();
            viewModel.Days = new ObservableCollection<StringIndexedListEntry>();
            viewModel.SelectedRegularityEntry = new RegularityListEntry(null, RegularityViewType.ByEvent, RegularityMoment.Startup);

            viewModel.RefillLocalizedStringsDataSources();

            Assert.Equal(RegularityMoment.Startup, viewModel.SelectedRegularityEntry.Tag);
        }

        // The element view models ask the container for the main view model.
        internal static void RegisterPrivacyGuardMainViewModel()
        {
            // xUnit may run test classes in parallel, and IsRegistered alone would let two callers
            // both register. The lock makes the check and the registration one step.
            lock (SimpleIoc.Default)
            {
                if (!SimpleIoc.Default.IsRegistered<PrivacyGuardMainViewModel>())
                {
                    // As Privacy Guard's start registers them (IocServices).
                    var displayString = new DisplayStringPrivacyGuard2();
                    SimpleIoc.Default.Register<Jalsalio.UI.BCWipe.Shared.DisplayString>(() => displayString);
                    SimpleIoc.Default.Register<Jalsalio.UI.BCWipe.Shared.PrivacyGuard.ViewModel.Recent>();
                    // The single instance is captured by the factory, so every later resolve of
                    // PrivacyGuardMainViewModel returns this object.
                    var registered = new PrivacyGuardMainViewModel();
                    SimpleIoc.Default.Register(() => registered);
                }
            }
        }

        /// <summary>
        /// Ten elements are all recommended on, and the first asRecommended of them are on. The
        /// percent is asRecommended × 10: 3 gives 30 (low), 4 and 8 give 40 and 80 (medium), and 9
        /// gives 90 (high).
        /// </summary>
        [Theory]
        [InlineData(3, "low")]
        [InlineData(4, "medium")]
        [InlineData(8, "medium")]
        [InlineData(9, "high")]
        public void PrivacyLevelFollowsTheElementsLeftAsRecommended(int asRecommended, string level)
        {
            RegisterPrivacyGuardMainViewModel();
            // Element i is on when i < asRecommended. With 4, for example, e0 to e3 match the
            // recommended on state and e4 to e9 do not.
            string elements = string.Join(",", Enumerable.Range(0, 10).Select(i =>
                "{\"elementId\":\"e" + i + "\",\"state\":\"" + (i < asRecommended ? "on" : "off") + "\",\"recommended\":{\"state\":\"on\"}}"));
            // The packet parses this JSON, and Object yields the PrivacyState; one category with
            // one group holds all ten elements.
            var state = (PrivacyState)new PrivacyGuardPacket(
                "{\"privacyState\":{\"categories\":[{\"categoryId\":\"c\",\"groups\":[{\"groupId\":\"g\",\"elements\":[" + elements + "]}]}]}}").Object;

            // As ProcessDalObject applies the first state received to the empty view model.
            var main = new PrivacyGuardMainViewModel();
            main.PrivacyStateViewModel.UpdateFrom(new PrivacyStateViewModel(state));

            // Each element that matches its recommendation adds 10 percent, so 4 of 10 gives 40.
            Assert.Equal(asRecommended * 10, main.PrivacyLevelPercent);
            // The three flags are folded into one word. "none" would mean no flag is set, which no
            // case expects.
            Assert.Equal(level, main.IsPrivacyLevelLow ? "low" : main.IsPrivacyLevelMedium ? "medium" : main.IsPrivacyLevelHigh ? "high" : "none");
        }

        // The recent values AppSettingsViewModel.ApplyRecentValues reads come in through this merge.
        [Fact]
        public void RecentValuesReplaceOnlyWhatIsSet()
        {
            // The log directory and ShowWhatsNew start set, while ShowSsdWarning is left at its
            // initial value.
            var recent = new Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Recent { TaskSetLogDirectoryPath = @"C:\Logs", ShowWhatsNew = true };
            // Null and empty values in the update are skipped: WipingOptions and ShowSsdWarning
            // are null, and TaskSetLogDirectoryPath is empty. ShowWhatsNew false is a set value,
            // so it replaces true.
            recent.UpdateFrom(new Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Recent
                { WipingOptions = null, TaskSetLogDirectoryPath = "", ShowWhatsNew = false, ShowSsdWarning = null });

            Assert.Equal(@"C:\Logs", recent.TaskSetLogDirectoryPath);
            Assert.False(recent.ShowWhatsNew);
            // ShowSsdWarning was never set on recent, so true is its initial value, kept because
            // the update gave null.
            Assert.True(recent.ShowSsdWarning);
        }
    }
}
