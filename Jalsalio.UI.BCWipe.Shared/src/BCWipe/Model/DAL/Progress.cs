/*
 * Maps the "progress" JSON entity: percent, details, tasks and time left, with ids for the
 * session, event, task set and user. Time left travels as a nullable millisecond count and is
 * exposed as a TimeSpan. The Update methods copy the scalar values directly and clone each task.
 */
using System;
using System.Collections.Generic;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Interfaces;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Jalsalio.UI.Windows;
using Jalsalio.UI.Windows.Diagnostics;
using Microsoft.Toolkit.Uwp.Notifications;
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL
{
	[JsonObject]
	public class Progress : BCWipeFamilyJsonDalObject<Progress>, IEvent
	{
		public const double InternalPercent = -1;

		[JsonProperty(PropertyName = "sessionId")]
		public string SessionId { get; set; } = string.Empty;

		[JsonProperty(PropertyName = "eventId")]
		public long EventId { get; set; } = -1;

		/// <summary>
		/// Defaults to whatever UserIdentities.GetCurrentUserSID returns at construction; a value
		/// in the JSON replaces it.
		/// </summary>
		[JsonProperty(PropertyName = "userId")]
		public string UserId { get; set; } = UserIdentities.GetCurrentUserSID();

		[JsonProperty(PropertyName = "tasks")]
		public IList<Task> Tasks { get; set; } = new List<Task>();

		[JsonProperty(PropertyName = "timeLeft")]
		[Obsolete("A low level JSON serialization code, should not be called directly")]
		public double? JsonTimeLeft { get; set; }

		[JsonProperty(PropertyName = "taskSetId")]
		public long TaskSetId { get; set; }

		[JsonProperty(PropertyName = "percent")]
		public double Percent { get; set; }

		[JsonProperty(PropertyName = "details")]
		public string Details { get; set; }

		[JsonIgnore]
		public TimeSpan TimeLeft
		{

			get
			{
				TimeSpan res = new TimeSpan();
				
				// A null JsonTimeLeft makes .Value throw; the exception is logged and a zero
				// TimeSpan is returned.
				try
				{
					res = TimeSpan.FromMilliseconds(JsonTimeLeft.Value);
				}
				catch (Exception e)
				{
					DebugLogger.Instance.Log(e);
				}

				return res;
			}

			// Truncates to whole milliseconds: 1500.7 ms is stored as 1500.
			set { JsonTimeLeft = (long)value.TotalMilliseconds; }
		}
		
		[JsonIgnore]
		public override string JsonEntityName => "progress";

		public override void UpdateReferencePublicPropertiesFrom(Progress anotherObj)
		{
			// Cloning each task means this object never shares Task instances with anotherObj.
			Tasks.Clear();

			foreach (Task task in anotherObj.Tasks)
			{   Tasks.Add(task.Clone());
			}
		}

		public override void UpdateValuePublicPropertiesFrom(Progress anotherObj)
		{
			EventId 	= anotherObj.EventId;
			Percent		= anotherObj.Percent;
			Details		= anotherObj.Details;
			SessionId	= anotherObj.SessionId;
			TaskSetId	= anotherObj.TaskSetId;
			UserId		= anotherObj.UserId;
			// Copied raw, so a null time left stays null instead of becoming zero.
			JsonTimeLeft	= anotherObj.JsonTimeLeft;
		}

		public override void UpdateMetaPublicPropertiesFrom(Progress anotherObj)
		{
		}

		public Progress()
		{   
		}
	}
}
