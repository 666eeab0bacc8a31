using GalaSoft.MvvmLight;
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Newtonsoft.Json;
using System;
using Jalsalio.UI.Utils;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Utils;
using Jalsalio.UI.Windows.Diagnostics;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Notifications
{
	#region Objects
	/// <summary>
	/// Represents a notification event log entry record.
	/// </summary>
	/// <remarks>
	/// <see cref="BCWipeFamilyJsonDalObject{T}"/> information: Properties are synchronizes with a JSON Notification object
	/// (Use UpdateValuePublicPropertiesFrom). Reference properties are empty as Notification object
	/// is atomic.
	/// </remarks>
	public class Notification : BCWipeFamilyJsonDalObject<Notification>
    {
		#region Private Data
		/// <summary>
		/// Fixed bits of the notification task set Id
		/// </summary>
		private const Int64 NotificationTaskSetIdFlag = 40960000;

		/// <summary>
		/// Mask of the notification task set id
		/// </summary>
		private const Int64 NotificationTaskSetIdMask = 268369920;
		#endregion

		#region Notification Json strings

		// Notification trigger state

		private const String JsonStateTriggerOn = "triggerOn";
		/// <summary>
		/// These state strings are persisted in "state". The three finished variants all serialize
		/// to "taskFinished", and "taskFinished_triggerOn" and "taskFinished_cancelled" are only
		/// recognized when read.
		/// </summary>
		private const String JsonStateTriggerOff = "triggerOff";
		private const String JsonStateWipe = "wipe";
		private const String JsonStateTaskStarted = "taskStarted";
		private const String JsonStateTaskFinished = "taskFinished";
		private const String JsonStateTaskFinishedTriggerOn = "taskFinished_triggerOn";
		private const String JsonStateTaskFinishedCancelled = "taskFinished_cancelled";
		/// <summary>
		/// No State value maps to or from "delete". Reading it gives Undefined.
		/// </summary>
		private const String JsonStateDelete = "delete";

		// Notification Action

		private const String JsonActionNotifyMe = "notifyMe";
		private const String JsonActionWipeAutomatically = "wipeAutomatically";
		private const String JsonActionWipeAutomaticallyAndNotifyMe = "wipeAutomaticallyAndNotifyMe";
		/// <summary>
		/// This string is not used by ActionType. WipeFreeSpaceAtLogoff serializes as
		/// "wipeFreeSpaceAtLogoff" instead.
		/// </summary>
		private const String JsonActionWipeAtLogoffShutdown = "wipeAtLogoffShutdown";

		/// <summary>
		/// This must match the NotificationType action strings, because records and task types
		/// share the "actionType" vocabulary.
		/// </summary>
		private const String JsonActionWipeFreeSpaceAtLogoff = "wipeFreeSpaceAtLogoff";
		private const String JsonActionRevert = "revert";
		private const String JsonActionRevertAndNotifyMe = "revertAndNotifyMe";
		#endregion

		#region Special task IDs
		/// <summary>
		/// A constant which marks a corruption
		/// </summary>
		public const Int64 TaskIdCorruptedNotification = -101;
		#endregion

		#region Json node/element names
		/// <summary>
		/// An ElementId prefix for disk*\ where first * is the number of disk in the system (Otherwise can be any element ID)
		/// </summary>
		public const String PrefixElementIdDisk = "disk";
		#endregion

		#region Other constants
		/// <summary>
		/// Invalid physical drive number code, returned by DiskNumber
		/// </summary>
		public const Int32 DiskNumberInvalid = -1;
		#endregion

		#region JSON - notification id custom names
		/// <summary>
		/// A JSON id 'juncFiles' used for <see cref="NotificationTypeId.JunkFiles"/> notification
		/// </summary>
		public const String JsonNotificationIdJunkFiles = "juncFiles";

		/// <summary>
		/// A JSON id 'browserHistory' used for <see cref="NotificationTypeId.BrowserHistory"/> notification
		/// </summary>
		public const String JsonNotificationIdBrowserHistory = "browserHistory";

		/// <summary>
		/// A JSON id 'dirtyFreeSpace' used for <see cref="NotificationTypeId.DirtyFreeSpace"/>  notification
		/// </summary>
		public const String JsonNotificationIdFreeSpace = "dirtyFreeSpace";

		/// <summary>
		/// A JSON id 'privacyGuard' used for <see cref="NotificationTypeId.PrivacyGuard"/>  notification.
		/// </summary>
		public const String JsonNotificationIdPrivacyGuard = "privacyGuard";

		/// <summary>
		/// A JSON id 'volumesOnSSD' used for <see cref="NotificationTypeId.VolumesOnSsd"/>  notification
		/// </summary>
		public const String JsonNotificationIdVolumesOnSsd = "volumesOnSSD";
		#endregion

		#region JSON - trigger id names
		// JSON trigger id

		/// <summary>
		/// A JSON id 'sizeExceeds' used for <see cref="NotificationTriggerType.SizeExceeds"/> trigger setting.
		/// </summary>
		public const String JsonTriggerIdSizeExceeds = "sizeExceeds";

		/// <summary>
		/// A JSON id 'sysDriveFreeSpaceSizeLessThen' used for <see cref="NotificationTriggerType.FreeSpaceSizeLessThan"/> trigger setting.
		/// </summary>
		public const String JsonTriggerIdSysDriveFreeSpaceSizeLessThen = "sysDriveFreeSpaceSizeLessThen";

		/// <summary>
		/// A JSON id 'stopProcessMonitor' used for <see cref="NotificationTriggerType.StopProcessMonitor"/> trigger setting.
		/// </summary>
		public const String JsonTriggerIdStopProcessMonitor = "stopProcessMonitor";

		/// <summary>
		/// A JSON id 'stateIsChanged' used for <see cref="NotificationTriggerType.StateIsChanged"/> trigger setting.
		/// </summary>
		public const String JsonTriggerIdStateIsChanged = "stateIsChanged";

		/// <summary>
		/// A JSON id 'wipedDataSizeExceeds' used for <see cref="NotificationTriggerType.WipedDataSizeExceeds"/> trigger setting.
		/// </summary>
		public const String JsonTriggerIdWipedDataSizeExceeds = "wipedDataSizeExceeds";

		/// <summary>
		/// A JSON id 'startTaskBySchedule' used for <see cref="NotificationTriggerType.StartTaskBySchedule"/> trigger setting.
		/// </summary>
		public const String JsonTriggerIdStartTaskBySchedule = "startTaskBySchedule";
		#endregion

		#region Json Properties
		/// <summary>
		/// Notification identifier enum encoded as a string
		/// Valid values are: dirtyFreeSpace, browserHistory, juncFiles, privacyGuard or volumesOnSSD
		/// Use <see cref="TypeId"/> instead.
		/// </summary>
		[JsonProperty(PropertyName = "notificationId")]
		[Obsolete("A low level JSON serialization code, should not be called directly")]
		public String JsonNotificationId { get; set; }

		/// <summary>
		/// Action type encoded as a string
		/// Valid values are: notifyMe, wipeAutomatically, etc
		/// Use <see cref="ActionType"/> instead.
		/// </summary>
		[JsonProperty(PropertyName = "actionType")]
		[Obsolete("A low level JSON serialization code, should not be called directly")]
		public String JsonActionType { get; set; }

		/// <summary>
		/// UNIX timestamp of a notification
		/// Use <see cref="Date"/> instead
		/// </summary>
		[JsonProperty(PropertyName = "date")]
		[Obsolete("A low level JSON serialization code, should not be called directly")]
		public Int64? JsonDate { get; set; }

		/// <summary>
		/// Current state of the notification.
		/// Use <see cref="State"/> instead.
		/// </summary>
		[JsonProperty(PropertyName = "state")]
		[Obsolete("A low level JSON serialization code, should not be called directly")]
		public string JsonState { get; set; }

		/// <summary>
		/// Notification trigger type: sizeExceeds, stopProcessMonitor, etc
		/// Use <see cref="TriggerId"/> instead.
		/// </summary>
		[JsonProperty(PropertyName = "triggerId")]
		[Obsolete("A low level JSON serialization code, should not be called directly")]
		public String JsonTriggerId { get; set; }
		#endregion

		#region Interface

		/// <summary>
		/// Numeric part of the notification Unix timestamp: milliseconds from 1 January 1970 to now, local time).
		/// </summary>
		[JsonIgnore]
		public Int64 Id { get { return JsonDate.Value; } }

		/// <summary>
		/// Name of the <see cref="Id"/> property
		/// </summary>
		[JsonIgnore]
		[Obsolete("A low level JSON serialization code, should not be called directly")]
		public String IdPropertyName { get; } = "Id";

		/// <summary>
		/// Resource identifier hint, used to differentiate between exact element/path which triggers the notification.
		/// It is set when trigger is set and/or action is called.
		/// Use property of an appropriate <see cref="TypeId"/> (e.g. <see cref="VolumeMountPoint"/>
		/// </summary>
		[JsonProperty(PropertyName = "elementId")]
		public String ElementId { get; set; }

		/// <summary>
		/// A wrapper around <see cref="ElementId"/>
		/// Physical disk number. 
		/// </summary>
		/// <exception cref="InvalidOperationException">TypeId is other than <see cref="NotificationTypeId.VolumesOnSsd"/></exception>
		[JsonIgnore]
		public Int32 DiskNumber
		{
			// ElementId is expected as the prefix followed by a number, for example "disk3", which
			// gives 3. The first four characters are skipped without checking that they read
			// "disk".
			get
			{
				// This throws for any TypeId other than VolumesOnSsd, including Undefined, so
				// callers must check TypeId first.
				if (TypeId != NotificationTypeId.VolumesOnSsd) { throw new InvalidOperationException(String.Format("Notification type {0} is not physical drive-related", TypeId)); }
				// A null ElementId throws NullReferenceException, and one shorter than the prefix
				// throws ArgumentOutOfRangeException. Neither case returns DiskNumberInvalid.
				String txtDiskNumber = ElementId.Substring(PrefixElementIdDisk.Length);
				Int32 res = DiskNumberInvalid;
				// Non-numeric text such as "diskX" or an empty remainder yields DiskNumberInvalid
				// (-1).
				if (!Int32.TryParse(txtDiskNumber, out res)) { res = DiskNumberInvalid; }
				return res;
			}
		}

		/// <summary>
		/// Date and time of the notification.
		/// Wrapper around <see cref="JsonDate"/>
		/// </summary>
		[JsonIgnore]
		public DateTime Date
		{
			get
			{
				// A record without a date reads as DateTime.MinValue, so it sorts before all dated
				// records and IsPreviousOf treats it as the oldest.
				if (!JsonDate.HasValue) { return DateTime.MinValue; }
				return DateTimeUtils.UnixTimeMsToLocalDateTime(JsonDate.Value);
			}
			set
			{
				// The value is stored as Unix milliseconds, so any sub-millisecond precision in
				// value is lost on the round trip.
				JsonDate = DateTimeUtils.LocalDateTimeToUnixTimeMs(value);
			}
		}

		/// <summary>
		/// Wrapper around <see cref="JsonState"/>
		/// </summary>
		[JsonIgnore]
		public NotificationState State
		{
			get
			{
				// This mapping can return TaskFinishedTriggerOn and TaskFinishedCancelled from
				// their own strings, but the setter never writes those strings.
				switch (JsonState)
				{
					case JsonStateTriggerOn: return NotificationState.TriggerOn;
					case JsonStateTaskStarted: return NotificationState.TaskStarted;
					case JsonStateWipe: return NotificationState.Wipe;
					case JsonStateTaskFinished: return NotificationState.TaskFinished;
					case JsonStateTaskFinishedTriggerOn: return NotificationState.TaskFinishedTriggerOn;
					case JsonStateTaskFinishedCancelled: return NotificationState.TaskFinishedCancelled;
					case JsonStateTriggerOff: return NotificationState.TriggerOff;
					default: return NotificationState.Undefined;
				}
			}
			set
			{
				switch (value)
				{
					case NotificationState.TaskStarted: JsonState = JsonStateTaskStarted; break;
					// The three finished variants are told apart only by IsSucceeded and
					// IsCommandEnabled. All of them write "taskFinished", so reading State back
					// always yields TaskFinished.
					case NotificationState.TaskFinished:
						IsSucceeded = true;
						IsCommandEnabled = true;
						JsonState = JsonStateTaskFinished;
						break;
					// A finished task whose trigger is still on counts as succeeded, but the GUI
					// command is disabled.
					case NotificationState.TaskFinishedTriggerOn:
						IsSucceeded = true;
						IsCommandEnabled = false;
						JsonState = JsonStateTaskFinished;
						break;
					// A cancelled task keeps the command enabled so the user can run the action
					// again, and it is marked not succeeded.
					case NotificationState.TaskFinishedCancelled:
						IsSucceeded = false;
						IsCommandEnabled = true;
						JsonState = JsonStateTaskFinished;
						break;
					case NotificationState.TriggerOff: JsonState = JsonStateTriggerOff; break;
					case NotificationState.TriggerOn: JsonState = JsonStateTriggerOn; break;
					case NotificationState.Wipe: JsonState = JsonStateWipe; break;
					// Undefined and unmapped values, including Delete, store an empty string,
					// which reads back as Undefined.
					default: JsonState = String.Empty; break;
				}
			}
		}

		/// <summary>
		/// Wrapper around <see cref="JsonNotificationId"/>
		/// </summary>
		[JsonIgnore]
		public NotificationTypeId TypeId
		{
			get
			{
				// The strings match exactly, including the spelling "juncFiles". Changing that
				// constant would make stored junk-file records read as Undefined.
				switch (JsonNotificationId)
				{
					case JsonNotificationIdFreeSpace: return NotificationTypeId.DirtyFreeSpace;
					case JsonNotificationIdBrowserHistory: return NotificationTypeId.BrowserHistory;
					case JsonNotificationIdJunkFiles: return NotificationTypeId.JunkFiles;
					case JsonNotificationIdPrivacyGuard: return NotificationTypeId.PrivacyGuard;
					case JsonNotificationIdVolumesOnSsd: return NotificationTypeId.VolumesOnSsd;
					default: return NotificationTypeId.Undefined;
				}
			}
			// Undefined stores an empty string rather than null, so the "notificationId" property
			// is still written.
			set
			{
				switch (value)
				{
					case NotificationTypeId.DirtyFreeSpace: JsonNotificationId = JsonNotificationIdFreeSpace; break;
					case NotificationTypeId.BrowserHistory: JsonNotificationId = JsonNotificationIdBrowserHistory; break;
					case NotificationTypeId.JunkFiles: JsonNotificationId = JsonNotificationIdJunkFiles; break;
					case NotificationTypeId.PrivacyGuard: JsonNotificationId = JsonNotificationIdPrivacyGuard; break;
					case NotificationTypeId.VolumesOnSsd: JsonNotificationId = JsonNotificationIdVolumesOnSsd; break;
					default: JsonNotificationId = String.Empty; break;
				}
			}
		}

		/// <summary>
		/// Convert <see cref="JsonTriggerId"/> to <see cref="NotificationTriggerType"/>
		/// </summary>
		[JsonIgnore]
		public NotificationTriggerType TriggerId
		{
			get
			{
				switch (JsonTriggerId)
				{
					case JsonTriggerIdSizeExceeds: return NotificationTriggerType.SizeExceeds;
					case JsonTriggerIdStopProcessMonitor: return NotificationTriggerType.StopProcessMonitor;
					case JsonTriggerIdSysDriveFreeSpaceSizeLessThen: return NotificationTriggerType.FreeSpaceSizeLessThan;
					case JsonTriggerIdStateIsChanged: return NotificationTriggerType.StateIsChanged;
					case JsonTriggerIdWipedDataSizeExceeds: return NotificationTriggerType.WipedDataSizeExceeds;
					case JsonTriggerIdStartTaskBySchedule: return NotificationTriggerType.StartTaskBySchedule;
					default: return NotificationTriggerType.Undefined;
				}
			}
			set
			{
				switch (value)
				{
					case NotificationTriggerType.SizeExceeds: JsonTriggerId = JsonTriggerIdSizeExceeds; break;
					case NotificationTriggerType.StopProcessMonitor: JsonTriggerId = JsonTriggerIdStopProcessMonitor; break;
					case NotificationTriggerType.FreeSpaceSizeLessThan: JsonTriggerId = JsonTriggerIdSysDriveFreeSpaceSizeLessThen; break;
					case NotificationTriggerType.StateIsChanged: JsonTriggerId = JsonTriggerIdStateIsChanged; break;
					case NotificationTriggerType.StartTaskBySchedule: JsonTriggerId = JsonTriggerIdStartTaskBySchedule; break;
					case NotificationTriggerType.WipedDataSizeExceeds: JsonTriggerId = JsonTriggerIdWipedDataSizeExceeds; break;
					// Unlike the other wrappers, Undefined stores null here rather than an empty
					// string.
					default: JsonTriggerId = null; break;
				}
			}
		}

		/// <summary>
		/// Wrapper around <see cref="ElementId"/> - represents a browser key for browser-related notifications. <see cref="NotificationSetting.SettingsType"/>
		/// Correlates with <see cref="NotificationSettingBrowserInfo.Id"/>
		/// </summary>
		[JsonIgnore]
		public String BrowserSettingKey
		{
			get
			{
				return ElementId;
			}
		}

		/// <summary>
		/// Wrapper around <see cref="ElementId"/> - represents drive mount point (e.g. "C:\", "D:\". Bracketing backslash must be included)
		/// </summary>
		[JsonIgnore]
		public String VolumeMountPoint
		{
			get
			{
				return ElementId;
			}
		}

		/// <summary>
		/// Indicates a corrupted notification (cribbed or missing log file)
		/// </summary>
		[JsonIgnore]
		public bool IsCorrupted
		{
			// Corruption is signalled only through TaskId. CreateCorruptedInstance is the place
			// that sets this value.
			get { return TaskId == TaskIdCorruptedNotification; }
		}

		/// <summary>
		/// Wrapper around <see cref="JsonActionType"/>
		/// </summary>
		[JsonIgnore]
		public NotificationActionType ActionType
		{
			// WipeAtLogoffShutdown has no case here, so it is stored as an empty string and reads
			// back as Undefined.
			set
			{
				switch (value)
				{
					case NotificationActionType.NotifyMe: JsonActionType = JsonActionNotifyMe; break;
					case NotificationActionType.AutomaticallyWipe: JsonActionType = JsonActionWipeAutomatically; break;
					case NotificationActionType.NotifyMeAndAutomaticallyWipe: JsonActionType = JsonActionWipeAutomaticallyAndNotifyMe; break;
					case NotificationActionType.WipeFreeSpaceAtLogoff: JsonActionType = JsonActionWipeFreeSpaceAtLogoff; break;
					case NotificationActionType.Revert: JsonActionType = JsonActionRevert; break;
					case NotificationActionType.RevertAndNotifyMe: JsonActionType = JsonActionRevertAndNotifyMe; break;
					default: JsonActionType = String.Empty; break;
				}
			}
			get
			{
				switch (JsonActionType)
				{
					case JsonActionNotifyMe: return NotificationActionType.NotifyMe;
					case JsonActionWipeAutomatically: return NotificationActionType.AutomaticallyWipe;
					case JsonActionWipeAutomaticallyAndNotifyMe: return NotificationActionType.NotifyMeAndAutomaticallyWipe;
					case JsonActionWipeFreeSpaceAtLogoff: return NotificationActionType.WipeFreeSpaceAtLogoff;
					case JsonActionRevert: return NotificationActionType.Revert;
					case JsonActionRevertAndNotifyMe: return NotificationActionType.RevertAndNotifyMe;
					default: return NotificationActionType.Undefined;
				}
			}
		}

		/// <summary>
		/// Whether the task operation succeeded.
		/// Is set to null by default.
		/// </summary>
		[JsonProperty(PropertyName = "isSucceeded")]
		public Boolean? IsSucceeded { set; get; }

		/// <summary>
		/// GUI client hint whether user can invoke some action, associated with the notification. 
		/// DO NOT check it to invoke an action! It is up to client to check the current state of the condition.
		/// </summary>
		[JsonProperty(PropertyName = "isCommandEnabled")]
		public Boolean? IsCommandEnabled { set; get; }
		/// <summary>
		/// Full path to log file. Null if missing.
		/// </summary>
		[JsonProperty(PropertyName = "logFilePath")]
		public String LogFilePath { get; set; }


		/// <summary>
		/// Is notification in active state - e.g.: trigger is ON, for TriggerOn state and not cancelled, for taskFinished.
		/// Null means not set.
		/// </summary>
		[JsonProperty(PropertyName = "isActive")]
		public bool? IsActive { get; set; }


		/// <summary>
		/// Backwards track limit
		/// </summary>
		[JsonProperty(PropertyName = "limit")]
		public Double? Limit { get; set; }

		/// <summary>
		/// Gets the entity name used only for JSON serialization.
		/// </summary>
		[JsonIgnore]
		public override String JsonEntityName { get { return "notification"; } }

		/// <summary>
		/// ID of notification sender (taskId property in JSON schema), it must be unique per task for trigger type and action type.
		/// </summary>
		[JsonProperty(PropertyName = "taskId")]
		public Int64? TaskId { get; set; } = 0;
		#endregion

		#region Overrides
		/// <inheritdoc/>
		public override void UpdateReferencePublicPropertiesFrom(Notification anotherObj)
		{
		}

		/// <inheritdoc/>
		public override void UpdateValuePublicPropertiesFrom(Notification anotherObj)
		{
			// Only the identity and state fields are copied. ActionType, ElementId, Limit,
			// LogFilePath, IsActive, IsSucceeded and IsCommandEnabled keep their current values.
			JsonDate = anotherObj.JsonDate;
			JsonState = anotherObj.JsonState;
			JsonNotificationId = anotherObj.JsonNotificationId;
			JsonTriggerId = anotherObj.JsonTriggerId;
			TaskId = anotherObj.TaskId;
		}

		/// <inheritdoc/>
		public override void UpdateMetaPublicPropertiesFrom(Notification anotherObj)
		{
		}
		#endregion

		#region ctor
		/// <summary>
		/// Parameterless constructor for JSON deserialization and object initializers. TaskId
		/// starts at 0 and every nullable property starts at null.
		/// </summary>
		public Notification()
        {
        }

		/// <summary>
		/// Notification contstruction from client-defined values.
		/// </summary>
		/// <param name="notificationInfo"></param>
		public Notification(NotificationInfo notificationInfo)
		{
			// Null enum values from the client become Undefined, which the setters store as empty
			// strings.
			ActionType = notificationInfo.ActionType != null ? (NotificationActionType)notificationInfo.ActionType : NotificationActionType.Undefined;
			ElementId = notificationInfo.ElementId;
			Int64 numId = 0;
			// The client Id is the millisecond timestamp as text. If it is null or not a valid
			// Int64, the date becomes 0, which is the Unix epoch, rather than throwing.
			Int64.TryParse(notificationInfo.Id, out numId);
			JsonDate = numId;
			TypeId = notificationInfo.TypeId != null ? (NotificationTypeId)notificationInfo.TypeId : NotificationTypeId.Undefined;
			TaskId = notificationInfo.TaskId;
			Limit = notificationInfo.Limit;
		}

		/// <summary>
		/// A fluent creator corrupted entry
		/// </summary>
		/// <returns></returns>
		public static Notification CreateCorruptedInstance()
		{
			// Date is set to the creation time so the placeholder orders among real records.
			// TriggerOff is chosen so it never counts as an active trigger.
			return new Notification()
			{
				Date = DateTime.Now,
				TaskId = TaskIdCorruptedNotification,
				State = NotificationState.TriggerOff,
				TypeId = NotificationTypeId.Undefined
			};
		}
		#endregion
		#region Interface

		/// <summary> Returns true, if notification is the previous entry of another. </summary>
		public bool IsPreviousOf(Notification notification)
		{
			// Only the timestamp and TypeId are compared. ElementId and TaskId are ignored, and
			// equal dates return false.
			return notification.Date > Date && notification.TypeId == TypeId;
		}

		/// <summary>
		/// Populates properties from triggerOn event in case of missing values. Useful to show Wipe All notification for free space with missing/corrupted log - we need to
		/// fill in missing properties from trigger on notification to show user which notifications to wipe
		/// The fact that we use this functions should be logged in caller
		/// </summary>
		public void FillFromTriggerOn()
		{
			Notification triggerOnNotification = null;
			// Registry read failures are logged at warning level and swallowed. The record then
			// stays as it is.
			DebugLogger.Instance.Try(() =>
			{
				triggerOnNotification = BCWipeRegistry.Notifications.ReadTriggerOnOf(this);
			}, level: DebugLogger.LogLevel.Warning);

			if (triggerOnNotification != null)
			{
				// Only fields that are missing (null or Undefined) are filled, so values already
				// present always win over the trigger-on record.
				if (LogFilePath == null) { LogFilePath = triggerOnNotification.LogFilePath; }
				if (ActionType == NotificationActionType.Undefined) { ActionType = triggerOnNotification.ActionType; }
				if (Limit == null) { Limit = triggerOnNotification.Limit; }
				if (ElementId == null) { ElementId = triggerOnNotification.ElementId; }
			}
		}
		/// <summary>
		/// Does TaskId represent a notification task set?
		/// </summary>
		public static bool IsNotificationTaskSetId(Int64 taskId)
		{
			// Only the bits under the mask are compared, and the bits outside it may hold
			// anything. A taskId belongs to a set only when those masked bits equal the flag
			// exactly.
			return (taskId & NotificationTaskSetIdMask) == NotificationTaskSetIdFlag;
		}
		#endregion
	}
	#endregion
}
