using Jalsalio.UI.UserControls;
using Jalsalio.UI.UserControls.Interfaces;
using Jalsalio.UI.Windows;
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.Utils;
using System.IO;
using Jalsalio.UI.Shared.DllExports;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.BCWipeGUI.ViewModel.Task;
using System.Reflection;
using CommonUtils = Jalsalio.UI.Utils.CommonUtils;

namespace Jalsalio.UI.BCWipeGUI.View.Controls.TaskProperties
{
    /// <summary>
    /// Interaction logic for ControlWipingOptions.xaml
    /// </summary>
    public partial class ControlWipingOptions : UserControl, IValidated, ICustomBindable
    {

        public DisplayString DisplayString { get; set; }
        public Recent Recent { get; private set; }
        public MainViewModel MainViewModel { get; private set; }
        public TaskSetOptionsViewModel ViewModel => DataContext as TaskSetOptionsViewModel;

        private readonly string LogViewerFileName;

        public event MouseButtonEventHandler MouseLeftButtonClick;

        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register(nameof(IsReadOnly), typeof(bool), typeof(ControlWipingOptions), new PropertyMetadata(false));

        public bool IsReadOnly
        {
            // Reading the property also re-applies the read-only state to the child controls.
            get
            {
                var isReadOnly = (bool)GetValue(IsReadOnlyProperty);
                SetReadOnly(isReadOnly);
                return isReadOnly;
            }
            set
            {
                SetReadOnly(value);
                SetValue(IsReadOnlyProperty, value);
            }
        }

        public bool IsNotCreation { get; set; }


        /// <summary>
        /// Gets the viewmodelbase.
        /// </summary>
        /// <value>The viewmodelbase.</value>
        [Obsolete("The member is not intended to be called from the outside of implementing class", false)]
        public ViewModelBase ViewModelBase => DataContext as ViewModelBase;

        /// <summary>
        /// Datas the bind.
        /// </summary>
        [Obsolete("The member is not intended to be called from the outside of implementing class", false)]
        public void DataBind()
        {
            if (ViewModel != null)
            {
                if (ComboBoxWipingScheme != null)
                {
                    // Try to get the value from ViewModel.
                    if (!string.IsNullOrEmpty(ViewModel.SelectedWipingSchemeName))
                    {
                        ComboBoxWipingScheme.SelectedValue = ViewModel.SelectedWipingSchemeName;
                    }

                    // Get the value from Data store.
                    if (string.IsNullOrEmpty(ViewModel.SelectedWipingSchemeName))
                    {
                        if (!string.IsNullOrEmpty(Recent.WipingSchemeName))
                        {
                            ViewModel.SelectedWipingSchemeName = Recent.WipingSchemeName;
                        }
                        else
                        {
                            ComboBoxWipingScheme.SelectedValue = WipingSchemeNameDefault;
                            ViewModel.SelectedWipingSchemeName = WipingSchemeNameDefault;
                        }
                    }
                }

                // If either file slacks or direcotry slacks are checked, then it must be checked/enabled
                // no matter the saved state is. Same as WipeRun
                ViewModel.UseSkippedList =
                    ViewModel.UseSkippedList || (CheckBoxDirectorySlacks.IsChecked == true) || (CheckBoxFileSlacks.IsChecked == true);
                CheckBoxUseSkippedList.IsChecked = ViewModel.UseSkippedList;
                CheckBoxWriteLog.IsChecked = ViewModel.WriteLog;
            }
        }

        /// <summary>
        /// Datas the bind to source.
        /// </summary>
        [Obsolete("The member is not intended to be called from the outside of implementing class", false)]
        public void DataBindToSource()
        {
            if (ViewModel != null && CheckBoxWriteLog != null)
            {
                ViewModel.WriteLog = CheckBoxWriteLog.IsChecked == true;
            }
        }

        /// <summary>
        /// Used whenever neither the view model nor Recent provides a scheme name.
        /// </summary>
        private const string WipingSchemeNameDefault = "One random pass";

        private const int MAX_SCHEME_LENGTH = 150;

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlWipingOptions"/> class.
        /// </summary>
        public ControlWipingOptions()
        {
            MainViewModel = SimpleIoc.Default.GetInstance<MainViewModel>();
            DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();
            Recent = SimpleIoc.Default.GetInstance<Recent>();
            LogViewerFileName = BCWipeGUI.Utils.LogViewerFileName;

            InitializeComponent();

            IsVisibleChanged += ControlWipingOptions_IsVisibleChanged;

            // Starts with an empty handler so the event can be raised without a null check.
            MouseLeftButtonClick = delegate { }; // Initialize to prevent NullReferenceException when no handler is ever assigned

            // handledEventsToo is true, so the click is still reported when a child control has
            // already handled the mouse-up.
            AddHandler(MouseLeftButtonUpEvent, new RoutedEventHandler(WipingOptions_MouseLeftButtonUp), true);
            CheckBoxVerifyTheLastPass.Focus();
        }

        private void ControlWipingOptions_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Checkbox state is written back to the view model when the control is hidden, because
            // WriteLog is only copied on demand.
            if (!(bool)e.NewValue) //not visible
                DataBindToSource();
        }

        /// <summary>
        /// Called when when the element is being rendered.
        /// </summary>
        /// <param name="drawingContext"></param>

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // DataBind runs on every render, so whatever the view model holds is pushed back into
            // the controls each time.
            if (ViewModel != null)
                DataBind();
        }

        private void SetReadOnly(bool readOnly = true)
        {
            ComboBoxWipingScheme.IsReadOnly = readOnly;
            // The scheme editor button is disabled whatever readOnly is.
            ButtonEditScheme.IsEnabled = false;
            
            CheckBoxVerifyTheLastPass.IsReadOnly = readOnly;
            
            CheckBoxMftRecords.IsReadOnly = readOnly;
            ButtonViewDirtyRecords.IsEnabled = !readOnly;

            CheckBoxNTFSTransactionLog.IsReadOnly = readOnly;

            CheckBoxFileSlacks.IsReadOnly = readOnly;
            CheckBoxDirectorySlacks.IsReadOnly = readOnly;
            CheckBoxUseSkippedList.IsReadOnly = readOnly;
            ButtonEditSkippedList.IsEnabled = !readOnly;

            CheckBoxWriteLog.IsReadOnly = readOnly;

            if (readOnly)
                CheckBoxFileSlacks.IsEnabled = true;
        }

        /// <summary>
        /// Checks if data is valid.
        /// </summary>
        /// <returns>
        /// True if valid, otherwise false.
        /// </returns>
        public bool Validate(bool silent = false)
        {
            return true;
        }

        private void ComboBoxWipingScheme_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (ViewModel != null)
                DataBind();
        }

        private bool _isComboUserTriggered = false;
        private void ComboBoxWipingScheme_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only selections started by a mouse press, a key or text input are handled. The flag is
            // cleared straight away, so a later programmatic change, such as DataBind setting
            // SelectedValue, neither checks the license nor updates Recent.
            if (e.AddedItems.Count > 0 && _isComboUserTriggered)
            {
                _isComboUserTriggered = false;

                // For an unmanaged demo license, a non-demo scheme is refused and the previous
                // item is restored. Restoring it raises SelectionChanged again, but the flag is
                // already cleared, so it does not loop.
                if (!MainViewModel.IsJcmManaged &&
                      MainViewModel.LicenseIsDemo &&
                      !TaskSetOptionsViewModel.IsDemoWipingScheme((string)(e.AddedItems[0] as WipingSchemeEntry).Value))
                {
                    (new DemoDialog(DisplayString.ErrorDemoWipingSchemes)).ShowDialog();

                    if (e.RemovedItems.Count > 0)
                        ComboBoxWipingScheme.SelectedItem = e.RemovedItems[0];
                }
                else
                {
                    Recent.WipingSchemeName = ((WipingSchemeEntry)e.AddedItems[0]).DisplayValue;
                    // The scheme binding writes back only here, once the choice has passed the demo check.
                    ComboBoxWipingScheme.GetBindingExpression(System.Windows.Controls.Primitives.Selector.SelectedValueProperty)?.UpdateSource();
                }
            }
        }

        private void ComboBoxWipingScheme_PreviewMouseLeftButtonDown(object sender, EventArgs e)
        {
            _isComboUserTriggered = true;
        }

        /// <summary>
        /// Moving with keypress don't generate the PreviewMouseLeftButtonDown, so we need to preview keypress instead.
        /// </summary>
        private void ComboBoxWipingScheme__KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down || e.Key == Key.Up)
            {
                _isComboUserTriggered = true;
            }
        }

        private void CheckBoxWriteLog_Click(object sender, RoutedEventArgs e)
        {
            var cb = (System.Windows.Controls.CheckBox)sender;
            if (cb.IsChecked == true)
            {
                ViewModel.WriteLog = true;
                ViewModel.AssignLogFile();
                Recent.TaskSetLogFilePath = ViewModel.LogFilePath;

                // Clears the flag set when the combobox also sees this click. Otherwise the next
                // programmatic selection change would be taken as a user choice.
                _isComboUserTriggered = false; // Fixes digression caused by combobox also recieving the click mouse event (unchecking of grayed out options)
            }
            else
            {
                ViewModel.WriteLog = false;
                ViewModel.AssignLogFile();

                // Only when unchecking leaves no log path are the checkbox and the view-log option
                // forced off.
                if (string.IsNullOrEmpty(ViewModel.LogFilePath))
                {
                    cb.IsChecked = false;
                    ViewModel.IsViewLogEnabled = false;
                }
            }

            ViewModel.RaisePropertyChanged(nameof(ViewModel.IsViewLogEnabled));
            ViewModel.RaisePropertyChanged(nameof(ViewModel.WriteLog));
        }

        private void ButtonViewLog_Click(object sender, RoutedEventArgs e)
        {
            string LogViewerFullPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), LogViewerFileName);
            if (!File.Exists(LogViewerFullPath))
            {
                MainWindow.MessageBox.Show(string.Format(DisplayString.WarningFileNotExists, LogViewerFullPath), MessageBoxImage.Error);
                return;
            }

            // The culture saved here is restored in finally, even if starting the viewer throws.
            var currentCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            try
            {
                // Set current culture in orded to execute command in correct culture. Reset current culture to default with null parameter.
                CommonUtils.SetCurrentThreadUICulture(null);
                // Both paths are quoted so the command line survives spaces in them.
                PathUtils.ExecuteCommandLine("\"" + LogViewerFullPath + "\" \"" + ViewModel.LogFilePath + "\"", "");
            }

            catch (Exception ex)
            {
                Logger.Instance.Log(ex);
            }

            finally
            {
                CommonUtils.SetCurrentThreadUICulture(currentCulture);
            }

            e.Handled = true;
        }

        private void ComboBoxWipingScheme_SourceUpdated(object sender, DataTransferEventArgs e)
        {
        }


        public void WipingOptions_MouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            MouseLeftButtonClick(this, null);
        }

        private void ButtonEditScheme_Click(object sender, RoutedEventArgs e)
        {
            bool Dependencies_OK = false;
            try
            {
                // The library is looked up in a "Shared" folder next to the parent of the
                // application's base directory. If that lookup throws (for example no parent
                // directory), a warning is shown instead.
                var dirs = Directory.GetParent(AppContext.BaseDirectory).Parent.GetDirectories("Shared");

                if (dirs.Length >= 1)
                {
                    string dll_path = Path.Combine(dirs[0].FullName, "BCWipe.dll");

                    if (!File.Exists(dll_path))
                    {
                        MainWindow.MessageBox.Show(string.Format(DisplayString.WarningFileNotExists, dll_path), MessageBoxImage.Information);
                    }
                    else
                    {
                        Dependencies_OK = true;
                    }
                }
                else
                {
                    MainWindow.MessageBox.Show(string.Format(DisplayString.WarningFileNotExists, "Shared//BCWipe.dll"), MessageBoxImage.Information);
                }
            }
            catch
            {
                MainWindow.MessageBox.Show(string.Format(DisplayString.ErrorFileNotAccesssible, "Shared//BCWipe.dll"), MessageBoxImage.Warning);
            }
            // The native call is made only after BCWipe.dll has been found on disk; every failure
            // path has already shown its own message.
            if (!Dependencies_OK)
            {
                return;
            }

            var editSchemeReturnValue = Jalsalio.UI.Windows.Utils.InvokeDllFunction("Shared//BCWipe.dll",
                () =>
                {
                    string value = ViewModel.SelectedWipingSchemeName;
                    if (string.IsNullOrEmpty(value))
                        value = WipingSchemeNameDefault;

                    // Pads the scheme name with newlines until it is MAX_SCHEME_LENGTH + 1
                    // characters long, and passes that length along. This gives the native editor
                    // a buffer big enough for a longer scheme name. Example: "One random pass" has
                    // 15 characters, so loop runs for i = 15..150 and appends 136
                    // Environment.NewLine strings; each is "\r\n", so the final length is 15 + 272
                    // = 287.
                    for (int i = value.Length; i <= MAX_SCHEME_LENGTH; i++)
                        value += Environment.NewLine;

                    IntPtr buf = Shared.DllExports.BCWipe.EditSchemeT(new WindowInteropHelper(Window.GetWindow(this)).Handle, value, value.Length);
                    return Marshal.PtrToStringUni(buf);
                },
                DisplayString.ErrorShowingWipingSchemeEditorDialog);
            // A null result means the editor call failed or was cancelled, so the current
            // selection is kept.
            if (!(editSchemeReturnValue == null))
            {
                ViewModel.SelectedWipingSchemeName = (string)editSchemeReturnValue;

                // After the editor closes, there is a fixed half-second wait before the schemes
                // list is requested again.
                System.Threading.Thread.Sleep(500);
                MainViewModel.RequestWipingSchemes(); //Wiping schemes list refresh
            }

        }

        
        private void ButtonViewDirtyRecords_Click(object sender, RoutedEventArgs e)
        {
            Jalsalio.UI.Windows.Utils.InvokeDllFunction("Shared//BCWipe.dll",
                                     () => Shared.DllExports.BCWipe.viweDirtyRecordsDialog(new WindowInteropHelper(Window.GetWindow(this)).Handle, @"C:\", false),
                                     DisplayString.ErrorShowingDirtyRecordsDialog);
        }

        private void ButtonEditSkippedList_Click(object sender, RoutedEventArgs e)
        {
            bool Dependencies_OK = false;
            try
            {
                var dirs = Directory.GetParent(AppContext.BaseDirectory).Parent.GetDirectories("Shared");
                if (dirs.Length >= 1)
                {
                    string dll_path = Path.Combine(dirs[0].FullName, "BCWipe.dll");
                    if (!File.Exists(dll_path))
                    {
                        MainWindow.MessageBox.Show(string.Format(DisplayString.WarningFileNotExists, dll_path), MessageBoxImage.Information);
                    }
                    else
                    {
                        Dependencies_OK = true;
                    }
                }
                else
                {
                    MainWindow.MessageBox.Show(string.Format(DisplayString.WarningFileNotExists, "Shared//BCWipe.dll"), MessageBoxImage.Information);
                }
            }
            catch
            {
                MainWindow.MessageBox.Show(string.Format(DisplayString.ErrorFileNotAccesssible, "Shared//BCWipe.dll"), MessageBoxImage.Warning);
            }
            if (!Dependencies_OK)
            {
                return;
            }

            // The skipped-list editor opens only when the list is in use; otherwise the click does
            // nothing after the dependency check.
            if (ViewModel.UseSkippedList)
            {
                string skippedList = String.Empty;
                foreach (string entry in ViewModel.SkippedList)
                    skippedList += entry + "\n";

                IntPtr bufferAddr = new IntPtr();

                object editSkippedListReturnValue = null;
                try
                {
                    editSkippedListReturnValue = Jalsalio.UI.Windows.Utils.InvokeDllFunction("Shared//BCWipe.dll",
                        () =>
                        {
                            IntPtr buf;

                            // The entries are joined with "\n", and the final separator is trimmed
                            // so the editor gets no empty last line. bufferAddr comes back by ref
                            // and must be passed to FreeBuffer later.
                            buf = Shared.DllExports.BCWipe.EditSkippedListStr(new WindowInteropHelper(Window.GetWindow(this)).Handle,
                                skippedList.TrimEnd('\n'), ref bufferAddr);
                            return Marshal.PtrToStringUni(buf);
                        },
                        DisplayString.ErrorShowingSkippedListEditorDialog);

                }
                finally
                {
                    if (editSkippedListReturnValue is string)
                    {
                        // The native result uses "\n" between entries. Trailing "\n" is trimmed
                        // first, then a single trailing "\r"; any "\r" left inside stays attached
                        // to its entry. An empty result still gives a list with one empty string.
                        IList<string> skippedList_ = ((string)editSkippedListReturnValue)
                          .TrimEnd('\n').TrimEnd('\r').Split('\n');
                        ViewModel.SkippedList = skippedList_;
                        // The buffer is freed only after the returned string has been copied into
                        // SkippedList, because PtrToStringUni reads from memory the library owns.
                        // If the editor call threw or returned nothing, the free call is skipped.
                        object freeBufferReturnValue = Jalsalio.UI.Windows.Utils.InvokeDllFunction("Shared//BCWipe.dll",
                            () =>
                            {
                                return Shared.DllExports.BCWipe.FreeBuffer(bufferAddr);
                            },
                            DisplayString.ErrorShowingSkippedListEditorDialog);
                        if (freeBufferReturnValue is bool)
                        {
                            if (!(bool)freeBufferReturnValue)
                            {
                                Logger.Instance.Log("BCWipe.dll failed to free buffer " + editSkippedListReturnValue);
                            }
                        }
                    }
                }
            }
        }

        // On "Directory Slacks" or "File Slacks" -checkbox check the "userskippedlist"
        // Event handling for the parent Stackpanel does not work
        private void CheckBoxFileSlacks_Checked(object sender, RoutedEventArgs e)
        {
            CheckBoxUseSkippedList.IsChecked = true;
        }

        private void CheckBoxDirectorySlacks_Checked(object sender, RoutedEventArgs e)
        {
            CheckBoxUseSkippedList.IsChecked = true;
        }

        private void CheckBoxSlacks_Unchecked(object sender, RoutedEventArgs e)
        {
            // The skipped list is unchecked only when both slack options are off.
            if (CheckBoxFileSlacks.IsChecked == false && 
                CheckBoxDirectorySlacks.IsChecked == false)
            {
                CheckBoxUseSkippedList.IsChecked = false;
            }
        }
    }
}
