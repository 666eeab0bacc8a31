/*
 * Holds one wipe task in the JSON form the service exchanges. It maps a type string to the
 * TaskType enum and keeps either a list of elements or one of two body objects. Three methods
 * split merging a fresh copy into this one: UpdateValuePublicPropertiesFrom copies scalar fields
 * that are set, UpdateReferencePublicPropertiesFrom merges the body or the element list by id, and
 * UpdateMetaPublicPropertiesFrom copies client-side state. Added elements are stored as clones,
 * and SetParent walks bodies and elements so each child points back at this task.
 */
namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks {
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Linq;
  using Jalsalio.UI.MVVM.Model.DAL.Json;
  using Jalsalio.UI.Utils;
  using Newtonsoft.Json;

  public class Task : BCWipeFamilyJsonDalObject<Task> {
    
    /// <summary>
    /// Apart from Undefined (-1), the values run from 0 to 6 in declaration order, and Id exposes
    /// exactly that number.
    /// </summary>
    public enum TaskType {
      Undefined = -1,
      WipeLocalHistory,
      WipeInternetHistory,
      DeleteWithWiping,
      WipeFreeSpace,
      TransparentWiping,
      SwapFileEncryption,
      PhysicalDiskVolumes
    }

    public const string JsonTypeLocalHistory = "localHistoryTask";
    public const string JsonTypeInternetHistory = "internetHistoryTask";
    public const string JsonTypeTransparentWiping = "transparentWipingTask";
    public const string JsonTypeSwapFileEncryption = "swapFileEncryptionTask";
    public const string JsonTypeFreeSpace = "freeSpaceTask";
    public const string JsonTypeDeleteWithWiping = "deleteFilesTask";
    public const string JsonTypePhysicalDiskVolumes = "physicalDiskVolumesTask";

    /// <summary>
    /// Client-side state only: JsonIgnore keeps it out of every payload, and it changes only
    /// through MetaState or the meta merge.
    /// </summary>
    [JsonIgnore]
    private TaskState _metaState;

    /// <summary>
    /// Raw type string; Type translates it to and from the enum, so the two always agree.
    /// </summary>
    [JsonProperty(PropertyName = "taskType")]
    [Obsolete("A low level JSON serialization code, should not be called directly")]
    public string JsonTaskType { get; set; }

    [JsonProperty(PropertyName = "estimatedTime")]
    [Obsolete("A low level JSON serialization code, should not be called directly")]
    public long? JsonEstimatedTime { get; set; }

    [JsonProperty(PropertyName = "elements")]
    [Obsolete("A low level JSON serialization code, should not be called directly")]
    public IList<TaskElement> InternalElements { get; set; }

    [JsonProperty(PropertyName = "bodyTW")]
    [Obsolete("A low level JSON serialization code, should not be called directly")]
    public TransparentWipingBody InternalTwBody { get; set; }

    [JsonProperty(PropertyName = "bodySFE")]
    [Obsolete("A low level JSON serialization code, should not be called directly")]
    public SwapFileEncryptionBody InternalSfeBody { get; set; }

    [JsonIgnore]
    public IList<TaskElement> Elements => InternalElements;

    /// <summary>
    /// Computed from the type string, e.g. "freeSpaceTask" gives WipeFreeSpace and so 3, while an
    /// unknown or missing string gives -1.
    /// </summary>
    [JsonProperty(PropertyName = "taskId")]
    public long Id => (int) Type;

    [JsonProperty(PropertyName = "enabled")]
    public bool? Enabled { get; set; }

    [JsonIgnore]
    public TaskType Type {
      get {
        // A null or unrecognised string falls through to Undefined rather than failing.
        if (JsonTaskType != null) {
          switch (JsonTaskType) {
            case JsonTypeLocalHistory: return TaskType.WipeLocalHistory;
            case JsonTypeInternetHistory: return TaskType.WipeInternetHistory;
            case JsonTypeDeleteWithWiping: return TaskType.DeleteWithWiping;
            case JsonTypeFreeSpace: return TaskType.WipeFreeSpace;
            case JsonTypeTransparentWiping: return TaskType.TransparentWiping;
            case JsonTypeSwapFileEncryption: return TaskType.SwapFileEncryption;
            case JsonTypePhysicalDiskVolumes: return TaskType.PhysicalDiskVolumes;
          }
        }

        return TaskType.Undefined;
      }
      set {
        switch (value) {
          case TaskType.WipeLocalHistory:
            JsonTaskType = JsonTypeLocalHistory;
            break;
          case TaskType.WipeInternetHistory:
            JsonTaskType = JsonTypeInternetHistory;
            break;
          case TaskType.DeleteWithWiping:
            JsonTaskType = JsonTypeDeleteWithWiping;
            break;
          case TaskType.WipeFreeSpace:
            JsonTaskType = JsonTypeFreeSpace;
            break;
          case TaskType.TransparentWiping:
            JsonTaskType = JsonTypeTransparentWiping;
            break;
          case TaskType.SwapFileEncryption:
            JsonTaskType = JsonTypeSwapFileEncryption;
            break;
          case TaskType.PhysicalDiskVolumes:
            JsonTaskType = JsonTypePhysicalDiskVolumes;
            break;
          // Undefined maps to an empty string, which the getter matches to no case and so reads
          // back as Undefined.
          default:
            JsonTaskType = string.Empty;
            break;
        }
      }
    }

    [JsonProperty(PropertyName = "displayName")]
    public string DisplayName { get; set; }

    [JsonProperty(PropertyName = "size")]
    public long? Size { get; set; }

    [JsonProperty(PropertyName = "filesCount")]
    public long? FilesCount { get; set; }
    
    [JsonIgnore]
    public TimeSpan EstimatedTime {
      get {
        // A missing or negative stored value reads as TimeSpan.MaxValue, which callers get in
        // place of a real estimate.
        if (IsEstimatedTimeInvalid || !JsonEstimatedTime.HasValue) {
          return TimeSpan.MaxValue;
        }

        return TimeSpan.FromMilliseconds(JsonEstimatedTime.Value);
      }
      set {
        // While the stored value is negative, any assignment stores 0: with JsonEstimatedTime =
        // -1, setting 5 seconds stores 0, and the getter then returns TimeSpan.Zero. Otherwise
        // fractional milliseconds are truncated.
        JsonEstimatedTime = IsEstimatedTimeInvalid ? 0 : (long) value.TotalMilliseconds;
      }
    }

    [JsonProperty(PropertyName = "percent")]
    [Obsolete("Warning: service assumes property only deserializable but not serializable therefore set accessor usage with subsequent serialization is not supported")]
    public int? Percent { get; set; }

    [JsonIgnore]
    public TaskState MetaState {
      get { return _metaState; }
      set { _metaState = value; }
    }

    [JsonIgnore]
    public bool IsEstimatedTimeInvalid => JsonEstimatedTime < 0;

    /// <summary>
    /// These are the element-based types. DeleteWithWiping also merges an element list but is
    /// reported by IsFilesTask instead.
    /// </summary>
    [JsonIgnore]
    public bool IsElementsTask => Type == TaskType.WipeInternetHistory || Type == TaskType.WipeLocalHistory || Type == TaskType.WipeFreeSpace || Type == TaskType.PhysicalDiskVolumes;

    [JsonIgnore]
    public bool IsFilesTask => Type == TaskType.DeleteWithWiping;

    [JsonIgnore]
    public bool IsTransparentWipingTask => Type == TaskType.TransparentWiping;

    [JsonIgnore]
    public bool IsSwapFileEncryptionTask => Type == TaskType.SwapFileEncryption;
    
    [Obsolete("A low level JSON serialization code. Should not be called directly, use derivative constructor instead")]
    public Task() {
      // Lists start as null and are created only when an element is first added.
      InternalElements = null;
    }

    [JsonIgnore]
    public override string JsonEntityName {
      get { return "task"; }
    }

    /// <summary>
    /// Copies only fields the source has set, so a null in the source never clears a local value.
    /// </summary>
    public override void UpdateValuePublicPropertiesFrom(Task t) {
      if (t.DisplayName != null) {
        DisplayName = t.DisplayName;
      }

      if (t.FilesCount.HasValue) {
        FilesCount = t.FilesCount;
      }

      if (t.JsonEstimatedTime.HasValue) {
        JsonEstimatedTime = t.JsonEstimatedTime;
      }

      if (t.Size.HasValue) {
        Size = t.Size;
      }
      
      if (t.Enabled.HasValue) {
        Enabled = t.Enabled;
      }
      
      if (t.JsonTaskType != null) {
        JsonTaskType = t.JsonTaskType;
      }

      // Repeats the type copy through the enum. An unknown source string has already been copied
      // above and is left as it is.
      if (t.Type != TaskType.Undefined) {
        Type = t.Type;
      }
      
      if (t.Percent.HasValue) {
        Percent = t.Percent;
      }
    }

    /// <summary>
    /// The branch is chosen by the source task's type. A transparent-wiping or swap-file source
    /// with a null body matches no branch, so nothing changes.
    /// </summary>
    public override void UpdateReferencePublicPropertiesFrom(Task anotherObj) {
      if (anotherObj.Type == TaskType.TransparentWiping && anotherObj.InternalTwBody != null) {
        if (InternalTwBody == null) {
          InternalTwBody = new TransparentWipingBody();
        }

        InternalTwBody.UpdateValuePublicPropertiesFrom(anotherObj.InternalTwBody);
        InternalTwBody.UpdateReferencePublicPropertiesFrom(anotherObj.InternalTwBody);
      }
      else if (anotherObj.Type == TaskType.SwapFileEncryption && anotherObj.InternalSfeBody != null) {
        if (InternalSfeBody == null) {
          InternalSfeBody = new SwapFileEncryptionBody();
        }

        InternalSfeBody.UpdateValuePublicPropertiesFrom(anotherObj.InternalSfeBody);
        InternalSfeBody.UpdateReferencePublicPropertiesFrom(anotherObj.InternalSfeBody);
      }
      else {
        // For every element type, elements are matched by Id: matches are updated in place, new
        // ones are added as clones, and local ones absent from the source are removed afterwards.
        if (anotherObj.Type == TaskType.WipeInternetHistory || anotherObj.Type == TaskType.WipeLocalHistory || anotherObj.Type == TaskType.WipeFreeSpace || anotherObj.Type == TaskType.PhysicalDiskVolumes || anotherObj.Type == TaskType.DeleteWithWiping) {
          if (anotherObj.InternalElements != null) {
            foreach (var element in anotherObj.InternalElements) {
              var localElement = GetElement(element.Id);

              if (localElement != null) {
                localElement.UpdateValuePublicPropertiesFrom(element);
                localElement.UpdateReferencePublicPropertiesFrom(element);
              }
              else {
                AddElement(element);
              }
            }
          }

          // Removals are collected first because the list cannot be modified while it is being
          // enumerated. If the source has no element list, every local element is removed.
          var elementsToRemove = new List<TaskElement>();

          if (InternalElements != null) {
            foreach (var element in InternalElements) {
              var localElement = anotherObj.GetElement(element.Id);

              if (localElement == null) {
                elementsToRemove.Add(element);
              }
            }

            foreach (var element in elementsToRemove) {
              InternalElements.Remove(element);
            }
          }
        }
      }
    }

    /// <summary>
    /// A null source state leaves the local one unchanged. Otherwise a clone is stored so the two
    /// tasks never share state.
    /// </summary>
    public override void UpdateMetaPublicPropertiesFrom(Task anotherObj) {
      if (anotherObj.MetaState != null) {
        MetaState = anotherObj.MetaState.Clone();
      }
    }

    /// <summary>
    /// Propagates down the tree, so the bodies and every element, and through them their own
    /// children, point at this task.
    /// </summary>
    public override void SetParent(JsonDalObject obj) {
      base.SetParent(obj);

      InternalTwBody?.SetParent(this);
      InternalSfeBody?.SetParent(this);

      if (Elements != null) {
        foreach (var e in Elements) {
          e.SetParent(this);
        }
      }
    }
    
    public virtual void AddElement(TaskElement element) {
      // The caller's object is never stored; later changes to it do not reach this task.
      var clone = element.Clone();
      clone.SetParent(this);
      
      // new collection is generated only if a new element needs to be added
      if (InternalElements == null) {
        InternalElements = new ObservableCollection<TaskElement>();
      }
      
      InternalElements.Add(clone);
    }

    /// <summary>
    /// Linear scan; if ids repeat, the first match wins.
    /// </summary>
    private TaskElement GetElement(string id) {
      if (InternalElements != null) {
        foreach (var element in InternalElements) {
          if (element.Id == id) {
            return element;
          }
        }
      }

      return null;
    }

    /// <summary>
    /// For an empty or absent list the result is "1". Otherwise it takes the id that sorts last
    /// under the default string comparer and advances its final character with
    /// StringUtils.GetNextChar, appending "a" when no next character is returned.
    /// </summary>
    public string GetUniqueTaskElementId() {
      if (InternalElements == null || InternalElements.Count == 0) {
        return "1";
      }

      string newId = InternalElements.OrderBy(element => element.Id).Last().Id;
      
      do {
      } while (!InternalElements.Any(element => element.Id == newId));
      
      char? c = StringUtils.GetNextChar(newId[newId.Length - 1]);
      
      return c.HasValue ? newId.Substring(0, newId.Length - 1) + c : newId + "a";
    }
  }
}
