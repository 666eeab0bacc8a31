// Stand-in for the BCWipe task manager service (the host program that commands disks: it keeps and
// runs the wiping task sets of the BCWipe GUI and of Privacy Guard). It listens on the clients'
// pipe, keeps each user's task sets and settings and answers every request the clients send with
// the packets they wait for, but it wipes nothing: a run only walks through its statuses and
// progress (and writes them to the run's log when the task set asks for one). It runs on Windows
// (the clients' pipes); it builds anywhere.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BCWipeServiceStandIn
{
    static class Program
    {
        static void Main()
        {
            var service = new Service(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"));
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                service.Shutdown();
                Environment.Exit(0);
            };
            Log.Write(@"BCWipe service stand-in (wipes nothing) listening on \\.\pipe\" + Pipes.ListenPipeName + "; Ctrl+C stops it");
            service.Listen();
        }
    }

    sealed class Service
    {
        /// <summary>Pipe name postfixes of the clients: BCWipe, Privacy Guard, utility app.</summary>
        static readonly string[] Postfixes = { "", "_privacyGuard", "_utilityApp" };

        readonly object _gate = new object();
        readonly Store _store;
        readonly JArray _schemes;
        readonly BlockingCollection<Tuple<string, string>> _inbox = new BlockingCollection<Tuple<string, string>>();
        /// <summary>By SID, the postfixes of the client pipes whose session is on, the latest last.</summary>
        readonly Dictionary<string, List<string>> _sessions = new Dictionary<string, List<string>>();
        readonly Dictionary<string, Outbox> _outboxes = new Dictionary<string, Outbox>();
        /// <summary>Running task sets by "owner/taskSetId"; setting the event stops the run.</summary>
        readonly Dictionary<string, ManualResetEvent> _runs = new Dictionary<string, ManualResetEvent>();
        /// <summary>"SID/taskSetId" of the running-state windows that asked for the detailed log.</summary>
        readonly HashSet<string> _detailedLog = new HashSet<string>();
        readonly Timer _volumeWatch;
        string _volumesSeen;

        public Service(string dataFolder)
        {
            _store = new Store(dataFolder);
            _schemes = JArray.Parse(File.ReadAllText(Path.Combine(dataFolder, "schemes.json")));
            _volumeWatch = new Timer(WatchVolumes, null, 0, 10000);
        }

        static long Now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        /// <summary>The clients read a last status as its text, a space and "0x" with the time in hex ms.</summary>
        static string LastStatus(string status) => status + " 0x" + Now.ToString("X");

        public void Listen()
        {
            new Thread(() =>
            {
                foreach (Tuple<string, string> request in _inbox.GetConsumingEnumerable())
                    try
                    {
                        Handle(request.Item1, request.Item2);
                    }
                    catch (Exception e)
                    {
                        Log.Write("request not handled: " + e.Message);
                    }
            }) { IsBackground = true }.Start();

            // The next instance listens before this one is read, so a client never finds none.
            NamedPipeServerStream next = Pipes.CreateListenPipe();
            while (true)
            {
                NamedPipeServerStream current = next;
                current.WaitForConnection();
                next = Pipes.CreateListenPipe();
                using (current)
                    try
                    {
                        if (Pipes.ReadRequest(current, out string sid, out string json))
                            _inbox.Add(Tuple.Create(sid, json));
                        else
                            Log.Write("unreadable frame");
                    }
                    catch (IOException e)
                    {
                        Log.Write("read failed: " + e.Message);
                    }
            }
        }

        /// <summary>Tells the clients the service stops, as the service does, and lets the packets go.</summary>
        public void Shutdown()
        {
            Outbox[] outboxes;
            lock (_gate)
            {
                foreach (string sid in _sessions.Where(s => s.Value.Count > 0).Select(s => s.Key).ToList())
                    Broadcast(sid, "systemEvent", new JObject { ["status"] = "stopMessage", ["eventId"] = -1, ["eventCode"] = 0,
                        ["eventMessage"] = "BCWipe service stand-in stopped", ["eventDate"] = Now });
                outboxes = _outboxes.Values.ToArray();
            }
            for (int i = 0; i < 50 && !outboxes.All(o => o.IsIdle); i++)
                Thread.Sleep(100);
        }

        void Handle(string sid, string json)
        {
            Log.Write("<- " + sid, json);
            JToken token = JToken.Parse(json);
            foreach (JObject envelope in (token as JArray ?? new JArray(token)).OfType<JObject>())
                lock (_gate)
                {
                    if (envelope["event"] is JObject ev)
                        OnEvent(sid, ev);
                    else if (envelope["computerState"] is JObject state && (string)state["type"] == "saveTask")
                        OnSave(sid, state);
                    else if (envelope["wipingSchemeEvent"] is JObject schemes && (string)schemes["type"] == "getAllSchemes")
                        OnWipingSchemes(sid, schemes);
                    else
                        Log.Write("no answer to this packet");
                }
        }

        // ---- where the packets go --------------------------------------------------------------

        /// <summary>
        /// The pipe of the client that most likely asked: the latest session of the SID, else any
        /// client pipe of the SID that exists.
        /// </summary>
        string Route(string sid)
        {
            _sessions.TryGetValue(sid, out List<string> open);
            return (open ?? new List<string>()).AsEnumerable().Reverse().Concat(Postfixes)
                .Select(postfix => Pipes.ClientPipePrefix + sid + postfix).FirstOrDefault(Pipes.Exists);
        }

        void Post(string pipeName, string entity, JToken body)
        {
            if (pipeName == null)
            {
                Log.Write("no client pipe to send " + entity + " to");
                return;
            }
            var packet = new JObject { ["assignedDate"] = Now, [entity] = body };
            // The clients read absent and null alike, but some read into non-nullable fields.
            foreach (JProperty empty in packet.Descendants().OfType<JProperty>().Where(p => p.Value.Type == JTokenType.Null).ToList())
                empty.Remove();
            if (!_outboxes.TryGetValue(pipeName, out Outbox outbox))
                _outboxes[pipeName] = outbox = new Outbox(pipeName);
            outbox.Post(packet.ToString(Formatting.None));
        }

        void Reply(string sid, string entity, JToken body) => Post(Route(sid), entity, body);

        /// <summary>To every client of the SID whose session is on (else as a reply).</summary>
        void Broadcast(string sid, string entity, JToken body)
        {
            _sessions.TryGetValue(sid, out List<string> open);
            string[] pipes = (open ?? new List<string>()).Select(postfix => Pipes.ClientPipePrefix + sid + postfix).Where(Pipes.Exists).ToArray();
            if (pipes.Length == 0)
                Reply(sid, entity, body);
            foreach (string pipe in pipes)
                Post(pipe, entity, body.DeepClone());
        }

        /// <summary>"on" opens the client's session (returns true), "off" closes it.</summary>
        bool Toggle(string sid, string postfix, string state)
        {
            if (!_sessions.TryGetValue(sid, out List<string> open))
                _sessions[sid] = open = new List<string>();
            open.Remove(postfix);
            if (state == "on")
                open.Add(postfix);
            return state == "on";
        }

        // ---- the packets ------------------------------------------------------------------------

        static JObject Event(string name, long eventId, string userId, long? taskSetId = null) =>
            new JObject { ["event"] = name, ["eventId"] = eventId, ["userId"] = userId, ["taskSetId"] = taskSetId, ["messageType"] = 0 };

        static JObject Error(long eventId, string message) =>
            new JObject { ["status"] = "ERROR", ["eventId"] = eventId, ["eventCode"] = 1, ["eventMessage"] = message, ["eventDate"] = Now };

        static JObject TaskSetStatus(string owner, long id, long eventId, string status, string lastStatus = null) =>
            new JObject { ["sessionId"] = "", ["taskSetId"] = id, ["eventId"] = eventId, ["userId"] = owner, ["status"] = status,
                ["lastStatus"] = lastStatus ?? LastStatus(status), ["eventDate"] = Now };

        static JObject TaskStatus(long id, string taskType, string status) =>
            new JObject { ["sessionId"] = "", ["taskSetId"] = id, ["taskType"] = taskType, ["status"] = status, ["eventCode"] = 0,
                ["eventMessage"] = "", ["eventDate"] = Now };

        /// <summary>The SID's user and the machine-wide Local user, with this machine's volumes.</summary>
        JObject ComputerState(string sid, long eventId, string type)
        {
            JArray volumes = Machine.Volumes(_store.ReservedSpace);
            return new JObject { ["eventId"] = eventId, ["type"] = type, ["volumes"] = volumes,
                ["users"] = new JArray(UserState(sid, volumes), UserState("Local", volumes)) };
        }

        /// <summary>The user-history task set (the template of new task sets) is measured afresh.</summary>
        JObject UserState(string userId, JArray volumes)
        {
            var taskSets = (JArray)_store.TaskSets(userId).DeepClone();
            foreach (JObject taskSet in taskSets.OfType<JObject>().Where(t => ((string)t["displayName"])?.ToUpper() == "USER_HISTORY_TASK"))
                foreach (JObject task in (taskSet["tasks"] as JArray ?? new JArray()).OfType<JObject>())
                    if ((string)task["taskType"] == "freeSpaceTask")
                        task["elements"] = Machine.FreeSpaceElements(volumes);
                    else
                        foreach (JObject element in (task["elements"] as JArray ?? new JArray()).OfType<JObject>())
                            Machine.Measure(element);
            return new JObject { ["userId"] = userId, ["taskSets"] = taskSets,
                ["wipingSchemes"] = userId == "Local" ? _schemes.DeepClone() : new JArray() };
        }

        /// <summary>Whose task set the id is: the SID's, else the machine-wide ones.</summary>
        string Owner(string sid, long? id) =>
            id == null ? null : new[] { sid, "Local", "System" }.FirstOrDefault(user => _store.TaskSet(user, id.Value) != null);

        // ---- the requests -----------------------------------------------------------------------

        void OnEvent(string sid, JObject ev)
        {
            string[] name = ((string)ev["event"] ?? "").Split(':');
            string argument = name.Length > 1 ? name[1] : null;
            long eventId = (long?)ev["eventId"] ?? -1;
            long? taskSetId = long.TryParse(argument, out long id) ? id : (long?)ev["taskSetId"];
            string userId = (string)ev["userId"] == "System" ? "System" : sid;
            switch (name[0])
            {
                case "statusLog":
                    if (Toggle(sid, "", argument))
                    {
                        // Both clients take the first full state after "statusLog:on" as a preview
                        // and the second as the loaded one.
                        JObject state = ComputerState(sid, eventId, "entireAll");
                        Reply(sid, "computerState", state);
                        Reply(sid, "computerState", state.DeepClone());
                    }
                    break;
                case "privacyGuardMode":
                case "notificationMode":
                    // The client waits for one full state (it takes its new task set id from it).
                    if (Toggle(sid, name[0] == "privacyGuardMode" ? "_privacyGuard" : "_utilityApp", argument))
                        Reply(sid, "computerState", ComputerState(sid, eventId, "entireAll"));
                    break;
                case "detailedLog":
                    if (argument == "on")
                        _detailedLog.Add(sid + "/" + taskSetId);
                    else
                        _detailedLog.Remove(sid + "/" + taskSetId);
                    break;
                case "editMode":
                    Log.Write($"task set {taskSetId} edit mode {argument} (the clients wait for no answer)");
                    break;
                case "deleteTaskSet":
                    DeleteTaskSet(sid, eventId, taskSetId);
                    break;
                case "startTaskSet":
                    StartTaskSet(sid, eventId, taskSetId);
                    break;
                case "stopTaskSet":
                    StopTaskSet(sid, eventId, taskSetId);
                    break;
                case "nextExecutionTime":
                {
                    // 003 names the task set inside ("taskId"), 002 only sends the schedule.
                    var asked = ev["nextExecutionTime"] as JObject ?? new JObject();
                    long? askedId = (long?)asked["taskId"] ?? taskSetId;
                    string owner = Owner(sid, askedId);
                    var schedule = (JObject)((asked["schedule"] as JObject) ?? _store.TaskSet(owner ?? sid, askedId ?? -1)?["schedule"] as JObject
                        ?? new JObject()).DeepClone();
                    Schedules.Stamp(schedule);
                    JObject answer = Event("nextExecutionTime", eventId, sid, askedId);
                    answer["nextExecutionTime"] = new JObject { ["taskId"] = askedId, ["schedule"] = schedule };
                    Reply(sid, "event", answer);
                    break;
                }
                case "elementEstimatedTime":
                {
                    var elements = (JArray)(ev.SelectToken("elementEstimatedTime.elements") as JArray ?? new JArray()).DeepClone();
                    foreach (JObject element in elements.OfType<JObject>())
                        Machine.Measure(element);
                    JObject answer = Event("elementEstimatedTime", eventId, sid, taskSetId);
                    answer["elementEstimatedTime"] = new JObject { ["elements"] = elements };
                    Reply(sid, "event", answer);
                    break;
                }
                case "searchRegistryHistory":
                {
                    JObject answer = Event("searchRegistryHistory", eventId, sid, taskSetId);
                    answer["searchRegistryHistory"] = new JObject { ["elementId"] = "additionalRegistryKeys", ["checked"] = "on",
                        ["displayName"] = "Additional Registry Keys", ["subElements"] = Machine.RegistryHistory(sid) };
                    Reply(sid, "event", answer);
                    break;
                }
                case "reservedSpace":
                {
                    var volumes = (JArray)(ev.SelectToken("reservedSpace.volumes") as JArray ?? new JArray()).DeepClone();
                    foreach (JObject volume in volumes.OfType<JObject>().Where(v => (string)v["uuid"] != null))
                        _store.ReservedSpace[(string)volume["uuid"]] = new JObject(volume.Properties()
                            .Where(p => new[] { "reservedFreeSpace", "thresholdPart", "thresholdSize" }.Contains(p.Name) && p.Value.Type != JTokenType.Null));
                    _store.Save();
                    JObject answer = Event("reservedSpace", eventId, sid);
                    answer["reservedSpace"] = new JObject { ["volumes"] = volumes };
                    Reply(sid, "event", answer);
                    Broadcast(sid, "computerState", new JObject { ["eventId"] = -1, ["type"] = "difference", ["volumes"] = Machine.Volumes(_store.ReservedSpace) });
                    break;
                }
                case "checkSystemRestore":
                {
                    var setting = (JObject)(ev["checkSystemRestore"] as JObject ?? new JObject()).DeepClone();
                    setting["isActive"] = Machine.IsSystemRestoreActive();
                    JObject answer = Event("checkSystemRestore", eventId, sid);
                    answer["checkSystemRestore"] = setting;
                    Reply(sid, "event", answer);
                    break;
                }
                case "appSettingsSave":
                    _store.SetSettings(userId, (JObject)(ev["appSettings"] as JObject)?.DeepClone());
                    _store.Save();
                    goto case "appSettingsGet";
                case "appSettingsGet":
                {
                    // Settings never saved go out empty: the clients then save their defaults.
                    JObject answer = Event("appSettingsValues", eventId, userId);
                    answer["appSettings"] = _store.Settings(userId)?.DeepClone();
                    Reply(sid, "event", answer);
                    break;
                }
                default:
                    // e.g. "setNotificationTriggerState", which the client sends without waiting.
                    Log.Write("no answer to " + ev["event"]);
                    break;
            }
        }

        /// <summary>
        /// A "saveTask" state: each task set is stored (what the body lacks, such as the options of
        /// a swap-file save, is kept), sent back as a difference, then assigned or modified; a
        /// task set to run once as soon as possible starts; a transparent-wiping save is followed
        /// by the scheme list.
        /// </summary>
        void OnSave(string sid, JObject state)
        {
            long eventId = (long?)state["eventId"] ?? -1;
            foreach (JObject user in (state["users"] as JArray ?? new JArray()).OfType<JObject>())
            {
                string owner = (string)user["userId"];
                if (owner != sid && owner != "Local" && owner != "System")
                {
                    Log.Write("not saved: task sets of another user " + owner);
                    continue;
                }
                foreach (JObject sent in (user["taskSets"] as JArray ?? new JArray()).OfType<JObject>())
                {
                    long id = (long?)sent["taskSetId"] ?? -1;
                    JObject stored = _store.TaskSet(owner, id);
                    var taskSet = (JObject)stored?.DeepClone() ?? new JObject();
                    foreach (JProperty property in sent.Properties().Where(p => p.Value.Type != JTokenType.Null))
                        taskSet[property.Name] = property.Value.DeepClone();
                    // A transparent-wiping save sends only its common list: the service's own lists stay.
                    const string twBody = "tasks[?(@.taskType == 'transparentWipingTask')].bodyTW";
                    if (stored?.SelectToken(twBody) is JObject kept && taskSet.SelectToken(twBody) is JObject body)
                        foreach (JProperty property in kept.Properties().Where(p => body[p.Name] == null))
                            body[property.Name] = property.Value.DeepClone();
                    string status = stored == null ? "ASSIGNED" : "MODIFIED";
                    taskSet["status"] = status;
                    taskSet["lastStatus"] = LastStatus(status);
                    taskSet["assignedDate"] = Now;
                    if (taskSet["schedule"] is JObject schedule)
                        Schedules.Stamp(schedule);
                    _store.Put(owner, taskSet);
                    Broadcast(sid, "computerState", new JObject { ["eventId"] = eventId, ["type"] = "difference",
                        ["users"] = new JArray(new JObject { ["userId"] = owner, ["taskSets"] = new JArray(taskSet.DeepClone()) }) });
                    Broadcast(sid, "taskSetStatus", TaskSetStatus(owner, id, eventId, status, (string)taskSet["lastStatus"]));
                    if ((bool?)taskSet.SelectToken("schedule.scheduleOnce.asap") == true)
                        StartTaskSet(sid, -1, id);
                    // The GUI holds its transparent-wiping switch until the schemes come again.
                    if (taskSet["tasks"] is JArray tasks && tasks.Any(t => (string)t["taskType"] == "transparentWipingTask"))
                        OnWipingSchemes(sid, new JObject { ["eventId"] = eventId });
                }
            }
            _store.Save();
        }

        void OnWipingSchemes(string sid, JObject request)
        {
            // The built-in schemes belong to the Local user; the clients merge both users' lists.
            IEnumerable<string> userIds = (request["users"] as JArray ?? new JArray()).Select(u => (string)u["userId"])
                .Concat(new[] { sid, "Local" }).Where(u => u != null).Distinct();
            Reply(sid, "wipingSchemeEvent", new JObject { ["eventId"] = request["eventId"], ["type"] = "getAllSchemes", ["eventDate"] = Now,
                ["users"] = new JArray(userIds.Select(u => new JObject { ["userId"] = u, ["wipingSchemes"] = u == "Local" ? _schemes.DeepClone() : new JArray() })) });
        }

        void DeleteTaskSet(string sid, long eventId, long? id)
        {
            string owner = Owner(sid, id);
            if (owner == null)
            {
                Reply(sid, "systemEvent", Error(eventId, $"Task set {id} does not exist"));
                return;
            }
            if (_runs.TryGetValue(owner + "/" + id, out ManualResetEvent stop))
                stop.Set();
            _store.Remove(owner, id.Value);
            _store.Save();
            Broadcast(sid, "taskSetStatus", TaskSetStatus(owner, id.Value, eventId, "DELETED"));
        }

        void StartTaskSet(string sid, long eventId, long? id)
        {
            string owner = Owner(sid, id);
            if (owner == null)
            {
                Reply(sid, "systemEvent", Error(eventId, $"Task set {id} does not exist"));
                return;
            }
            JObject taskSet = _store.TaskSet(owner, id.Value);
            if (!_runs.ContainsKey(owner + "/" + id))
            {
                var stop = new ManualResetEvent(false);
                _runs[owner + "/" + id] = stop;
                taskSet["status"] = "STARTED";
                List<string> taskTypes = (taskSet["tasks"] as JArray ?? new JArray()).OfType<JObject>()
                    .Where(task => (bool?)task["enabled"] != false).Select(task => (string)task["taskType"]).ToList();
                string logFile = (bool?)taskSet.SelectToken("options.writeLog") == true ? (string)taskSet.SelectToken("options.logFilePath") : null;
                WriteLog(logFile, $"task set {id} \"{taskSet["displayName"]}\": STARTED (stand-in: nothing is wiped)");
                new Thread(() => Run(sid, owner, id.Value, taskTypes, stop, logFile)) { IsBackground = true }.Start();
            }
            Broadcast(sid, "taskSetStatus", TaskSetStatus(owner, id.Value, eventId, "STARTED"));
        }

        void StopTaskSet(string sid, long eventId, long? id)
        {
            string owner = Owner(sid, id);
            if (owner == null)
                Reply(sid, "systemEvent", Error(eventId, $"Task set {id} does not exist"));
            else if (_runs.TryGetValue(owner + "/" + id, out ManualResetEvent stop))
            {
                // The run then ends as finished, its last status "STOPPED".
                stop.Set();
                Broadcast(sid, "taskSetStatus", TaskSetStatus(owner, id.Value, eventId, "STOPPED"));
            }
            else
            {
                JObject taskSet = _store.TaskSet(owner, id.Value);
                Broadcast(sid, "taskSetStatus", TaskSetStatus(owner, id.Value, eventId, (string)taskSet["status"] ?? "NO_STATUS",
                    (string)taskSet["lastStatus"]));
            }
        }

        /// <summary>
        /// A run that wipes nothing: each enabled task starts, reports its progress in steps and
        /// finishes; then the task set finishes (or, stopped, ends with the last status "STOPPED").
        /// Each task's start and finish and the run's end go to the log file, if there is one.
        /// </summary>
        void Run(string sid, string owner, long id, List<string> taskTypes, ManualResetEvent stop, string logFile)
        {
            const int steps = 4, stepMs = 700;
            int total = Math.Max(1, taskTypes.Count * steps), done = 0;
            foreach (string taskType in taskTypes)
            {
                lock (_gate)
                {
                    Broadcast(sid, "taskStatus", TaskStatus(id, taskType, "STARTED"));
                    WriteLog(logFile, taskType + ": STARTED");
                }
                for (int step = 1; step <= steps && !stop.WaitOne(stepMs); step++)
                    lock (_gate)
                    {
                        done++;
                        var progress = new JObject { ["sessionId"] = "", ["eventId"] = -1, ["userId"] = owner, ["taskSetId"] = id,
                            ["percent"] = 100.0 * done / total, ["timeLeft"] = (total - done) * stepMs,
                            ["tasks"] = new JArray(new JObject { ["taskType"] = taskType, ["percent"] = 100 * step / steps }) };
                        if (_detailedLog.Contains(sid + "/" + id))
                            progress["details"] = $"{taskType}: {100 * step / steps}% (stand-in: nothing is wiped)";
                        Broadcast(sid, "progress", new JArray(progress));
                    }
                if (stop.WaitOne(0))
                    break;
                lock (_gate)
                {
                    Broadcast(sid, "taskStatus", TaskStatus(id, taskType, "FINISHED"));
                    WriteLog(logFile, taskType + ": FINISHED");
                }
            }
            lock (_gate)
            {
                _runs.Remove(owner + "/" + id);
                WriteLog(logFile, $"task set {id}: " + (stop.WaitOne(0) ? "STOPPED" : "FINISHED"));
                JObject taskSet = _store.TaskSet(owner, id);
                if (taskSet == null)
                    return; // deleted while it ran
                string lastStatus = LastStatus(stop.WaitOne(0) ? "STOPPED" : "FINISHED");
                taskSet["status"] = "FINISHED";
                taskSet["lastStatus"] = lastStatus;
                Broadcast(sid, "taskSetStatus", TaskSetStatus(owner, id, -1, "FINISHED", lastStatus));
                if (!stop.WaitOne(0) && (bool?)taskSet.SelectToken("schedule.scheduleOnce.removeAfterWiping") == true)
                {
                    _store.Remove(owner, id);
                    Broadcast(sid, "taskSetStatus", TaskSetStatus(owner, id, -1, "DELETED"));
                }
                _store.Save();
            }
        }

        /// <summary>
        /// Appends a line to a run's log, the file the task set's options name when they ask for a
        /// log (<paramref name="logFile"/> null when they do not); the log viewer shows that file.
        /// </summary>
        static void WriteLog(string logFile, string line)
        {
            if (string.IsNullOrEmpty(logFile))
                return;
            try
            {
                string folder = Path.GetDirectoryName(logFile);
                if (!string.IsNullOrEmpty(folder))
                    Directory.CreateDirectory(folder);
                File.AppendAllText(logFile, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {line}{Environment.NewLine}");
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                Log.Write("log " + logFile + " not written: " + e.Message);
            }
        }

        /// <summary>A volume added, removed or resized goes to every open session as a difference.</summary>
        void WatchVolumes(object unused)
        {
            lock (_gate)
            {
                JArray volumes = Machine.Volumes(_store.ReservedSpace);
                string seen = string.Join("|", volumes.Select(v => $"{v["uuid"]} {v["label"]} {v["total"]}"));
                if (_volumesSeen != null && seen != _volumesSeen)
                    foreach (string sid in _sessions.Where(s => s.Value.Count > 0).Select(s => s.Key).ToList())
                        Broadcast(sid, "computerState", new JObject { ["eventId"] = -1, ["type"] = "difference", ["volumes"] = volumes.DeepClone() });
                _volumesSeen = seen;
            }
        }
    }
}
