/*
 * Describes a folder with include and exclude name patterns as the JSON entity "files", and
 * renders it into several string forms. Folder turns the "<Empty>" placeholder into an empty
 * string. A merge copies the folder, appends the other object's patterns, and then removes
 * duplicates through Distinct. FullPathIncludes and FullPathExcludes build "folder\{a | b}" style
 * paths, and StringRepresentation builds a colon/semicolon/newline form.
 */
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL
{
    public class Files : BCWipeFamilyJsonDalObject<Files>
    {
        [JsonIgnore]
        public string EmptyFolder
        {
            // Placeholder text that the Folder setter stores as an empty string.
            get { return "<Empty>"; }
        }
        [JsonProperty(PropertyName = "folder")]
        public string Folder
        {
            get
            {
                return _folder;
            }
            set
            {
                try
                {
                    // "<Empty>" becomes an empty string. Any other value, including null, is
                    // stored unchanged.
                    _folder = (value == EmptyFolder) ? string.Empty : value;
                }
                catch
                {
                    _folder = value;
                }
            }
        }

        [JsonProperty(PropertyName="includes")]
        public IList<string> Includes { get; set; }

        [JsonProperty(PropertyName = "excludes")]
        public IList<string> Excludes { get; set; }

        [JsonIgnore]
        private string _folder = "";

        public Files()
        {
        }
        /// <summary>
        /// Appends "*" (the same as Filter.All) on every call, even if it is already there.
        /// Distinct removes the repeats.
        /// </summary>
        public void Initialize()
        {
            if (Includes == null)
            {
                Includes = new List<string>();
            }
            Includes.Add("*");
        }

        [JsonIgnore]
        public override string JsonEntityName
        {
            get
            {
                return "files";
            }
        }

        public override void UpdateValuePublicPropertiesFrom(Files f)
        {
            Folder = f.Folder;
        }

        public override void UpdateReferencePublicPropertiesFrom(Files anotherObj)
        {
            if (anotherObj.Includes != null)
            {
                if (Includes == null)
                {
                    Includes = new List<string>();
                }
                // Appends the other object's patterns to the existing ones rather than replacing
                // them.
                foreach (string s in anotherObj.Includes)
                {
                    Includes.Add(s);
                }
            }
            if (anotherObj.Excludes != null)
            {
                if (Excludes == null)
                {
                    Excludes = new List<string>();
                }
                foreach (string s in anotherObj.Excludes)
                {
                    Excludes.Add(s);
                }
            }
            // Removes the duplicates that the appends above may have introduced.
            Distinct();
        }

        public override void UpdateMetaPublicPropertiesFrom(Files anotherObj)
        {
        }

        [JsonIgnore]
        [Obsolete("Files class does not implement IUniquelyIdentified interface")]
        public bool IsIdOnlySerialization
        {
            get
            {
                return false;
            }
            set
            {
                // Reads always return false, and any write throws MemberAccessException.
                throw new MemberAccessException("Files class does not implement IUniquelyIdentified interface");
            }
        }

        public void Distinct()
        {
            if (Includes != null)
            {
                IList<string> tmpList = new List<string>();
                // Rebuilds the list as a new List without repeats, keeping first-occurrence order.
                // Comparison is exact and case-sensitive.
                foreach (string f in Includes.Distinct())
                {
                    tmpList.Add(f);
                }
                Includes = tmpList;
                Includes.OrderBy(str => str);
            }
            if (Excludes != null)
            {
                IList<string> tmpList = new List<string>();
                foreach (string f in Excludes.Distinct())
                {
                    tmpList.Add(f);
                }
                Excludes = tmpList;
                Excludes.OrderBy(str => str);
            }
        }

        [JsonIgnore]
        public string FullPathIncludes
        {
            get
            {
                string includes = string.Empty;
                // For example, Folder "C:\Data" with includes ["*.txt;", "*.doc"] gives "\{*.txt |
                // *.doc" plus "}", so the result is "C:\Data\{*.txt | *.doc}". A single "*" yields
                // "C:\Data\*".
                if (Includes != null && Includes.Count > 0)
                {
                    includes += "\\";
                    if (Includes.Count > 1)
                    {
                        includes += "{";
                    }
                    foreach (string s in Includes)
                    {
                        includes += s;
                        // Drops at most one trailing ';' per pattern.
                        if (includes[includes.Length - 1] == ';')
                        {
                            includes = includes.Substring(0, includes.Length - 1);
                        }
                        includes += " | ";
                    }
                    // Strips the final " | " that the loop appended.
                    if (includes.Length > 2)
                    {
                        includes = includes.Substring(0, includes.Length - 3);
                    }
                    if (Includes.Count > 1)
                    {
                        includes += "}";
                    }
                    includes = Folder + includes;
                }
                else
                {
                    // With no includes, the result is just the folder.
                    includes = Folder;
                }
                return includes;
            }
        }

        [JsonIgnore]
        public string FullPathExcludes
        {
            get
            {
                string excludes = string.Empty;
                // Builds the same way as FullPathIncludes, from Excludes. For example, "C:\Data"
                // with ["*.tmp"] gives "C:\Data\*.tmp".
                if (Excludes != null && Excludes.Count > 0)
                {
                    excludes += "\\";
                    if (Excludes.Count > 1)
                    {
                        excludes += "{";
                    }
                    foreach (string s in Excludes)
                    {
                        excludes += s;
                        if (excludes[excludes.Length - 1] == ';')
                        {
                            excludes = excludes.Substring(0, excludes.Length - 1);
                        }
                        excludes += " | ";
                    }
                    if (excludes.Length > 2)
                    {
                        excludes = excludes.Substring(0, excludes.Length - 3);
                    }
                    if (Excludes.Count > 1)
                    {
                        excludes += "}";
                    }
                    excludes = Folder + excludes;
                }
                else
                {
                    excludes = Folder;
                }
                return excludes;
            }
        }

        /// <summary>
        /// Joins the entries with "\n" and no trailing newline. A null or empty list gives an empty
        /// string.
        /// </summary>
        private static string GetListStringRepresentation(IList<string> list)
        {
            string l = string.Empty;
            if (list != null)
            {
                foreach (string s in list)
                {
                    l += s + "\n";
                }
            }
            if (l.Length > 0)
            {
                l = l.Substring(0, l.Length - 1);
            }
            return l;
        }

        [JsonIgnore]
        public string StringRepresentation
        {
            get
            {
                // For example, Folder "C:\Data", Includes ["*"] and no Excludes produce
                // ":C:\Data;*;".
                return ":" + Folder + ";" + GetListStringRepresentation(Includes) + ";" + GetListStringRepresentation(Excludes);
            }
        }

        [JsonIgnore]
        public string StringRepresentationDisplay
        {
            get
            {
                string e = string.Empty;
                if (Excludes != null && Excludes.Count > 0)
                {
                    // For example, "C:\Data\* (not *.tmp)". Without excludes, the result ends with
                    // a trailing space.
                    e = "(not " + GetListStringRepresentation(Excludes) + ")";
                }
                return Folder + "\\" + GetListStringRepresentation(Includes) + " " + e;
            }
        }

        public class Filter
        {
            /// <summary>
            /// Wildcard matching every name, the same pattern that Initialize adds.
            /// </summary>
            public const string All = "*";
        }
    }
}
