/*
 * Keeps one account's task sets and wiping schemes in two JSON-backed lists, exposed to callers as
 * read-only enumerations. Objects are cloned as they are added, and each clone is parented to this
 * user, so the lists never share instances with the caller. The two UpdateFrom methods merge
 * another User into this one: schemes are matched by name, and task sets by Id through
 * UpdatedConcat. Lookups scan the lists in order and return the first match. GetTaskSets also
 * picks a set by the type of its tasks.
 */
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Interfaces;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;
using Jalsalio.UI.MVVM.Model;
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL
{
	/// <summary>
	/// One account's task sets and wiping schemes; Id holds the user SID or IdLocal/IdSystem.
	/// </summary>
	public class User
		: BCWipeFamilyJsonDalObject<User>, IUniquelyIdentified, ICollectionContaining
	{
		public const string IdLocal			= "Local";
		public const string IdSystem		= "System";
		
		[JsonProperty(PropertyName = "taskSets")]
		[Obsolete("A low level JSON serialization code, should not be called directly")]
		public IList<TaskSet> InternalTaskSets { get; set; }

		[JsonProperty(PropertyName = "wipingSchemes")]
		[Obsolete("A low level JSON serialization code, should not be called directly")]
		public IList<WipingScheme> InternalWipingSchemes { get; set; }

		[JsonProperty(PropertyName = "userId")]
		public string Id { get; set; }

		[JsonIgnore]
		public IEnumerable<TaskSet> TaskSets
		{	get
			{	return InternalTaskSets;  }
		}
		
		[JsonIgnore]
		public ICollection<BCWipeFamilyJsonDalObject> Collection
		{
			get
			{
				// Builds a new list on every read, so adding to the returned collection does not
				// change the user's task sets. It is null while InternalTaskSets is null.
				return TaskSets?.Cast<BCWipeFamilyJsonDalObject>().ToList();
			}
		}
		
		
		
		[JsonIgnore]
		public IEnumerable<WipingScheme> WipingSchemes
		{
			get { return InternalWipingSchemes; }
		}

		[JsonIgnore]
		public string IdPropertyName { get; } = "Id";



		public User() 
		{}

		public User(string id) 
			: this()
		{
			Id = id;
		}

		[JsonIgnore]
		public override string JsonEntityName => "user";

		/// <summary>
		/// Children are re-parented after the base call. The scheme loop reads WipingSchemes, which
		/// returns the same list as InternalWipingSchemes.
		/// </summary>
		public override void SetParent(JsonDalObject obj)
		{
			base.SetParent(obj);

			if(InternalTaskSets != null)
			{
				foreach (TaskSet taskSet in InternalTaskSets)
				{
					taskSet.SetParent(this);
				}
			}

			if(WipingSchemes != null)
			{
				foreach (WipingScheme wipingScheme in WipingSchemes)
				{
					wipingScheme.SetParent(this);
				}
			}
		}

		public override void UpdateValuePublicPropertiesFrom(User user)
		{
			// Id is the only value property here. Task sets and schemes are handled by
			// UpdateReferencePublicPropertiesFrom.
			Id = user.Id;
		}

		/// <summary>
		/// Schemes are merged by name: matches update in place, new ones are added as clones, and
		/// names absent from the source are removed. Task sets are merged by Id.
		/// </summary>
		public override void UpdateReferencePublicPropertiesFrom(User user)
		{
			// If the source has no scheme list (null), this whole block is skipped and local
			// schemes are kept. An empty source list instead removes every local scheme.
			if (user.WipingSchemes != null)
			{
				foreach (WipingScheme wipingScheme in user.WipingSchemes)
				{
					// When several local schemes share a name, only the first one found is
					// updated.
					WipingScheme current = GetWipingScheme(wipingScheme.Name);

					if (current != null)
					{   
						current.UpdateValuePublicPropertiesFrom(wipingScheme);
						current.UpdateReferencePublicPropertiesFrom(wipingScheme);
					
					}
					else
					{
						// AddWipingScheme stores a clone, so the source user's scheme is not
						// shared with this one.
						AddWipingScheme(wipingScheme);
					}
				}

				// Removals are collected first because the list cannot be modified while it is
				// being enumerated.
				IList<WipingScheme> toBeDeleted = new List<WipingScheme>();

				if(this.InternalWipingSchemes != null)
				{
					foreach (WipingScheme currentTaskSet in InternalWipingSchemes)
					{
						if (user.GetWipingScheme(currentTaskSet.Name) == null)
						{
							toBeDeleted.Add(currentTaskSet);
						}
					}
				
					foreach (WipingScheme obsoleteTaskSet in toBeDeleted)
					{
						InternalWipingSchemes.Remove(obsoleteTaskSet);
					}
				}
			}
			
			// A null source list leaves the local task sets untouched.
			if (user.TaskSets != null)
			{				
				// Makes sure UpdatedConcat receives a non-null list for the current side.
				if (InternalTaskSets == null)
					InternalTaskSets = new List<TaskSet>();

				// InternalTaskSets is reassigned to whatever UpdatedConcat returns. Code that
				// still holds the previous list keeps that previous list.
				InternalTaskSets = BCWipeFamilyJsonDalObject<TaskSet>.UpdatedConcat(InternalTaskSets, user.InternalTaskSets, (TaskSet taskSet1, TaskSet taskSet2) => taskSet1.Id == taskSet2.Id);
			}			
		}

		public override void UpdateMetaPublicPropertiesFrom(User anotherObj)
		{
		}

        /// <summary>
        /// Id is copied explicitly after the base clone.
        /// </summary>
        [Obsolete("Not obsolete. Overriding is system-intended.")]
        public override User Clone()
        {
            User res = base.Clone();
			res.Id = this.Id;
			return res;
        }

		/// <summary>
		/// Stores a clone, so later edits to the caller's object do not affect this user.
		/// </summary>
		public void AddTaskSet(TaskSet taskSet)
		{
			TaskSet cloned = taskSet.Clone();
			cloned.SetParent(this);

			// The null path has no lock, so two first adds at once can each create a list.
			if (InternalTaskSets == null)
			{
				InternalTaskSets = new List<TaskSet>();
				InternalTaskSets.Add(cloned);
			}
			else
			{   lock (InternalTaskSets)
				{   InternalTaskSets.Add(cloned);
				}
			}
		}

		/// <summary>
		/// Throws if the user has no task sets yet.
		/// </summary>
		public bool RemoveTaskSet(long taskSetId)
		{
			TaskSet toBeRemoved = null;

			// The first task set with a matching Id is chosen, and the search itself runs without
			// the lock.
			foreach (TaskSet taskSet in InternalTaskSets)
			{
				if (taskSet.Id == taskSetId)
				{
					toBeRemoved = taskSet;
					break;
				}

			}

			if (toBeRemoved != null)
			{   lock(InternalTaskSets)
				{   InternalTaskSets.Remove(toBeRemoved);
				}

				return true;
			}
			else
			{   return false;
			}
		}

		public void Add(BCWipeFamilyJsonDalObject obj)
		{
			// Only TaskSet instances are accepted; any other type falls through to the exception.
			TaskSet casted = obj as TaskSet;

			if (casted != null)
			{
				AddTaskSet(casted);
				return;
			}
			
			// else
			throw new ArgumentException($"Argument is not castable to the {nameof(TaskSet)} class.", nameof(obj));
		}
		
		public TaskSet GetTaskSet(long id)
		{
			if(InternalTaskSets != null)
			{	foreach (TaskSet taskSet in InternalTaskSets)
				{   if (taskSet.Id == id) return taskSet;
				}
			}
			return null;
		}

		/// <summary>
		/// Works like GetTaskSet but writes through ref. A miss, including a null list, overwrites
		/// result with null.
		/// </summary>
		public void GetTaskSetRef(long id, ref TaskSet result)
        {
			if(InternalTaskSets != null)
			{
				foreach (TaskSet taskSet in InternalTaskSets)
				{
					if (taskSet.Id == id)
					{
						result = taskSet;
						return;
					}
				}
			}

			result = null;
		}
		/// <summary>
		/// Transparent wiping and swap encryption match only on the first task's type; the other
		/// types match any task. Returns null when nothing matches.
		/// </summary>
		public TaskSet[] GetTaskSets(Task.TaskType taskType)
		{
			if (InternalTaskSets == null)
				return null;

			// Each case returns either a one-element array or null. For the four history, delete,
			// free-space and volume types, the first set whose GetTask finds that type wins.
			switch (taskType)
			{   
				case Task.TaskType.TransparentWiping:
					TaskSet transparentWiping = null;
					foreach (TaskSet taskSet in InternalTaskSets)
					{
						// Empty sets are skipped, and only Tasks[0] is checked.
						if (taskSet.Tasks.Count > 0 && taskSet.Tasks[0].Type == Task.TaskType.TransparentWiping)
						{
							transparentWiping = taskSet;
							break;
						}
					}
					if (transparentWiping == null)
						return null;

					return new TaskSet[] { transparentWiping };

				case Task.TaskType.SwapFileEncryption:
					TaskSet swapFileEncryption = null;
					foreach (TaskSet taskSet in InternalTaskSets)
					{
						if (taskSet.Tasks.Count > 0 && taskSet.Tasks[0].Type == Task.TaskType.SwapFileEncryption)
						{
							swapFileEncryption = taskSet;
							break;
						}
					}
					if (swapFileEncryption == null)
						return null;

					return new TaskSet[] { swapFileEncryption };

				case Task.TaskType.WipeLocalHistory:
					foreach (TaskSet taskSet in InternalTaskSets)
					{
						if (taskSet.GetTask(Task.TaskType.WipeLocalHistory) != null)
						{
							return new TaskSet[] { taskSet };
						}
					}
					// A miss leaves the switch and reaches the null return at the end.
					break;

				case Task.TaskType.WipeInternetHistory:
					foreach (TaskSet taskSet in InternalTaskSets)
					{
						if (taskSet.GetTask(Task.TaskType.WipeInternetHistory) != null)
						{
							return new TaskSet[] { taskSet };
						}
					}
					break;

				case Task.TaskType.DeleteWithWiping:
					foreach (TaskSet taskSet in InternalTaskSets)
					{
						if (taskSet.GetTask(Task.TaskType.DeleteWithWiping) != null)
						{
							return new TaskSet[] { taskSet };
						}
					}
					break;

				case Task.TaskType.WipeFreeSpace:
					foreach (TaskSet taskSet in InternalTaskSets)
					{
						if (taskSet.GetTask(Task.TaskType.WipeFreeSpace) != null)
						{
							return new TaskSet[] { taskSet };
						}
					}
					break;

				case Task.TaskType.PhysicalDiskVolumes:
					foreach (TaskSet taskSet in InternalTaskSets)
					{
						if (taskSet.GetTask(Task.TaskType.PhysicalDiskVolumes) != null)
						{
							return new TaskSet[] { taskSet };
						}
					}
					break;
				default:
					// Any TaskType not listed above throws NotImplementedException.
					throw new NotImplementedException();
			}
			return null;

		}

		/// <summary>
		/// Delegates to GetTaskSet, so a missing id yields null rather than throwing.
		/// </summary>
		public TaskSet this[long id]
		{
			get { return GetTaskSet(id); }
		}

		[JsonIgnore]
		public TaskSet TaskSetUserHistory
		{
			get 
			{	if(this.Id == User.IdSystem)
				{
					ComputerState computerState = this.Parent as ComputerState;
					if(computerState == null)
					{
						// A System user that is not parented under a ComputerState has no history
						// set.
						return null;
					}
					return computerState.CurrentUser.TaskSetUserHistory?.Clone();
				}

				// The first set flagged IsUserHistory is returned, or null when none is flagged or
				// the list is null.
				return TaskSets?.FirstOrDefault(taskSet => taskSet.IsUserHistory);
			}
		}

		[JsonIgnore]
		public TaskSet TaskSetTransparentWiping
		{
			get
			{   TaskSet[] res = GetTaskSets(Task.TaskType.TransparentWiping);
				if (res != null && res.Length > 0)
				{   return res[0];
				}
				return null;
			}
		}

		[JsonIgnore]
		public TaskSet TaskSetSwapFileEncryption
		{
			get
			{   
				TaskSet[] res = GetTaskSets(Task.TaskType.SwapFileEncryption);
				if (res != null && res.Length > 0)
				{	return res[0];
				}
				return null;
			}
		}

		/// <summary>
		/// Returns one above the largest Id, with 1 as the minimum; ids {1, 4} give 5, an empty
		/// list gives 2.
		/// </summary>
		public long GetNewTaskSetId()
		{
			long maxUsedId = 0;

			if (InternalTaskSets == null)
				return 1;

			maxUsedId = (InternalTaskSets.Count > 0 ?
						InternalTaskSets.Max(taskSet => taskSet.Id) : 1);

			// If every Id is zero or negative, for example ids {-3, 0}, the maximum is 0 and the
			// result falls back to 1.
			return maxUsedId > 0 ? maxUsedId + 1 : 1;
		}

		public void AddWipingScheme(WipingScheme wipingScheme)
		{
			// The clone is cast back to WipingScheme before it is parented and stored.
			WipingScheme cloned = (WipingScheme) wipingScheme.Clone();
			cloned.SetParent(this);

			if (InternalWipingSchemes == null)
				InternalWipingSchemes = new List<WipingScheme>();

			InternalWipingSchemes.Add(cloned);
		}

		public WipingScheme GetWipingScheme(string name)
		{
			if (WipingSchemes != null)
			{
				// Names are compared exactly, and the first match is returned.
				foreach (WipingScheme ws in WipingSchemes)
				{
					if (ws.Name == name)
						return ws;
				}
			}

			return null;
		}

		public void ClearWipingSchemes()
		{
			// InternalWipingSchemes must already exist; a null list throws NullReferenceException.
			InternalWipingSchemes.Clear();
		}

		/// <summary>
		/// Stores the given instance itself, not a clone, and replaces every scheme with a matching
		/// name.
		/// </summary>
		public bool SetWipingScheme(string name, WipingScheme newWipingScheme)
		{
			bool set = false;

			// The lock is taken on the list instance itself, so InternalWipingSchemes must not be
			// null here.
			lock (InternalWipingSchemes)
			{
				for (int i = 0; i < InternalWipingSchemes.Count; i++)
				{
					if (InternalWipingSchemes[i].Name == name)
					{
						// When several entries share the name, each slot ends up holding the same
						// newWipingScheme object.
						InternalWipingSchemes[i] = newWipingScheme;
						InternalWipingSchemes[i].SetParent(this);

						set = true;
					}
				}
			}
			return set;
		}

		/// <summary>
		/// Throws ArgumentException when no scheme has this name.
		/// </summary>
		public void UpdateWipingScheme(string name, WipingScheme newWipingScheme)
		{
			// SetWipingScheme returns false when no scheme has the name, and that case is turned
			// into the exception.
			if (!SetWipingScheme(name, newWipingScheme))
			{
				throw new ArgumentException("Volume with Name " + name + " does not exist in the computer state", "uuid");
			}
		}
	}
}
