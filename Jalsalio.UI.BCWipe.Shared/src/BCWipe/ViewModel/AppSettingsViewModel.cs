/*
 * Holds the application settings page state and moves it between the stored AppSettings record and
 * the UI. The AppSettings constructor copies stored values, with null flags read as false, into
 * bindable properties and into a nested store of per-category notification view models. The
 * explicit cast builds a new AppSettings from the view model, adding SSD mount points taken from
 * the main view model's current drive list. UpdateFrom copies another instance into this one,
 * raising change notifications and merging the SSD drive list by disk number. Both constructors
 * get their services from SimpleIoc.Default, so the localized display strings and the main view
 * model must be registered first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;

using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Notifications;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Utils;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Notifications;
using Jalsalio.UI.BCWipe.Shared.Utils;
using Jalsalio.UI.MVVM.Model.DAL;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.UserControls.ViewModel.ListEntry;
using Jalsalio.UI.Windows.Diagnostics;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel
{
    public class AppSettingsViewModel : Jalsalio.UI.MVVM.ViewModel.ViewModelBase, IViewModel
    {

        /// <summary>
        /// Fixed identifier returned by ViewModelId; its setter rejects any change.
        /// </summary>
        public const long ViewModelIdAppSettings = -511;
        public const long ViewModelIdSsdManager = -1131;

        /// <summary>
        /// Wiping scheme names used as values for the shortcut setting; WipingSchemeNameDefault
        /// starts with the first of them.
        /// </summary>
        public const string WipingSchemeNameOneRandomPath = "One random pass";
        public const string WipingSchemeNameJalsalioSsd = "Jalsalio SSD";
        public const string WipingSchemeNameJalsalioHdd = "Jalsalio HDD";
        public const string WipingSchemeNameDodE = "U.S. DoD 5220.22-M(E)";
        public const string WipingSchemeNameBritishOnePass = "British HMG IS5 (Baseline)";

        /// <summary>
        /// Backing fields for the shortcut wipe settings; the constructors overwrite the scheme
        /// name with WipingSchemeNameDefault or the stored value.
        /// </summary>
        private string _WipingSchemeNameShortcut = WipingSchemeNameOneRandomPath;
        private bool _VerifyLastPassShortcut = false;

        /// <summary>
        /// Static and settable, so a change here affects every instance constructed afterwards, not
        /// ones that already exist.
        /// </summary>
        public static string WipingSchemeNameDefault { get; set; } = WipingSchemeNameOneRandomPath;

        /// <summary>
        /// Recomputed on each access as UserProfile\Documents\BCWipe logs; used as the initial
        /// LogsLocation and as the fallback when UpdateFrom receives an empty location.
        /// </summary>
        public static string DefaultUserLogPath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Documents", "BCWipe logs");

        public ViewBindables ViewBindables { get; set; }

        public long ViewModelId { get => ViewModelIdAppSettings; set => throw new InvalidOperationException("View model ID of this instance is constant"); }


        public DisplayStringBCWipe8 DisplayString { get; set; }

        public BCWipeMainViewModel MainViewModel { get; set; }
        public bool IsReady { get; set; }
        public bool DeleteLogFilesOlderThan { get; set; }
        public StringIndexedListEntry SelectedLogFilesMaxAge { get; set; }
        public bool WriteLogFilesByDefault { get; set; }
        public bool CheckForUpdates { get; set; }
        public ObservableCollection<StringIndexedListEntry> LogFilesMaxAges { get; set; } =
            new ObservableCollection<StringIndexedListEntry>();

        public bool ShowSsdWarning => false;

        /// <summary>
        /// Dereferences MainViewModel, so it needs the AppSettings constructor to have run; a null
        /// localization or one whose Path is the "NO_LOCALIZATION" marker counts as not localized.
        /// </summary>
        public bool IsLocalized => (MainViewModel.CurrentLocalization != null) && (MainViewModel.CurrentLocalization.Path != "NO_LOCALIZATION");

        public string LicenseHeadingDisplay => MainViewModel.LicenseHeadingDisplay;

        public NotificationTypeViewModelsStorage NotificationTypeViewModels { get; } = new NotificationTypeViewModelsStorage();

        /// <summary>
        /// Updates are offered only when the running bundle is BCWipe.
        /// </summary>
        public bool IsUpdatePermitted => BCWipeSoftware.Bundle == BCWipeSoftware.SoftwareBundle.BCWipe;


        /// <summary>
        /// Each access builds a new entry from the current display strings, so these entries cannot
        /// be compared by reference; indices 1 to 6 identify the choices.
        /// </summary>
        public StringIndexedListEntry ListEntryNotifyMe => new StringIndexedListEntry(1, DisplayString.NotifyMe);
        public StringIndexedListEntry ListEntryAutomaticallyWipe => new StringIndexedListEntry(2, DisplayString.AutomaticallyWipe);
        public StringIndexedListEntry ListEntryNotifyMeAndAutomaticallyWipe => new StringIndexedListEntry(3, DisplayString.NotifyMeAndAutomaticallyWipe);
        public StringIndexedListEntry ListEntryWipeFreeSpaceAtLogoffShutdown => new StringIndexedListEntry(4, DisplayString.WipeFreeSpaceAtLogoffShutdown);
        public StringIndexedListEntry ListEntryRevertTheChangedSettings => new StringIndexedListEntry(5, DisplayString.RevertTheChangedSettings);
        public StringIndexedListEntry ListEntryRevertAndNotifyMe => new StringIndexedListEntry(6, DisplayString.RevertAndNotifyMe);

        /// <summary>
        /// Flags for one-time hints, true until ApplyRecentValues copies stored values over them.
        /// </summary>
        public bool ShowRestorePointsWarning { get; set; } = true;
        public bool ShowJalsalioSchemesWarning { get; set; } = true;
        public bool ShowWhatsNew { get; set; } = true;
        public bool ShowToastDisabledWarning { get; set; } = true;

        public string WipingSchemeNameShortcut { get => _WipingSchemeNameShortcut; set => _WipingSchemeNameShortcut = value; }
        public bool VerifyLastPassShortcut { get => _VerifyLastPassShortcut; set => _VerifyLastPassShortcut = value; }
        public bool WipeRestorePoints { get; set; } = true;
        public string LogsLocation { get; set; } = DefaultUserLogPath;

        /// <summary>
        /// SimpleIoc uses this constructor when it resolves the type. It seeds the four log-age
        /// choices with indices 1 to 4 and selects the first (two weeks), so SelectedLogFilesMaxAge
        /// is never null right after construction.
        /// </summary>
        [GalaSoft.MvvmLight.Ioc.PreferredConstructor]
        public AppSettingsViewModel()
        {
            WipingSchemeNameShortcut = WipingSchemeNameDefault;
            DisplayString = SimpleIoc.Default.GetInstance<DisplayStringBCWipe8>();
            LogFilesMaxAges.Clear();
            LogFilesMaxAges.Add(new StringIndexedListEntry(1, DisplayString.TwoWeeks));
            LogFilesMaxAges.Add(new StringIndexedListEntry(2, DisplayString.OneMonth));
            LogFilesMaxAges.Add(new StringIndexedListEntry(3, DisplayString.ThreeMonths));
            LogFilesMaxAges.Add(new StringIndexedListEntry(4, DisplayString.SixMonths));
            SelectedLogFilesMaxAge = LogFilesMaxAges[0];
            RaisePropertyChanged(nameof(LogFilesMaxAges));
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the log-age list exists before the
        /// switch below looks up entries by Index.
        /// </summary>
        public AppSettingsViewModel(AppSettings appSettings) : this()
        {
            MainViewModel = SimpleIoc.Default.GetInstance<BCWipeMainViewModel>();

            // A missing scheme name falls back to the static default rather than staying null.
            if (appSettings.WipingSchemeNameShortcut != null)
                WipingSchemeNameShortcut = appSettings.WipingSchemeNameShortcut;
            else
                WipingSchemeNameShortcut = WipingSchemeNameDefault;
            // Nullable flags collapse to false when unset, so an AppSettings with no value behaves
            // as an explicit "off".
            VerifyLastPassShortcut = appSettings.VerifyLastPassShortcut.HasValue && appSettings.VerifyLastPassShortcut.Value;
            WipeRestorePoints = appSettings.WipeRestorePoints.HasValue && appSettings.WipeRestorePoints.Value;
            LogsLocation = appSettings.LogsLocation;
            DeleteLogFilesOlderThan = appSettings.IsDeleteLogFilesOlderThan.HasValue && appSettings.IsDeleteLogFilesOlderThan.Value;
            // Maps the stored period to the list entry with the same position (TwoWeeks to Index 1
            // through SixMonths to Index 4); any other enum value leaves no selection, which the
            // cast back to AppSettings writes as 0.
            switch (appSettings.DeleteLogFilesOlderThan)
            {
                case AppSettings.ActionPeriodity.TwoWeeks:
                    SelectedLogFilesMaxAge = LogFilesMaxAges?.FirstOrDefault(entry => entry.Index == 1);
                    break;
                case AppSettings.ActionPeriodity.Month:
                    SelectedLogFilesMaxAge = LogFilesMaxAges?.FirstOrDefault(entry => entry.Index == 2);
                    break;
                case AppSettings.ActionPeriodity.ThreeMonths:
                    SelectedLogFilesMaxAge = LogFilesMaxAges?.FirstOrDefault(entry => entry.Index == 3);
                    break;
                case AppSettings.ActionPeriodity.SixMonths:
                    SelectedLogFilesMaxAge = LogFilesMaxAges.FirstOrDefault(entry => entry.Index == 4);
                    break;
                default:
                    SelectedLogFilesMaxAge = null;
                    break;
            }
            CheckForUpdates = appSettings.EnableAutoUpdate.HasValue && appSettings.EnableAutoUpdate.Value;
            WriteLogFilesByDefault = appSettings.WriteLogFilesByDefault.HasValue && appSettings.WriteLogFilesByDefault.Value;

            // Scratch variables reused by every notification block below; each block overwrites
            // them before reading, so nothing carries over between categories.
            bool? checkState = null;
            double? sizeGb = 0.0;
            NotificationSetting notificationSetting = null;

            // For each category, a trigger value is copied only when it has a value, so absent
            // triggers leave the defaults from the category view model in place.
            var junkFilesNotificationType = appSettings.NotificationTypes?.JunkFiles;
            if (junkFilesNotificationType != null)
            {
                notificationSetting = junkFilesNotificationType?.GetTrigger(NotificationTriggerType.SizeExceeds);
                if (notificationSetting != null)
                {
                    checkState = notificationSetting.CheckState;
                    if (checkState.HasValue)
                        NotificationTypeViewModels.JunkFiles.FilesSizeUsed = checkState.Value;
                    sizeGb = notificationSetting.SizeGB;
                    if (sizeGb.HasValue)
                        NotificationTypeViewModels.JunkFiles.FilesSizeGb = sizeGb.Value;
                }
                notificationSetting = junkFilesNotificationType?.GetTrigger(NotificationTriggerType.FreeSpaceSizeLessThan);
                if (notificationSetting != null)
                {
                    checkState = notificationSetting.CheckState;
                    if (checkState.HasValue)
                        NotificationTypeViewModels.JunkFiles.FreeSpaceUsed = checkState.Value;
                    sizeGb = notificationSetting.SizeGB;
                    if (sizeGb.HasValue)
                        NotificationTypeViewModels.JunkFiles.FreeSpaceGb = sizeGb.Value;
                }
                // HighLightOnly is never shown as a choice; it is replaced by NotifyMe here and in
                // the other categories.
                if (junkFilesNotificationType.ActionType != NotificationActionType.HighLightOnly)
                    NotificationTypeViewModels.JunkFiles.ActionSelected = junkFilesNotificationType.ActionType;
                else
                    NotificationTypeViewModels.JunkFiles.ActionSelected = NotificationActionType.NotifyMe;
            }

            var browserNotificationType = appSettings.NotificationTypes?.BrowserHistory;
            if (browserNotificationType != null)
            {
                notificationSetting = browserNotificationType?.GetTrigger(NotificationTriggerType.SizeExceeds);
                if (notificationSetting != null)
                {
                    checkState = notificationSetting.CheckState;
                    if (checkState.HasValue)
                        NotificationTypeViewModels.BrowserHistory.FilesSizeUsed = checkState.Value;
                    sizeGb = notificationSetting.SizeGB;
                    if (sizeGb.HasValue)
                        NotificationTypeViewModels.BrowserHistory.FilesSizeGb = sizeGb.Value;
                }
                // The browser category reads only a check state from this trigger; it has no size.
                notificationSetting = browserNotificationType?.GetTrigger(NotificationTriggerType.StopProcessMonitor);
                if (notificationSetting != null)
                {
                    checkState = notificationSetting.CheckState;
                    if (checkState.HasValue)
                        NotificationTypeViewModels.BrowserHistory.Closed = checkState.Value;
                }
                if (browserNotificationType.ActionType != NotificationActionType.HighLightOnly)
                    NotificationTypeViewModels.BrowserHistory.ActionSelected = browserNotificationType.ActionType;
                else
                    NotificationTypeViewModels.BrowserHistory.ActionSelected = NotificationActionType.NotifyMe;
            }

            var dirtyFreeSpaceNotificationType = appSettings.NotificationTypes?.DirtyFreeSpace;
            if (dirtyFreeSpaceNotificationType != null)
            {
                if (dirtyFreeSpaceNotificationType.ActionType != NotificationActionType.HighLightOnly)
                    NotificationTypeViewModels.DirtyFreeSpace.ActionSelected = dirtyFreeSpaceNotificationType.ActionType;
                else
                    NotificationTypeViewModels.DirtyFreeSpace.ActionSelected = NotificationActionType.NotifyMe;
            }

            var windowsPrivacyNotificationType = appSettings.NotificationTypes?.PrivacyGuard;
            if (windowsPrivacyNotificationType != null)
            {
                notificationSetting = windowsPrivacyNotificationType?.GetTrigger(NotificationTriggerType.StateIsChanged);
                if (notificationSetting != null)
                {
                    checkState = notificationSetting.CheckState;
                    if (checkState.HasValue)
                        NotificationTypeViewModels.WindowsPrivacy.ChangedUsed = checkState.Value;
                }
                if (windowsPrivacyNotificationType.ActionType != NotificationActionType.HighLightOnly)
                    NotificationTypeViewModels.WindowsPrivacy.ActionSelected = windowsPrivacyNotificationType.ActionType;
                else
                    NotificationTypeViewModels.WindowsPrivacy.ActionSelected = NotificationActionType.NotifyMe;
            }

            // SSD entries are loaded only when the main model reports at least one drive. Entries
            // without a disk number, or whose disk number matches no current drive (so driveSsd is
            // null), are skipped. Example: stored disks 0 and 5 with current drives 0 and 1 give
            // one drive view model, for disk 0.
            var ssdFreespaceNotificationTypes = appSettings.NotificationTypes?.VolumesOnSsd;
            if ((ssdFreespaceNotificationTypes != null) && (MainViewModel.Model.ComputerState.Drives.Count() > 0))
            {
                foreach (var ssdDriveNotificationType in ssdFreespaceNotificationTypes)
                {
                    if (ssdDriveNotificationType.DiskNumber.HasValue)
                    {
                        var driveSsd = MainViewModel.Model.ComputerState.Drives.FirstOrDefault(drive => drive.DiskNumber == ssdDriveNotificationType.DiskNumber.Value)?.Ssd;
                        if (driveSsd.HasValue)
                        {
                            // A drive that is present but not flagged as SSD is still added; it
                            // only produces a warning in the debug log.
                            if (!driveSsd.Value)
                            {
                                DebugLogger.Instance.Log($"SSD Wipe free space notification settings for non-SSD drive {ssdDriveNotificationType.DiskNumber.Value}", DebugLogger.LogLevel.Warning);
                            }
                            var nssvm = new NotificationTypeDriveViewModel(ssdDriveNotificationType);
                            NotificationTypeViewModels.SsdDrives.Add(nssvm);
                        }
                    }
                }
                // The first loaded SSD entry becomes the active one, whose setter also notifies
                // every drive's IsActive.
                if (NotificationTypeViewModels.SsdDrives.Count > 0)
                {
                    NotificationTypeViewModels.SsdDriveActive = NotificationTypeViewModels.SsdDrives[0];
                    NotificationTypeViewModels.RaisePropertyChanged("ActiveSsdDrive");
                }
            }

            // Called whether or not the categories were present; the argument can be null when
            // NotificationTypes or the category is missing.
            NotificationTypeViewModels.BrowserHistory.FillBrowserEntries(appSettings.NotificationTypes?.BrowserHistory);
            NotificationTypeViewModels.DirtyFreeSpace.FillVolumeEntries(appSettings.NotificationTypes?.DirtyFreeSpace);
        }

        /// <summary>
        /// Builds a new AppSettings record rather than updating an existing one. Every nullable
        /// field gets a definite value, and each notification category is converted through its own
        /// view model's explicit cast.
        /// </summary>
        public static explicit operator AppSettings(AppSettingsViewModel viewModel)
        {
            var appSettings = new AppSettings();
            appSettings.WipingSchemeNameShortcut = viewModel.WipingSchemeNameShortcut;
            appSettings.VerifyLastPassShortcut = viewModel.VerifyLastPassShortcut;
            appSettings.WipeRestorePoints = viewModel.WipeRestorePoints;
            appSettings.LogsLocation = viewModel.LogsLocation;
            appSettings.IsDeleteLogFilesOlderThan = viewModel.DeleteLogFilesOlderThan;
            // The selected entry's Value is cast straight to the period enum, and no selection
            // becomes 0. A round trip through the AppSettings constructor therefore keeps the
            // choice only if these numbers match the enum members that the constructor's switch
            // maps to indices 1 to 4.
            appSettings.DeleteLogFilesOlderThan = (AppSettings.ActionPeriodity)((viewModel.SelectedLogFilesMaxAge != null) ? viewModel.SelectedLogFilesMaxAge.Value : 0);
            appSettings.EnableAutoUpdate = viewModel.CheckForUpdates;
            appSettings.WriteLogFilesByDefault = viewModel.WriteLogFilesByDefault;
            appSettings.NotificationTypes = new NotificationTypes();
            appSettings.NotificationTypes.JunkFiles = (NotificationType)viewModel.NotificationTypeViewModels.JunkFiles;
            appSettings.NotificationTypes.BrowserHistory = (NotificationType)viewModel.NotificationTypeViewModels.BrowserHistory;
            appSettings.NotificationTypes.DirtyFreeSpace = (NotificationType)viewModel.NotificationTypeViewModels.DirtyFreeSpace;
            appSettings.NotificationTypes.PrivacyGuard = (NotificationType)viewModel.NotificationTypeViewModels.WindowsPrivacy;
            // SSD entries are rebuilt from the drive view models. Each entry gets the drive's
            // non-empty mount points when the main model's drive and volume lists exist and a
            // drive with the same disk number is found. Otherwise the entry is added without mount
            // points.
            appSettings.NotificationTypes.VolumesOnSsd = new List<NotificationType>();
            foreach (var ssdNotificationTypeViewModel in viewModel.NotificationTypeViewModels.SsdDrives)
            {
                var ssdNotificationType = (NotificationType)(NotificationTypeDriveViewModel)ssdNotificationTypeViewModel;
                if ((viewModel.MainViewModel.Model?.ComputerState?.Drives != null) && (viewModel.MainViewModel.Model.ComputerState.Volumes != null))
                {
                    var drive = viewModel.MainViewModel.Model.ComputerState.Drives.FirstOrDefault(d => d.DiskNumber == ssdNotificationType.DiskNumber);
                    if (drive != null)
                    {
                        // The Where clause drops null mount points and the inner check drops empty
                        // strings, so only real paths reach AddMountPoint.
                        foreach (var volume in drive.VolumeInfos.Where(volumeInfo => volumeInfo.MountPoint != null))
                        {
                            if (!String.IsNullOrEmpty(volume.MountPoint))
                            {
                                ssdNotificationType.AddMountPoint(volume.MountPoint);
                            }
                        }
                    }
                }
                appSettings.NotificationTypes.VolumesOnSsd.Add(ssdNotificationType);
            }
            return appSettings;
        }

        /// <summary>
        /// Rebuilds the four log-age entries from the current DisplayString texts. The old entries
        /// are discarded, so the previous choice is restored by comparing Value rather than by
        /// reference. Example: if the old selection had the Value of the "three months" entry, the
        /// new three-months entry is selected. With no previous selection the first entry is
        /// chosen, and a Value that matches none leaves null.
        /// </summary>
        public void UpdateLogFilesMaxAges()
        {
            var selected = SelectedLogFilesMaxAge;
            LogFilesMaxAges.Clear();
            LogFilesMaxAges.Add(new StringIndexedListEntry(1, DisplayString.TwoWeeks));
            LogFilesMaxAges.Add(new StringIndexedListEntry(2, DisplayString.OneMonth));
            LogFilesMaxAges.Add(new StringIndexedListEntry(3, DisplayString.ThreeMonths));
            LogFilesMaxAges.Add(new StringIndexedListEntry(4, DisplayString.SixMonths));
            RaisePropertyChanged(nameof(LogFilesMaxAges));
            if (selected != null)
                SelectedLogFilesMaxAge = LogFilesMaxAges.FirstOrDefault(age => (int)age.Value == (int)selected.Value);
            else
                SelectedLogFilesMaxAge = LogFilesMaxAges[0];
            RaisePropertyChanged(nameof(SelectedLogFilesMaxAge));
        }

        /// <summary>
        /// Launches the updater executable from the application's install directory with no
        /// arguments. SecurityException and Win32Exception are logged and reported with the path in
        /// specific messages. Any other exception gets a generic message, and nothing is rethrown.
        /// </summary>
        public void StartAutomaticUpdateUtility()
        {
            var updateUtilityPath = Path.Combine(BCWipeSharedSoftware.DirectoryInfoJalsalioBCWipe.FullName, BCWipeSharedSoftware.FileNameUpdaterExe);
            try
            {
                Windows.FileSystem.ExecuteFile(updateUtilityPath, "");
            }
            catch (System.Security.SecurityException alarmException)
            {
                DebugLogger.Instance.Log(alarmException);
                MainViewModel.RaiseViewMessageNeededError(String.Format(
                    DisplayString.ErrorFileNotAccesssible, updateUtilityPath));
            }
            catch (System.ComponentModel.Win32Exception alarmException)
            {
                DebugLogger.Instance.Log(alarmException);
                // The second format argument is passed as an empty string, so the message carries
                // only the path.
                MainViewModel.RaiseViewMessageNeededError(String.Format(
                    DisplayString.ErrorWindowsReportedTryingToLaunch, updateUtilityPath, string.Empty));
            }
            catch (Exception exception)
            {
                DebugLogger.Instance.Log(exception);
                MainViewModel.RaiseViewMessageNeededError(DisplayString.ErrorOpeningUpdateUtility);
            }
        }

        /// <summary>
        /// Copies only the stored hint flags that have a value, so unset ones keep their current
        /// values (true by default). Reads MainViewModel.Recent, so MainViewModel must already be
        /// set.
        /// </summary>
        public void ApplyRecentValues()
        {
            if (MainViewModel.Recent.ShowJalsalioSchemesWarning.HasValue)
                ShowJalsalioSchemesWarning = MainViewModel.Recent.ShowJalsalioSchemesWarning.Value;
            if (MainViewModel.Recent.ShowRestorePointsWarning.HasValue)
                ShowRestorePointsWarning = MainViewModel.Recent.ShowRestorePointsWarning.Value;
            if (MainViewModel.Recent.ShowWhatsNew.HasValue)
                ShowWhatsNew = MainViewModel.Recent.ShowWhatsNew.Value;
            if (MainViewModel.Recent.ShowToastDisabledWarning.HasValue)
                ShowToastDisabledWarning = MainViewModel.Recent.ShowToastDisabledWarning.Value;
        }

        /// <summary>
        /// Does nothing unless the source is another AppSettingsViewModel. Each scalar setting is
        /// copied and followed by its own change notification, because the auto-properties do not
        /// raise one themselves.
        /// </summary>
        public void UpdateFrom(IViewModel viewModel, bool preserveOriginalInfo = false)
        {
            if (viewModel is AppSettingsViewModel anotherAsvm)
            {
                WipingSchemeNameShortcut = anotherAsvm.WipingSchemeNameShortcut;
                RaisePropertyChanged(nameof(WipingSchemeNameShortcut));
                VerifyLastPassShortcut = anotherAsvm.VerifyLastPassShortcut;
                RaisePropertyChanged(nameof(VerifyLastPassShortcut));
                WipeRestorePoints = anotherAsvm.WipeRestorePoints;
                RaisePropertyChanged(nameof(WipeRestorePoints));
                WriteLogFilesByDefault = anotherAsvm.WriteLogFilesByDefault;
                RaisePropertyChanged(nameof(WriteLogFilesByDefault));
                // An empty or null source location is replaced by the default log folder, so
                // LogsLocation is not left blank here.
                if(!String.IsNullOrEmpty(anotherAsvm.LogsLocation))
                    LogsLocation = anotherAsvm.LogsLocation;
                else
                    LogsLocation = DefaultUserLogPath;
                RaisePropertyChanged(nameof(LogsLocation));
                DeleteLogFilesOlderThan = anotherAsvm.DeleteLogFilesOlderThan;
                RaisePropertyChanged(nameof(DeleteLogFilesOlderThan));
                // The selection is looked up by Index in this instance's own list rather than
                // copied, so a bound list control receives an item from the collection it
                // displays.
                SelectedLogFilesMaxAge = anotherAsvm.SelectedLogFilesMaxAge == null ? null
                    : LogFilesMaxAges?.FirstOrDefault(entry => entry.Index == anotherAsvm.SelectedLogFilesMaxAge.Index);
                RaisePropertyChanged(nameof(SelectedLogFilesMaxAge));
                CheckForUpdates = anotherAsvm.CheckForUpdates;
                RaisePropertyChanged(nameof(CheckForUpdates));

                NotificationTypeViewModels.JunkFiles.UpdateFrom(anotherAsvm.NotificationTypeViewModels.JunkFiles, false);
                NotificationTypeViewModels.RaisePropertyChanged(nameof(NotificationTypeViewModels.JunkFiles));
                NotificationTypeViewModels.BrowserHistory.UpdateFrom(anotherAsvm.NotificationTypeViewModels.BrowserHistory, false);
                NotificationTypeViewModels.RaisePropertyChanged(nameof(NotificationTypeViewModels.BrowserHistory));
                NotificationTypeViewModels.DirtyFreeSpace.UpdateFrom(anotherAsvm.NotificationTypeViewModels.DirtyFreeSpace, false);
                NotificationTypeViewModels.RaisePropertyChanged(nameof(NotificationTypeViewModels.DirtyFreeSpace));
                NotificationTypeViewModels.WindowsPrivacy.UpdateFrom(anotherAsvm.NotificationTypeViewModels.WindowsPrivacy, false);
                NotificationTypeViewModels.RaisePropertyChanged(nameof(NotificationTypeViewModels.WindowsPrivacy));

                // The active drive's disk number is saved before the list changes so the same
                // drive can be reselected afterwards.
                var activeSsdDiskNumber = NotificationTypeViewModels.SsdDriveActive?.DiskNumber;
                // Drives known only to the source are added as clones, so the two instances do not
                // share drive view models. Adds go through the application dispatcher because the
                // collection is bound to the UI.
                foreach (var anotherNssvm in anotherAsvm.NotificationTypeViewModels.SsdDrives)
                {
                    if (NotificationTypeViewModels.SsdDrives.FirstOrDefault(driveNotification => driveNotification.DiskNumber == anotherNssvm.DiskNumber) == null)
                    {
                        Application.Current.Dispatcher.Invoke(() => {
                            NotificationTypeViewModels.SsdDrives.Add(anotherNssvm.Clone() as NotificationTypeDriveViewModel);
                        });
                    }
                }
                // Each local drive with a source entry of the same disk number takes that entry's
                // settings. Drives missing from the source are kept, not removed.
                foreach (var nssvm in NotificationTypeViewModels.SsdDrives)
                {
                    var anotherNssvmMirror = anotherAsvm.NotificationTypeViewModels.SsdDrives.FirstOrDefault(driveNotification => driveNotification.DiskNumber == nssvm.DiskNumber);
                    if (anotherNssvmMirror != null)
                    {
                        nssvm.UpdateFrom(anotherNssvmMirror, false);
                        nssvm.RaisePropertiesChanged();
                    }
                }
                    
                // Drives checked in the drive tree whose Id parses as an integer disk number and
                // that have no entry yet get a new, default notification view model. Ids that do
                // not parse are ignored.
                foreach (Jalsalio.UI.UserControls.ViewModel.TreeViewElementViewModel ssd in MainViewModel.DriveElementsViewModel.CheckedItemsView)
                {
                    int diskNumber = -1;
                    if (int.TryParse(ssd.Id, out diskNumber))
                    {
                        bool addSsd = true;
                        foreach (var nssvm in NotificationTypeViewModels.SsdDrives)
                        {
                            if (diskNumber == nssvm.DiskNumber)
                            {
                                addSsd = false;
                                break;
                            }
                        }
                        if (addSsd)
                        {
                            var driveNotificationType = new NotificationTypeDriveViewModel(diskNumber);
                            Application.Current.Dispatcher.Invoke(() => {
                                NotificationTypeViewModels.SsdDrives.Add(driveNotificationType);
                            });
                        }
                    }
                }
                // Example: local disks 0 and 1 with 1 active, source disks 1 and 2, and disk 3
                // checked in the tree give disks 0, 1, 2, 3 with disk 1 still active. If the saved
                // disk is gone or none was active, the first drive is chosen when any exist.
                if (activeSsdDiskNumber.HasValue)
                {
                    NotificationTypeViewModels.SsdDriveActive = NotificationTypeViewModels.SsdDrives.FirstOrDefault(drive => drive.DiskNumber == activeSsdDiskNumber.Value);
                }
                if ((NotificationTypeViewModels.SsdDriveActive == null) && (NotificationTypeViewModels.SsdDrives.Count > 0))
                {
                    NotificationTypeViewModels.SsdDriveActive = NotificationTypeViewModels.SsdDrives[0];
                }
                RaisePropertyChanged("Notifications." + nameof(NotificationTypeViewModels.SsdDrives));
                NotificationTypeViewModels.SsdDriveActive?.RaisePropertyChanged(nameof(NotificationTypeViewModels.SsdDriveActive.IsActive));
                RaisePropertyChanged(nameof(NotificationTypeViewModels));
            }
        }

        /// <summary>
        /// Not supported for this view model; each of these three interface members throws when
        /// called.
        /// </summary>
        public void ProcessDalObject(DalObject tmjo)
        {
            throw new NotSupportedException();
        }

        public void RaisePropertiesChanged()
        {
            throw new NotSupportedException();
        }

        public IViewModel Clone()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Groups the four fixed notification categories with the per-drive SSD list and the drive
        /// currently shown as active.
        /// </summary>
        public class NotificationTypeViewModelsStorage : ObservableObject
        {
            public NotificationTypeJunkFilesViewModel JunkFiles { get; set; } = new NotificationTypeJunkFilesViewModel();
            public NotificationTypeBrowserHistoryViewModel BrowserHistory { get; set; } = new NotificationTypeBrowserHistoryViewModel();
            public NotificationTypeWindowsPrivacyViewModel WindowsPrivacy { get; set; } = new NotificationTypeWindowsPrivacyViewModel();
            public NotificationTypeDirtyFreeSpaceViewModel DirtyFreeSpace { get; set; } = new NotificationTypeDirtyFreeSpaceViewModel();
            public ObservableCollection<NotificationTypeDriveViewModel> SsdDrives { get; set; } =
                new ObservableCollection<NotificationTypeDriveViewModel>();
            private NotificationTypeDriveViewModel _ssdDriveActive = null;
            /// <summary>
            /// Setting the active drive raises IsActive on every drive in the list, so each bound
            /// drive re-reads its state; null list entries are skipped.
            /// </summary>
            public NotificationTypeDriveViewModel SsdDriveActive
            {
                get {
                    return _ssdDriveActive;
                }
                set {
                    _ssdDriveActive = value;
                    if (SsdDrives != null)
                    {
                        foreach (var ssd in SsdDrives)
                        {
                            ssd?.RaisePropertyChanged(nameof(NotificationTypeDriveViewModel.IsActive));
                        }
                    }
                }
            }
        }
    }
}
