/*
 * Keeps four string lists of included and excluded files and applications and offers set-like
 * operations on them. Normalize collapses each list in place, Append merges another instance's
 * entries and then normalizes, and Remove subtracts another instance's entries without
 * normalizing. Clone copies entries into fresh lists, so later edits to either instance do not
 * touch the other.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using System.Linq;

namespace Jalsalio.UI.BCWipeGUI.ViewModel
{
    public class FileListViewModel : ViewModelBase
    {
        public FileListViewModel()
        {
            FilesIncluded = new List<string>();
            FilesExcluded = new List<string>();
            AppsIncluded = new List<string>();
            AppsExcluded = new List<string>();
        }

        public IList<string> FilesIncluded { get; set; }
        public IList<string> FilesExcluded { get; set; }
        public IList<string> AppsIncluded { get; set; }
        public IList<string> AppsExcluded { get; set; }
        /// <summary>
        /// Treats a null list as empty, since the setters allow null to be assigned.
        /// </summary>
        public int Count { get { return (FilesIncluded == null ? 0 : FilesIncluded.Count) + (FilesExcluded == null ? 0 : FilesExcluded.Count) + (AppsIncluded == null ? 0 : AppsIncluded.Count) + (AppsExcluded == null ? 0 : AppsExcluded.Count); } }

        private void NormalizeFileList(IList<string> fileList)
        {
            if (fileList != null)
            {
                // A wildcard absorbs everything else: for example ["a.txt", "*", "b.txt"] becomes
                // just ["*"].
                if (fileList.Contains("*"))
                {
                    fileList.Clear();
                    fileList.Add("*");
                    return;
                }

                // Drops duplicates while keeping first-occurrence order, so ["a", "b", "a"]
                // becomes ["a", "b"].
                IList<string> newFileList = new List<string>();

                foreach (var file in fileList)
                {
                    if (!newFileList.Contains(file))
                        newFileList.Add(file);
                }
                // Refills the same list object rather than assigning a new one, so any holder of
                // that reference sees the result.
                fileList.Clear();
                foreach (var file in newFileList)
                {
                    fileList.Add(file);
                }
            }
        }

        public void Normalize()
        {
            NormalizeFileList(FilesIncluded);
            NormalizeFileList(FilesExcluded);
            NormalizeFileList(AppsIncluded);
            NormalizeFileList(AppsExcluded);
        }

        public FileListViewModel Clone()
        {
            var clone = new FileListViewModel();

            // Copies entry by entry into the empty lists created by the new instance's
            // constructor.
            foreach (var item in FilesIncluded)
            {
                clone.FilesIncluded.Add(item);
            }
            foreach (var item in FilesExcluded)
            {
                clone.FilesExcluded.Add(item);
            }
            foreach (var item in AppsIncluded)
            {
                clone.AppsIncluded.Add(item);
            }
            foreach (var item in AppsExcluded)
            {
                clone.AppsExcluded.Add(item);
            }
            return clone;
        }

        /// <summary>
        /// Because it normalizes afterwards, merging ["a"] with ["a", "*"] leaves ["*"] rather than
        /// three entries.
        /// </summary>
        public void Append(FileListViewModel listViewModel)
        {
            foreach (var item in listViewModel.FilesIncluded)
            {
                FilesIncluded.Add(item);
            }
            foreach (var item in listViewModel.FilesExcluded)
            {
                FilesExcluded.Add(item);
            }
            foreach (var item in listViewModel.AppsIncluded)
            {
                AppsIncluded.Add(item);
            }
            foreach (var item in listViewModel.AppsExcluded)
            {
                AppsExcluded.Add(item);
            }
            Normalize();
        }

        public void Remove(FileListViewModel listViewModel)
        {
            // IList.Remove drops only the first matching entry and ignores absent ones; when the
            // lists hold no duplicates, as after Normalize, that removes the item entirely.
            foreach (var item in listViewModel.FilesIncluded)
            {
                FilesIncluded.Remove(item);
            }
            foreach (var item in listViewModel.FilesExcluded)
            {
                FilesExcluded.Remove(item);
            }
            foreach (var item in listViewModel.AppsIncluded)
            {
                AppsIncluded.Remove(item);
            }
            foreach (var item in listViewModel.AppsExcluded)
            {
                AppsExcluded.Remove(item);
            }
        }
    }
}
