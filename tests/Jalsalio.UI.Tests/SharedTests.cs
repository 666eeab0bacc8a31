/*
 * Tests that BCWipeGUIPacket turns a JSON envelope into the entity named by its entity key and
 * writes it back, and that RequestTracker keeps a queue of requests whose head clears only on a
 * matching id. They also check that an unanswered head first raises a warning event and later a
 * fatal one. The tracker's timeout checks run without any call from the test, so those tests wait
 * on TaskCompletionSource tasks bounded to five seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalsalio.UI.BCWipeGUI.Model.DAL;
using Jalsalio.UI.Shared;
using Jalsalio.UI.Shared.BCWipe.Model.DAL;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Jalsalio.UI.Tests
{
    // 006's Packet, through the BCWipe GUI's packet list (002 BCWipeGUIPacket).
    public class SharedPacketTests
    {
        [Fact]
        public void EnvelopeIsParsedToItsEntityAndWrittenBack()
        {
            // Besides the entity the envelope carries assignedDate and an unrelated "other" key;
            // neither stops the volume object from being picked as the packet's entity.
            var packet = new BCWipeGUIPacket("{\"assignedDate\":5,\"other\":1,\"volume\":{\"uuid\":\"C\"}}");
            Assert.Equal("C", Assert.IsType<Volume>(packet.Object).Uuid);
            // ToString must put the entity back under its own key, so the uuid read from "volume"
            // is the same "C".
            Assert.Equal("C", (string)JObject.Parse(packet.ToString())["volume"]["uuid"]);
        }

        [Fact]
        public void ArrayOfEnvelopesIsParsedOnePacketPerEnvelope()
        {
            const string json = "[{\"assignedDate\":1,\"volume\":{\"uuid\":\"D\"}},{\"assignedDate\":2,\"user\":{}}]";
            // A whole array is not accepted, so a caller has to split it and build one packet per
            // element, re-serialised without indentation, as the next line does.
            Assert.Throws<JsonSerializationException>(() => new BCWipeGUIPacket(json));
            var packets = JArray.Parse(json).Select(e => new BCWipeGUIPacket(e.ToString(Formatting.None))).ToArray();
            Assert.Equal("D", Assert.IsType<Volume>(packets[0].Object).Uuid);
            // An empty "user" object is still enough to produce a User.
            Assert.IsType<User>(packets[1].Object);
        }

        [Fact]
        public void UnknownEntityIsRejected()
        {
            // A key that names no known entity fails with JsonSerializationException rather than
            // giving a packet with no object.
            var ex = Assert.Throws<JsonSerializationException>(() => new BCWipeGUIPacket("{\"assignedDate\":1,\"unknownEntity\":{}}"));
            Assert.Contains("does not contain a valid model DAL object token", ex.Message);
        }
    }

    public class SharedRequestTrackerTests
    {
        [Fact]
        public void ReplyRemovesTheHeadRequestOnlyWhenItsIdMatches()
        {
            // The tracker works on the queue handed to it.
            var tracker = new RequestTracker(new Queue<Request>());
            // The id built from 7 compares equal to "7" below.
            tracker.Add(new Request(Request.GetUniqueId(7), "save"));
            tracker.Add(new Request(Request.GetUniqueId(8), "delete"));
            // "8" is not at the head, so nothing is removed and "7" stays current; an out-of-order
            // reply does not clear a later request.
            tracker.Remove("8");
            Assert.Equal("7", tracker.CurrentRequest.Id);
            tracker.Remove("7");
            Assert.Equal("8", tracker.CurrentRequest.Id);
        }

        [Fact]
        public async Task RequestUnansweredPastTheTimeoutIsWarnedThenDroppedWithItsRepeat()
        {
            var tracker = new RequestTracker(new Queue<Request>());
            var warned = new TaskCompletionSource<Request>();
            var fatal = new TaskCompletionSource<Request>();
            tracker.TimeoutElapsed += e => warned.TrySetResult(e.Request);
            tracker.FatalTimeoutElapsed += e => fatal.TrySetResult(e.Request);
            // The tracker's timeout is 15 s since the last check.
            var request = new Request("1", "save") { LastCheckDateTime = DateTime.Now.AddSeconds(-16) };
            // The second request shares id "1" and waits behind the backdated one.
            tracker.Add(request);
            tracker.Add(new Request("1", "save, repeated"));

            // The first check past the timeout only warns: the same request stays at the head.
            Assert.Same(request, await warned.Task.WaitAsync(TimeSpan.FromSeconds(5)));
            Assert.Same(request, tracker.CurrentRequest);

            // Two earlier warnings plus a fresh backdate make the next check fatal.
            request.WarnedTimes = 2;
            request.LastCheckDateTime = DateTime.Now.AddSeconds(-16);
            Assert.Same(request, await fatal.Task.WaitAsync(TimeSpan.FromSeconds(5)));
            // Nothing is left, so the queued request with the same id went together with the head.
            Assert.Null(tracker.CurrentRequest);
        }

        [Fact]
        public async Task RequestDroppedAfterItsTimeoutsLeavesTheNextRequestQueued()
        {
            var tracker = new RequestTracker(new Queue<Request>());
            var fatal = new TaskCompletionSource<Request>();
            tracker.FatalTimeoutElapsed += e => fatal.TrySetResult(e.Request);
            // Starting at two warnings skips straight to the fatal event.
            var request = new Request("1", "save") { WarnedTimes = 2, LastCheckDateTime = DateTime.Now.AddSeconds(-16) };
            tracker.Add(request);
            tracker.Add(new Request("2", "delete"));

            Assert.Same(request, await fatal.Task.WaitAsync(TimeSpan.FromSeconds(5)));
            // The queued request has a different id, so it survives the drop and becomes current.
            Assert.Equal("2", tracker.CurrentRequest.Id);
        }
    }
}
