/*
 * Maps one JSON entity named notificationSetting: a check flag stored as the strings on or off, an
 * optional size in gigabytes and a nested schedule. Callers use CheckState, which translates to
 * and from the raw string. The Update methods merge another instance into this one, plain values
 * first and the schedule separately.
 */
using System;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Schedule;
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Notifications
{
    [JsonObject]
    public class NotificationSetting :BCWipeFamilyJsonDalObject<NotificationSetting>
    {
        [JsonProperty(PropertyName = "checkState")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public string JsonCheckState
        {
            get;
            set;
        }

        /// <summary>
        /// Reads on as true, off as false and any other string, including null, as null. Setting
        /// null clears the raw string.
        /// </summary>
        [JsonIgnore]
        public bool? CheckState
        {
            get
            {
                switch (JsonCheckState)
                {
                    case "on":
                        return true;

                    case "off":
                        return false;

                    default:
                        return null;
                }
            }
            set
            {
                JsonCheckState = value == null ? null : (((bool)value) ? "on" : "off");
            }
        }

        [JsonProperty(PropertyName = "editSizeGB")]
        public double? SizeGB
        {
            get; set;
        }

        [JsonProperty(PropertyName = "schedule")]
        public Schedule.Schedule Schedule
        {
            get; set;
        }

        [JsonIgnore]
        public override string JsonEntityName
        {
            get
            {
                return "notificationSetting";
            }
        }

        /// <summary>
        /// Deep-copies the schedule. With no schedule here, a clone of the other's schedule is
        /// taken, so the two never share one. Otherwise the existing schedule is updated in place,
        /// values first and then references.
        /// </summary>
        public override void UpdateReferencePublicPropertiesFrom(NotificationSetting anotherObj)
        {
            if (Schedule == null)
            {
                if (anotherObj.Schedule != null)
                {
                    Schedule = anotherObj.Schedule.Clone();
                }
            }
            else
            {
                Schedule.UpdateValuePublicPropertiesFrom(anotherObj.Schedule);
                Schedule.UpdateReferencePublicPropertiesFrom(anotherObj.Schedule);
            }
        }

        public override void UpdateValuePublicPropertiesFrom(NotificationSetting anotherObj)
        {
            // Copies the raw string, so a value other than on or off is kept as it is.
            JsonCheckState = anotherObj.JsonCheckState;
            SizeGB = anotherObj.SizeGB;
        }

        public override void UpdateMetaPublicPropertiesFrom(NotificationSetting anotherObj)
        {
            
        }

        public NotificationSetting()
        {
            
        }

        public NotificationSetting(bool? checkState, double? sizeGb = null)
        {
            CheckState = checkState;
            SizeGB = sizeGb;
        }
    }
}
