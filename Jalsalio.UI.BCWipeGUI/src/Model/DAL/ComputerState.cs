/*
 * Models one computer's state as a JSON object: an event id, a state type stored as a fixed
 * string, and lists of users and volumes, plus license information kept only in memory. Users are
 * looked up by Id, either the pseudo-ids "Local" and "System" or the current user's SID. Volumes
 * are looked up by Uuid. The add methods insert clones parented to this state, while the set and
 * update methods put in the given object itself and parent it. The base-class update methods merge
 * another state into this one: value updates copy id and type, reference updates merge the two
 * lists by key, and metadata updates copy the license info.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Jalsalio.UI.BCWipeGUI.Model.DAL.Interfaces;
using Jalsalio.UI.BCWipeGUI.Model.DAL.Task;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.Utils;
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipeGUI.Model.DAL
{
    public class ComputerState : BCWipeJsonDalObject<ComputerState>, IEvent
    {
        private const string JsonTypeEntireAll = "entireAll";
        private const string JsonTypeEntireCheckedOnly = "entireAllCheckedOnly";
        private const string JsonTypeDifference = "difference";
        private const string JsonTypeSaveTask = "saveTask";

        /// <summary>
        /// One shared instance with EventId -1, an empty JsonType (so Type reads None) and null
        /// user and volume lists.
        /// </summary>
        public static readonly ComputerState Default = new ComputerState();

        /// <summary>
        /// Starts at -1 for states built by the constructor; Clone and
        /// UpdateValuePublicPropertiesFrom copy it from another state.
        /// </summary>
        [JsonProperty(PropertyName = "eventId")]
        public long EventId { get; set; } = -1;

        /// <summary>
        /// Not serialized; it moves between instances only through UpdateMetaPublicPropertiesFrom,
        /// which makes both refer to the same LicenseInfo object.
        /// </summary>
        [JsonIgnore] public LicenseInfo MetaLicenseInfo { get; set; }

        /// <summary>
        /// A low level JSON serialization code, should not be called directly
        /// </summary>
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        [JsonProperty(PropertyName = "users")]
        public IList<User> AuxUsers { get; set; }

        /// <summary>
        /// A low level JSON serialization code, should not be called directly
        /// </summary>
        [JsonProperty(PropertyName = "volumes")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public IList<Volume> AuxVolumes { get; set; }

        /// <summary>
        /// A low level JSON serialization code, should not be called directly
        /// </summary>
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        [JsonProperty(PropertyName = "type")]
        public string JsonType { get; set; } = string.Empty;

        /// <summary>
        /// Maps JsonType to the enum: "difference" reads as Difference, and anything unrecognised,
        /// including the initial empty string, reads as None. Setting None or an unnamed value
        /// writes an empty string, not null, unlike the periodicity wrappers in AppSettings.
        /// </summary>
        [JsonIgnore]
        public ComputerStateType Type
        {
            get
            {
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
                    default:
                        JsonType = string.Empty;
                        break;
                }
            }
        }

        /// <summary>
        /// Read-only views that return the Aux list objects themselves, or null when no list has
        /// been loaded or created.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<Volume> Volumes
        {
            get { return AuxVolumes; }
        }

        [JsonIgnore]
        public IEnumerable<User> Users
        {
            get { return AuxUsers; }
        }

        /// <summary>
        /// Recomputed from the file system on every read. If the assembly sits in X\Y, the check
        /// looks for X\&lt;DirectoryNameEnterpriseShared&gt; and for the client file inside it. The
        /// result is true only when both exist and Users contains a user with Id "System".
        /// </summary>
        [JsonIgnore]
        public bool IsJcmManaged
        {
            get
            {
                var check = Path.Combine(Directory.GetParent(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)).FullName, Utils.DirectoryNameEnterpriseShared);
                if (!Directory.Exists(check))
                {
                    return false;
                }
                if (!File.Exists(Path.Combine(check, Utils.FileNameEnterpriseClient)) || SystemUser == null)
                {
                    return false;
                }
                return true;
            }
        }

        [JsonIgnore]
        public User LocalUser => GetUser("Local");

        [JsonIgnore]
        public User SystemUser => GetUser("System");

        [JsonIgnore]
        public User CurrentUser => GetUser(UserUtils.GetCurrentUserSID());

        /// <summary>
        /// Linear scan returning the first user whose Id equals sid exactly (ordinal,
        /// case-sensitive); returns null when Users is null or nothing matches.
        /// </summary>
        public User GetUser(string sid)
        {
            if (Users != null)
            {
                foreach (var user in Users)
                {
                    if (user.Id == sid)
                    {
                        return user;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Replaces existing user having the specified SID with the "new user"
        /// </summary>
        public bool SetUser(string sid, User newUser)
        {
            // Replaces every entry with a matching Id, not just the first, and installs newUser
            // itself rather than a clone, parenting it to this state. With duplicate ids, the same
            // instance ends up at several positions. AuxUsers must already be non-null.
            var replaced = false;
            for (var i = 0; i < AuxUsers.Count; i++)
            {
                if (AuxUsers[i].Id == sid)
                {
                    AuxUsers[i] = newUser;
                    AuxUsers[i].SetParent(this);
                    replaced = true;
                }
            }
            return replaced;
        }

        /// <summary>
        /// Adds user.Clone() rather than the passed instance, parents that clone here, and creates
        /// the list on first use.
        /// </summary>
        public void AddUser(User user)
        {
            var newUser = user.Clone();
            newUser.SetParent(this);
            if (AuxUsers == null)
            {
                AuxUsers = new List<User>();
            }
            AuxUsers.Add(newUser);
        }

        /// <summary>
        /// Strict form of SetUser: throws ArgumentException naming the sid parameter when no user
        /// has that Id.
        /// </summary>
        public void UpdateUser(string sid, User newUser)
        {
            if (!SetUser(sid, newUser))
            {
                throw new ArgumentException($"User with SID {sid} does not exist in the computer state", nameof(sid));
            }
        }

        /// <summary>
        /// If this state has no list yet, it receives clones of the other state's users. Otherwise
        /// the two lists are combined by UpdatedConcat, pairing users with equal Id. When the other
        /// list is null and this one exists, nothing changes.
        /// </summary>
        private void UpdateUsersFrom(ComputerState anotherObj)
        {
            if (AuxUsers == null)
            {
                AuxUsers = new List<User>();
                if (anotherObj.Users != null)
                {
                    foreach (var user in anotherObj.Users)
                    {
                        AddUser(user);
                    }
                }
            }
            else if (anotherObj.AuxUsers != null)
            {
                AuxUsers = BCWipeJsonDalObject<User>.UpdatedConcat(AuxUsers, anotherObj.AuxUsers, (obj1, obj2) => obj1.Id == obj2.Id);
            }
        }

        /// <summary>
        /// Returns the first volume with an equal Uuid, or null when none matches. Volumes must be
        /// non-null, because LINQ FirstOrDefault rejects a null source.
        /// </summary>
        public Volume GetVolume(string uuid)
        {
            return Volumes.FirstOrDefault(volume => volume.Uuid == uuid);
        }

        /// <summary>
        /// Replaces existing volume having the specified UUID with the "new volume"
        /// </summary>
        public bool SetVolume(string uuid, Volume newVolume)
        {
            // Same replacement rules as SetUser, keyed on Uuid: every match is replaced by the
            // given instance, which is parented here. AuxVolumes must already be non-null.
            var replaced = false;
            for (var i = 0; i < AuxVolumes.Count; i++)
            {
                if (AuxVolumes[i].Uuid == uuid)
                {
                    AuxVolumes[i] = newVolume;
                    AuxVolumes[i].SetParent(this);
                    replaced = true;
                }
            }
            return replaced;
        }

        public void UpdateVolume(string uuid, Volume newVolume)
        {
            if (!SetVolume(uuid, newVolume))
            {
                throw new ArgumentException($"Volume with UUID {uuid} does not exist in the computer state", nameof(uuid));
            }
        }

        /// <summary>
        /// Volume counterpart of UpdateUsersFrom: it clones into a fresh list, or merges through
        /// UpdatedConcat pairing entries by Uuid.
        /// </summary>
        private void UpdateVolumesFrom(ComputerState anotherObj)
        {
            if (AuxVolumes == null)
            {
                AuxVolumes = new List<Volume>();
                if (anotherObj.Volumes != null)
                {
                    foreach (var volume in anotherObj.Volumes)
                    {
                        AddVolume(volume);
                    }
                }
            }
            else if (anotherObj.AuxVolumes != null)
            {
                AuxVolumes = BCWipeJsonDalObject<Volume>.UpdatedConcat(AuxVolumes, anotherObj.AuxVolumes, (obj1, obj2) => obj1.Uuid == obj2.Uuid);
            }

        }

        public void AddVolume(Volume volume)
        {
            var newVolume = volume.Clone();
            newVolume.SetParent(this);
            if (AuxVolumes == null)
            {
                AuxVolumes = new List<Volume>();
            }
            AuxVolumes.Add(newVolume);
        }


        /// <summary>
        /// Both task sets come from the "Local" user and are null when Users has no such entry.
        /// </summary>
        [JsonIgnore]
        public TaskSet TaskSetTransparentWiping => LocalUser?.TaskSetTransparentWiping;

        [JsonIgnore]
        public TaskSet TaskSetSwapFileEncryption => LocalUser?.TaskSetSwapFileEncryption;

        public ComputerState()
        {
        }

        #region Implementation of IBCWipeJSONDALObject

        [JsonIgnore]
        public override string JsonEntityName => "computerState";

        /// <summary>
        /// Type is copied through the enum wrapper, so an unrecognised JsonType in cs, such as
        /// "foo", becomes None here and is stored as an empty string.
        /// </summary>
        public override void UpdateValuePublicPropertiesFrom(ComputerState cs)
        {
            EventId   = cs.EventId;
            Type      = cs.Type;
        }

        /// <summary>
        /// Users are merged first, then volumes; neither step reads the other's result.
        /// </summary>
        public override void UpdateReferencePublicPropertiesFrom(ComputerState anotherObj)
        {
            UpdateUsersFrom(anotherObj);
            UpdateVolumesFrom(anotherObj);
        }

        public override void UpdateMetaPublicPropertiesFrom(ComputerState anotherObj)
        {
            MetaLicenseInfo = anotherObj.MetaLicenseInfo;
        }

        [Obsolete("Not obsolete. Overriding is system-intended.")]
        public override ComputerState Clone()
        {
            // EventId is assigned on the clone after base.Clone returns, so the copy carries this
            // state's id.
            var clone = base.Clone();
            clone.EventId = EventId;
            return clone;
        }

        #endregion

        /// <summary>
        /// Empties the existing lists in place and leaves null lists null; EventId, Type and
        /// MetaLicenseInfo are kept.
        /// </summary>
        public void Clear()
        {
            AuxUsers?.Clear();
            AuxVolumes?.Clear();
        }
    }
}
