/*
 * Models a history-wipe shortcut that is either a group holding child shortcuts or a leaf holding
 * tree-view task elements, and turns it into a task set for a notification. SizeMb and Files total
 * the checked children when the group list is non-empty, and the checked elements otherwise. A
 * filtered collection view over Elements hides hidden entries. Static helpers test task element
 * ids against fixed id lists and against the browser-history notification settings.
 * CreateNotificationDefaultCommandTaskSetViewModel, called on a group, matches child ids against
 * elements of a fresh default task set, appends and checks them in this instance's Elements,
 * rebuilds the view, then builds, names, logs and schedules the task set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Data;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.Utils;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Notifications;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Task;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Volume;
using Jalsalio.UI.UserControls.ViewModel;
using Jalsalio.UI.UserControls.ViewModel.ListEntry;
using Jalsalio.UI.Windows.Diagnostics;
using TaskModel = Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks.Task;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Shortcuts
{
    public class HistoryShortcutViewModel : ViewModelBase, IShortcutViewModel
    {
        public const string IdJunkFiles = "JunkFiles";
        public const string IdBrowserHistory = "BrowserHistory";

        public const string IdFreeSpace = "FreeSpace";
        public const string IdVolumesOnSsd = "VolumesOnSsd";

        /// <summary>
        /// Resolved from the SimpleIoc default container on every read; nothing is cached, so each
        /// read returns the container's current registration.
        /// </summary>
        public DisplayString DisplayString =>
            SimpleIoc.Default.GetInstance<DisplayString>();

        /// <summary>
        /// Static, so the static helpers below can reach settings and volumes without an instance;
        /// resolved from the container on each access.
        /// </summary>
        public static BCWipeMainViewModel MainViewModel =>
            SimpleIoc.Default.GetInstance<BCWipeMainViewModel>();

        /// <summary>
        /// Filtered view built by RefreshVisibleView over the Elements list present at that moment,
        /// so replacing Elements needs another RefreshVisibleView call.
        /// </summary>
        public ICollectionView VisibleTaskHistoryElements { get; set; }

        public Enums.Icon Icon { get; set; }

        /// <summary>
        /// Total size in megabytes of what is checked. A group sums its checked children's SizeMb
        /// scaled up by ByteUtils.BytesInMegabyte; a leaf sums Stat1 of elements whose IsChecked is
        /// true. Both sums are divided by BytesInMegabyte at the end, so children of 1.5 and 2.0 MB
        /// give (1.5 + 2.0) × BytesInMegabyte / BytesInMegabyte = 3.5. The value is recomputed
        /// through the whole tree on every read.
        /// </summary>
        public double SizeMb
        {
            get
            {
                double size = 0;
                // A non-empty Shortcuts list makes this a group, and its own Elements are then
                // ignored.
                if (Shortcuts.Count > 0)
                {
                    foreach (HistoryShortcutViewModel shortcut in Shortcuts)
                    {
                        if (!shortcut.IsChecked)
                        {
                            continue;
                        }

                        try
                        {
                            double mbSize = shortcut.SizeMb * ByteUtils.BytesInMegabyte;
                            size += mbSize;
                        }
                        catch (InvalidCastException e)
                        {
                            throw new TypeInitializationException(typeof(double).Name, e);
                        }
                    }
                }
                else
                {
                    foreach (TreeViewElementViewModel element in Elements)
                    {
                        // IsChecked is nullable; both null and false are skipped, so only fully
                        // checked elements count.
                        if (!element.IsChecked.HasValue)
                        {
                            continue;
                        }
                        if (!element.IsChecked.Value)
                        {
                            continue;
                        }

                        try
                        {
                            // Stat1 is converted by an explicit cast; an InvalidCastException is
                            // rethrown below as a TypeInitializationException naming double, with
                            // the original as inner exception.
                            double stat = (double)element.Stat1;
                            size += stat;
                        }
                        catch (InvalidCastException e)
                        {
                            throw new TypeInitializationException(typeof(double).Name, e);
                        }
                    }
                }

                return size / ByteUtils.BytesInMegabyte;
            }
        }

        public string DisplaySize =>
            DisplayString.MegabytesToString(SizeMb);

        /// <summary>
        /// File count of what is checked, built like SizeMb: the checked children's Files for a
        /// group, or Stat2 cast to int for each element whose IsChecked is true for a leaf.
        /// </summary>
        public int Files
        {
            get
            {
                int files = 0;
                if (Shortcuts.Count > 0)
                {
                    foreach (HistoryShortcutViewModel shortcut in Shortcuts)
                    {
                        if (!shortcut.IsChecked)
                        {
                            continue;
                        }

                        try
                        {
                            int shortcutFiles = shortcut.Files;
                            files += shortcutFiles;
                        }
                        catch (InvalidCastException e)
                        {
                            throw new TypeInitializationException(typeof(int).Name, e);
                        }
                    }
                }
                else
                {
                    foreach (TreeViewElementViewModel element in Elements)
                    {
                        if (!element.IsChecked.HasValue)
                        {
                            continue;
                        }
                        if (!element.IsChecked.Value)
                        {
                            continue;
                        }

                        try
                        {
                            // A failed cast is wrapped the same way as in SizeMb, naming int.
                            int stat = (int)element.Stat2;
                            files += stat;
                        }
                        catch (InvalidCastException e)
                        {
                            throw new TypeInitializationException(typeof(int).Name, e);
                        }
                    }
                }

                return files;
            }
        }

        /// <summary>
        /// True only when exactly one file is checked; each read walks the tree again through
        /// Files.
        /// </summary>
        public bool IsSingle =>
            Files == 1;

        public string ActionsText { get; set; }

        public string Tag { get; set; }

        /// <summary>
        /// Same test that SizeMb and Files use to choose between children and elements.
        /// </summary>
        public bool IsGroup =>
            Shortcuts.Count > 0;

        /// <summary>
        /// Filled by appending in the creation method and shown through VisibleTaskHistoryElements.
        /// </summary>
        public IList<TreeViewElementViewModel> Elements { get; set; } = new List<TreeViewElementViewModel>();

        /// <summary>
        /// Either a plain element id or the form element--subelement; the creation method matches
        /// task element ids against it, mostly as a prefix.
        /// </summary>
        public string Id { get; set; } = string.Empty;

        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Children left at Undefined, or of a type a notification case does not handle, are logged
        /// and skipped or rejected by the creation method.
        /// </summary>
        public TaskModel.TaskType TaskType { get; set; } = TaskModel.TaskType.Undefined;

        /// <summary>
        /// Child shortcuts; the creation method reads the Id and TaskType of each child to find
        /// task elements.
        /// </summary>
        public IList<HistoryShortcutViewModel> Shortcuts { get; set; } = new List<HistoryShortcutViewModel>();

        /// <summary>
        /// Defaults to true, so a parent's SizeMb and Files count a child until it is unchecked.
        /// </summary>
        public bool IsChecked { get; set; } = true;

        /// <summary>
        /// Builds the view over the initial empty Elements list, so VisibleTaskHistoryElements is
        /// set from construction on.
        /// </summary>
        public HistoryShortcutViewModel()
        {
            RefreshVisibleView();
        }

        /// <summary>
        /// Replaces VisibleTaskHistoryElements with a new view over the current Elements list.
        /// CollectionViewSource supplies the view; if it gives none, a plain CollectionView is
        /// built instead. The filter admits only TreeViewElementViewModel items whose IsHidden is
        /// false. The creation method calls this after filling Elements so the view covers the
        /// added elements.
        /// </summary>
        public void RefreshVisibleView()
        {
            VisibleTaskHistoryElements = new CollectionViewSource { Source = Elements }.View;
            if (VisibleTaskHistoryElements == null)
            {
                VisibleTaskHistoryElements = new CollectionView(Elements);
            }
            VisibleTaskHistoryElements.Filter = obj =>
            {
                if (!(obj is TreeViewElementViewModel element))
                {
                    return false;
                }
                return !element.IsHidden;
            };
        }

        /// <summary>
        /// Element ids counted as essential; List.Contains uses default string equality, so
        /// matching is exact and case-sensitive.
        /// </summary>
        private static IList<string> _essentialTaskElementIds = new List<string>
        {
            "temp",
            "recycleBin",
            "windowsExplorerHistory",
            "recentFolder"
        };
        public static bool IsEssential(TaskElement element) =>
            _essentialTaskElementIds.Contains(element.Id);

        /// <summary>
        /// Local-history element ids treated as junk files; both also appear in the essential list.
        /// </summary>
        private static IList<string> _localHistoryJunkFilesTaskElementIds = new List<string>
        {
            "temp",
            "recycleBin"
        };
        public static bool IsLocalHistoryJunkFiles(TaskElement element) =>
            _localHistoryJunkFilesTaskElementIds.Contains(element.Id);

        /// <summary>
        /// Internet-history sub-element ids treated as junk files, matched exactly like the lists
        /// above.
        /// </summary>
        private static IList<string> _internetHistoryJunkFilesTaskSubElementIds = new List<string>
        {
            "cache"
        };
        public static bool IsInternetHistoryJunkFiles(TaskSubElement subElement) =>
            _internetHistoryJunkFilesTaskSubElementIds.Contains(subElement.Id);

        /// <summary>
        /// True only when a browser entry in the browser-history notification settings has a Value
        /// equal to the element's Id and a Tag of true; no matching entry gives false. Value and
        /// Tag are cast to string and bool, so entries must hold those types.
        /// </summary>
        public static bool IsCheckedDirtyBrowserHistory(TaskElement element)
        {
            ListEntry browserEntry = MainViewModel.AppSettingsViewModel.NotificationTypeViewModels.BrowserHistory.BrowserEntries.FirstOrDefault(
                entry => (string)entry.Value == element.Id);
            return browserEntry != null && (bool)browserEntry.Tag;
        }

        /// <summary>
        /// Checks only the elements the filtered view shows, so hidden elements keep their state.
        /// </summary>
        public void CheckAll()
        {
            foreach (TreeViewElementViewModel elementViewModel in VisibleTaskHistoryElements)
            {
                elementViewModel.IsChecked = true;
            }
        }

        /// <summary>
        /// First child whose Id contains id anywhere, so "a" matches both "xa" and "ab"; null when
        /// none does.
        /// </summary>
        public HistoryShortcutViewModel GetShortcut(string id) =>
            Shortcuts.FirstOrDefault(s => s.Id.Contains(id));

        /// <summary>
        /// A double hyphen marks an Id of the form element--subelement.
        /// </summary>
        public bool IsForSubElement =>
            Id.Contains("--");

        /// <summary>
        /// Element part of Id: the whole Id for element shortcuts, or the text before the first
        /// hyphen for sub-element ones. "elem--sub" splits into "elem", "", "sub", giving "elem";
        /// for "a-b--c" only "a" is returned. An empty Id gives null.
        /// </summary>
        public string GetElementId()
        {
            if (string.IsNullOrEmpty(Id))
            {
                return null;
            }

            if (IsForSubElement)
            {
                return Id.Split('-').First();
            }

            return Id;
        }

        /// <summary>
        /// Sub-element part of Id, taken after the last hyphen: "elem--sub" gives "sub". Returns
        /// null for an empty Id and for an Id without the double hyphen.
        /// </summary>
        public string GetSubElementId()
        {
            if (string.IsNullOrEmpty(Id))
            {
                return null;
            }

            if (IsForSubElement)
            {
                return Id.Split('-').Last();
            }

            return null;
        }

        /// <summary>
        /// Builds a task set for a notification type and returns it, or null when a required lookup
        /// fails. It takes a fresh default task set from TaskSetUtils, finds tree elements whose Id
        /// matches a child's Id, appends them to this instance's Elements and checks them, then has
        /// TaskSetUtils build the shortcut set from this instance. Elements is not cleared here, so
        /// repeated calls add to what it already holds. elementId narrows browser history to one
        /// child and is required for free space.
        /// </summary>
        public TaskSetViewModel CreateNotificationDefaultCommandTaskSetViewModel(
            NotificationTypeId typeId, string elementId, NotificationActionType? actionType = null)
        {
            // The registered DisplayString must be a DisplayStringBCWipe8, or this cast throws;
            // the strings used for task set names come from it.
            DisplayStringBCWipe8 strings = (DisplayStringBCWipe8)SimpleIoc.Default.GetInstance<DisplayString>();

            HistoryShortcutViewModel model = this;
            TaskSetViewModel taskSetViewModel = null;
            // Fresh task set for the current user; its task view models supply the tree elements
            // that are checked and added to Elements below.
            TaskSetViewModel copy = TaskSetUtils.CreateOriginalTaskSetViewModel(MainViewModel.Model.ComputerState.CurrentUser.Id);
            switch (typeId)
            {
                case NotificationTypeId.BrowserHistory:
                    // No element id: every internet-history child whose matching browser entry has
                    // a Tag of true contributes its element.
                    if (elementId == null)
                    {
                        bool ok = false;
                        foreach (HistoryShortcutViewModel shortcut in model.Shortcuts)
                        {
                            ListEntry browserEntry;
                            ElementsTaskViewModel task;
                            if (shortcut.TaskType == TaskModel.TaskType.WipeInternetHistory)
                            {
                                task = copy.InternetHistoryViewModel;
                            }
                            else
                            {
                                DebugLogger.Instance.Log($"Shortcut {shortcut.Name} task type = {shortcut.TaskType} is unsupported");
                                continue;
                            }

                            // The entry whose Value is a prefix of the child's Id, so a Value of
                            // "elem" matches Id "elem--sub". With no such entry, or Tag false, the
                            // child adds nothing.
                            browserEntry = MainViewModel.AppSettingsViewModel.NotificationTypeViewModels.BrowserHistory.BrowserEntries.FirstOrDefault(
                                entry => shortcut.Id.StartsWith((string)entry.Value));
                            if (browserEntry != null && (bool)browserEntry.Tag)
                            {
                                // The task element is matched the same way, by its Id being a
                                // prefix of the child's Id.
                                TreeViewElementViewModel treeEl = task.RecordsTreeViewModel.Elements.FirstOrDefault(
                                    el => shortcut.Id.StartsWith(el.Id));
                                if (treeEl != null)
                                {
                                    // IsCheckedOnly is set before the element joins Elements and
                                    // IsChecked afterwards; every branch below repeats this order.
                                    treeEl.IsCheckedOnly = true;
                                    model.Elements.Add(treeEl);

                                    treeEl.IsChecked = true;
                                    ok = true;
                                }
                                else
                                {
                                    DebugLogger.Instance.Log("Cannot find element with id contained in " + shortcut.Id);
                                }
                            }
                        }

                        // Counts the whole list, including elements left from earlier calls, so
                        // null is returned only while Elements is still empty.
                        if (model.Elements.Count <= 0)
                        {
                            DebugLogger.Instance.Log("No history shortcut elements created.");
                            return null;
                        }

                        // No child matched in this call; this is only logged, and the task set is
                        // still built from whatever Elements holds.
                        if (!ok)
                        {
                            DebugLogger.Instance.Log("No browsers to process");
                        }

                        // The view is rebuilt after elements are added so it covers the filled
                        // list before TaskSetUtils receives this instance.
                        model.RefreshVisibleView();

                        taskSetViewModel = TaskSetUtils.CreateHistoryShortcutTaskSetViewModel(
                            model, model.Name, MainViewModel.Model.ComputerState.CurrentUser.Id);

                        // Name is Wiping, then ": ", then BrowserHistory1 passed through
                        // UncapitalizeStart with trailing whitespace trimmed.
                        taskSetViewModel.Name = strings.Wiping + ": " +
                            strings.BrowserHistory1.UncapitalizeStart().TrimEnd();
                    }
                    else /// elementId != null
                    {
                        // Unlike the other prefix matches, this one ignores case, using the
                        // current culture because the culture argument is null.
                        HistoryShortcutViewModel elementShortcut = model.Shortcuts.FirstOrDefault(
                            sh => sh.Id.StartsWith(elementId, true, null));
                        if (elementShortcut == null)
                        {
                            DebugLogger.Instance.Log("Cannot find history element shortcut view model with Id = \"" +
                                elementId + "\"");
                            return null;
                        }

                        if (elementShortcut != null)
                        {
                            ElementsTaskViewModel task;
                            if (elementShortcut.TaskType == TaskModel.TaskType.WipeInternetHistory)
                            {
                                task = copy.InternetHistoryViewModel;
                            }
                            else
                            {
                                DebugLogger.Instance.Log($"Shortcut {elementShortcut.Name} task type = {elementShortcut.TaskType} is unsupported");
                                return null;
                            }

                            MainViewModel.AppSettingsViewModel.NotificationTypeViewModels.BrowserHistory.BrowserEntries.FirstOrDefault(
                                browserEntry => elementShortcut.Id.StartsWith((string)browserEntry.Value));
                            TreeViewElementViewModel taskElement = task.RecordsTreeViewModel.Elements.FirstOrDefault(
                                el => elementShortcut.Id.StartsWith(el.Id));
                            // Here a missing element ends the call with null instead of being
                            // skipped.
                            if (taskElement != null)
                            {
                                taskElement.IsCheckedOnly = true;
                                model.Elements.Add(taskElement);

                                taskElement.IsChecked = true;
                            }
                            else
                            {
                                DebugLogger.Instance.Log("Cannot find element with id contained in " + elementShortcut.Id);
                                return null;
                            }

                            model.RefreshVisibleView();
                            taskSetViewModel = TaskSetUtils.CreateHistoryShortcutTaskSetViewModel(
                                model, model.Name, MainViewModel.Model.ComputerState.CurrentUser.Id);

                            string tName = taskElement.Name;
                            // Same name as the all-browsers case, with " - " and the element's
                            // Name appended.
                            taskSetViewModel.Name = strings.Wiping + ": " +
                                strings.BrowserHistory1.UncapitalizeStart().TrimEnd() + " - " + tName;
                        }
                    }

                    break;

                // Junk files: each local- or internet-history child picks its element from the
                // matching task view model of the copy. Children of other types, or without a
                // match, are logged and skipped, and the task set is built even when nothing
                // matched.
                case NotificationTypeId.JunkFiles:

                    double consumption = 0;
                    foreach (HistoryShortcutViewModel shortcut in model.Shortcuts)
                    {
                        ElementsTaskViewModel task;
                        if (shortcut.TaskType == TaskModel.TaskType.WipeLocalHistory)
                        {
                            task = copy.LocalHistoryViewModel;
                        }
                        else if (shortcut.TaskType == TaskModel.TaskType.WipeInternetHistory)
                        {
                            task = copy.InternetHistoryViewModel;
                        }
                        else
                        {
                            DebugLogger.Instance.Log($"Shortcut {shortcut.Name} task type = {shortcut.TaskType} is unsupported");
                            continue;
                        }

                        TreeViewElementViewModel taskElement = task.RecordsTreeViewModel.Elements.FirstOrDefault(
                            el => shortcut.Id.StartsWith(el.Id));
                        if (taskElement != null)
                        {
                            if (taskElement.Stat1 != null)
                            {
                                consumption += (double)taskElement.Stat1 / ByteUtils.BytesInKilobyte;
                            }

                            taskElement.IsCheckedOnly = true;
                            model.Elements.Add(taskElement);

                            // A sub-element child checks only the sub-element whose Id ends the
                            // child's Id, and only when the element's first sub-element is not a
                            // leaf; otherwise the whole element is checked. For "elem--sub" the
                            // sub-element "sub" is checked.
                            if ((shortcut.IsForSubElement && taskElement.SubElements.Count > 0) &&
                                !taskElement.SubElements[0].IsLeaf)
                            {
                                TreeViewSubElementViewModel taskSubElement = taskElement.SubElements.FirstOrDefault(
                                    se => shortcut.Id.EndsWith(se.Id));
                                if (taskSubElement != null)
                                {
                                    taskSubElement.IsChecked = true;
                                }
                                else
                                {
                                    // When no sub-element matches, the element is already in
                                    // Elements but this child checks nothing in it.
                                    DebugLogger.Instance.Log("Cannot find subelement with id contained in " + shortcut.Id);
                                    continue;
                                }
                            }
                            else
                            {
                                taskElement.IsChecked = true;
                            }

                            _ = taskElement.Name;
                        }
                        else
                        {
                            DebugLogger.Instance.Log("Cannot find element with id contained in " + shortcut.Id);
                            continue;
                        }
                    }

                    model.RefreshVisibleView();
                    taskSetViewModel = TaskSetUtils.CreateHistoryShortcutTaskSetViewModel(
                        model, model.Name, MainViewModel.Model.ComputerState.CurrentUser.Id);

                    taskSetViewModel.Name = strings.Wiping + ": " +
                        strings.JunkFiles1.UncapitalizeStart().TrimEnd();
                    break;

                // Free space: one volume chosen through elementId; every failed lookup returns
                // null.
                case NotificationTypeId.DirtyFreeSpace:

                    if (elementId == null)
                    {
                        return null;
                    }

                    VolumeViewModel volumeViewModel = null;
                    ListEntry volumeNotificationEntry = null;

                    // Clears every element of the copy's free-space tree first so only the element
                    // matched below ends up checked.
                    foreach (TreeViewElementViewModel element in copy.WipeFreeSpaceViewModel.RecordsTreeViewModel.Elements)
                    {
                        element.IsCheckedOnly = false;
                        element.IsChecked = false;
                    }

                    // Case-sensitive prefix match, unlike the browser-history lookup by elementId.
                    HistoryShortcutViewModel elementShortcut2 = model.Shortcuts.FirstOrDefault(
                        sh => sh.Id.StartsWith(elementId));
                    if (elementShortcut2 != null)
                    {
                        if (elementShortcut2.TaskType != TaskModel.TaskType.WipeFreeSpace)
                        {
                            DebugLogger.Instance.Log($"Shortcut {elementShortcut2.Name} task type = {elementShortcut2.TaskType} is unsupported");
                            return null;
                        }

                        // Chain of prefix matches: the volume entry's Value must start the child's
                        // Id, and a volume's MountPoint must start that Value.
                        volumeNotificationEntry = MainViewModel.AppSettingsViewModel.NotificationTypeViewModels.DirtyFreeSpace.VolumeEntries.FirstOrDefault(
                            volumeEntry => elementShortcut2.Id.StartsWith((string)volumeEntry.Value));
                        if (volumeNotificationEntry == null)
                        {
                            return null;
                        }

                        volumeViewModel = MainViewModel.VolumeViewModels.FirstOrDefault(
                            volume => ((string)volumeNotificationEntry.Value).StartsWith(volume.MountPoint));
                        if (volumeViewModel != null)
                        {
                            // Here the element is found by its Id appearing anywhere in the
                            // child's Id, not only as a prefix.
                            TreeViewElementViewModel taskElement = copy.WipeFreeSpaceViewModel.RecordsTreeViewModel.Elements.FirstOrDefault(
                                el => elementShortcut2.Id.Contains(el.Id));
                            if (taskElement != null)
                            {
                                taskElement.IsCheckedOnly = true;
                                model.Elements.Add(taskElement);

                                if ((elementShortcut2.IsForSubElement && taskElement.SubElements.Count > 0) &&
                                    !taskElement.SubElements[0].IsLeaf)
                                {
                                    TreeViewSubElementViewModel taskSubElement = taskElement.SubElements.FirstOrDefault(
                                        se => elementShortcut2.Id.EndsWith(se.Id));
                                    if (taskSubElement != null)
                                    {
                                        taskSubElement.IsChecked = true;
                                    }
                                    else
                                    {
                                        DebugLogger.Instance.Log("Cannot find subelement with id contained in " + elementShortcut2.Id);
                                        return null;
                                    }
                                }
                                else
                                {
                                    taskElement.IsChecked = true;
                                }
                            }
                            else
                            {
                                DebugLogger.Instance.Log("Cannot find element with id contained in " + elementShortcut2.Id);
                                return null;
                            }
                        }
                    }

                    // Also reached when no child starts with elementId, since the volume is then
                    // never looked up.
                    if (volumeViewModel == null)
                    {
                        DebugLogger.Instance.Log("Cannot find volume for free space element Id = \"" + elementId + "\"");
                        return null;
                    }

                    model.RefreshVisibleView();
                    taskSetViewModel = TaskSetUtils.CreateHistoryShortcutTaskSetViewModel(
                        model, model.Name, MainViewModel.Model.ComputerState.CurrentUser.Id);

                    // The name ends with the volume's MountPoint in parentheses.
                    taskSetViewModel.Name = strings.Wiping + ": " +
                        $"{strings.FreeSpace1.UncapitalizeStart().TrimEnd()}" +
                        $" ({volumeViewModel.MountPoint})";

                    TaskSetUtils.InitializeShortcutOptionsWipeFreeSpace(taskSetViewModel);

                    break;

                // SSD volumes: builds a physical-disk task for the disk derived from elementId
                // instead of checking tree elements, so Elements is left unchanged.
                case NotificationTypeId.VolumesOnSsd:

                    string driveId = VolumeViewModel.GetDiskNumber(elementId);
                    string driveIdDisplay = VolumeViewModel.GetDiskNumberDisplay(elementId);
                    string partitionText = string.Empty;
                    // Keeps FreeSpace2 as written when the first three characters of VolumesOnSsd1
                    // are upper case, otherwise passes it through UncapitalizeStart; VolumesOnSsd1
                    // must have at least three characters.
                    if (char.IsUpper(strings.VolumesOnSsd1[0]) &&
                        char.IsUpper(strings.VolumesOnSsd1[1]) &&
                        char.IsUpper(strings.VolumesOnSsd1[2]))
                    {
                        partitionText = strings.FreeSpace2;
                    }
                    else
                    {
                        partitionText = strings.FreeSpace2.UncapitalizeStart();
                    }
                    // FreeSpace2 serves as a format string whose placeholder receives the display
                    // form of the disk number.
                    partitionText = string.Format(partitionText, driveIdDisplay);

                    string name = $"{strings.SsdManager}: {partitionText}";
                    // Advances the name with GetNextName until no job in
                    // MainViewModel.JobViewModels has it, so the new name is unique among them.
                    while (MainViewModel.JobViewModels.FirstOrDefault(jvm => jvm.Name == name) != null)
                    {
                        name = name.GetNextName();
                    }

                    taskSetViewModel = TaskSetUtils.CreateShortcutEmptyTaskSetViewModel(
                        name, MainViewModel.Model.ComputerState.CurrentUser.Id);
                    if (taskSetViewModel == null)
                    {
                        return null;
                    }

                    List<string> driveIds = new List<string> { driveId };
                    // Only the null check uses this result; the set configured afterwards is still
                    // taskSetViewModel.
                    TaskSetViewModel physicalDiskViewModel =
                        TaskSetUtils.AddPhysicalDiskTaskViewModel(taskSetViewModel, driveIds, name);
                    if (physicalDiskViewModel == null)
                    {
                        return null;
                    }

                    taskSetViewModel.PhysicalDiskVolumesViewModel.IsTurnedOn = true;

                    TaskSetUtils.InitializeShortcutOptionsPhysicalDisk(taskSetViewModel);

                    break;

                default:
                    DebugLogger.Instance.Log($"Wrong notification type for shortcut wipe task set creation: {typeId}");
                    return null;
            }

            // Applied only when logs are written by default and a logs location is set. The set's
            // existing log directory is kept and the file name becomes its Name with invalid
            // file-name characters removed plus ".log": "Wiping: x (C:\)" splits at ':' and '\'
            // and rejoins as "Wiping x (C).log". An empty preset path turns logging off for this
            // set instead.
            if (MainViewModel.AppSettingsViewModel.WriteLogFilesByDefault &&
                !string.IsNullOrEmpty(MainViewModel.AppSettingsViewModel.LogsLocation))
            {
                if (!string.IsNullOrEmpty(taskSetViewModel.OptionsViewModel.LogFilePath))
                {
                    // WriteLogFilesByDefault is true inside this branch, so this turns logging on.
                    taskSetViewModel.OptionsViewModel.WriteLog =
                        MainViewModel.AppSettingsViewModel.WriteLogFilesByDefault;
                    taskSetViewModel.OptionsViewModel.LogFilePath = Path.Combine(Path.GetDirectoryName(
                        taskSetViewModel.OptionsViewModel.LogFilePath),
                        string.Concat(taskSetViewModel.Name.Split(Path.GetInvalidFileNameChars())) + ".log");
                }
                else
                {
                    DebugLogger.Instance.Log("Created task set options log file path is empty though application setting is set");
                    taskSetViewModel.OptionsViewModel.WriteLog = false;
                    taskSetViewModel.OptionsViewModel.LogFilePath = string.Empty;
                }
            }

            // Log-off action types schedule the set for user log-off or shutdown; any other action
            // type, or none, runs it once as soon as possible. DateTime is set to now in every
            // case.
            if (actionType != null)
            {
                if (NotificationViewModel.IsActionTypeByLogoff((NotificationActionType)actionType))
                {
                    taskSetViewModel.ScheduleViewModel.IsAsap = false;
                    taskSetViewModel.ScheduleViewModel.DateTime = DateTime.Now;
                    taskSetViewModel.ScheduleViewModel.Kind =
                        ScheduleViewModel.ScheduleKind.AtUserLogoffShutdown;
                    // Picks the regularity entry tagged LogoffShutdown; entries with a null Tag
                    // are skipped, and no match leaves the selection null.
                    taskSetViewModel.ScheduleViewModel.SelectedRegularityEntry =
                        taskSetViewModel.ScheduleViewModel.RegularityEntries.FirstOrDefault(re => re.Tag != null &&
                        (ScheduleViewModel.RegularityMoment)re.Tag ==
                        ScheduleViewModel.RegularityMoment.LogoffShutdown);
                }
                else
                {
                    taskSetViewModel.ScheduleViewModel.IsAsap = true;
                    taskSetViewModel.ScheduleViewModel.DateTime = DateTime.Now;
                    taskSetViewModel.ScheduleViewModel.Kind = ScheduleViewModel.ScheduleKind.Once;
                }
            }
            else
            {
                taskSetViewModel.ScheduleViewModel.IsAsap = true;
                taskSetViewModel.ScheduleViewModel.DateTime = DateTime.Now;
                taskSetViewModel.ScheduleViewModel.Kind = ScheduleViewModel.ScheduleKind.Once;
            }

            // The task set's Id is the numeric value of the notification type, so sets built for
            // the same type share an Id.
            taskSetViewModel.Id = (int)typeId;

            return taskSetViewModel;
        }
    }
}
