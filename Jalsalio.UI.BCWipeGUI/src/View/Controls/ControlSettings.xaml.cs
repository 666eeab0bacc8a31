/*
 * Runs the settings panel against an AppSettingsViewModel taken from the DataContext, plus a
 * MainViewModel and a Recent instance resolved from SimpleIoc in the constructor. When it becomes
 * visible, it refreshes the localization list and log age choices and selects the current language
 * in the combo box; when it is hidden, it writes the combo's selection back to MainViewModel.
 * Changing the language reapplies string tables to the shared DisplayString under a neutral UI
 * culture, then restores the culture and saves the chosen folder. Buttons pick a log folder, start
 * the updater found next to the assembly, and open the home page or the license link.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.Resources.Strings.Localization;
using Jalsalio.UI.UserControls;
using Jalsalio.UI.UserControls.ViewModel.ListEntry;
using Jalsalio.UI.UserControls.Windows;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows;

#endregion

namespace Jalsalio.UI.BCWipeGUI.View.Controls
{
    /// <summary>
    /// Interaction logic for ControlSettings.xaml
    /// </summary>
    public partial class ControlSettings : UserControl, IValidated
    {
        #region Public properties

        // Instances of necessary classes
        // Property declared as non-readonly to be set by test code
        public Recent Recent { get; set; }

        /// <summary>
        /// Null when the DataContext is not an AppSettingsViewModel; only the DataContextChanged
        /// handler uses the null-conditional operator.
        /// </summary>
        private AppSettingsViewModel ViewModel => DataContext as AppSettingsViewModel;

        public MainViewModel MainViewModel { get; set; }

        [SuppressMessage("ReSharper", "UnusedMember.Global")]
        public string UtilityVersion => BCWipeGUI.Utils.VersionUtility;

        public bool IsJcmManaged => MainViewModel.IsJcmManaged;

        public bool IsJcmManagedAndRegistryKeyExisting => MainViewModel.IsJcmManagedAndRegistryKeyExisting;

        #endregion

        /// <summary>
        /// As a property initializer this is resolved before the constructor body runs, and so
        /// before MainViewModel and Recent.
        /// </summary>
        public DisplayString DisplayString { get; set; } = SimpleIoc.Default.GetInstance<DisplayString>();

        #region Constructors

        /// <summary>
        /// Both instances are resolved before InitializeComponent, so bindings created there can
        /// find them.
        /// </summary>
        public ControlSettings()
        {
            MainViewModel = SimpleIoc.Default.GetInstance<MainViewModel>();
            Recent = SimpleIoc.Default.GetInstance<Recent>();

            InitializeComponent();

            IsVisibleChanged += ControlSettings_IsVisibleChanged;
            DataContextChanged += ControlSettings_DataContextChanged;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns true for every input; the silent flag is not read.
        /// </summary>
        [SuppressMessage("ReSharper", "UnusedParameter.Global")]
        public bool Validate(bool silent = false)
        {
            return true;
        }

        #endregion

        #region Private methods

        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        private void ControlSettings_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                MainViewModel.UpdateLocalizationEntriesList();
                if (MainViewModel.SelectedLocalization != null)
                {
                    // Assigning SelectedValue raises SelectionChanged when it changes the
                    // selection, which reapplies that localization through the handler below.
                    ComboBoxLocalization.SelectedValue = MainViewModel.SelectedLocalization.Value;
                }

                ViewModel.UpdateLogFilesMaxAges();
            }
            else
            {
                // On hiding, the combo's current item is written back as the selected
                // localization.
                MainViewModel.SelectedLocalization = (LocalizationListEntry)ComboBoxLocalization.SelectedItem;
            }
        }

        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        private void ControlSettings_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The new DataContext may not be an AppSettingsViewModel, hence the null-conditional
            // call.
            ViewModel?.RaisePropertyChanged("SelectedLogFilesMaxAge");
        }

        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        private void ButtonBrowseDefaultLocation_Click(object sender, RoutedEventArgs e)
        {
#pragma warning disable S2583, S3776
            // Trick: to display in binded property instead of manual binding each update operation
            ViewModel.RaisePropertyChanged("SelectedLogFilesMaxAge");
#pragma warning restore S2583, S3776

            // The description starts with a line break, and browsing starts at the Desktop.
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog
            {
                Description = "\n" + DisplayString.SelectLogFilesLocation,
                RootFolder = Environment.SpecialFolder.Desktop
            };

            // On cancel, neither the logs location nor the task log path changes.
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                ViewModel.LogsLocation = dialog.SelectedPath;
                ViewModel.RaisePropertyChanged("LogsLocation");
                // The task log file is always named Log.txt inside the chosen folder.
                Recent.TaskSetLogFilePath = Path.Combine(dialog.SelectedPath, "Log.txt");
            }
        }     

        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        private void ButtonUpdateNow_Click(object sender, RoutedEventArgs e)
        {
        }

        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        private void ButtonOpenUpdateUtility_Click(object sender, RoutedEventArgs e)
        {
            // The updater is looked up next to the running assembly, not in the working directory.
            // A failed start throws; its message is the error shown.
            string err = null;
            try
            {
                PathUtils.StartProcessAbsolutePath(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                    BCWipeGUI.Utils.UpdaterFileName), string.Empty);
            }
            catch (Exception ex)
            {
                err = ex.Message;
            }
            // An exception with an empty message leaves err empty, so no dialog appears.
            if (!string.IsNullOrEmpty(err))
            {
                MessageBox.Show(DisplayString.ErrorOpeningUpdateUtility, MessageBoxImage.Hand, false, technicalText: err);
            }
        }

        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        private void ButtonVisitWebPage_Click(object sender, RoutedEventArgs e)
        {
            // The home page string is handed to the shell, which opens it with its default
            // handler.
            Process.Start(DisplayString.NotLocalize_BCWipeHomePage);
        }

        private void CheckBoxCheckForUpdates_Checked(object sender, RoutedEventArgs e)
        {
        }

        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        private void ButtonLink_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is started when no license link is set.
            if (!string.IsNullOrEmpty(ViewModel.MainViewModel.LicenseLink))
            {
                Process.Start(ViewModel.MainViewModel.LicenseLink);
            }
        }

        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        private void ComboBoxLocalization_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection cleared to nothing arrives with no added items and returns here, before
            // any culture change.
            if (e.AddedItems.Count <= 0)
            {
                return;
            }

            // Items in the combo box are expected to be LocalizationListEntry.
            var val = e.AddedItems[0] as LocalizationListEntry;
            var path = val.Path;

            // do localization dictionary change impacts on the current culture
            // save culture to restore it after dictionary change is done
            var currentCulture = Thread.CurrentThread.CurrentUICulture;

            Dictionary localizationDictionary = null;
            try
            {
                // Set as culture-neutral before loading any new localization dictionaries
                Jalsalio.UI.Utils.CommonUtils.SetCurrentThreadUICulture(null);
                // The NO_LOCALIZATION path selects the built-in strings, and no dictionary is
                // loaded.
                if (val.Path == "NO_LOCALIZATION")
                {
                    StringLocalizer.RestoreDefault(DisplayString);
                    StringLocalizer.RestoreDefault((LocalizableString)(object)DisplayString.EntityNames);
                }
                else
                {
                    localizationDictionary = StringLocalizer.LoadLocalizationFile(path);

                    // Each language is applied on top of the defaults rather than on top of the
                    // previously selected language, and the same reset-then-apply pair is repeated
                    // for EntityNames.
                    StringLocalizer.RestoreDefault(DisplayString);
                    StringLocalizer.LocalizeUsingLoadedDictionary(DisplayString, localizationDictionary);
                    HelpUtils.MainAppHelpFileName = DisplayString.HelpFile;

                    StringLocalizer.RestoreDefault((LocalizableString)(object)DisplayString.EntityNames);
                    StringLocalizer.LocalizeUsingLoadedDictionary((LocalizableString)(object)DisplayString.EntityNames, localizationDictionary);
                }
                MainViewModel.SelectedLocalization = val;

                // Fire property changed events
                MainViewModel.RaisePropertyChanged("SelectedLocalization");
                MainViewModel.RaisePropertyChanged("SelectedLocalization.Value");
                MainViewModel.RaisePropertyChanged("DisplayString");
                MainViewModel.RaisePropertyChanged("DisplayString.EntityNames");

                ViewModel.RaisePropertyChanged("IsLocalized");
                // The saved value is the folder of the file, or an empty string when no
                // localization is chosen.
                MainViewModel.SaveSelectedLocalizationPath(path == "NO_LOCALIZATION" ? string.Empty : Path.GetDirectoryName(path));
            }
            catch (System.DllNotFoundException ex)
            {
                // In this case the selection is kept and only logged and reported, unlike the two
                // cases below, which revert it.
                Logger.Instance.Log(ex);
                System.Windows.MessageBox.Show("Error applying current selected localization. " + ex.Message, DisplayString.NotLocalize_BCWipe, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (System.IO.FileNotFoundException)
            {
                System.Windows.MessageBox.Show("Error applying current selected localization.\n\nThe software is not properly installed.", DisplayString.NotLocalize_BCWipe, MessageBoxButton.OK, MessageBoxImage.Warning);
                // Reassigning SelectedItem raises SelectionChanged again, so the previous entry is
                // applied through this same handler; assigning null arrives with no added items
                // and returns at the top.
                if (e.RemovedItems.Count > 0)
                {
                    ComboBoxLocalization.SelectedItem = e.RemovedItems[0];
                }
                else
                {
                    ComboBoxLocalization.SelectedItem = null;
                }
            }
            catch (MissingMemberException ex)
            {
                MessageBox.Show("Localization error. The software is not properly installed. Make sure you use the most recent software version provided.", MessageBoxImage.Warning, false, technicalText: ex.Message);
                if (e.RemovedItems.Count > 0)
                {
                    ComboBoxLocalization.SelectedItem = e.RemovedItems[0];
                }
                else
                {
                    ComboBoxLocalization.SelectedItem = null;
                }
            }
            finally
            {
                // The loaded dictionary is released whether applying it succeeded or failed, and
                // the saved culture is restored in every case.
                if (localizationDictionary != null)
                {
                    StringLocalizer.ResetLocalizationDictionary(localizationDictionary);
                }
                // then restore culture
                Jalsalio.UI.Utils.CommonUtils.SetCurrentThreadUICulture(currentCulture);
            }
        }
        #endregion
    }
}
