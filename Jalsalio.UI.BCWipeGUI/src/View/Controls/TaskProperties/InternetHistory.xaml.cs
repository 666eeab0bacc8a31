/*
 * Code-behind for a task panel that turns internet-history wiping on or off, lets the user pick
 * history records and adds custom registry keys to wipe. The on/off switch and the view model's
 * IsTurnedOn meet in IsChecked: showing the control copies the view model state into the switch,
 * and a click on the switch writes it back. Checking items in the history tree rebuilds the
 * checked-item views and raises the estimated-time notifications on the task set and history view
 * models. Adding a key opens regedit and then runs three validated input dialogs (key, value,
 * name) before handing the result to the view model.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.BCWipeGUI.Model;
using Jalsalio.UI.UserControls;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using MahApps.Metro.Controls;
using Microsoft.Win32;
using Jalsalio.UI.Utils;
using Jalsalio.UI.BCWipeGUI.ViewModel.Task;
using System.Windows.Threading;
using Jalsalio.UI.UserControls.ViewModel;
using Jalsalio.UI.MVVM.View;

namespace Jalsalio.UI.BCWipeGUI.View.Controls.TaskProperties
{
    /// <summary>
    /// Interaktionslogik für InternetHistory.xaml
    /// </summary>
    public partial class InternetHistory : UserControl, ICheckableControl, IValidated, IDataContextsRebindable
    {
        #region Constants
        /// <summary>
        /// Launched with empty arguments when a key is added, so the user can browse the registry
        /// and copy a key path into the dialog that follows.
        /// </summary>
        private const string RegeditPath = "regedit.exe";

        #endregion
        #region Private members
        /// <summary>
        /// Wheel-scroll base, kept between minus the viewer's current VerticalOffset and 0; the
        /// scroll handler negates it to get the target offset.
        /// </summary>
        private double _verticalScrollOffset = 0;
        #endregion

        #region Properties
        /// <summary>
        /// Fixed property name handed to the rebinding mechanism of IDataContextsRebindable; Rebind
        /// is a plain settable flag.
        /// </summary>
        public string RebindingPropertyName
        {
            get { return "Focusable"; }
        }
        public bool Rebind { get; set; }

        /// <summary>
        /// Source of the localized dialog titles, hints and error texts; set once in the
        /// constructor from the IoC container.
        /// </summary>
        public DisplayString DisplayString { get; set; }

        public void RebindDataContexts()
        { }
        /// <summary>
        /// Null when DataContext is not an ElementsTaskViewModel, and the handlers below
        /// dereference it without a check, so the DataContext must be that type before any of them
        /// run.
        /// </summary>
        ElementsTaskViewModel ViewModel { get { return DataContext as ElementsTaskViewModel; } }

        /// <summary>
        /// Writes through to IsTurnedOn and raises its change notification by hand, so bindings to
        /// IsTurnedOn see switch changes made from this view.
        /// </summary>
        public bool IsChecked
        { 
            set
            {
                ViewModel.IsTurnedOn = value;
                ViewModel.RaisePropertyChanged("IsTurnedOn");
            }
            get
            {
                return ViewModel.IsTurnedOn; 
            }
      }


        #endregion

        /// <summary>
        /// DisplayString is resolved before InitializeComponent, so it already holds a value while
        /// the XAML loads; the auto-property raises no change notification later.
        /// </summary>
        public InternetHistory()
        {
            DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();
            InitializeComponent();

            TreeViewHistoryFiles.ElementIsCheckedChanged += new Jalsalio.UI.UserControls.TreeView.ElementIsCheckedChangedDelegate(TreeViewHistoryFiles_ElementIsCheckedChanged);
            TreeViewHistoryFiles.SubElementIsCheckedChanged += new UserControls.TreeView.SubElementIsCheckedChangedDelegate(TreeViewHistoryFiles_SubElementIsCheckedChanged);
        }

        /// <summary>
        /// A sub-item change can alter any group, so the checked-item view is rebuilt for every
        /// top-level element's sub-elements before the estimated-time properties are re-raised on
        /// both view models.
        /// </summary>
        private void TreeViewHistoryFiles_SubElementIsCheckedChanged(TreeItemIsCheckedChangedEventArgs packetReceived)
        {
            foreach (var element in ViewModel.TaskSetViewModel.InternetHistoryViewModel.Elements)
                element.InitCheckedItemsView(element.SubElements);

            ViewModel.TaskSetViewModel.RaisePropertyChanged("EstimatedTime");
            ViewModel.TaskSetViewModel.RaisePropertyChanged("EstimatedTimeDisplay");

            ViewModel.TaskSetViewModel.InternetHistoryViewModel.RaisePropertyChanged("EstimatedTime");
            ViewModel.TaskSetViewModel.InternetHistoryViewModel.RaisePropertyChanged("EstimatedTimeDisplay");
            ViewModel.TaskSetViewModel.InternetHistoryViewModel.RaisePropertyChanged("IsEstimatedTimeShown");
        }

        /// <summary>
        /// A top-level change only needs the history view model's top-level checked-item view
        /// rebuilt; the same five notifications follow so the time estimates refresh.
        /// </summary>
        private void TreeViewHistoryFiles_ElementIsCheckedChanged(TreeItemIsCheckedChangedEventArgs packetReceived)
        {
            ViewModel.TaskSetViewModel.InternetHistoryViewModel.InitCheckedItemsView(ViewModel.TaskSetViewModel.InternetHistoryViewModel.Elements);
            ViewModel.TaskSetViewModel.RaisePropertyChanged("EstimatedTime");
            ViewModel.TaskSetViewModel.RaisePropertyChanged("EstimatedTimeDisplay");
            ViewModel.TaskSetViewModel.InternetHistoryViewModel.RaisePropertyChanged("EstimatedTime");
            ViewModel.TaskSetViewModel.InternetHistoryViewModel.RaisePropertyChanged("EstimatedTimeDisplay");
            ViewModel.TaskSetViewModel.InternetHistoryViewModel.RaisePropertyChanged("IsEstimatedTimeShown");
        }

        /// <summary>
        /// OnRender runs on every render pass, so the _isInit flag limits this reset to the first
        /// one: scroll to top, clear the wheel base, and open the expander only when the switch is
        /// on.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            if (_isInit == true)
            {
                ScrollViewerTrees.ScrollToTop();
                _verticalScrollOffset = 0;
                ExpanderContent.IsExpanded = ToggleSwitchTurnedOn.IsOn;
                _isInit = false;
            }
        }

        #region Events
        /// <summary>
        /// Runs each time the control becomes visible, so the switch reflects whatever IsTurnedOn
        /// holds at that moment.
        /// </summary>
        private void TheInternetHistory_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((sender as InternetHistory).IsVisible == true)
            {
                DataBind();
            }
        }

        private void TheInternetHistory_TargetUpdated(object sender, DataTransferEventArgs e)
        {
           
        }
        #endregion
        #region ICheckableControl members
        /// <summary>
        /// True until the first render has reset the scroll position and expander state.
        /// </summary>
        private bool _isInit = true;

        /// <summary>
        /// Only direction view model to switch; the reverse is ToggleControlTurnedOn.
        /// </summary>
        private void DataBind()
        {
            ToggleSwitchTurnedOn.IsOn = IsChecked;
        }

 
        /// <summary>
        /// When the task is switched off only the select-all box is cleared; the records keep their
        /// own check states.
        /// </summary>
        private void ToggleControlTurnedOn()
        {
            // The view model takes the switch's state: the switch raises Toggled when code sets it
            // from the view model too.
            IsChecked = ToggleSwitchTurnedOn.IsOn;

            if (this.ViewModel.IsTurnedOn == false)
            {
                this.CheckBoxSelectAll.IsChecked = false;
            }
        }
        private void ToggleSwitchTurnedOn_Click(object sender, RoutedEventArgs e)
        {
            ToggleControlTurnedOn();
        }

        /// <summary>
        /// Clicking the label flips the switch directly; this handler does not write the view model
        /// itself.
        /// </summary>
        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ToggleSwitchTurnedOn.IsOn = !ToggleSwitchTurnedOn.IsOn;
        }

        /// <summary>
        /// Example: base 0, VerticalOffset 0, Delta -120 gives base -120 and target dy 120; the
        /// base is then clamped to -min(120, 0) = 0. The viewer is still asked to scroll to 120. A
        /// positive delta from the top gives a negative dy, which the final Math.Min turns into a
        /// base of 0.
        /// </summary>
        private void ScrollViewerTrees_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {

            _verticalScrollOffset += e.Delta;
            var dy = -1*_verticalScrollOffset;

            _verticalScrollOffset = -1 * Math.Min(dy, ScrollViewerTrees.VerticalOffset);
            _verticalScrollOffset = Math.Min(_verticalScrollOffset, 0);

            ScrollViewerTrees.ScrollToVerticalOffset(dy);
        }

        /// <summary>
        /// The registry search itself is done by the view model.
        /// </summary>
        private void ButtonSearchRegistry_Click(object sender, RoutedEventArgs e)
        {
            
            ViewModel.SearchRegistryHistory();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Topmost keeps the key dialog above other windows, including the regedit window opened
        /// just before. The answer is trimmed, and the nullable result is true only when the dialog
        /// was confirmed.
        /// </summary>
        private bool? ShowDialogKey(out string answer)
        {
            var box = new InputBox(DisplayString.HintAddRegistryKey + ":", "");
            box.Title = DisplayString.AddRegistryKey;
            box.Topmost = true;
            var result = box.ShowDialog();

            answer = box.Answer.Trim();

            return result;
        }

        /// <summary>
        /// Same pattern for the value name. The title text is the add-key title, and this dialog is
        /// not made topmost.
        /// </summary>
        private bool? ShowDialogValue(out string answer)
        {
            var box = new InputBox(DisplayString.HintAddRegistryValue + ":", "");
            box.Title = DisplayString.AddRegistryKey;
            var result = box.ShowDialog();

            answer = box.Answer.Trim();

            return result;
        }

        /// <summary>
        /// Pre-fills the name box with the shortened form of the key path, so the user can accept
        /// it as the display name.
        /// </summary>
        private bool? ShowDialogName(string key, out string answer)
        {
            var box = new InputBox(DisplayString.HintAddRegistryKeyName + ":", "");
            box.Title = DisplayString.AddRegistryKey;
            box.Answer = RegistryUtils.ShortenRegistryKeyDisplayName(key);
            var result = box.ShowDialog();

            answer = box.Answer.Trim();

            return result;
        }
        #endregion

        /// <summary>
        /// Each stage loops until it gets valid input or the user closes its dialog.
        /// HKEY_CURRENT_USER\Software\X passes: its root matches and Software\X is opened read-only
        /// under Registry.CurrentUser. HKEY_CURRENT_USER alone fails the length check (17 &lt;= 18)
        /// before Substring can run. HKEY_LOCAL_MACHINE\Software fails on the root name.
        /// </summary>
        private void ButtonAddKey_Click(object sender, RoutedEventArgs e)
        {
            PathUtils.ExecuteCommandLine(RegeditPath, "");
            string keyPath;
            var result = ShowDialogKey(out keyPath);
            //If the user pressed OK (not the X icon in the window's corner).
            while (result == true)
            {
                //If the user did not write in anything in the key field.
                if (String.Empty == keyPath)
                {
                    MessageBox.Show(String.Format(DisplayString.ErrorEntityEmpty, String.Empty, DisplayString.EntityNames.Key),
                        MessageBoxImage.Error);
                    result = ShowDialogKey(out keyPath);
                }
                else
                    //If the user did not write proper registry key address.
                    if (!keyPath.StartsWith("HKEY_"))
                    {
                        MessageBox.Show(DisplayString.ErrorInvalidString,
                            MessageBoxImage.Error);
                        result = ShowDialogKey(out keyPath);
                    }
                    else
                    {
                        // The root is the text before the first backslash; the whole path is used
                        // when there is none.
                        var rootKeyName = keyPath.Split('\\')[0];
                        //If the registry key is not under the current user, has no subkey path or does not exist.
                        if (rootKeyName.ToUpper() != "HKEY_CURRENT_USER"
                            || keyPath.Length <= rootKeyName.Length + 1
                            || Registry.CurrentUser.OpenSubKey(keyPath.Substring(rootKeyName.Length + 1), false) == null)
                        {
                            MessageBox.Show(DisplayString.ErrorBadOrNotAllowedRegistryKey,
                                MessageBoxImage.Error);
                            result = ShowDialogKey(out keyPath);
                        }
                        else
                        {
                            //The moment the registry key is verifyied to be existing the application waits for value input.
                            string value;
                            // A false result from the value dialog ends the whole add operation.
                            var valueResult = ShowDialogValue(out value);
                            //If the user closes the window of value (x icon in the window's corner).
                            if (valueResult == false)
                                return;
                            while (valueResult == true)
                            {
                                //If the value is not existing in the entered registry key.
                                if (!String.IsNullOrEmpty(value)
                                    && Registry.GetValue(keyPath, value, null) == null)
                                {
                                    MessageBox.Show(DisplayString.ErrorInvalidString,
                                        MessageBoxImage.Error);
                                    valueResult = ShowDialogValue(out value);
                                    //The user pressed Cancel.
                                    if (valueResult == false)
                                        return;
                                }
                                //If the value is existing.
                                else
                                {
                                    //The moment the value name is verifyied to be existing the application waits for name input.
                                    string name;
                                    // A false result from the name dialog also ends the whole
                                    // operation.
                                    var nameResult = ShowDialogName(keyPath, out name);
                                    //If the user closes the window of name (x icon in the window's corner).
                                    if (nameResult == false)
                                        return;
                                    while (nameResult == true)
                                    {
                                        //If the name is not existing.
                                        if (String.Empty == name)
                                        {
                                            MessageBox.Show(String.Format(DisplayString.ErrorEntityEmpty, DisplayString.Name),
                                                MessageBoxImage.Error);
                                            nameResult = ShowDialogName(keyPath, out name);
                                            //The user pressed Cancel.
                                            if (nameResult == false)
                                                return;
                                        }
                                        else
                                        {
                                            //Check if the custom registry key already exists.
                                            var keyFound = false;
                                            // Duplicate names are found by exact, case-sensitive
                                            // comparison with the custom-key elements already in
                                            // the tree.
                                            foreach (TreeViewElementViewModel element in ViewModel.CustomRegKeysTreeViewModel.Elements)
                                            {
                                                if (element.Name == name)
                                                {
                                                    keyFound = true;
                                                    break;
                                                }
                                            }
                                            //The custom registry key name already exists.
                                            if (keyFound)
                                            {
                                                MessageBox.Show(String.Format(DisplayString.ErrorRecordAlreadyExists, DisplayString.EntityNames.Key, name),
                                                    MessageBoxImage.Error);
                                                nameResult = ShowDialogName(keyPath, out name);
                                                //The user pressed Cancel.
                                                if (nameResult == false)
                                                    return;
                                            }
                                            else
                                            //The custom registry key entered is valid.
                                            {
                                                //Add custom registry key to the list of files and folders.
                                                ViewModel.AddCustomRegistryKey(name, RegistryUtils.ShortenRegistryKeyDisplayName(keyPath), value);
                                                //Rebind the data context on the main thread after this thread is done with execution
                                                //so that the treeview could be updated.
                                                //Refresh Internet History element list.
                                                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => RebindDataContexts()));
                                                // Scrolls to the end of the tree, where the newly
                                                // added key appears.
                                                ScrollViewerTrees.ScrollToBottom();
                                                _verticalScrollOffset = -1000;
                                                return;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
            }
        }

        /// <summary>
        /// Validation applies only while the task is on. All() is true on an empty list, so an
        /// enabled task with no records fails as well. With silent set, it returns false without
        /// showing the message.
        /// </summary>
        public bool Validate(bool silent = false)
        {
            if (IsChecked == true)
            {
                if (ViewModel.RecordsTreeViewModel.Elements.All(elementVM => elementVM.IsChecked == false))
                {
                    if (silent == false)
                    {
                        MessageBox.Show(String.Format(DisplayString.ErrorCommandNoRecordsSelected,
                            DisplayString.WipeInternetHistory), DisplayString.NotLocalize_BCWipe,
                            MessageBoxImage.Error);
                    }
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The select-all text and tooltip are refreshed only when there are records to act on.
        /// </summary>
        private void TreeViewHistory_GotFocus(object sender, RoutedEventArgs e)
        {
            if (ViewModel.RecordsTreeViewModel.Elements.Count > 0)
            {
                ViewModel.RaisePropertyChanged("SelectAllText");
                ViewModel.RaisePropertyChanged("SelectAllTooltip");
            }
        }

        /// <summary>
        /// Toggles by whether any record is checked. With one of three checked, all three are
        /// unchecked and the box is cleared; only when none are checked does it check them all.
        /// </summary>
        private void CheckBoxSelectAll_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel.RecordsTreeViewModel.Elements.Any(element => element.IsChecked == true))
            {
                CheckBoxSelectAll.IsChecked = false;
                ViewModel.RecordsTreeViewModel.UncheckAll();
            }
            else
            {
                CheckBoxSelectAll.IsChecked = true;
                ViewModel.RecordsTreeViewModel.CheckAll();
            }

            ViewModel.RaisePropertyChanged("SelectAllText");
            ViewModel.RaisePropertyChanged("SelectAllTooltip");
        }
    }
}
