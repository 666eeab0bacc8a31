/*
 * Turns stored Task records into tree view models for the history and free-space screens, and
 * merges check state from one TaskSetViewModel into another. The two builders wrap the task in
 * ElementsTask and map each element to a TreeViewElementViewModel. Its TreeViewSubElementViewModel
 * children hold files, registry keys or nested items, and the free-space builder also reads live
 * volume data from the MainViewModel that SimpleIoc returns. AddTaskSetHistoryTasksViewModels
 * expects both sets to be built already: it clears checks in the result, re-checks nodes whose Id
 * matches in the actual set, then asks the result to refresh its summaries. Two icon helpers pick
 * an Icon by keyword in a display name.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipeGUI.Model.DAL.Task;
using Jalsalio.UI.BCWipeGUI.ViewModel.Task;
using Jalsalio.UI.UserControls.ViewModel;
using Jalsalio.UI.Utils;

namespace Jalsalio.UI.BCWipeGUI.ViewModel
{
    /// <summary>
    /// Builds history and free-space tree views from stored tasks and copies check state from one
    /// task set onto another.
    /// </summary>
    public class HistoryUtils
    {
        /// <summary>
        /// The body is empty; no static state is declared here, and every helper reaches shared
        /// services through the lookup properties below at call time.
        /// </summary>
        static HistoryUtils()
        {
            
        }

        /// <summary>
        /// Fetched from the SimpleIoc default container on every access, not stored in a field; the
        /// merge method reads its None and Disconnected texts from it.
        /// </summary>
        private static DisplayString DisplayString
        {
            get { return SimpleIoc.Default.GetInstance<DisplayString>(); }
        }

        /// <summary>
        /// Same container lookup; only the free-space builder reads it, to match stored volume ids
        /// against the paths in VolumeViewModels.
        /// </summary>
        private static MainViewModel MainViewModel
        {
            get { return SimpleIoc.Default.GetInstance<MainViewModel>(); }
        }

        /// <summary>
        /// Builds the local-history tree. The "additionalRegistryKeys" element goes to the custom
        /// registry key tree; every other element goes to the records tree.
        /// </summary>
        public static ElementsTaskViewModel CreateHistoryTaskViewModel(Model.DAL.Task.Task task, TaskSetViewModel taskSetViewModel = null)
        {
            // The ElementsTask wrapper supplies the Elements list; when that list is null or empty
            // the loop is skipped and the result has only its header fields set.
            var elementsTask = new ElementsTask(task);

            // IsTurnedOn starts true; Status is cast from MetaState.Status, or is the enum's
            // default value when the task has no MetaState.
            var historyVM = new ElementsTaskViewModel()
            {
                TaskId = task.Id,
                IsTurnedOn = true,
                Status = task.MetaState != null ? (TaskStatus) task.MetaState.Status : default(TaskStatus),
                TaskType = task.Type
            };

            // Stays null when the caller passes no set, since the parameter defaults to null.
            historyVM.TaskSetViewModel = taskSetViewModel;

            if (elementsTask.Elements != null && elementsTask.Elements.Count > 0)
            {

                foreach (var element in elementsTask.Elements)
                {
                    // One node per stored element: Tag carries the element's estimated time, and
                    // Tree points at the records tree, set before the node is added to that tree.
                    var recordElement = new TreeViewElementViewModel()
                    {
                        Id = element.Id,
                        Name = element.DisplayName,
                        Tag = element.EstimatedTime,
                        Tree = historyVM.RecordsTreeViewModel,
                    };

                    // Size in bytes shown as megabytes; a missing size shows as 0.
                    recordElement.Stat1 = element.Size.HasValue ? (double) element.Size.Value / (double) ByteUtils.BytesInMegabyte : 0;
                    // A negative file count is shown as 0; a missing count shows as an empty
                    // string, not 0.
                    recordElement.Stat2 = element.FilesCount.HasValue ? (object) Math.Max(0, element.FilesCount.Value) : string.Empty;
                    // Starts checked; the file branch further down can overwrite it with a
                    // sub-element's state, while the registry and fallback branches leave it as
                    // is.
                    recordElement.IsChecked = true;

                    // Elements with sub-elements split by Id into the custom-key path and the
                    // records path; an element with none goes to the last else, where its own
                    // files or registry keys become leaves.
                    if (element.SubElements != null && element.SubElements.Count > 0)
                    {
                        // Its sub-elements become separate top-level nodes in the custom key tree,
                        // not children of recordElement, so recordElement itself is never added
                        // anywhere.
                        if (element.Id == "additionalRegistryKeys")
                        {
                            foreach (var subElement in element.SubElements)
                            {
                                // Each custom key node takes the stored sub-element's Checked flag
                                // directly and, unlike record nodes, gets no Tree, Tag or stats.
                                var regKeyElement = new TreeViewElementViewModel() {Id = subElement.Id, Name = subElement.DisplayName};
                                regKeyElement.IsChecked = subElement.Checked;
                                if (subElement.HasRegKeys)
                                {
                                    foreach (var regKey in subElement.RegKeys)
                                    {
                                        // Every key becomes a leaf copying the same Checked flag
                                        // as its node, so a node's keys start all checked or all
                                        // unchecked together.
                                        regKeyElement.SubElements.Add(new TreeViewSubElementViewModel()
                                                                          {
                                                                              Id = regKey.Name,
                                                                              Name = regKey.Name,
                                                                              Element = regKeyElement,
                                                                              IsChecked = subElement.Checked,
                                                                              IsLeaf = true
                                                                          });
                                    }
                                }
                                historyVM.CustomRegKeysTreeViewModel.Elements.Add(regKeyElement);
                            }
                        }
                        else
                        {
                            foreach (var subElement in element.SubElements)
                            {
                                // IsLeaf starts false and only the fallback branch can turn it
                                // true. EstimatedTime is kept per sub-element here, while the
                                // element node keeps its own in Tag.
                                var recordSubElement = new TreeViewSubElementViewModel()
                                                       {
                                                           Id = subElement.Id,
                                                           Name = subElement.DisplayName,
                                                           EstimatedTime = subElement.EstimatedTime,
                                                           Element = recordElement,
                                                           IsLeaf = false
                                                       };
                                // The three cases are exclusive and tested in order, so a
                                // sub-element with files is handled as files even if it also has
                                // registry keys.
                                if (subElement.HasFiles)
                                {
                                    recordSubElement.Details = new ObservableCollection<string>();
                                    // For example a FullPathIncludes of "C:\Temp;D:\Logs" yields
                                    // one detail entry that reads "C:\Temp" and "D:\Logs" on two
                                    // lines.
                                    foreach (var file in subElement.Files)
                                    {
                                        // Semicolon-separated include paths are shown one per
                                        // line.
                                        recordSubElement.Details.Add(file.FullPathIncludes.Replace(';', '\n'));
                                    }

                                    // Unlike the other two branches, this one does not set the
                                    // sub-element's own IsChecked from the stored state; that
                                    // state is written to the element instead.
                                    recordElement.SubElements.Add(recordSubElement);
                                    // The element takes the checked state of the last sub-element
                                    // that has files, overriding the true set above.
                                    recordElement.IsChecked = subElement.Checked;
                                }
                                else if (subElement.HasRegKeys)
                                {
                                    // Registry-key sub-elements list one detail per key name, in
                                    // stored order.
                                    recordSubElement.Details = new ObservableCollection<string>();
                                    foreach (var regKey in subElement.RegKeys)
                                    {
                                        recordSubElement.Details.Add(regKey.Name);
                                    }

                                    recordSubElement.Element = recordElement;
                                    recordElement.SubElements.Add(recordSubElement);
                                    // The check state is set after the sub-element joins the
                                    // element, and a change notice for the element's IsChecked
                                    // follows so bindings re-read the parent state.
                                    recordSubElement.IsChecked = subElement.Checked;
                                    recordElement.RaisePropertyChanged("IsChecked");
                                }
                                else
                                {
                                    // Every branch of this loop gives the sub-element a Details
                                    // collection, here possibly empty, so code reading Details
                                    // finds it set.
                                    recordSubElement.Details = new ObservableCollection<string>();
                                    // A sub-element whose parent is a task element is a leaf;
                                    // otherwise one empty detail line is added.
                                    if (subElement.Parent != null && subElement.Parent is Model.DAL.Task.TaskElement)
                                    {
                                        recordSubElement.IsLeaf = true;
                                    }
                                    else
                                    {
                                        recordSubElement.Details.Add(string.Empty);
                                    }

                                    recordSubElement.Element = recordElement;
                                    recordElement.SubElements.Add(recordSubElement);
                                    recordSubElement.IsChecked = subElement.Checked;
                                    recordElement.RaisePropertyChanged("IsChecked");
                                }
                            }
                            // Added once after all sub-elements, so it is already fully built when
                            // the tree receives it.
                            historyVM.RecordsTreeViewModel.Elements.Add(recordElement);
                        }
                    }
                    else
                    {
                        // With no sub-elements, the element's own files, or failing that its
                        // registry keys, become leaves; with neither, the element is added with no
                        // children.
                        if (element.HasFiles)
                        {
                            foreach (var file in element.Files)
                            {
                                // These leaves carry a Name but no Id, and are checked regardless
                                // of any stored state.
                                var recordSubElement = new TreeViewSubElementViewModel()
                                                       {
                                                           Name = file.FullPathIncludes,
                                                           IsChecked = true,
                                                           Element = recordElement,
                                                           IsLeaf = true
                                                       };

                                recordElement.SubElements.Add(recordSubElement);
                            }
                        }
                        else if (element.HasRegKeys)
                        {
                            foreach (var regKey in element.RegKeys)
                            {
                                var recordSubElement = new TreeViewSubElementViewModel()
                                                       {
                                                           Name = regKey.Name,
                                                           IsChecked = true,
                                                           Element = recordElement,
                                                           IsLeaf = true
                                                       };

                                recordElement.SubElements.Add(recordSubElement);
                            }
                        }
                       historyVM.RecordsTreeViewModel.Elements.Add(recordElement);
                    }
                }
            }

            return historyVM;
        }

        /// <summary>
        /// Builds the free-space tree; each element id is matched against the known volume paths in
        /// MainViewModel.
        /// </summary>
        public static VolumeElementsTaskViewModel CreateVolumesHistoryTaskViewModel(Model.DAL.Task.Task task, TaskSetViewModel taskSetViewModel = null)
        {
            // Same wrapping and header fields as the history builder; the difference lies in the
            // per-element volume lookup.
            var elementsTask = new ElementsTask(task);

            var historyVM = new VolumeElementsTaskViewModel()
            {
                TaskId = task.Id,
                IsTurnedOn = true,
                Status = task.MetaState != null ? (TaskStatus) task.MetaState.Status : default(TaskStatus),
                TaskType = task.Type
            };

            historyVM.TaskSetViewModel = taskSetViewModel;

            if (elementsTask.Elements != null && elementsTask.Elements.Count > 0)
            {

                foreach (var element in elementsTask.Elements)
                {
                    // Stays Fixed unless a live volume matches; the value ends up in Tag2 on the
                    // node.
                    var driveType = DriveType.Fixed;

                    // Volumes not currently listed still get a node, named without size and
                    // defaulted to a fixed drive.
                    var volumeVM = MainViewModel.VolumeViewModels.FirstOrDefault(volumeViewModel => volumeViewModel.Path == element.Id);
                    // Matched volume: the node shows the live display size in Stat1 and keeps the
                    // stored estimated time in Tag.
                    if(volumeVM != null)
                    {
                        driveType = volumeVM.Type;

                        // Every volume node built in this method is IsCheckedOnly, whether or not
                        // the volume was found.
                        var recordElement = new TreeViewElementViewModel()
                        {
                            Id = element.Id,
                            IsCheckedOnly = true,
                            Name = element.DisplayName,
                            Stat1 = volumeVM.DisplaySize,
                            Tag = element.EstimatedTime,
                            Tag2 = driveType,
                            Tree = historyVM.RecordsTreeViewModel,
                        };

                        // Starts indeterminate; sub-elements below may replace it.
                        recordElement.IsChecked = new bool?();

                        // Free and reserved space are filled only when the stored volume has
                        // sub-elements; otherwise Stat2 and Stat3 stay unset.
                        if (element.SubElements != null && element.SubElements.Count > 0)
                        {
                            recordElement.Stat2 = volumeVM.DisplayFreeSpace;
                            recordElement.Stat3 = volumeVM.DisplayReservedSpace;
                            foreach (var subElement in element.SubElements)
                            {
                                var recordSubElement = new TreeViewSubElementViewModel()
                                {
                                    Id = subElement.Id,
                                    Name = subElement.DisplayName,
                                    EstimatedTime = subElement.EstimatedTime,
                                    Element = recordElement,
                                    IsLeaf = false
                                };
                                // The three cases follow the history builder in order: files, then
                                // registry keys, then the fallback, with files winning when both
                                // exist.
                                if (subElement.HasFiles)
                                {
                                    recordSubElement.Details = new ObservableCollection<string>();
                                    foreach (var file in subElement.Files)
                                    {
                                        recordSubElement.Details.Add(file.FullPathIncludes.Replace(';', '\n'));
                                    }

                                    recordElement.SubElements.Add(recordSubElement);
                                    // Replaces the indeterminate start; with several file-bearing
                                    // sub-elements, the last one decides. If none has files, this
                                    // method leaves the node indeterminate.
                                    recordElement.IsChecked = subElement.Checked;
                                }
                                else if (subElement.HasRegKeys)
                                {
                                    recordSubElement.Details = new ObservableCollection<string>();
                                    foreach (var regKey in subElement.RegKeys)
                                    {
                                        recordSubElement.Details.Add(regKey.Name);
                                    }

                                    recordSubElement.Element = recordElement;
                                    recordElement.SubElements.Add(recordSubElement);
                                    recordSubElement.IsChecked = subElement.Checked;
                                    recordElement.RaisePropertyChanged("IsChecked");
                                }
                                else
                                {
                                    recordSubElement.Details = new ObservableCollection<string>();
                                    if (subElement.Parent != null && subElement.Parent is Model.DAL.Task.TaskElement)
                                    {
                                        recordSubElement.IsLeaf = true;
                                    }
                                    else
                                    {
                                        recordSubElement.Details.Add(string.Empty);
                                    }

                                    recordSubElement.Element = recordElement;
                                    recordElement.SubElements.Add(recordSubElement);
                                    recordSubElement.IsChecked = subElement.Checked;
                                    recordElement.RaisePropertyChanged("IsChecked");
                                }
                            }
                            historyVM.RecordsTreeViewModel.Elements.Add(recordElement);
                        }
                        else
                        {
                            // A volume without sub-elements lists its own files or registry keys
                            // as checked leaves, and still gets no free or reserved space stats.
                            if (element.HasFiles)
                            {
                                foreach (var file in element.Files)
                                {
                                    var recordSubElement = new TreeViewSubElementViewModel()
                                    {
                                        Name = file.FullPathIncludes,
                                        IsChecked = true,
                                        Element = recordElement,
                                        IsLeaf = true
                                    };

                                    recordElement.SubElements.Add(recordSubElement);
                                }
                            }
                            else if (element.HasRegKeys)
                            {
                                foreach (var regKey in element.RegKeys)
                                {
                                    var recordSubElement = new TreeViewSubElementViewModel()
                                    {
                                        Name = regKey.Name,
                                        IsChecked = true,
                                        Element = recordElement,
                                        IsLeaf = true
                                    };

                                    recordElement.SubElements.Add(recordSubElement);
                                }
                            }
                            historyVM.RecordsTreeViewModel.Elements.Add(recordElement);
                        }
                    }
                    else
                    {
                        // Unmatched volume: the drive type is reset to Fixed, and the node gets no
                        // size, stats or estimated time, and no children even if the stored
                        // element has sub-elements or files.
                        driveType = DriveType.Fixed;

                        var recordElement = new TreeViewElementViewModel()
                        {
                            Id = element.Id,
                            Name = element.DisplayName,
                            Tag = null,
                            Tag2 = driveType,
                            Tree = historyVM.RecordsTreeViewModel,
                        };

                        // Left indeterminate and IsCheckedOnly, like matched volumes.
                        recordElement.IsChecked = new bool?();
                        recordElement.IsCheckedOnly = true;
                        historyVM.RecordsTreeViewModel.Elements.Add(recordElement);
                    }
                }
            }

            // Called only after every element has been added, so the filter sees the full list.
            historyVM.FilterVolumesViewAll();

            return historyVM;
        }

        /// <summary>
        /// Copies visibility and check state from actualVM onto resultVM's trees. Every node in
        /// resultVM is unchecked first, so only nodes present in actualVM end up checked.
        /// </summary>
        public static void AddTaskSetHistoryTasksViewModels(TaskSetViewModel resultVM, TaskSetViewModel actualVM)
        {
            // Off by default; stays off if the matching view model in actualVM is null.
            if (resultVM.InternetHistoryViewModel != null)
                resultVM.InternetHistoryViewModel.IsTurnedOn = false;
            if (resultVM.LocalHistoryViewModel != null)
                resultVM.LocalHistoryViewModel.IsTurnedOn = false;
            
            // Scratch variables shared by all sections; each lookup reassigns them before they are
            // read.
            TreeViewElementViewModel recordElement = null;
            TreeViewSubElementViewModel recordSubElement = null;

            // Each section (local history, internet history, free space) runs only when both sets
            // have that view model, and IsTurnedOn is copied from actualVM inside each section.
            var localHistory = actualVM.LocalHistoryViewModel;
            var internetHistory = actualVM.InternetHistoryViewModel;
            if(localHistory != null && resultVM.LocalHistoryViewModel != null)
            {
                resultVM.LocalHistoryViewModel.IsTurnedOn = localHistory.IsTurnedOn;
                // This loop clears only element checks. Sub-element checks are cleared further
                // down only for elements matched in actualVM, whereas the internet and free-space
                // sections clear both levels up front.
                foreach (var element in resultVM.LocalHistoryViewModel.RecordsTreeViewModel.Elements)
                {
                    element.IsChecked = false;
                }
                foreach (var element in localHistory.RecordsTreeViewModel.Elements)
                {
                    // Local records unknown to resultVM are skipped, unlike custom registry keys
                    // below, which are created.
                    recordElement = resultVM.LocalHistoryViewModel.RecordsTreeViewModel.GetElement(element.Id);
                    if (recordElement != null)
                    {
                        // The element takes Name and all three stats from actualVM, is checked,
                        // and has its Id rewritten with the value it was looked up by.
                        recordElement.Name = element.Name;
                        recordElement.Stat1 = element.Stat1;
                        recordElement.Stat2 = element.Stat2;
                        recordElement.Stat3 = element.Stat3;
                        recordElement.IsChecked = true;
                        recordElement.Id = element.Id;

                        // Its sub-elements are cleared, then only those whose Id also appears
                        // under actualVM's element are renamed and re-checked; source sub-elements
                        // with no match are not added.
                        foreach (var subElement in recordElement.SubElements)
                        {
                            subElement.IsChecked = false;
                        }
                        foreach (var subElement in element.SubElements)
                        {
                            recordSubElement = recordElement.GetSubElement(subElement.Id);
                            if (recordSubElement != null)
                            {
                                recordSubElement.Name = subElement.Name;
                                recordSubElement.IsChecked = true;
                            }
                        }
                    }
                }
                // This pass covers every local element in resultVM, matched or not, after the
                // merge.
                foreach (var element in resultVM.LocalHistoryViewModel.RecordsTreeViewModel.Elements)
                {
                    // A stat whose display text starts with "0 " or the None string is blanked, so
                    // zero values show empty.
                    element.Stat1 = element.Stat1Display.StartsWith("0 ") || element.Stat1Display.StartsWith(DisplayString.None) ? string.Empty : element.Stat1;
                    element.Stat2 = element.Stat2Display.StartsWith("0 ") || element.Stat2Display.StartsWith(DisplayString.None) ? string.Empty : element.Stat2;
                    // Stat3 is tested through StringValueStat3 with the same two prefixes. For
                    // example a text of "0 items" is blanked while "10 items" is kept, since "10
                    // items" does not start with "0 ".
                    element.Stat3 = element.StringValueStat3.StartsWith("0 ") || element.StringValueStat3.StartsWith(DisplayString.None) ? string.Empty : element.Stat3;
                }



                // Custom key nodes are cleared at both levels before merging.
                foreach (var element in resultVM.LocalHistoryViewModel.CustomRegKeysTreeViewModel.Elements)
                {
                    element.IsChecked = false;
                    foreach (var subElement in element.SubElements)
                    {
                        subElement.IsChecked = false;
                    }
                }
                // Unlike records, every custom key element in actualVM ends up in resultVM, named,
                // checked and with its stats copied.
                foreach (var element in localHistory.CustomRegKeysTreeViewModel.Elements)
                {
                    recordElement = resultVM.LocalHistoryViewModel.CustomRegKeysTreeViewModel.GetElement(element.Id);
                    if (recordElement == null)
                    {
                        // Custom registry keys missing from resultVM are added, so entries from
                        // actualVM are never dropped.
                        recordElement = new TreeViewElementViewModel() {Id = element.Id};
                        resultVM.LocalHistoryViewModel.CustomRegKeysTreeViewModel.Elements.Add(recordElement);
                    }
                    recordElement.Name = element.Name;
                    recordElement.Stat1 = element.Stat1;
                    recordElement.Stat2 = element.Stat2;
                    recordElement.Stat3 = element.Stat3;
                    recordElement.IsChecked = true;
                    recordElement.Id = element.Id;

                    foreach (var subElement in element.SubElements)
                    {
                        // Keys missing from the target are created as leaves, so afterwards each
                        // of actualVM's keys under this node exists in resultVM and is checked.
                        recordSubElement = recordElement.GetSubElement(subElement.Id);
                        if (recordSubElement == null)
                        {
                            recordSubElement = new TreeViewSubElementViewModel() {Id = subElement.Id, IsLeaf = true};
                            recordElement.SubElements.Add(recordSubElement);
                        }
                        recordSubElement.Name = subElement.Name;
                        // The Details collection is shared by reference with actualVM's
                        // sub-element.
                        recordSubElement.Details = subElement.Details;
                        recordSubElement.IsChecked = true;
                    }
                }
                // Same blanking pass as for the local records, and it also covers custom keys that
                // were just added.
                foreach (var element in resultVM.LocalHistoryViewModel.CustomRegKeysTreeViewModel.Elements)
                {
                    element.Stat1 = element.Stat1Display.StartsWith("0 ") || element.Stat1Display.StartsWith(DisplayString.None) ? string.Empty : element.Stat1;
                    element.Stat2 = element.Stat2Display.StartsWith("0 ") || element.Stat2Display.StartsWith(DisplayString.None) ? string.Empty : element.Stat2;
                    element.Stat3 = element.StringValueStat3.StartsWith("0 ") || element.StringValueStat3.StartsWith(DisplayString.None) ? string.Empty : element.Stat3;
                }
            }
            if(internetHistory != null && resultVM.InternetHistoryViewModel != null)
            {
                resultVM.InternetHistoryViewModel.IsTurnedOn = internetHistory.IsTurnedOn;
                // Here elements and their sub-elements are both cleared before merging.
                foreach(var element in resultVM.InternetHistoryViewModel.RecordsTreeViewModel.Elements)
                {
                    element.IsChecked = false;
                    foreach (var subElement in element.SubElements)
                    {
                        subElement.IsChecked = false;
                    }
                }
                foreach (var element in internetHistory.RecordsTreeViewModel.Elements)
                {
                    // Internet records in actualVM with no match in resultVM are skipped, as for
                    // local records.
                    recordElement = resultVM.InternetHistoryViewModel.RecordsTreeViewModel.GetElement(element.Id);
                    if (recordElement != null)
                    {
                        recordElement.Name = element.Name;
                        // Here only "0 " is blanked, and the source's stats are tested, not the
                        // target's.
                        recordElement.Stat1 = element.Stat1Display.StartsWith("0 ") ? string.Empty : element.Stat1;
                        recordElement.Stat2 = element.Stat2Display.StartsWith("0 ") ? string.Empty : element.Stat2;
                        recordElement.Stat3 = element.StringValueStat3.StartsWith("0 ") ? string.Empty : element.Stat3;
                        recordElement.IsChecked = true;
                        recordElement.Id = element.Id;

                        foreach (var subElement in recordElement.SubElements)
                        {
                            subElement.IsChecked = false;
                        }
                        // Matched sub-elements get Id and Name copied and are re-checked;
                        // unmatched ones in resultVM stay unchecked, and source ones with no match
                        // are skipped.
                        foreach (var subElement in element.SubElements)
                        {
                            recordSubElement = recordElement.GetSubElement(subElement.Id);
                            if (recordSubElement != null)
                            {
                                recordSubElement.Id = subElement.Id;
                                recordSubElement.Name = subElement.Name;
                                recordSubElement.IsChecked = true;
                            }
                        }
                    }
                }
            }

            // The free-space section differs in two ways: a volume missing from resultVM is added
            // as disconnected rather than skipped, and two sub-element checks come from resultVM's
            // options.
            var FreeSpace = actualVM.WipeFreeSpaceViewModel;
            if(FreeSpace != null && resultVM.WipeFreeSpaceViewModel != null)
            {
                // The free-space view model was not switched off beforehand, so when actualVM
                // lacks it, resultVM keeps its own IsTurnedOn.
                resultVM.WipeFreeSpaceViewModel.IsTurnedOn = FreeSpace.IsTurnedOn;
                foreach (var element in resultVM.WipeFreeSpaceViewModel.RecordsTreeViewModel.Elements)
                {
                    element.IsChecked = false;
                    foreach (var subElement in element.SubElements)
                    {
                        subElement.IsChecked = false;
                    }
                }
                foreach (var element in FreeSpace.RecordsTreeViewModel.Elements)
                {
                    recordElement = resultVM.WipeFreeSpaceViewModel.RecordsTreeViewModel.GetElement(element.Id);
                    if (recordElement != null)
                    {
                        recordElement.Name = element.Name;
                        // As in the internet section, only a "0 " prefix in actualVM's display
                        // text blanks a stat.
                        recordElement.Stat1 = element.Stat1Display.StartsWith("0 ") ? string.Empty : element.Stat1;
                        recordElement.Stat2 = element.Stat2Display.StartsWith("0 ") ? string.Empty : element.Stat2;
                        recordElement.Stat3 = element.StringValueStat3.StartsWith("0 ") ? string.Empty : element.Stat3;
                        recordElement.IsChecked = true;
                        recordElement.Id = element.Id;

                        foreach (var subElement in recordElement.SubElements)
                        {
                            subElement.IsChecked = false;
                        }
                        foreach (var subElement in element.SubElements)
                        {
                            recordSubElement = recordElement.GetSubElement(subElement.Id);
                            if (recordSubElement != null)
                            {
                                // File slacks and directory nodes follow the task-set options
                                // rather than the source check; the sort values put them first and
                                // second, and everything else last.
                                recordSubElement.IsChecked = false;
                                if (subElement.Id == "fileSlacks")
                                {
                                    // Read from resultVM's options, not from actualVM or the
                                    // stored sub-element, so the target set's own settings decide
                                    // these two nodes.
                                    recordSubElement.IsChecked = resultVM.OptionsViewModel.WipeFileSlacks;
                                    recordSubElement.SortProperty = 1;
                                }
                                else if (subElement.Id == "directoryNodes")
                                {
                                    recordSubElement.IsChecked = resultVM.OptionsViewModel.WipeDirectorySlacks;
                                    recordSubElement.SortProperty = 100;
                                }
                                else
                                {
                                    recordSubElement.IsChecked = true;
                                    recordSubElement.SortProperty = int.MaxValue; //abychom to dali nakonec
                                }
                                // Id and Name are copied after the check state for every matched
                                // sub-element; unmatched source sub-elements are skipped.
                                recordSubElement.Id = subElement.Id;
                                recordSubElement.Name = subElement.Name;
                            }
                        }
                        // This sets the source element, not recordElement.
                        element.IsCheckedOnly = true;
                    }
                    else
                    {
                        // A volume absent from resultVM is still shown, marked as disconnected,
                        // with an unknown drive type.
                        recordElement = new TreeViewElementViewModel()
                                        {
                                            Id = element.Id,
                                            Name = element.Name + " (" + DisplayString.Disconnected + ")",
                                            Tag = null,
                                            Tag2 = DriveType.Unknown,
                                            Tree = resultVM.WipeFreeSpaceViewModel.RecordsTreeViewModel,
                                        };
                        recordElement.IsCheckedOnly = true;
                        // Keeps the name with the disconnected suffix as the original name.
                        recordElement.OriginalName = recordElement.Name;
                        // Added to resultVM, so a volume known only to actualVM stays listed; this
                        // method does not set its IsChecked.
                        resultVM.WipeFreeSpaceViewModel.RecordsTreeViewModel.Elements.Add(recordElement);
                    }
                }
            }

            // Runs last so the summary views reflect every change above.
            resultVM.UpdateCheckedItemsViews();
        }

        /// <summary>
        /// Chooses an icon by case-insensitive substring. The first match in this order wins, so a
        /// name holding both "TEMP" and "INTERNET" gets Temp. A null name gets the folder icon.
        /// </summary>
        public static Icon GetLocalHistoryIcon(string name)
        {
            // A null name is handled here, while GetInternetHistoryIcon has no such check.
            if (name == null)
                return Icon.Folder;

            // ToUpper makes the tests case-insensitive. For example "Windows Temp Files" becomes
            // "WINDOWS TEMP FILES", fails the recycle test and matches TEMP, returning Temp;
            // "Recycle Bin Temp" returns Recycle because that test comes first.
            var compareName = name.ToUpper();
            if (compareName.Contains("RECYCLE") || compareName.Contains("TRASH"))
                return Icon.Recycle;
            if (compareName.Contains("TEMP") || compareName.Contains("TMP"))
                return Icon.Temp;
            if (compareName.Contains("INTERNET"))
                return Icon.Internet;
            if (compareName.Contains("PRINTER"))
                return Icon.Printer;
            if (compareName.Contains("SHORTCUT"))
                return Icon.Shortcuts;
            if (compareName.Contains("EXPLORER"))
                return Icon.Explorer;
            if (compareName.Contains("NETWORK"))
                return Icon.Network;
            if (compareName.Contains("REGISTRY"))
                return Icon.Registry;
            if (compareName.Contains("OTHER"))
                return Icon.Other;

            // Any non-null name matching no keyword falls back to the folder icon, the same as
            // null.
            return Icon.Folder;
        }

        /// <summary>
        /// Same first-match rule; "EXPLORER" is tested before "EDGE", and " IE " needs spaces on
        /// both sides.
        /// </summary>
        public static Icon GetInternetHistoryIcon(string name)
        {
            // name must not be null, since calling ToUpper on null throws a
            // NullReferenceException.
            var compareName = name.ToUpper();
            // For example "Internet Explorer" matches EXPLORER, and "Microsoft IE 11" matches " IE
            // ". "IE cache" does not match, since IE is at the start with no leading space, and
            // with no other keyword it returns Internet1.
            if (compareName.Contains("EXPLORER") || compareName.Contains(" IE "))
                return Icon.IE;
            if (compareName.Contains("GOOGLE") || compareName.Contains("CHROME"))
                return Icon.Chrome;
            // Tested after Chrome, so a name holding both CHROME and EDGE returns Chrome.
            if (compareName.Contains("EDGE"))
                return Icon.Edge;
            if (compareName.Contains("MOZILLA") || compareName.Contains("FIREFOX"))
                return Icon.Firefox;
            if (compareName.Contains("OPERA"))
                return Icon.Opera;
            if (compareName.Contains("BRAVE"))
                return Icon.Brave;
            if (compareName.Contains("DISSENTER"))
                return Icon.Dissenter;
            // Any name matching none of the keywords gets this generic icon.
            return Icon.Internet1;
        }
    }
}
