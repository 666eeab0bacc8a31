/*
 * Models one user as it appears in JSON: the user's task sets and wiping schemes, held in raw
 * lists that serialization fills. Read-only views, lookups and add, remove and replace methods
 * work on those lists. SetParent and the add methods point each child back at this user.
 * UpdateReferencePublicPropertiesFrom merges another user into this one: schemes by name, task
 * sets by Id. A user whose Id equals IdSystem reads its history task set from the parent
 * ComputerState's current user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalsalio.UI.BCWipeGUI.Model.DAL.Interfaces;
using Jalsalio.UI.BCWipeGUI.Model.DAL.Task;
using Jalsalio.UI.MVVM.Model;
using Jalsalio.UI.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.Utils;
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipeGUI.Model.DAL
{
    /// <summary>
    /// A user is identified by its Id string. It also exposes its task sets as a generic child
    /// collection.
    /// </summary>
    public class User : BCWipeJsonDalObject<User>, IUniquelyIdentified, ICollectionContaining
    {
        /// <summary>
        /// Serialized as "userId". This Id is what GetUser in WipingSchemeEvent and the IdSystem
        /// check compare against.
        /// </summary>
        [JsonProperty("userId")]
        public string Id { get; set; } = "";

        [JsonIgnore]
        public string IdPropertyName { get; } = "Id";

        public const string IdLocal = "Local";

        /// <summary>
        /// A user with this Id has no history task set of its own. TaskSetUserHistory redirects to
        /// the parent ComputerState's current user.
        /// </summary>
        public const string IdSystem = "System";

        public User() { }

        public User(string id)
        { Id = id; }

        /// <summary>
        /// The backing list for JSON. It stays null until deserialization or the first AddTaskSet
        /// call creates it, so every reader here checks for null first.
        /// </summary>
        [JsonProperty("taskSets")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public IList<TaskSet> AuxTaskSets { get; set; }

        [JsonProperty("wipingSchemes")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public IList<WipingScheme> AuxWipingSchemes { get; set; }

        /// <summary>
        /// Exposes the same list object, not a copy, so it is null whenever AuxTaskSets is null.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<TaskSet> TaskSets => AuxTaskSets;

        /// <summary>
        /// A copy of the task sets typed as the base class; a null task set list yields null.
        /// </summary>
        [JsonIgnore]
        public ICollection<BCWipeJsonDalObject> Collection => TaskSets?.Cast<BCWipeJsonDalObject>().ToList();

        [JsonIgnore]
        public IEnumerable<WipingScheme> WipingSchemes => AuxWipingSchemes;

        [JsonIgnore]
        public override string JsonEntityName => "user";

        /// <summary>
        /// Re-parents every task set and wiping scheme to this user. It must be called after
        /// deserialization or replacing the lists, so the children point at this user and not at a
        /// stale or missing parent.
        /// </summary>
        public override void SetParent(BCWipeJsonDalObject obj)
        {
            base.SetParent(obj);
            if (AuxTaskSets != null)
                foreach (TaskSet ts in AuxTaskSets)
                    ts.SetParent(this);
            if (WipingSchemes != null)
                foreach (WipingScheme ws in WipingSchemes)
                    ws.SetParent(this);
        }

        /// <summary>
        /// Only the Id is a value property. Task sets and schemes are merged separately in
        /// UpdateReferencePublicPropertiesFrom.
        /// </summary>
        public override void UpdateValuePublicPropertiesFrom(User user) => Id = user.Id;

        /// <summary>
        /// The schemes are merged only when the source has a scheme list. If the source list is
        /// null, this user's schemes stay as they are. Schemes are matched by name: missing ones
        /// are added as clones, existing ones are updated in place, and ones absent from the source
        /// are dropped.
        /// </summary>
        public override void UpdateReferencePublicPropertiesFrom(User user)
        {
            if (user.WipingSchemes != null)
            {
                foreach (WipingScheme item in user.WipingSchemes)
                {
                    WipingScheme ws = GetWipingScheme(item.Name);
                    if (ws == null)
                    {
                        // AddWipingScheme stores a clone parented to this user, so the source
                        // user's scheme object is never shared.
                        AddWipingScheme(item);
                    }
                    else
                    {
                        ws.UpdateValuePublicPropertiesFrom(item);
                        ws.UpdateReferencePublicPropertiesFrom(item);
                    }
                }

                // Removals are gathered first and applied afterwards, because removing from the
                // list inside its own foreach would break the enumeration.
                List<WipingScheme> removed = new List<WipingScheme>();
                if (AuxWipingSchemes != null)
                {
                    foreach (WipingScheme item in AuxWipingSchemes)
                    {
                        WipingScheme ws = user.GetWipingScheme(item.Name);
                        if (ws == null)
                            removed.Add(item);
                    }
                    foreach (WipingScheme removedScheme in removed)
                    {
                        AuxWipingSchemes.Remove(removedScheme);
                    }
                }
            }

            // Task sets are merged only when the source has some. A null source list leaves this
            // user's task sets untouched.
            if (user.TaskSets != null)
            {
                // create the list if it is necessary
                if (AuxTaskSets == null)
                    AuxTaskSets = new List<TaskSet>();

                // Matches task sets by Id, and the merged result replaces the backing list.
                AuxTaskSets = BCWipeJsonDalObject<TaskSet>.UpdatedConcat(AuxTaskSets, user.AuxTaskSets, (TaskSet obj1, TaskSet obj2) => obj1.Id == obj2.Id);
            }
        }

        public override void UpdateMetaPublicPropertiesFrom(User anotherObj) { }

        [Obsolete("Not obsolete. Overriding is system-intended.")]
        public override User Clone()
        {
            // The base clone is taken first, and then the Id is copied onto it explicitly.
            User ret = base.Clone();
            ret.Id = Id;
            return ret;
        }

        /// <summary>
        /// Adds the task set to the collection.
        /// As the parameter is actually the child of the User, and the reference to the parent is lost,
        /// it is being prepended by Clone(). This guarantees the reference would be correct.
        /// </summary>
        /// <param name="taskSet"></param>
        public void AddTaskSet(TaskSet taskSet)
        {
            TaskSet clone = taskSet.Clone();
            clone.SetParent(this);
            // A new list has nothing to lock on yet, so the first add happens without the lock.
            if (AuxTaskSets == null)
            {
                AuxTaskSets = new List<TaskSet>();
                AuxTaskSets.Add(clone);
            }
            else
                lock (AuxTaskSets)
                {
                    AuxTaskSets.Add(clone);
                }
        }

        /// <summary>
        /// Expects the task set list to exist, since the loop reads AuxTaskSets without a null
        /// check. Only the first task set with a matching Id is removed.
        /// </summary>
        public void RemoveTaskSet(long taskSetId)
        {
            TaskSet subj = null;
            foreach (TaskSet item in AuxTaskSets)
            {
                if (item.Id == taskSetId)
                {
                    subj = item;
                    break;
                }
            }
            if (subj != null)
                lock (AuxTaskSets)
                {
                    AuxTaskSets.Remove(subj);
                }
        }

        /// <summary>
        /// The generic entry point for child collections. Only a TaskSet is accepted, and because
        /// it goes through AddTaskSet, the stored item is a clone rather than obj itself.
        /// </summary>
        public void Add(BCWipeJsonDalObject obj)
        {
            if (obj is TaskSet taskSet)
                AddTaskSet(taskSet);
            else throw new ArgumentException("Argument is not castable to the TaskSet class.", nameof(obj));
        }

        /// <summary>
        /// Returns the first task set with a matching Id, or null when none matches or the list is
        /// null.
        /// </summary>
        public TaskSet GetTaskSet(long id)
        {
            if (AuxTaskSets != null)
                foreach (TaskSet ts in AuxTaskSets)
                    if (ts.Id == id) return ts;

            return null;
        }

        /// <summary>
        /// Same search as GetTaskSet, but it writes into the ref argument. result is always
        /// overwritten, with null when nothing matches.
        /// </summary>
        public void GetTaskSetRef(long id, ref TaskSet result)
        {
            if (AuxTaskSets != null)
                foreach (TaskSet ts in AuxTaskSets)
                    if (ts.Id == id)
                    {
                        result = ts;
                        return;
                    }

            result = null;
        }

        /// <summary>
        /// Returns null when there are no task sets. Transparent wiping and swap file encryption
        /// always give a one-element array, whose element may be null. The four wipe types give the
        /// first set holding such a task, or null. Any other type throws NotImplementedException.
        /// </summary>
        public TaskSet[] GetTaskSets(TaskType taskType)
        {
            if (AuxTaskSets == null) return null;

            switch (taskType)
            {
                case TaskType.TransparentWiping:
                    {
                        TaskSet ret = null;
                        foreach (TaskSet item in AuxTaskSets)
                        {
                            // Only the first task of each set decides a match. A set whose
                            // transparent wiping task is second is skipped here.
                            if (item.Tasks.Count > 0 && item.Tasks[0].Type == TaskType.TransparentWiping)
                            {
                                ret = item;
                                break;
                            }
                        }

                        // The fallback looks up the set by its fixed display name when no set
                        // starts with a task of this type.
                        if (ret == null)
                            // get default one, one hardcoded with display name if ret is not found
                            foreach (TaskSet item in AuxTaskSets)
                            {
                                if (item.DisplayName == "transparentWipingTask")
                                {
                                    ret = item;
                                    break;
                                }
                            }

                        // The element is null when neither search found a set.
                        // TaskSetTransparentWiping and TaskSetSwapFileEncryption then return null.
                        return new TaskSet[] { ret };
                    }
                case TaskType.SwapFileEncryption:
                    {
                        TaskSet ret = null;
                        foreach (TaskSet item in AuxTaskSets)
                        {
                            if (item.Tasks.Count > 0 && item.Tasks[0].Type == TaskType.SwapFileEncryption)
                            {
                                ret = item;
                                break;
                            }
                        }

                        if (ret == null)
                            // get default one, one hardcoded with display name if ret is not found
                            foreach (TaskSet item in AuxTaskSets)
                            {
                                if (item.DisplayName == "swapFileEncryptionTask")
                                {
                                    ret = item;
                                    break;
                                }
                            }

                        return new TaskSet[] { ret };
                    }
                // Unlike the two cases above, this searches each set through GetTask instead of
                // checking only the first task, and it has no display-name fallback.
                case TaskType.WipeLocalHistory:
                    {
                        foreach (TaskSet item in AuxTaskSets)
                        {
                            var task = item.GetTask(TaskType.WipeLocalHistory);
                            if (task != null)
                                return new TaskSet[] { item };
                        }
                        break;
                    }
                case TaskType.WipeInternetHistory:
                    {
                        foreach (TaskSet item in AuxTaskSets)
                        {
                            var task = item.GetTask(TaskType.WipeInternetHistory);
                            if (task != null)
                                return new TaskSet[] { item };
                        }
                        break;
                    }
                case TaskType.DeleteWithWiping:
                    {
                        foreach (TaskSet item in AuxTaskSets)
                        {
                            var task = item.GetTask(TaskType.DeleteWithWiping);
                            if (task != null)
                                return new TaskSet[] { item };
                        }
                        break;
                    }
                case TaskType.WipeFreeSpace:
                    {
                        foreach (TaskSet item in AuxTaskSets)
                        {
                            var task = item.GetTask(TaskType.WipeFreeSpace);
                            if (task != null)
                                return new TaskSet[] { item };
                        }
                        break;
                    }
                default:
                    throw new NotImplementedException();
            }

            // Reached after the break in a wipe case whose loop found no matching set.
            return null;
        }

        public TaskSet this[long id] => GetTaskSet(id);

        [JsonIgnore]
        public TaskSet TaskSetUserHistory
        {
            get
            {
                // The system user's history lives on the current user. If the parent is not a
                // ComputerState, the result is null.
                if (Id == IdSystem)
                {
                    //Get from CurrentUser
                    ComputerState state = Parent as ComputerState;
                    if (state == null) return null;
                    return state.CurrentUser.TaskSetUserHistory;
                }else
                {

                    //Get Item with DisplayName "USER_HISTORY_TASK"
                    if (TaskSets == null) return null;
                    foreach (TaskSet item in TaskSets)
                    {
                        // The comparison ignores case through ToUpper, so a display name of
                        // "user_history_task" also matches.
                        if (item.DisplayName != null && item.DisplayName.ToUpper() == "USER_HISTORY_TASK")
                        {
                            return item;
                        }
                    }

                    return null;
                }   
            }
        }

        [JsonIgnore]
        public TaskSet TaskSetTransparentWiping
        {
            get
            {
                // Both a null array and an array holding null give null here.
                TaskSet[] t = GetTaskSets(TaskType.TransparentWiping);
                if (t != null && t.Length > 0)
                    return t[0];
                else return null;
            }
        }

        [JsonIgnore]
        public TaskSet TaskSetSwapFileEncryption => GetTaskSets(TaskType.SwapFileEncryption)?[0];

        /// <summary>
        /// The new Id is one above the current maximum and never below 1. For example, Ids {3, 7}
        /// give 8, and Ids {0} or {-2} give 1. An empty list also gives 1.
        /// </summary>
        public long GetNewTaskSetId()
        {
            // Max would throw on an empty list, so an empty or null list returns 1 first.
            if (AuxTaskSets == null || AuxTaskSets.Count == 0) return 1;
            long max = AuxTaskSets.Max(taskSet => taskSet.Id);
            if (max <= 0) return 1;
            else return max + 1;
        }

        /// <summary>
        /// Returns true when there are no task sets. It returns false as soon as any set has a
        /// status other than Assigned, Finished, IsNotStarted or Modified.
        /// </summary>
        public bool AreAllTaskSetsEditable()
        {
            if (TaskSets == null) return true;
            foreach (TaskSet item in TaskSets)
            {
                if (item.Status != TaskSetStatus.Assigned
                    && item.Status != TaskSetStatus.Finished
                    && item.Status != TaskSetStatus.IsNotStarted
                    && item.Status != TaskSetStatus.Modified)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Stores a clone parented to this user, so the caller's scheme object stays separate from
        /// this user's list.
        /// </summary>
        public void AddWipingScheme(WipingScheme wipingScheme)
        {
            WipingScheme clone = wipingScheme.Clone();
            clone.SetParent(this);
            if (AuxWipingSchemes == null)
                AuxWipingSchemes = new List<WipingScheme>();
            AuxWipingSchemes.Add(clone);
        }

        /// <summary>
        /// Returns the first scheme whose name matches exactly (case-sensitive), or null when none
        /// matches or the list is null.
        /// </summary>
        public WipingScheme GetWipingScheme(string name)
        {
            if (WipingSchemes != null)
                foreach (WipingScheme ws in WipingSchemes)
                    if (ws.Name == name) return ws;
            return null;
        }

        /// <summary>
        /// Empties the existing list and keeps the instance. A null list is left null.
        /// </summary>
        public void ClearWipingSchemes() => AuxWipingSchemes?.Clear();

        /// <summary>
        /// Sets the new wiping scheme by name. Receives the WipingScheme object and uses it.
        /// </summary>
        /// <param name="newWipingScheme">New wiping scheme to set.</param>
        /// <returns>true if such scheme was found, otherwise false.</returns>
        public bool SetWipingScheme(string name, WipingScheme newWipingScheme)
        {
            bool ret = false;
            // Locks the scheme list, so the list must already exist. Every entry with a matching
            // name is replaced by the same passed instance, which is stored without cloning and
            // then re-parented to this user.
            lock (AuxWipingSchemes)
            {
                for (int i = 0; i < AuxWipingSchemes.Count; i++)
                {
                    if (AuxWipingSchemes[i].Name == name)
                    {
                        AuxWipingSchemes[i] = newWipingScheme;
                        AuxWipingSchemes[i].SetParent(this);
                        ret = true;
                    }
                }
            }
            return ret;
        }

        public void UpdateWipingScheme(string name, WipingScheme newWipingScheme)
        {
            // This is the strict form of SetWipingScheme: it throws ArgumentException when no
            // scheme has the given name.
            if (!SetWipingScheme(name, newWipingScheme))
                throw new ArgumentException("Volume with Name " + name + " does not exist in the computer state", "uuid");
        }
    }
}
