/*
 * Wraps one file-wipe target, a folder with include and exclude patterns, as a list entry, with
 * the folder stored in the base Value. The Files constructor copies a data object's folder and
 * pattern lists in. The string properties join the patterns into single-line, bulleted or plain
 * multiline text for display. ToString folds folder and patterns into one key, which the task view
 * model uses as an element Id and to match entries. IsChecked, EstimatedTime, Id and IsComplete
 * are state that the task view model reads and sets.
 */
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.UserControls.ViewModel.ListEntry;
using System;
using System.Collections.ObjectModel;

using GalaSoft.MvvmLight.Ioc;


namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Task
{
    public class FilesEntry : ListEntry
    {
        /// <summary>
        /// DisplayString is resolved from the SimpleIoc container in both constructors, so it must
        /// be registered before any entry is created.
        /// </summary>
        public FilesEntry(string name) : base(name)
        {
            DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();
        }

        /// <summary>
        /// The base receives files.StringRepresentation, but Folder is then written through its
        /// setter into Value; a null Includes or Excludes list leaves that collection empty instead
        /// of failing.
        /// </summary>
        public FilesEntry(Files files) : base(files.StringRepresentation)
        {
            DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();
            Folder = files.Folder;
            if (files.Includes != null)
            {
                foreach (string include in files.Includes)
                {
                    Includes.Add(include);
                }
            }
            if (files.Excludes != null)
            {
                foreach (string exclude in files.Excludes)
                {
                    Excludes.Add(exclude);
                }
            }
        }

        public DisplayString DisplayString { get; set; }
        public bool IsChecked { get; set; }
        /// <summary>
        /// The task view model sums EstimatedTime over checked entries, and matches Id against the
        /// Ids of reported task elements.
        /// </summary>
        public TimeSpan EstimatedTime { get; set; } = TimeSpan.Zero;
        public string Id { get; set; } = string.Empty;

        private bool _isComplete = false;
        /// <summary>
        /// Setting IsComplete raises no change notification; callers raise "IsComplete" on the
        /// entry themselves after setting it.
        /// </summary>
        public bool IsComplete
        {
            get { return _isComplete; }
            set { _isComplete = value; }
        }

        public double? Stat1 { get; set; }

        public int? Stat2 { get; set; }

        /// <summary>
        /// A null Value reads as "", and a string has leading and trailing '\n' trimmed (e.g.
        /// "\nC:\Temp\n" gives "C:\Temp"); any other Value type throws TypeAccessException, while
        /// the setter stores its input untrimmed.
        /// </summary>
        public string Folder
        {
            get
            {
                string folder = null;
                if (Value == null)
                {
                    folder = string.Empty;
                }
                else if (Value.GetType() == typeof(string))
                {
                    folder = ((string)Value).Trim('\n');
                }
                else
                {
                    throw new TypeAccessException("List entry value is not a string");
                }

                return folder;
            }
            set
            {
                Value = value;
            }
        }

        public bool HasIncludes
        {
            get { return Includes.Count > 0; }
        }

        public bool HasExcludes
        {
            get { return Excludes.Count > 0; }
        }

        /// <summary>
        /// The setter swaps the backing collection without a change notification; HasIncludes and
        /// the joined-text properties read whichever collection is current.
        /// </summary>
        public ObservableCollection<string> _Includes = new ObservableCollection<string>();
        public ObservableCollection<string> Includes
        { 
            get => _Includes;
            set
            {
                _Includes = value;
            }
        }

        /// <summary>
        /// Each pattern is prefixed with "; " and the first two characters are then cut, e.g.
        /// ["*.tmp","*.log"] gives "; *.tmp; *.log" and then "*.tmp; *.log"; no patterns give "".
        /// </summary>
        public string Include
        {
            get
            {
                string include = string.Empty;
                if (Includes != null)
                {
                    foreach (string i in Includes)
                    {
                        include += "; " + i;
                    }
                    if (include.Length > 2)
                    {
                        include = include.Substring(2);
                    }
                    else
                    {
                        include = string.Empty;
                    }
                }

                return include;
            }
        }

        /// <summary>
        /// Each pattern goes on its own line after "• "; with the two-character "\r\n" newline the
        /// cut removes just the leading break, e.g. ["a","b"] gives "• a\r\n• b".
        /// </summary>
        public string IncludeMultiline
        {
            get
            {
                string include = string.Empty;
                if (Includes != null)
                {
                    foreach (string i in Includes)
                    {
                        include += Environment.NewLine + "• " + i;
                    }
                    if (include.Length > 2)
                    {
                        include = include.Substring(2);
                    }
                    else
                    {
                        include = string.Empty;
                    }
                }

                return include;
            }
        }
        /// <summary>
        /// Same as IncludeMultiline but without bullets; the same two-character cut drops the
        /// leading line break.
        /// </summary>
        public string IncludeMultilineTooltip
        {
            get
            {
                string include = string.Empty;
                if (Includes != null)
                {
                    foreach (string i in Includes)
                    {
                        include += Environment.NewLine + i;
                    }
                    if (include.Length > 2)
                    {
                        include = include.Substring(2);
                    }
                    else
                    {
                        include = string.Empty;
                    }
                }

                return include;
            }
        }

        public ObservableCollection<string> Excludes { get; set; } = new ObservableCollection<string>();
        /// <summary>
        /// Unlike Include, an empty exclude list shows the None text of the container's
        /// DisplayString instead of "".
        /// </summary>
        public string Exclude
        {
            get
            {
                string exclude = string.Empty;
                if (Excludes != null)
                {
                    foreach (string e in Excludes)
                    {
                        exclude += "; " + e;
                    }
                    if (exclude.Length > 2)
                    {
                        exclude = exclude.Substring(2);
                    }
                    else
                    {
                        exclude = SimpleIoc.Default.GetInstance<DisplayString>().None;
                    }
                }

                return exclude;
            }
        }
        public string ExcludeMultiline
        {
            get
            {
                string exclude = string.Empty;
                if (Excludes != null)
                {
                    foreach (string e in Excludes)
                    {
                        exclude += Environment.NewLine + "• " + e;
                    }
                    if (exclude.Length > 2)
                    {
                        exclude = exclude.Substring(2);
                    }
                    else
                    {
                        exclude = string.Empty;
                    }
                }

                return exclude;
            }
        }

        public string ExcludeMultilineTooltip
        {
            get
            {
                string exclude = string.Empty;
                if (Excludes != null)
                {
                    foreach (string e in Excludes)
                    {
                        exclude += Environment.NewLine + e;
                    }
                    if (exclude.Length > 2)
                    {
                        exclude = exclude.Substring(2);
                    }
                    else
                    {
                        exclude = string.Empty;
                    }
                }

                return exclude;
            }
        }

        /// <summary>
        /// Builds the matching key, e.g. Folder "C:\Temp", Includes ["*.tmp"], Excludes
        /// ["*.bak","*.old"] gives ":C:\Temp\;(include: *.tmp , exclude: *.bak, *.old)"; an empty
        /// folder gives ":\;".
        /// </summary>
        public override string ToString()
        {
            // 1. check directory
            string dir = Folder;
            string dirCheckType = string.Empty;
            // The length check keeps Substring from failing on an empty folder.
            if (dir.Length > 0)
            {
                dirCheckType = dir.Substring(dir.Length - 1, 1);
            }
            // A folder already ending in '\' or '/' is left unchanged, so "C:\Temp" and "C:\Temp\"
            // produce the same key.
            if (dirCheckType != "\\" && dirCheckType != "/")
            {
                dir += "\\";
            }

            // 2. add folder
            string val = ":" + dir + ";";
            
            // 3. include
            if (Includes.Count > 0)
            {
                val += "(include: ";
            }
            foreach (string incl in Includes)
            {
                val += incl + ", ";
            }
            // cut last ", "
            if (Includes.Count > 0)
            {
                // Removes the ", " left after the last include pattern.
                val = val.Substring(0, val.Length - 2);
            }

            // 4. exclude
            if (Excludes.Count > 0)
            {
                val += " , exclude: ";
            }
            foreach (string excl in Excludes)
            {
                val += excl + ", ";
            }
            // cut last ", "
            if (Excludes.Count > 0)
            {
                // Removes the ", " left after the last exclude pattern.
                val = val.Substring(0, val.Length - 2);
            }

            // 5. close the brackets if needed
            if (Includes.Count > 0 || Excludes.Count > 0)
            {
                val += ")";
            }

            return val;
        }
    }
}
