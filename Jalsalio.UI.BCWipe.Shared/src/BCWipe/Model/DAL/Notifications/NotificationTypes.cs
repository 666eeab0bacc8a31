/*
 * Holds the notification settings that are read from and written to JSON: four single
 * NotificationType entries and a list of per-volume entries for SSDs.
 * UpdateReferencePublicPropertiesFrom merges another instance into this one. A single entry that
 * is missing here is taken as a Clone of the incoming one. One present on both sides gets the
 * incoming value properties and then its reference properties. The SSD list is merged through
 * UpdatedConcat, where two entries match by their SsdVolumePaths. SetParent then makes this object
 * the parent of every child entry.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using System.Collections.Generic;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Schedule;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Notifications
{
    [JsonObject]
    public class NotificationTypes : BCWipeFamilyJsonDalObject<NotificationTypes>
    {
        /// <summary>
        /// The JSON key is spelled "juncFiles", unlike the property, and existing JSON only binds
        /// if that key stays as written.
        /// </summary>
        [JsonProperty(PropertyName = "juncFiles")]
        public NotificationType JunkFiles { get; set; }

        [JsonProperty(PropertyName = "browserHistory")]
        public NotificationType BrowserHistory { get; set; }

        [JsonProperty(PropertyName = "dirtyFreeSpace")]
        public NotificationType DirtyFreeSpace { get; set; }

        [JsonProperty(PropertyName = "privacyGuard")]
        public NotificationType PrivacyGuard { get; set; }

        [JsonProperty(PropertyName = "volumesOnSSD")]
        public IList<NotificationType> VolumesOnSsd { get; set; }

        [JsonIgnore]
        public override string JsonEntityName => "notifications";

        public override void UpdateReferencePublicPropertiesFrom(NotificationTypes anotherObj)
        {
            // A null on the incoming side never clears a local entry; the local one is kept
            // untouched.
            if (JunkFiles == null)
            {
                if (anotherObj.JunkFiles != null)
                {
                    // A Clone is stored rather than the incoming reference.
                    JunkFiles = anotherObj.JunkFiles.Clone();
                }
            }
            else if (anotherObj.JunkFiles != null)
            {
                // Value properties are copied before reference properties, and the same order is
                // used for every single entry below.
                JunkFiles.UpdateValuePublicPropertiesFrom(anotherObj.JunkFiles);
                JunkFiles.UpdateReferencePublicPropertiesFrom(anotherObj.JunkFiles);
            }

            if (BrowserHistory == null)
            {
                if (anotherObj.BrowserHistory != null)
                {
                    BrowserHistory = anotherObj.BrowserHistory.Clone();
                }
            }
            else if (anotherObj.BrowserHistory != null)
            {
                BrowserHistory.UpdateValuePublicPropertiesFrom(anotherObj.BrowserHistory);
                BrowserHistory.UpdateReferencePublicPropertiesFrom(anotherObj.BrowserHistory);
            }

            if (DirtyFreeSpace == null)
            {
                if (anotherObj.DirtyFreeSpace != null)
                {
                    DirtyFreeSpace = anotherObj.DirtyFreeSpace.Clone();
                }
            }
            else if (anotherObj.DirtyFreeSpace != null)
            {
                DirtyFreeSpace.UpdateValuePublicPropertiesFrom(anotherObj.DirtyFreeSpace);
                DirtyFreeSpace.UpdateReferencePublicPropertiesFrom(anotherObj.DirtyFreeSpace);
            }

            if (PrivacyGuard == null)
            {
                if (anotherObj.PrivacyGuard != null)
                {
                    PrivacyGuard = anotherObj.PrivacyGuard.Clone();
                }
            }
            else if (anotherObj.PrivacyGuard != null)
            {
                PrivacyGuard.UpdateValuePublicPropertiesFrom(anotherObj.PrivacyGuard);
                PrivacyGuard.UpdateReferencePublicPropertiesFrom(anotherObj.PrivacyGuard);
            }

            if (VolumesOnSsd == null)
            {
                // An incoming list that is null or empty leaves the local list null.
                if (anotherObj.VolumesOnSsd != null
                    && anotherObj.VolumesOnSsd.Count > 0)
                {
                    // The List constructor copies the list itself, but its elements are the same
                    // NotificationType objects as in the incoming list.
                    VolumesOnSsd = new List<NotificationType>(anotherObj.VolumesOnSsd);
                }
            }
            else
            {
                // Two entries count as the same volume when their SsdVolumePaths hold equal
                // elements in the same order. SequenceEqual throws ArgumentNullException if either
                // sequence is null.
                bool IsTheSame(NotificationType obj1, NotificationType obj2) => obj1.SsdVolumePaths.SequenceEqual(obj2.SsdVolumePaths) && obj2.SsdVolumePaths.SequenceEqual(obj1.SsdVolumePaths);
                
                // The local list exists but is empty, so the incoming entries are merged into a
                // fresh empty list.
                if (VolumesOnSsd.Count <= 0)
                {
                    VolumesOnSsd = BCWipeFamilyJsonDalObject<NotificationType>.UpdatedConcat(new List<NotificationType>(), anotherObj.VolumesOnSsd, IsTheSame);
                }
                else if (anotherObj.VolumesOnSsd == null
                    || anotherObj.VolumesOnSsd.Count <= 0)
                {
                    // When the incoming list is null or empty, the local list is merged with an
                    // empty list in its place.
                    VolumesOnSsd = BCWipeFamilyJsonDalObject<NotificationType>.UpdatedConcat(VolumesOnSsd, new List<NotificationType>(), IsTheSame);
                }
                else
                {
                    // Both lists have entries, so the incoming entries are merged against the
                    // local ones using IsTheSame.
                    VolumesOnSsd = BCWipeFamilyJsonDalObject<NotificationType>.UpdatedConcat(VolumesOnSsd, anotherObj.VolumesOnSsd, IsTheSame);
                }
            }
        }

        /// <summary>
        /// Value and meta updates do nothing at this level; all merging happens in
        /// UpdateReferencePublicPropertiesFrom.
        /// </summary>
        public override void UpdateValuePublicPropertiesFrom(NotificationTypes anotherObj)
        {
        }

        public override void UpdateMetaPublicPropertiesFrom(NotificationTypes anotherObj)
        {
        }

        /// <summary>
        /// The merge above does not call this itself, so entries it adds only get this object as
        /// their parent once SetParent runs. Null entries in the SSD list are skipped.
        /// </summary>
        public override void SetParent(Jalsalio.UI.MVVM.Model.DAL.Json.JsonDalObject obj)
        {
            base.SetParent(obj);

            JunkFiles?.SetParent(this);
            BrowserHistory?.SetParent(this);
            DirtyFreeSpace?.SetParent(this);
            PrivacyGuard?.SetParent(this);
            if (VolumesOnSsd != null)
            {
                foreach (NotificationType n in VolumesOnSsd)
                {
                    n?.SetParent(this);
                }
            }
        }
    }
}
