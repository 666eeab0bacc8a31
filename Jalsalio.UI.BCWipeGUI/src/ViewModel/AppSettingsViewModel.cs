/*
 * Holds the application settings edited in the UI: the log folder, log-age cleanup, default log
 * writing and update checking. It is built either empty, with the first of four log-age entries
 * selected, or from a stored AppSettings, and an explicit conversion turns it back into one.
 * UpdateFrom copies another instance's values onto this one and raises change notifications by
 * hand, because the auto-properties raise none themselves. The log-age entries use indexes 1 to 4
 * for two weeks, one month, three months and six months, and both loading and copying find entries
 * by those indexes.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipeGUI.Model.DAL;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.UserControls.ViewModel.ListEntry;
using Jalsalio.UI.Utils;

namespace Jalsalio.UI.BCWipeGUI.ViewModel
{
    public class AppSettingsViewModel : GalaSoft.MvvmLight.ViewModelBase, IViewModel
    {
        /// <summary>
        /// This is computed on each read, giving &lt;profile&gt;\Documents\BCWipe logs.
        /// </summary>
        public static string DefaultUserLogPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Documents", "BCWipe logs");

        public DisplayString DisplayString { get; set; }
        
        public long ViewModelId { get; set; } = -511L;

        public MainViewModel MainViewModel { get; set; }

        public string LogsLocation { get; set; } = DefaultUserLogPath;
        
        public bool DeleteLogFilesOlderThan { get; set; }
        
        public StringIndexedListEntry SelectedLogFilesMaxAge { get; set; }
        
        public ObservableCollection<StringIndexedListEntry> LogFilesMaxAges { get; set; } = new ObservableCollection<StringIndexedListEntry>();
        
        private bool _writeLogFilesByDefault;

        /// <summary>
        /// Setting this raises no change notification, so UpdateFrom raises it explicitly.
        /// </summary>
        public bool WriteLogFilesByDefault
        {
            get
            {
                return _writeLogFilesByDefault;
            }
            set
            {
                _writeLogFilesByDefault = value;
            }
        }

        public bool CheckForUpdates { get; set; }

        /// <summary>
        /// False when no localization is selected or its Path is the NO_LOCALIZATION marker.
        /// MainViewModel is set only by the AppSettings constructor, so after the parameterless
        /// constructor it must be assigned before this is read.
        /// </summary>
        public bool IsLocalized => MainViewModel.SelectedLocalization != null && MainViewModel.SelectedLocalization.Path != "NO_LOCALIZATION";

        public bool ShowSsdWarning { get; set; } = true;

        public bool IsLocalizationDisplayed { get; set; }

        [PreferredConstructor]
        public AppSettingsViewModel()
        {
            // This is resolved before the entries are built, because their labels come from it.
            DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();
            LogFilesMaxAges.Clear();
            LogFilesMaxAges.Add(new StringIndexedListEntry(1, DisplayString.TwoWeeks));
            LogFilesMaxAges.Add(new StringIndexedListEntry(2, DisplayString.OneMonth));
            LogFilesMaxAges.Add(new StringIndexedListEntry(3, DisplayString.ThreeMonths));
            LogFilesMaxAges.Add(new StringIndexedListEntry(4, DisplayString.SixMonths));
            SelectedLogFilesMaxAge = LogFilesMaxAges[0];
            RaisePropertyChanged("LogFilesMaxAges");
        }

        public AppSettingsViewModel(AppSettings appSettings)
            : this()
        {
            MainViewModel = SimpleIoc.Default.GetInstance<MainViewModel>();
            LogsLocation = appSettings.LogsLocation;
            // A null flag in the stored settings counts as false, and the same rule applies to the
            // two flags at the end.
            DeleteLogFilesOlderThan = appSettings.IsDeleteLogFilesOlderThan != null && (bool)appSettings.IsDeleteLogFilesOlderThan;
            RaisePropertyChanged("LogFilesMaxAges");

            // The stored period is mapped to the entry with the matching index. Any other value
            // leaves no entry selected, replacing the two-week default that the base constructor
            // chose.
            switch (appSettings.DeleteLogFilesOlderThan)
            {
                case AppSettings.SystemActionPeriodity.TwoWeeks:
                    SelectedLogFilesMaxAge = LogFilesMaxAges?.FirstOrDefault(entry => entry.Index == 1);
                    break;
                case AppSettings.SystemActionPeriodity.Month:
                    SelectedLogFilesMaxAge = LogFilesMaxAges?.FirstOrDefault(entry => entry.Index == 2);
                    break;
                case AppSettings.SystemActionPeriodity.ThreeMonths:
                    SelectedLogFilesMaxAge = LogFilesMaxAges?.FirstOrDefault(entry => entry.Index == 3);
                    break;
                case AppSettings.SystemActionPeriodity.SixMonths:
                    SelectedLogFilesMaxAge = LogFilesMaxAges.FirstOrDefault(entry => entry.Index == 4);
                    break;
                default:
                    SelectedLogFilesMaxAge = null;
                    break;
            }

            CheckForUpdates = appSettings.EnableAutoUpdate != null && (bool)appSettings.EnableAutoUpdate;
            WriteLogFilesByDefault = appSettings.WriteLogFilesByDefault != null && (bool)appSettings.WriteLogFilesByDefault;
        }

        /// <summary>
        /// Rebuilds the entries, for example after the display strings change. The old selection is
        /// then matched by Value, not by reference; with no previous selection, the first entry (two
        /// weeks) is chosen.
        /// </summary>
        public void UpdateLogFilesMaxAges()
        {
            // The selection is kept before Clear, because clearing removes the old entry objects
            // from the list.
            var selected = SelectedLogFilesMaxAge;
            LogFilesMaxAges.Clear();
            LogFilesMaxAges.Add(new StringIndexedListEntry(1, DisplayString.TwoWeeks));
            LogFilesMaxAges.Add(new StringIndexedListEntry(2, DisplayString.OneMonth));
            LogFilesMaxAges.Add(new StringIndexedListEntry(3, DisplayString.ThreeMonths));
            LogFilesMaxAges.Add(new StringIndexedListEntry(4, DisplayString.SixMonths));
            RaisePropertyChanged("LogFilesMaxAges");
            if (selected != null)
                SelectedLogFilesMaxAge = LogFilesMaxAges.FirstOrDefault(age => (int)age.Value == (int)selected.Value);
            else
                SelectedLogFilesMaxAge = LogFilesMaxAges[0];
            RaisePropertyChanged("SelectedLogFilesMaxAge");
        }

        /// <summary>
        /// Five settings are copied, and ShowSsdWarning and IsLocalizationDisplayed are not. With
        /// no entry selected, the period becomes the enum's default value rather than one the user
        /// chose.
        /// </summary>
        public static explicit operator AppSettings(AppSettingsViewModel viewModel)
        {
            return new AppSettings
            {
                LogsLocation = viewModel.LogsLocation,
                IsDeleteLogFilesOlderThan = viewModel.DeleteLogFilesOlderThan,
                DeleteLogFilesOlderThan = viewModel.SelectedLogFilesMaxAge == null ? default(AppSettings.SystemActionPeriodity) : (AppSettings.SystemActionPeriodity)viewModel.SelectedLogFilesMaxAge.Value,
                EnableAutoUpdate = viewModel.CheckForUpdates,
                WriteLogFilesByDefault = viewModel.WriteLogFilesByDefault
            };
        }

        /// <summary>
        /// Does nothing unless the argument is an AppSettingsViewModel. A null or empty log
        /// location falls back to DefaultUserLogPath.
        /// </summary>
        public void UpdateFrom(IViewModel viewModel, bool preserveOriginalInfo = false)
        {
            if (viewModel is AppSettingsViewModel asvm)
            {
                WriteLogFilesByDefault = asvm.WriteLogFilesByDefault;
                RaisePropertyChanged("WriteLogFilesByDefault");
                LogsLocation = !string.IsNullOrEmpty(asvm.LogsLocation) ? asvm.LogsLocation : DefaultUserLogPath;
                RaisePropertyChanged("LogsLocation");
                DeleteLogFilesOlderThan = asvm.DeleteLogFilesOlderThan;
                RaisePropertyChanged("DeleteLogFilesOlderThan");
                // The entry is looked up by Index in this instance's own list, so the selection is
                // an item this list contains. If no entry has that index, the selection becomes
                // null.
                SelectedLogFilesMaxAge = asvm.SelectedLogFilesMaxAge == null ? null : LogFilesMaxAges?.FirstOrDefault(entry => entry.Index == asvm.SelectedLogFilesMaxAge.Index);
                RaisePropertyChanged("SelectedLogFilesMaxAge");
                CheckForUpdates = asvm.CheckForUpdates;
                RaisePropertyChanged("CheckForUpdates");
            }
        }

        public void ProcessDalObject(Jalsalio.UI.MVVM.Model.DAL.DalObject tmjo)
        {
        }

        public void RaisePropertiesChanged()
        {
        }

        public ViewBindables ViewBindables { get; set; }

        /// <summary>
        /// Always throws NotSupportedException, as does ApplyRecentValues.
        /// </summary>
        public IViewModel Clone()
        {
            throw new NotSupportedException();
        }

        public void ApplyRecentValues()
        {
            throw new NotSupportedException();
        }
    }
}
