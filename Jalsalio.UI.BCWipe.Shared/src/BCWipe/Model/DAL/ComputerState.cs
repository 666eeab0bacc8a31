/*
 * Models the root JSON entity "computerState": lists of users, volumes and drives, plus an event
 * id and a string type tag that the Type property maps to ComputerStateType. Users are found by Id
 * (for example "Local", "System" or the current user's SID) and volumes by Uuid. Set/Update
 * methods replace matching entries in place, and Add methods append parented clones. A merge
 * copies EventId and Type as values, then merges the user and volume lists by key through
 * UpdatedConcat and rebuilds the drive list from the other state. SetParent and
 * BuildParentStructure make this object the parent of its users and volumes.
 */
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Interfaces;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;
using Jalsalio.UI.MVVM;
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Jalsalio.UI.Windows;
using Jalsalio.UI.Windows.Diagnostics;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL
{
    public class ComputerState : BCWipeFamilyJsonDalObject<ComputerState>, IEvent
    {
        #region --[ IEvent ]-----------------------------------------------------
        /// <summary>
        /// Starts at -1 until it is assigned or copied in by UpdateValuePublicPropertiesFrom.
        /// </summary>
        [JsonProperty(PropertyName = "eventId")]
        public long EventId { get; set; } = -1;
        #endregion 

        [JsonIgnore]
        public TaskManagerServiceModel Model { get; set; }

        [JsonIgnore]
        public bool IsInitializedByModel
        {
            // Count() >= 0 holds for any non-null sequence. This therefore reports whether the
            // local user or the current user has a non-null WipingSchemes collection.
            get => this.LocalUser?.WipingSchemes != null && this.LocalUser.WipingSchemes.Count() >= 0
                || this.CurrentUser?.WipingSchemes != null && this.CurrentUser.WipingSchemes.Count() >= 0;
        }

        [JsonProperty(PropertyName = "users")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public IList<User> InternalUsers { get; set; }

        [JsonProperty(PropertyName = "volumes")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public IList<Volume> InternalVolumes { get; set; }

        [JsonProperty(PropertyName = "drives")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public IList<Drive> InternalDrives { get; set; }

        /// <summary>
        /// Raw wire tag. The default empty string reads back through Type as
        /// ComputerStateType.None.
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public string JsonType { get; set; } = string.Empty;

        /// <summary>
        /// Wire values that the Type property translates to and from ComputerStateType.
        /// </summary>
        const string JsonTypeEntireAll = "entireAll";
        const string JsonTypeEntireCheckedOnly = "entireAllCheckedOnly";
        const string JsonTypeDifference = "difference";
        const string JsonTypeSaveTask = "saveTask";

        [JsonIgnore]
        public ComputerStateType Type
        {
            get
            {
                // An unknown or empty tag maps to None instead of throwing.
                switch (JsonType)
                {
                    case JsonTypeEntireAll:
                        return ComputerStateType.EntireAll;
                    case JsonTypeEntireCheckedOnly:
                        return ComputerStateType.EntireCheckedOnly;
                    case JsonTypeDifference:
                        return ComputerStateType.Difference;
                    case JsonTypeSaveTask:
                        return ComputerStateType.SaveTask;
                    default:
                        return ComputerStateType.None;
                }
            }
            set
            {
                switch (value)
                {
                    case ComputerStateType.EntireAll:
                        JsonType = JsonTypeEntireAll;
                        break;
                    case ComputerStateType.EntireCheckedOnly:
                        JsonType = JsonTypeEntireCheckedOnly;
                        break;
                    case ComputerStateType.Difference:
                        JsonType = JsonTypeDifference;
                        break;
                    case ComputerStateType.SaveTask:
                        JsonType = JsonTypeSaveTask;
                        break;
                    // None, and any value not listed, writes an empty string, which reads back as
                    // None.
                    default:
                        JsonType = string.Empty;
                        break;
                }
            }
        }

        [JsonIgnore]
        public IEnumerable<Volume> Volumes
        {
            // Exposes the same list instance as the serialized property, and is null when nothing
            // was loaded.
            get => this.InternalVolumes;
        }

        [JsonIgnore]
        public IEnumerable<User> Users
        {
            get
            {
                return InternalUsers;
            }
        }

        [JsonIgnore]
        public IEnumerable<Drive> Drives
        {
            get
            {
                return InternalDrives;
            }
        }
        
        [JsonIgnore]
        public User LocalUser
        {
            // "Local" and "System" are fixed ids, matched with the same Id comparison as SIDs.
            get { return GetUser("Local"); }
        }

        [JsonIgnore]
        public User SystemUser
        {
            get { return GetUser("System"); }
        }

        [JsonIgnore]
        public User CurrentUser
        {
            // Looks up the user whose Id equals the SID returned by
            // UserIdentities.GetCurrentUserSID.
            get { return GetUser(UserIdentities.GetCurrentUserSID()); }
        }

        /// <summary>
        /// Linear scan that returns the first user whose Id matches. Returns null when the list is
        /// null or nothing matches.
        /// </summary>
        public User GetUser(string sid)
        {
            if (Users != null)
            {
                foreach (User u in Users)
                {
                    if (u.Id == sid)
                    {
                        return u;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Requires a non-null InternalUsers. Every matching slot receives the same newUser
        /// instance, not a clone, and is reparented to this state.
        /// </summary>
        public bool SetUser(string sid, User newUser)
        {
            bool isSet = false;
            for (int i = 0; i < InternalUsers.Count; i++)
            {
                if (InternalUsers[i].Id == sid)
                {
                    InternalUsers[i] = newUser;
                    InternalUsers[i].SetParent(this);
                    isSet = true;
                }
            }
            return isSet;
        }

        public void AddUser(User user)
        {
            // The list receives a clone parented to this state, not the caller's instance.
            User newUser = user.Clone();
            newUser.SetParent(this);
            if (InternalUsers == null)
            {
                InternalUsers = new List<User>();
            }
            InternalUsers.Add(newUser);
        }

        public void UpdateUser(string sid, User newUser)
        {
            // Turns a missed SID into an ArgumentException naming the SID.
            if (!SetUser(sid, newUser))
            {
                throw new ArgumentException("User with SID " + sid + " does not exist in the computer state", "sid");
            }
        }

        /// <summary>
        /// When this state has no users, it builds the list from clones of the other's users.
        /// Otherwise it merges the two lists, matching entries by Id. When the other list is null,
        /// the existing list is left as is.
        /// </summary>
        private void UpdateUsersFrom(ComputerState anotherObj)
        {
            if (InternalUsers == null)
            {
                InternalUsers = new List<User>();
                if (anotherObj.Users != null)
                {
                    foreach (User u in anotherObj.Users)
                    {
                        AddUser(u);
                    }
                }
            }
            else
            {
                if (anotherObj.InternalUsers != null)
                {
                    InternalUsers = BCWipeFamilyJsonDalObject<User>.UpdatedConcat(InternalUsers, anotherObj.InternalUsers, (obj1, obj2) => { return (obj1.Id == obj2.Id); });
                }
            }
        }

        /// <summary>
        /// Requires a non-null InternalUsers, and stops at the first user whose RemoveTaskSet
        /// returns true.
        /// </summary>
        public bool RemoveTaskSet(long taskSetId)
        {
            foreach (User u in InternalUsers)
            {
                if (u.RemoveTaskSet(taskSetId))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Requires a non-null Volumes list. Returns the first volume with an exactly equal Uuid,
        /// or null.
        /// </summary>
        public Volume GetVolume(string uuid)
        {
            foreach (Volume v in Volumes)
            {
                if (v.Uuid == uuid)
                {
                    return v;
                }
            }
            return null;
        }

        /// <summary>
        /// Same rules as SetUser, keyed by Uuid: every match is replaced by the same instance and
        /// reparented.
        /// </summary>
        public bool SetVolume(string uuid, Volume newVolume)
        {
            bool isSet = false;
            for (int i = 0; i < InternalVolumes.Count; i++)
            {
                if (InternalVolumes[i].Uuid == uuid)
                {
                    InternalVolumes[i] = newVolume;
                    InternalVolumes[i].SetParent(this);
                    isSet = true;
                }
            }
            return isSet;
        }

        public void UpdateVolume(string uuid, Volume newVolume)
        {
            if (!SetVolume(uuid, newVolume))
            {
                throw new ArgumentException("Volume with UUID " + uuid + " does not exist in the computer state", "uuid");
            }
        }

        /// <summary>
        /// Follows the same pattern as UpdateUsersFrom, with volumes matched by Uuid.
        /// </summary>
        private void UpdateVolumesFrom(ComputerState anotherObj)
        {
            if (InternalVolumes == null)
            {
                InternalVolumes = new List<Volume>();
                if (anotherObj.Volumes != null)
                {
                    foreach (Volume iv in anotherObj.Volumes)
                    {
                        AddVolume(iv);
                    }
                }
            }
            else
            {
                if (anotherObj.InternalVolumes != null)
                {
                    InternalVolumes = BCWipeFamilyJsonDalObject<Volume>.UpdatedConcat(InternalVolumes, anotherObj.InternalVolumes, (obj1, obj2) => { return (obj1.Uuid == obj2.Uuid); });
                }
            }
        }

        private void UpdateDrivesFrom(ComputerState anotherObj)
        {
            // A null drive list on the other state leaves this one untouched. Otherwise the list
            // is replaced wholesale by clones, with no key-based merge.
            if (anotherObj.Drives == null)
                return;

            InternalDrives = new List<Drive>();
            foreach (Drive iv in anotherObj.Drives)
            {
                AddDrive(iv);
            }
        }

        public void AddVolume(Volume volume)
        {
            Volume newVolume = volume.Clone();
            newVolume.SetParent(this);
            if (InternalVolumes == null)
            {
                InternalVolumes = new List<Volume>();
            }
            InternalVolumes.Add(newVolume);
        }

        public void AddDrive(Drive drive)
        {
            Drive newDrive = drive.Clone();
            newDrive.SetParent(this);
            if (InternalDrives == null)
            {
                InternalDrives = new List<Drive>();
            }
            InternalDrives.Add(newDrive);
        }

        [JsonIgnore]
        public TaskSet TaskSetTransparentWiping
        {
            // Null when there is no "Local" user.
            get { return LocalUser?.TaskSetTransparentWiping; }
        }

        [JsonIgnore]
        public TaskSet TaskSetSwapFileEncryption
        {
            get { return LocalUser?.TaskSetSwapFileEncryption; }
        }

        public ComputerState()
        {
        }

        [JsonIgnore]
        [SuppressMessage("Usage", "CA2214:Do not call overridable methods in constructors", Justification = "<Pending>")]
        public override string JsonEntityName
        {
            get
            {
                return "computerState";
            }
        }

        /// <summary>
        /// Type is copied through the property, so an unrecognized tag on cs arrives here as an
        /// empty string.
        /// </summary>
        public override void UpdateValuePublicPropertiesFrom(ComputerState cs)
        {
            this.EventId = cs.EventId;
            this.Type = cs.Type;
        }

        public override void UpdateReferencePublicPropertiesFrom(ComputerState anotherObj)
        {
            // Users, then volumes, then drives. Each helper reads only the other state's matching
            // list.
            UpdateUsersFrom(anotherObj);
            UpdateVolumesFrom(anotherObj);
            UpdateDrivesFrom(anotherObj);
        }

        public override void UpdateMetaPublicPropertiesFrom(ComputerState anotherObj)
        {
        }

        [SuppressMessage("Usage", "CA2214:Do not call overridable methods in constructors", Justification = "<Pending>")]
        public override void SetParent(JsonDalObject obj)
        {
            // The base parent is set first, then each user and volume gets this state as its
            // parent.
            base.SetParent(obj);
            if (Users != null)
            {
                foreach (User u in Users)
                {
                    u.SetParent(this);
                }
            }
            if (Volumes != null)
            {
                foreach (Volume v in Volumes)
                {
                    v.SetParent(this);
                }
            }
        }

        [SuppressMessage("Usage", "CA2214:Do not call overridable methods in constructors", Justification = "<Pending>")]
        public override void BuildParentStructure()
        {
            base.BuildParentStructure();
            // Once the base structure is built, SetParent is re-run with the existing parent so
            // the children point at this state.
            SetParent(Parent);
        }

        public void Clear()
        {
            // Empties the user and volume lists but keeps the list instances. Drives and EventId
            // are left as they are.
            this.InternalUsers?.Clear();
            this.InternalVolumes?.Clear();
        }

        public static ComputerState GetDefault()
        {
            // Returns a fresh state with null lists, EventId -1 and Type None.
            return new ComputerState();
        }
    }
}
