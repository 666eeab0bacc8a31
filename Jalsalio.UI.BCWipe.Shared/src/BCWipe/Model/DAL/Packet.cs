/*
 * Wraps model objects in a JSON envelope that carries an assigned time in Unix milliseconds. The
 * string constructor parses incoming text: it finds the entity's property name among the
 * subclass's PacketNames and hands that property's value to the subclass's ParseToken. ToString
 * produces outgoing text, writing the assigned date and the single object under its
 * JsonEntityName.
 */
using System;
using System.Linq;
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL
{

	public abstract class Packet
	{
		const string JsonPropertyNameAssignedDate		= "assignedDate";
		public abstract string[] PacketNames { get; }
		[JsonProperty(PropertyName = JsonPropertyNameAssignedDate)]
		public long JsonAssignedDate { get; set; }
		[JsonIgnore]
		public DateTime AssignedTime
		{
			// Converts between local time and the Unix milliseconds kept in JsonAssignedDate.
			get => DateTimeUtils.UnixTimeMsToLocalDateTime(JsonAssignedDate);
			set => JsonAssignedDate = DateTimeUtils.LocalDateTimeToUnixTimeMs(value);
		}
		[JsonIgnore]
		public JsonDalObject[] Objects { get; set; }
		[JsonIgnore]
		public JsonDalObject Object 
		{
			get 
			{ 
				// Returns null when there are no objects and the lone object when there is one,
				// and throws for more. Callers that handle a single object, such as ToString,
				// therefore cannot silently drop objects.
				if(Objects == null || Objects.Length < 1)
				{
					return null;
				}
				else if(Objects.Length == 1)
				{
					return Objects[0];
				}
				
				// else
				throw new InvalidOperationException("Packet contains more than one object:\n\n[" + Objects[0].ToString() + ", ...]");				
			}
			
			}

		public Packet()
        {
			AssignedTime = DateTime.Now;        
		}

		public Packet(JsonDalObject obj)
		{
			JsonAssignedDate 	= DateTimeUtils.LocalDateTimeToUnixTimeMs(DateTime.Now);

			Objects = new JsonDalObject[1];
			Objects[0] = obj;
		}

		public Packet(string rawData)
		{
			JObject jsonObject = null;

			try
			{   jsonObject      = JObject.Parse(rawData);
			}
			catch(JsonReaderException jre)
			{
				throw new JsonSerializationException($"Packet: \"{rawData}\" does not contain a valid JSON", jre);
			}

			string token = null;
			// Only the first top-level property whose name is in PacketNames is used. For example,
			// with PacketNames {"progress"}, the text {"assignedDate":1,"progress":{}} yields the
			// token "progress". PacketNames and ParseToken run inside this base constructor,
			// before any subclass constructor body.
			foreach (var child in jsonObject.Children())
			{
				if (PacketNames.Contains(((JProperty)child).Name))
				{
					token = ((JProperty)child).Name;
					break;
				}
			}

			if (token == null)
			{
				throw new JsonSerializationException($"Packet received: \"{rawData}\" does not contain a valid model DAL object token");
			}

			try
			{
				Objects = ParseToken(token, jsonObject[token]);
			}
			catch (JsonSerializationException jse)
			{
				string baseMsg = $"JSON object '{token}' could not be deserialized as a valid JSON complied to application object model.";
				string applicationLogMsg = string.Empty;
				// Appends the inner exception's message and keeps the original path, line and
				// position.
				if(jse.InnerException != null)
				{
					applicationLogMsg = jse.InnerException.Message;
					baseMsg += " " + applicationLogMsg;
				}
				

				throw new JsonSerializationException(baseMsg, jse.Path, jse.LineNumber, jse.LinePosition, 
					jse.InnerException); 
			}
		}

		public override string ToString()
		{
			JObject res = new JObject();
			res.Add(new JProperty(JsonPropertyNameAssignedDate, 	JsonAssignedDate));		
			res.Add(new JProperty(Object.JsonEntityName, 			(JObject)Object));
			return res.ToString(Formatting.None);
		}

		public static implicit operator string(Packet packet)
		{
			return packet.ToString();
		}

		protected abstract JsonDalObject[] ParseToken(string tokenName, JToken token);
    }

}
