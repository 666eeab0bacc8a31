/*
 * Describes a folder plus include and exclude masks, serialized as a JSON object named "files",
 * and renders them as text on demand. A folder given as "<Empty>" is stored as an empty string. A
 * reference update appends another object's masks and then runs Distinct, so both lists come out
 * duplicate-free and sorted. The FullPath properties and the string representations are rebuilt on
 * every read from the current Folder and lists.
 */
using System.Collections.Generic;
using System.Linq;
using Jalsalio.UI.Shared.BCWipe.Model.DAL;
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipeGUI.Model.DAL
{
    public class Files : BCWipeJsonDalObject<Files>
    {
        /// <summary>
        /// Placeholder text that the Folder setter turns into an empty string.
        /// </summary>
        [JsonIgnore]
        public string EmptyFolder => "<Empty>";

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
                    _folder = value == EmptyFolder ? string.Empty : value;
                }
                catch
                {
                    _folder = value;
                }
            }
        }

        [JsonProperty(PropertyName = "includes")]
        public IList<string> Includes { get; set; }

        [JsonProperty(PropertyName = "excludes")]
        public IList<string> Excludes { get; set; }

        public class Filter
        {
            /// <summary>
            /// Mask that matches everything; Initialize adds the same "*" literal.
            /// </summary>
            public const string All = "*";
        }

        /// <summary>
        /// Starts as an empty string, so Folder reads "" rather than null until something else is
        /// assigned.
        /// </summary>
        [JsonIgnore]
        private string _folder = "";

        public Files()
        {
        }

        /// <summary>
        /// Adds the "*" include. Includes must already exist, because this method does not create
        /// it.
        /// </summary>
        public void Initialize()
        {
             Includes.Add("*");
        }

        #region IBCWipeJsonDALObject
        [JsonIgnore]
        public override string JsonEntityName => "files";

        public override void UpdateValuePublicPropertiesFrom(Files f)
        {
            Folder = f.Folder;
        }

        /// <summary>
        /// Appends the other object's masks, creating either list if needed, then calls Distinct.
        /// For example, Includes ["b","a"] merged with ["a","c"] becomes ["a","b","c"].
        /// </summary>
        public override void UpdateReferencePublicPropertiesFrom(Files anotherObj)
        {
            if (anotherObj.Includes != null)
            {
                if (Includes == null)
                {
                    Includes = new List<string>();
                }
                foreach (var inc in anotherObj.Includes)
                {
                    Includes.Add(inc);
                }
            }
            if (anotherObj.Excludes != null)
            {
                if (Excludes == null)
                {
                    Excludes = new List<string>();
                }
                foreach (var exc in anotherObj.Excludes)
                {
                    Excludes.Add(exc);
                }
            }
            Distinct();
        }

        public override void UpdateMetaPublicPropertiesFrom(Files anotherObj)
        {
        }

        /// <summary>
        /// Reads always return false, and any assignment throws MemberAccessException.
        /// </summary>
        [JsonIgnore]
        [System.Obsolete("Files class does not implement IUniquelyIdentified interface")]
        public bool IsIdOnlySerialization
        {
            get => false;
            set => throw new System.MemberAccessException("Files class does not implement IUniquelyIdentified interface");
        }

        #endregion

        /// <summary>
        /// Rebuilds each non-null list without duplicates and sorts it with the default string
        /// comparer; null lists stay null. Each list is replaced by a new List object, so
        /// references still held to the old list do not see the result.
        /// </summary>
        public void Distinct()
        {
            if (Includes != null)
            {
                IList<string> incs = new List<string>();
                foreach (var inc in Includes.Distinct()) 
                {
                    incs.Add(inc);
                }
                
                Includes = incs;
                Includes = Includes.OrderBy(str => str).ToList();
            }
            if (Excludes != null)
            {
                IList<string> excs = new List<string>();
                foreach (var exc in Excludes.Distinct())
                {
                    excs.Add(exc);
                }
                Excludes = excs;
                Excludes = Excludes.OrderBy(str => str).ToList();
            }
        }


        #region FullPathIncludes

        /// <summary>
        /// Builds Folder + "\" + masks. Several masks are wrapped in braces and joined by " | ",
        /// and one trailing ';' is dropped from each mask. For example, Folder "D:\Work" with
        /// ["*.doc;","*.txt"] gives "D:\Work\{*.doc | *.txt}", a single "*" gives "D:\Work\*", and
        /// no masks gives just the folder.
        /// </summary>
        [JsonIgnore]
        public string FullPathIncludes
        {
            get
            {
                var path = string.Empty;
                if (Includes != null && Includes.Count > 0)
                {
                    path = $"\\";
                    if (Includes.Count > 1)
                    {
                        path += "{";
                    }
                    foreach (var inc in Includes)
                    {
                        path += inc;
                        if (path[path.Length - 1] == ';')
                        {
                            path = path.Substring(0, path.Length - 1);
                        }
                        path += " | ";
                    }
                    if (path.Length > 2)
                    {
                        // Drops the " | " appended after the last mask.
                        path = path.Substring(0, path.Length - 3);
                    }
                    if (Includes.Count > 1)
                    {
                        path += "}";
                    }
                    path = Folder + path;
                }
                else
                {
                    path = Folder;
                }
                return path;
            }
        }

        #endregion

        #region FullPathExcludes

        /// <summary>
        /// Same format as FullPathIncludes, built from Excludes.
        /// </summary>
        [JsonIgnore]
        public string FullPathExcludes
        {
            get
            {
                var path = string.Empty;
                if (Excludes != null && Excludes.Count > 0)
                {
                    path = $"\\";
                    if (Excludes.Count > 1)
                    {
                        path += "{";
                    }
                    foreach (var exc in Excludes)
                    {
                        path += exc;
                        if (path[path.Length - 1] == ';')
                        {
                            path = path.Substring(0, path.Length - 1);
                        }
                        path += " | ";
                    }
                    if (path.Length > 2)
                    {
                        path = path.Substring(0, path.Length - 3);
                    }
                    if (Excludes.Count > 1)
                    {
                        path += "}";
                    }
                    path = Folder + path;
                }
                else
                {
                    path = Folder;
                }
                return path;
            }
        }

        #endregion

        #region IStringRepresentedObject
        /// <summary>
        /// Joins the items with "\n" and no trailing newline, so ["a","b"] gives "a\nb"; a null or
        /// empty list gives an empty string.
        /// </summary>
        static string GetListStringRepresentation(IList<string> list)
        {
            var stringRepresentation = string.Empty;
            if (list != null)
            {
                foreach (var element in list)
                {
                    stringRepresentation += element + "\n";
                }                
            }
            if (stringRepresentation.Length > 0)
            {
                stringRepresentation = stringRepresentation.Substring(0, stringRepresentation.Length - 1);
            }
            return stringRepresentation;
        }

        [JsonIgnore]
        public string StringRepresentation
        {
            get
            {
                // Colon-prefixed, semicolon-separated form: Folder "D:\Work", Includes ["*"] and
                // no excludes give ":D:\Work;*;". Several masks inside one field are separated by
                // newlines.
                return $":{Folder};{GetListStringRepresentation(Includes)};{GetListStringRepresentation(Excludes)}";
            }
        }

        /// <summary>
        /// Human-readable form: with Excludes ["*.tmp"] it reads "D:\Work\* (not *.tmp)"; without
        /// excludes it ends in a trailing space after the includes.
        /// </summary>
        [JsonIgnore]
        public string StringRepresentationDisplay
        {
            get
            {
                var excludesStr = string.Empty;
                if ( (Excludes != null) &&  (Excludes.Count > 0) )
                {
                    excludesStr = $"(not {GetListStringRepresentation(Excludes)})";
                }

                return $"{Folder}\\{GetListStringRepresentation(Includes)} {excludesStr}";
            }
        }
        #endregion
    }
}
