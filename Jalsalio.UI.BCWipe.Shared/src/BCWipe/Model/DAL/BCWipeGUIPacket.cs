/*
 * Turns raw or object-built packet data into typed BCWipe DAL objects. The overridden ParseToken
 * hands each token name and JSON value to ParseBCWipeGUIToken. That method picks the target type
 * by name, deserializes the token with Newtonsoft's ToObject, clears the new objects' parent links
 * and returns them as an array. BCWipeJsonDalObject is the shared base of those objects and
 * narrows the inherited Parent to its own type.
 */
using Jalsalio.UI.MVVM.Model.DAL;
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Event;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Task;
using Newtonsoft.Json.Linq;
using System;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL
{
    public class BCWipeGUIPacket : Packet
    {
        /// <summary>
        /// Token names this packet type reports through PacketNames.
        /// </summary>
        private static readonly string[] _packetNames = new string[] { "computerState", "user", "volume", "taskset", "task", "element", "subelement", "files", "event", "systemEvent", "policy", "wipingSchemeEvent", "taskStatus", "taskSetStatus", "progress", "nextExecutionTime", "appSettingsValues" };

        public override string[] PacketNames
        {
            get
            {
                return _packetNames;
            }
        }

        public BCWipeGUIPacket( BCWipeJsonDalObject obj )
            : base( obj )
        {
        }

        public BCWipeGUIPacket( string rawData )
            : base( rawData )
        {
        }

        /// <summary>
        /// Returns an array because one token can yield several objects, as the "progress" token
        /// does.
        /// </summary>
        protected override JsonDalObject[] ParseToken( string tokenName, JToken token )
        {
            var list = ParseBCWipeGUIToken( tokenName, token );

            return list;
        }

        /// <summary>
        /// Single-object tokens fall through to the shared step after the switch, which detaches
        /// the object and wraps it in a one-element array.
        /// </summary>
        private BCWipeJsonDalObject[] ParseBCWipeGUIToken( string tokenName, JToken token )
        {
            BCWipeJsonDalObject obj = null;

            switch( tokenName )
            {
                case "computerState":
                    {
                        obj = token.ToObject<ComputerState>();
                    }
                    break;

                case "user":
                    {
                        obj = token.ToObject<User>();
                    }
                    break;

                case "volume":
                    {
                        obj = token.ToObject<Volume>();
                    }
                    break;

                case "event":
                    {
                        obj = token.ToObject<Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Event.Event>();
                    }
                    break;

                case "systemEvent":
                    {
                        obj = token.ToObject<SystemEvent>();
                    }
                    break;

                case "wipingSchemeEvent":
                    {
                        obj = token.ToObject<WipingSchemeEvent>();
                    }
                    break;

                case "taskStatus":
                    {
                        obj = token.ToObject<Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Task.TaskState>();

                    }
                    break;

                case "taskSetStatus":
                    {
                        obj = token.ToObject<Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Task.TaskSetState>();
                    }
                    break;

                case "subelement":
                    {
                        obj = token.ToObject<Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Task.TaskSubElement>();
                    }
                    break;

                case "task":
                    {
                        obj = token.ToObject<Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Task.Task>();
                    }
                    break;

                // The "progress" token holds a JSON array, so every element is detached here and
                // the array is returned at once, skipping the single-object step below.
                case "progress":
                    {
                        Progress[] progresses = token.ToObject<Progress[]>();

                        foreach( var progress in progresses )
                        {
                            progress.SetParent( null );
                        }

                        return progresses;
                    }

                case "nextExecutionTime":
                    {
                        obj = token.ToObject<NextExecutionTime>();
                    }
                    break;

                case "appSettingsValues":
                    {
                        obj = token.ToObject<AppSettings>();
                    }
                    break;

                // Any name without a case above ends here, so an unmatched token fails the whole
                // parse instead of being skipped.
                default:
                    throw new NotSupportedException( "Object token \"" + tokenName + "\" is not supported" );
            }

            // Parsed top-level objects start with no parent; because SetParent is virtual, a
            // subclass can do more work when it is called.
            obj.SetParent( null );

            return new BCWipeJsonDalObject[] { obj };
        }
    }

    /// <summary>
    /// Base for BCWipe DAL objects; it keeps a parent link typed as a BCWipe object rather than the
    /// general JsonDalObject.
    /// </summary>
    public abstract class BCWipeJsonDalObject : JsonDalObject
    {
        /// <summary>
        /// JsonIgnore keeps the parent back-reference out of JSON reading and writing.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public new BCWipeJsonDalObject Parent
        {
            get
            {
                // The cast expects the stored parent to be null or a BCWipeJsonDalObject; any
                // other JsonDalObject raises InvalidCastException here.
                return ( BCWipeJsonDalObject ) base.Parent;
            }

            // The private setter means that outside this class the parent can only be changed
            // through SetParent.
            private set
            {
                base.Parent = value;
            }
        }

        public virtual void SetParent( BCWipeJsonDalObject obj )
        {
            Parent = obj;
        }
    }
}
