/*
 * Holds a task's wipe options, mapped to JSON under the entity name "options". The value merge
 * copies every option from another instance, null strings included, and leaves SkippedList alone.
 * The reference merge copies the two string options only when they are non-null, and replaces the
 * skipped-list contents when the source has a list.
 */
using Jalsalio.UI.Shared.BCWipe.Model.DAL;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Jalsalio.UI.BCWipeGUI.Model.DAL.Task
{
    public class TaskSetOptions : BCWipeJsonDalObject<TaskSetOptions>
    {
        #region Properties

        [JsonProperty(PropertyName = "wipeScheme")]
        public string WipeSchemeName { get; set; }

        [JsonProperty(PropertyName = "verifyLastPass")]
        public bool VerifyLastPass { get; set; }

        [JsonProperty(PropertyName = "wipeFileSlacks")]
        public bool WipeFileSlacks { get; set; }

        [JsonProperty(PropertyName = "wipeDirectorySlacks")]
        public bool WipeDirectorySlacks { get; set; }

        [JsonProperty(PropertyName = "wipeNtfsMftRecords")]
        public bool WipeNtfsMftRecords { get; set; }

        [JsonProperty(PropertyName = "wipeNtfsTransactionLogFile")]
        public bool WipeNtfsTransactionLogFile { get; set; }

        [JsonProperty(PropertyName = "writeLog")]
        public bool WriteLog { get; set; }

        [JsonProperty(PropertyName = "logFilePath")]
        public string LogFilePath { get; set; }

        [JsonProperty(PropertyName = "useSkippedList")]
        public bool UseSkippedList { get; set; }

        [JsonProperty(PropertyName = "skippedList")]
        public IList<string> SkippedList { get; set; }

        #endregion

        #region BCWipe Dal implementation

        [JsonIgnore]
        public override string JsonEntityName => "options";

        /// <summary>
        /// Copies nulls too: a source with no LogFilePath clears this one, and the reference merge,
        /// which skips nulls, cannot restore it.
        /// </summary>
        public override void UpdateValuePublicPropertiesFrom(TaskSetOptions options)
        {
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

        public override void UpdateReferencePublicPropertiesFrom(TaskSetOptions options)
        {
            if (options.WipeSchemeName != null)
            {
                WipeSchemeName = options.WipeSchemeName;
            }
            if (options.LogFilePath != null)
            {
                LogFilePath = options.LogFilePath;
            }
            // Reuses the existing list instance when there is one, so other holders of that list
            // see the new contents; a null source list leaves the current list as it is.
            if (options.SkippedList != null)
            {
                if (SkippedList != null)
                {
                    SkippedList.Clear();
                }
                else
                {
                    SkippedList = new List<string>();
                }

                foreach (string skip in options.SkippedList)
                {
                    SkippedList.Add(skip);
                }
            }
        }

        /// <summary>
        /// No meta properties exist here, so this merge does nothing.
        /// </summary>
        public override void UpdateMetaPublicPropertiesFrom(TaskSetOptions anotherObj)
        {
            return;
        }
        #endregion
    }
}
