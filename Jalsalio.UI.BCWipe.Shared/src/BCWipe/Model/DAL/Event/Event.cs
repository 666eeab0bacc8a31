/*
 * Models an event message exchanged as JSON. Its "event" field holds a kind string such as
 * "statusLog:on", "startTaskSet:42" or "reservedSpace", and the EventName property parses that
 * string into the EventName enum and builds it back, taking or embedding the task set id for task
 * set kinds. Payloads for particular kinds travel in the obsolete Aux properties. The Update
 * methods copy values, references and metadata from another event and hand the nested payloads to
 * their own Update methods. The derived classes wrap a general Event as one kind and expose its
 * payload through typed properties; SetNotificationTriggerStateEvent also maps notification ids,
 * trigger ids and an on/off state between strings and enums.
 */
using System;

using Jalsalio.UI.MVVM.Model;
using Jalsalio.UI.MVVM.Model.DAL.Json;

using Newtonsoft.Json;

using Jalsalio.UI.BCWipe.Shared.BCWipe.Model;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Interfaces;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Notifications;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Event
{
	/// <summary>
	/// Every member except Undefined has a wire string that Event.EventName both writes and parses
	/// back. Undefined is the enum's default value and stands for an empty, unknown or malformed
	/// kind string.
	/// </summary>
	public enum EventName
	{
		Undefined,
		StatusLogOn,
		StatusLogOff,
		DetailedLogOn,
		DetailedLogOff,
		LogoffModeOn,
		LogoffModeOff,
		EditModeOn,
		EditModeOff,
		DeleteTaskSet,
		SearchRegistryHistory,
		NextExecutionTime,
		StartTaskSet,
		StopTaskSet,
		PauseTaskSet,
		ReservedSpace,
		AppSettingsGet,
		AppSettingsSave,
		AppSettingsValues,
		ElementEstimatedTime,
		PrivacyGuardModeOn,
		PrivacyGuardModeOff,
		CheckSystemRestore,
        SetNotificationTriggerState,
        NotificationModeOn,
        NotificationModeOff,
    }

	/// <summary>
	/// The event's identity is EventId, which Id exposes for IUniquelyIdentified. The JsonIgnore
	/// properties declared here either are computed from the serialized fields or, like
	/// IdPropertyName and JsonEntityName, return fixed values.
	/// </summary>
	[JsonObject]
	public class Event: BCWipeJsonDalObject<Event>, IUniquelyIdentified, IEvent
	{
		/// <summary>
		/// Splits the kind string on ':'. Two or more parts are read as a prefix and a suffix, and
		/// any extra parts are ignored; a single part is read as a plain kind. For example,
		/// "editMode:off" gives EditModeOff and "nextExecutionTime" gives NextExecutionTime. A null
		/// string is turned into "", which reads as Undefined. The on and off suffixes are compared
		/// case-sensitively, so "statusLog:ON" is Undefined.
		/// </summary>
		[JsonIgnore]
		public EventName EventName
		{
			get
			{
				string[] nameParts = (JsonEventName ?? String.Empty).Split(':');
				// A prefix that needs a suffix but comes alone, such as "statusLog", falls to the
				// one-part switch and reads as Undefined. A plain kind given a suffix, such as
				// "reservedSpace:x", reaches this switch's default and is also Undefined.
				if (nameParts.Length >= 2)
				{
					switch (nameParts[0])
					{
						case JsonNameStatusLog:
							switch (nameParts[1])
							{
								case On:
									return EventName.StatusLogOn;

								case Off:
									return EventName.StatusLogOff;	

								default:
									return EventName.Undefined;
							}

						case JsonNameDetailedLog:
							switch (nameParts[1])
							{
								case On:
									return EventName.DetailedLogOn;

								case Off:
									return EventName.DetailedLogOff;

								default:
									return EventName.Undefined;
							}

						case JsonNameLogoffMode:
							switch (nameParts[1])
							{
								case On:
									return EventName.LogoffModeOn;

								case Off:
									return EventName.LogoffModeOff;

								default:
									return EventName.Undefined;
							}

						case JsonNameEditMode:
							switch (nameParts[1])
							{
								case On:
									return EventName.EditModeOn;

								case Off:
									return EventName.EditModeOff;

								default:
									return EventName.Undefined;
							}

						case JsonNamePrivacyGuardMode:
							switch (nameParts[1])
							{
								case On:
									return EventName.PrivacyGuardModeOn;
								case Off:
									return EventName.PrivacyGuardModeOff;
								default:
									return EventName.Undefined;
							}

                        case JsonNameNotificationMode:
							switch (nameParts[1])
							{
								case On:
									return EventName.NotificationModeOn;
								case Off:
									return EventName.NotificationModeOff;
								default:
									return EventName.Undefined;
							}

                        // Reading the kind has a side effect: it overwrites TaskSetId with the
                        // number after the colon. A non-numeric or empty suffix such as
                        // "deleteTaskSet:x" reads as Undefined.
                        case JsonNameDeleteTaskSet:
							if (!Int64.TryParse(nameParts[1], out long deleteId))
								return EventName.Undefined;
							TaskSetId = deleteId;
							return EventName.DeleteTaskSet;

						case JsonNameStartTaskSet:
							if (!Int64.TryParse(nameParts[1], out long startId))
								return EventName.Undefined;
							TaskSetId = startId;
							return EventName.StartTaskSet;

						case JsonNameStopTaskSet:
							if (!Int64.TryParse(nameParts[1], out long stopId))
								return EventName.Undefined;
							TaskSetId = stopId;
							return EventName.StopTaskSet;

						case JsonNamePauseTaskSet:
							if (!Int64.TryParse(nameParts[1], out long pauseId))
								return EventName.Undefined;
							TaskSetId = pauseId;
							return EventName.PauseTaskSet;

						default:
							return EventName.Undefined;
					}
				}
				else if(nameParts.Length == 1) 
				{
					switch (nameParts[0])
					{
						case JsonNameSearchRegistryHistory:
							return EventName.SearchRegistryHistory;

						case JsonNameNextExecutionTime:
							return EventName.NextExecutionTime;

						case JsonNameReservedSpace:
							return EventName.ReservedSpace;

						case JsonNameAppSettingsGet:
							return EventName.AppSettingsGet;

						case JsonNameAppSettingsSave:
							return EventName.AppSettingsSave;

						case JsonNameAppSettingsValues:
							return EventName.AppSettingsValues;

						case JsonNameElementEstimatedTime:
							return EventName.ElementEstimatedTime;

						case JsonNameCheckSystemRestore:
							return EventName.CheckSystemRestore;

						case JsonNameSetNotificationTriggerState:
							return EventName.SetNotificationTriggerState;

						default:
							return EventName.Undefined;
					}
				}
				else
				{
					return EventName.Undefined;
				}
			}
			// Builds the kind string from the enum, and task set kinds append the current
			// TaskSetId, so TaskSetId must be set before EventName. With TaskSetId 42,
			// StartTaskSet writes "startTaskSet:42". With a null TaskSetId it writes
			// "startTaskSet:", and that string reads back as Undefined.
			set
			{
				switch (value)
				{
					case EventName.StatusLogOn:
						JsonEventName = JsonNameStatusLog + ':' + On;
						break;

					case EventName.StatusLogOff:
						JsonEventName = JsonNameStatusLog + ':' + Off;
						break;

					case EventName.DetailedLogOn:
						JsonEventName = JsonNameDetailedLog + ':' + On;
						break;

					case EventName.DetailedLogOff:
						JsonEventName = JsonNameDetailedLog + ':' + Off;
						break;

					case EventName.LogoffModeOn:
						JsonEventName = JsonNameLogoffMode + ':' + On;
						break;

					case EventName.LogoffModeOff:
						JsonEventName = JsonNameLogoffMode + ':' + Off;
						break;

					case EventName.EditModeOn:
						JsonEventName = JsonNameEditMode + ':' + On;
						break;

					case EventName.EditModeOff:
						JsonEventName = JsonNameEditMode + ':' + Off;
						break;

					case EventName.DeleteTaskSet:
						JsonEventName = JsonNameDeleteTaskSet + ':' + TaskSetId;
						break;

					case EventName.SearchRegistryHistory:
						JsonEventName = JsonNameSearchRegistryHistory;
						break;
	 
					case EventName.NextExecutionTime:
						JsonEventName = JsonNameNextExecutionTime;
						break;

					case EventName.StartTaskSet:
						JsonEventName = JsonNameStartTaskSet + ':' + TaskSetId;
						break;

					case EventName.StopTaskSet:
						JsonEventName = JsonNameStopTaskSet + ':' + TaskSetId;
						break;

					case EventName.PauseTaskSet:
						JsonEventName = JsonNamePauseTaskSet + ':' + TaskSetId;
						break;

					case EventName.ReservedSpace:
						JsonEventName = JsonNameReservedSpace;
						break;

					case EventName.AppSettingsGet:
						JsonEventName = JsonNameAppSettingsGet;
						break;

					case EventName.AppSettingsSave:
						JsonEventName = JsonNameAppSettingsSave;
						break;

					case EventName.AppSettingsValues:
						JsonEventName = JsonNameAppSettingsValues;
						break;

					case EventName.ElementEstimatedTime:
						JsonEventName = JsonNameElementEstimatedTime;
						break;

					case EventName.PrivacyGuardModeOn:
						JsonEventName = JsonNamePrivacyGuardMode + ':' + On;
						break;

					case EventName.PrivacyGuardModeOff:
						JsonEventName = JsonNamePrivacyGuardMode + ':' + Off;
						break;

					case EventName.CheckSystemRestore:
						JsonEventName = JsonNameCheckSystemRestore;
						break;

					case EventName.SetNotificationTriggerState:
						JsonEventName = JsonNameSetNotificationTriggerState;
						break;

                    case EventName.NotificationModeOn:
                        JsonEventName = JsonNameNotificationMode + ':' + On;
                        break;

                    case EventName.NotificationModeOff:
                        JsonEventName = JsonNameNotificationMode + ':' + Off;
                        break;

					// Undefined, or any value outside the enum, sets the kind string to null, and
					// the getter reads null back as Undefined.
					default:
						JsonEventName = null;
						break;
				}
			}
		}

		/// <summary>
		/// Wire names of the kinds. The getter and the setter must use the same constant for a
		/// kind, or that kind will not survive a write followed by a read.
		/// </summary>
		private const string JsonNameStatusLog = "statusLog";
		private const string JsonNameDetailedLog = "detailedLog";
		private const string JsonNameLogoffMode = "logoffMode";
		private const string JsonNameEditMode = "editMode";
		private const string JsonNamePrivacyGuardMode = "privacyGuardMode";
        private const string JsonNameNotificationMode = "notificationMode";
        private const string JsonNameDeleteTaskSet = "deleteTaskSet";
		private const string JsonNameSearchRegistryHistory = "searchRegistryHistory";
		private const string JsonNameNextExecutionTime = "nextExecutionTime";
		private const string JsonNameStartTaskSet = "startTaskSet";
		private const string JsonNameStopTaskSet = "stopTaskSet";
		private const string JsonNamePauseTaskSet = "pauseTaskSet";
		private const string JsonNameReservedSpace = "reservedSpace";
		private const string JsonNameAppSettingsGet = "appSettingsGet";
		private const string JsonNameAppSettingsSave = "appSettingsSave";
		private const string JsonNameAppSettingsValues = "appSettingsValues";
		private const string JsonNameElementEstimatedTime = "elementEstimatedTime";
		private const string JsonNameCheckSystemRestore = "checkSystemRestore";
        private const string JsonNameSetNotificationTriggerState = "setNotificationTriggerState";

        /// <summary>
        /// Suffixes of the mode kinds; SetNotificationTriggerStateEvent.State also uses them as its
        /// stored values.
        /// </summary>
        public const string On = "on";
		public const string Off = "off";

		/// <summary>
		/// Fixed negative event ids, distinct from the default EventId of -1.
		/// </summary>
		public const int EventIdPrivacyGuard = -1001;
        public const int EventIdPrivacyGuardNoResponse = -1002;

		public const int EventIdUtilityApp = -1011;

		[JsonIgnore]
		public string IdPropertyName { get; } = nameof(Id);

		/// <summary>
		/// The stored kind string that EventName parses and writes. It starts empty, which reads as
		/// Undefined.
		/// </summary>
		[JsonProperty(PropertyName = "event")]
		public string JsonEventName { get; set; } = String.Empty;

		/// <summary>
		/// Holds -1 until an id is assigned; Id reads and writes this same value.
		/// </summary>
		[JsonProperty(PropertyName = "eventId")]
		public long EventId { get; set; } = -1;

		[JsonIgnore]
		public long Id
		{
			get { return EventId; }
			set { EventId = value; }
		}

		[JsonProperty(PropertyName = "userId")]
		public string UserId { get; set; }

		/// <summary>
		/// Serialized as its own field and also embedded in the kind string for task set kinds.
		/// Reading EventName can overwrite it with the number taken from that string.
		/// </summary>
		[JsonProperty(PropertyName = "taskSetId")]
		public long? TaskSetId { get; set; }

		[JsonProperty(PropertyName = "messageType")]
		public int? MessageType { get; set; }

		/// <summary>
		/// Each Aux property carries the payload of one kind. Some of the derived classes below
		/// expose them through typed read-only properties.
		/// </summary>
		[Obsolete("A low level JSON serialization code. Should not be called directly, use derivative SearchRegistryHistory { get; } instead")]
		[JsonProperty(PropertyName = "searchRegistryHistory")]
		public TaskElement AuxSearchRegistryHistory { get; set; }

		[JsonProperty(PropertyName = "nextExecutionTime")]
		[Obsolete("A low level JSON serialization code. Should not be called directly, use derivative NextExecutionTimeStructure { get; } instead")]
		public NextExecutionTime AuxNextExecutionTimeStructure { get; set; }

		[JsonProperty(PropertyName = "reservedSpace")]
		[Obsolete("A low level JSON serialization code. Should not be called directly, use derivative ReservedSpaceStructure { get; } instead")]
		public ReservedSpace AuxReservedSpaceStructure { get; set; }

		/// <summary>
		/// Returns null for an AppSettingsGet event even when a value is stored, so the
		/// null-conditional calls in the Update methods skip it for that kind. The stored value is
		/// kept and is returned again once the kind changes. Each read goes through the EventName
		/// parser, so for task set kinds it also refreshes TaskSetId from the kind string.
		/// </summary>
		[JsonProperty(PropertyName = "appSettings")]
		[Obsolete("A low level JSON serialization code. Should not be called directly, use derivative AppSettings { get; } instead")]
		public AppSettings AuxAppSettingsStructure
		{
			get
			{
				if(EventName == EventName.AppSettingsGet)
				{
					return null;
				}
				else
				{
					return _auxAppSettingsStructure;
				}
			}
			set
			{
				_auxAppSettingsStructure = value;
			}
		}
		/// <summary>
		/// Backing store for AuxAppSettingsStructure. It is private and has no JsonProperty
		/// attribute, so it is not serialized by itself.
		/// </summary>
		private AppSettings _auxAppSettingsStructure { get; set; }

		[JsonProperty(PropertyName = "elementEstimatedTime")]
		[Obsolete("A low level JSON serialization code. Should not be called directly, use derivative ElementEstimatedTimeStructure { get; } instead")]
		public ElementEstimatedTime AuxElementEstimatedTimeStructure { get; set; }

		[JsonProperty(PropertyName = "checkSystemRestore")]
		[Obsolete("A low level JSON serialization code. Should not be called directly, use derivative CheckSystemRestore { get; } instead")]
		public CheckSystemRestore AuxCheckSystemRestore { get; set; }

		/// <summary>
		/// Notification fields (task, notification, trigger, element and state).
		/// SetNotificationTriggerStateEvent reads and writes them through its typed properties.
		/// </summary>
		[JsonProperty(PropertyName = "taskId")]
		[Obsolete("A low level JSON serialization code, should not be called directly")]
		public long? AuxTaskId { get; set; }

		[JsonProperty(PropertyName = "notificationId")]
		[Obsolete("A low level JSON serialization code, should not be called directly")]
		public string JsonNotificationId { get; set; }

		[JsonProperty(PropertyName = "triggerId")]
		[Obsolete("A low level JSON serialization code, should not be called directly")]
		public string JsonTriggerId { get; set; }

		[JsonProperty(PropertyName = "elementId")]
		[Obsolete("A low level JSON serialization code, should not be called directly")]
		public string JsonElementId { get; set; }

		[JsonProperty(PropertyName = "state")]
		[Obsolete("A low level JSON serialization code, should not be called directly")]
		public string JsonState { get; set; }

		[JsonIgnore]
		public override string JsonEntityName => "event";

		/// <summary>
		/// Calls each nested payload only when this event already has one; a payload that is
		/// missing here is not created from anotherObj's.
		/// </summary>
		public override void UpdateReferencePublicPropertiesFrom(Event anotherObj)
		{
			AuxSearchRegistryHistory?.UpdateReferencePublicPropertiesFrom(anotherObj.AuxSearchRegistryHistory);
			AuxNextExecutionTimeStructure?.UpdateReferencePublicPropertiesFrom(anotherObj.AuxNextExecutionTimeStructure);
			AuxReservedSpaceStructure?.UpdateReferencePublicPropertiesFrom(anotherObj.AuxReservedSpaceStructure);
			AuxAppSettingsStructure?.UpdateReferencePublicPropertiesFrom(anotherObj.AuxAppSettingsStructure);
			AuxElementEstimatedTimeStructure?.UpdateReferencePublicPropertiesFrom(anotherObj.AuxElementEstimatedTimeStructure);
		}

		/// <summary>
		/// Nested payloads are updated in place only where this event already has them. On a
		/// freshly built target they stay null, which is why the derived constructors build their
		/// payload objects themselves.
		/// </summary>
		public override void UpdateValuePublicPropertiesFrom(Event anotherObj)
		{
			Id = anotherObj.Id;
			// Copies the kind through the parsing getter and setter; the source kind is read first,
			// since for task set kinds it rewrites the source TaskSetId, which is then copied so
			// the setter embeds the source id.
			EventName eventName = anotherObj.EventName;
			TaskSetId = anotherObj.TaskSetId;
			EventName = eventName;
			TaskSetId = anotherObj.TaskSetId;
			UserId = anotherObj.UserId;
			MessageType = anotherObj.MessageType;
			AuxSearchRegistryHistory?.UpdateValuePublicPropertiesFrom(anotherObj.AuxSearchRegistryHistory);
			AuxNextExecutionTimeStructure?.UpdateValuePublicPropertiesFrom(anotherObj.AuxNextExecutionTimeStructure);
			AuxReservedSpaceStructure?.UpdateValuePublicPropertiesFrom(anotherObj.AuxReservedSpaceStructure);
			AuxAppSettingsStructure?.UpdateValuePublicPropertiesFrom(anotherObj.AuxAppSettingsStructure);
			// JsonState is copied along with the other notification fields.
			JsonState = anotherObj.JsonState;
			AuxTaskId = anotherObj.AuxTaskId;
			JsonNotificationId = anotherObj.JsonNotificationId;
			JsonTriggerId = anotherObj.JsonTriggerId;
			JsonElementId = anotherObj.JsonElementId;
		}

		/// <summary>
		/// Uses the same in-place delegation as the reference copy, applied to metadata.
		/// </summary>
		public override void UpdateMetaPublicPropertiesFrom(Event anotherObj)
		{
			AuxSearchRegistryHistory?.UpdateMetaPublicPropertiesFrom(anotherObj.AuxSearchRegistryHistory);
			AuxNextExecutionTimeStructure?.UpdateMetaPublicPropertiesFrom(anotherObj.AuxNextExecutionTimeStructure);
			AuxReservedSpaceStructure?.UpdateMetaPublicPropertiesFrom(anotherObj.AuxReservedSpaceStructure);
			AuxAppSettingsStructure?.UpdateMetaPublicPropertiesFrom(anotherObj.AuxAppSettingsStructure);
		}

		public override void SetParent(JsonDalObject obj)
		{
			base.SetParent(obj);
		}
	}

	/// <summary>
	/// Wraps an event as a nextExecutionTime event and exposes its schedule payload.
	/// </summary>
	public class NextExecutionTimeEvent : Event
	{
		public NextExecutionTimeEvent()
		{
		}

		/// <summary>
		/// UpdateValuePublicPropertiesFrom is virtual, so the override below runs here and forces
		/// the kind to NextExecutionTime.
		/// </summary>
		public NextExecutionTimeEvent(Event e)
		{
			UpdateValuePublicPropertiesFrom(e);

			// A new object has no payload, so the base copy skipped it; a new NextExecutionTime is
			// created here and takes e's Schedule.
			if (e.AuxNextExecutionTimeStructure != null)
			{
				AuxNextExecutionTimeStructure = new NextExecutionTime();
				AuxNextExecutionTimeStructure.Schedule = e.AuxNextExecutionTimeStructure.Schedule;
			}

			// Attaches the wrapper to the same parent as e.
			SetParent(e.Parent);
		}

		[JsonIgnore]
		public NextExecutionTime NextExecutionTimeStructure
		{
			get { return AuxNextExecutionTimeStructure; }
		}

		/// <summary>
		/// After the base copy, the kind is forced to NextExecutionTime whatever e's kind was.
		/// IsIdOnlySerialization is also taken from e, which Event's own copy does not do.
		/// </summary>
		public override void UpdateValuePublicPropertiesFrom(Event e)
		{
			base.UpdateValuePublicPropertiesFrom(e);

			EventName = EventName.NextExecutionTime;
			EventId = e.EventId;
			Id = e.Id;
			IsIdOnlySerialization = e.IsIdOnlySerialization;
			MessageType = e.MessageType;
			TaskSetId = e.TaskSetId;
			UserId = e.UserId;
		}
	}

	public class ReservedSpaceEvent : Event
	{
		/// <summary>
		/// Only this constructor sets the kind before any copy happens.
		/// </summary>
		public ReservedSpaceEvent()
		{
			EventName = EventName.ReservedSpace;
		}

		/// <summary>
		/// Copies values through the override below, then builds its own ReservedSpace holding e's
		/// Volumes, since the base copy skips a payload that this new object lacks.
		/// </summary>
		public ReservedSpaceEvent(Event e)
		{
			UpdateValuePublicPropertiesFrom(e);

			if (e.AuxReservedSpaceStructure != null)
			{
				AuxReservedSpaceStructure = new ReservedSpace();
				AuxReservedSpaceStructure.Volumes = e.AuxReservedSpaceStructure.Volumes;
			}

			SetParent(e.Parent);
		}

		[JsonIgnore]
		public ReservedSpace ReservedSpaceStructure
		{
			get { return AuxReservedSpaceStructure; }
		}

		/// <summary>
		/// Forces the kind after the base copy, so the wrapper serializes as "reservedSpace"
		/// whatever e's kind was.
		/// </summary>
		public override void UpdateValuePublicPropertiesFrom(Event e)
		{
			base.UpdateValuePublicPropertiesFrom(e);

			EventName = EventName.ReservedSpace;
			EventId = e.EventId;
			Id = e.Id;
			IsIdOnlySerialization = e.IsIdOnlySerialization;
			MessageType = e.MessageType;
			TaskSetId = e.TaskSetId;
			UserId = e.UserId;
		}
	}

	public class SearchRegistryHistoryEvent : Event
	{
		/// <summary>
		/// Creates the payload element up front, so SearchRegistryHistory is never null on a newly
		/// built instance.
		/// </summary>
		public SearchRegistryHistoryEvent()
		{
			AuxSearchRegistryHistory = new TaskElement()
			{
				Id = "additionalRegistryKeys",
				DisplayName = "Additional Registry Keys"
			};
		}

		/// <summary>
		/// Unlike the other wrappers, this one copies no values from e: it sets the kind, takes e's
		/// TaskElement object itself rather than a copy, and takes e's parent. Changes made through
		/// SearchRegistryHistory therefore also show in e.
		/// </summary>
		public SearchRegistryHistoryEvent(Event e)
		{
			EventName = EventName.SearchRegistryHistory;
			AuxSearchRegistryHistory = e.AuxSearchRegistryHistory;
			SetParent(e.Parent);
		}

		[JsonIgnore]
		public TaskElement SearchRegistryHistory
		{
			get { return AuxSearchRegistryHistory; }
		}
	}

	/// <summary>
	/// Typed view of a setNotificationTriggerState event. It maps the string fields for
	/// notification id, trigger id and state to enums and a bool.
	/// </summary>
	public class SetNotificationTriggerStateEvent : Event
	{
		public SetNotificationTriggerStateEvent()
		{
			EventName = EventName.SetNotificationTriggerState;
		}

		/// <summary>
		/// The copy used here is Event's own, so the kind comes from e unchanged, along with the
		/// notification fields that the typed properties read.
		/// </summary>
		public SetNotificationTriggerStateEvent(Event e)
		{
			UpdateValuePublicPropertiesFrom(e);
			SetParent(e.Parent);
		}

		[JsonIgnore]
		public long? TaskId
		{
			get { return AuxTaskId; }
			set { AuxTaskId = value; }
		}

		/// <summary>
		/// A null or unknown notification id reads as Undefined. Setting Undefined, or any unlisted
		/// value, writes an empty string, which also reads back as Undefined. Each enum value must
		/// map to the same string in both directions, for example FreeSpace to "dirtyFreeSpace".
		/// </summary>
		[JsonIgnore]
		public NotificationTypeId TypeId
		{
			get
			{
				switch (JsonNotificationId)
                {
                    case "dirtyFreeSpace":
	                    return NotificationTypeId.FreeSpace;

                    case "browserHistory":
	                    return NotificationTypeId.BrowserHistory;

                    case "juncFiles":
	                    return NotificationTypeId.JunkFiles;

                    case "privacyGuard":
	                    return NotificationTypeId.PrivacyGuard;

                    default:
	                    return NotificationTypeId.Undefined;
				}
			}
			set
			{
				switch (value)
				{
					case NotificationTypeId.FreeSpace:
						JsonNotificationId = "dirtyFreeSpace";		
						break;

					case NotificationTypeId.BrowserHistory:
						JsonNotificationId = "browserHistory";
						break;

					case NotificationTypeId.JunkFiles:
						JsonNotificationId = "juncFiles";
						break;

					case NotificationTypeId.PrivacyGuard:
						JsonNotificationId = "privacyGuard";
						break;

					default:
						JsonNotificationId = String.Empty;
						return;
				}
			}
		}

		/// <summary>
		/// Follows the same mapping pattern as TypeId, except that an unlisted value sets the
		/// trigger id to null. Null or an unknown string reads as Undefined.
		/// </summary>
		[JsonIgnore]
		public NotificationTriggerType TriggerId
		{
			get
			{
				switch (JsonTriggerId)
				{
					case "sizeExceeds":
						return NotificationTriggerType.SizeExceeds;

					case "stopProcessMonitor":
						return NotificationTriggerType.StopProcessMonitor;

					case "sysDriveFreeSpaceSizeLessThen":
						return NotificationTriggerType.FreeSpaceSizeLessThan;

					case "stateIsChanged":
						return NotificationTriggerType.StateIsChanged;

					case "wipedDataSizeExceeds":
						return NotificationTriggerType.WipedDataSizeExceeds;

					case "startTaskBySchedule":
						return NotificationTriggerType.StartTaskBySchedule;

					default:
						return NotificationTriggerType.Undefined;
				}
			}
			set
			{
				switch (value)
				{
					case NotificationTriggerType.SizeExceeds:
						JsonTriggerId = "sizeExceeds";
						break;

					case NotificationTriggerType.StopProcessMonitor:
						JsonTriggerId = "stopProcessMonitor";
						break;

					case NotificationTriggerType.FreeSpaceSizeLessThan:
						JsonTriggerId = "sysDriveFreeSpaceSizeLessThen";
						break;

					case NotificationTriggerType.StateIsChanged:
						JsonTriggerId = "stateIsChanged";
						break;

					case NotificationTriggerType.WipedDataSizeExceeds:
						JsonTriggerId = "wipedDataSizeExceeds";
						break;

					case NotificationTriggerType.StartTaskBySchedule:
						JsonTriggerId = "startTaskBySchedule";
						break;

					default:
						JsonTriggerId = default;
						break;
				}
			}
		}

		/// <summary>
		/// BrowserSettingKey and VolumeKey both return the elementId field unchanged.
		/// </summary>
		[JsonIgnore]
		public string BrowserSettingKey
		{
			get { return JsonElementId; }
		}

		[JsonIgnore]
		public string VolumeKey
		{
			get { return JsonElementId; }
		}

		/// <summary>
		/// True only when the state string is exactly "on"; null, "off" or anything else reads as
		/// false. Setting it always writes "on" or "off", so after a write the field is never null.
		/// </summary>
		[JsonIgnore]
		public Boolean State
		{
			get { return JsonState == Event.On; }
			set { JsonState = value == true ? Event.On : Event.Off; }
		}
	}
}
