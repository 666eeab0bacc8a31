/*
 * Models one element of a task and its child collections: sub-elements, registry keys, file sets
 * and volumes. String fields from JSON are mapped to typed views such as Checked and Status.
 * UpdateReferencePublicPropertiesFrom syncs each child collection with a source element by key,
 * updating matches, adding clones of new items and dropping local items the source lacks. Add
 * methods clone and reparent what they store, and lookups scan lists linearly.
 */
namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks {
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Linq;
  using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Interfaces;
  using Jalsalio.UI.MVVM.Model.DAL.Json;
  using Jalsalio.UI.Utils;
  using Newtonsoft.Json;

  public class TaskElement : BCWipeFamilyJsonDalObject<TaskElement>, ICollectionContaining {

    public const string IdCustomRegKeysElement = "additionalRegistryKeys";
    public const string NameCustomRegKeysElement = "Additional Registry Keys";

    [JsonProperty(PropertyName = "elementId")]
    public string Id { get; set; } = "TaskElement_" + Guid.NewGuid();

    [Obsolete("A low level JSON serialization code, should not be called directly")]
    [JsonProperty(PropertyName = "estimatedTime")]
    public long? JsonEstimatedTime { get; set; }

    [Obsolete("A low level JSON serialization code, should not be called directly")]
    [JsonProperty(PropertyName = "checked")]
    public string JsonChecked { get; set; }

    [JsonProperty(PropertyName = "displayName")]
    public string DisplayName { get; set; }

    [JsonProperty(PropertyName = "size")]
    public long? Size { get; set; }

    [JsonProperty(PropertyName = "files")]
    public IList<Files> Files { get; set; }

    [JsonProperty(PropertyName = "regKeys")]
    public IList<RegKey> RegKeys { get; set; }

    [JsonProperty(PropertyName = "volumes")]
    public IList<Volume> Volumes { get; set; }

    [JsonProperty(PropertyName = "filesCount")]
    public int? FilesCount { get; set; }

    [JsonIgnore]
    public TimeSpan EstimatedTime {
      get {
        // A missing, zero or negative stored value reads as TimeSpan.Zero.
        if (JsonEstimatedTime == null || JsonEstimatedTime <= 0) {
          return TimeSpan.Zero;
        }

        return DateTimeUtils.MillisecondsToTimeSpan((long) JsonEstimatedTime);
      }
      set {
        JsonEstimatedTime = DateTimeUtils.TimeSpanToUnixTimeMs(value);
      }
    }

    [JsonIgnore]
    public bool Checked {
      // Only the exact string "on" is true; null, "off" or any other text reads false.
      get { return JsonChecked == "on"; }
      set { JsonChecked = value ? "on" : "off"; }
    }

    [JsonProperty(PropertyName = "subElements")]
    public IList<TaskSubElement> SubElements { get; set; }

    [JsonProperty(PropertyName = "status")]
    public string JsonStatus { get; set; }

    [JsonIgnore]
    public TaskStatus Status {
      // Only "STARTED" and "FINISHED" are recognised; anything else, including null, is NoStatus.
      // Setting NoStatus stores null.
      get {
        switch (JsonStatus) {
          case "STARTED": return TaskStatus.Started;
          case "FINISHED": return TaskStatus.Finished;
        }

        return TaskStatus.NoStatus;
      }
      set {
        switch (value) {
          case TaskStatus.Started:
            JsonStatus = "STARTED";
            break;
          case TaskStatus.Finished:
            JsonStatus = "FINISHED";
            break;
          default:
            JsonStatus = null;
            break;
        }
      }
    }

    [JsonProperty(PropertyName = "known")]
    public bool? Known { get; set; }

    [Obsolete("Service assumes property only deserializable but not serializable")]
    [JsonProperty(PropertyName = "percent")]
    public int? Percent { get; set; }
    
    public TaskElement() { }

    [JsonIgnore]
    public override string JsonEntityName {
      get { return "element"; }
    }

    public override void SetParent(JsonDalObject obj) {
      base.SetParent(obj);

      if (SubElements != null) {
        foreach (var o in SubElements) {
          o.SetParent(this);
        }
      }

      if (Volumes != null) {
        foreach (var o in Volumes) {
          o.SetParent(this);
        }
      }
    }

    public override void UpdateValuePublicPropertiesFrom(TaskElement e) {
      // Unlike every other field here, Id is copied unconditionally, even when the source id is
      // null.
      Id = e.Id;

      if (e.DisplayName != null) {
        DisplayName = e.DisplayName;
      }

      if (e.FilesCount.HasValue) {
        FilesCount = e.FilesCount;
      }

      if (e.JsonEstimatedTime.HasValue) {
        JsonEstimatedTime = e.JsonEstimatedTime;
      }

      if (e.Size.HasValue) {
        Size = e.Size;
      }

      if (e.JsonChecked != null) {
        JsonChecked = e.JsonChecked;
      }

      if (e.Percent.HasValue) {
        Percent = e.Percent;
      }

      if (e.Known.HasValue) {
        Known = e.Known;
      }

      if (e.JsonStatus != null) {
        JsonStatus = e.JsonStatus;
      }
    }

    /// <summary>
    /// The four collections use different keys: sub-elements by Id, registry keys by Name, file
    /// sets by StringRepresentation and volumes by Uuid. Each pass updates or adds first, then
    /// removes local items the source lacks. A null source list therefore empties the matching
    /// local list.
    /// </summary>
    public override void UpdateReferencePublicPropertiesFrom(TaskElement element) {
      if (element.SubElements != null) {
        foreach (var subElement in element.SubElements) {
          var localSubElement = GetSubElement(subElement.Id);

          if (localSubElement != null) {
            localSubElement.UpdateValuePublicPropertiesFrom(subElement);
            localSubElement.UpdateReferencePublicPropertiesFrom(subElement);
          }
          else {
            AddSubElement(subElement.Clone());
          }
        }
      }

      // Removals are gathered before deleting so the list is not modified while it is enumerated.
      var subElementsToRemove = new List<TaskSubElement>();

      if (SubElements != null) {
        foreach (var subElement in SubElements) {
          var localSubElement = element.GetSubElement(subElement.Id);

          if (localSubElement == null) {
            subElementsToRemove.Add(subElement);
          }
        }
      }

      foreach (var subElement in subElementsToRemove) {
        SubElements.Remove(subElement);
      }

      if (element.RegKeys != null) {
        foreach (var regKey in element.RegKeys) {
          var localRegKey = GetRegKey(regKey.Name);

          if (localRegKey != null) {
            localRegKey.UpdateValuePublicPropertiesFrom(regKey);
            localRegKey.UpdateReferencePublicPropertiesFrom(regKey);
          }
          else {
            AddRegKey(regKey.Clone());
          }
        }
      }

      var regKeysToRemove = new List<RegKey>();

      if (RegKeys != null) {
        foreach (var regKey in RegKeys) {
          var localRegKey = element.GetRegKey(regKey.Name);

          if (localRegKey == null) {
            regKeysToRemove.Add(regKey);
          }
        }
      }

      foreach (var regKey in regKeysToRemove) {
        RegKeys.Remove(regKey);
      }

      if (element.Files != null) {
        foreach (var file in element.Files) {
          // GetFiles trims only the looked-up value, so a source entry "a.txt " matches a stored
          // "a.txt", but a stored value with spaces never matches.
          var localFile = GetFiles(file.StringRepresentation);

          if (localFile != null) {
            localFile.UpdateValuePublicPropertiesFrom(file);
            localFile.UpdateReferencePublicPropertiesFrom(file);
          }
          else {
            AddFiles(file.Clone());
          }
        }
      }

      var filesToRemove = new List<Files>();

      if (Files != null) {
        foreach (var file in Files) {
          var localFile = element.GetFiles(file.StringRepresentation);

          if (localFile == null) {
            filesToRemove.Add(file);
          }
        }
      }

      foreach (var file in filesToRemove) {
        Files.Remove(file);
      }

      if (element.Volumes != null) {
        foreach (var volume in element.Volumes) {
          var localVolume = GetVolume(volume.Uuid);

          if (localVolume != null) {
            localVolume.UpdateValuePublicPropertiesFrom(volume);
            localVolume.UpdateReferencePublicPropertiesFrom(volume);
          }
          else {
            AddVolume(volume.Clone());
          }
        }
      }

      var volumesToRemove = new List<Volume>();

      if (Volumes != null) {
        foreach (var volume in Volumes) {
          var localVolume = element.GetVolume(volume.Uuid);

          if (localVolume == null) {
            volumesToRemove.Add(volume);
          }
        }
      }

      foreach (var volume in volumesToRemove) {
        Volumes.Remove(volume);
      }
    }

    /// <summary>
    /// Elements carry no client-side state, so there is nothing to copy.
    /// </summary>
    public override void UpdateMetaPublicPropertiesFrom(TaskElement anotherObj) {
    }

    [JsonIgnore]
    public bool HasFiles {
      // Checks this element's own files, then recurses through sub-elements. Empty lists count as
      // having none.
      get {
        if (Files != null && Files.Count > 0) {
          return true;
        }

        if (SubElements != null) {
          foreach (var subElement in SubElements) {
            if (subElement.HasFiles) {
              return true;
            }
          }
        }

        return false;
      }
    }

    [JsonIgnore]
    public bool HasRegKeys {
      get {
        if (RegKeys != null && RegKeys.Count > 0) {
          return true;
        }

        if (SubElements != null) {
          foreach (var subElement in SubElements) {
            if (subElement.HasRegKeys) {
              return true;
            }
          }
        }

        return false;
      }
    }

    /// <summary>
    /// Removes later duplicates by name. Only pairs with j greater than i are recorded, so the
    /// index list holds the positions of later duplicates, some more than once.
    /// </summary>
    public void DistinctRegKeys() {
      if (RegKeys != null) {
        // A snapshot of the original order, so recorded indexes still point at the right keys
        // while RegKeys shrinks during removal.
        IList<RegKey> duplicates = new List<RegKey>();

        for (int i = 0; i < RegKeys.Count; i++) {
          duplicates.Add(RegKeys[i]);
        }

        var indexes = new List<int>();

        for (int i = 0; i < RegKeys.Count; i++) {
          for (int j = i + 1; j < RegKeys.Count; j++) {
            if (RegKeys[i].Name == RegKeys[j].Name) {
              indexes.Add(Math.Max(i, j));
            }
          }
        }

        foreach (var index in indexes) {
          RegKeys.Remove(duplicates[index]);
        }
      }
    }

    /// <summary>
    /// Delegates to the parent task, so ids are unique across the whole task. Throws when there is
    /// no parent or the parent is not a Task.
    /// </summary>
    public string GetTaskUniqueTaskElementId() {
      var parent = Parent as Task;

      if (Parent != null && parent != null) {
        return parent.GetUniqueTaskElementId();
      }

      throw new InvalidCastException("Task element " + DisplayName + "(" + Id + ") parent is not a task.");
    }

    /// <summary>
    /// A new id is stored as a clone under this element. An existing id instead appends the
    /// argument's Files and RegKeys to the stored sub-element; the appended items are the
    /// argument's own objects, not clones, and duplicates are not filtered.
    /// </summary>
    public void AddSubElement(TaskSubElement subElement) {
      TaskSubElement localTaskSubElement;
      if ((localTaskSubElement = GetSubElement(subElement.Id)) == null) {
        var clone = subElement.Clone();
        clone.SetParent(this);
        
        // new collection is generated only if a new element needs to be added
        if (SubElements == null) {
          SubElements = new List<TaskSubElement>();
        }
        SubElements.Add(clone);        
      }
      else {
        if (subElement.Files != null) {
          // A null local Files or RegKeys list is treated as empty.
          localTaskSubElement.Files = (localTaskSubElement.Files ?? new List<Files>()).Concat(subElement.Files).ToList();
        }
        
        if (subElement.RegKeys != null) {
          localTaskSubElement.RegKeys = (localTaskSubElement.RegKeys ?? new List<RegKey>()).Concat(subElement.RegKeys).ToList();
        }
      }
    }

    /// <summary>
    /// Generic entry point from ICollectionContaining; anything that is not a TaskSubElement is
    /// rejected with ArgumentException.
    /// </summary>
    public void Add(BCWipeFamilyJsonDalObject obj) {
      var element = obj as TaskSubElement;
      if (element != null) {
        AddSubElement(element);
      }
      else {
        throw new ArgumentException("Argument is not castable to the TaskSubElement class.", "obj");
      }
    }

    public void AddFiles(Files files) {
      // Stores a reparented clone; the same pattern is used in AddRegKey and AddVolume.
      var clone = files.Clone();
      clone.SetParent(this);
      
      // new collection is generated only if a new element needs to be added
      if (Files == null) {
        Files = new List<Files>();
      }
      
      Files.Add(clone); 
    }

    public void AddRegKey(RegKey regKey) {
      var clone = regKey.Clone();
      clone.SetParent(this);
      
      // new collection is generated only if a new element needs to be added
      if (RegKeys == null) {
        RegKeys = new List<RegKey>();
      }
      
      RegKeys.Add(clone);
    }

    public void AddVolume(Volume volume) {
      var clone = volume.Clone();
      clone.SetParent(this);
      
      // new collection is generated only if a new element needs to be added
      if (Volumes == null) {
        Volumes = new List<Volume>();
      }
      
      Volumes.Add(clone);
    }

    /// <summary>
    /// Exact, case-sensitive name match; the first match wins.
    /// </summary>
    public RegKey GetRegKey(string name) {
      if (RegKeys != null) {
        foreach (var regKey in RegKeys) {
          if (regKey.Name == name) {
            return regKey;
          }
        }
      }

      return null;
    }

    public Files GetFiles(string representation) {
      if (Files != null) {
        foreach (var file in Files) {
          if (file.StringRepresentation == representation.Trim()) {
            return file;
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Trims the argument only, and calling it with a null uuid throws.
    /// </summary>
    public Volume GetVolume(string uuid) {
      if (Volumes != null) {
        foreach (var volume in Volumes) {
          if (volume.Uuid == uuid.Trim()) {
            return volume;
          }
        }
      }

      return null;
    }

    public TaskSubElement GetSubElement(string id) {
      if (SubElements != null) {
        foreach (var subElement in SubElements) {
          if (subElement.Id == id) {
            return subElement;
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Returns null for an unknown id rather than throwing.
    /// </summary>
    public TaskSubElement this[string id] => GetSubElement(id);

    [JsonIgnore]
    public ICollection<BCWipeFamilyJsonDalObject> Collection => SubElements?.Cast<BCWipeFamilyJsonDalObject>().ToList();
  }
}
