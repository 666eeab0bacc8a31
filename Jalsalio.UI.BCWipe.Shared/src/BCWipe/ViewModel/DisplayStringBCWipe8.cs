using System;
using System.Linq;
using System.Threading.Tasks;
using Jalsalio.UI.Resources.Strings.Localization;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel
{
    /// <summary>
    /// Represents string rescources display service.
    /// </summary>
    public class DisplayStringBCWipe8 : DisplayStringBCWipe7
    {
        #region Provided functionality

        /// <summary>
        /// Localizable application copyright information.
        /// </summary>
        [NonSerializableAtrribute]
        public new string Copyright { get; protected set; } = "© 1997-2024 Jalsalio Inc. Oy";

        /// <summary>
        /// Localizable BCWipe Notification text.
        /// </summary>
        public string BCWipeNotification { get; protected set; } = "BCWipe notification";

        /// <summary>
        /// Localzable command text to run BCWipe Client UI Application.
        /// </summary>
        public string OpenApplication { get; protected set; } = "Open {0}";

        /// <summary>
        /// Localzable CryptoSwap String.
        /// </summary>
        [NonSerializableAtrribute]
        public string CryptoSwap { get; protected set; } = "CryptoSwap";

        /// <summary>
        /// Localzable SSD Manager String.
        /// </summary>
        public string SsdManager { get; protected set; } = "SSD Deep Clean";

        /// <summary>
        /// Localzable tooltip SSD Manager String.
        /// </summary>
        public string TooltipSsdManager { get; protected set; } = "Manage wiping on SSD drives";

        /// <summary>
        /// Localzable tooltip Transparent Wiping String.
        /// </summary>
        public string TooltipTransparentWiping { get; protected set; } = "Control deleted files/folders on-the-fly immediate wiping";

        /// <summary>
        /// Localzable tooltip Swap File Encryption String.
        /// </summary>
        public string TooltipSwapFileEncryption { get; protected set; } = "Manage Windows swap file encryption";

        /// <summary>
        /// Localizable notification settings.
        /// </summary>
        public string QuestionOpenApp { get; protected set; } = "Click {0} or click {1} to open the application only.";
        /// <summary>
        /// Localizable notification settings.
        /// </summary>
        public string NotificationsAndEvents { get; protected set; } = "Notifications and events";
        /// <summary>
        /// Localizable notification settings.
        /// </summary>
        public string NotifyMe { get; protected set; } = "Notify me";
        /// <summary>
        /// Localizable notification settings.
        /// </summary>
        public string AutomaticallyWipe { get; protected set; } = "Automatically wipe";
        /// <summary>
        /// Localizable notification settings.
        /// </summary>
        public string NotifyMeAndAutomaticallyWipe { get; protected set; } = "Notify me and automatically wipe";
        /// <summary>
        /// Localizable notification settings.
        /// </summary>
        public string WipeFreeSpaceAtLogoffShutdown { get; protected set; } = "Wipe free space at logoff / shutdown";
        /// <summary>
        /// Localizable notification settings.
        /// </summary>
        public string RevertTheChangedSettings { get; protected set; } = "Revert the changed settings";
        /// <summary>
        /// Localizable notification settings.
        /// </summary>
        public string RevertAndNotifyMe { get; protected set; } = "Revert the changed settings and notify me";
        /// <summary>
        /// Localizable notification settings.
        /// </summary>
        public string JunkFiles { get; protected set; } = "System Junk files (user temp, Recycle bin, cache files)";
        /// <summary>
        /// Localizable notification settings.
        /// </summary>
        public string WhenTheirSizeExceeds { get; protected set; } = "when cumulative size exceeds";
        /// <summary>
        /// Localizable notification settings.
        /// </summary>
        public string WhenSystemDriveFreeLess { get; protected set; } = "when system free space falls below";
        /// <summary>
        /// Localizable notification settings.
        /// </summary>
        public string BrowserHistory { get; protected set; } = "Browser history (cache, cookies, history, saved passwords, etc)";
        /// <summary>
        /// Localizable notification settings.
        /// </summary>
        public string WhenItsSizeExceeds { get; protected set; } = "when cumulative size exceeds";
        /// <summary>
        /// Localizable notification settings.
        /// </summary>
        public string WhenBrowserIsClosed { get; protected set; } = "every time you close the browser";
        /// <summary>
        /// Localizable notification settings.
        /// </summary>
        public string ApplyFor { get; protected set; } = "Apply for";
        /// <summary>
        /// Localizable notification settings.
        /// </summary>
        public string DirtyFreeSpace { get; protected set; } = "Recoverable files";
        /// <summary>
        /// Localizable notification settings.
        /// </summary>
        public string WhenSizesOfDeletedExceed { get; protected set; } = "When cumulative size of files deleted but not wiped exceeds:";
        /// <summary>
        /// Localizable notification settings.
        /// </summary>
        public string PGSettingChange { get; protected set; } = "Privacy Guard settings change";
        /// <summary>
        /// Localizable notification settings.
        /// </summary>
        public string WhenPrivacyChanged { get; protected set; } = "notify me when the privacy configuration is changed";
        /// <summary>
        /// Localizable notification settings.
        /// </summary>
        public string ErrorSizePositiveNumbers { get; protected set; } = "Sizes entered are expected to be positive numbers.";

        /// <summary>
        /// Localizable title.
        /// </summary>
        public string Registration { get; protected set; } = "Registration";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string BCWipe8ClientUIApplication { get; protected set; } = "BCWipe client UI application";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string SoftwareUpdate { get; protected set; } = "Software update";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string Dismiss { get; protected set; } = "Dismiss";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string WarningJunkFiles { get; protected set; } = "Wipe junk files now?";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string WarningBrowserHistory { get; protected set; } = "Wipe browser data now?";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string WarningFreeSpace { get; protected set; } = "Wipe those now?";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string WarningPrivacyGuard { get; protected set; } = "Restore privacy now?";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string WarningVolumesOnSsd { get; protected set; } = "Wipe free space now?";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string WarningWiping { get; protected set; } = "Wipe now?";

        /// <summary>
        /// Localizable title.
        /// </summary>
        public string WarningJunkFilesAuto { get; protected set; } = "Initiating junk files cleanup.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string WarningBrowserHistoryAuto { get; protected set; } = "Initiating browser data cleanup.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string WarningFreeSpaceAuto { get; protected set; } = "Initiating free space cleanup.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string WarningPrivacyGuardAuto { get; protected set; } = "Performing restoration.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string WarningVolumesOnSsdAuto { get; protected set; } = "Initiating free space cleanup.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string WarningWipingAuto { get; protected set; } = "Initiating cleanup.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string Continue { get; protected set; } = "Continue";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string Navigate { get; protected set; } = "Navigate";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string WindowsPrivacy { get; protected set; } = "Windows privacy";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string New { get; protected set; } = "New";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string WipingIsInProgress { get; protected set; } = "Wiping is in progress";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string Inactive { get; protected set; } = "Inactive";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string VerboseLog { get; protected set; } = "Verbose log";
        /// <summary>
        /// Localizable error.
        /// </summary>
        public string ErrorFailedToStartNotificationCommand { get; protected set; } = "Failed to start notification command.";
        /// <summary>
        /// Localizable error.
        /// </summary>
        public string ErrorFailedToProcessNotificationCommand { get; protected set; } = "Failed to process notification command.";
        /// <summary>
        /// Localizable error.
        /// </summary>
        public string ErrorPrivacyGuardAlreadyStarted { get; protected set; } = "BCWipe Privacy Guard is already started.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string LogFiles { get; protected set; } = "Log files";

        /// <summary>
        /// Localizable title.
        /// </summary>
        public string TooltipToggleSsdManager { get; protected set; } = "Toggle SSD Deep Clean";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string HintSsdManager { get; protected set; } = "SSD Deep Clean keeps track of the amount of wiped data on Solid-State Drives and automatically runs Wipe free space operation to securely erase any traces of sensitive data left.";

        /// <summary>
        /// Localizable title.
        /// </summary>
        public string DetectedSsds { get; protected set; } = "Check SSD drives to activate Deep Clean for";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string DriveModel { get; protected set; } = "Drive model";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string WipedData { get; protected set; } = "Wiped data";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string RunWFSOnDriveAutomatically { get; protected set; } = "Run Wipe free space on drive automatically:";

        /// <summary>
        /// Localizable title.
        /// </summary>
        [StringLocalization(MaxLength = 31)]
        public string IfAmountOfWipedDataExceeds { get; protected set; } = "If the amount of wiped data exceeds";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string SsdDrives { get; protected set; } = "SSD drives";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string SsdManagerIsTurnedOff { get; protected set; } = "SSD Deep Clean is turned off";

        /// <summary>
        /// Localizable title.
        /// </summary>
        public string JunkFiles1 { get; protected set; } = "Junk files";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string BrowserHistory1 { get; protected set; } = "Browser history";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string RecommendedPrivacySuccessfullyApplied { get; protected set; } = "Recommended privacy state of the system successfully applied.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string NoFilesAffectedNotificationSetting { get; protected set; } = "Notification type configured setting makes no files to be affected by the command.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string WipingNeeded { get; protected set; } = "Wiping needed";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string RestorationNeeded { get; protected set; } = "Restoration needed";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string BrowserHistoryWipingNeeded { get; protected set; } = "Browser history wiping needed";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string RestorationIsInProgress { get; protected set; } = "Restoration is in progress";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string BrowserHistoryWipingInProgress { get; protected set; } = "Browser history wiping is in progress";
        /// <summary>
        /// Localizable title.
        /// </summary>
        [StringLocalization(MaxLength = 55)]
        public string WipingScheduledForLogoffShutdown { get; protected set; } = "Cleanup will be performed at logoff / shutdown.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string WarningNotAllSsdDataProvided { get; protected set; } = "All data necessary for SSD Deep Clean is not provided. SSD Deep Clean configuration not saved.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string UtilityApplication { get; protected set; } = "Jalsalio UI utility application";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string AboutSoftware { get; protected set; } = "About ";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string LaunchDesiredApp { get; protected set; } = "Please launch desired Jalsalio main application from Start menu.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string AppSettingsNoAction { get; protected set; } = "Application settings current configuration results in no action to get performed.";
        /// <summary>
        /// Localizable error.
        /// </summary>
        public string ErrorFailedToFinalizeNotificationDisplay { get; protected set; } = "Failed to finalize notification.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string TriggerDisplayJFSizeExceeds { get; protected set; } = "Cumulative size of system junk files exceeded {0} Gb";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string TriggerDisplayBHSizeExceeds { get; protected set; } = "Cumulative size of {0} files exceeded {1} Gb";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string TriggerDisplayJFFreeSpace { get; protected set; } = "System free space is below {0} Gb";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string TriggerDisplayBHStopProcessMonitor { get; protected set; } = "{0} browsing session ended";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string TriggerDisplayFSNotWipedSizeExceeds { get; protected set; } = "Cumulative size of {0} files deleted but not wiped exceeded {1} Gb";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string TriggerDisplaySsdSizeExceeds { get; protected set; } = "Cumulative size of files wiped on SSD {0} exceeded {1} Gb";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string TriggerDisplaySsdSchedule { get; protected set; } = "Free space wiping on SSD {0} is scheduled";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string VolumesOnSsd1 { get; protected set; } = "wipe free space on";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string DaysLower { get; protected set; } = "days";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string CorruptedNotification { get; protected set; } = "Corrupted notification";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string RestorationCompleted { get; protected set; } = "Restoration completed.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string WipingCompleted { get; protected set; } = "Wiping finished.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string WipingStarted { get; protected set; } = "Wiping started.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string ErrorLogFileOfTaskNotDefined { get; protected set; } = "Log file path of the task is not defined.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string WipingWillBePerformed { get; protected set; } = "Wiping will be performed.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string FinalizingExecution { get; protected set; } = "Wiping execution is being finalized...";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string QuestionDeleteNotifications { get; protected set; } = "Are you sure you want to remove all notifications?";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string EnterFilePathPattern { get; protected set; } = "enter path pattern";
        /// <summary>
        /// Localizable title.
        /// </summary>
        [StringLocalization("Request to confirm task set deletion")]
        public string QuestionConfirmDeletionTask { get; protected set; } = "Are you sure you want to delete the task?";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string EditFilePathPattern { get; protected set; } = "edit path pattern";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string TaskCancelled { get; protected set; } = "Task cancelled.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string UseAnotherMeansFreeSpace { get; protected set; } = "Please disable this notification and use another means to free up disk space";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string WipingHasNoEffect { get; protected set; } = "Wiping has no effect.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string WarningPGRequiresAdminPrivileges { get; protected set; } = "Recent applied Windows privacy was changed by operating system or third-party app. BCWipe Privacy Guard notification settings configured as revert automatically. This action requires administrative privileges.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        [NonSerializableAtrribute]
        public string JalsalioUI { get; protected set; } = "Jalsalio UI";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string WarningTaskFinishedTriggerOnJunkFilesSize { get; protected set; } = "The current selection for System Junk files in Settings: Notifications and Events is to wipe data every time cumulative size exceeds {0} GB.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string WarningTaskFinishedTriggerOnJunkFilesSpace { get; protected set; } = "The current selection for System Junk files in Settings: Notifications and Events is to wipe data every time system free space falls below {0} GB.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string WarningTaskFinishedTriggerOnBrowserHistorySize { get; protected set; } = "The current selection for Browser history in Settings: Notifications and Events is to wipe data every time cumulative size exceeds {0} GB.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string WarningTaskFinishedTriggerOnBrowserHistoryClosed { get; protected set; } = "The current selection for Browser history in Settings: Notifications and Events is to wipe data every time browser is closed.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string WarningTaskFinishedTriggerOnDirtyFreeSpace { get; protected set; } = "The current selection for Recoverable files in Settings: Notifications and Events is to wipe data every time cumulative size of files deleted but not wiped exceeds {0} GB.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string WarningTaskFinishedTriggerOnSSDSize { get; protected set; } = "The current selection for SSD drives in Settings: Notifications and Events is to wipe free space every time cumulative size of files wiped exceeds {0} GB.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string WarningTaskFinishedTriggerOnSSDSchedule { get; protected set; } = "The current selection for SSD drives in Settings: Notifications and Events is to wipe free space at {0} every {1} day(s).";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string IfYouCancelNoNotifications { get; protected set; } = "If you cancel the task now, no new notifications in this category will be sent until you run the task manually or reset the notification setting.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string CancelAutoTask { get; protected set; } = "You are about to cancel an automated task.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string HintNotificationsAndEvents { get; protected set; } = "Receive instant notifications or set up automated wiping for the following occurrences:";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string TriggerDisplayJF { get; protected set; } = "Wiping system junk files required.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string TriggerDisplayBH { get; protected set; } = "Wiping browser {0} history required.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string TriggerDisplayFS { get; protected set; } = "Wiping volume {0} free space required.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string TriggerDisplaySsd { get; protected set; } = "Wiping SSD containing {0} free space required.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string TriggerDisplayPG { get; protected set; } = "Personalized privacy settings changed by a third-party app or the system.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string DefinedValueIn { get; protected set; } = "defined value in";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string FreeSpaceWipingStarted { get; protected set; } = "Free space wiping started.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string FreeSpaceWipingCompleted { get; protected set; } = "Free space wiping finished.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string QuestionStartBCWipeWiping { get; protected set; } = "Click {0} to start wiping now.\nClick {1} to open BCWipe application.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string QuestionStartPGStateSaving { get; protected set; } = "Click {0} to restore the privacy settings now.\nClick {1} to open BCWipe Privacy Guard application.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string QuestionNoRecentPrivacyState { get; protected set; } = "You have never customized your Privacy Settings.\nPlease open Privacy Guard now and make sure desired values are set.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string WipingSchemeAuto { get; protected set; } = "Wiping scheme for automatically created wiping tasks";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string WipeRestorePoints { get; protected set; } = "Also wipe System Restore points that contain backup copies of targeted files";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string PrivacyLevel { get; protected set; } = "Privacy level";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string PrivacyLevelLow { get; protected set; } = "Low";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string PrivacyLevelMedium { get; protected set; } = "Medium";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string PrivacyLevelHigh { get; protected set; } = "High";
        /// <summary>
        /// Localizable title.
        /// </summary>
        [StringLocalization("Start of percent-showing string: [start] some% [end]", MaxLength = 50)]
        public string CurrentSettingsMatch { get; protected set; } = "current settings match";

        /// <summary>
        /// Localizable title.
        /// </summary>
        public string WarningToastDisabledCaption { get; protected set; } = "System Notifications are disabled";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string WarningToastDisabled { get; protected set; } = "To receive alerts from BCWipe via Windows Notifications Center, enable system notifications in Windows Settings --> System --> Notifications.\n\nIf you choose to keep them disabled, BCWipe will send the alerts via a standard pop-up message.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string QuestionToastDisabledCaption { get; protected set; } = "Enable System Notifications?";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string QuestionToastDisabled { get; protected set; } = "To receive alerts from BCWipe via Windows Notifications Center, system notifications must be enabled.\nIf you choose to keep them disabled, BCWipe will send the alerts via a standard pop-up message.";

        /// <summary>
        /// Localizable title.
        /// </summary>
        public string TooltipOpenSettings { get; set; } = "Open notifications and events settings";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string WhatsNewTitle { get; set; } = "NEW! Notifications and events";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string NotificationsAvailable { get; set; } = "BCWipe can now alert of excessive accumulation of system junk, recoverable files and more";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string NotificationsDetails { get; set; } = "Users can then wipe the subject data at an instance with a one-click command. BCWipe can further be automated to handle similar events without requiring a user input.";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string ConfugureAutomatedActionsIn { get; set; } = "Configure the automated action now in";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string SettingsNotificationsAndEvents { get; set; } = "Settings → Notifications and events";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string NewCaps { get; set; } = "NEW!";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string UserLogonInProgress { get; set; } = "Windows user logon is in progress";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string YouCanCustomizeManually { get; set; } = "You can customize individual settings manually";

        /// <summary>
        /// Localizable title.
        /// </summary>
        public string AddSearch { get; set; } = "Add file search";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string TooltipAddSearch { get; set; } = "Add new file search for creating a wiping task";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string SearchBeingAdded { get; protected set; } = "Search being added...";

        /// <summary>
        /// Messagebox caption containing BCWipe application issues.
        /// </summary>
        public string BCWipeSoftwareError { get; protected set; } = "BCWipe software error.";

        /// <summary>
        /// Unlike most strings here, this one is described to translators through the attribute
        /// argument rather than an XML summary.
        /// </summary>
        [StringLocalization("Error communicating with wiping Task Manager service")]
        public string ErrorCommunicatingService1 { get; protected set; } = "Error communicating with wiping Task Manager service.";

        #region SSD Manager

        /// <summary>
        /// Localizable title.
        /// </summary>
        public string WarningSsdAndTW { get; protected set; } = "BCWipe detected an SSD drive on your system. Transparent Wiping is not effective on SSD. It is recommended to enable SSD Deep Clean.";

        /// <summary>
        /// Localizable title.
        /// </summary>
        public string SelectedDrive { get; protected set; } = "Select when and how Deep Clean should run";
        /// <summary>
        /// Localizable title.
        /// </summary>
        [StringLocalization(MaxLength = 8)]
        public string Managed { get; protected set; } = "Managed";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string TooltipTurnOnOffForDrive { get; protected set; } = "Turn drive managing on/off";

        /// <summary>
        /// Localizable title.
        /// </summary>
        public string EnableVolumeReservedSpace { get; protected set; } = "Perform regular Deep Clean faster by enabling selected volume reserved space";

        /// <summary>
        /// Localizable title.
        /// </summary>
        public string WarningInvalidSsdVolumes2Caption { get; protected set; } = "Unrecognizable file system";
        /// <summary>
        /// Localizable title.
        /// </summary>
        public string WarningInvalidSsdVolumes2 { get; protected set; } = "No recognizable file system could be found on the volume(s) {0}.\n\nAll volumes on an SSD are required to have a Windows-compatible file system, e.g. NTFS, FAT, etc. to ensure the proper work of SSD Deep Clean.";

        #endregion

        /// <summary>
        ///Localizable error.
        /// </summary>
        public string ErrorRunningWipingTask { get; protected set; } = "Errors occured processing wiping task, see task log.";

        /// <summary>
        /// Localizable error.
        /// </summary>
        public string WarningDefaultUserAppSettingsNotifications { get; protected set; } = "Logged in user application settings for notifications saved are corrupt. Default notification settings will be restored and saved when edited.";

        /// <summary>
        /// The three clipboard tooltips have no XML summary; each describes its context through the
        /// attribute argument only.
        /// </summary>
        [StringLocalization("Text box context menu Cut command tooltip")]
        public string TooltipContextMenuTextBoxCut { get; protected set; } = "Remove the selected content and put it on the clipboard";
        /// <summary>
        /// Same pattern as the Cut tooltip: the attribute text names the context and the property
        /// holds the default text.
        /// </summary>
        [StringLocalization("Text box context menu Copy command tooltip")]
        public string TooltipContextMenuTextBoxCopy { get; protected set; } = "Copy the selected content to the clipboard";
        /// <summary>
        /// Same pattern as the Cut and Copy tooltips.
        /// </summary>
        [StringLocalization("Text box context menu Paste command tooltip")]
        public string TooltipContextMenuTextBoxPaste { get; protected set; } = "Insert the contents of the clipboard at the current location";

        /// <summary>
        /// Localizable title.
        /// </summary>
        public string ActivateOnVolumes { get; protected set; } = "Deep Clean will be activated on these volumes";

        #region Software Announcements

        /// <summary>
        /// Localizable message box caption.
        /// </summary>
        public string OpenSsdManager { get; protected set; } = "Open SSD Deep Clean";

        /// <summary>
        /// Localizable message box caption.
        /// </summary>
        public string TipActivateSsdManager { get; protected set; } = "Tip: Activate SSD Deep Clean";

        /// <summary>
        /// Localizable title.
        /// </summary>
        public string WhatsNewTitleSsd { get; set; } = "NEW! Introducing SSD Deep Clean";

        /// <summary>
        /// Localizable title.
        /// </summary>
        public string SsdManagerDetails { get; set; } = "This newest BCWipe's utility automatically sanitizes your SSD in the background, enabling protection even from the state-of-art forensic recovery techniques.";

        #endregion

        #endregion
    }
}
