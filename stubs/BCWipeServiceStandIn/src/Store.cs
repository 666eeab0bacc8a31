// Stand-in for the BCWipe task manager service: what it keeps between runs, per user id (a SID, or
// the machine-wide "Local" and "System"), in data/state.json beside the exe. Wipes nothing.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BCWipeServiceStandIn
{
    sealed class Store
    {
        readonly string _file;
        readonly JObject _defaults;
        /// <summary>{"users":{id:{"taskSets":[...],"appSettings":{...}}},"reservedSpace":{uuid:{...}}}</summary>
        readonly JObject _root;

        public Store(string dataFolder)
        {
            _file = Path.Combine(dataFolder, "state.json");
            _defaults = JObject.Parse(File.ReadAllText(Path.Combine(dataFolder, "defaults.json")));
            _root = File.Exists(_file) ? JObject.Parse(File.ReadAllText(_file)) : new JObject();
            if (!(_root["users"] is JObject))
                _root["users"] = new JObject();
            if (!(_root["reservedSpace"] is JObject))
                _root["reservedSpace"] = new JObject();
        }

        /// <summary>Reserved-space settings by volume uuid.</summary>
        public JObject ReservedSpace => (JObject)_root["reservedSpace"];

        /// <summary>A user seen for the first time gets the task sets of data/defaults.json.</summary>
        JObject User(string userId)
        {
            var users = (JObject)_root["users"];
            if (users[userId] is JObject user)
                return user;
            var taskSets = (JArray)(_defaults[userId] ?? _defaults["user"]).DeepClone();
            foreach (JValue folder in taskSets.SelectTokens("$..folder").OfType<JValue>().ToList())
                folder.Value = Environment.ExpandEnvironmentVariables((string)folder);
            users[userId] = user = new JObject { ["taskSets"] = taskSets };
            return user;
        }

        public JArray TaskSets(string userId) => (JArray)User(userId)["taskSets"];

        public JObject TaskSet(string userId, long id) =>
            TaskSets(userId).OfType<JObject>().FirstOrDefault(taskSet => (long?)taskSet["taskSetId"] == id);

        public void Put(string userId, JObject taskSet)
        {
            JObject old = TaskSet(userId, (long)taskSet["taskSetId"]);
            if (old != null)
                old.Replace(taskSet);
            else
                TaskSets(userId).Add(taskSet);
        }

        public bool Remove(string userId, long id)
        {
            JObject old = TaskSet(userId, id);
            old?.Remove();
            return old != null;
        }

        public JObject Settings(string userId) => User(userId)["appSettings"] as JObject;

        public void SetSettings(string userId, JObject settings) => User(userId)["appSettings"] = settings;

        public void Save() => File.WriteAllText(_file, _root.ToString(Formatting.Indented));
    }
}
