/*
 * Converts a notification's type and its trigger between the enums code uses and the string codes
 * carried in JSON. Each typed property is a JsonIgnore view that reads and writes one raw string
 * field, and only the raw fields and ElementId are serialized. The getters fall back to Undefined
 * for any code they do not match, including null. Of the three update methods, only the value
 * update copies data from the other instance.
 */
using System;
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Notifications
{
    /// <summary>
    /// Links a notification type to the event that triggers it, optionally for one element.
    /// </summary>
    public class NotificationTriggerInfo : BCWipeFamilyJsonDalObject<NotificationTriggerInfo>
    {
        /// <summary>
        /// This raw code is what gets serialized. Code should set TypeId instead, which keeps the
        /// string within the known set.
        /// </summary>
        [JsonProperty(PropertyName = "notificationId")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public string JsonNotificationId
        {
            get;
            set;
        }

        /// <summary>
        /// This raw trigger code is the only form that reaches JSON. TriggerId is its typed view.
        /// </summary>
        [JsonProperty(PropertyName = "triggerId")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public string JsonTriggerId
        {
            get;
            set;
        }

        [JsonIgnore]
        public NotificationTypeId TypeId
        {
            get
            {
                // Matching is exact and case sensitive, so "DirtyFreeSpace" or "dirtyfreespace"
                // reads back as Undefined. A null code also falls through to default.
                switch (JsonNotificationId)
                {
                    case "dirtyFreeSpace":
                        return NotificationTypeId.DirtyFreeSpace;

                    case "browserHistory":
                        return NotificationTypeId.BrowserHistory;

                    // The wire code is spelled "juncFiles" and must stay so to match the service.
                    case "juncFiles":
                        return NotificationTypeId.JunkFiles;

                    case "privacyGuard":
                        return NotificationTypeId.PrivacyGuard;

                    case "volumesOnSSD":
                        return NotificationTypeId.VolumesOnSsd;

                    default:
                        return NotificationTypeId.Undefined;
                }
            }
            set
            {
                // Each mapped type round-trips. For example, setting PrivacyGuard stores
                // "privacyGuard", and the getter maps that back to PrivacyGuard.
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

                    case NotificationTypeId.VolumesOnSsd:
                        JsonNotificationId = "volumesOnSSD";
                        break;

                    // Undefined is written as an empty string, while an unknown trigger below is
                    // written as null.
                    default:
                        JsonNotificationId = string.Empty;
                        break;
                }
            }
        }

        [JsonIgnore]
        public NotificationTriggerType TriggerId
        {
            get
            {
                // A null or unmatched trigger code, including a differently cased spelling, reads
                // back as Undefined.
                switch (JsonTriggerId)
                {
                    case "sizeExceeds":
                        return NotificationTriggerType.SizeExceeds;

                    case "stopProcessMonitor":
                        return NotificationTriggerType.StopProcessMonitor;

                    // The wire code is spelled "sysDriveFreeSpaceSizeLessThen" and must match the
                    // service exactly.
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
                // Each mapped trigger round-trips. For example, FreeSpaceSizeLessThan writes
                // "sysDriveFreeSpaceSizeLessThen", which the getter maps back to
                // FreeSpaceSizeLessThan.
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
                    case NotificationTriggerType.StartTaskBySchedule:
                        JsonTriggerId = "startTaskBySchedule";
                        break;

                    case NotificationTriggerType.WipedDataSizeExceeds:
                        JsonTriggerId = "wipedDataSizeExceeds";
                        break;

                    default:
                        // The stored null reads back as Undefined, so Undefined still round-trips
                        // even though the type setter writes an empty string instead.
                        JsonTriggerId = null;
                        break;
                }
            }
        }

        /// <summary>
        /// Serialized and copied as is, with no mapping or validation.
        /// </summary>
        [JsonProperty(PropertyName = "elementId")]
        public string ElementId
        {
            get; set;
        }

        [JsonIgnore]
        public override string JsonEntityName
        {
            get
            {
                return "notificationTriggerInfo";
            }
        }


        /// <summary>
        /// Only re-applies the current parent; nothing is copied from the other object.
        /// </summary>
        public override void UpdateReferencePublicPropertiesFrom(NotificationTriggerInfo anotherObj)
        {
            // anotherObj is never read here, so a null argument does not fail at this point.
            SetParent(Parent);
        }

        /// <summary>
        /// Raw codes are copied, so unrecognised notification or trigger codes survive the copy.
        /// </summary>
        public override void UpdateValuePublicPropertiesFrom(NotificationTriggerInfo anotherObj)
        {
            // anotherObj is dereferenced here, so a null argument throws a NullReferenceException
            // before any field is copied.
            JsonNotificationId = anotherObj.JsonNotificationId;
            JsonTriggerId = anotherObj.JsonTriggerId;
            ElementId = anotherObj.ElementId;
        }

        /// <summary>
        /// Left empty, so a meta update copies nothing from the other object.
        /// </summary>
        public override void UpdateMetaPublicPropertiesFrom(NotificationTriggerInfo anotherObj)
        {
            
        }
    }
}
