/*
 * Code-behind for a task-properties panel that switches local-history wiping on or off, lets the
 * user tick history records and custom registry keys, and adds new keys under HKEY_CURRENT_USER
 * through a chain of input dialogs. It works through the ElementsTaskViewModel taken from
 * DataContext, so every member that touches ViewModel needs that context to be set first. Tree
 * check changes are pushed back into the view model, and estimated-time notifications are raised
 * on both the task and its task set. After a key is added or a rebind is signalled, the tree's
 * DataContext is reset, the list is scrolled down, and the registry-search button's busy binding
 * is rebuilt. A private wheel offset field tracks scrolling after those jumps.
 */
using Jalsalio.UI.BCWipeGUI.ViewModel.Task;
using Jalsalio.UI.UserControls.ViewModel;
using Jalsalio.UI.Utils;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.MVVM.View;
using Microsoft.Win32;
using Jalsalio.UI.UserControls;
using Jalsalio.UI.Resources;

namespace Jalsalio.UI.BCWipeGUI.View.Controls.TaskProperties
{
    /// <summary>
    /// Interaction logic for LocalHistory.xaml
    /// </summary>
    public partial class LocalHistory : ICheckableControl, IValidated, IDataContextsRebindable
    {

        public static readonly DependencyProperty RebindProperty =
                           DependencyProperty.Register("Rebind", typeof(bool), typeof(LocalHistory), new FrameworkPropertyMetadata (null));
        /// <summary>
        /// The name of the binding target property that TheLocalHistory_TargetUpdated reacts to by
        /// rebinding the trees.
        /// </summary>
        public string RebindingPropertyName { get { return "Focusable"; } }

        /// <summary>
        /// A plain auto-property, separate from RebindProperty's value; Rebindable_Loaded copies
        /// ViewRebindingProperty into it once, at load.
        /// </summary>
        public bool Rebind { get; set; }
        private void Rebindable_Loaded(object sender, RoutedEventArgs e)
        {
            // A two-way binding ties the dependency property to the view model's
            // ViewRebindingProperty, so changes flow in both directions from load onward.
            SetBinding(RebindProperty, new Binding()
            {
                Source = ViewModel,
                Path = new PropertyPath("ViewRebindingProperty"),
                Mode = BindingMode.TwoWay
            });

            Rebind = ViewModel.ViewRebindingProperty;
        }

        public ViewModel.DisplayString DisplayString { get; set; }

        public void RebindDataContexts() // => ViewModel RaisePropertyChanged("CustomRegKeysTreeViewModel") does not work
        {
            // Setting DataContext to null and then restoring the same object makes the tree
            // re-evaluate all its bindings.
            var context = TreeViewHistoryRegKeys.DataContext;
            TreeViewHistoryRegKeys.DataContext = null;
            TreeViewHistoryRegKeys.DataContext = context;

            if (ViewModel.CustomRegKeysTreeViewModel.Elements.Count > 0)
            {
                // The target offset is ScrollableHeight minus the tree's height plus 28; for
                // example, 400 scrollable and a tree 150 high gives 278.
                ScrollViewerTrees.ScrollToVerticalOffset(ScrollViewerTrees.ScrollableHeight - TreeViewHistoryRegKeys.ActualHeight + 28);
            }

            // The button's busy state is copied once from the view model, then the binding is
            // rebuilt so later changes to IsBusy1 keep reaching the button.
            ButtonSearchRegistry.IsBusy = (ButtonSearchRegistry.DataContext as ElementsTaskViewModel).IsBusy1;
            SetBindings(ButtonSearchRegistry);
        }

        /// <summary>
        /// Null when DataContext is not an ElementsTaskViewModel, and members that read ViewModel
        /// assume it is one.
        /// </summary>
        private ElementsTaskViewModel ViewModel { get { return DataContext as ElementsTaskViewModel; } }

        public bool IsChecked
        {
            get { return ViewModel.IsTurnedOn; }
            set
            {
                ViewModel.IsTurnedOn = value;
                // The notification is raised here explicitly, so bindings to IsTurnedOn refresh
                // even when the value is set through this control.
                ViewModel.RaisePropertyChanged("IsTurnedOn");
            }
        }

        /// <summary>
        /// True until the first OnRender, which does the one-time scroll and expander setup.
        /// </summary>
        bool _isInit = true;

        public LocalHistory()
        {
            // DisplayString is resolved from the IoC container before the XAML is loaded.
            DisplayString = SimpleIoc.Default.GetInstance<ViewModel.DisplayString>();

            InitializeComponent();

            // This runs after InitializeComponent because the named button only exists from that
            // point.
            ButtonSearchRegistry.Text = DisplayString.SearchRegistry;

            TreeViewHistoryFiles.ElementIsCheckedChanged += TreeViewHistoryFiles_ElementIsCheckedChanged;
            TreeViewHistoryFiles.SubElementIsCheckedChanged += TreeViewHistoryFiles_SubElementIsCheckedChanged;
        }


        private void TreeViewHistoryFiles_ElementIsCheckedChanged(TreeItemIsCheckedChangedEventArgs packetReceived)
        {
            // A top-level tick rebuilds the view model's checked-items view from its Elements, and
            // then estimated-time properties are refreshed on both the task set and this task.
            ViewModel.InitCheckedItemsView(ViewModel.Elements);
            ViewModel.TaskSetViewModel.RaisePropertyChanged("EstimatedTime");
            ViewModel.TaskSetViewModel.RaisePropertyChanged("EstimatedTimeDisplay");
            ViewModel.RaisePropertyChanged("EstimatedTime");
            ViewModel.RaisePropertyChanged("EstimatedTimeDisplay");
            ViewModel.RaisePropertyChanged("IsEstimatedTimeShown");
        }

        private void TreeViewHistoryFiles_SubElementIsCheckedChanged(TreeItemIsCheckedChangedEventArgs packetReceived)
        {
            // A sub-item tick changes its parent element, so every element rebuilds its own
            // checked-items view from its SubElements.
            foreach (var viewModel in ViewModel.Elements)
            {
                viewModel.InitCheckedItemsView(viewModel.SubElements);
            }
            ViewModel.TaskSetViewModel.RaisePropertyChanged("EstimatedTime");
            ViewModel.TaskSetViewModel.RaisePropertyChanged("EstimatedTimeDisplay");
            ViewModel.RaisePropertyChanged("EstimatedTime");
            ViewModel.RaisePropertyChanged("EstimatedTimeDisplay");
            ViewModel.RaisePropertyChanged("IsEstimatedTimeShown");
        }

        /// <summary>
        /// 0 means the view is at the top; -1000 is set after jumps to the bottom, and
        /// ScrollViewerTrees_PreviewMouseWheel changes it from there.
        /// </summary>
        double _verticalScrollOffset = 0; // the position when mouse wheel scrolls over the scrollViewer

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // This runs only on the first render: it scrolls to the top, resets the wheel offset
            // and opens or closes the expander to match the switch.
            if (_isInit)
            {
                ScrollViewerTrees.ScrollToTop();
                _verticalScrollOffset = 0;

                ExpanderContent.IsExpanded = ToggleSwitchTurnedOn.IsOn;

                _isInit = false;
            }
        }

        private void TheLocalHistory_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Each time the panel becomes visible, the switch is loaded again from the view
            // model's IsTurnedOn.
            if ((sender as LocalHistory).IsVisible)
            {
                DataBind();
            }
        }

        private void TheLocalHistory_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            if (e.Property.Name == RebindingPropertyName &&
                TreeViewHistoryRegKeys != null)
            {
                // The rebind is queued on the dispatcher, so it runs after this handler returns,
                // while the scroll to the bottom happens at once.
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, ((Action)(() => { RebindDataContexts(); })));

                ScrollViewerTrees.ScrollToBottom();
                _verticalScrollOffset = -1000; // when mouse wheel scrolls, this value will be set to 0
            }
        }

        /// <summary>
        /// Interface changed from current details
        /// </summary>
        private void DataBind()
        {
            // This sets only the switch's display; the view model changes when the user clicks the
            // switch, through ToggleControlTurnedOn.
            ToggleSwitchTurnedOn.IsOn = IsChecked;
        }

        private void ToggleControlTurnedOn()
        {
            // The switch's state goes through IsChecked, so the view model's IsTurnedOn changes
            // and its change notification is raised.
            IsChecked = ToggleSwitchTurnedOn.IsOn;

            // Turning the switch off clears only the select-all checkbox; the tree items keep
            // their check states.
            if(!ViewModel.IsTurnedOn)
            {
                CheckBoxSelectAll.IsChecked = false;
            }
        }

        private void ToggleSwitchTurnedOn_Click(object sender, RoutedEventArgs e)
        {
            ToggleControlTurnedOn();
        }

        private void TextBlock_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // This flips the switch directly and does not call ToggleControlTurnedOn.
            ToggleSwitchTurnedOn.IsOn = !ToggleSwitchTurnedOn.IsOn;
        }

        private void ScrollViewerTrees_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // Wheel delta is accumulated, and its negation (temp) becomes the target offset: from
            // 0, a delta of -120 gives temp 120. The stored value is then clamped by the current
            // VerticalOffset and capped at 0; with VerticalOffset 0 it goes back to 0.
            _verticalScrollOffset += e.Delta;
            double temp = -1 * _verticalScrollOffset;
            _verticalScrollOffset = -1 * Math.Min(temp, ScrollViewerTrees.VerticalOffset);
            _verticalScrollOffset = Math.Min(_verticalScrollOffset, 0);

            ScrollViewerTrees.ScrollToVerticalOffset(temp);
        }

        private bool? ShowDialogKey(out string answer)
        {
            // The key prompt is made topmost so it stays above the regedit window opened just
            // before it; the answer is trimmed and the dialog result returned.
            InputBox inputBox = new InputBox(DisplayString.HintAddRegistryKey + ":", "");
            inputBox.Title = DisplayString.AddRegistryKey;
            inputBox.Topmost = true;

            bool? iRet = inputBox.ShowDialog();
            answer = inputBox.Answer.Trim();
            return iRet;
        }

        private bool? ShowDialogValue(out string answer)
        {
            // Same as ShowDialogKey, but it asks for a value name and is not forced topmost.
            InputBox inputBox = new InputBox(DisplayString.HintAddRegistryValue + ":", "");
            inputBox.Title = DisplayString.AddRegistryKey;

            bool? iRet = inputBox.ShowDialog();
            answer = inputBox.Answer.Trim();
            return iRet;
        }

        private bool? ShowDialogName(string key, out string answer)
        {
            InputBox inputBox = new InputBox(DisplayString.HintAddRegistryKeyName + ":", "");
            inputBox.Title = DisplayString.AddRegistryKey;
            // The name prompt is prefilled with the shortened display form of the key path.
            inputBox.Answer = RegistryUtils.ShortenRegistryKeyDisplayName(key);

            bool? iRet = inputBox.ShowDialog();
            answer = inputBox.Answer.Trim();
            return iRet;
        }

        private const string RegeditPath = "regedit.exe"; // for shortcuts of regedit.exe 

        private void ButtonAddKey_Click(object sender, RoutedEventArgs e)
        {
            // regedit is launched before the first prompt, and validation then loops, showing the
            // key dialog again until the input passes or the dialog stops returning true.
            PathUtils.ExecuteCommandLine(RegeditPath, "");
            string answer;
            bool? iRet = ShowDialogKey(out answer);

            while (iRet == true)
            {
                /* check if registry value is correct */
                if (answer.Length <= 0)
                {
                    MessageBox.Show(String.Format(DisplayString.ErrorEntityEmpty, 
                        "", DisplayString.EntityNames.Key), MessageBoxImage.Error);
                    iRet = ShowDialogKey(out answer);
                    continue;
                }
                if (!answer.StartsWith("HKEY_"))
                {
                    MessageBox.Show(DisplayString.ErrorInvalidString, MessageBoxImage.Error);
                    iRet = ShowDialogKey(out answer);
                    continue;
                }

                // For "HKEY_CURRENT_USER\Software\X", hkey is "HKEY_CURRENT_USER" (17 characters),
                // and "Software\X" must open under Registry.CurrentUser; any other hive, or a bare
                // hive, is rejected.
                string hkey = answer.Split('\\')[0];
                if (hkey.ToUpper() != "HKEY_CURRENT_USER" ||
                    answer.Length <= hkey.Length ||
                    Registry.CurrentUser.OpenSubKey(answer.Substring(hkey.Length + 1), false) == null)
                {
                    MessageBox.Show(DisplayString.ErrorBadOrNotAllowedRegistryKey, MessageBoxImage.Error);
                    iRet = ShowDialogKey(out answer);
                    continue;
                }

                string answerValue;
                bool? iRetValue = ShowDialogValue(out answerValue);
                // Cancelling the value dialog ends the whole add; every later dialog behaves the
                // same way.
                if (iRetValue == false) return;

                while (iRetValue == true)
                {
                    // An empty value name is accepted without a check; a non-empty one must be an
                    // existing value under the key, because Registry.GetValue returns the default
                    // null when it is missing.
                    if (!string.IsNullOrEmpty(answerValue) && Registry.GetValue(answer, answerValue, null) == null)
                    {
                        MessageBox.Show(DisplayString.ErrorInvalidString, MessageBoxImage.Error);
                        iRetValue = ShowDialogValue(out answerValue);
                        if (iRetValue == false) return;
                        continue;
                    }

                    string answerName;
                    bool? iRetName = ShowDialogName(answer, out answerName);
                    if (iRetName == false) return;

                    while (iRetName == true)
                    {
                        if (answerName.Length <= 0)
                        {
                            MessageBox.Show(String.Format(DisplayString.ErrorEntityEmpty,
                                DisplayString.Name), MessageBoxImage.Error);
                            iRetName = ShowDialogName(answer, out answerName);
                            if (iRetName == false) return;
                            continue;
                        }

                        /* check if registry already exists */
                        bool isValueInCustomRegKeys = true;
                        // A name is rejected if any existing custom key element has the same Name,
                        // compared exactly and case-sensitively; the flag turns false on the first
                        // match.
                        foreach (TreeViewElementViewModel customRegKey in ViewModel.CustomRegKeysTreeViewModel.Elements)
                        {
                            if (customRegKey.Name == answerName)
                            {
                                isValueInCustomRegKeys = false;
                                break;
                            }
                        }
                        if (!isValueInCustomRegKeys)
                        {
                            MessageBox.Show(String.Format(DisplayString.ErrorRecordAlreadyExists, 
                                DisplayString.EntityNames.Key, answerName), MessageBoxImage.Error);
                            iRetName = ShowDialogName(answer, out answerName);
                            if (iRetName == false) return;
                            continue;
                        }

                        // The key is stored in its shortened display form, together with the
                        // chosen name and value.
                        ViewModel.AddCustomRegistryKey(answerName, RegistryUtils.ShortenRegistryKeyDisplayName(answer), answerValue);

                        Dispatcher.BeginInvoke(DispatcherPriority.Normal, ((Action)(() => { RebindDataContexts(); })));

                        ScrollViewerTrees.ScrollToVerticalOffset(ScrollViewerTrees.ScrollableHeight - TreeViewHistoryRegKeys.ActualHeight + 28);
                        _verticalScrollOffset = -1000; // when mouse wheel scrolls, this value will be set to 0
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// When wiping is on, this returns false only if every record and every custom key is
        /// explicitly unchecked; null (partly checked) counts as selected. With both lists empty,
        /// All is true, so it also returns false. When wiping is off, it always returns true.
        /// </summary>
        public bool Validate(bool silent = false)
        {
            if (IsChecked)
            {
                if (ViewModel.RecordsTreeViewModel.Elements.All((elementVM) => { return elementVM.IsChecked.HasValue && !elementVM.IsChecked.Value; }))
                {
                    if (ViewModel.CustomRegKeysTreeViewModel.Elements.All((elementVM) => { return elementVM.IsChecked.HasValue && !elementVM.IsChecked.Value; }))
                    {
                        if (!silent)
                        {
                            MessageBox.Show(String.Format(DisplayString.ErrorCommandNoRecordsSelected,
                                DisplayString.WipeLocalHistory), DisplayString.NotLocalize_BCWipe, MessageBoxImage.Error);
                        }
                        return false;
                    }
                }
            }

            return true;
        }

        private void TreeViewHistory_GotFocus(object sender, RoutedEventArgs e)
        {
            if (ViewModel.RecordsTreeViewModel.Elements.Count > 0)
            {
                // The first record is checked for a moment while the select-all text and tooltip
                // notifications are raised, then its earlier state is put back.
                var value = ViewModel.RecordsTreeViewModel.Elements[0].IsChecked;
                ViewModel.RecordsTreeViewModel.Elements[0].IsChecked = true;
                ViewModel.RaisePropertyChanged("SelectAllText");
                ViewModel.RaisePropertyChanged("SelectAllTooltip");
                ViewModel.RecordsTreeViewModel.Elements[0].IsChecked = value;
            }
        }

        private void CheckBoxSelectAll_Click(object sender, RoutedEventArgs e)
        {
            // If any item in either tree is fully checked, both trees are unchecked; otherwise
            // both are checked. Partly checked (null) items do not count here, unlike in Validate.
            if (ViewModel.RecordsTreeViewModel.Elements.Any((element) => { return element.IsChecked.HasValue && element.IsChecked.Value; }) ||
                ViewModel.CustomRegKeysTreeViewModel.Elements.Any((element) => { return element.IsChecked.HasValue && element.IsChecked.Value; }))
            {
                CheckBoxSelectAll.IsChecked = false;
                ViewModel.RecordsTreeViewModel.UncheckAll();
                ViewModel.CustomRegKeysTreeViewModel.UncheckAll();
            }
            else
            {
                CheckBoxSelectAll.IsChecked = true;
                ViewModel.RecordsTreeViewModel.CheckAll();
                ViewModel.CustomRegKeysTreeViewModel.CheckAll();
            }

            ViewModel.RaisePropertyChanged("SelectAllText");
            ViewModel.RaisePropertyChanged("SelectAllTooltip");
        }

        private void ButtonSearchRegistry_Loaded(object sender, RoutedEventArgs e)
        {
            SetBindings(sender as BusiableButton);
        }

        public void SetBindings(BusiableButton searchRegistryButton)
        {
            searchRegistryButton.SetBinding(BusiableButton.IsBusyProperty, new Binding()
            {
                Source = ViewModel, // has to be a property not field
                Path = new PropertyPath("IsBusy1"), // has to be a property not field
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                NotifyOnSourceUpdated = true
            });

            // Raising the notification right after binding makes the button pick up the current
            // IsBusy1 value.
            ViewModel.RaisePropertyChanged("IsBusy1");
        }

        private void ButtonSearchRegistry_Click(object sender, RoutedEventArgs e)
        {
            // The busy flag is set and announced before the search starts, so the button shows its
            // busy state during the call.
            ViewModel.IsBusy1 = true;
            ViewModel.RaisePropertyChanged("IsBusy1");

            ViewModel.SearchRegistryHistory();
        }
    }
}
