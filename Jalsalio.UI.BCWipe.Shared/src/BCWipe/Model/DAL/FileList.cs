/*
 * Holds four string lists of included and excluded files and applications, which serialize to JSON
 * under the entity name "list". The lists start null and are created on first use by the Add
 * methods, which skip values already present. UpdateReferencePublicPropertiesFrom rebuilds each
 * local list through those Add methods, so copied lists come out distinct. Normalize removes
 * repeats from lists filled some other way, such as by deserialization. ToString replaces null
 * include lists with "*", then calls the base ToString with the thread UI culture swapped out for
 * the call.
 */
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Jalsalio.UI.Windows;
using Jalsalio.UI.Windows.Diagnostics;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL
{
    /// <summary>
    /// Included and excluded file and application lists, each kept free of duplicates when filled
    /// through the Add methods.
    /// </summary>
    public class FileList : BCWipeFamilyJsonDalObject<FileList>
    {
        /// <summary>
        /// This list has no initializer, so it stays null until deserialization, an Add call or an
        /// update assigns it; every member of this class tests the four lists for null before using
        /// them.
        /// </summary>
        [JsonProperty(PropertyName = "fileIncluded")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public IList<string> InternalFilesIncluded { get; set; }

        [JsonProperty(PropertyName = "fileExcluded")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public IList<string> InternalFilesExcluded { get; set; }

        [JsonProperty(PropertyName = "appIncluded")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public IList<string> InternalAppsIncluded { get; set; }

        [JsonProperty(PropertyName = "appExcluded")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public IList<string> InternalAppsExcluded { get; set; }

        /// <summary>
        /// Returns the stored list object itself, not a copy. FilesIncluded exposes it as
        /// IEnumerable, but the three properties below expose it as IList, so edits made through
        /// them skip the Add methods' duplicate check.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<string> FilesIncluded
        {
            get => InternalFilesIncluded;
        }

        [JsonIgnore]
        public IList<string> FilesExcluded
        {
            get => InternalFilesExcluded;
        }

        [JsonIgnore]
        public IList<string> AppsIncluded
        {
            get => InternalAppsIncluded;
        }

        [JsonIgnore]
        public IList<string> AppsExcluded
        {
            get => InternalAppsExcluded;
        }

        /// <summary>
        /// Remove deletes the first occurrence, so later copies keep their place. For example,
        /// ["a","b","a"] becomes ["b","a"]: the first "a" has count 2 and one copy is removed, "b"
        /// has count 1, and the remaining "a" then has count 1.
        /// </summary>
        private void NormalizeFileSubList(IList<string> fileList)
        {
            if (fileList != null)
            {
                foreach (string s in fileList.ToList())
                {
                    // Removes one copy of each repeated value per pass over a snapshot, so a value
                    // seen three times ends with one copy.
                    int count = fileList.Where(s1 => s1 == s).Count();
                    if (count > 1)
                        fileList.Remove(s);
                }
            }
        }

        /// <summary>
        /// Null lists are skipped. Each list keeps one copy of every value, placed as in the
        /// example above.
        /// </summary>
        public void Normalize()
        {
            NormalizeFileSubList(InternalFilesIncluded);
            NormalizeFileSubList(InternalFilesExcluded);
            NormalizeFileSubList(InternalAppsIncluded);
            NormalizeFileSubList(InternalAppsExcluded);
        }

        [JsonIgnore]
        [SuppressMessage("Usage", "CA2214:Do not call overridable methods in constructors", Justification = "<Pending>")]
        public override string JsonEntityName
        {
            get
            {
                return "list";
            }
        }

        /// <summary>
        /// Left empty because this type has no value properties; all list content is copied in
        /// UpdateReferencePublicPropertiesFrom.
        /// </summary>
        public override void UpdateValuePublicPropertiesFrom(FileList fc)
        {
        }

        public override void UpdateReferencePublicPropertiesFrom(FileList fc)
        {
            // A null list in the update leaves the local list as is; a non-null one replaces it
            // with its distinct entries.
            if (fc.FilesIncluded != null)
            {
                if (InternalFilesIncluded != null)
                {
                    InternalFilesIncluded.Clear();
                }
                else
                {
                    InternalFilesIncluded = new List<string>();
                }
                // Going through the Add method drops repeats from the source. For example, a
                // source ["x","x","y"] leaves the local list as ["x","y"].
                foreach (string s in fc.FilesIncluded)
                {
                    AddFilesIncluded(s);
                }
            }
            if (fc.FilesExcluded != null)
            {
                if (InternalFilesExcluded != null)
                {
                    InternalFilesExcluded.Clear();
                }
                else
                {
                    InternalFilesExcluded = new List<string>();
                }
                foreach (string s in fc.FilesExcluded)
                {
                    AddFilesExcluded(s);
                }
            }
            if (fc.AppsIncluded != null)
            {
                if (InternalAppsIncluded != null)
                {
                    InternalAppsIncluded.Clear();
                }
                else
                {
                    InternalAppsIncluded = new List<string>();
                }
                foreach (string s in fc.AppsIncluded)
                {
                    AddAppsIncluded(s);
                }
            }
            if (fc.AppsExcluded != null)
            {
                if (InternalAppsExcluded != null)
                {
                    InternalAppsExcluded.Clear();
                }
                else
                {
                    InternalAppsExcluded = new List<string>();
                }
                foreach (string s in fc.AppsExcluded)
                {
                    AddAppsExcluded(s);
                }
            }
        }

        public override void UpdateMetaPublicPropertiesFrom(FileList anotherObj)
        {
        }

        /// <summary>
        /// Empties the lists but leaves null lists null. As a result, ToString still turns a list
        /// that was never created into "*", while a list that was cleared stays empty.
        /// </summary>
        public void Clear()
        {
            if (InternalFilesIncluded != null)
            {
                InternalFilesIncluded.Clear();
            }
            if (InternalFilesExcluded != null)
            {
                InternalFilesExcluded.Clear();
            }
            if (InternalAppsIncluded != null)
            {
                InternalAppsIncluded.Clear();
            }
            if (InternalAppsExcluded != null)
            {
                InternalAppsExcluded.Clear();
            }
        }

        public void AddFilesIncluded(string files)
        {
            // A new list skips the duplicate check since it is empty.
            if (InternalFilesIncluded == null)
            {
                InternalFilesIncluded = new List<string>();
            }
            else if (InternalFilesIncluded.Contains(files))
            {
                return;
            }
            InternalFilesIncluded.Add(files);
        }

        /// <summary>
        /// Works the same way as AddFilesIncluded. The duplicate check uses string equality, which
        /// is case-sensitive, so "A.txt" and "a.txt" are both kept.
        /// </summary>
        public void AddFilesExcluded(string files)
        {
            if (InternalFilesExcluded == null)
            {
                InternalFilesExcluded = new List<string>();
            }
            else if (InternalFilesExcluded.Contains(files))
            {
                return;
            }
            InternalFilesExcluded.Add(files);
        }

        /// <summary>
        /// Like the other Add methods, this creates the list on first use and then ignores any
        /// value it already holds.
        /// </summary>
        public void AddAppsIncluded(string files)
        {
            if (InternalAppsIncluded == null)
            {
                InternalAppsIncluded = new List<string>();
            }
            else if (InternalAppsIncluded.Contains(files))
            {
                return;
            }
            InternalAppsIncluded.Add(files);
        }

        public void AddAppsExcluded(string files)
        {
            if (InternalAppsExcluded == null)
            {
                InternalAppsExcluded = new List<string>();
            }
            else if (InternalAppsExcluded.Contains(files))
            {
                return;
            }
            InternalAppsExcluded.Add(files);
        }

        public override string ToString()
        {
            // Serialising turns null include lists into "*", and this stays in the object after
            // the call.
            if (InternalFilesIncluded == null)
            {
                // This assignment stays on the object after the call, so a later Add appends to a
                // list that already holds "*".
                InternalFilesIncluded = new List<string> { "*" };
            }
            if (InternalAppsIncluded == null)
            {
                InternalAppsIncluded = new List<string> { "*" };
            }

            // The culture is switched only for serialization and restored in finally, even when it
            // throws.
            CultureInfo previousUI = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);
                // The finally block runs before this value is returned, so the caller always gets
                // the result with the previous UI culture already restored.
                return base.ToString();
            }
            catch (System.Exception e)
            {
                // The exception is logged and not rethrown, so the caller cannot tell a failed
                // serialization apart from empty output.
                DebugLogger.Instance.Log(e, false, 30);
            }
            finally
            {
                Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(previousUI);
            }
            // Reached only after an exception was logged.
            return string.Empty;
        }
    }
}
