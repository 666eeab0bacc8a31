/*
 * Provides the file-list editor for a wiping-delete task, backed by the FilesTaskViewModel found
 * in DataContext. Each entry is a folder plus include and exclude patterns. Entries come from a
 * file picker, from an add/edit dialog, or from a text file of paths, and can be removed with a
 * button or the Delete key. After each list change the data grid's DataContext is reset so it
 * redraws, and estimated wiping times are requested for new or edited entries. A toggle switch
 * mirrors the view model's IsTurnedOn flag, and Validate blocks running a turned-on task that has
 * no checked entries.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.BCWipeGUI.ViewModel.Task;
using Jalsalio.UI.MVVM.View;
using Jalsalio.UI.UserControls;
using Jalsalio.UI.Utils;
using CheckBox = System.Windows.Controls.CheckBox;
using Microsoft.Win32;

namespace Jalsalio.UI.BCWipeGUI.View.Controls.TaskProperties
{
    /// <summary> 
    /// Interaction logic for Delete.xaml.
    /// </summary>
    public partial class Delete : UserControl, ICheckableControl, IValidated, IDataContextsRebindable
    {
        public Delete()
        {
            // Resolved from the MVVM Light SimpleIoc default container; it supplies the localized
            // texts used in the message boxes and the import filter.
            DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();
            InitializeComponent();
        }

        public string RebindingPropertyName => "Focusable";

        public bool Rebind { get; set; }

        public DisplayString DisplayString { get; set; }

        public bool IsChecked
        {
            get => ViewModel.IsTurnedOn;
            // Writes are dropped when DataContext is not a FilesTaskViewModel. IsTurnedOn is
            // raised by name so bindings to it re-read the new value.
            set
            {
                if (ViewModel != null)
                {
                    ViewModel.IsTurnedOn = value;
                    ViewModel.RaisePropertyChanged("IsTurnedOn");
                }
            }
        }
        
        /// <summary>
        /// Uses an "as" cast, so this is null whenever DataContext holds any other type.
        /// </summary>
        public FilesTaskViewModel ViewModel => DataContext as FilesTaskViewModel;

        /// <summary>
        /// Stays true until the first OnRender finishes, so the header setup and the initial time
        /// request run once per control instance.
        /// </summary>
        private bool _isInit = true;

        /// <summary>
        /// Syncs the toggle switch with the view model; on the first render also sets column headers and requests estimated times.
        /// </summary>
        /// <param name="drawingContext">drawing context.</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Runs on every render, so the switch is reset to the view model's value each time the
            // control is drawn.
            ToggleSwitchTurnedOn.IsOn = ViewModel.IsTurnedOn;
            if (_isInit)
            {
                // display column header
                ColumnPath.Header = ViewModel.DisplayString.Path;
                ColumnInclude.Header = ViewModel.DisplayString.Include;
                ColumnExclude.Header = ViewModel.DisplayString.Exclude;
                if(ViewModel.FilesEntries != null && ViewModel.FilesEntries.Count > 0)
                {
                    // The entries are copied into a new List and passed in a single request, so
                    // times for every entry already loaded are asked for at once.
                    var filesEntries = new List<FilesEntry>();
                    foreach(FilesEntry filesEntry in ViewModel.FilesEntries)
                    {
                        filesEntries.Add(filesEntry);
                    } 
                    ViewModel.RequestElementsEstimatedTime(filesEntries);
                }
                
                // The expander starts open only when the task is turned on at first render. Later
                // toggles do not change it here.
                ExpanderContent.IsExpanded = ToggleSwitchTurnedOn.IsOn;
                _isInit = false;
            }
        }

        /// <summary>
        /// This method has to be called before running of the task. Checks if everything is prepared.
        /// </summary>
        /// <param name="silent">If true, no dialogs are shown.</param>
        /// <returns>True if the task can run.</returns>
        public bool Validate(bool silent = false)
        {
            // Fails only for a turned-on task whose list is empty or whose entries are all
            // unchecked. For example, two entries that are both unchecked make All(!IsChecked)
            // true, so the method returns false. A turned-off task always passes.
            if(IsChecked && (ViewModel.FilesEntries.Count <= 0 || ViewModel.FilesEntries.All(entry => !entry.IsChecked)))
            {
                if (!silent)
                {
                    MessageBox.Show(String.Format(DisplayString.ErrorCommandNoRecordsSelected1,DisplayString.DeleteWithWiping),
                        DisplayString.NotLocalize_BCWipe, MessageBoxImage.Error);
                }
                return false;
            }
            return true;
        }

        private void ToggleSwitchTurnedOn_Click(object sender, RoutedEventArgs e)
        {
            ToggleControlTurnedOn();
        }

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only flips the switch's state. This handler itself does not write the view model.
            ToggleSwitchTurnedOn.IsOn = !ToggleSwitchTurnedOn.IsOn;
        }

        private void ButtonAddFile_Click(object sender, RoutedEventArgs e)
        {
            OpenAddFileDialog();
        }

        private void ButtonAddFolder_Click(object sender, RoutedEventArgs e)
        {
            ShowWindowAddFilesEntry();
        }

        private void ButtonEdit_Click(object sender, RoutedEventArgs e)
        {
            ShowWindowEditSelectedFilesEntry();
        }

        private void ButtonRemove_Click(object sender, RoutedEventArgs e)
        {
            DeleteSelectedFilesEntry();
        }

        public void RebindDataContexts()
        {
            // Setting the grid's DataContext to null and then back makes its bindings re-evaluate.
            // Entries changed in place, such as an edited Folder or pattern list, then show their
            // new values.
            var dataContext = DataGridFiles.DataContext;
            DataGridFiles.DataContext = null;
            DataGridFiles.DataContext = dataContext;
        }

        private void ToggleControlTurnedOn()
        {
            IsChecked = ToggleSwitchTurnedOn.IsOn;
        }

        private void DeleteSelectedFilesEntry()
        {
            // Does nothing when no row is selected. Otherwise the entry is removed and the
            // selection cleared. Time properties are raised on both the task and its task set so
            // their displays re-read after the removal.
            if (ViewModel.SelectedFilesEntry != null)
            {
                ViewModel.FilesEntries.Remove(ViewModel.SelectedFilesEntry);
                ViewModel.SelectedFilesEntry = null;
                ViewModel.RaisePropertyChanged("IsEstimatedTimeShown");
                ViewModel.RaisePropertyChanged("EstimatedTimeDisplay");
                RebindDataContexts();
                ViewModel.TaskSetViewModel.RaisePropertyChanged("EstimatedTimeDisplay");
            }
        }

        private void OpenAddFileDialog()
        {
            // CheckFileExists is false, so typed names that do not exist are accepted. Each chosen
            // path becomes its own entry, and the grid is rebound once after all are added.
            var dialog = new OpenFileDialog
            {
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                AddExtension = true,
                Multiselect = true,
                CheckFileExists = false
            };
            var result = dialog.ShowDialog();
            if (result.HasValue && result.Value)
            {
                foreach(string fileName in dialog.FileNames) {
                    AddSingleFileEntry(fileName);
                }
                RebindDataContexts();
            }
        }

        private void AddFilesEntryToViewModel(FilesEntry filesEntry)
        {
            // Request estimated time of the dataWipe
            ViewModel.RequestElementsEstimatedTime(new List<FilesEntry>() { filesEntry });

            // Add to viewmodel
            ViewModel.AddFileEntry(filesEntry);
        }

        private bool AddSingleFileEntry(string filePath)
        {
            // Splits the path into a directory and a file name. For example, "C:\Data\a.txt" gives
            // Folder "C:\Data" with include "a.txt".
            var filesEntry = new FilesEntry(Path.GetDirectoryName(filePath)) { IsChecked = true };
            // A path with no directory part, such as a bare "a.txt" (empty) or a root like "C:\"
            // (null), is rejected and nothing is added.
            if (string.IsNullOrEmpty(filesEntry.Folder))
            {
                return false;
            }
            filesEntry.Includes.Add(Path.GetFileName(filePath));
            // Id is taken from ToString only after the include has been added.
            filesEntry.Id = filesEntry.ToString();
            AddFilesEntryToViewModel(filesEntry);
            return true;
        }

        private void ShowWindowAddFilesEntry()
        {
            var window = new WindowEditFiles(null);
            window.ShowDialog();
            if (window.DialogResult.HasValue && window.DialogResult.Value)
            {
                FilesEntry newEntry = null;
                // With either pattern checkbox ticked, window.Folder is treated as a folder.
                // Includes and Excludes are split on ';' and trimmed, so "*.tmp; *.log" becomes
                // "*.tmp" and "*.log". A null text leaves that list empty.
                if (window.CheckBoxInclude.IsChecked == true || window.CheckBoxExclude.IsChecked == true)
                {
                    newEntry = new FilesEntry(window.Folder) {IsChecked = true};
                    newEntry.Folder = window.Folder;
                    string[] includes = window.Includes?.Split(';');
                    if (includes != null)
                    {
                        foreach (string includeEntry in includes)
                        {
                            newEntry.Includes.Add(includeEntry.Trim());
                        }
                    }

                    string[] excludes = window.Excludes?.Split(';');
                    if (excludes != null)
                    {
                        foreach (string excludeEntry in excludes)
                        {
                            newEntry.Excludes.Add(excludeEntry.Trim());
                        }
                    }
                }
                else
                {
                    // single file case - folder in window is equal to file
                    DirectoryInfo containingFolder = null; 
                    try
                    {
                        // An empty or malformed path makes GetParent throw. The warning then shows
                        // the exception message, and no entry is added.
                        containingFolder = Directory.GetParent(window.Folder);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(string.Format(DisplayString.WarningInvalidDwwFolder, window.Folder, ex.Message),
                            MessageBoxImage.Warning);
                        return;
                    }
                    // GetParent returns null for a root such as "C:\\"; the user is warned and
                    // nothing is added.
                    if (containingFolder == null)
                    {
                        MessageBox.Show(string.Format(DisplayString.WarningInvalidDwwFolder, window.Folder, string.Empty),
                            MessageBoxImage.Warning);
                        return;
                    }
                    newEntry = new FilesEntry(containingFolder.FullName) {IsChecked = true};
                    newEntry.Folder = containingFolder.FullName;
                    newEntry.Includes.Add(Path.GetFileName(window.Folder));
                }

                // Both branches reach this point with Folder and the includes set, so Id reflects
                // the finished entry.
                newEntry.Id = newEntry.ToString();
                AddFilesEntryToViewModel(newEntry);
                RebindDataContexts();
            }
        }

        private void ShowWindowEditSelectedFilesEntry()
        {
            if (ViewModel.SelectedFilesEntry != null)
            {
                var window = new WindowEditFiles(ViewModel.SelectedFilesEntry);
                window.ShowDialog();
                if (window.DialogResult.HasValue && window.DialogResult.Value)
                {
                    var item = ViewModel.SelectedFilesEntry;
                    item.Id = item.ToString();
                    item.Folder = window.Folder;
                    string[] includes = window.Includes?.Split(';');
                    // The lists are cleared before being refilled, so patterns deleted in the
                    // dialog disappear. A null text leaves the list empty.
                    item.Includes.Clear();
                    if (includes != null)
                    {
                        foreach (string includeEntry in includes)
                        {
                            item.Includes.Add(includeEntry.Trim());
                        }
                    }

                    string[] excludes = window.Excludes?.Split(';');
                    item.Excludes.Clear();
                    if (excludes != null)
                    {
                        foreach (string excludeEntry in excludes)
                        {
                            item.Excludes.Add(excludeEntry.Trim());
                        }
                    }
                    // The grid is rebound first to show the edited values, and then a new estimate
                    // is requested for this entry alone.
                    RebindDataContexts();
                    // Request estimated time of the dataWipe
                    ViewModel.RequestElementsEstimatedTime(new List<FilesEntry>() { item });
                }
            }
        }

        private void DataGridFiles_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter edits the selected row, Delete removes it and Insert opens the add dialog.
            // Other keys pass through untouched.
            switch (e.Key)
            {
                case Key.Return:
                    ShowWindowEditSelectedFilesEntry();
                    break;
                case Key.Delete:
                    DeleteSelectedFilesEntry();
                    break;
                case Key.Insert:
                    ShowWindowAddFilesEntry();
                    break;
            }
        }

        private void DataGridFiles_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ShowWindowEditSelectedFilesEntry();
        }

        private void DataGridFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Raised so that anything bound to SelectedFilesEntry, such as edit or remove
            // availability, re-reads the grid's current row.
            ViewModel.RaisePropertyChanged("SelectedFilesEntry");
        }

        private void CheckBoxChecked_Checked(object sender, RoutedEventArgs e)
        {
            (((CheckBox) sender).DataContext as FilesEntry).IsChecked = true;
            // The row's checkbox state is copied onto its entry. The time properties are then
            // raised on the task and on its task set so both displays refresh.
            ViewModel.RaisePropertyChanged("EstimatedTime");
            ViewModel.RaisePropertyChanged("EstimatedTimeDisplay");
            ViewModel.RaisePropertyChanged("IsEstimatedTimeShown");
            ViewModel.TaskSetViewModel.RaisePropertyChanged("EstimatedTime");
            ViewModel.TaskSetViewModel.RaisePropertyChanged("EstimatedTimeDisplay");
        }

        private void CheckBoxChecked_Unchecked(object sender, RoutedEventArgs e)
        {
            (((CheckBox) sender).DataContext as FilesEntry).IsChecked = false;
            // Mirrors the Checked handler with IsChecked set to false, so both the task and the
            // task set re-read their time properties.
            ViewModel.RaisePropertyChanged("EstimatedTime");
            ViewModel.RaisePropertyChanged("EstimatedTimeDisplay");
            ViewModel.RaisePropertyChanged("IsEstimatedTimeShown");
            ViewModel.TaskSetViewModel.RaisePropertyChanged("EstimatedTime");
            ViewModel.TaskSetViewModel.RaisePropertyChanged("EstimatedTimeDisplay");
        }

        private void ButtonImport_Click(object sender, RoutedEventArgs e)
        {
            // Only one existing .txt file can be chosen. Each line of it is read as one path.
            var dialog = new OpenFileDialog
            {
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                DefaultExt = "txt",
                Filter = $"{DisplayString.TextFiles} (*.txt)|*.txt",
                AddExtension = true,
                Multiselect = false,
                CheckFileExists = true
            };
            var result = dialog.ShowDialog();

            if (result.HasValue && result.Value)
            {
                // The current UI culture is saved here and restored in finally, so the change made
                // for the read never outlasts the import, even when reading throws.
                CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
                try
                {
                    CommonUtils.SetCurrentThreadUICulture(null);
                    using (var reader = new StreamReader(dialog.FileName))
                    {
                        var content = reader.ReadToEnd();
                        if (!string.IsNullOrEmpty(content))
                        {
                            // Splitting on '\n' and trimming '\r' handles both LF and CRLF files.
                            // Trimming quotes and spaces turns "\"C:\a b\x.txt\"" into C:\a
                            // b\x.txt, and blank lines are skipped.
                            var lines = content.Split('\n');
                            bool atLeastOnePathOk = false;
                            foreach (string line in lines)
                            {
                                var cleanedLine = line.Trim('"', ' ', '\r');
                                if (!string.IsNullOrEmpty(cleanedLine))
                                {
                                    try
                                    {
                                        // The |= keeps track of whether any line produced an
                                        // entry. A line that raises ArgumentException, such as one
                                        // with characters invalid in a path, is logged and skipped
                                        // while the rest continue.
                                        atLeastOnePathOk |= AddSingleFileEntry(cleanedLine);
                                    }
                                    catch (ArgumentException argException)
                                    {
                                        Windows.Logger.Instance.Log(argException);
                                    }
                                }
                            }
                            // When no line gives a usable path, a warning names the file and the
                            // grid is not rebound.
                            if (!atLeastOnePathOk)
                            {
                                MessageBox.Show(string.Format(DisplayString.WarningFileValidFilePaths, dialog.FileName),
                                    MessageBoxImage.Warning);
                            }
                            else
                            {
                                RebindDataContexts();
                            }
                        }
                        else
                        {
                            // An empty file gets the same warning as a file with no usable paths.
                            MessageBox.Show(string.Format(DisplayString.WarningFileValidFilePaths, dialog.FileName),
                                MessageBoxImage.Warning);
                        }
                    }
                }
                catch (IOException exception)
                {
                    // Read failures are logged and reported in an error box. Entries added before
                    // the failure stay in the list.
                    Windows.Logger.Instance.Log(exception);
                    MessageBox.Show(string.Format(DisplayString.ErrorFileRead, dialog.FileName), MessageBoxImage.Error);
                }
                finally
                {
                    CommonUtils.SetCurrentThreadUICulture(culture);
                }
            }
        }
    }
}
