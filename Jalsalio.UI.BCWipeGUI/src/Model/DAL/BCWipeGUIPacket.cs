/*
 * Turns the named JSON tokens of a BCWipe GUI packet into typed model objects. PacketNames exposes
 * a fixed list of token names. ParseToken, overriding the base Packet, passes each token name and
 * its JSON token to a switch that deserializes the token with Newtonsoft's ToObject into the
 * matching model type. Each parsed object gets SetParent(null), so it comes back as a root object.
 * The result is an array with one element for most names, or one element per entry for progress.
 */
using System;
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Jalsalio.UI.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.BCWipeGUI.Model.DAL.Event;
using Newtonsoft.Json.Linq;
using Jalsalio.UI.BCWipeGUI.Model.DAL.Task;

namespace Jalsalio.UI.BCWipeGUI.Model.DAL
{
    public class BCWipeGUIPacket : Packet
    {
        /// <summary>
        /// These token names are what PacketNames reports; ParseBCWipeGUIToken matches names with
        /// exact, case-sensitive string cases.
        /// </summary>
        private static readonly string[] _packetNames =
              {
                "computerState",
                "user",
                "volume",
                "taskSet",
                "task",
                "element",
                "subelement",
                "files",
                "event",
                "systemEvent",
                "policy", 
                "wipingSchemeEvent",
                "taskStatus",
                "taskSetStatus",
                "progress",
                "nextExecutionTime",
                "appSettingsValues"
            };

        public override string[] PacketNames
        {
            get { return BCWipeGUIPacket._packetNames; }
        }

        public BCWipeGUIPacket(BCWipeJsonDalObject obj) : base(obj) { }
        public BCWipeGUIPacket(string rawData) : base(rawData) { }


        protected override JsonDalObject[] ParseToken(string tokenName, JToken token)
        {
            return ParseBCWipeGUIToken(tokenName, token);
        }

        private BCWipeJsonDalObject[] ParseBCWipeGUIToken(string tokenName, JToken token)
        {
            BCWipeJsonDalObject parsedToken = null;

            // Each case deserializes into one concrete model type; a name with no case reaches the
            // default and throws NotSupportedException instead of returning an empty array.
            switch (tokenName)
            {
                case "computerState":
                    parsedToken = token.ToObject<ComputerState>();
                    break;
                case "user":
                    parsedToken = token.ToObject<User>();
                    break;
                case "volume":
                    parsedToken = token.ToObject<Volume>();
                    break;
                case "event":
                    // Event.Event and Task.Task are qualified because Event and Task also name
                    // imported namespaces of this project.
                    parsedToken = token.ToObject<Event.Event>();
                    break;
                case "systemEvent":
                    parsedToken = token.ToObject<SystemEvent>();
                    break;
                case "wipingSchemeEvent":
                    parsedToken = token.ToObject<WipingSchemeEvent>();
                    break;
                case "taskStatus":
                    parsedToken = token.ToObject<TaskState>();
                    break;
                case "taskSetStatus":
                    parsedToken = token.ToObject<TaskSetState>();
                    break;
                case "subelement":
                    parsedToken = token.ToObject<TaskSubElement>();
                    break;
                case "task":
                    parsedToken = token.ToObject<Task.Task>();
                    break;
                case "progress":
                    // Progress arrives as a JSON array, so it is read as Progress[], each element
                    // is detached from any parent, and the array is returned directly without the
                    // single-object path below.
                    var elems = token.ToObject<Progress[]>();
                    foreach(var p in elems)
                    {
                        p.SetParent(null);
                    }
                    return elems;
                case "nextExecutionTime":
                    parsedToken = token.ToObject<NextExecutionTime>();
                    break;
                case "appSettingsValues":
                    parsedToken = token.ToObject<AppSettings>();
                    break;
                default:
                    throw new NotSupportedException("Object token \"" + tokenName + "\" is not supported");
            }

            // Every single-object case ends here: the object becomes a root with no parent and is
            // wrapped in a one-element array to fit the return type.
            parsedToken.SetParent(null);
            return new[] { parsedToken };
        }
    }
}
