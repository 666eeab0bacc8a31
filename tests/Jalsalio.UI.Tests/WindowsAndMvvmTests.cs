/*
 * Tests utility types of the UI library. These are the request tracker, with head-only removal and
 * its two timeouts; the reentrant lock helper; JSON DAL serialization in full and id-only modes;
 * ViewMessage surviving a command-line-style round trip; and ViewChanging on a main view model
 * that has no view. Each test builds its own objects and shares no state.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using Jalsalio.UI.MVVM.Model;
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.Windows;
using Newtonsoft.Json;
using Xunit;

namespace Jalsalio.UI.Tests
{
    public class WindowsAndMvvmTests
    {
        [Fact]
        public void RequestTrackerRemovesTheHeadOnlyByItsIdAndTimesOut()
        {
            var tracker = new RequestTracker(new Queue<Request>());
            tracker.Add(new Request(Request.GetUniqueId(1), new Request.Information("get", "state")));
            tracker.Add(new Request(Request.GetUniqueId(2), new Request.Information("save", "taskSet")));
            // "2" is not at the head, so removing it leaves "1" as LastRequest. Removing "1" then
            // makes "2" the head.
            tracker.Remove("2");
            Assert.Equal("1", tracker.LastRequest.Id);
            tracker.Remove("1");
            Assert.Equal("2", tracker.LastRequest.Id);

            var warned = new ManualResetEventSlim();
            var fatal = new ManualResetEventSlim();
            tracker.TimeoutElapsed += e => warned.Set();
            tracker.FatalTimeoutElapsed += e => fatal.Set();
            // Back-dating the head's last check by 11 seconds makes the tracker's periodic check
            // treat it as overdue and raise TimeoutElapsed. The 3-second wait gives that check
            // time to run. The head stays in place after the warning.
            tracker.LastRequest.LastCheckDateTime = DateTime.Now.AddSeconds(-11);
            Assert.True(warned.Wait(3000));
            Assert.Equal("2", tracker.LastRequest.Id);
            // With WarnedTimes set to 2, the next overdue check raises FatalTimeoutElapsed
            // instead, and afterwards no request is left at the head.
            tracker.LastRequest.WarnedTimes = 2;
            tracker.LastRequest.LastCheckDateTime = DateTime.Now.AddSeconds(-11);
            Assert.True(fatal.Wait(3000));
            Assert.Null(tracker.LastRequest);
        }

        [Fact]
        public void LockRunsTheActionReentrantlyWithoutDeadlock()
        {
            var gate = new object();
            int runs = 0;
            Multithreading.Lock(gate, () =>
            {
                Assert.True(Multithreading.IsLocked(gate));
                // The nested Lock on the same gate from the same thread runs its action instead of
                // blocking, so runs reaches 2.
                Multithreading.Lock(gate, () => runs++);
                runs++;
            });
            Assert.Equal(2, runs);
            // The gate is free again once the outer action returns.
            Assert.False(Multithreading.IsLocked(gate));
        }

        private class Item : JsonDalObject, IUniquelyIdentified
        {
            public override string JsonEntityName => "item";
            /// <summary>
            /// JsonIgnore keeps this helper property out of the serialized JSON.
            /// </summary>
            [JsonIgnore] public string IdPropertyName => nameof(Id);
            [JsonProperty("id")] public long? Id { get; set; }
            [JsonProperty("name")] public string Name { get; set; }
            [JsonProperty("note")] public string Note { get; set; }
        }

        [Fact]
        public void IdOnlySerializationWritesTheIdAloneAndDropsNulls()
        {
            var item = new Item { Id = 7, Name = "a" };
            Assert.Equal("a", (string)item.GetJObject()["name"]);
            // A null property is left out of the JObject rather than written as null.
            Assert.False(item.GetJObject().ContainsKey("note"));
            item.IsIdOnlySerialization = true;
            // In id-only mode only the id is written, even though Name is set.
            Assert.Equal("{\"id\":7}", item.ToString());
        }

        [Fact]
        public void ViewMessageSurvivesTheCommandLineAndReadsBack()
        {
            // As a command line hands it on: \" becomes ", other quotes are dropped.
            ViewMessage ThroughCommandLine(ViewMessage sent) =>
                ViewMessage.FromString(Regex.Replace(sent.ToString(), "\\\\\"|\"", m => m.Value == "\"" ? "" : "\""));
            // The caption, a newline inside the text and the kind all survive the quote rewriting.
            ViewMessage message = ThroughCommandLine(new ViewMessage("Line 1\nLine 2", ViewMessage.MessageKind.Warning, "Caption"));
            Assert.Equal("Caption", message.Caption);
            Assert.Equal("Line 1\nLine 2", message.Text);
            Assert.Equal(ViewMessage.MessageKind.Warning, message.Kind);
            // Backslashes in a path come back as written; "\n" and "\t" in it are not turned into
            // control characters.
            Assert.Equal(@"C:\new\temp", ThroughCommandLine(new ViewMessage(@"C:\new\temp", ViewMessage.MessageKind.Info)).Text);
            // A JSON object with only a numeric kind still parses, and its kind reads back as
            // Info.
            Assert.Equal(ViewMessage.MessageKind.Info, ViewMessage.FromString("{\"kind\":100}").Kind);
        }

        private class MainViewModelWithoutView : MainViewModelBase
        {
            /// <summary>
            /// A plain property is enough to satisfy the abstract member for this test.
            /// </summary>
            protected override ModelBase BaseModel { get; set; }
            /// <summary>
            /// Runs the action directly on the calling thread with no locking.
            /// </summary>
            public override void Lock(Action action) => action();
        }

        [Fact]
        public void ViewChangingIsRaisedWhileNoViewHasSubscribed()
        {
            var viewModel = new MainViewModelWithoutView();
            // Raised while nothing has subscribed; the test only requires that this does not
            // throw.
            viewModel.RaiseViewChanging(new ViewChangeEventArgs("page"));
            object received = null;
            viewModel.ViewChanging += e => received = e.Param;
            // Once a handler is attached, it receives the Param passed in the event arguments.
            viewModel.RaiseViewChanging(new ViewChangeEventArgs("page"));
            Assert.Equal("page", received);
        }
    }
}
