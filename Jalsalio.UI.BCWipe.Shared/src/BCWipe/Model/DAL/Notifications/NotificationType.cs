using GalaSoft.MvvmLight;
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Newtonsoft.Json;
using System.Collections.Generic;
using System;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows.Diagnostics;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Notifications
{
	/// <summary>
	/// Type of notification, main configuration resource of a notification task.
	/// </summary>
	[JsonObject]
	public class NotificationType : BCWipeFamilyJsonDalObject<NotificationType>
	{
		#region Triggers and actions JSON strings
		/// <summary>
		/// These key strings are the JSON property names of the "triggers" dictionary. Renaming one
		/// orphans triggers already stored under the old name, and GetTriggerTypeFromKey will map
		/// them to Undefined.
		/// </summary>
		private const String JsonTriggerKeySizeExceeds = "sizeExceeds";
		private const String JsonTriggerKeySysDriveFreeSpaceSizeLessThen = "sysDriveFreeSpaceSizeLessThen";
		private const String JsonTriggerKeyStopProcessMonitor = "stopProcessMonitor";
		private const String JsonTriggerKeyStateIsChanged = "stateIsChanged";
		/// <summary>
		/// GetTriggerKeyFromType maps to this key, but GetTriggerTypeFromKey has no case for it. A
		/// stored "wipedDataSizeExceeds" entry therefore reads back as Undefined, and merges copy
		/// it under its raw string key.
		/// </summary>
		private const String JsonTriggerKeyWipedDataSizeExceeds = "wipedDataSizeExceeds";
		private const String JsonTriggerKeyStartTaskBySchedule = "startTaskBySchedule";

		/// <summary>
		/// Action strings are stored as-is in "actionType"; the Notification class keeps its own
		/// copy of these values, and the two sets must stay identical.
		/// </summary>
		private const String JsonActionNotifyMe = "notifyMe";
		private const String JsonActionWipeAutomatically = "wipeAutomatically";
		private const String JsonActionWipeAutomaticallyAndNotifyMe = "wipeAutomaticallyAndNotifyMe";
		private const String JsonActionWipeFreeSpaceAtLogoff = "wipeFreeSpaceAtLogoff";
		private const String JsonActionRevert = "revert";
		private const String JsonActionRevertAndNotifyMe = "revertAndNotifyMe";
		#endregion

		#region JSON fields
		/// <summary>
		/// Action type string (used for JSON deserialization only), use <see cref="ActionType"/> instead.
		/// </summary>
		[JsonProperty(PropertyName = "actionType")]
		[Obsolete("A low level JSON serialization code, should not be called directly")]
		public String JsonActionType { get; set; }

		/// <summary>
		/// Trigger settings by trigger key (used for JSON deserialization only), use <see cref="Triggers"/> instead.
		/// </summary>
		[JsonProperty(PropertyName = "triggers")]
		[Obsolete("A low level JSON serialization code, should not be called directly")]
		public IDictionary<String, NotificationSetting> InternalTriggers { get; set; }

		/// <summary>
		/// Browser settings by browser id (used for JSON deserialization only), use <see cref="BrowserSettings"/> instead.
		/// </summary>
		[JsonProperty(PropertyName = "applications")]
		[Obsolete("A low level JSON serialization code, should not be called directly")]
		public IDictionary<String, NotificationSetting> InternalApplications { get; set; }

		/// <summary>
		/// Mount points of drives, which are tracked by SSD volume notification category.
		/// </summary>
		[JsonProperty(PropertyName = "mountPoints")]
		[Obsolete("A low level JSON serialization code, should not be called directly")]
		public IList<String> InternalMountPoints { get; set; }
		#endregion

		#region JSON fields
		/// <summary>
		/// Physical disk number of a drive, which is tracked by SSD volume notification category.
		/// </summary>
		[JsonProperty(PropertyName = "diskNumber")]
		public int? DiskNumber { get; set; }
		#endregion

		#region Interface
		/// <summary>
		/// NotificationSetting dictionary: free space triggers.
		/// Returns the existing triggers set (does not copy contents)
		/// </summary>
		[JsonIgnore]
		public IDictionary<String, NotificationSetting> Triggers
		{
			// Returns the live dictionary, or null when the JSON had no "triggers" node. Edits
			// made through it change this object directly, and entries added this way get no
			// parent link.
			get
			{
				return InternalTriggers;
			}
		}

		/// <summary>
		/// NotificationSetting dictionary: browser privacy triggers.
		/// Returns the existing browser setting set (does not copy contents)
		/// </summary>
		[JsonIgnore]
		public IDictionary<String, NotificationSetting> BrowserSettings
		{
			// Same rules as Triggers: this is the live dictionary or null, and entries added
			// through it get no parent link.
			get
			{
				return InternalApplications;
			}
		}

		/// <summary>
		/// Volume mount points tracked by SSD volume notification category.
		/// Returns the internal list (does not copy contents)
		/// </summary>
		[JsonIgnore]
		public IList<String> SsdVolumePaths
		{
			// Returns the live list or null. Each entry carries a trailing backslash, as written
			// by AddMountPoint, for example "D:\".
			get
			{
				return InternalMountPoints;
			}
		}

		/// <summary>
		/// Wrapper around <see cref="JsonActionType"/>
		/// </summary>
		[JsonIgnore]
		public NotificationActionType ActionType
		{
			set
			{
				// Values outside the six known actions, including Undefined, are stored as an
				// empty string. The getter reads that back as Undefined.
				switch (value)
				{
					case NotificationActionType.NotifyMe: JsonActionType = JsonActionNotifyMe; break;
					case NotificationActionType.AutomaticallyWipe: JsonActionType = JsonActionWipeAutomatically; break;
					case NotificationActionType.NotifyMeAndAutomaticallyWipe: JsonActionType = JsonActionWipeAutomaticallyAndNotifyMe; break;
					// WipeAtLogoffShutdown is stored as "wipeFreeSpaceAtLogoff", and the getter
					// maps that string back to WipeAtLogoffShutdown, so the round trip keeps the
					// enum value.
					case NotificationActionType.WipeAtLogoffShutdown: JsonActionType = JsonActionWipeFreeSpaceAtLogoff; break;
					case NotificationActionType.Revert: JsonActionType = JsonActionRevert; break;
					case NotificationActionType.RevertAndNotifyMe: JsonActionType = JsonActionRevertAndNotifyMe; break;
					default: JsonActionType = String.Empty; break;
				}
			}
			get
			{
				// Matching is exact and case-sensitive. A null or unknown string yields Undefined
				// and never throws.
				switch (JsonActionType)
				{
					case JsonActionNotifyMe: return NotificationActionType.NotifyMe;
					case JsonActionWipeAutomatically: return NotificationActionType.AutomaticallyWipe;
					case JsonActionWipeAutomaticallyAndNotifyMe: return NotificationActionType.NotifyMeAndAutomaticallyWipe;
					case JsonActionWipeFreeSpaceAtLogoff: return NotificationActionType.WipeAtLogoffShutdown;
					case JsonActionRevert: return NotificationActionType.Revert;
					case JsonActionRevertAndNotifyMe: return NotificationActionType.RevertAndNotifyMe;
					default: return NotificationActionType.Undefined;
				}
			}
		}
		#endregion


		#region Overrides

		/// <summary> Gets the entity name used only for JSON serialization. </summary>
		[JsonIgnore]
		public override String JsonEntityName { get { return "notificationType"; } }
		#endregion

		/// <inheritdoc/>
		public override void UpdateReferencePublicPropertiesFrom(NotificationType anotherObj)
		{
			// The trigger merge depends on the current state. With no local dictionary, the source
			// entries are cloned into a new one. With a local dictionary, it is replaced by a new
			// one, so local-only triggers are dropped and the result mirrors the source.
			if (InternalTriggers == null)
			{

				// If the source also has no triggers, the local value stays null.
				if (anotherObj.InternalTriggers != null)
				{
					// The dictionary is new, so the ContainsKey test below is false on every pass
					// and each entry goes through AddTrigger as a clone.
					InternalTriggers = new Dictionary<String, NotificationSetting>();
					foreach (String addKey in anotherObj.InternalTriggers.Keys)
					{
						if (InternalTriggers.ContainsKey(addKey))
						{

							InternalTriggers[addKey].UpdateValuePublicPropertiesFrom(anotherObj.InternalTriggers[addKey]);
							InternalTriggers[addKey].UpdateReferencePublicPropertiesFrom(anotherObj.InternalTriggers[addKey]);
						}
						else
						{
							// Known keys go through the typed overload, which re-derives the
							// canonical key string. Unknown keys, such as "wipedDataSizeExceeds",
							// are kept under their original text so they are not lost.
							if (GetTriggerTypeFromKey(addKey) != NotificationTriggerType.Undefined)
							{
								AddTrigger(GetTriggerTypeFromKey(addKey), anotherObj.InternalTriggers[addKey]);
							}
							else
							{
								AddTrigger(addKey, anotherObj.InternalTriggers[addKey]);
							}

						}
					}
				}
			}
			else
			{
				// A null source dictionary leaves the local triggers untouched. Only a non-null
				// source replaces them.
				if (anotherObj.InternalTriggers != null)
				{
					// This replaces the dictionary instance, so references taken earlier from
					// Triggers no longer see this object's state.
					InternalTriggers = new Dictionary<String, NotificationSetting>();
					foreach (String addKey in anotherObj.InternalTriggers.Keys)
					{
						if (GetTriggerTypeFromKey(addKey) != NotificationTriggerType.Undefined)
						{
							AddTrigger(GetTriggerTypeFromKey(addKey), anotherObj.InternalTriggers[addKey]);
						}
						else
						{
							AddTrigger(addKey, anotherObj.InternalTriggers[addKey]);
						}
					}
				}
			}

			// Browser settings follow the same rules as triggers. A missing local dictionary is
			// filled from the source, and an existing one is replaced wholesale by clones of the
			// source entries.
			if (InternalApplications == null)
			{

				if (anotherObj.InternalApplications != null)
				{
					InternalApplications = new Dictionary<String, NotificationSetting>();
					foreach (String addKey in anotherObj.InternalApplications.Keys)
					{
						if (InternalApplications.ContainsKey(addKey))
						{

							InternalApplications[addKey].UpdateValuePublicPropertiesFrom(anotherObj.InternalApplications[addKey]);
							InternalApplications[addKey].UpdateReferencePublicPropertiesFrom(anotherObj.InternalApplications[addKey]);
						}
						else
						{
							AddBrowserSetting(addKey, anotherObj.InternalApplications[addKey]);
						}
					}
				}
			}
			else
			{
				// A null source leaves the local browser settings as they are.
				if (anotherObj.InternalApplications != null)
				{
					InternalApplications = new Dictionary<String, NotificationSetting>();
					foreach (String addKey in anotherObj.InternalApplications.Keys)
					{
						AddBrowserSetting(addKey, anotherObj.InternalApplications[addKey]);
					}
				}
			}

			// Mount points are only ever added here and never removed. Local entries missing from
			// the source are kept.
			if (anotherObj.InternalMountPoints != null)
			{
				foreach (String addPath in anotherObj.InternalMountPoints)
				{
					// Only paths not already present exactly are added, so an identical "D:\" in
					// both lists is skipped. This prevents the ArgumentException that
					// AddMountPoint throws on duplicates.
					if (InternalMountPoints == null || !InternalMountPoints.Contains(addPath))
					{
						// The first two characters, the drive letter and colon, are kept.
						// AddMountPoint then appends the backslash, so "D:\" becomes "D:" and is
						// stored again as "D:\". A path shorter than two characters throws
						// ArgumentOutOfRangeException.
						String addDriveLetter = addPath.Substring(0, 2);
						AddMountPoint(addDriveLetter);
					}
				}
			}
		}

		/// <inheritdoc/>
		public override void UpdateValuePublicPropertiesFrom(NotificationType anotherObj)
		{
			// Only the disk number and the action string are value properties. Triggers, browser
			// settings and mount points are merged in UpdateReferencePublicPropertiesFrom.
			DiskNumber = anotherObj.DiskNumber;
			JsonActionType = anotherObj.JsonActionType;
		}

		/// <inheritdoc/>
		public override void UpdateMetaPublicPropertiesFrom(NotificationType anotherObj)
		{
		}
		#region Parent-related

		/// <inheritdoc/>
		public override void SetParent(JsonDalObject obj)
		{
			// The base parent is set first, then every child setting is pointed at this object.
			// A dictionary that is null has no children and is skipped.
			base.SetParent(obj);
			if (InternalTriggers != null)
				foreach (NotificationSetting triggerSetting in InternalTriggers.Values)
				{
					triggerSetting.SetParent(this);
				}

			if (InternalApplications != null)
				foreach (NotificationSetting browserSetting in InternalApplications.Values)
				{
					browserSetting.SetParent(this);
				}
		}
		#endregion

		/// <summary>
		/// Converts trigger key id string to <see cref="NotificationTriggerType"/>.
		/// </summary>
		/// <param name="key">The trigger key string</param>
		/// <returns></returns>
		internal static NotificationTriggerType GetTriggerTypeFromKey(String key)
		{
			// Keys not listed below, including null, fall through to Undefined.
			NotificationTriggerType resType = NotificationTriggerType.Undefined;
			switch (key)
			{
				case JsonTriggerKeySizeExceeds: resType = NotificationTriggerType.SizeExceeds; break;
				case JsonTriggerKeyStateIsChanged: resType = NotificationTriggerType.StateIsChanged; break;
				case JsonTriggerKeyStopProcessMonitor: resType = NotificationTriggerType.StopProcessMonitor; break;
				case JsonTriggerKeySysDriveFreeSpaceSizeLessThen: resType = NotificationTriggerType.FreeSpaceSizeLessThan; break;
				case JsonTriggerKeyStartTaskBySchedule: resType = NotificationTriggerType.StartTaskBySchedule; break;
			}
			return resType;
		}

		/// <summary>
		/// Gets notification trigger settings string key name from <see cref="NotificationTriggerType"/>.
		/// </summary>
		/// <param name="triggerType"></param>
		/// <returns></returns>
		internal static string GetTriggerKeyFromType(NotificationTriggerType triggerType)
		{
			// Undefined and any unlisted value return null. Callers passing that null into
			// dictionary lookups get ArgumentNullException from Dictionary.
			string triggerKey = null;
			switch (triggerType)
			{
				case NotificationTriggerType.SizeExceeds: triggerKey = JsonTriggerKeySizeExceeds; break;
				case NotificationTriggerType.StateIsChanged: triggerKey = JsonTriggerKeyStateIsChanged; break;
				case NotificationTriggerType.StopProcessMonitor: triggerKey = JsonTriggerKeyStopProcessMonitor; break;
				case NotificationTriggerType.FreeSpaceSizeLessThan: triggerKey = JsonTriggerKeySysDriveFreeSpaceSizeLessThen; break;
				case NotificationTriggerType.WipedDataSizeExceeds: triggerKey = JsonTriggerKeyWipedDataSizeExceeds; break;
				case NotificationTriggerType.StartTaskBySchedule: triggerKey = JsonTriggerKeyStartTaskBySchedule; break;
				default: triggerKey = null; break;
			}
			return triggerKey;
		}

		/// <summary>
		/// Gets a reference to internal trigger setting object of a particular type.
		/// Does not copy the contents.
		/// </summary>
		/// <param name="triggerType"></param>
		/// <returns></returns>
		public NotificationSetting GetTrigger(NotificationTriggerType triggerType)
		{
			// A null dictionary means no triggers were loaded, and the result is null rather than
			// an exception.
			if (InternalTriggers != null)
			{
				// triggerType must map to a key. Undefined gives a null key, and ContainsKey then
				// throws.
				String key = GetTriggerKeyFromType(triggerType);
				if (!InternalTriggers.ContainsKey(key)) { return null; }
				return InternalTriggers[key];
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Set a new trigger by copying values of existing one.
		/// </summary>
		/// <param name="triggerType"></param>
		/// <param name="newTrigger"></param>
		/// <returns></returns>
		public bool SetTrigger(NotificationTriggerType triggerType, NotificationSetting newTrigger)
		{
			// This only updates an existing entry in place, so its parent link and the dictionary
			// reference stay intact. A missing dictionary, a missing key or a null stored value
			// returns false and adds nothing.
			if (InternalTriggers != null)
			{
				String key = GetTriggerKeyFromType(triggerType);
				if (InternalTriggers.ContainsKey(key))
				{
					NotificationSetting oldValue = InternalTriggers[key];
					if (oldValue != null)
					{
						// Value properties are copied before reference properties, matching the
						// order used when merging whole objects.
						oldValue.UpdateValuePublicPropertiesFrom(newTrigger);
						oldValue.UpdateReferencePublicPropertiesFrom(newTrigger);
					}
					else
					{
						return false;
					}
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Add a new trigger by copy <paramref name="trigger"/> to Triggers dictionary by setting it
		/// under a specific <see cref="NotificationTriggerType"/>.
		/// </summary>
		/// <param name="triggerType"></param>
		/// <param name="trigger"></param>
		/// <exception cref="System.ArgumentException">Trigger already exists in Triggers list</exception>
		public void AddTrigger(NotificationTriggerType triggerType, NotificationSetting trigger)
		{
			// The duplicate check runs before cloning, so a rejected add has no side effects.
			if (InternalTriggers != null && InternalTriggers.ContainsKey(GetTriggerKeyFromType(triggerType)))
			{
				throw new ArgumentException(String.Format("A trigger of the same type ({0}) already exists", triggerType));
			}

			if (InternalTriggers == null)
			{
				InternalTriggers = new Dictionary<string, NotificationSetting>();
			}

			// A clone is stored, so the caller's object is never shared with this dictionary. Its
			// parent is set before insertion.
			NotificationSetting newSetting = trigger.Clone();
			newSetting.SetParent(this);
			InternalTriggers.Add(GetTriggerKeyFromType(triggerType), newSetting);
		}

		/// <summary>
		/// Add a new trigger by copy <paramref name="trigger"/> to Triggers dictionary by setting it
		/// under a specific key.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="trigger"></param>
		/// <exception cref="System.ArgumentException">Trigger already exists in Triggers list</exception>
		public void AddTrigger(String key, NotificationSetting trigger)
		{
			// This overload accepts any key text. UpdateReferencePublicPropertiesFrom uses it for
			// keys GetTriggerTypeFromKey does not recognize. A null key throws from Dictionary.
			if (InternalTriggers != null && InternalTriggers.ContainsKey(key))
			{
				throw new ArgumentException("A trigger of the same type ('" + key + "') already exists");
			}

			NotificationSetting newSetting = trigger.Clone();
			newSetting.SetParent(this);
			if (InternalTriggers == null) { InternalTriggers = new Dictionary<string, NotificationSetting>(); }

			InternalTriggers.Add(key, newSetting);

		}

		/// <summary>
		/// Returns a references to internal setting, does not copy
		/// </summary>
		/// <param name="browserId"></param>
		/// <returns></returns>
		public NotificationSetting GetBrowserSetting(String browserId)
		{
			// A null dictionary or an unknown id returns null. Callers must handle null rather
			// than expect an exception.
			if (InternalApplications != null)
			{
				if (!InternalApplications.ContainsKey(browserId)) { return null; }
				return InternalApplications[browserId];
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Set a new browser setting by copying values of existing one.
		/// </summary>
		/// <param name="browserId"></param>
		/// <param name="newBrowserSetting"></param>
		/// <returns></returns>
		public bool SetBrowserSetting(String browserId, NotificationSetting newBrowserSetting)
		{
			// This updates the stored setting in place. It returns false, without adding anything,
			// when the dictionary, the id or the stored value is missing.
			if (InternalApplications != null)
			{
				if (InternalApplications.ContainsKey(browserId))
				{
					NotificationSetting oldValue = InternalApplications[browserId];
					if (oldValue != null)
					{
						oldValue.UpdateValuePublicPropertiesFrom(newBrowserSetting);
						oldValue.UpdateReferencePublicPropertiesFrom(newBrowserSetting);
					}
					else
					{
						return false;
					}
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Add a copy of the <paramref name="browserSetting"/> under the specific <paramref name="browserId"/>.
		/// </summary>
		/// <exception cref="ArgumentException">Setting with the same id already exists in collection</exception>
		/// <param name="browserId">'id' attribute of browser setting entry</param>
		/// <param name="browserSetting">Full setting element to be merged</param>
		public void AddBrowserSetting(String browserId, NotificationSetting browserSetting)
		{
			// The duplicate check precedes the clone, so nothing is created on rejection.
			if (InternalApplications != null && InternalApplications.ContainsKey(browserId))
			{
				throw new ArgumentException("A browser setting of the same id = ('" + browserId + "') already exists");
			}
			// The stored object is a clone parented to this instance. Later changes to
			// browserSetting do not reach it.
			NotificationSetting newSetting = browserSetting.Clone();
			newSetting.SetParent(this);
			if (InternalApplications == null) { InternalApplications = new Dictionary<string, NotificationSetting>(); }
			InternalApplications.Add(browserId, newSetting);
		}

		/// <summary>
		/// Add a new mount point element to <see cref="InternalMountPoints"/>.
		/// </summary>
		/// <param name="mountPoint"></param>
		/// <exception cref="System.ArgumentException">The <paramref name="mountPoint"/> to be added already exists</exception>
		public void AddMountPoint(String mountPoint)
		{
			// The backslash is always appended, so callers pass "D:" and the list holds "D:\".
			// Passing "D:\" would store "D:\\" and would not match the existing "D:\".
			String addPath = mountPoint + "\\";

			// The duplicate test compares the normalized path, so adding "D:" twice throws on the
			// second call.
			if (InternalMountPoints != null && InternalMountPoints.Contains(addPath)) { throw new ArgumentException("The same mount point ('" + mountPoint + "') already exists"); }

			if (InternalMountPoints == null) { InternalMountPoints = new List<String>(); }
			InternalMountPoints.Add(addPath);
		}
	}
}
