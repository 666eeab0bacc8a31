/*
 * Defines the wire message exchanged with the scheduler, plus three subclasses that view it
 * through one payload each. Event converts between its raw "event" string and the EventName enum
 * in both directions. Task-set names embed TaskSetId after a colon, so reading the name can
 * rewrite TaskSetId and writing it reads TaskSetId. The Update*From overrides copy the scalar
 * fields and hand each payload to that payload's own update method, but only where this side
 * already holds the payload. The subclass constructors copy from a general Event, force their own
 * name and reuse the source's payload objects instead of cloning them.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using Jalsalio.UI.BCWipeGUI.Model.DAL.Task;
using static Jalsalio.UI.BCWipeGUI.Model.DAL.WipingScheme;
using Jalsalio.UI.MVVM.Model;
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Jalsalio.UI.Shared.BCWipe.Model.DAL;
using Newtonsoft.Json;
using Jalsalio.UI.BCWipeGUI.Model.DAL.Interfaces;
using JetBrains.Annotations;
using Jalsalio.UI.MVVM.Model;
using Jalsalio.UI.BCWipeGUI.Model.DAL;
using Jalsalio.UI.Utils;

// ReSharper disable once CheckNamespace
namespace Jalsalio.UI.BCWipeGUI.Model.DAL.Event
{
    /// <summary>
    /// Wire message exchanged with the background scheduler; the "event" string carries the kind,
    /// and for task-set and log switches also a suffix after a colon.
    /// </summary>
    [JsonObject]
    public class Event : BCWipeJsonDalObject<Event>, IUniquelyIdentified, IEvent
    {
        /* JSON property name    ::=  event */
        private const string On = "on";
        /// <summary>
        /// On and Off are the only suffixes the log and mode switches accept. The match is
        /// case-sensitive, so "statusLog:ON" reads as Undefined.
        /// </summary>
        private const string Off = "off";
        private const string JsonNameStatusLog = "statusLog";
        private const string JsonNameDetailedLog = "detailedLog";
        private const string JsonNameLogoffMode = "logoffMode";
        private const string JsonNameEditMode = "editMode";
        /// <summary>
        /// The four task-set names (delete, start, stop, pause) are the only ones whose suffix is a
        /// number rather than on or off.
        /// </summary>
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
        /// <summary>
        /// Derived from JsonEventName rather than stored, so renaming a constant changes both the
        /// parsed and the emitted form.
        /// </summary>
        [JsonIgnore]
        public EventName EventName
        {
            get
            {
                // A name with no colon yields one part, so parts.Length is at least one and the
                // simple names below always match on parts[0].
                var parts = JsonEventName.Split(':');

                if (parts.Length != 0)
                {
                    // These names are tested before any suffix is looked at, so a trailing suffix
                    // is ignored. For example, "reservedSpace:x" still reads as ReservedSpace.
                    switch (parts[0])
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
                    }
                }

                // Switch and task-set names need a second part; "statusLog" alone, with no ":on"
                // or ":off", falls through to Undefined.
                if (parts.Length > 1)
                {
                    switch (parts[0])
                    {
                        case JsonNameStatusLog:
                            // Only the second part counts. "statusLog:on:extra" splits into three
                            // parts and still reads as StatusLogOn.
                            switch (parts[1])
                            {
                                case On:
                                    return EventName.StatusLogOn;
                                case Off:
                                    return EventName.StatusLogOff;
                                default:
                                    return EventName.Undefined;
                            }
                        case JsonNameDetailedLog:
                            switch (parts[1])
                            {
                                case On:
                                    return EventName.DetailedLogOn;
                                case Off:
                                    return EventName.DetailedLogOff;
                                default:
                                    return EventName.Undefined;
                            }
                        case JsonNameLogoffMode:
                            switch (parts[1])
                            {
                                case On:
                                    return EventName.LogoffModeOn;
                                case Off:
                                    return EventName.LogoffModeOff;
                                default:
                                    return EventName.Undefined;
                            }
                        case JsonNameEditMode:
                            switch (parts[1])
                            {
                                case On:
                                    return EventName.EditModeOn;
                                case Off:
                                    return EventName.EditModeOff;
                                default:
                                    return EventName.Undefined;
                            }
                        case JsonNameDeleteTaskSet:
                        case JsonNameStartTaskSet:
                        // An empty suffix such as "startTaskSet:" throws FormatException in
                        // long.Parse. A number outside the long range throws OverflowException. A
                        // negative suffix like "stopTaskSet:-3" parses to -3.
                        case JsonNameStopTaskSet:
                        case JsonNamePauseTaskSet:
                            // Reading EventName has a side effect: it overwrites TaskSetId from
                            // the suffix, e.g. "startTaskSet:42" sets TaskSetId to 42. A
                            // non-numeric suffix makes long.Parse throw.
                            TaskSetId = long.Parse(parts[1]);
                            // The inner switch repeats the outer match so that the parse above is
                            // shared by all four names.
                            switch (parts[0])
                            {
                                case JsonNameDeleteTaskSet:
                                    return EventName.DeleteTaskSet;
                                case JsonNameStartTaskSet:
                                    return EventName.StartTaskSet;
                                case JsonNameStopTaskSet:
                                    return EventName.StopTaskSet;
                                case JsonNamePauseTaskSet:
                                    return EventName.PauseTaskSet;
                            }
                            break;
                    }
                }
                // Reached for an empty name, an unknown first part, or a switch name without a
                // usable suffix.
                return EventName.Undefined;
            }
            // Task-set names embed the current TaskSetId, so set TaskSetId before assigning
            // EventName, or the old id is written.
            set
            {
                switch (value)
                {
                    case EventName.StatusLogOn:
                        // Round trip example: StatusLogOn writes "statusLog:on", and the getter
                        // reads that back as StatusLogOn.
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
                        // With TaskSetId 7 this writes "deleteTaskSet:7". Reading EventName later
                        // parses the 7 back into TaskSetId.
                        JsonEventName = JsonNameDeleteTaskSet + ':' + TaskSetId;
                        break;
                    case EventName.SearchRegistryHistory:
                        // Names without a suffix are written bare, so any suffix the previous name
                        // carried is dropped.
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
                    default:
                        // Undefined or unknown values reset the name to empty, which the getter
                        // maps to Undefined.
                        JsonEventName = string.Empty;
                        break;
                }
            }
        }
        /// <summary>
        /// Alias of EventId, so both names stay in step.
        /// </summary>
        [JsonIgnore]
        public long Id
        {
            get { return EventId; }
            set { EventId = value; }
        }
        /// <summary>
        /// Serialized as its own JSON field as well as inside task-set names. When the two differ,
        /// reading EventName makes the value from the name win.
        /// </summary>
        [JsonProperty("taskSetId")]
        public long TaskSetId { get; set; }
        
        [JsonProperty("messageType")]
        public int MessageType { get; set; }
        
        
        /// <summary>
        /// Payload for SearchRegistryHistory events. SearchRegistryHistoryEvent exposes it as
        /// SearchRegistryHistory.
        /// </summary>
        [Obsolete(
            "A low level JSON serialization code. Should not be called directly, use derivative SearchRegistryHistory { get; } instead",
            error: false)]
        [JsonProperty("searchRegistryHistory")]
        public TaskElement AuxSearchRegistryHistory { get; set; }


        /// <summary>
        /// Payload for NextExecutionTime events, exposed by NextExecutionTimeEvent.
        /// </summary>
        [Obsolete(
            "A low level JSON serialization code. Should not be called directly, use derivative NextExecutionTimeStructure { get; } instead"
            , error: false), JsonProperty("nextExecutionTime")]
        public NextExecutionTime AuxNextExecutionTimeStructure { get; set; }

        /// <summary>
        /// Payload for ReservedSpace events, exposed by ReservedSpaceEvent.
        /// </summary>
        [Obsolete(
            "A low level JSON serialization code. Should not be called directly, use derivative ReservedSpaceStructure { get; } instead"
            , error: false), JsonProperty("reservedSpace")]
        public ReservedSpace AuxReservedSpaceStructure { get; set; }

        // IEvent
        [JsonProperty("eventId")]
        public long EventId { get; set; } = -1;

        /// <summary>
        /// Holds the settings whatever the current name is. Only the public getter filters them.
        /// </summary>
        private AppSettings _auxAppSettingsStructure { get; set; }
        /// <summary>
        /// The setter stores the value even for AppSettingsGet, and it shows again once the name
        /// changes. The getter reads EventName, so on a task-set event it also reparses TaskSetId,
        /// and it throws if that suffix is not a number.
        /// </summary>
        [Obsolete(
            "A low level JSON serialization code. Should not be called directly, use derivative AppSettings { get; } instead"
            , error: false), JsonProperty("appSettings")]
        public AppSettings AuxAppSettingsStructure
        {
            // Hidden for AppSettingsGet, so a settings request is serialized without a settings
            // payload even if one is held.
            get => EventName == EventName.AppSettingsGet ? null : _auxAppSettingsStructure;
            set => _auxAppSettingsStructure = value;
        }

        /// <summary>
        /// Payload for ElementEstimatedTime events. Of the three update methods, only the reference
        /// merge passes it on.
        /// </summary>
        [Obsolete(
            "A low level JSON serialization code. Should not be called directly, use derivative ElementEstimatedTimeStructure { get; } instead"
            , error: false), JsonProperty("elementEstimatedTime")]
        public ElementEstimatedTime AuxElementEstimatedTimeStructure { get; set; }

        /// <summary>
        /// Entity name that the base JSON object uses for this type.
        /// </summary>
        [JsonIgnore]
        public override string JsonEntityName => "event";

        /// <summary>
        /// Names the Id alias, so identity looked up by this name resolves to EventId.
        /// </summary>
        [JsonIgnore]
        public string IdPropertyName { get; } = "Id";

        /// <summary>
        /// Each payload is merged only when this side already has one; a payload present only on
        /// anotherObj is not copied in.
        /// </summary>
        public override void UpdateReferencePublicPropertiesFrom(Event anotherObj)
        {
            this.AuxSearchRegistryHistory?.UpdateReferencePublicPropertiesFrom(anotherObj.AuxSearchRegistryHistory);
            this.AuxNextExecutionTimeStructure?.UpdateReferencePublicPropertiesFrom(anotherObj.AuxNextExecutionTimeStructure);
            this.AuxReservedSpaceStructure?.UpdateReferencePublicPropertiesFrom(anotherObj.AuxReservedSpaceStructure);
            // This goes through the filtering getter, so for an AppSettingsGet event it is null
            // and no settings merge happens.
            this.AuxAppSettingsStructure?.UpdateReferencePublicPropertiesFrom(anotherObj.AuxAppSettingsStructure);
            this.AuxElementEstimatedTimeStructure?.UpdateReferencePublicPropertiesFrom(anotherObj.AuxElementEstimatedTimeStructure);
        }

        public override void UpdateValuePublicPropertiesFrom(Event anotherObj)
        {
            // Id is the alias of EventId, so this copies the event number.
            this.Id = anotherObj.Id;
            // Reads the name through the derived property, which re-parses anotherObj's name and
            // also sets its TaskSetId; TaskSetId is copied before the name so the name embeds it.
            var eventName = anotherObj.EventName;
            this.TaskSetId = anotherObj.TaskSetId;
            this.EventName = eventName;
            // Overwrites the SID that the field initializer set with the source's user.
            this.UserId = anotherObj.UserId;
            this.MessageType = anotherObj.MessageType;
            
            // The same rule as the reference merge applies: a payload that is null here stays
            // null, and the source's payload is not copied in.
            this.AuxSearchRegistryHistory?.UpdateValuePublicPropertiesFrom(anotherObj.AuxSearchRegistryHistory);
            this.AuxNextExecutionTimeStructure?.UpdateValuePublicPropertiesFrom(anotherObj.AuxNextExecutionTimeStructure);
            this.AuxReservedSpaceStructure?.UpdateValuePublicPropertiesFrom(anotherObj.AuxReservedSpaceStructure);
            this.AuxAppSettingsStructure?.UpdateValuePublicPropertiesFrom(anotherObj.AuxAppSettingsStructure);
        }

        /// <summary>
        /// Passes meta data down to four payloads. The element-estimated-time payload is not
        /// included.
        /// </summary>
        public override void UpdateMetaPublicPropertiesFrom(Event anotherObj)
        {
            this.AuxSearchRegistryHistory?.UpdateMetaPublicPropertiesFrom(anotherObj.AuxSearchRegistryHistory);
            this.AuxNextExecutionTimeStructure?.UpdateMetaPublicPropertiesFrom(anotherObj.AuxNextExecutionTimeStructure);
            this.AuxReservedSpaceStructure?.UpdateMetaPublicPropertiesFrom(anotherObj.AuxReservedSpaceStructure);
            this.AuxAppSettingsStructure?.UpdateMetaPublicPropertiesFrom(anotherObj.AuxAppSettingsStructure);
        }

        /// <summary>
        /// Raw wire name; starts empty, which the getter maps to Undefined.
        /// </summary>
        [JsonProperty("event")]
        public string JsonEventName { get; set; } = string.Empty;

        /// <summary>
        /// The initializer runs for each new instance, so a freshly built event carries the SID of
        /// the current user.
        /// </summary>
        [JsonProperty("userId")]
        public string UserId { get; set; } = UserUtils.GetCurrentUserSID();
    }
    /// <summary>
    /// Typed view of an Event whose payload is reserved-space data. It is built from a general
    /// Event received from the service.
    /// </summary>
    public class ReservedSpaceEvent : Event
    {
        public ReservedSpaceEvent()
        {

        }

        /// <summary>
        /// Copies only the volume list into a new ReservedSpace; the list itself is shared with the
        /// source event.
        /// </summary>
        public ReservedSpaceEvent(Event e)
        {
            // This calls the override below, which forces the ReservedSpace name. The payload is
            // attached after that.
            this.UpdateValuePublicPropertiesFrom(e);
            if (e.AuxReservedSpaceStructure != null)
            {
                this.AuxReservedSpaceStructure = new ReservedSpace();
                this.AuxReservedSpaceStructure.Volumes = e.AuxReservedSpaceStructure.Volumes;
            }
            // Takes the source's parent, so the wrapper is attached where the source was.
            this.SetParent(e.Parent);
        }

        [JsonIgnore]
        public ReservedSpace ReservedSpaceStructure => this.AuxReservedSpaceStructure;

        public override void UpdateValuePublicPropertiesFrom(Event e)
        {
            // The base copy runs first. The lines after it then force the name and copy the fields
            // again.
            base.UpdateValuePublicPropertiesFrom(e);

            // Forces the kind to ReservedSpace whatever the source name was, after the base copy.
            this.EventName = EventName.ReservedSpace;
            this.EventId = e.EventId;
            this.Id = e.Id;
            // IsIdOnlySerialization is copied only by the wrappers. The base update does not copy
            // it.
            this.IsIdOnlySerialization = e.IsIdOnlySerialization;
            this.MessageType = e.MessageType;
            // ReservedSpace has no suffix, so setting TaskSetId after the name does not change the
            // written name.
            this.TaskSetId = e.TaskSetId;
            this.UserId = e.UserId;
        }
    }

    /// <summary>
    /// Typed view of an Event whose payload is next-execution-time data. It is built the same way
    /// as ReservedSpaceEvent.
    /// </summary>
    public class NextExecutionTimeEvent : Event
    {
        public NextExecutionTimeEvent()
        {

        }

        /// <summary>
        /// Creates a new NextExecutionTime but shares the source Schedule instance.
        /// </summary>
        public NextExecutionTimeEvent(Event e)
        {
            // This calls the override below, so the name becomes NextExecutionTime before the
            // payload is created.
            this.UpdateValuePublicPropertiesFrom(e);
            if (e.AuxNextExecutionTimeStructure != null)
            {
                this.AuxNextExecutionTimeStructure = new NextExecutionTime();
                this.AuxNextExecutionTimeStructure.Schedule = e.AuxNextExecutionTimeStructure.Schedule;
            }
            // Keeps the source's parent, so the wrapper is attached where the source was.
            this.SetParent(e.Parent);
        }

        [JsonIgnore]
        public NextExecutionTime NextExecutionTimeStructure => this.AuxNextExecutionTimeStructure;

        public override void UpdateValuePublicPropertiesFrom(Event e)
        {
            // The base copy comes first. The forced name and the repeated field copies then
            // overwrite what it set.
            base.UpdateValuePublicPropertiesFrom(e);

            // Forces the kind to NextExecutionTime regardless of the source name.
            this.EventName = EventName.NextExecutionTime;
            this.EventId = e.EventId;
            this.Id = e.Id;
            // As in ReservedSpaceEvent, this flag is carried over only here and not by the base
            // update.
            this.IsIdOnlySerialization = e.IsIdOnlySerialization;
            this.MessageType = e.MessageType;
            this.TaskSetId = e.TaskSetId;
            this.UserId = e.UserId;
        }
    }

    /// <summary>
    /// Typed view for registry-history searches. A new instance is a request, and the (Event)
    /// constructor wraps a received reply.
    /// </summary>
    public class SearchRegistryHistoryEvent : Event
    {
        /// <summary>
        /// A new request carries a default element so the reply can fill it.
        /// </summary>
        public SearchRegistryHistoryEvent()
        {
            // These id and display-name values are the defaults a new request carries before any
            // reply fills the element.
            this.AuxSearchRegistryHistory = new TaskElement
            {
                Id = "additionalRegistryKeys",
                DisplayName = "Additional Registry Keys"
            };
        }

        /// <summary>
        /// Unlike the other wrappers, this copies no id, user or task-set fields; it keeps only the
        /// name and the shared registry element.
        /// </summary>
        public SearchRegistryHistoryEvent(Event e)
        {
            // EventId keeps its initial -1 and UserId keeps the current user's SID from the field
            // initializers, because nothing is copied from e.
            this.EventName = EventName.SearchRegistryHistory;
            // This is the same element instance as in e, so changes made through either event show
            // in both.
            this.AuxSearchRegistryHistory = e.AuxSearchRegistryHistory;
            this.SetParent(e.Parent);
        }

        /// <summary>
        /// Read-only access to the registry element without touching the Aux property.
        /// </summary>
        [JsonIgnore]
        public TaskElement SearchRegistryHistory => this.AuxSearchRegistryHistory;
    }
}
