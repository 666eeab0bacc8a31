using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Jalsalio.UI.Shared;
using Jalsalio.UI.Shared.BCWipe.Model.DAL;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Jalsalio.UI.Tests
{
    public class SharedPacketTests
    {
        class Volume : JsonDalObject { [JsonIgnore] public override string JsonEntityName => "volume"; public string Letter { get; set; } }
        class Progress : JsonDalObject { [JsonIgnore] public override string JsonEntityName => "progress"; public int Percent { get; set; } }

        // 006's Packet is abstract: the parts using it name their entities as this one does.
        class ServicePacket : Packet
        {
            public ServicePacket(string rawData) : base(rawData) { }
            public override string[] PacketNames => new[] { "volume", "progress" };
            protected override JsonDalObject[] ParseToken(string tokenName, JToken token) =>
                tokenName == "progress" ? token.ToObject<Progress[]>() : new JsonDalObject[] { token.ToObject<Volume>() };
        }

        [Fact]
        public void EnvelopeIsParsedToItsEntityAndWrittenBack()
        {
            var packet = new ServicePacket("{\"assignedDate\":5,\"other\":1,\"volume\":{\"Letter\":\"C:\"}}");
            Assert.Equal("C:", Assert.IsType<Volume>(packet.Object).Letter);
            Assert.Equal("{\"assignedDate\":0,\"volume\":{\"Letter\":\"C:\"}}", packet.ToString());
        }

        [Fact]
        public void ArrayOfEnvelopesIsParsedOnePacketPerEnvelope()
        {
            const string json = "[{\"assignedDate\":1,\"volume\":{\"Letter\":\"D:\"}},{\"assignedDate\":2,\"progress\":[{\"Percent\":10},{\"Percent\":20}]}]";
            Assert.Throws<JsonSerializationException>(() => new ServicePacket(json));
            var packets = JArray.Parse(json).Select(e => new ServicePacket(e.ToString(Formatting.None))).ToArray();
            Assert.Equal("D:", Assert.IsType<Volume>(packets[0].Object).Letter);
            Assert.Equal(new[] { 10, 20 }, packets[1].Objects.Cast<Progress>().Select(p => p.Percent));
            Assert.Throws<InvalidOperationException>(() => packets[1].Object);
        }

        [Fact]
        public void UnknownEntityIsRejected()
        {
            var ex = Assert.Throws<JsonSerializationException>(() => new ServicePacket("{\"assignedDate\":1,\"policy\":{}}"));
            Assert.Contains("does not contain a valid model DAL object token", ex.Message);
        }
    }

    public class SharedRequestTrackerTests
    {
        [Fact]
        public void ReplyRemovesTheHeadRequestOnlyWhenItsIdMatches()
        {
            var tracker = new RequestTracker(new Queue<Request>());
            tracker.Add(new Request(Request.GetUniqueId(7), "save"));
            tracker.Add(new Request(Request.GetUniqueId(8), "delete"));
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
            tracker.Add(request);
            tracker.Add(new Request("1", "save, repeated"));

            Assert.Same(request, await warned.Task.WaitAsync(TimeSpan.FromSeconds(5)));
            Assert.Same(request, tracker.CurrentRequest);

            request.WarnedTimes = 2;
            request.LastCheckDateTime = DateTime.Now.AddSeconds(-16);
            Assert.Same(request, await fatal.Task.WaitAsync(TimeSpan.FromSeconds(5)));
            Assert.Null(tracker.CurrentRequest);
        }
    }
}
