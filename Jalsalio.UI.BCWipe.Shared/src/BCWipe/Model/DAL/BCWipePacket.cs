/*
 * Turns named JSON tokens from a message into typed BCWipe data objects. ParseToken, the override
 * of the base Packet hook, forwards to ParseBCWipeToken, which picks a target type from the token
 * name, deserializes the token with Newtonsoft's ToObject and returns the result as an array.
 * PacketNames hands the base class the list of recognised names.
 */
using System;
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Jalsalio.UI.Utils;
using Newtonsoft.Json.Linq;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL
{
    public class BCWipePacket : Packet
    {
        /// <summary>
        /// Packet names that may appear in a message; ParseBCWipeToken supports only some of them
        /// and throws on the rest.
        /// </summary>
        private static readonly string[] _packetNames =
        {
            "computerState",
            "user",
            "volume",
            "taskset",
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
            "appSettingsValues",
            "notificationType"
        };
        /// <summary>
        /// Every instance returns the same static array, so changing its contents changes the list
        /// for all packets.
        /// </summary>
        public override string[] PacketNames => _packetNames;

        public BCWipePacket(BCWipeFamilyJsonDalObject obj) : base(obj)
        {
        }

        public BCWipePacket(string rawData) : base(rawData)
        {
        }

        /// <summary>
        /// Each parsed object is detached with SetParent(null) so it is a root and not attached to
        /// any existing tree.
        /// </summary>
        private BCWipeFamilyJsonDalObject[] ParseBCWipeToken(string tokenName, JToken token)
        {
            BCWipeFamilyJsonDalObject result = null;
            // String switch matching is ordinal and case-sensitive, so "ComputerState" or "User"
            // would fall through to the default branch and throw.
            switch (tokenName)
            {
                case "computerState":
                    result = token.ToObject<ComputerState>();
                    break;
                case "user":
                    result = token.ToObject<User>();
                    break;
                case "volume":
                    result = token.ToObject<Volume>();
                    break;
                case "event":
                    result = token.ToObject<Events.Event>();
                    break;
                case "systemEvent":
                    result = token.ToObject<Events.SystemEvent>();
                    break;
                case "wipingSchemeEvent":
                    result = token.ToObject<Events.WipingSchemeEvent>();
                    break;
                case "taskStatus":
                    result = token.ToObject<Tasks.TaskState>();
                    break;
                case "taskSetStatus":
                    result = token.ToObject<Tasks.TaskSetState>();
                    break;
                case "subelement":
                    result = token.ToObject<Tasks.TaskSubElement>();
                    break;
                case "task":
                    result = token.ToObject<Tasks.Task>();
                    break;
                // Progress arrives as an array, so each element is detached and the whole array is
                // returned.
                case "progress":
                    var progresses = token.ToObject<Progress[]>();
                    // This is a second reference to the same array, not a copy, so SetParent in
                    // the loop acts on the objects that are returned.
                    var progressesRef = progresses;
                    for (int i = 0; i < progressesRef.Length; i++)
                        progressesRef[i].SetParent(null);
                    // Returns early, so the single-object detaching and wrapping below is skipped
                    // for this case.
                    return progresses;
                case "nextExecutionTime":
                    result = token.ToObject<NextExecutionTime>();
                    break;
                case "appSettingsValues":
                    result = token.ToObject<AppSettings>();
                    break;
                case "notificationType":
                    result = token.ToObject<Notifications.NotificationType>();
                    break;
                default:
                    // Listed names such as "taskset", "element", "files" or "policy" also end up
                    // here.
                    throw new NotSupportedException("Object token \"" + tokenName + "\" is not supported");
            }
            // This one call detaches the object for every single-object case above, since each of
            // them reaches here with result assigned.
            result.SetParent(null);
            // A one-element array gives callers the same shape as the progress case; for example,
            // a "user" token yields an array holding one User.
            return new BCWipeFamilyJsonDalObject[] {result};
        }

        protected override JsonDalObject[] ParseToken(string tokenName, JToken token)
        {
            // The array is returned as JsonDalObject[] through array covariance, so its runtime
            // element type stays the derived one; for progress it is Progress[], and storing
            // another object type into it would throw ArrayTypeMismatchException.
            return ParseBCWipeToken(tokenName, token);
        }
    }
}
