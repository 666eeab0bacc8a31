using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using System.IO;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel
{
    /// <summary> 
    /// Represents file list view model. 
    /// </summary>
    public class FileListViewModel : ViewModelBase
    {
        #region Lifecycle

        /// <summary>
        /// File list view model constructor.
        /// </summary>
        public FileListViewModel()
        {
            // All four lists start empty rather than null, so Clone, Append and Remove can iterate
            // them directly. The setters are public, though, so a caller can still assign null.
            // Count and Normalize tolerate a null list; Clone, Append and Remove would throw
            // NullReferenceException on one.
            FilesIncluded = new List<string>();
            FilesExcluded = new List<string>();
            AppsIncluded = new List<string>();
            AppsExcluded = new List<string>();
        }
        /// <summary>
        /// Represents list of files for the task to include.
        /// </summary>
        public IList<string> FilesIncluded
        {
            get;
            set;
        }
        /// <summary>
        /// Represents list of files for the task to exclude.
        /// </summary>
        public IList<string> FilesExcluded
        {
            get;
            set;
        }
        /// <summary>
        /// Represents list of applications whose files are to be included.
        /// </summary>
        public IList<string> AppsIncluded
        {
            get;
            set;
        }
        /// <summary>
        /// Represents list of applications whose files are to be excluded.
        /// </summary>
        public IList<string> AppsExcluded
        {
            get;
            set;
        }
        /// <summary>
        /// Represents the total number of entries in all lists.
        /// </summary>
        public int Count
        {
            get
            {
                // Each list is null-checked separately because the setters are public. For
                // example, two included files, a null excluded list and one included app give 2 +
                // 0 + 1 + 0 = 3.
                return (FilesIncluded != null ? FilesIncluded.Count : 0) + (FilesExcluded != null ? FilesExcluded.Count : 0) +
                        (AppsIncluded != null ? AppsIncluded.Count : 0) + (AppsExcluded != null ? AppsExcluded.Count : 0);
            }
        }
        #endregion
        #region Provided functionality

        /// <summary>
        /// Cleans up the wrong content that might result from incorrect input of the parameters.
        /// </summary>
        /// <param name="fileList">List of path patterns to be processed.</param>
        private void NormalizeFileList(IList<string> fileList)
        {
            if (fileList != null)
            {
                // A "*" entry matches everything, so it makes every other entry redundant and the
                // list collapses to just "*". Only an exact "*" entry triggers this. A pattern
                // such as "*.tmp" falls through to the duplicate filter instead.
                if (fileList.Contains("*"))
                {
                    fileList.Clear();
                    fileList.Add("*");
                }
                else
                {
                    // Removes duplicates while keeping the first occurrence and the original
                    // order. For example, {a, b, a} becomes {a, b}. Matching uses default string
                    // equality, so it is case-sensitive: "A" and "a" both survive.
                    IList<string> filteredFileList = new List<string>();
                    foreach (string fileListEntry in fileList)
                    {
                        if (!filteredFileList.Contains(fileListEntry))
                        {
                            filteredFileList.Add(fileListEntry);
                        }
                    }
                    // The list is cleared and refilled in place rather than replaced, so the same
                    // instance held by the property ends up normalized. The list must therefore be
                    // writable; a read-only IList would throw here.
                    fileList.Clear();
                    foreach (string fileListEntry in filteredFileList)
                    {
                        fileList.Add(fileListEntry);
                    }
                }
            }
        }

        /// <summary>
        /// Cleans up the wrong content that might result from incorrect input of the parameters.
        /// </summary>
        public void Normalize()
        {
            NormalizeFileList(FilesIncluded);
            NormalizeFileList(FilesExcluded);
            NormalizeFileList(AppsIncluded);
            NormalizeFileList(AppsExcluded);
        }

        /// <summary>
        /// Makes a copy of the file list view model.
        /// </summary>
        /// <returns>Copy of the current file list instance.</returns>
        public FileListViewModel Clone()
        {
            // The clone always gets fresh List instances, whatever IList type the source holds.
            // Later edits to either copy's lists do not affect the other.
            FileListViewModel clone = new FileListViewModel();
            foreach (string item in FilesIncluded)
            {
                clone.FilesIncluded.Add(item);
            }
            foreach (string item in FilesExcluded)
            {
                clone.FilesExcluded.Add(item);
            }
            foreach (string item in AppsIncluded)
            {
                clone.AppsIncluded.Add(item);
            }
            foreach (string item in AppsExcluded)
            {
                clone.AppsExcluded.Add(item);
            }
            return clone;
        }

        /// <summary>
        /// Appends the specified file list to this list.
        /// </summary>
        /// <param name="listViewModel">File list to append.</param>
        public void Append(FileListViewModel listViewModel)
        {
            // Items are appended without checks and then normalized. Duplicates across the two
            // lists therefore collapse, and a "*" in either one reduces that list to just "*".
            foreach (string item in listViewModel.FilesIncluded)
            {
                FilesIncluded.Add(item);
            }
            foreach (string item in listViewModel.FilesExcluded)
            {
                FilesExcluded.Add(item);
            }
            foreach (string item in listViewModel.AppsIncluded)
            {
                AppsIncluded.Add(item);
            }
            foreach (string item in listViewModel.AppsExcluded)
            {
                AppsExcluded.Add(item);
            }
            // Normalizes all four lists, including ones that may not have been touched by this
            // append.
            Normalize();
        }

        /// <summary>
        /// Removes the specified file list from this list.
        /// </summary>
        /// <param name="listViewModel">File list to remove.</param>
        public void Remove(FileListViewModel listViewModel)
        {
            // IList.Remove deletes only the first matching entry, and a missing entry is ignored.
            // No normalization runs afterwards. Removing "*" from a collapsed list leaves it
            // empty, and the entries it absorbed during Append are not restored.
            foreach (string item in listViewModel.FilesIncluded)
            {
                FilesIncluded.Remove(item);
            }
            foreach (string item in listViewModel.FilesExcluded)
            {
                FilesExcluded.Remove(item);
            }
            foreach (string item in listViewModel.AppsIncluded)
            {
                AppsIncluded.Remove(item);
            }
            foreach (string item in listViewModel.AppsExcluded)
            {
                AppsExcluded.Remove(item);
            }
        }

        #endregion
    }
}
