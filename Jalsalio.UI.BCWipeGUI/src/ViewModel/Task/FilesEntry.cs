/*
 * Wraps one folder selection and its filters as a list entry. The folder is stored in the base
 * Value, and the include and exclude patterns are held in observable string collections. An entry
 * is filled either from a Model.DAL.Files record or from a name followed by property sets.
 * ToString builds a compact folder-and-filter text, which the task view model uses to match
 * entries and as the element Id in estimated-time requests. Include and Exclude give comma-joined
 * forms of the patterns.
 */
using GalaSoft.MvvmLight.Ioc;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Jalsalio.UI.UserControls.ViewModel.ListEntry;

namespace Jalsalio.UI.BCWipeGUI.ViewModel.Task
{
    public class FilesEntry : ListEntry
    {
        public FilesEntry(string name)
            : base(name)
        {
            DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();
        }

        /// <summary>
        /// The base name is the record's StringRepresentation, and then Folder overwrites Value
        /// with the record's folder. Null Includes or Excludes leave the collections empty.
        /// </summary>
        public FilesEntry(Model.DAL.Files files) : base(files.StringRepresentation)
        {
            DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();
            Folder = files.Folder;
            if (files.Includes != null)
            {
                foreach (string include in files.Includes)
                    Includes.Add(include);
            }
            if (files.Excludes != null)
            {
                foreach (string exclude in files.Excludes)
                    Excludes.Add(exclude);
            }
        }

        public DisplayString DisplayString { get; set; }
        public TimeSpan EstimatedTime { get; set; } = TimeSpan.Zero;
        public string Id { get; set; } = string.Empty;
        public bool IsChecked { get; set; }
        private bool _isComplete;
        /// <summary>
        /// The setter raises no change, so callers that need the view updated raise IsComplete
        /// themselves, as the task view model does.
        /// </summary>
        public bool IsComplete
        {
            get { return _isComplete; }
            set
            {
                _isComplete = value;
            }
        }

        /// <summary>
        /// Reads the base Value. Null gives an empty string, a string comes back with leading and
        /// trailing newlines trimmed, and any other type throws TypeAccessException.
        /// </summary>
        public string Folder
        {
            get
            {
                if (Value == null)
                    return string.Empty;
                else if (Value.GetType() == typeof(string))
                    return ((string)Value).Trim('\n');
                else throw new TypeAccessException("List entry value is not a string");
            }
            set { Value = value; }
        }
        public bool HasIncludes { get { return Includes.Count > 0; } }
        public bool HasExcludes { get { return Excludes.Count > 0; } }
        public ObservableCollection<string> _Includes = new ObservableCollection<string>();
        public ObservableCollection<string> Includes
        {
            get { return _Includes; }
            set
            {
                _Includes = value;
            }
        }
        /// <summary>
        /// Each pattern gets a leading separator, and the first two characters are then cut off. So
        /// {"*.txt","*.doc"} gives ", *.txt, *.doc" and then "*.txt, *.doc". With no patterns the
        /// result is an empty string.
        /// </summary>
        public string Include
        {
            get
            {
                string result = string.Empty;
                if (Includes != null)
                {
                    foreach (string include in Includes)
                        result += ", " + include;
                    if (result.Length > 2)
                        result = result.Substring(2);
                    else result = string.Empty;
                }
                return result;
            }
        }
        public ObservableCollection<string> Excludes { get; set; } = new ObservableCollection<string>();
        public string Exclude
        {
            get
            {
                string result = string.Empty;
                if (Excludes != null)
                {
                    foreach (string str in Excludes)
                        result += ", " + str;
                    // Unlike Include, an empty Excludes list yields the DisplayString None text
                    // rather than an empty string.
                    if (result.Length > 2)
                        result = result.Substring(2);
                    else result = SimpleIoc.Default.GetInstance<DisplayString>().None;
                }
                return result;
            }
        }

        public string Stat1 { get; set; } = string.Empty;
        public string Stat2 { get; set; } = string.Empty;

        /// <summary>
        /// Example: folder C:\data with includes *.txt and *.doc and exclude tmp gives
        /// ":C:\data\;(include: *.txt, *.doc , exclude: tmp)". A folder not ending in a slash gets
        /// a backslash, so an empty folder becomes ":\;". The trailing part appears only when at
        /// least one pattern exists.
        /// </summary>
        public override string ToString()
        {
            string folder = Folder;
            string last = string.Empty;
            if (folder.Length > 0)
                last = folder.Substring(folder.Length - 1, 1);
            if (last != @"\" && last != @"/")
                folder += @"\";
            string result = @":" + folder + ";";
            if (Includes.Count > 0)
                result += @"(include: ";
            foreach (string include in Includes)
                result += include + ", ";
            if (Includes.Count > 0)
                result = result.Substring(0, result.Length - 2);
            if (Excludes.Count > 0)
                result += @" , exclude: ";
            foreach (string exclude in Excludes)
                result += exclude + ", ";
            if (Excludes.Count > 0)
                result = result.Substring(0, result.Length - 2);
            if (Includes.Count > 0 || Excludes.Count > 0)
                result += @")";

            return result;
        }
    }
}
