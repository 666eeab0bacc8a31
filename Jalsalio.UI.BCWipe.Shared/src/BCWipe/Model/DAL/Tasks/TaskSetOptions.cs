/*
 * Holds the wipe options sent with a task set, such as wipe scheme, slack and NTFS wiping flags,
 * logging and a skipped-path list. Its merge methods copy scalar settings outright and replace the
 * skipped list in place.
 */
namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks {
  using System.Collections.Generic;
  using Newtonsoft.Json;
  using Jalsalio.UI.MVVM.Model.DAL.Json;

  public class TaskSetOptions : BCWipeFamilyJsonDalObject<TaskSetOptions> {

    [JsonProperty(PropertyName = "wipeScheme")]
    public string WipeSchemeName { get; set; }

    [JsonProperty(PropertyName = "verifyLastPass")]
    public bool? VerifyLastPass { get; set; }

    [JsonProperty(PropertyName = "wipeFileSlacks")]
    public bool? WipeFileSlacks { get; set; }

    [JsonProperty(PropertyName = "wipeDirectorySlacks")]
    public bool? WipeDirectorySlacks { get; set; }

    [JsonProperty(PropertyName = "wipeNtfsMftRecords")]
    public bool? WipeNtfsMftRecords { get; set; }

    [JsonProperty(PropertyName = "wipeNtfsTransactionLogFile")]
    public bool? WipeNtfsTransactionLogFile { get; set; }

    [JsonProperty(PropertyName = "writeLog")]
    public bool? WriteLog { get; set; }

    [JsonProperty(PropertyName = "logFilePath")]
    public string LogFilePath { get; set; }

    [JsonProperty(PropertyName = "useSkippedList")]
    public bool? UseSkippedList { get; set; }

    [JsonProperty(PropertyName = "skippedList")]
    public IList<string> SkippedList { get; set; }

    [JsonIgnore]
    public override string JsonEntityName {
      get { return "options"; }
    }

    /// <summary>
    /// Copies every scalar unconditionally, so a null in the source clears the local setting,
    /// unlike the null-skipping merges in Task and TaskElement.
    /// </summary>
    public override void UpdateValuePublicPropertiesFrom(TaskSetOptions options) {
      VerifyLastPass = options.VerifyLastPass;
      WipeDirectorySlacks = options.WipeDirectorySlacks;
      WipeFileSlacks = options.WipeFileSlacks;
      WipeNtfsMftRecords = options.WipeNtfsMftRecords;
      WipeNtfsTransactionLogFile = options.WipeNtfsTransactionLogFile;
      WipeSchemeName = options.WipeSchemeName;
      WriteLog = options.WriteLog;
      LogFilePath = options.LogFilePath;
      UseSkippedList = options.UseSkippedList;
    }

    /// <summary>
    /// Refills the existing list instead of replacing it, so other holders of the same list see the
    /// new contents. A null source list leaves the local list untouched.
    /// </summary>
    public override void UpdateReferencePublicPropertiesFrom(TaskSetOptions options) {
      if (options.SkippedList != null) {
        if (SkippedList != null) {
          SkippedList.Clear();
        }
        else {
          SkippedList = new List<string>();
        }

        foreach (var ss in options.SkippedList) {
          SkippedList.Add(ss);
        }
      }
    }

    /// <summary>
    /// Options have no client-side state, so there is nothing to copy.
    /// </summary>
    public override void UpdateMetaPublicPropertiesFrom(TaskSetOptions anotherObj) {
    }

    public TaskSetOptions() {
    }
  }
}
