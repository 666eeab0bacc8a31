/*
 * Tests for the shared model used by the clients. BCWipePacket maps each JSON entity key to a
 * model type, and TaskManagerServiceModel merges received states. Receive feeds raw text to the
 * model's private pipe handler by reflection, so the merge path runs without a pipe, and the test
 * waits on PacketReceived. The other tests round-trip events, schedules and task elements through
 * JSON. The last one merges a PrivacyGuardPacket state into a configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Events;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Notifications;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Schedule;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model.DAL;
using Jalsalio.UI.Utils;
using Newtonsoft.Json;
using Xunit;

namespace Jalsalio.UI.Tests
{
    public class BCWipeSharedModelTests
    {
        // "progress" (an array of them) is left out: Progress reads the Windows user SID when built.
        [Theory]
        [InlineData("computerState", typeof(ComputerState))]
        [InlineData("user", typeof(User))]
        [InlineData("volume", typeof(Volume))]
        [InlineData("event", typeof(Event))]
        [InlineData("systemEvent", typeof(SystemEvent))]
        [InlineData("wipingSchemeEvent", typeof(WipingSchemeEvent))]
        [InlineData("taskStatus", typeof(TaskState))]
        [InlineData("taskSetStatus", typeof(TaskSetState))]
        [InlineData("subelement", typeof(TaskSubElement))]
        [InlineData("task", typeof(Task))]
        [InlineData("nextExecutionTime", typeof(NextExecutionTime))]
        [InlineData("appSettingsValues", typeof(AppSettings))]
        [InlineData("notificationType", typeof(NotificationType))]
        public void PacketParsesEachEntityTheClientsHandle(string entity, Type type)
        {
            // IsType requires the exact type, not a subclass.
            Assert.IsType(type, new BCWipePacket("{\"assignedDate\":1,\"" + entity + "\":{}}").Object);
            // An unknown entity key fails in the packet's constructor itself.
            Assert.Throws<JsonSerializationException>(() => new BCWipePacket("{\"unknown\":{}}"));
        }

        // An array of envelopes and a "difference" after an "entireAll", fed as the pipe hands
        // them to the service model (the pipes themselves are Windows-only).
        [Fact]
        public void ServiceModelMergesDifferenceIntoEntireAllFromAnArrayOfEnvelopes()
        {
            // The handler adds to this list while the test thread polls it, so both sides lock it.
            var received = new List<BCWipeFamilyJsonDalObject>();
            using var model = new TaskManagerServiceModel(TaskManagerServiceModel.DataReceiveMechanism.BCWipe, false, false);
            // A null args still adds an entry, so the count tracks calls, not parsed objects.
            model.PacketReceived += args => { lock (received) received.Add(args?.Object); };
            // Builds one envelope whose only user, "Local", holds the given task sets.
            string State(string type, string taskSets) =>
                "{\"assignedDate\":1,\"computerState\":{\"type\":\"" + type + "\",\"users\":[{\"userId\":\"Local\",\"taskSets\":[" + taskSets + "]}]}}";

            // One array with both envelopes. entireAll holds sets 1 "A" and 2 "B". The difference
            // renames 1 to "A2", marks 2 DELETED and adds 3 "C".
            Receive(model, "[" + State("entireAll", "{\"taskSetId\":1,\"displayName\":\"A\"},{\"taskSetId\":2,\"displayName\":\"B\"}") + "," +
                State("difference", "{\"taskSetId\":1,\"displayName\":\"A2\"},{\"taskSetId\":2,\"status\":\"DELETED\"},{\"taskSetId\":3,\"displayName\":\"C\"}") + "]");

            // Two PacketReceived calls, one per envelope, show that the array is split into
            // separate packets. The wait gives up after 5 seconds.
            Assert.True(SpinWait.SpinUntil(() => { lock (received) return received.Count == 2; }, 5000));
            // After the merge, the state's type is the last packet's type, Difference.
            Assert.Equal(ComputerStateType.Difference, model.ComputerState.Type);
            var taskSets = model.ComputerState.LocalUser.TaskSets.ToDictionary(t => t.Id);
            Assert.Equal(new long[] { 1, 2, 3 }, taskSets.Keys.OrderBy(k => k));
            Assert.Equal("A2", taskSets[1].DisplayName);
            // Set 2 keeps "B": the difference leaves its displayName out, so only its status
            // changes, and it stays listed rather than being removed.
            Assert.Equal("B", taskSets[2].DisplayName);
            Assert.Equal(TaskSetStatus.Deleted, taskSets[2].Status);
            Assert.Equal("C", taskSets[3].DisplayName);
            // The raw collection also has 3 entries, so merging adds no duplicates.
            Assert.Equal(3, model.ComputerState.LocalUser.Collection.Count);
        }

        // A received event converted to its own type, as ParsePacket converts it, keeps what
        // identifies it.
        [Fact]
        public void ConvertedCheckSystemRestoreEventKeepsItsNameAndIds()
        {
            var read = (Event)new BCWipePacket("{\"event\":{\"eventId\":7,\"event\":\"checkSystemRestore\",\"userId\":\"S-1\",\"checkSystemRestore\":{}}}").Object;
            // The general Event is converted to its own type, which must keep the name, the id and
            // the user and also read its checkSystemRestore body.
            var converted = new CheckSystemRestoreEvent(read);
            Assert.Equal((EventName.CheckSystemRestore, 7L, "S-1"), (converted.EventName, converted.Id, converted.UserId));
            Assert.NotNull(converted.SystemRestoreSetting);
        }

        // As the registry history search merges found keys into the fixed element: a later key
        // with a name already present is dropped, the first of each name stays.
        [Fact]
        public void DistinctRegKeysKeepsTheFirstKeyOfEachName()
        {
            var element = new TaskElement();
            foreach (var name in new[] { "A", "B", "A" })
                element.AddRegKey(new Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks.RegKey { Name = name });
            // Names A, B, A become A, B: the first A stays in its place and the later one is
            // dropped.
            element.DistinctRegKeys();
            Assert.Equal(new[] { "A", "B" }, element.RegKeys.Select(k => k.Name));
        }

        // A task that arrives without an elements list, as the registry history search reads it.
        [Fact]
        public void ElementsTaskWithoutElementsAddsTheFirstElement()
        {
            // The task has a type but no elements list. GetElement then returns null instead of
            // throwing, and AddElement must create the list.
            var task = new ElementsTask(new Task { Type = Task.TaskType.WipeLocalHistory });
            Assert.Null(task.GetElement("additionalRegistryKeys"));
            task.AddElement(new TaskElement { Id = "additionalRegistryKeys" });
            Assert.NotNull(task.GetElement("additionalRegistryKeys"));
            // A new SSD volumes task is an elements task of its kind from the start.
            Assert.True(new PhysicalDiskVolumesTask().IsElementsTask);
        }

        private static void Receive(TaskManagerServiceModel model, string data)
        {
            // The args type is looked up by name in the model's namespace and built from the raw
            // text. Renaming it or the handler makes these lookups return null and the call fail.
            var argsType = typeof(TaskManagerServiceModel).Assembly.GetType(typeof(TaskManagerServiceModel).Namespace + ".PipeDataReceivedEventArgs");
            typeof(TaskManagerServiceModel).GetMethod("PipeWorker_PipeDataReceived", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(model, new[] { Activator.CreateInstance(argsType, data) });
        }

        [Theory]
        [InlineData(EventName.DeleteTaskSet, "deleteTaskSet:42")]
        [InlineData(EventName.StartTaskSet, "startTaskSet:42")]
        [InlineData(EventName.StopTaskSet, "stopTaskSet:42")]
        public void TaskSetEventNamesCarryTheIdAndReadBack(EventName name, string wire)
        {
            // Built as TaskManagerServiceModel.Send* builds it: the id first, then the name; a
            // clone (as the request tracker and merges make) keeps the id in the name.
            var sent = new Event { Id = 7, TaskSetId = 42, EventName = name };
            // The clone is sent, so Clone must keep the id that is folded into the name.
            string json = new BCWipePacket(sent.Clone()).ToString();
            Assert.Contains("\"event\":\"" + wire + "\"", json);
            Assert.Equal(name, ((Event)new BCWipePacket(json).Object).EventName);

            // Raw JSON with only an id and the combined name: TaskSetId must come from the text
            // after ':'.
            var read = (Event)new BCWipePacket("{\"event\":{\"eventId\":7,\"event\":\"" + wire + "\"}}").Object;
            Assert.Equal(name, read.EventName);
            Assert.Equal(42, read.TaskSetId);
        }

        [Fact]
        public void ScheduleKindsKeepTheirFlags()
        {
            var weekly = new ScheduleWeekly { DaysOfWeek = new[] { DayOfWeek.Tuesday, DayOfWeek.Friday } };
            // Days that were not given read as null, not false.
            Assert.Null(weekly.OnMonday);
            var monthly = new ScheduleMonthly { DaysOfWeek = new[] { DayOfWeek.Monday }, ItemsInARow = new[] { 2, 100001 },
                MonthsOfYear = new[] { DateTimeUtils.MonthOfYear.March } };
            Assert.True(monthly.IsOn(DayOfWeek.Monday) && !monthly.IsOn(DayOfWeek.Sunday) && monthly.IsInMonth(3) && !monthly.IsInMonth(1));
            // Ordinal flags the array does not set read as null, not false. The 2 in the array
            // sets TheSecond.
            Assert.True(monthly.TheFirst == null && monthly.TheSecond == true && monthly.TheLast == true);

            var start = new DateTime(2030, 5, 6, 7, 8, 0);
            // Once, weekly and monthly kinds are all set. GetScheduleKind must return the once
            // kind, or the cast throws.
            var read = JsonConvert.DeserializeObject<Schedule>(JsonConvert.SerializeObject(
                new Schedule { ScheduleOnce = new ScheduleOnce { StartTime = start }, ScheduleWeekly = weekly, ScheduleMonthly = monthly }));
            Assert.Equal(start, ((ScheduleOnce)read.GetScheduleKind()).StartTime);
            Assert.Equal(new[] { DayOfWeek.Tuesday, DayOfWeek.Friday }, read.ScheduleWeekly.DaysOfWeek);
            Assert.Equal(new[] { 2, 100001 }, read.ScheduleMonthly.ItemsInARow);
            // A monthly schedule without a start time reads as a future time.
            Assert.True(read.ScheduleMonthly.StartTime > DateTime.Now);
            read.ScheduleOnce.Asap = true;
            // Setting Asap clears the stored start time.
            Assert.Null(read.ScheduleOnce.JsonStartTime);
        }

        [Fact]
        public void NextExecutionTimeKeepsItsScheduleThroughJson()
        {
            var start = new DateTime(2030, 5, 6, 7, 8, 0);
            var read = JsonConvert.DeserializeObject<NextExecutionTime>(JsonConvert.SerializeObject(
                new NextExecutionTime { Schedule = new Schedule { ScheduleOnce = new ScheduleOnce { StartTime = start } } }));
            Assert.Equal(start, ((ScheduleOnce)read.Schedule.GetScheduleKind()).StartTime);
        }

        [Fact]
        public void PrivacyStateMergesIntoConfigurationByIdsKeepingValuesTheStateLeavesOut()
        {
            // Wraps the given elements in one category "c" with one group "g".
            PrivacyState Parse(string elements) => (PrivacyState)new PrivacyGuardPacket(
                "{\"privacyState\":{\"categories\":[{\"categoryId\":\"c\",\"groups\":[{\"groupId\":\"g\",\"elements\":[" + elements + "]}]}]}}").Object;
            // The configuration holds e1 (named, off, with a radio button) and e2 (on). The state
            // has only e1, switched on.
            var configuration = Parse("{\"elementId\":\"e1\",\"elementName\":\"One\",\"state\":\"off\",\"radioButton\":\"r1\"},{\"elementId\":\"e2\",\"state\":\"on\"}");
            var state = Parse("{\"elementId\":\"e1\",\"state\":\"on\"}");

            // As PrivacyGuardModel.GetPrivacyState applies what the native getState returns.
            configuration.UpdateValuePublicPropertiesFrom(state);
            configuration.UpdateReferencePublicPropertiesFrom(state);
            configuration.BuildParentStructure();

            var e1 = configuration.GetGroupElement("c", "g", "e1");
            Assert.True(e1.State);
            Assert.Equal("One", e1.Name);
            Assert.Equal("r1", e1.RadioButton);
            Assert.True(configuration.GetGroupElement("c", "g", "e2").State);
            // The parent must be the group object itself, not a copy.
            Assert.Same(configuration.Categories[0].Groups[0], e1.Parent);
        }
    }
}
