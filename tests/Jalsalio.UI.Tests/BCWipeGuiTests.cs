/*
 * Tests for the GUI's own model, which travels as JSON inside BCWipeGUIPacket. A packet is built
 * either from a JSON string, with the parsed model read from Object, or from a model object, whose
 * ToString gives the JSON; the tests check that JSON by wire path through JObject. The view model
 * tests first call RegisterAsTheLocator, which fills SimpleIoc.Default once per process and hands
 * back the shared DisplayString. Event objects are made with GetUninitializedObject, so their
 * constructors never run.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipeGUI.Model.DAL;
using Jalsalio.UI.BCWipeGUI.Model.DAL.Schedule;
using Jalsalio.UI.BCWipeGUI.Model.DAL.Task;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.BCWipeGUI.ViewModel.Task;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using GuiEvent = Jalsalio.UI.BCWipeGUI.Model.DAL.Event.Event;
using GuiEventName = Jalsalio.UI.BCWipeGUI.Model.DAL.Event.EventName;

namespace Jalsalio.UI.Tests
{
    // The BCWipe GUI's own (older) model and view models (002).
    public class BCWipeGuiTests
    {
        // Type names stand in for the types (theory rows naming the net48 GUI's types are dropped at
        // discovery here); "event" and "progress" are left out: both read the Windows user SID when built.
        [Theory]
        [InlineData("computerState", "ComputerState")]
        [InlineData("user", "User")]
        [InlineData("volume", "Volume")]
        [InlineData("systemEvent", "SystemEvent")]
        [InlineData("wipingSchemeEvent", "WipingSchemeEvent")]
        [InlineData("taskStatus", "TaskState")]
        [InlineData("taskSetStatus", "TaskSetState")]
        [InlineData("subelement", "TaskSubElement")]
        [InlineData("task", "Task")]
        [InlineData("nextExecutionTime", "NextExecutionTime")]
        [InlineData("appSettingsValues", "AppSettings")]
        public void PacketParsesEachEntityTheGuiHandles(string entity, string type)
        {
            // Each row puts an empty object under the entity key, next to assignedDate. The packet
            // picks the model type by that key alone, so an empty body is enough. The type is
            // compared by name only.
            Assert.Equal(type, new BCWipeGUIPacket("{\"assignedDate\":1,\"" + entity + "\":{}}").Object.GetType().Name);
        }

        [Fact]
        public void SavedTaskSetIsSentAsSaveTaskComputerStateAndReadBack()
        {
            // A weekly schedule every 2 weeks on Monday and Friday. It is checked on the wire as a
            // per-day flag and, after reading back, as the DaysOfWeek array.
            var taskSet = new TaskSet
            {
                Id = 42,
                Schedule = new Schedule { ScheduleWeekly = new ScheduleWeekly { EveryWeeks = 2, DaysOfWeek = new[] { DayOfWeek.Monday, DayOfWeek.Friday } } },
                Options = new TaskSetOptions { WipeSchemeName = TaskSetOptionsViewModel.WipingSchemeNameDefault, VerifyLastPass = true }
            };
            // Wrapped as ServiceModel.SendSaveTaskSet does: a user holding only this set.
            var user = new User("S-1-5-21-7");
            user.AddTaskSet(taskSet);
            // SaveTask must reach the wire as the string "saveTask", which the assertions below
            // check.
            var state = new ComputerState { EventId = 7, Type = ComputerStateType.SaveTask };
            state.AddUser(user);
            string json = new BCWipeGUIPacket(state).ToString();

            // The assertions read wire names (computerState, users, taskSets, taskSetId,
            // options.wipeScheme), not model property names, so renaming a JSON property breaks
            // this test.
            var sent = JObject.Parse(json)["computerState"];
            Assert.Equal("saveTask", (string)sent["type"]);
            Assert.Equal(7, (long)sent["eventId"]);
            Assert.Equal("S-1-5-21-7", (string)sent["users"][0]["userId"]);
            var sentSet = sent["users"][0]["taskSets"][0];
            Assert.Equal(42, (long)sentSet["taskSetId"]);
            // DaysOfWeek is sent as separate per-day booleans: Friday in the array gives onFriday
            // true.
            Assert.True((bool)sentSet["schedule"]["scheduleWeekly"]["onFriday"]);
            Assert.Equal(TaskSetOptionsViewModel.WipingSchemeNameDefault, (string)sentSet["options"]["wipeScheme"]);

            // The same JSON is parsed back, then the user is looked up by id and the set by id 42.
            // Both ids must therefore survive the round trip, or the lookups come back empty.
            var back = ((ComputerState)new BCWipeGUIPacket(json).Object).GetUser("S-1-5-21-7").GetTaskSet(42);
            // The per-day flags must turn back into the array in weekday order, Monday before
            // Friday.
            Assert.Equal(new[] { DayOfWeek.Monday, DayOfWeek.Friday }, back.Schedule.ScheduleWeekly.DaysOfWeek);
            Assert.Equal(2, back.Schedule.ScheduleWeekly.EveryWeeks);
            Assert.True(back.Options.VerifyLastPass);
        }

        [Fact]
        public void CheckedOnlyComputerStateKeepsItsTypeWhenCopied()
        {
            // ServiceModel keeps a clone of each full state the service sends.
            var received = (ComputerState)new BCWipeGUIPacket("{\"assignedDate\":1,\"computerState\":{\"type\":\"entireAllCheckedOnly\",\"users\":[],\"volumes\":[]}}").Object;
            // The wire value "entireAllCheckedOnly" is read as EntireCheckedOnly, and Clone must
            // carry that Type over instead of resetting it.
            Assert.Equal(ComputerStateType.EntireCheckedOnly, received.Clone().Type);
        }

        [Fact]
        public void FirstTaskSetOfAUserWithoutTaskSetsGetsIdOne()
        {
            // With an empty taskSets list, the next id starts at 1.
            Assert.Equal(1, JsonConvert.DeserializeObject<User>("{\"userId\":\"S-1-5-21-7\",\"taskSets\":[]}").GetNewTaskSetId());
        }

        [Fact]
        public void EmptyFileListIsSentIncludingAllFilesAndApps()
        {
            // An untouched FileList serializes with "*" as the only included file and app. It has
            // no fileExcluded property at all, so the JObject indexer returns null.
            var sent = JObject.Parse(new FileList().ToString());
            Assert.Equal("*", (string)sent["fileIncluded"][0]);
            Assert.Equal("*", (string)sent["appIncluded"][0]);
            Assert.Null(sent["fileExcluded"]);
        }

        [Theory]
        [InlineData("StartTaskSet", "startTaskSet:42")]
        [InlineData("StopTaskSet", "stopTaskSet:42")]
        [InlineData("DeleteTaskSet", "deleteTaskSet:42")]
        public void TaskSetEventNamesCarryTheIdAndReadBack(string eventName, string json)
        {
            // Rows give the enum member by name, parsed here into the GUI's EventName.
            var name = Enum.Parse<GuiEventName>(eventName);
            // Built without its constructor, which reads the Windows user SID. TaskSetId goes before
            // EventName, the order ServiceModel sets them in.
            var sent = (GuiEvent)RuntimeHelpers.GetUninitializedObject(typeof(GuiEvent));
            sent.TaskSetId = 42;
            sent.EventName = name;
            // The packet's "event" object holds the combined name-and-id string in its own "event"
            // property.
            Assert.Equal(json, (string)JObject.Parse(new BCWipeGUIPacket(sent).ToString())["event"]["event"]);

            var received = (GuiEvent)RuntimeHelpers.GetUninitializedObject(typeof(GuiEvent));
            // Only the wire string is set on the received event. Its EventName and TaskSetId must
            // both come from splitting that string, so the prefix and the number after ':' have to
            // parse back to the enum member and 42.
            received.JsonEventName = json;
            Assert.Equal(name, received.EventName);
            Assert.Equal(42, received.TaskSetId);
        }

        [Fact]
        public void LicenceReadAtStartIsAnExpiredDemo()
        {
            // As MainViewModel.ApplyCurrentLicense reads it (through DllExport, as
            // Utils.InvokeDllFunction calls it): the library writes the JSON to a file.
            string path = System.IO.Path.GetTempFileName();
            // Starts at -1 and is written only inside the lambda, so the check against 0 also
            // proves that the call ran.
            int resultCode = -1;
            Jalsalio.UI.Windows.DllExports.DllExport.ExecuteExported("BCWipe.dll", () =>
                resultCode = Jalsalio.UI.Shared.DllExports.BCWipe.GetLicenseInfoJson(path));
            Assert.Equal(0, resultCode);
            // The library's output is read from the temp file, not from a return value.
            LicenseInfo licence = JObject.Parse(System.IO.File.ReadAllText(path)).ToObject<LicenseInfo>();
            Assert.True(licence.Demo);
            Assert.True(licence.Expired);
        }

        [Fact]
        public void DemoLicenceAllowsOnlyTheOnePassWipingSchemes()
        {
            // JSON with only expired set still reads as a demo, while an explicit false demo reads
            // as not one. Demo therefore depends on more than the raw "demo" field.
            Assert.True(JsonConvert.DeserializeObject<LicenseInfo>("{\"expired\":true}").Demo);
            Assert.False(JsonConvert.DeserializeObject<LicenseInfo>("{\"demo\":false}").Demo);
            // Only the default and the British one-pass schemes count as demo schemes; a
            // multi-pass scheme name does not.
            Assert.True(TaskSetOptionsViewModel.IsDemoWipingScheme(TaskSetOptionsViewModel.WipingSchemeNameDefault));
            Assert.True(TaskSetOptionsViewModel.IsDemoWipingScheme(TaskSetOptionsViewModel.WipingSchemeNameBritishOnePass));
            Assert.False(TaskSetOptionsViewModel.IsDemoWipingScheme("US DoD 5220.22-M (7 passes)"));
        }

        [Fact]
        public void HistoryIconsGoToTheFirstMatchingName()
        {
            // Names are matched by text: null falls back to Folder, an Internet Explorer name with
            // a suffix still maps to IE, and an unlisted browser falls back to Internet1.
            Assert.Equal(Icon.Temp, HistoryUtils.GetLocalHistoryIcon("Temporary Internet files"));
            Assert.Equal(Icon.Recycle, HistoryUtils.GetLocalHistoryIcon("Recycle Bin"));
            Assert.Equal(Icon.Folder, HistoryUtils.GetLocalHistoryIcon(null));
            Assert.Equal(Icon.IE, HistoryUtils.GetInternetHistoryIcon("Internet Explorer (Edge mode)"));
            Assert.Equal(Icon.Chrome, HistoryUtils.GetInternetHistoryIcon("Google Chrome"));
            Assert.Equal(Icon.Internet1, HistoryUtils.GetInternetHistoryIcon("Vivaldi"));
        }

        [Fact]
        public void LogAgeChosenStaysChosenWhenTheSettingsFlyoutOpens()
        {
            RegisterAsTheLocator();
            var settings = new AppSettingsViewModel();
            // The third entry is picked. After UpdateLogFilesMaxAges rebuilds the list,
            // Assert.Same requires the selection to be the new list's object at index 2, not a
            // leftover from the old list. The cast to AppSettings shows that entry means
            // ThreeMonths.
            settings.SelectedLogFilesMaxAge = settings.LogFilesMaxAges[2];
            // ControlSettings rebuilds the entries each time the flyout is shown; closing it saves.
            settings.UpdateLogFilesMaxAges();
            Assert.Same(settings.LogFilesMaxAges[2], settings.SelectedLogFilesMaxAge);
            Assert.Equal(AppSettings.SystemActionPeriodity.ThreeMonths, ((AppSettings)settings).DeleteLogFilesOlderThan);
        }

        [Fact]
        public void ScheduleViewModelReadsBackWhatItStores()
        {
            RegisterAsTheLocator();
            // Builds a view model from a schedule and casts it straight back, so every assertion
            // below reads what the view model stored.
            Schedule RoundTrip(Schedule schedule) => (Schedule)new ScheduleViewModel(schedule, null);

            // A monthly schedule on a fixed day, the 15th.
            var onDay = RoundTrip(new Schedule { ScheduleMonthly = new ScheduleMonthly { EveryDays = 15 } }).ScheduleMonthly;
            Assert.Equal(15, onDay.EveryDays);
            // A monthly schedule stored without a start time shows five minutes from now, not 1970.
            Assert.True(onDay.StartTime > DateTime.Now);
            // The weekday form of a monthly schedule. It stores no day number, so EveryDays reads
            // 0, and ItemsInARow must come back unchanged.
            var weekday = RoundTrip(new Schedule { ScheduleMonthly = new ScheduleMonthly { DaysOfWeek = new[] { DayOfWeek.Monday }, ItemsInARow = new[] { 1, 100001 } } }).ScheduleMonthly;
            Assert.Equal(0, weekday.EveryDays);
            Assert.Equal(new[] { 1, 100001 }, weekday.ItemsInARow);
            // Days and months that were never set read as off, including on a fresh weekly
            // schedule.
            Assert.False(weekday.IsOn(DayOfWeek.Sunday) || weekday.IsInMonth(2) || new ScheduleWeekly().IsOn(DayOfWeek.Tuesday));
            Assert.Equal(Regularity.OnceAWeek, RoundTrip(new Schedule { ScheduleAtStartup = new ScheduleRegularly { When = Regularity.OnceAWeek } }).ScheduleAtStartup.When);
            Assert.True(RoundTrip(new Schedule { ScheduleOnce = new ScheduleOnce { Asap = true } }).ScheduleOnce.Asap);
        }

        [Fact]
        public void StoredAsapScheduleShowsAsAsap()
        {
            // The expected text comes from the same registered DisplayString instance and is not
            // written out here.
            var displayString = RegisterAsTheLocator();
            // Storing ASAP clears the start time, which then reads back as the Unix epoch.
            var schedule = new ScheduleViewModel(new Schedule { ScheduleOnce = new ScheduleOnce { Asap = true } }, null);
            // The epoch start time must not mark an ASAP schedule as past.
            Assert.False(schedule.IsInPast);
            Assert.Equal(displayString.Asap, schedule.DetailsDisplay);
        }

        [Fact]
        public void TaskSetFromTheServiceIsListedAndASecondRunStartsFromZero()
        {
            var displayString = RegisterAsTheLocator();
            // Built as TaskSetUtils builds it; the rebuild from the model, which goes before the
            // status, leaves it Started with the first run's 100%.
            var taskSet = new TaskSetViewModel { Id = 5, ProgressPercent = 100 };
            // "_status" must match the view model's private field name: if it does not, GetField
            // returns null and SetValue throws NullReferenceException.
            typeof(TaskSetViewModel).GetField("_status", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(taskSet, TaskSetStatus.Started);
            Assert.True(taskSet.IsDisplayed);

            // The Status setter after the reset needs the WPF dispatcher (not here: ProcessDalObject logs that).
            taskSet.ProcessDalObject(new BCWipeGUIPacket("{\"assignedDate\":1,\"taskSetStatus\":{\"taskSetId\":5,\"status\":\"STARTED\"}}").Object);
            // A STARTED status for a set already at 100% resets the progress to 0. The status text
            // is then the running text followed by " 0%".
            Assert.Equal(0, taskSet.ProgressPercent);
            Assert.Equal(displayString.TaskSetRunning + " 0%", taskSet.StatusDisplay);
        }

        // SimpleIoc as BCWipeViewModelLocator fills it, but for the main view model (pipes, WPF),
        // which these paths do not use.
        internal static DisplayString RegisterAsTheLocator()
        {
            // The lock and the IsRegistered check keep the registration to a single pass, even
            // when test classes run in parallel. MainViewModel is registered last and serves as
            // the marker that all three are in place.
            lock (SimpleIoc.Default)
                if (!SimpleIoc.Default.IsRegistered<MainViewModel>())
                {
                    SimpleIoc.Default.Register(() => new DisplayString());
                    SimpleIoc.Default.Register<Recent>();
                    // A factory that returns null, so resolving MainViewModel yields no instance.
                    SimpleIoc.Default.Register<MainViewModel>(() => null);
                }
            // SimpleIoc caches instances by default, so each caller gets the same DisplayString.
            return SimpleIoc.Default.GetInstance<DisplayString>();
        }
    }
}
