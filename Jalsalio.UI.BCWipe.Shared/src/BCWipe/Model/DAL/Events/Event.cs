#pragma warning disable CS0618 // Disable warnings about InternalSearchRegistryHistory usage inside a DAL

using System;
using Newtonsoft.Json;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Notifications;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Interfaces;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Events
{
    /// <summary>
    /// Properties without JsonIgnore are written under the names given in their JsonProperty
    /// attributes. The enum and bool views here and in the subclasses are JsonIgnore and read or
    /// write those raw fields, so they always show what will be serialized.
    /// </summary>
    [JsonObject]
    public class Event : BCWipeFamilyJsonDalObject<Event>, Jalsalio.UI.MVVM.Model.IUniquelyIdentified, IEvent
    {
        /// <summary>
        /// Wire prefixes for the event field. The EventName getter matches each one against the
        /// text before the first colon, and the setter writes it, so changing a prefix here changes
        /// both directions at once.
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
        /// Suffixes for the on/off kinds, as in "statusLog:on".
        /// SetNotificationTriggerStateEvent.State reuses them for its state field. Matching is case
        /// sensitive, so "ON" maps to nothing.
        /// </summary>
        public const string On = "on";
        public const string Off = "off";

        /// <summary>
        /// To make possibility processing communication errors along with regular messages
        /// </summary>
        public const int EventIdPrivacyGuard = -1001;
        public const int EventIdPrivacyGuardNoResponse = -1002;
        public const int EventIdUtilityApp = -1011;

        /// <summary>
        /// Starts empty, so a new Event reads as EventName.Undefined until a name is assigned.
        /// </summary>
        [JsonProperty(PropertyName = "event")]
        public string JsonEventName { get; set; } = string.Empty;
        /// <summary>
        /// Reading this is not free of side effects. For the four task set kinds it parses the
        /// suffix and stores it in TaskSetId. Any code that reads EventName can therefore change
        /// TaskSetId, and that includes the InternalAppSettingsStructure getter.
        /// </summary>
        [JsonIgnore]
        public EventName EventName
        {
            get
            {
                int iD = (JsonEventName ?? string.Empty).IndexOf(':');
                // A null JsonEventName reads as an empty one, so it is not passed to Split. Split
                // always returns at least one item, so an empty name gives [""] and falls through
                // to Undefined. For example, "startTaskSet:42" gives ["startTaskSet", "42"].
                string[] tuple = (JsonEventName ?? string.Empty).Split(':');
                if (tuple.Length > 0) // 1st item is for the name
                {
                    // Kinds that take no suffix are matched first and ignore anything after the
                    // colon, so "appSettingsGet:x" still reads as AppSettingsGet.
                    switch (tuple[0])
                    {
                        case JsonNameSearchRegistryHistory: // add additional registry keys event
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
                            break;
                    }

                    // The remaining kinds need a suffix, so a bare "statusLog" or "startTaskSet"
                    // with no colon falls through to Undefined. Only the second part is read, so
                    // "editMode:on:x" still gives EditModeOn.
                    if (tuple.Length > 1) // 2nd value should be for state (on|off)
                    {
                        switch (tuple[0])
                        {
                            case JsonNameStatusLog:
                                // Any suffix other than exactly "on" or "off" breaks out of the
                                // switch and ends as Undefined; for example, "statusLog:yes" does.
                                switch (tuple[1])
                                {
                                    case On: // i.e. "statusLog:on" event
                                        return EventName.StatusLogOn;
                                    case Off:
                                        return EventName.StatusLogOff;
                                    default:
                                        break;
                                }
                                break;
                            case JsonNameDetailedLog:
                                switch (tuple[1])
                                {
                                    case On: // i.e. "detailedLog:on" event
                                        return EventName.DetailedLogOn;
                                    case Off:
                                        return EventName.DetailedLogOff;
                                    default:
                                        break;
                                }
                                break;
                            case JsonNameLogoffMode:
                                switch (tuple[1])
                                {
                                    case On: // i.e. "logoffMode:on" event
                                        return EventName.LogoffModeOn;
                                    case Off:
                                        return EventName.LogoffModeOff;
                                    default:
                                        break;
                                }
                                break;
                            case JsonNameEditMode:
                                switch (tuple[1])
                                {
                                    case On: // i.e. "editMode:on" event
                                        return EventName.EditModeOn;
                                    case Off:
                                        return EventName.EditModeOff;
                                    default:
                                        break;
                                }
                                break;
                            case JsonNamePrivacyGuardMode:
                                switch (tuple[1])
                                {
                                    case On: // i.e. "privacyGuardMode:on" event
                                        return EventName.PrivacyGuardModeOn;
                                    case Off:
                                        return EventName.PrivacyGuardModeOff;
                                    default:
                                        break;
                                }
                                break;
                            case JsonNameNotificationMode:
                                switch (tuple[1])
                                {
                                    case On: // i.e. "notificationMode:on" event
                                        return EventName.NotificationModeOn;
                                    case Off:
                                        return EventName.NotificationModeOff;
                                    default:
                                        break;
                                }
                                break;
                            // Task set kinds return their name even when the suffix is not a
                            // number. "stopTaskSet:" and "stopTaskSet:abc" give StopTaskSet and
                            // leave TaskSetId as it was, while "stopTaskSet:7" gives StopTaskSet
                            // and sets TaskSetId to 7.
                            case JsonNameDeleteTaskSet:
                                if (long.TryParse(tuple[1], out long deleteTaskSetId)) TaskSetId = deleteTaskSetId;
                                return EventName.DeleteTaskSet;
                            case JsonNameStartTaskSet:
                                if (long.TryParse(tuple[1], out long startTaskSetId)) TaskSetId = startTaskSetId;
                                return EventName.StartTaskSet;
                            case JsonNameStopTaskSet:
                                if (long.TryParse(tuple[1], out long stopTaskSetId)) TaskSetId = stopTaskSetId;
                                return EventName.StopTaskSet;
                            case JsonNamePauseTaskSet:
                                if (long.TryParse(tuple[1], out long pauseTaskSetId)) TaskSetId = pauseTaskSetId;
                                return EventName.PauseTaskSet;
                            default:
                                break;
                        }
                    }
                }
                // fallback implementation:
                return EventName.Undefined;
            }
            // For every case listed here this is the inverse of the getter. Task set kinds embed
            // the current TaskSetId, so TaskSetId must be set before EventName. With TaskSetId 42,
            // StartTaskSet writes "startTaskSet:42". With null it writes "startTaskSet:", which
            // the getter reads back as StartTaskSet without touching TaskSetId.
            set
            {
                switch (value)
                {
                    case EventName.StatusLogOn:
                        JsonEventName = $"{JsonNameStatusLog}:{On}";
                        break;
                    case EventName.StatusLogOff:
                        JsonEventName = $"{JsonNameStatusLog}:{Off}";
                        break;
                    case EventName.DetailedLogOn:
                        JsonEventName = $"{JsonNameDetailedLog}:{On}";
                        break;
                    case EventName.DetailedLogOff:
                        JsonEventName = $"{JsonNameDetailedLog}:{Off}";
                        break;
                    case EventName.LogoffModeOn:
                        JsonEventName = $"{JsonNameLogoffMode}:{On}";
                        break;
                    case EventName.LogoffModeOff:
                        JsonEventName = $"{JsonNameLogoffMode}:{Off}";
                        break;
                    case EventName.EditModeOn:
                        JsonEventName = $"{JsonNameEditMode}:{On}";
                        break;
                    case EventName.EditModeOff:
                        JsonEventName = $"{JsonNameEditMode}:{Off}";
                        break;
                    case EventName.DeleteTaskSet:
                        JsonEventName = $"{JsonNameDeleteTaskSet}:{TaskSetId?.ToString() ?? string.Empty}";
                        break;
                    case EventName.SearchRegistryHistory:
                        JsonEventName = JsonNameSearchRegistryHistory;
                        break;
                    case EventName.NextExecutionTime:
                        JsonEventName = JsonNameNextExecutionTime;
                        break;
                    case EventName.StartTaskSet:
                        JsonEventName = $"{JsonNameStartTaskSet}:{TaskSetId?.ToString() ?? string.Empty}";
                        break;
                    case EventName.StopTaskSet:
                        JsonEventName = $"{JsonNameStopTaskSet}:{TaskSetId?.ToString() ?? string.Empty}";
                        break;
                    case EventName.PauseTaskSet:
                        JsonEventName = $"{JsonNamePauseTaskSet}:{TaskSetId?.ToString() ?? string.Empty}";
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
                        JsonEventName = $"{JsonNamePrivacyGuardMode}:{On}";
                        break;
                    case EventName.PrivacyGuardModeOff:
                        JsonEventName = $"{JsonNamePrivacyGuardMode}:{Off}";
                        break;
                    case EventName.CheckSystemRestore:
                        JsonEventName = JsonNameCheckSystemRestore;
                        break;
                    case EventName.SetNotificationTriggerState:
                        JsonEventName = JsonNameSetNotificationTriggerState;
                        break;
                    case EventName.NotificationModeOn:
                        JsonEventName = $"{JsonNameNotificationMode}:{On}";
                        break;
                    case EventName.NotificationModeOff:
                        JsonEventName = $"{JsonNameNotificationMode}:{Off}";
                        break;
                    // Undefined and any unlisted value write null rather than the empty default.
                    // The getter treats null as empty, so the kind still reads back as Undefined.
                    default:
                        JsonEventName = null;
                        break;
                }
            }
        }
        /// <summary>
        /// Starts at -1 and keeps that value until an id is assigned or copied in.
        /// </summary>
        [JsonProperty(PropertyName = "eventId")]
        public long EventId { get; set; } = -1;
        /// <summary>
        /// Alias of EventId, so writing either one changes both. It is excluded from JSON, so the
        /// id appears only once, as eventId.
        /// </summary>
        [JsonIgnore]
        public long Id { get => EventId; set => EventId = value; }
        /// <summary>
        /// Names the alias property above, not the JSON key eventId.
        /// </summary>
        [JsonIgnore]
        public string IdPropertyName { get; } = "Id";
        [JsonProperty(PropertyName = "userId")]
        public string UserId { get; set; }
        /// <summary>
        /// Set either directly or as a side effect of reading EventName on a task set event. It is
        /// also embedded into JsonEventName when a task set kind is assigned.
        /// </summary>
        [JsonProperty(PropertyName = "taskSetId")]
        public long? TaskSetId { get; set; }
        [JsonProperty(PropertyName = "messageType")]
        public int? MessageType { get; set; }
        /// <summary>
        /// Represents list of registry keys of the event
        /// </summary>
        [JsonProperty(PropertyName = "searchRegistryHistory")]
        [Obsolete("A low level JSON serialization code. Should not be called directly, use derivative SearchRegistryHistory { get; } instead")]
        public TaskElement InternalSearchRegistryHistory { get; set; } = null; // Note: Heirs should handle it

        /// <summary>
        /// Represents next execution time of the event
        /// </summary>
        [JsonProperty(PropertyName = "nextExecutionTime")]
        [Obsolete("A low level JSON serialization code. Should not be called directly, use derivative NextExecutionTimeStructure { get; } instead")]
        public NextExecutionTime InternalNextExecutionTimeStructure { get; set; }

        /// <summary>
        /// Represents reserved space
        /// </summary>
        [JsonProperty(PropertyName = "reservedSpace")]
        [Obsolete("A low level JSON serialization code. Should not be called directly, use derivative ReservedSpaceStructure { get; } instead")]
        public ReservedSpace InternalReservedSpaceStructure { get; set; }

        /// <summary>
        /// Represents application settings
        /// </summary>
        AppSettings _auxAppSettingsStructure { get; set; }
        /// <summary>
        /// The getter checks the current event kind on every read. For an AppSettingsGet event it
        /// yields null even if a value was stored, so the serializer and all three Update*From
        /// methods see no app settings for that kind. Any other kind gets the stored value back.
        /// That value lives in _auxAppSettingsStructure, which is private and has no JsonProperty,
        /// so Newtonsoft reaches it only through this property.
        /// </summary>
        [JsonProperty(PropertyName = "appSettings")]
        [Obsolete("A low level JSON serialization code. Should not be called directly, use derivative AppSettings { get; } instead")]
        public AppSettings InternalAppSettingsStructure
        {
            get
            {
                // Additional verification to avoid communication problems when some different event holds a value of this property:
                if (EventName == EventName.AppSettingsGet)
                {
                    return null;
                }
                return _auxAppSettingsStructure;
            }
            set { _auxAppSettingsStructure = value; }
        }

        /// <summary>
        /// Estimated time of files' processing 
        /// </summary>
        [JsonProperty(PropertyName = "elementEstimatedTime")]
        [Obsolete("A low level JSON serialization code. Should not be called directly, use derivative ElementEstimatedTimeStructure { get; } instead")]
        public ElementEstimatedTime InternalElementEstimatedTimeStructure { get; set; }

        [JsonProperty(PropertyName = "checkSystemRestore")]
        [Obsolete("A low level JSON serialization code. Should not be called directly, use derivative CheckSystemRestore { get; } instead")]
        public CheckSystemRestore InternalCheckSystemRestore { get; set; }

        /// <summary>
        /// Together with the Json* fields below, this is a flat raw field.
        /// UpdateValuePublicPropertiesFrom assigns these outright, and
        /// SetNotificationTriggerStateEvent gives them typed views: TaskId, TypeId, TriggerId, the
        /// element keys and State.
        /// </summary>
        [JsonProperty(PropertyName = "taskId")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public long? InternalTaskId { get; set; }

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

        /// <summary>
        /// Fixed to "event". The subclasses below do not override it, so they report the same
        /// entity name.
        /// </summary>
        [JsonIgnore]
        public override string JsonEntityName { get => "event"; }

        /// <summary>
        /// Touches only nested structures, and only those this object already holds. A null
        /// structure here stays null even when anotherObj has one. anotherObj must not be null,
        /// because its members are read without a check. Each structure's own method decides what a
        /// null counterpart on anotherObj does.
        /// </summary>
        public override void UpdateReferencePublicPropertiesFrom(Event anotherObj)
        {
            this.InternalCheckSystemRestore?.UpdateReferencePublicPropertiesFrom(anotherObj.InternalCheckSystemRestore);
            this.InternalSearchRegistryHistory?.UpdateReferencePublicPropertiesFrom(anotherObj.InternalSearchRegistryHistory);
            this.InternalNextExecutionTimeStructure?.UpdateReferencePublicPropertiesFrom(anotherObj.InternalNextExecutionTimeStructure);
            this.InternalReservedSpaceStructure?.UpdateReferencePublicPropertiesFrom(anotherObj.InternalReservedSpaceStructure);
            this.InternalAppSettingsStructure?.UpdateReferencePublicPropertiesFrom(anotherObj.InternalAppSettingsStructure);
            this.InternalElementEstimatedTimeStructure?.UpdateReferencePublicPropertiesFrom(anotherObj.InternalElementEstimatedTimeStructure);
        }
        /// <summary>
        /// The event name is copied as its wire text, so a task set suffix keeps the source's id.
        /// Nested structures are only updated when they already exist on this object, and
        /// anotherObj must not be null.
        /// </summary>
        public override void UpdateValuePublicPropertiesFrom(Event anotherObj)
        {
            // Setting Id writes EventId, so the source's id replaces this one.
            this.Id = anotherObj.Id;
            this.JsonEventName = anotherObj.JsonEventName;
            this.TaskSetId = anotherObj.TaskSetId;
            this.UserId = anotherObj.UserId;
            this.MessageType = anotherObj.MessageType;
            // As in the reference copy, a nested structure is updated in place only where this
            // object already has one. The subclass constructors below start with none, so they
            // rebuild the structure they need after calling this.
            this.InternalCheckSystemRestore?.UpdateValuePublicPropertiesFrom(anotherObj.InternalCheckSystemRestore);
            this.InternalSearchRegistryHistory?.UpdateValuePublicPropertiesFrom(anotherObj.InternalSearchRegistryHistory);
            this.InternalNextExecutionTimeStructure?.UpdateValuePublicPropertiesFrom(anotherObj.InternalNextExecutionTimeStructure);
            this.InternalReservedSpaceStructure?.UpdateValuePublicPropertiesFrom(anotherObj.InternalReservedSpaceStructure);
            this.InternalAppSettingsStructure?.UpdateValuePublicPropertiesFrom(anotherObj.InternalAppSettingsStructure);
            this.InternalElementEstimatedTimeStructure?.UpdateValuePublicPropertiesFrom(anotherObj.InternalElementEstimatedTimeStructure);
            // The flat raw fields are assigned outright, so nulls on the source overwrite values
            // here.
            this.InternalTaskId = anotherObj.InternalTaskId;
            this.JsonState = anotherObj.JsonState;
            this.JsonNotificationId = anotherObj.JsonNotificationId;
            this.JsonTriggerId = anotherObj.JsonTriggerId;
            this.JsonElementId = anotherObj.JsonElementId;
        }
        /// <summary>
        /// Uses the same guard as the other two copies: only nested structures present on this
        /// object receive meta properties, and no flat field is touched.
        /// </summary>
        public override void UpdateMetaPublicPropertiesFrom(Event anotherObj)
        {
            this.InternalCheckSystemRestore?.UpdateMetaPublicPropertiesFrom(anotherObj.InternalCheckSystemRestore);
            this.InternalSearchRegistryHistory?.UpdateMetaPublicPropertiesFrom(anotherObj.InternalSearchRegistryHistory);
            this.InternalNextExecutionTimeStructure?.UpdateMetaPublicPropertiesFrom(anotherObj.InternalNextExecutionTimeStructure);
            this.InternalReservedSpaceStructure?.UpdateMetaPublicPropertiesFrom(anotherObj.InternalReservedSpaceStructure);
            this.InternalAppSettingsStructure?.UpdateMetaPublicPropertiesFrom(anotherObj.InternalAppSettingsStructure);
            this.InternalElementEstimatedTimeStructure?.UpdateMetaPublicPropertiesFrom(anotherObj.InternalElementEstimatedTimeStructure);
        }
    }

    public class NextExecutionTimeEvent : Event
    {
        /// <summary>
        /// Leaves JsonEventName empty, so a default-built instance reads as Undefined until
        /// EventName is set. ReservedSpaceEvent's parameterless constructor, by contrast, sets its
        /// kind.
        /// </summary>
        public NextExecutionTimeEvent() : base()
        {
        }

        /// <summary>
        /// Creates a derivative hierarchically based DAL object from another "Event" object.
        /// </summary>
        /// <param name="e">"Event" source object</param>
        public NextExecutionTimeEvent(Event e) : base()
        {
            // Virtual dispatch runs this class's override, so the copy also forces the
            // NextExecutionTime name, whatever name e had. The nested updates inside the base copy
            // do nothing here, because a new object has no structures yet.
            this.UpdateValuePublicPropertiesFrom(e);
            if (e.InternalNextExecutionTimeStructure != null)
            {
                // A new NextExecutionTime is built, and only Schedule is carried across from e's
                // structure; its other members are not copied. When e has no such structure, this
                // one stays null.
                this.InternalNextExecutionTimeStructure = new NextExecutionTime();
                this.InternalNextExecutionTimeStructure.Schedule = e.InternalNextExecutionTimeStructure.Schedule;
            }

            // The parent is taken from e as the last step; e itself is not kept.
            this.SetParent(e.Parent);
        }

        [JsonIgnore]
        public NextExecutionTime NextExecutionTimeStructure
        {
            get { return InternalNextExecutionTimeStructure; }
        }

        /// <summary>
        /// The base copy runs first, then the kind is forced to NextExecutionTime. That rewrites
        /// JsonEventName and drops any suffix the source had: "startTaskSet:7" becomes
        /// "nextExecutionTime" while TaskSetId keeps 7. IsIdOnlySerialization is copied here and
        /// not by the base method.
        /// </summary>
        public override void UpdateValuePublicPropertiesFrom(Event e)
        {
            base.UpdateValuePublicPropertiesFrom(e);
            
            this.EventName = EventName.NextExecutionTime;
            this.EventId = e.EventId;
            this.Id = e.Id;
            this.IsIdOnlySerialization = e.IsIdOnlySerialization;
            this.MessageType = e.MessageType;
            this.TaskSetId = e.TaskSetId;
            this.UserId = e.UserId;
        }
    }

    public class ReservedSpaceEvent : Event
    {
        public ReservedSpaceEvent() : base()
        {
            // Sets the kind up front, so a new instance already serializes as "reservedSpace".
            this.EventName = EventName.ReservedSpace;
        }

        /// <summary>
        /// Creates a derivative hierarchically based DAL object from another "Event" object.
        /// </summary>
        /// <param name="e">"Event" source object</param>
        public ReservedSpaceEvent(Event e)
        {
            // No base call is written, but the parameterless Event constructor still runs
            // implicitly, not this class's own one. The overridden copy then forces the
            // ReservedSpace name.
            this.UpdateValuePublicPropertiesFrom(e);

            if (e.InternalReservedSpaceStructure != null)
            {
                // Only Volumes is carried into the new structure. A source with no reserved space
                // structure leaves this one null.
                this.InternalReservedSpaceStructure = new ReservedSpace();
                this.InternalReservedSpaceStructure.Volumes = e.InternalReservedSpaceStructure.Volumes;
            }
            this.SetParent(e.Parent);
        }

        [JsonIgnore]
        public ReservedSpace ReservedSpaceStructure
        {
            get { return InternalReservedSpaceStructure; }
        }

        /// <summary>
        /// Mirrors NextExecutionTimeEvent's override: the base copy runs, then the kind is forced
        /// to ReservedSpace, replacing any suffix from the source. IsIdOnlySerialization is copied
        /// here as well.
        /// </summary>
        public override void UpdateValuePublicPropertiesFrom(Event e)
        {
            base.UpdateValuePublicPropertiesFrom(e);

            this.EventName = EventName.ReservedSpace;
            this.EventId = e.EventId;
            this.Id = e.Id;
            this.IsIdOnlySerialization = e.IsIdOnlySerialization;
            this.MessageType = e.MessageType;
            this.TaskSetId = e.TaskSetId;
            this.UserId = e.UserId;
        }
    }

    /// <summary>
    /// Unlike the other subclasses, it neither overrides the value copy nor takes ids from a source
    /// event.
    /// </summary>
    public class SearchRegistryHistoryEvent : Event
    {
        public SearchRegistryHistoryEvent() : base()
        {
            // A new instance carries a registry element with a fixed id and display name. Its kind
            // is not set, so EventName reads as Undefined until it is assigned.
            this.InternalSearchRegistryHistory = new TaskElement
            {
                Id = "additionalRegistryKeys",
                DisplayName = "Additional Registry Keys",
            };
        }

        /// <summary>
        /// Creates a derivative hierarchically based DAL object from another "Event" object.
        /// </summary>
        /// <param name="e">"Event" source object</param>
        public SearchRegistryHistoryEvent(Event e) : base()
        {
            // The base() call runs Event's constructor, not this class's parameterless one, so the
            // fixed registry element above is not created; the element comes from e instead.
            this.EventName = EventName.SearchRegistryHistory;

            // The source's registry element is shared by reference, not rebuilt, so a change made
            // through either event shows on both. EventId, UserId, TaskSetId and the other flat
            // fields are not taken from e, and EventId stays -1.
            this.InternalSearchRegistryHistory = e.InternalSearchRegistryHistory;

            this.SetParent(e.Parent);
        }

        [JsonIgnore]
        public TaskElement SearchRegistryHistory
        {
            get { return InternalSearchRegistryHistory; }
        }
    }

    /// <summary>
    /// Typed accessors over the flat raw fields taskId, notificationId, triggerId, elementId and
    /// state. Each one converts between an enum or bool and the wire string.
    /// </summary>
    public class SetNotificationTriggerStateEvent : Event
    {
        public SetNotificationTriggerStateEvent() : base()
        {
            this.EventName = EventName.SetNotificationTriggerState;
        }

        public SetNotificationTriggerStateEvent(Event e) : base()
        {
            // No override exists in this class, so the base copy keeps e's event name instead of
            // forcing SetNotificationTriggerState.
            this.UpdateValuePublicPropertiesFrom(e);

            this.SetParent(e.Parent);
        }

        /// <summary>
        /// Shares its storage with InternalTaskId, so setting it changes what taskId serializes as.
        /// </summary>
        [JsonIgnore]
        public long? TaskId { get => InternalTaskId; set => InternalTaskId = value; }

        /// <summary>
        /// The getter and setter switches must list the same strings; the text for JunkFiles is
        /// "juncFiles" in both. A wire value missing from the getter reads as Undefined. The setter
        /// writes an empty string for Undefined or any unlisted value, and that reads back as
        /// Undefined.
        /// </summary>
        [JsonIgnore]
        public NotificationTypeId TypeId
        {
            get
            {
                switch (JsonNotificationId)
                {
                    case "dirtyFreeSpace":
                        return NotificationTypeId.DirtyFreeSpace;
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
                    case NotificationTypeId.DirtyFreeSpace:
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
                        JsonNotificationId = string.Empty;
                        break;
                }
            }
        }

        /// <summary>
        /// FreeSpaceSizeLessThan travels as "sysDriveFreeSpaceSizeLessThen". Unlike TypeId, the
        /// setter writes null for Undefined or any unlisted value, and the getter still maps that
        /// null to Undefined.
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
                        JsonTriggerId = null;
                        break;
                }
            }
        }

        /// <summary>
        /// BrowserSettingKey and VolumeKey are both read-only views of the same elementId field, so
        /// they always return the same string.
        /// </summary>
        [JsonIgnore]
        public string BrowserSettingKey => JsonElementId;

        [JsonIgnore]
        public string VolumeKey => JsonElementId;

        /// <summary>
        /// True only when the raw state is exactly "on"; null, "off" or any other text reads as
        /// false. The setter always writes "on" or "off", so after a set the field is never null.
        /// </summary>
        [JsonIgnore]
        public bool State { get => JsonState == On; set => JsonState = (value ? On : Off); }
    }
}
