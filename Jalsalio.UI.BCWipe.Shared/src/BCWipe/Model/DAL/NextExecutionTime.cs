/*
 * Maps the "nextExecutionTime" JSON entity: either a schedule or a task id, which the two setters
 * keep exclusive, plus notification, trigger and element ids. SetParent hands this object down to
 * its schedule as that schedule's parent. The reference copy clones the schedule and reattaches it
 * the same way.
 */
using System;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Notifications;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Schedule;
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Jalsalio.UI.Windows;
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL
{
	public class NextExecutionTime
		: BCWipeFamilyJsonDalObject<NextExecutionTime>
	{
		[JsonProperty(PropertyName = "notificationId")]
		[Obsolete("A low level JSON serialization code, should not be called directly")]
		public string JsonNotificationId { get; set; }

		[JsonProperty(PropertyName = "triggerId")]
		[Obsolete("A low level JSON serialization code, should not be called directly")]
		public string JsonTriggerId { get; set; }

		[JsonProperty(PropertyName = "elementId")]
		public string ElementId { get; set; }

		[JsonProperty(PropertyName = "schedule")]
		public Schedule.Schedule Schedule
		{
			get => _schedule;
			set
			{
				// Assigning any schedule, even null, drops the task id.
				_taskId = null;
				_schedule = value;
			}
		}
		private Schedule.Schedule _schedule;

		[JsonProperty(PropertyName = "taskId")]
		public long? TaskId
		{
			get => _taskId;
			set
			{
				// Only a non-null id clears the schedule; setting null leaves the schedule as it
				// is.
				if (value.HasValue)
					Schedule = null;
				_taskId = value;
			}
		}
		private long? _taskId;

		/// <summary>
		/// Copies the three ids out; SetNotificationTriggerInfo below copies them back in.
		/// </summary>
		public NotificationTriggerInfo GetNotificationTriggerInfo()
		{
			return new NotificationTriggerInfo()
			{
				JsonNotificationId = this.JsonNotificationId,
				JsonTriggerId = this.JsonTriggerId,
				ElementId = this.ElementId
			};
		}

		public void SetNotificationTriggerInfo(NotificationTriggerInfo notificationTriggerInfo)
		{
			JsonNotificationId = notificationTriggerInfo.JsonNotificationId;
			JsonTriggerId = notificationTriggerInfo.JsonTriggerId;
			ElementId = notificationTriggerInfo.ElementId;
		}
		public NextExecutionTime()
			: base()
		{ }

		[JsonIgnore]
		public override string JsonEntityName => "nextExecutionTime";
		
		public override void UpdateReferencePublicPropertiesFrom(NextExecutionTime anotherObj)
		{
			// The Schedule setter clears _taskId, so the task id is restored after it through the
			// field. Through the TaskId setter, a non-null id would drop the schedule that was
			// just cloned.
			Schedule = anotherObj.Schedule?.Clone();
			_taskId = anotherObj.TaskId;
			// Re-parents the cloned schedule to this object while keeping this object's current
			// parent.
			SetParent(Parent);
		}

		public override void UpdateValuePublicPropertiesFrom(NextExecutionTime anotherObj)
		{
			JsonNotificationId       = anotherObj.JsonNotificationId;
			JsonTriggerId            = anotherObj.JsonTriggerId;
			ElementId                = anotherObj.ElementId;
		}

		public override void UpdateMetaPublicPropertiesFrom(NextExecutionTime anotherObj)
		{
		}

		public override void SetParent(JsonDalObject obj)
		{
			base.SetParent(obj);
			Schedule?.SetParent(this);
		}
	}
}
