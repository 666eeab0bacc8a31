using System;
using Newtonsoft.Json.Linq;
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Newtonsoft.Json;
using System.Linq;
using Jalsalio.UI.Utils;

namespace Jalsalio.UI.Shared.BCWipe.Model.DAL
{
    /// <summary> Wrapper for BCWipeDalJsonObject sending to PipeConnector.WriteMessage only as a JSON string using ToString() method and Packet implicit operator </summary>
    public abstract class Packet
    {
        #region Logic
        public abstract string[] PacketNames { get; }

        /// <summary>
        /// Called with the first property name found in PacketNames, and returns the objects parsed
        /// from that property's value.
        /// </summary>
        protected abstract JsonDalObject[] ParseToken(string tokenName, JToken token);

        private const string AssignedDateName = "assignedDate";

        [JsonProperty(PropertyName = AssignedDateName)]
        public long JsonAssignedDate { get; set; }

        [JsonIgnore]
        public DateTime AssignedTime
        {
            get
            {
                return DateTimeUtils.UnixTimeMsToLocalDateTime(JsonAssignedDate);
            }
            set
            {
                JsonAssignedDate = DateTimeUtils.LocalDateTimeToUnixTimeMs(value);
            }
        }

        [JsonIgnore]
        public JsonDalObject[] Objects { get; set; } // We don't have a specific serialized model concrete type name (JObject simple cast caused a json format that could not be parsed), so we don't get it - get our way :)
        [JsonIgnore]
        public JsonDalObject Object
        {
            get
            {
                if (Objects == null || Objects.Length < 1)
                {
                    return null;
                }
                else if (Objects.Length == 1)
                {
                    return Objects[0];
                }

                throw new InvalidOperationException("Packet contains more than one object:" + "\n\n[" + Objects[0].ToString() + ", ...]");
            }
        }
        #endregion
        
        public Packet()
        {
            AssignedTime = DateTime.Now;
        }

        public Packet(JsonDalObject obj)
        {
            // Sets the same value the AssignedTime setter would produce for the current local
            // time.
            JsonAssignedDate = DateTimeUtils.LocalDateTimeToUnixTimeMs(DateTime.Now);
            Objects = new JsonDalObject[1];
            Objects[0] = obj;
        }

        /// <summary> Constructs a Packet wrapper object from a JSON string </summary>
        /// <exception cref="JsonSerializationException">Throws a JsonSerializationException if the string is not valid JSON or does not have a valid assigned packet token</exception>
        public Packet(string rawData)
        {
            JObject obj = null;

            try
            {
                obj = JObject.Parse(rawData);
            }
            catch (JsonReaderException ex)
            {
                throw new JsonSerializationException("Packet: \"" + rawData + "\" does not contain a valid JSON", ex);
            }

            string nodeName = null;
            // Casts each child to JProperty, which always holds for the children of a JObject. The
            // first property whose name is in PacketNames is used, and the others are ignored.
            foreach (JToken token in obj.Children())
            {
                if (PacketNames.Contains(((JProperty)token).Name))
                {
                    nodeName = ((JProperty)token).Name;
                    break;
                }
            }

            if (nodeName == null)
            {
                throw new JsonSerializationException("Packet received: \"" + rawData + "\" does not contain a valid model DAL object token");
            }

            Objects = ParseToken(nodeName, obj[nodeName]);
        }

        /// <summary>
        /// Writes {"assignedDate":..., &lt;entity name&gt;: {...}}. Object throws when there are
        /// several objects and returns null when there are none, so serialization only works for
        /// single-object packets.
        /// </summary>
        public override string ToString()
        {
            JObject str = new JObject();
            str.Add(new JProperty(AssignedDateName, JsonAssignedDate));
            str.Add(new JProperty(Object.JsonEntityName, (JObject)Object));
            return str.ToString(Formatting.None);
        }

        public static implicit operator string (Packet packet)
        {
            return packet.ToString();
        }
    }
}
