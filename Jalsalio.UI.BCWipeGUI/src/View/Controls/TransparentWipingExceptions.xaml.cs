/*
 * Shows a wipe job's include and exclude lists for files and applications as a fixed tree, and
 * keeps that tree and the view model's common file list in step. DataBind rebuilds the leaf items
 * from the view model's lists. The add, edit and remove handlers change a tree leaf and the
 * matching view model list together, then set the view model's edited flag. DataBindToSource runs
 * the other way: it picks a wipe level by comparing list sizes. The two check boxes merge the
 * predefined system or antivirus lists into the view model and then rebuild the tree from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipeGUI.Model;
using Jalsalio.UI.BCWipeGUI.Model.DAL.Task;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.UserControls;
using Jalsalio.UI.UserControls.Interfaces;
using Jalsalio.UI.Utils;
using Microsoft.Win32;
using ContextMenu = System.Windows.Controls.ContextMenu;
using MenuItem = System.Windows.Controls.MenuItem;
using TreeView = System.Windows.Controls.TreeView;
using Application = System.Windows.Application;
using Binding = System.Windows.Data.Binding;
using Brush = System.Windows.Media.Brush;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using MessageBox = Jalsalio.UI.UserControls.MessageBox;
using UserControl = System.Windows.Controls.UserControl;
using RelayCommand = GalaSoft.MvvmLight.Command.RelayCommand;

namespace Jalsalio.UI.BCWipeGUI.View.Controls
{
    public partial class TransparentWipingExceptions : ICustomBindable
    {
        /**
         * Data accessors.
         */

        public static readonly DependencyProperty ExceptionsCountProperty =
            DependencyProperty.Register("ExceptionsCount", typeof(int), typeof(TransparentWipingExceptions), new FrameworkPropertyMetadata((PropertyChangedCallback) null));

        /// <summary>
        /// Holds the number of exclude entries shown in the tree. Only RefreshExceptionsCount
        /// writes it. Include entries and held-back paths are not counted.
        /// </summary>
        public int ExceptionsCount
        {
            get => (int) GetValue(ExceptionsCountProperty);
            set => SetValue(ExceptionsCountProperty, value);
        }

        private DisplayString DisplayString { get; }
        /// <summary>
        /// Null whenever DataContext is not this view model type. DataBind checks for that case,
        /// but the command and event handlers use the result without a check.
        /// </summary>
        private TransparentWipingViewModel ViewModel => DataContext as TransparentWipingViewModel;

        #region ICustomBindable Members

        [Obsolete("The member is not intended to be called from the outside of implementing class")]
        public ViewModelBase ViewModelBase => DataContext as ViewModelBase;

        /// <summary>
        /// Same as DataBind(true), so a plain bind also updates the check boxes and the system
        /// marks.
        /// </summary>
        public void DataBind()
        {
            DataBind(true);
        }

        /// <summary>
        /// Rebuilds the four leaf lists from the view model's common list. When updateComboBoxes is
        /// true, it also ticks the check boxes and marks predefined entries, and it always finishes
        /// by updating ExceptionsCount. A null DataContext, or one of another type, returns before
        /// anything is changed.
        /// </summary>
        public void DataBind(bool updateComboBoxes)
        {
            if (ViewModel == null)
                return;

            // The four leaf lists are rebuilt from the view model on every bind. Any tree item not
            // backed by the view model lists is lost here.
            _treeViewItemFileFilterInclude.Items.Clear();
            _treeViewItemFileFilterExclude.Items.Clear();
            _treeViewItemAppFilterInclude.Items.Clear();
            _treeViewItemAppFilterExclude.Items.Clear();
            _neccessaryExcludeFileItems.Clear();

            if (ViewModel.FileListViewModelCommon.FilesIncluded != null && ViewModel.FileListViewModelCommon.FilesIncluded.Count > 0)
            {
                foreach (var path in ViewModel.FileListViewModelCommon.FilesIncluded)
                {
                    // Each view model path becomes one new leaf whose title is the path itself.
                    // Duplicate paths therefore give duplicate leaves.
                    var item = new ExceptionsTreeViewItem { Title = path };
                    _treeViewItemFileFilterInclude.Items.Add(item);
                }
            }

            if (ViewModel.FileListViewModelCommon.FilesExcluded != null && ViewModel.FileListViewModelCommon.FilesExcluded.Count > 0)
            {
                foreach (var path in ViewModel.FileListViewModelCommon.FilesExcluded)
                {
                    var item = new ExceptionsTreeViewItem { Title = path };
                    // Excluded paths that contain either constant are kept out of the tree but
                    // stay in the view model's FilesExcluded. The match is an ordinal,
                    // case-sensitive substring test, so a path such as a folder named Chrome is
                    // held back, while one spelled chrome is shown.
                    if (path.Contains(NecessaryExcludeFolderNamePart1) || path.Contains(NecessaryExcludeFolderNamePart2))
                    {
                        // This list is cleared at the start of each DataBind call, so the
                        // held-back paths are collected once per bind.
                        _neccessaryExcludeFileItems.Add(item);
                        continue;
                    }

                    _treeViewItemFileFilterExclude.Items.Add(item);
                }
            }

            if (ViewModel.FileListViewModelCommon.AppsIncluded != null && ViewModel.FileListViewModelCommon.AppsIncluded.Count > 0)
            {
                foreach (var path in ViewModel.FileListViewModelCommon.AppsIncluded)
                {
                    var item = new ExceptionsTreeViewItem { Title = path };
                    _treeViewItemAppFilterInclude.Items.Add(item);
                }
            }

            if (ViewModel.FileListViewModelCommon.AppsExcluded != null && ViewModel.FileListViewModelCommon.AppsExcluded.Count > 0)
            {
                foreach (var path in ViewModel.FileListViewModelCommon.AppsExcluded)
                {
                    var item = new ExceptionsTreeViewItem { Title = path };
                    _treeViewItemAppFilterExclude.Items.Add(item);
                }
            }

            // The check-box event handlers pass false here. Setting IsChecked from inside their
            // own rebind would reach those same boxes again.
            if (updateComboBoxes)
            {
                // Boxes are only ever ticked here, never cleared. A box that is already checked
                // stays checked even if its list is no longer included.
                if (ViewModel.IsListSystemIncluded())
                {
                    CheckBoxExcludeWindowsUpdate.IsChecked = true;
                }

                if (ViewModel.IsListAntivirusIncluded())
                {
                    CheckBoxExcludeAntivirus.IsChecked = true;
                }

                // Runs after the leaves have been rebuilt, because it flags leaves by matching
                // their titles against the predefined lists.
                MarkItemsSystem();
            }

            RefreshExceptionsCount();
        }

        /// <summary>
        /// Writes the user's choice back as a wipe level. For example, with Default 10, System 4
        /// and Antivirus 3, and both lists included, a Common count of 17 misses 14 and 13 and
        /// matches the combined level. A count of 18 falls to UseManual, and the held-back paths
        /// are then restored to FilesExcluded if they are missing.
        /// </summary>
        public void DataBindToSource()
        {
            // The wipe level is worked out by comparing counts only, not contents. Common equal in
            // size to Default plus System gives ExcludeSystem. Common equal in size to Default,
            // System and Antivirus together gives the combined level. Any other size falls through
            // to UseManual.
            int defaultCount = ViewModel.FileListViewModelDefault.Count;
            if (ViewModel.IsListSystemIncluded() && ViewModel.FileListViewModelCommon.Count == defaultCount + ViewModel.FileListViewModelSystem.Count)
            {
                ViewModel.WipeLevel = WipeLevel.ExcludeSystem;
            }
            else if (ViewModel.IsListAntivirusIncluded() && ViewModel.FileListViewModelCommon.Count == defaultCount + ViewModel.FileListViewModelAntivirus.Count)
            {
                ViewModel.WipeLevel = WipeLevel.ExcludeAntivirus;
            }
            else if (ViewModel.IsListSystemIncluded()
                     && ViewModel.IsListAntivirusIncluded()
                     && ViewModel.FileListViewModelCommon.Count == defaultCount + ViewModel.FileListViewModelSystem.Count + ViewModel.FileListViewModelAntivirus.Count)
            {
                ViewModel.WipeLevel = WipeLevel.ExcludeSystemAndAntivirus;
            }
            else
            {
                // The Contains check keeps a held-back path from being added a second time, in
                // case it is still in FilesExcluded.
                foreach (var item in _neccessaryExcludeFileItems)
                {
                    // Move all neccessary items back to excludes
                    if (!ViewModel.FileListViewModelCommon.FilesExcluded.Contains(item.Title))
                        ViewModel.FileListViewModelCommon.FilesExcluded.Add(item.Title);
                }
                // Clear the list of neccessary items
                _neccessaryExcludeFileItems.Clear();
                // The held-back list is emptied before this point, so a second call restores
                // nothing until the next DataBind fills it again.
                ViewModel.WipeLevel = WipeLevel.UseManual;
            }
        }

        #endregion ICustomBindable Members

        /**
         * Initializer
         */

        public TransparentWipingExceptions()
        {
            // The string provider comes from the SimpleIoc container. It must be registered before
            // this control is created, because every label and tree title below is taken from it.
            DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();

            // The named controls exist only after InitializeComponent, so every line that touches
            // a button, check box or the tree has to come after this call.
            InitializeComponent();

            // The six commands are created once and reused. ButtonAdd_Click attaches them to new
            // menu items each time the Add menu is opened.
            _commandIncludeFile = new RelayCommand(CommandIncludeFileMethod, false);
            _commandIncludeFolder = new RelayCommand(CommandIncludeFolderMethod, false);
            _commandIncludePattern = new RelayCommand(CommandIncludePatternMethod, false);

            _commandExcludeFile = new RelayCommand(CommandExcludeFileMethod, false);
            _commandExcludeFolder = new RelayCommand(CommandExcludeFolderMethod, false);
            _commandExcludePattern = new RelayCommand(CommandExcludePatternMethod, false);

            // Add and Remove stay disabled until TreeViewExceptions_SelectedItemChanged enables
            // them for a suitable selection.
            ButtonAdd.IsEnabled = false;
            ButtonRemove.IsEnabled = false;
            ButtonAdd.Content = DisplayString.AddException;
            ButtonRemove.Content = DisplayString.RemoveException;
            CheckBoxExcludeWindowsUpdate.Content = DisplayString.ExcludeWindowsUpdate;
            CheckBoxExcludeAntivirus.Content = DisplayString.ExcludeAntivirusSoftware;
            ButtonTwExceptionsAutoConfig.Content = DisplayString.AutoConfigureFromLogFile;

            // The tree is built in a fixed order: root, then the file branch at index 0 and the
            // app branch at index 1, each holding Include at 0 and Exclude at 1. Every index-based
            // accessor and selection query below depends on this order.
            ExceptionsTreeViewItem _treeViewItemFilters = new ExceptionsTreeViewItem { Title = DisplayString.Filters };

            _treeViewItemFileFilter = new ExceptionsTreeViewItem { Title = DisplayString.FileFilter };
            _treeViewItemFileFilterInclude = new ExceptionsTreeViewItem { Title = DisplayString.Include + ":" };
            _treeViewItemFileFilter.Items.Add(_treeViewItemFileFilterInclude);
            _treeViewItemFileFilterExclude = new ExceptionsTreeViewItem { Title = DisplayString.Exclude + ":" };
            _treeViewItemFileFilter.Items.Add(_treeViewItemFileFilterExclude);
            _treeViewItemFilters.Items.Add(_treeViewItemFileFilter);

            _treeViewItemAppFilter = new ExceptionsTreeViewItem { Title = DisplayString.AppFilter };
            _treeViewItemAppFilterInclude = new ExceptionsTreeViewItem { Title = DisplayString.Include + ":" };
            _treeViewItemAppFilter.Items.Add(_treeViewItemAppFilterInclude);
            _treeViewItemAppFilterExclude = new ExceptionsTreeViewItem { Title = DisplayString.Exclude + ":" };
            _treeViewItemAppFilter.Items.Add(_treeViewItemAppFilterExclude);
            _treeViewItemFilters.Items.Add(_treeViewItemAppFilter);

            // The whole tree hangs from a single top-level item, so TreeViewExceptions.Items[0] is
            // always this Filters node.
            TreeViewExceptions.Items.Add(_treeViewItemFilters);

            // Both exclude lists are empty at this point, so this sets ExceptionsCount to 0.
            RefreshExceptionsCount();
        }
        /**
         * Overridden methods.
         */

        protected override void OnRender(DrawingContext drawingContext)
        {
            // The base render runs first, and then the flag is cleared on the first render pass
            // only.
            base.OnRender(drawingContext);

            if (_isInit)
            {
                _isInit = false;
            }
        }

        /**
         * Selected tree control queries
         */

        private bool ExceptionsFilterLeafSelected
        {
            get
            {
                // True only when the selection is a leaf under one of the four Include or Exclude
                // headers. A header, a branch or the root gives false. It checks the file branch's
                // leaves first, then the app branch's.
                ExceptionsTreeViewItem filtersRoot = (ExceptionsTreeViewItem) TreeViewExceptions.Items[0];
                ExceptionsTreeViewItem filters = filtersRoot.Items[0];
                foreach (ExceptionsTreeViewItem item in filters.Items[0].Items.Concat(filters.Items[1].Items))
                {
                    if (item == TreeViewExceptions.SelectedItem)
                    {
                        return true;
                    }
                }

                filters = filtersRoot.Items[1];
                foreach (ExceptionsTreeViewItem item in filters.Items[0].Items.Concat(filters.Items[1].Items))
                {
                    if (item == TreeViewExceptions.SelectedItem)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// True only for a leaf directly under the file Include header, found through the fixed
        /// index path root, branch 0, header 0.
        /// </summary>
        private bool ExceptionsFilterFileIncludeLeafSelected
        {
            get
            {
                foreach (ExceptionsTreeViewItem item in ((ExceptionsTreeViewItem) TreeViewExceptions.Items[0]).Items[0].Items[0].Items)
                {
                    if (item == TreeViewExceptions.SelectedItem)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Same test as the previous query, but for the file Exclude header at index 1.
        /// </summary>
        private bool ExceptionsFilterFileExcludeLeafSelected
        {
            get
            {
                foreach (ExceptionsTreeViewItem item in ((ExceptionsTreeViewItem) TreeViewExceptions.Items[0]).Items[0].Items[1].Items)
                {
                    if (item == TreeViewExceptions.SelectedItem)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Picks the file branch for the commands. It is true for the file Include or Exclude
        /// header, for any leaf under them, or for the branch node itself, whose title begins with
        /// the file filter text.
        /// </summary>
        private bool ExceptionsFileFilterSelected
        {
            get
            {
                ExceptionsTreeViewItem filters = ((ExceptionsTreeViewItem) TreeViewExceptions.Items[0]).Items[0];
                if (filters.Items[0] == TreeViewExceptions.SelectedItem || filters.Items[1] == TreeViewExceptions.SelectedItem)
                {
                    return true;
                }

                foreach (ExceptionsTreeViewItem item in filters.Items[0].Items.Concat(filters.Items[1].Items))
                {
                    if (item == TreeViewExceptions.SelectedItem)
                    {
                        return true;
                    }
                }

                // This title test is reached only when the selection is not one of the file
                // headers or leaves. A leaf from the app branch ends here too, and is rejected
                // unless its title happens to start with the file filter text.
                string selectedItemTitle = (TreeViewExceptions.SelectedItem as ExceptionsTreeViewItem)?.Title;
                return selectedItemTitle.StartsWith(DisplayString.FileFilter);
            }
        }

        /// <summary>
        /// Mirrors ExceptionsFileFilterSelected for the app branch at index 1. The commands test
        /// file first, so a selection that both queries accept is treated as a file entry.
        /// </summary>
        private bool ExceptionsAppFilterSelected
        {
            get
            {
                ExceptionsTreeViewItem filters = ((ExceptionsTreeViewItem) TreeViewExceptions.Items[0]).Items[1];
                if (filters.Items[0] == TreeViewExceptions.SelectedItem || filters.Items[1] == TreeViewExceptions.SelectedItem)
                {
                    return true;
                }

                foreach (ExceptionsTreeViewItem item in filters.Items[0].Items.Concat(filters.Items[1].Items))
                {
                    if (item == TreeViewExceptions.SelectedItem)
                    {
                        return true;
                    }
                }

                string selectedItemTitle = (TreeViewExceptions.SelectedItem as ExceptionsTreeViewItem)?.Title;
                return selectedItemTitle.StartsWith(DisplayString.AppFilter);
            }
        }

        /**
         * Comfortable tree item accessors
         */

        private ExceptionsTreeViewItem RootItem => (ExceptionsTreeViewItem) TreeViewExceptions.Items[0];

        /// <summary>
        /// These accessors read by position on every call rather than through the stored fields.
        /// They return the same nodes only while the constructor's layout is intact.
        /// </summary>
        private ExceptionsTreeViewItem FileItem => RootItem.Items[0];

        private ExceptionsTreeViewItem AppItem => RootItem.Items[1];

        private ExceptionsTreeViewItem FileIncludeItem => FileItem.Items[0];

        private ExceptionsTreeViewItem FileExcludeItem => FileItem.Items[1];

        private ExceptionsTreeViewItem AppIncludeItem => AppItem.Items[0];

        private ExceptionsTreeViewItem AppExcludeItem => AppItem.Items[1];

        /**
         * Command methods
         */

        private void CommandIncludeFileMethod()
        {
            // The dialog starts on the Desktop and allows one file. When an app-branch item is
            // selected, it is limited to .exe files.
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                AddExtension = true,
                Multiselect = false
            };
            if (ExceptionsAppFilterSelected)
            {
                openFileDialog.DefaultExt = ".exe";
                openFileDialog.Filter = DisplayString.Applications + " (.exe)|*.exe";
            }

            // A cancelled or closed dialog returns false or null, and then nothing is added and
            // the edited flag is left alone.
            bool? result = openFileDialog.ShowDialog();

            if (result == true)
            {
                // The path is added both to the tree leaf list and to the matching view model
                // list, so the two stay the same size. The same pairing holds in every add command
                // below.
                if (ExceptionsFileFilterSelected)
                {
                    _treeViewItemFileFilterInclude.Items.Add(new ExceptionsTreeViewItem { Title = openFileDialog.FileName });
                    ViewModel.FileListViewModelCommon.FilesIncluded.Add(openFileDialog.FileName);
                }
                else if (ExceptionsAppFilterSelected)
                {
                    _treeViewItemAppFilterInclude.Items.Add(new ExceptionsTreeViewItem { Title = openFileDialog.FileName });
                    ViewModel.FileListViewModelCommon.AppsIncluded.Add(openFileDialog.FileName);
                }
                StartEditing();
            }
        }

        /// <summary>
        /// These fields point at the tree nodes built in the constructor, so DataBind and the
        /// commands can change the leaf lists without walking the tree by index.
        /// </summary>
        private ExceptionsTreeViewItem _treeViewItemFileFilter;
        private ExceptionsTreeViewItem _treeViewItemFileFilterInclude;
        private ExceptionsTreeViewItem _treeViewItemFileFilterExclude;
        private ExceptionsTreeViewItem _treeViewItemAppFilter;
        private ExceptionsTreeViewItem _treeViewItemAppFilterInclude;
        private ExceptionsTreeViewItem _treeViewItemAppFilterExclude;

        private ICommand _commandIncludeFile;
        private ICommand _commandIncludeFolder;
        private ICommand _commandIncludePattern;
        private ICommand _commandExcludeFile;
        private ICommand _commandExcludeFolder;
        private ICommand _commandExcludePattern;

        public int _exceptionsCount = 0;

        private bool _isInit = true;

        /// <summary>
        /// Force to recalculate exceptions from _treeViewItemFileFilterExclude and _treeViewItemAppFilterExclude
        /// </summary>
        public void RefreshExceptionsCount()
        {
            // Counts only the two Exclude headers' direct children. For example, 3 file excludes
            // and 2 app excludes give 5, while held-back paths and include entries add nothing.
            ExceptionsCount = _treeViewItemFileFilterExclude.Items.Count + _treeViewItemAppFilterExclude.Items.Count;
        }

        private void CommandIncludeFolderMethod()
        {
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();

            // The leading newline is part of the text shown in the folder dialog's description
            // area.
            folderBrowserDialog.Description = "\n" + DisplayString.SelectFolder + ":";
            folderBrowserDialog.RootFolder = Environment.SpecialFolder.Desktop;
            // User can navigate to other folders from the root but cannot change root directory.
            // To remove the "Make New Folder" button:
            folderBrowserDialog.ShowNewFolderButton = false;

            // Only an OK result adds the chosen folder. Cancel leaves the tree, the view model and
            // the edited flag unchanged.
            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (ExceptionsFileFilterSelected)
                {
                    _treeViewItemFileFilterInclude.Items.Add(new ExceptionsTreeViewItem { Title = folderBrowserDialog.SelectedPath });
                    ViewModel.FileListViewModelCommon.FilesIncluded.Add(folderBrowserDialog.SelectedPath);
                }
                else if (ExceptionsAppFilterSelected)
                {
                    _treeViewItemAppFilterInclude.Items.Add(new ExceptionsTreeViewItem { Title = folderBrowserDialog.SelectedPath });
                    ViewModel.FileListViewModelCommon.AppsIncluded.Add(folderBrowserDialog.SelectedPath);
                }
                StartEditing();
                RefreshExceptionsCount();
            }
        }

        private void CommandIncludePatternMethod()
        {
            // The input box opens with an empty answer and a capitalised pattern label as its
            // prompt.
            InputBox inputBox = new InputBox(((EntityNames) DisplayString.EntityNames).Pattern.CapitalizeStart() + ":", "")
            {
                Title = DisplayString.EnterPattern,
            };
            bool? result = inputBox.ShowDialog();

            if (result == true)
            {
                // An answer that is empty or only whitespace is refused with an error message. Any
                // other answer is stored as typed, including leading or trailing spaces.
                if (inputBox.Answer.Trim().Length <= 0)
                {
                    MessageBox.Show(DisplayString.ErrorPatternBlank, MessageBoxImage.Error);
                    return;
                }

                // The target list is chosen from the current tree selection, which is the one that
                // opened the Add menu. File is tested before app.
                if (ExceptionsFileFilterSelected)
                {
                    _treeViewItemFileFilterInclude.Items.Add(new ExceptionsTreeViewItem { Title = inputBox.Answer });
                    ViewModel.FileListViewModelCommon.FilesIncluded.Add(inputBox.Answer);
                }
                else if (ExceptionsAppFilterSelected)
                {
                    _treeViewItemAppFilterInclude.Items.Add(new ExceptionsTreeViewItem { Title = inputBox.Answer });
                    ViewModel.FileListViewModelCommon.AppsIncluded.Add(inputBox.Answer);
                }

                StartEditing();
                RefreshExceptionsCount();
            }
        }
        private void CommandExcludeFileMethod()
        {
            // This dialog is set up like the include one, but AddExtension is false. For
            // app-branch selections it is still limited to .exe files.
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                AddExtension = false,
                Multiselect = false
            };
            if (ExceptionsAppFilterSelected)
            {
                openFileDialog.DefaultExt = ".exe";
                openFileDialog.Filter = DisplayString.Applications + " (.exe)|*.exe";
            }
            bool? result = openFileDialog.ShowDialog();

            if (result == true)
            {
                if (ExceptionsFileFilterSelected)
                {
                    _treeViewItemFileFilterExclude.Items.Add(new ExceptionsTreeViewItem { Title = openFileDialog.FileName });
                    ViewModel.FileListViewModelCommon.FilesExcluded.Add(openFileDialog.FileName);
                }
                else if (ExceptionsAppFilterSelected)
                {
                    _treeViewItemAppFilterExclude.Items.Add(new ExceptionsTreeViewItem { Title = openFileDialog.FileName });
                    ViewModel.FileListViewModelCommon.AppsExcluded.Add(openFileDialog.FileName);
                }
                StartEditing();
                RefreshExceptionsCount();
            }
        }

        /// <summary>
        /// Works like CommandIncludeFolderMethod, but writes to the Exclude lists.
        /// </summary>
        private void CommandExcludeFolderMethod()
        {
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();

            folderBrowserDialog.Description = "\n" + DisplayString.SelectFolder + ":";
            folderBrowserDialog.RootFolder = Environment.SpecialFolder.Desktop;
            // User can navigate to other folders from the root but cannot change root directory.
            // To remove the "Make New Folder" button:
            folderBrowserDialog.ShowNewFolderButton = false;

            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (ExceptionsFileFilterSelected)
                {
                    _treeViewItemFileFilterExclude.Items.Add(new ExceptionsTreeViewItem { Title = folderBrowserDialog.SelectedPath });
                    ViewModel.FileListViewModelCommon.FilesExcluded.Add(folderBrowserDialog.SelectedPath);
                }
                else if (ExceptionsAppFilterSelected)
                {
                    _treeViewItemAppFilterExclude.Items.Add(new ExceptionsTreeViewItem { Title = folderBrowserDialog.SelectedPath });
                    ViewModel.FileListViewModelCommon.AppsExcluded.Add(folderBrowserDialog.SelectedPath);
                }

                // Of the six add commands, only this one sets the wipe level directly. The others
                // leave it for DataBindToSource.
                ViewModel.WipeLevel = WipeLevel.UseManual;
                StartEditing();
                RefreshExceptionsCount();
            }
        }

        private void CommandExcludePatternMethod()
        {
            // Works like CommandIncludePatternMethod, but the pattern goes to the file or app
            // Exclude list.
            InputBox inputBox = new InputBox(((EntityNames) DisplayString.EntityNames).Pattern.CapitalizeStart() + ":", "")
            {
                Title = DisplayString.EnterPattern,
            };
            bool? result = inputBox.ShowDialog();

            if (result == true)
            {
                // Blank patterns are refused here too, before any list is touched.
                if (inputBox.Answer.Trim().Length <= 0)
                {
                    MessageBox.Show(DisplayString.ErrorPatternBlank, MessageBoxImage.Error);
                    return;
                }

                if (ExceptionsFileFilterSelected)
                {
                    _treeViewItemFileFilterExclude.Items.Add(new ExceptionsTreeViewItem { Title = inputBox.Answer });
                    ViewModel.FileListViewModelCommon.FilesExcluded.Add(inputBox.Answer);
                }
                else if (ExceptionsAppFilterSelected)
                {
                    _treeViewItemAppFilterExclude.Items.Add(new ExceptionsTreeViewItem { Title = inputBox.Answer });
                    ViewModel.FileListViewModelCommon.AppsExcluded.Add(inputBox.Answer);
                }

                StartEditing();
                RefreshExceptionsCount();
            }
        }

        /**
         * Utility methods
         */

        public void ClearData()
        {
            // Clearing the two branch nodes detaches their Include and Exclude headers. The leaf
            // lists held by the fields are then emptied as well. The view model's lists are not
            // changed.
            _treeViewItemFileFilter.Items.Clear();
            _treeViewItemAppFilter.Items.Clear();
            _treeViewItemFileFilterInclude.Items.Clear();
            _treeViewItemAppFilterInclude.Items.Clear();
            _treeViewItemFileFilterExclude.Items.Clear();
            _treeViewItemAppFilterExclude.Items.Clear();
        }

        private void StartEditing()
        {
            // Marks the view model as changed by the user. Every add, edit and remove path calls
            // this after changing a list.
            ViewModel.ExceptionsEdited = true;
        }

        private void StopEditing()
        {
            // The check-box handlers call this first, so the predefined-list change they make is
            // applied with the edited flag cleared.
            ViewModel.ExceptionsEdited = false;
        }

        private void EditSelectedTreeItem()
        {
            // The new title is written to the tree item and to the matching view model list.
            ExceptionsTreeViewItem selectedItem = (ExceptionsTreeViewItem) TreeViewExceptions.SelectedItem;
            InputBox inputBox = new InputBox(((EntityNames) DisplayString.EntityNames).Pattern.CapitalizeStart() + ":", "")
            {
                Title = DisplayString.EditPattern,
                Answer = selectedItem.Title
            };
            bool? result = inputBox.ShowDialog();

            if (result == true)
            {
                string oldTitle = selectedItem.Title;
                selectedItem.Title = inputBox.Answer;
                FileListViewModel fileList = ViewModel.FileListViewModelCommon;
                // Finds which leaf list holds the item and uses the matching view model list. An
                // item that is in none of them only has its title changed.
                IList<string> list = _treeViewItemFileFilterInclude.Items.Contains(selectedItem) ? fileList.FilesIncluded
                    : _treeViewItemFileFilterExclude.Items.Contains(selectedItem) ? fileList.FilesExcluded
                    : _treeViewItemAppFilterInclude.Items.Contains(selectedItem) ? fileList.AppsIncluded
                    : _treeViewItemAppFilterExclude.Items.Contains(selectedItem) ? fileList.AppsExcluded
                    : null;
                if (list != null)
                {
                    // The edited value is appended, not put back in place. For example, a view
                    // model list [a, b, c] with b edited to x becomes [a, c, x], while the tree
                    // leaf keeps its position.
                    list.Remove(oldTitle);
                    list.Add(inputBox.Answer);
                }
                // The title change alone does not repaint the tree, so the item views are
                // refreshed here.
                TreeViewExceptions.Items.Refresh();
                StartEditing();
            }
        }

        private void RemoveSelectedTreeItem()
        {
            ExceptionsTreeViewItem selectedItem = (ExceptionsTreeViewItem) TreeViewExceptions.SelectedItem;

            // Entries flagged by MarkItemsSystem cannot be removed, whether from the button or the
            // Delete key.
            if (selectedItem.IsSystem)
            {
                return;
            }

            // Headers, branches and the root are never removed. Only leaves go past this check.
            if (ExceptionsFilterLeafSelected)
            {
                // Each list is tried in turn until a tree removal succeeds. Every step reached
                // also removes the title from its own view model list. For example, an app exclude
                // leaf runs Remove on FilesIncluded, FilesExcluded, AppsIncluded and then
                // AppsExcluded.
                bool removed = _treeViewItemFileFilterInclude.Items.Remove(selectedItem);
                ViewModel.FileListViewModelCommon.FilesIncluded.Remove(selectedItem.Title);
                
                if (!removed)
                {
                    removed = _treeViewItemFileFilterExclude.Items.Remove(selectedItem);
                    ViewModel.FileListViewModelCommon.FilesExcluded.Remove(selectedItem.Title);
                }

                if (!removed)
                {
                    removed = _treeViewItemAppFilterInclude.Items.Remove(selectedItem);
                    ViewModel.FileListViewModelCommon.AppsIncluded.Remove(selectedItem.Title);
                }

                if (!removed)
                {
                    _treeViewItemAppFilterExclude.Items.Remove(selectedItem);
                    ViewModel.FileListViewModelCommon.AppsExcluded.Remove(selectedItem.Title);
                }

                StartEditing();
                RefreshExceptionsCount();
            }
        }

        public void Initialize()
        {
        }

        /**
         * UI interaction handlers
         */

        private void ButtonAdd_Click(object sender, RoutedEventArgs e)
        {
            // The menu is rebuilt on every click, so it always matches the current selection.
            ButtonAdd.ContextMenu.Items.Clear();

            ExceptionsTreeViewItem selectedTreeViewItem = TreeViewExceptions.SelectedItem as ExceptionsTreeViewItem;
            // With the root selected, the menu stays empty and is not opened.
            if (TreeViewExceptions?.SelectedItem == RootItem)
                return;

            // A leaf gets the three commands of its own header's side, include or exclude. The
            // command then finds the file or app branch from the same selection.
            if (ExceptionsFilterLeafSelected)
            {
                foreach (ExceptionsTreeViewItem item in FileIncludeItem.Items)
                {
                    if (selectedTreeViewItem == item)
                    {
                        ButtonAdd.ContextMenu.Items.Add(new MenuItem { Header = ((EntityNames) DisplayString.EntityNames).File.CapitalizeStart(), Command = _commandIncludeFile });
                        ButtonAdd.ContextMenu.Items.Add(new MenuItem { Header = ((EntityNames) DisplayString.EntityNames).Folder.CapitalizeStart(), Command = _commandIncludeFolder });
                        ButtonAdd.ContextMenu.Items.Add(new MenuItem { Header = ((EntityNames) DisplayString.EntityNames).Pattern.CapitalizeStart(), Command = _commandIncludePattern });
                        ButtonAdd.ContextMenu.IsOpen = true;
                        return;
                    }
                }

                foreach (ExceptionsTreeViewItem item in FileExcludeItem.Items)
                {
                    if (selectedTreeViewItem == item)
                    {
                        ButtonAdd.ContextMenu.Items.Add(new MenuItem { Header = ((EntityNames) DisplayString.EntityNames).File.CapitalizeStart(), Command = _commandExcludeFile });
                        ButtonAdd.ContextMenu.Items.Add(new MenuItem { Header = ((EntityNames) DisplayString.EntityNames).Folder.CapitalizeStart(), Command = _commandExcludeFolder });
                        ButtonAdd.ContextMenu.Items.Add(new MenuItem { Header = ((EntityNames) DisplayString.EntityNames).Pattern.CapitalizeStart(), Command = _commandExcludePattern });
                        ButtonAdd.ContextMenu.IsOpen = true;
                        return;
                    }
                }

                foreach (ExceptionsTreeViewItem item in AppIncludeItem.Items)
                {
                    if (selectedTreeViewItem == item)
                    {
                        ButtonAdd.ContextMenu.Items.Add(new MenuItem { Header = ((EntityNames) DisplayString.EntityNames).File.CapitalizeStart(), Command = _commandIncludeFile });
                        ButtonAdd.ContextMenu.Items.Add(new MenuItem { Header = ((EntityNames) DisplayString.EntityNames).Folder.CapitalizeStart(), Command = _commandIncludeFolder });
                        ButtonAdd.ContextMenu.Items.Add(new MenuItem { Header = ((EntityNames) DisplayString.EntityNames).Pattern.CapitalizeStart(), Command = _commandIncludePattern });
                        ButtonAdd.ContextMenu.IsOpen = true;
                        return;
                    }
                }

                foreach (ExceptionsTreeViewItem item in AppExcludeItem.Items)
                {
                    if (selectedTreeViewItem == item)
                    {
                        ButtonAdd.ContextMenu.Items.Add(new MenuItem { Header = ((EntityNames) DisplayString.EntityNames).File.CapitalizeStart(), Command = _commandExcludeFile });
                        ButtonAdd.ContextMenu.Items.Add(new MenuItem { Header = ((EntityNames) DisplayString.EntityNames).Folder.CapitalizeStart(), Command = _commandExcludeFolder });
                        ButtonAdd.ContextMenu.Items.Add(new MenuItem { Header = ((EntityNames) DisplayString.EntityNames).Pattern.CapitalizeStart(), Command = _commandExcludePattern });
                        ButtonAdd.ContextMenu.IsOpen = true;
                        return;
                    }
                }
            }
            else
            {
                // A selected Include or Exclude header gets only the commands for its own side.
                if (selectedTreeViewItem == FileIncludeItem || selectedTreeViewItem == AppIncludeItem)
                {
                    ButtonAdd.ContextMenu.Items.Add(new MenuItem { Header = ((EntityNames) DisplayString.EntityNames).File.CapitalizeStart(), Command = _commandIncludeFile });
                    ButtonAdd.ContextMenu.Items.Add(new MenuItem { Header = ((EntityNames) DisplayString.EntityNames).Folder.CapitalizeStart(), Command = _commandIncludeFolder });
                    ButtonAdd.ContextMenu.Items.Add(new MenuItem { Header = ((EntityNames) DisplayString.EntityNames).Pattern.CapitalizeStart(), Command = _commandIncludePattern });
                    ButtonAdd.ContextMenu.IsOpen = true;
                    return;
                }
                
                if (selectedTreeViewItem == FileExcludeItem || selectedTreeViewItem == AppExcludeItem)
                {
                    ButtonAdd.ContextMenu.Items.Add(new MenuItem { Header = ((EntityNames) DisplayString.EntityNames).File.CapitalizeStart(), Command = _commandExcludeFile });
                    ButtonAdd.ContextMenu.Items.Add(new MenuItem { Header = ((EntityNames) DisplayString.EntityNames).Folder.CapitalizeStart(), Command = _commandExcludeFolder });
                    ButtonAdd.ContextMenu.Items.Add(new MenuItem { Header = ((EntityNames) DisplayString.EntityNames).Pattern.CapitalizeStart(), Command = _commandExcludePattern });
                    ButtonAdd.ContextMenu.IsOpen = true;
                    return;
                }

                // This is reached for a branch node or no selection. A branch node is offered all
                // six commands, with full labels because its side is not known.
                if (!ExceptionsFilterLeafSelected)
                {
                    if (ExceptionsFileFilterSelected || ExceptionsAppFilterSelected)
                    {
                        ButtonAdd.ContextMenu.Items.Add(new MenuItem { Header = DisplayString.IncludeFile, Command = _commandIncludeFile });
                        ButtonAdd.ContextMenu.Items.Add(new MenuItem { Header = DisplayString.IncludeFolder, Command = _commandIncludeFolder });
                        ButtonAdd.ContextMenu.Items.Add(new MenuItem { Header = DisplayString.IncludePattern, Command = _commandIncludePattern });
                        ButtonAdd.ContextMenu.Items.Add(new MenuItem { Header = DisplayString.ExcludeFile, Command = _commandExcludeFile });
                        ButtonAdd.ContextMenu.Items.Add(new MenuItem { Header = DisplayString.ExcludeFolder, Command = _commandExcludeFolder });
                        ButtonAdd.ContextMenu.Items.Add(new MenuItem { Header = DisplayString.ExcludePattern, Command = _commandExcludePattern });
                        ButtonAdd.ContextMenu.IsOpen = true;
                    }
                }
            }
        }

        private void ButtonEdit_Click(object sender, RoutedEventArgs e)
        {
            // Editing applies only to leaves. For headers, branches and the root, the button does
            // nothing.
            if (ExceptionsFilterLeafSelected)
            {
                EditSelectedTreeItem();
            }
        }

        private void ButtonRemove_Click(object sender, RoutedEventArgs e)
        {
            // Removing only goes ahead for a leaf. RemoveSelectedTreeItem then also refuses
            // system-flagged leaves.
            if (ExceptionsFilterLeafSelected)
            {
                RemoveSelectedTreeItem();
            }
        }

        private void TreeViewExceptions_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeView tw = sender as TreeView;
            string selected = (tw?.SelectedItem as ExceptionsTreeViewItem)?.Title;
            
            // Selecting the root disables both buttons, matching ButtonAdd_Click's refusal to
            // build a menu for it.
            if (tw?.SelectedItem == tw?.Items[0])
            {
                ButtonAdd.IsEnabled = false;
                ButtonRemove.IsEnabled = false;
                return;
            }

            // Add is enabled for any selection other than the Filters node.
            if (tw?.SelectedItem != null && selected != DisplayString.Filters)
                ButtonAdd.IsEnabled = true;
            else
            {
                ButtonAdd.IsEnabled = false;
            }

            if (tw?.SelectedItem != null)
            {
                // Remove is enabled only for a leaf that is not system-flagged. Branch titles, and
                // header titles that begin with the Include or Exclude text, are excluded.
                if (!(tw?.SelectedItem as ExceptionsTreeViewItem).IsSystem
                    && selected != DisplayString.FileFilter
                    && selected != DisplayString.AppFilter
                    && !selected.StartsWith(DisplayString.Include)
                    && !selected.StartsWith(DisplayString.Exclude))
                {
                    ButtonRemove.IsEnabled = true;
                    return;
                }
            }

            ButtonRemove.IsEnabled = false;
        }

        private void MarkItemsSystem()
        {
            // Both passes only set IsSystem to true, never back to false. A leaf that matches
            // either predefined list is therefore protected.
            MarkUpdateItemsSystem();
            MarkAntivirusItemsSystem();
        }

        private void MarkUpdateItemsSystem()
        {
            // Each leaf list is compared with the same-named list of the system predefined set, by
            // exact title.
            foreach (ExceptionsTreeViewItem item in _treeViewItemFileFilterExclude.Items)
            {
                if (ViewModel.FileListViewModelSystem.FilesExcluded.Contains(item.Title))
                {
                    item.IsSystem = true;
                }
            }

            foreach (ExceptionsTreeViewItem item in _treeViewItemFileFilterInclude.Items)
            {
                if (ViewModel.FileListViewModelSystem.FilesIncluded.Contains(item.Title))
                {
                    item.IsSystem = true;
                }
            }

            foreach (ExceptionsTreeViewItem item in _treeViewItemAppFilterExclude.Items)
            {
                if (ViewModel.FileListViewModelSystem.AppsExcluded.Contains(item.Title))
                {
                    item.IsSystem = true;
                }
            }

            foreach (ExceptionsTreeViewItem item in _treeViewItemAppFilterInclude.Items)
            {
                if (ViewModel.FileListViewModelSystem.AppsIncluded.Contains(item.Title))
                {
                    item.IsSystem = true;
                }
            }
        }

        private void MarkAntivirusItemsSystem()
        {
            // Same matching as MarkUpdateItemsSystem, but against the antivirus predefined set.
            foreach (ExceptionsTreeViewItem item in _treeViewItemFileFilterExclude.Items)
            {
                if (ViewModel.FileListViewModelAntivirus.FilesExcluded.Contains(item.Title))
                {
                    item.IsSystem = true;
                }
            }

            foreach (ExceptionsTreeViewItem item in _treeViewItemFileFilterInclude.Items)
            {
                if (ViewModel.FileListViewModelAntivirus.FilesIncluded.Contains(item.Title))
                {
                    item.IsSystem = true;
                }
            }

            foreach (ExceptionsTreeViewItem item in _treeViewItemAppFilterExclude.Items)
            {
                if (ViewModel.FileListViewModelAntivirus.AppsExcluded.Contains(item.Title))
                {
                    item.IsSystem = true;
                }
            }

            foreach (ExceptionsTreeViewItem item in _treeViewItemAppFilterInclude.Items)
            {
                if (ViewModel.FileListViewModelAntivirus.AppsIncluded.Contains(item.Title))
                {
                    item.IsSystem = true;
                }
            }
        }

        private void CheckBoxExcludeWindowsUpdate_Checked(object sender, RoutedEventArgs e)
        {
            // The order matters. The flag is cleared first, the predefined entries are merged into
            // the view model, and only then is the tree rebuilt, so the new entries appear as
            // leaves.
            StopEditing();
            ViewModel.AppendPredefinedFileListSystem();
            // Passing false keeps the rebind from touching the check boxes or the system marks.
            // The next line does the marking explicitly.
            DataBind(false);
            MarkItemsSystem();
            // Fix to refresh new items.
            TreeViewExceptions.Items.Refresh();
        }

        private void CheckBoxExcludeAntivirus_Checked(object sender, RoutedEventArgs e)
        {
            StopEditing();
            ViewModel.AppendPredefinedFileListAntivirus();
            DataBind(false);
            MarkItemsSystem();
            // Fix to refresh new items.
            TreeViewExceptions.Items.Refresh();
        }

        private const string NecessaryExcludeFolderNamePart1 = "BrowserMetrics";
        private const string NecessaryExcludeFolderNamePart2 = "Chrome";

        /// <summary>
        /// Holds the excluded paths that DataBind kept out of the tree. DataBind refills it, and
        /// DataBindToSource empties it after restoring the paths on its manual branch.
        /// </summary>
        private readonly IList<ExceptionsTreeViewItem> _neccessaryExcludeFileItems = new List<ExceptionsTreeViewItem>();

        private void CheckBoxExcludeWindowsUpdate_Unchecked(object sender, RoutedEventArgs e)
        {
            StopEditing();
            // The system entries are taken out of the view model first, and then the tree is
            // rebuilt without them.
            ViewModel.RemovePredefinedFileListSystem();
            DataBind(false);
            MarkItemsSystem();
            // Fix to refresh new items.
            TreeViewExceptions.Items.Refresh();
        }

        private void CheckBoxExcludeAntivirus_Unchecked(object sender, RoutedEventArgs e)
        {
            StopEditing();
            ViewModel.RemovePredefinedFileListAntivirus();
            // This handler does not call MarkItemsSystem after the rebind, unlike the other three
            // check-box handlers.
            DataBind(false);
            // Fix to refresh deleted items.
            TreeViewExceptions.Items.Refresh();
        }

        private void TreeViewExceptions_KeyDown(object sender, KeyEventArgs e)
        {
            if (TreeViewExceptions.SelectedItem != null)
            {
                // Keyboard actions act only on leaves. Delete removes the selected leaf and Return
                // edits it. Other keys, and non-leaf selections, are ignored.
                if (ExceptionsFilterLeafSelected)
                {
                    if (e.Key == Key.Delete)
                    {
                        RemoveSelectedTreeItem();
                    }
                    else if (e.Key == Key.Return)
                    {
                        EditSelectedTreeItem();
                    }
                }
            }
        }

        private void ButtonTwExceptionsAutoConfig_Click(object sender, RoutedEventArgs e)
        {
            // The task manager executable is resolved next to this assembly, not from the working
            // directory. A failed launch throws, and its message is
            // shown as details.
            string error = null;
            try
            {
                // The process is started with the single argument TWAutoConfig. Any exception from
                // resolving the path or starting the process is caught and its message kept for
                // the error box.
                PathUtils.StartProcessAbsolutePath(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), BCWipeGUI.Utils.TaskManagerExeName), "TWAutoConfig");
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            // The error box is shown only when a message was caught. A successful start shows
            // nothing.
            if (!String.IsNullOrEmpty(error))
            {
                MessageBox.Show(DisplayString.ErrorStartingAutoConfigure, MessageBoxImage.Error, false, String.Empty, null, error);
            }
        }
    }
}
