/*
 * Turns stored task records into checkable tree view models for history views, and merges the
 * history sections of one task set into another. The two Create methods wrap a Task in an
 * ElementsTask and turn each TaskElement into a TreeViewElementViewModel, with child nodes built
 * from its sub-elements, files or registry keys. The volume variant also looks up live volume data
 * on the main view model. AddTaskSetHistoryTasksViewModels first clears the check marks in the
 * result set, then re-checks every node whose Id it also finds in the actual set, and finishes by
 * refreshing the result's checked-item views. The display strings and the main view model are
 * resolved from the SimpleIoc default container, so both must be registered before these methods
 * run.
 */
namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel
{
    using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;
    using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Task;
    using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Volume;
    using System;
    using GalaSoft.MvvmLight.Ioc;
    using JetBrains.Annotations;
    using Jalsalio.UI.UserControls.ViewModel;
    using Jalsalio.UI.Utils;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Static helpers only: the class keeps no state, and every lookup of shared services goes
    /// through the two container-backed properties below.
    /// </summary>
    public class HistoryUtils
    {
        static HistoryUtils()
        {
        }

        /// <summary>
        /// Gets a current display string
        /// </summary>
        private static DisplayString DisplayString
        {
            // Resolved from the SimpleIoc default container on each access instead of being held
            // in a field, so a DisplayString must be registered there before any method that reads
            // it is called; GetInstance throws when no registration exists.
            get { return SimpleIoc.Default.GetInstance<DisplayString>(); }
        }

        /// <summary>
        /// Gets an instance of main viewmodel
        /// </summary>
        private static BCWipeMainViewModel MainViewModel
        {
            // Used only by the volume builder, to match stored volume Ids against the volumes the
            // main view model currently lists.
            get { return SimpleIoc.Default.GetInstance<BCWipeMainViewModel>(); }
        }

        /// <summary>
        /// Builds the view model for a non-volume history task. Each stored element becomes a node
        /// in RecordsTreeViewModel, with one exception: for the element with Id
        /// "additionalRegistryKeys", each of its sub-elements becomes a node of its own in
        /// CustomRecordsTreeViewModel. An element with sub-elements gets one non-leaf child per
        /// sub-element, whose Details list its files or keys. An element without sub-elements gets
        /// one leaf child per file or registry key it holds. A task without elements yields a view
        /// model with empty trees.
        /// </summary>
        public static ElementsTaskViewModel CreateHistoryTaskViewModel([NotNull] Model.DAL.Tasks.Task task, [CanBeNull] TaskSetViewModel taskSetViewModel = null)
        {
            var historyTask = new ElementsTask(task);
            // When MetaState is null the status falls back to 0 cast to TaskStatus.
            var taskViewModel = new ElementsTaskViewModel()
            {
                TaskType = task.Type,
                IsTurnedOn = true,
                Status = (TaskStatus)(task.MetaState?.Status ?? 0),
                TaskSetViewModel = taskSetViewModel
            };
            // Null and empty element lists are treated alike: the loop is skipped and the empty
            // view model is returned.
            if (historyTask.Elements != null && historyTask.Elements.Count > 0)
            {
                foreach (TaskElement element in historyTask.Elements)
                {
                    // Tag carries the stored estimated time, and Tree links the node to the
                    // records tree it belongs to.
                    var elementViewModel = new TreeViewElementViewModel
                    {
                        Id = element.Id,
                        Name = element.DisplayName,
                        Tag = element.EstimatedTime,
                        Tree = taskViewModel.RecordsTreeViewModel
                    };
                    if (element.Size != null)
                    {
                        // The size is in bytes and is cast to long and then double, so the
                        // division keeps fractions. For example, a size of one and a half
                        // BytesInMegabyte gives Stat1 = 1.5.
                        elementViewModel.Stat1 = (double)(long)element.Size / ByteUtils.BytesInMegabyte;
                    }
                    else
                    {
                        // An unknown size is shown as zero megabytes.
                        elementViewModel.Stat1 = (double)0;
                    }

                    if (element.FilesCount != null)
                    {
                        // A negative stored count is clamped to 0 (e.g. -1 becomes 0). A null
                        // count instead gives an empty string below, so the column stays blank
                        // rather than showing 0.
                        elementViewModel.Stat2 = Math.Max(0, (int)element.FilesCount);
                    }
                    else
                    {
                        elementViewModel.Stat2 = string.Empty;
                    }
                    // The default is checked; the files branch further down may overwrite this
                    // with a sub-element's Checked value.
                    elementViewModel.IsChecked = true;

                    if (element.SubElements != null && element.SubElements.Count > 0)
                    {
                        // This element is not added to RecordsTreeViewModel. Only its sub-elements
                        // appear, each as a top-level node of the custom tree.
                        if (element.Id == "additionalRegistryKeys")
                        {
                            foreach (TaskSubElement subElement in element.SubElements)
                            {
                                var subElementRegKeys = new TreeViewElementViewModel
                                {
                                    Id = subElement.Id,
                                    Name = subElement.DisplayName
                                };
                                // Each custom node keeps the check state that was stored for its
                                // sub-element.
                                subElementRegKeys.IsChecked = subElement.Checked;

                                if (subElement.HasRegKeys)
                                {
                                    foreach (RegKey regKey in subElement.RegKeys)
                                    {
                                        // Each registry key becomes a leaf that uses the key name
                                        // as both Id and Name and inherits the sub-element's check
                                        // state.
                                        subElementRegKeys.SubElements.Add(new TreeViewSubElementViewModel() { Id = regKey.Name, Name = regKey.Name, Element = subElementRegKeys, IsChecked = subElement.Checked, IsLeaf = true });
                                    }
                                }

                                taskViewModel.CustomRecordsTreeViewModel.Elements.Add(subElementRegKeys);
                            }
                        }
                        else
                        {
                            // In every other element, each sub-element becomes a non-leaf child.
                            // What fills its Details depends on whether it holds files, registry
                            // keys or neither.
                            foreach (TaskSubElement subElement in element.SubElements)
                            {
                                var subElementViewModel = new TreeViewSubElementViewModel
                                {
                                    Id = subElement.Id,
                                    Name = subElement.DisplayName,
                                    EstimatedTime = subElement.EstimatedTime,
                                    Element = elementViewModel,
                                    IsLeaf = false
                                };
                                // Files are tested before registry keys, so a sub-element that has
                                // both lists only its files.
                                if (subElement.HasFiles)
                                {
                                    subElementViewModel.Details = new ObservableCollection<string>();
                                    foreach (var file in subElement.Files)
                                    {
                                        // A FullPathIncludes value can hold several paths
                                        // separated by ';'. Turning each ';' into a newline shows
                                        // every path on its own line, so "a;b" becomes "a\nb".
                                        subElementViewModel.Details.Add(file.FullPathIncludes.Replace(';', '\n'));
                                    }
                                    elementViewModel.SubElements.Add(subElementViewModel);
                                    // The element's check state is taken from this sub-element.
                                    // With several file-bearing sub-elements, the last one
                                    // processed decides the element's value.
                                    elementViewModel.IsChecked = subElement.Checked;
                                }
                                else if (subElement.HasRegKeys)
                                {
                                    subElementViewModel.Details = new ObservableCollection<string>();
                                    foreach (RegKey file in subElement.RegKeys)
                                    {
                                        subElementViewModel.Details.Add(file.Name);
                                    }
                                    subElementViewModel.Element = elementViewModel;
                                    elementViewModel.SubElements.Add(subElementViewModel);
                                    subElementViewModel.IsChecked = subElement.Checked;
                                    // Listeners are told that the element's IsChecked may have
                                    // changed, because a child's check state was just set.
                                    elementViewModel.RaisePropertyChanged("IsChecked");
                                }
                                else
                                {
                                    subElementViewModel.Details = new ObservableCollection<string>();
                                    // A sub-element with neither files nor registry keys becomes a
                                    // leaf with empty Details when its Parent is a TaskElement.
                                    // Otherwise it stays a non-leaf node with a single empty
                                    // detail line.
                                    if(subElement.Parent != null && subElement.Parent is TaskElement)
                                    {
                                        subElementViewModel.IsLeaf = true;
                                    }

                                    else
                                        subElementViewModel.Details.Add(string.Empty);

                                    subElementViewModel.Element = elementViewModel;
                                    elementViewModel.SubElements.Add(subElementViewModel);
                                    subElementViewModel.IsChecked = subElement.Checked;
                                    elementViewModel.RaisePropertyChanged("IsChecked");
                                }
                            }

                            // The element is added only after all its children are built, once per
                            // element and not once per sub-element.
                            taskViewModel.RecordsTreeViewModel.Elements.Add(elementViewModel);
                        }
                    }
                    else
                    {
                        // EstimatedTimeFixed is set only for elements without sub-elements, which
                        // carry their files or keys directly.
                        elementViewModel.EstimatedTimeFixed = element.EstimatedTime;

                        // Files win over registry keys here too. An element with neither is still
                        // added below, just without children.
                        if (element.HasFiles)
                        {
                            foreach (var file in element.Files)
                            {
                                var subElementViewModel = new TreeViewSubElementViewModel
                                {
                                    Name = file.FullPathIncludes,
                                    IsChecked = true,
                                    Element = elementViewModel,
                                    IsLeaf = true
                                };

                                elementViewModel.SubElements.Add(subElementViewModel);
                            }
                        }
                        else if (element.HasRegKeys)
                        {
                            foreach (var file in element.RegKeys)
                            {
                                var subElementViewModel = new TreeViewSubElementViewModel
                                {
                                    Name = file.Name,
                                    IsChecked = true,
                                    Element = elementViewModel,
                                    IsLeaf = true
                                };

                                elementViewModel.SubElements.Add(subElementViewModel);
                            }
                        }

                        taskViewModel.RecordsTreeViewModel.Elements.Add(elementViewModel);
                    }
                }
            }
            return taskViewModel;
        }

        /// <summary>
        /// Builds the view model for a volume history task. Each stored element's Id is compared
        /// with the Path of the volumes the main view model lists. A match yields a node with the
        /// live name, size and drive type, plus children built as in CreateHistoryTaskViewModel. A
        /// volume that is not listed yields a placeholder node with the stored display name and no
        /// children. After every element has been added, the volume filter is reset.
        /// </summary>
        public static VolumeElementsTaskViewModel CreateVolumesHistoryTaskViewModel([NotNull] Model.DAL.Tasks.Task task, [CanBeNull] TaskSetViewModel taskSetViewModel = null)
        {
            var historyTask = new ElementsTask(task);
            var taskViewModel = new VolumeElementsTaskViewModel
            {
                IsTurnedOn = true,
                Status = (TaskStatus)(task.MetaState?.Status ?? 0),
                TaskType = task.Type,
                TaskSetViewModel = taskSetViewModel
            };
            if (historyTask.Elements != null && historyTask.Elements.Count > 0)
            {
                foreach (TaskElement element in historyTask.Elements)
                {
                    // The drive type is Fixed unless a matching live volume supplies its own type.
                    DriveType driveType = DriveType.Fixed;
                    // The match compares the element Id with the volume Path using string
                    // equality, which is exact and case-sensitive, and the first match wins.
                    var volumeViewModel = MainViewModel.VolumeViewModels.FirstOrDefault(volume => volume.Path == element.Id);
                    if (volumeViewModel != null)
                    {
                        driveType = volumeViewModel.Type;
                        // Stat1 comes from the live volume's SizeMb, not from a stored size.
                        // IsChecked is given as null, after the other properties, and
                        // IsCheckedOnly is set.
                        var elementViewModel = new TreeViewElementViewModel
                        {
                            Id = element.Id,
                            IsCheckedOnly = true,
                            Name = volumeViewModel.Name,
                            Stat1 = volumeViewModel.SizeMb,
                            Tag = element.EstimatedTime,
                            Tag2 = driveType,
                            Tree = taskViewModel.RecordsTreeViewModel,

                            IsChecked = null
                        };
                        if (element.SubElements != null && element.SubElements.Count > 0)
                        {
                            // Free and reserved space are filled in only for volumes stored with
                            // sub-elements. The else branch below leaves Stat2 and Stat3 unset.
                            elementViewModel.Stat2 = (object)volumeViewModel.FreeSpaceMb;
                            elementViewModel.Stat3 = (object)volumeViewModel.ReservedSpaceMb;
                            foreach (TaskSubElement subElement in element.SubElements)
                            {
                                var subElementViewModel = new TreeViewSubElementViewModel
                                {
                                    Id = subElement.Id,
                                    Name = DisplayString.GetLocalizedSingleString(subElement.DisplayName),
                                    EstimatedTime = subElement.EstimatedTime,
                                    Element = elementViewModel,
                                    IsLeaf = false
                                };
                                if (subElement.HasFiles)
                                {
                                    subElementViewModel.Details = new ObservableCollection<string>();
                                    foreach (var file in subElement.Files)
                                    {
                                        // Same ';' to newline split as in the non-volume builder,
                                        // so each included path gets its own detail line.
                                        subElementViewModel.Details.Add(file.FullPathIncludes.Replace(';', '\n'));
                                    }
                                    elementViewModel.SubElements.Add(subElementViewModel);
                                    // As in the non-volume builder, the last file-bearing
                                    // sub-element sets the volume node's check state.
                                    elementViewModel.IsChecked = subElement.Checked;
                                }
                                else if (subElement.HasRegKeys)
                                {
                                    subElementViewModel.Details = new ObservableCollection<string>();
                                    foreach (var file in subElement.RegKeys)
                                    {
                                        subElementViewModel.Details.Add(file.Name);
                                    }
                                    subElementViewModel.Element = elementViewModel;
                                    elementViewModel.SubElements.Add(subElementViewModel);
                                    subElementViewModel.IsChecked = subElement.Checked;
                                    elementViewModel.RaisePropertyChanged("IsChecked");
                                }
                                else
                                {
                                    subElementViewModel.Details = new ObservableCollection<string>();
                                    // A sub-element without files or keys becomes a leaf when its
                                    // Parent is a TaskElement, and otherwise gets one empty detail
                                    // line.
                                    if (subElement.Parent != null && subElement.Parent is TaskElement)
                                    {
                                        subElementViewModel.IsLeaf = true;
                                    }

                                    else
                                        subElementViewModel.Details.Add(string.Empty);

                                    subElementViewModel.Element = elementViewModel;
                                    elementViewModel.SubElements.Add(subElementViewModel);
                                    subElementViewModel.IsChecked = subElement.Checked;
                                    elementViewModel.RaisePropertyChanged("IsChecked");
                                }
                            }
                            // The volume node is added once, after all of its sub-elements have
                            // been processed.
                            taskViewModel.RecordsTreeViewModel.Elements.Add(elementViewModel);
                        }
                        else
                        {
                            // Without sub-elements, files again take precedence over registry keys
                            // when the children are built.
                            if (element.HasFiles)
                            {
                                foreach (var file in element.Files)
                                {
                                    var subElementViewModel = new TreeViewSubElementViewModel
                                    {
                                        Name = file.FullPathIncludes,
                                        IsChecked = true,
                                        Element = elementViewModel,
                                        IsLeaf = true
                                    };

                                    elementViewModel.SubElements.Add(subElementViewModel);
                                }
                            }
                            else if (element.HasRegKeys)
                            {
                                foreach (var file in element.RegKeys)
                                {
                                    var subElementViewModel = new TreeViewSubElementViewModel
                                    {
                                        Name = file.Name,
                                        IsChecked = true,
                                        Element = elementViewModel,
                                        IsLeaf = true
                                    };

                                    elementViewModel.SubElements.Add(subElementViewModel);
                                }
                            }

                            taskViewModel.RecordsTreeViewModel.Elements.Add(elementViewModel);
                        }
                    }
                    else
                    {
                        // The volume is not listed by the main view model. The node falls back to
                        // the stored DisplayName and to Fixed, and its Tag is null, so it carries
                        // no estimated time.
                        driveType = DriveType.Fixed;
                        var elementViewModel = new TreeViewElementViewModel
                        {
                            Id = element.Id,
                            Name = element.DisplayName,
                            Tag = null,
                            Tag2 = driveType,
                            Tree = taskViewModel.RecordsTreeViewModel,

                            IsChecked = null

                        };
                        elementViewModel.IsCheckedOnly = true;
                        taskViewModel.RecordsTreeViewModel.Elements.Add(elementViewModel);
                    }
                }
            }
            // The filter is reset only once every node has been added, so it sees the complete
            // list.
            taskViewModel.FilterVolumesViewAll();
            return taskViewModel;
        }

        /// <summary>
        /// Copies the state of actualVM's history sections into resultVM. For local history,
        /// internet history and free-space wiping, both sets must have the section. The section's
        /// IsTurnedOn is copied, every check mark in resultVM is cleared, and then nodes matched by
        /// Id are re-checked and take actualVM's name and stats. Most unmatched actual nodes are
        /// ignored; custom local-history entries are created instead, and missing volumes are added
        /// as disconnected. Both arguments must be non-null.
        /// </summary>
        public static void AddTaskSetHistoryTasksViewModels(TaskSetViewModel resultVM, TaskSetViewModel actualVM)
        {
            //Выставляем статус всем историям в ДЕЙСТВУЮЩИЙ ШАБЛОН в false
            if (resultVM.InternetHistoryViewModel != null)
                resultVM.InternetHistoryViewModel.IsTurnedOn = false;
            // Both history sections are switched off before the null checks, so a section the
            // saved set lacks stays off. A section that resultVM lacks is skipped here.
            if (resultVM.LocalHistoryViewModel != null)
                resultVM.LocalHistoryViewModel.IsTurnedOn = false;
            // These two variables are reused by every section below and reassigned at each lookup,
            // so they carry no meaning between loops.
            TreeViewElementViewModel resultElement = null;
            TreeViewSubElementViewModel resultSubElement = null;

            if (actualVM.LocalHistoryViewModel != null && resultVM.LocalHistoryViewModel != null)
            {
                // Only the on/off state of the section comes from actualVM; its trees are merged
                // node by node below.
                resultVM.LocalHistoryViewModel.IsTurnedOn = actualVM.LocalHistoryViewModel.IsTurnedOn;

                //Снимаем все галки с результирующего шаблона
                foreach (var taskElement in resultVM.LocalHistoryViewModel.RecordsTreeViewModel.Elements)
                {
                    // Only top-level local-history nodes are cleared here. Sub-elements are
                    // cleared further down, and only under nodes that find a match.
                    taskElement.IsChecked = false;

                }

                foreach (var taskElement in actualVM.LocalHistoryViewModel.RecordsTreeViewModel.Elements)
                {
                    // A null result means resultVM has no node with this Id, and the actual node
                    // is then skipped.
                    resultElement = resultVM.LocalHistoryViewModel.RecordsTreeViewModel.GetElement(taskElement.Id);
                    if (resultElement != null)
                    {
                        resultElement.Name = taskElement.Name;
                        resultElement.Stat1 = taskElement.Stat1;
                        resultElement.Stat2 = taskElement.Stat2;
                        resultElement.Stat3 = taskElement.Stat3;
                        resultElement.IsChecked = true;
                        resultElement.Id = taskElement.Id;
                        //Снимаем все галки с подэлементов
                        foreach (var taskSubElement in resultElement.SubElements)
                        {
                            // All children of a matched node are cleared first, so only children
                            // whose Id also exists under the actual node end up checked.
                            taskSubElement.IsChecked = false;
                        }
                        foreach (var taskSubElement in taskElement.SubElements)
                        {
                            // Child nodes are matched by Id within their own parent node only, not
                            // across the whole tree.
                            resultSubElement = resultElement.GetSubElement(taskSubElement.Id);
                            if (resultSubElement != null)
                            {
                                resultSubElement.Name = taskSubElement.Name;
                                resultSubElement.IsChecked = true;
                            }
                        }
                    }
                }

                foreach (var resultLocalHistory in resultVM.LocalHistoryViewModel.RecordsTreeViewModel.Elements)
                {
                    // This pass runs over every result node, whether matched or not. A stat whose
                    // display text starts with "0 " or with DisplayString.None is blanked to an
                    // empty string, so a display such as "0 " followed by a unit shows as an empty
                    // cell. Stat3 is tested through StringValueStat3 rather than a Stat3Display.
                    resultLocalHistory.Stat1 = resultLocalHistory.Stat1Display.StartsWith("0 ") || resultLocalHistory.Stat1Display.StartsWith(DisplayString.None) ? string.Empty : (object)resultLocalHistory.Stat1;
                    resultLocalHistory.Stat2 = resultLocalHistory.Stat2Display.StartsWith("0 ") || resultLocalHistory.Stat2Display.StartsWith(DisplayString.None) ? string.Empty : (object)resultLocalHistory.Stat2;
                    resultLocalHistory.Stat3 = resultLocalHistory.StringValueStat3.StartsWith("0 ") || resultLocalHistory.StringValueStat3.StartsWith(DisplayString.None) ? string.Empty : (object)resultLocalHistory.Stat3;
                }
                // The custom tree is cleared in full, sub-elements included, before actualVM's
                // custom entries are applied.
                foreach (var resultLocalHistory in resultVM.LocalHistoryViewModel.CustomRecordsTreeViewModel.Elements)
                {
                    resultLocalHistory.IsChecked = false;
                    foreach (var resultSubLocalHistory in resultLocalHistory.SubElements)
                    {
                        resultSubLocalHistory.IsChecked = false;
                    }
                }

                // Unlike the standard trees, a custom entry missing from resultVM is created and
                // appended, so after this loop the custom tree holds every entry of actualVM's
                // custom tree.
                foreach (var actualLocalHistory in actualVM.LocalHistoryViewModel.CustomRecordsTreeViewModel.Elements)
                {
                    resultElement = resultVM.LocalHistoryViewModel.CustomRecordsTreeViewModel.GetElement(actualLocalHistory.Id);
                    if (resultElement == null)
                    {
                        resultElement = (new TreeViewElementViewModel() { Id = actualLocalHistory.Id });
                        resultVM.LocalHistoryViewModel.CustomRecordsTreeViewModel.Elements.Add(resultElement);
                    }
                    resultElement.Name = actualLocalHistory.Name;
                    resultElement.Stat1 = actualLocalHistory.Stat1;
                    resultElement.Stat2 = actualLocalHistory.Stat2;
                    resultElement.Stat3 = actualLocalHistory.Stat3;
                    resultElement.IsChecked = true;
                    resultElement.Id = actualLocalHistory.Id;

                    foreach (var actualSubLocalHistory in actualLocalHistory.SubElements)
                    {
                        resultSubElement = resultElement.GetSubElement(actualSubLocalHistory.Id);
                        if (resultSubElement == null)
                        {
                            // A child created here is always a leaf, matching the registry-key
                            // leaves that the non-volume builder places in the custom tree.
                            resultSubElement = (new TreeViewSubElementViewModel() { Id = actualSubLocalHistory.Id, IsLeaf = true });
                            resultElement.SubElements.Add(resultSubElement);
                        }
                        resultSubElement.Name = actualSubLocalHistory.Name;
                        // Details are taken over from the actual child, so a newly created child
                        // shows the same detail lines.
                        resultSubElement.Details = actualSubLocalHistory.Details;
                        resultSubElement.IsChecked = true;
                    }
                }

                foreach (var resultCustomLocalHistory in resultVM.LocalHistoryViewModel.CustomRecordsTreeViewModel.Elements)
                {
                    // The same zero-or-None blanking, now applied to the custom tree after its
                    // merge.
                    resultCustomLocalHistory.Stat1 = resultCustomLocalHistory.Stat1Display.StartsWith("0 ") || resultCustomLocalHistory.Stat1Display.StartsWith(DisplayString.None) ? string.Empty : (object)resultCustomLocalHistory.Stat1;
                    resultCustomLocalHistory.Stat2 = resultCustomLocalHistory.Stat2Display.StartsWith("0 ") || resultCustomLocalHistory.Stat2Display.StartsWith(DisplayString.None) ? string.Empty : (object)resultCustomLocalHistory.Stat2;
                    resultCustomLocalHistory.Stat3 = resultCustomLocalHistory.StringValueStat3.StartsWith("0 ") || resultCustomLocalHistory.StringValueStat3.StartsWith(DisplayString.None) ? string.Empty : (object)resultCustomLocalHistory.Stat3;
                }
            }

            if (actualVM.InternetHistoryViewModel != null && resultVM.InternetHistoryViewModel != null)
            {
                // For internet history the merge differs from local history: blanking happens
                // while values are copied, only for matched nodes, and only on the "0 " prefix.
                resultVM.InternetHistoryViewModel.IsTurnedOn = actualVM.InternetHistoryViewModel.IsTurnedOn;

                //Снимаем все галки с результирующего шаблона
                foreach (var taskElement in resultVM.InternetHistoryViewModel.RecordsTreeViewModel.Elements)
                {
                    // Here sub-elements are cleared for every node, not only for the matched ones.
                    taskElement.IsChecked = false;
                    foreach (var subTaskElement in taskElement.SubElements)
                    {
                        subTaskElement.IsChecked = false;
                    }
                }

                foreach (var taskElement in actualVM.InternetHistoryViewModel.RecordsTreeViewModel.Elements)
                {
                    resultElement = resultVM.InternetHistoryViewModel.RecordsTreeViewModel.GetElement(taskElement.Id);
                    if (resultElement != null)
                    {
                        resultElement.Name = taskElement.Name;

                        // A stat whose display starts with "0 " becomes an empty string. Any other
                        // value is copied from the actual node as is.
                        resultElement.Stat1 = taskElement.Stat1Display.StartsWith("0 ") ? string.Empty : (object)taskElement.Stat1;
                        resultElement.Stat2 = taskElement.Stat2Display.StartsWith("0 ") ? string.Empty : (object)taskElement.Stat2;
                        resultElement.Stat3 = taskElement.StringValueStat3.StartsWith("0 ") ? string.Empty : (object)taskElement.Stat3;

                        resultElement.IsChecked = true;
                        resultElement.Id = taskElement.Id;

                        //Снимаем все галки с подэлементов
                        foreach (var taskSubElement in resultElement.SubElements)
                        {
                            taskSubElement.IsChecked = false;
                        }
                        foreach (var taskSubElement in taskElement.SubElements)
                        {
                            resultSubElement = resultElement.GetSubElement(taskSubElement.Id);
                            if (resultSubElement != null)
                            {
                                // The Id is written back unchanged; the name is refreshed and the
                                // child is checked.
                                resultSubElement.Id = taskSubElement.Id;
                                resultSubElement.Name = taskSubElement.Name;
                                resultSubElement.IsChecked = true;
                            }
                        }
                    }
                }
            }

            if (actualVM.WipeFreeSpaceViewModel != null && resultVM.WipeFreeSpaceViewModel != null)
            {
                // Free-space wiping also copies the section's on/off state, and then clears every
                // node and child before the merge.
                resultVM.WipeFreeSpaceViewModel.IsTurnedOn = actualVM.WipeFreeSpaceViewModel.IsTurnedOn;

                //Снимаем все галки с результирующего шаблона
                foreach (var taskElementWipeFreeSpace in resultVM.WipeFreeSpaceViewModel.RecordsTreeViewModel.Elements)
                {
                    taskElementWipeFreeSpace.IsChecked = false;
                    foreach (var subElementTaskElementWipeFreeSpace in taskElementWipeFreeSpace.SubElements)
                    {
                        subElementTaskElementWipeFreeSpace.IsChecked = false;
                    }
                }

                foreach (var taskElement in actualVM.WipeFreeSpaceViewModel.RecordsTreeViewModel.Elements)
                {
                    resultElement = resultVM.WipeFreeSpaceViewModel.RecordsTreeViewModel.GetElement(taskElement.Id);
                    if (resultElement != null)
                    {
                        resultElement.Name = taskElement.Name;
                        resultElement.Stat1 = taskElement.Stat1Display.StartsWith("0 ") ? string.Empty : (object)taskElement.Stat1;
                        resultElement.Stat2 = taskElement.Stat2Display.StartsWith("0 ") ? string.Empty : (object)taskElement.Stat2;
                        resultElement.Stat3 = taskElement.StringValueStat3.StartsWith("0 ") ? string.Empty : (object)taskElement.Stat3;

                        resultElement.IsChecked = true;
                        resultElement.Id = taskElement.Id;

                        //Снимаем все галки с подэлементов
                        foreach (var taskSubElement in resultElement.SubElements)
                        {
                            taskSubElement.IsChecked = false;
                        }
                        foreach (var taskSubElement in taskElement.SubElements)
                        {
                            resultSubElement = resultElement.GetSubElement(taskSubElement.Id);
                            if (resultSubElement != null)
                            {
                                // A matched child's check state depends on its Id. "fileSlacks"
                                // follows OptionsViewModel.WipeFileSlacks, "directoryNodes"
                                // follows WipeDirectorySlacks, and any other child is checked.
                                // SortProperty gives fileSlacks 1, directoryNodes 100 and the rest
                                // int.MaxValue. resultVM.OptionsViewModel must therefore be
                                // non-null whenever a matched volume has children.
                                resultSubElement.IsChecked = false;
                                if (taskSubElement.Id == "fileSlacks")
                                {
                                    resultSubElement.IsChecked = resultVM.OptionsViewModel.WipeFileSlacks;
                                    resultSubElement.SortProperty = 1;
                                }
                                else
                                if (taskSubElement.Id == "directoryNodes")
                                {
                                    resultSubElement.IsChecked = resultVM.OptionsViewModel.WipeDirectorySlacks;
                                    resultSubElement.SortProperty = 100;
                                }
                                else
                                {
                                    resultSubElement.IsChecked = true;
                                    resultSubElement.SortProperty = int.MaxValue;
                                }
                                resultSubElement.Id = taskSubElement.Id;
                                resultSubElement.Name = taskSubElement.Name;
                            }
                        }
                        taskElement.IsCheckedOnly = true;
                    }
                    else
                    {
                        // A volume that actualVM holds but resultVM lacks is appended as a
                        // disconnected entry. Its name gets the justified volume name plus the
                        // localized Disconnected suffix, its Tag is "Disconnected" and its drive
                        // type is Unknown. The entry is not checked, and no children are copied to
                        // it.
                        var additionalVolume = new TreeViewElementViewModel
                        {
                            Id = taskElement.Id,
                            Name = VolumeUtils.GetJustifiedVolumeName(taskElement.Name) + $" ({DisplayString.Disconnected})",
                            OriginalName = taskElement.Name,
                            Tag = "Disconnected",
                            Tag2 = DriveType.Unknown,
                            Tree = resultVM.WipeFreeSpaceViewModel.RecordsTreeViewModel,
                        };
                        additionalVolume.IsCheckedOnly = true;
                        additionalVolume.OriginalName = additionalVolume.Name;
                        resultVM.WipeFreeSpaceViewModel.RecordsTreeViewModel.Elements.Add(additionalVolume);
                    }
                }



            }

            // Runs once after all three sections are merged, even when none of them was present in
            // both sets.
            resultVM.UpdateCheckedItemsViews();
        }

        /// <summary>
        /// Picks a local-history icon by case-insensitive substring tests, done by upper-casing the
        /// name. The first test in the fixed order wins. For example, "Internet Temporary Files"
        /// contains TEMP, so it gets Temp before the INTERNET test is reached. A null name or a
        /// name with no keyword gives Folder.
        /// </summary>
        public static Enums.Icon GetLocalHistoryIcon(string name)
        {
            if (name == null)
                return Enums.Icon.Folder;

            var canonicName = name.ToUpper();
            if (canonicName.Contains("RECYCLE") || canonicName.Contains("TRASH"))
                return Enums.Icon.Recycle;
            if (canonicName.Contains("TEMP") || canonicName.Contains("TMP"))
                return Enums.Icon.Temp;
            if (canonicName.Contains("INTERNET"))
                return Enums.Icon.Internet;
            if (canonicName.Contains("PRINTER"))
                return Enums.Icon.Printer;
            if (canonicName.Contains("SHORTCUT"))
                return Enums.Icon.Shortcuts;
            if (canonicName.Contains("EXPLORER"))
                return Enums.Icon.Explorer;
            if (canonicName.Contains("NETWORK"))
                return Enums.Icon.Network;
            if (canonicName.Contains("REGISTRY"))
                return Enums.Icon.Registry;
            if (canonicName.Contains("OTHER"))
                return Enums.Icon.Other;
            return Enums.Icon.Folder;
        }

        /// <summary>
        /// Picks a browser icon by case-insensitive substring tests. A null name is not checked and
        /// makes ToUpper throw. " IE " only matches with a space on each side, so a bare "IE" falls
        /// through to Internet1, while "Internet Explorer" matches through EXPLORER. The tests run
        /// in the order shown, and the first hit decides.
        /// </summary>
        public static Enums.Icon GetInternetHistoryIcon(string name)
        {
            var canonicName = name.ToUpper();
            // The EXPLORER test comes first, so any name containing it gets the IE icon even if a
            // later keyword also appears.
            if (canonicName.Contains("EXPLORER") || canonicName.Contains(" IE ")) return Enums.Icon.IE;
            if (canonicName.Contains("GOOGLE") || canonicName.Contains("CHROME")) return Enums.Icon.Chrome;
            if (canonicName.Contains("EDGE")) return Enums.Icon.Edge;
            if (canonicName.Contains("MOZILLA") || canonicName.Contains("FIREFOX")) return Enums.Icon.Firefox;
            if (canonicName.Contains("OPERA")) return Enums.Icon.Opera;
            if (canonicName.Contains("BRAVE")) return Enums.Icon.Brave;
            if (canonicName.Contains("DISSENTER")) return Enums.Icon.Dissenter;
            // Internet1 is the fallback when no browser keyword is found.
            return Enums.Icon.Internet1;
        }
    }
}
