/*
 * Holds four string lists for included and excluded files and included and excluded apps,
 * serialized under the keys fileIncluded, fileExcluded, appIncluded and appExcluded. The Aux
 * properties are what the serializer reads and writes, while the JsonIgnore properties return the
 * same list objects. A list stays null until something adds to it. The Add methods create it
 * lazily and skip values already present, and copying rebuilds the lists through them. ToString
 * fills null include lists with "*" before calling the base ToString under a temporarily changed
 * UI culture.
 */
using Jalsalio.UI.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.Windows;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Jalsalio.UI.BCWipeGUI.Model.DAL
{
    public class FileList : BCWipeJsonDalObject<FileList>
    {

        [JsonProperty(PropertyName = "fileIncluded")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public IList<string> AuxFilesIncluded { get; set; }

        [JsonProperty(PropertyName = "fileExcluded")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public IList<string> AuxFilesExcluded { get; set; }

        [JsonProperty(PropertyName = "appIncluded")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public IList<string> AuxAppsIncluded { get; set; }

        [JsonProperty(PropertyName = "appExcluded")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public IList<string> AuxAppsExcluded { get; set; }

        /// <summary>
        /// Returns the AuxFilesIncluded list itself, not a copy, typed as IEnumerable so it offers
        /// no add or remove members; the other three getters return IList.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<string> FilesIncluded
        {
            get
            {
                return AuxFilesIncluded;
            }
        }

        [JsonIgnore]
        public IList<string> FilesExcluded
        {
            get
            {
                return AuxFilesExcluded;
            }
        }

        [JsonIgnore]
        public IList<string> AppsIncluded
        {
            get
            {
                return AuxAppsIncluded;
            }
        }

        [JsonIgnore]
        public IList<string> AppsExcluded
        {
            get
            {
                return AuxAppsExcluded;
            }
        }

        /// <summary>
        /// Removes repeats in place and keeps the last occurrence of each value. It loops over a
        /// ToList snapshot because removing during direct enumeration would throw, and Remove drops
        /// the first match. Example: for [a, b, a], the first a has count 2 and is removed, leaving
        /// [b, a]; b and the second a then count 1, so the result is [b, a].
        /// </summary>
        private void NormalizeFileSubList(IList<string> fileList)
        {
            if (fileList != null)
            {
                foreach (string file in fileList.ToList())
                {
                    if (fileList.Where((string s) => { return s == file; }).Count() > 1)
                    {
                        fileList.Remove(file);
                    }
                }
            }
        }

        /// <summary>
        /// Null lists are passed through untouched, so Normalize never creates lists.
        /// </summary>
        public void Normalize()
        {
            NormalizeFileSubList(AuxFilesIncluded);
            NormalizeFileSubList(AuxFilesExcluded);
            NormalizeFileSubList(AuxAppsIncluded);
            NormalizeFileSubList(AuxAppsExcluded);
        }

        [JsonIgnore]
        public override string JsonEntityName
        {
            get
            {
                return "list";
            }
        }

        [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "Override method, implementation does nothing")]
        public override void UpdateValuePublicPropertiesFrom(FileList fc)
        {
        }

        /// <summary>
        /// Only lists that are non-null in the source are copied; a null source list leaves this
        /// object's list as it was. Each copied list is cleared or created, then refilled through
        /// the Add methods. Source duplicates therefore collapse to their first occurrence, so [x,
        /// y, x] becomes [x, y], and this object keeps its own list instances.
        /// </summary>
        public override void UpdateReferencePublicPropertiesFrom(FileList fc)
        {
            if (fc.FilesIncluded != null)
            {
                if (AuxFilesIncluded != null)
                {
                    AuxFilesIncluded.Clear();
                }
                else
                {
                    AuxFilesIncluded = new List<string>();
                }
                foreach (string files in fc.FilesIncluded)
                {
                    AddFilesIncluded(files);
                }
            }

            if (fc.FilesExcluded != null)
            {
                if (AuxFilesExcluded != null)
                {
                    AuxFilesExcluded.Clear();
                }
                else
                {
                    AuxFilesExcluded = new List<string>();
                }
                foreach (string files in fc.FilesExcluded)
                {
                    AddFilesExcluded(files);
                }
            }

            if (fc.AppsIncluded != null)
            {
                if (AuxAppsIncluded != null)
                {
                    AuxAppsIncluded.Clear();
                }
                else
                {
                    AuxAppsIncluded = new List<string>();
                }
                foreach (string files in fc.AppsIncluded)
                {
                    AddAppsIncluded(files);
                }
            }

            if (fc.AppsExcluded != null)
            {
                if (AuxAppsExcluded != null)
                {
                    AuxAppsExcluded.Clear();
                }
                else
                {
                    AuxAppsExcluded = new List<string>();
                }
                foreach (string files in fc.AppsExcluded)
                {
                    AddAppsExcluded(files);
                }
            }
        }

        [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "Override method, implementation does nothing")]
        public override void UpdateMetaPublicPropertiesFrom(FileList anotherObj)
        {
        }

        /// <summary>
        /// Null lists stay null here, so a later ToString still replaces a null include list with
        /// "*".
        /// </summary>
        public void Clear()
        {
            if (AuxFilesIncluded != null)
            {
                AuxFilesIncluded.Clear();
            }
            if (AuxFilesExcluded != null)
            {
                AuxFilesExcluded.Clear();
            }
            if (AuxAppsIncluded != null)
            {
                AuxAppsIncluded.Clear();
            }
            if (AuxAppsExcluded != null)
            {
                AuxAppsExcluded.Clear();
            }
        }

        /// <summary>
        /// Contains is only checked when the list already existed, because a newly created list is
        /// empty; the three Add methods below follow the same pattern.
        /// </summary>
        public void AddFilesIncluded(string files)
        {
            if (AuxFilesIncluded == null)
            {
                AuxFilesIncluded = new List<string>();
            }
            else if (AuxFilesIncluded.Contains(files))
            {
                return;
            }
            AuxFilesIncluded.Add(files);
        }

        public void AddFilesExcluded(string files)
        {
            if (AuxFilesExcluded == null)
            {
                AuxFilesExcluded = new List<string>();
            }
            else if (AuxFilesExcluded.Contains(files))
            {
                return;
            }
            AuxFilesExcluded.Add(files);
        }

        public void AddAppsIncluded(string files)
        {
            if (AuxAppsIncluded == null)
            {
                AuxAppsIncluded = new List<string>();
            }
            else if (AuxAppsIncluded.Contains(files))
            {
                return;
            }
            AuxAppsIncluded.Add(files);
        }

        public void AddAppsExcluded(string files)
        {
            if (AuxAppsExcluded == null)
            {
                AuxAppsExcluded = new List<string>();
            }
            else if (AuxAppsExcluded.Contains(files))
            {
                return;
            }
            AuxAppsExcluded.Add(files);
        }

        /// <summary>
        /// This call changes the object: a null include list becomes a list holding "*" and stays
        /// so afterwards, while null exclude lists remain null.
        /// </summary>
        public override string ToString()
        {
            if (AuxFilesIncluded == null)
            {
                AddFilesIncluded("*");
            }
            if (AuxAppsIncluded == null)
            {
                AddAppsIncluded("*");
            }

            // The UI culture is saved, then reset by passing null to SetCurrentThreadUICulture for
            // the base call. It is restored in finally whether that call returns or throws.
            var cultureInfo = System.Threading.Thread.CurrentThread.CurrentUICulture;
            try
            {
                UI.Utils.CommonUtils.SetCurrentThreadUICulture(null);
                return base.ToString();
            }
            catch (Exception exc)
            {
                // An exception from the base ToString is logged and not rethrown, and the method
                // then returns an empty string.
                Logger.Instance.Log(exc, false);
            }
            finally
            {
                UI.Utils.CommonUtils.SetCurrentThreadUICulture(cultureInfo);
            }
            return string.Empty;
        }
    }
}
