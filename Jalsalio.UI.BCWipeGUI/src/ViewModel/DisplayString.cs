/*
 * Holds the application's interface texts, and the view-model locator builds one instance and
 * registers it under both this type and the shared base type, so a lookup by either type returns
 * the same values. Properties are grouped into regions by screen: about texts, warnings, home
 * page, commands, tasks, transparent wiping, swap file encryption, settings and computer state.
 * Some properties carry translator metadata through StringLocalization: a description, names for
 * placeholders and a character limit. Format texts use numbered placeholders, and the index
 * decides which argument fills each place, whatever its position in the sentence.
 */
using System;
using Jalsalio.UI.Resources;
using Jalsalio.UI.Resources.Strings.Localization;
using Jalsalio.UI.BCWipeGUI.Model;

namespace Jalsalio.UI.BCWipeGUI.ViewModel
{
    /// <summary>
    /// Default English interface texts. The shared base supplies the common texts, and
    /// IDisplayString exposes them to this application. Each property is one text key. A
    /// translation replaces a value, and any key it leaves out keeps the English shown here. The
    /// protected setters keep the values read-only to views, so only this type or a subclass can
    /// assign them.
    /// </summary>
    public class DisplayString : Jalsalio.UI.Resources.DisplayString, IDisplayString
    {
        #region Object and entity names
        /// <summary>
        /// Each instance creates its own EntityNames, and the private setter keeps it from being
        /// replaced from outside.
        /// </summary>
        public IEntityNames EntityNames { get; private set; } = new EntityNames();
        #endregion

        /// <summary>
        /// The NotLocalize_ prefix and this attribute keep the value out of the translatable set,
        /// so translations never change it.
        /// </summary>
        [NonSerializableAtrribute]
        public string NotLocalize_BCWipeHomePage { get; protected set; } = "https://www.vendor.example/data-wiping/wipe-files-bcwipe";
        /// <summary>
        /// The feedback, shop and enterprise sales targets below are marked the same way as the
        /// home page, so switching language never changes where these commands lead.
        /// </summary>
        [NonSerializableAtrribute]
        public string NotLocalize_FeedbackWebPage { get; protected set; } = "https://support.vendor.example/support/tickets/new";
        [NonSerializableAtrribute]
        public string NotLocalize_OnlineShopPage { get; protected set; } = "https://www.vendor.example/online-shop/wiping";
        [NonSerializableAtrribute]
        public string NotLocalize_EnterpriseSalesPage { get; protected set; } = "https://www.vendor.example/buy-bcwipe";
        #region About
        /// <summary>
        /// The product name stays out of translation, while the texts that follow can be translated
        /// and may spell the name inside their own wording, as the transparent wiping properties
        /// title does.
        /// </summary>
        [NonSerializableAtrribute]
        public string NotLocalize_BCWipe { get; protected set; } = "BCWipe";
        public string BCWipeTWProperties { get; protected set; } = "BCWipe Transparent wiping properties";
        public string ForEnterpriseSalesPleaseContact { get; protected set; } = "For enterprise sales, please contact";
        public string JalsalioEnterpriseSales { get; protected set; } = "Jalsalio enterprise sales";
        public string EachEndpointMustBeCoveredLicense { get; protected set; } = "Each endpoint where BCWipe is used must be covered with its own license.";
        public string EnterpriseVersion { get; protected set; } = "Enterprise version";
        public string Version { get; protected set; } = "version";
        /// <summary>
        /// The label is translatable and the year range under it is not, so the two are separate
        /// keys and a translation changes only the label.
        /// </summary>
        public string CopyrightName { get; protected set; } = "Copyright";
        /// <summary>
        /// This is kept fixed, apart from translation.
        /// </summary>
        [NonSerializableAtrribute]
        public string NotLocalize_Copyright { get; protected set; } = "© 1997-2021"; 
        #endregion
        #region 2 warnings
        public string SystemEventRaised { get; protected set; } = "System event raised";
        /// <summary>
        /// The text speaks of unsaved changes as a fact, so it reads correctly only where pending
        /// edits exist; it carries no placeholder to switch that part off.
        /// </summary>
        public string WarningServiceTerminated { get; protected set; } = "Task Manager was terminated. The application will now exit. You have unsaved data changes.";
        public string WarningJcmManaged { get; protected set; } = "BCWipe is installed as client software, managed by Jalsalio Central Manager.";
        public string WarningDemoMode { get; protected set; } = "Purchase license to unlock full version of BCWipe.";
        public string ErrorBCWipeServiceCouldNotStart { get; protected set; } = "BCWipe service could not start. Please reinstall the software.";
        public string ErrorAppWillBeClosed { get; protected set; } = "Application error occured might lead to its unstable state. Application will be closed.";
        /// <summary>
        /// The sentence ends on the word 'in' with no closing period, so whatever is shown after
        /// it, such as a store name or link, has to be appended by the caller for the text to read
        /// as complete.
        /// </summary>
        public string ErrorDemoWipingSchemes { get; protected set; } = "Demo version allows using one pass wiping schemes only. To use other wiping schemes please purchase a valid license in";

        /// <summary>
        /// Error and FileNotPresent are lower case fragments with no period, so they fit inside a
        /// longer line rather than standing alone as a sentence.
        /// </summary>
        public string Error { get; protected set; } = "error";
        public string FileNotPresent { get; protected set; } = "file not present";
        #endregion
        #region IDs and Elements names
        /// <summary>
        /// The update texts overlap in wording but stay separate keys, so each button, status line
        /// and link can get a translation that fits its own place.
        /// </summary>
        public string CheckForUpdates { get; protected set; } = "Check for updates";
        public string UpdateAvailable { get; protected set; } = "Update available";
        public string UpdateNow { get; protected set; } = "Update now";
        public string UpdateSoftwareNow { get; protected set; } = "Update software now";
        public string DownloadAndInstallAutomatically { get; protected set; } = "Download and install automatically";
        public string OpenBCAutomaticUpdateUtility { get; protected set; } = "Open BC Automatic Update utility";
        public string AutomaticUpdate { get; protected set; } = "Automatic update";
        public string CustomRegistryKeys { get; protected set; } = "Custom Registry keys";
        public string FileNamesOrPattern { get; protected set; } = "File names or pattern";
        public string Filters { get; protected set; } = "Filters";
        public string Volume { get; protected set; } = "Volume";
        public string LocalUser { get; protected set; } = "Local user";
        public string SystemUser { get; protected set; } = "System user";
        /// <summary>
        /// Once, Daily, Weekly, Monthly and the three At... texts are the seven schedule choices
        /// here; a translation must keep all seven distinct, or the user cannot tell the choices
        /// apart.
        /// </summary>
        public string Once { get; protected set; } = "Once";
        public string Daily { get; protected set; } = "Daily";
        public string Weekly { get; protected set; } = "Weekly";
        public string Monthly { get; protected set; } = "Monthly";
        public string AtUserLogon { get; protected set; } = "At user logon";
        public string AtStartup { get; protected set; } = "At startup";
        /// <summary>
        /// The slash joins two events, logoff and shutdown, into one choice, so a translation keeps
        /// both inside a single label.
        /// </summary>
        public string AtUserLogoffShutdown { get; protected set; } = "At user logoff/shutdown";
        #endregion
        #region Computer state
        /// <summary>
        /// The four periods from 2 weeks to 6 months embed their number in the text, so the count
        /// is translated together with its unit instead of being filled in from code.
        /// </summary>
        public string TwoWeeks { get; protected set; } = "2 weeks";
        public string OneMonth { get; protected set; } = "1 month";
        public string ThreeMonths { get; protected set; } = "3 months";
        public string SixMonths { get; protected set; } = "6 months";
        /// <summary>
        /// DaysLeft has no placeholder, so any day count has to be joined to it by the caller; the
        /// text does not format a number itself.
        /// </summary>
        public string DaysLeft { get; protected set; } = "days left";
        public string Expired { get; protected set; } = "expired";
        public string GoogleChrome { get; protected set; } = "Google Chrome";
        public string System { get; protected set; } = "System";
        public string Removable { get; protected set; } = "Removable";
        public string Fixed { get; protected set; } = "Fixed";
        public string Network { get; protected set; } = "Network";
        public string TemporaryFiles { get; protected set; } = "Temporary files";
        public string RecycleBin { get; protected set; } = "Recycle bin";
        public string InternetFiles { get; protected set; } = "Internet files";
        #endregion 

        /// <summary>
        /// Several keys here show different words from their names: DrivesOverview shows 'Drives',
        /// LocalHistory 'User activity', InternetHistory 'Browser history' and Actions 'Wiping
        /// commands'. Search by the displayed text when tracing a string on screen back to its key.
        /// </summary>
        public string DrivesOverview { get; protected set; } = "Drives";
        public string LocalHistory { get; protected set; } = "User activity";
        public string InternetHistory { get; protected set; } = "Browser history";
        public string RefreshInformation { get; protected set; } = "Refresh information";
        public string Actions { get; protected set; } = "Wiping commands";
        /// <summary>
        /// Requesting holds 'Retrieving', another key whose name and text differ.
        /// </summary>
        public string Requesting { get; protected set; } = "Retrieving";
        public string Paused { get; protected set; } = "Paused";
        /// <summary>
        /// The trailing ellipsis is part of the value, so a translation keeps its own form of it.
        /// </summary>
        public string Calculated { get; protected set; } = "Calculated...";
        public string Threshold { get; protected set; } = "Threshold";
        public string EstimatedTime { get; protected set; } = "Estimated time";
        /// <summary>
        /// The closing colon belongs to the text, so a translation supplies the punctuation its
        /// language uses before a field.
        /// </summary>
        public string SelectLogFilesLocation { get; protected set; } = "Select the default location for log files:";
        public string DoNotWarnMoreAboutThisRequest { get; protected set; } = "Do not warn more about this request";
        /// <summary>
        /// ViewMode and EditMode are a pair of opposites and are best translated together so the
        /// two states read consistently.
        /// </summary>
        public string ViewMode { get; protected set; } = "View mode";
        public string EditMode { get; protected set; } = "Edit mode";
        /// <summary>
        /// MaxLength is the longest translation in characters that still fits the control. Longer
        /// texts are cut off or break the layout.
        /// </summary>
        [StringLocalization(MaxLength = 14)]
        public string Close { get; protected set; } = "Close";
        /// <summary>
        /// CloseAndSave has no length limit, unlike Close above, so only Close is held to 14
        /// characters.
        /// </summary>
        public string CloseAndSave { get; protected set; } = "Close and save";
        public string ShowThisMessageNextTime { get; protected set; } = "Show this message next time.";
        public string DeleteLogFilesOlderThan { get; protected set; } = "Delete log files older than";
        public string ManagedByJcmAdmin { get; protected set; } = "Managed by JCM administrator";
        public string Manage { get; protected set; } = "Manage";
        /// <summary>
        /// TooltipCancel shows 'Close window' rather than 'Cancel'; the next key adds 'without
        /// saving' for the case where edits are dropped.
        /// </summary>
        public string TooltipCancel { get; protected set; } = "Close window";
        public string TooltipCloseWindowWithoutSaving { get; protected set; } = "Close window without saving";
        /// <summary>
        /// Advanced has a tighter limit than Close, 12 characters against 14.
        /// </summary>
        [StringLocalization(MaxLength = 12)]
        public string Advanced { get; protected set; } = "Advanced";
        public string ViewFiles { get; protected set; } = "View files";
        public string NotAssigned { get; protected set; } = "Not assigned";
        public string Copy { get; protected set; } = "Copy";
        /// <summary>
        /// This key is kept apart from Copy because the casing differs, and translations may differ
        /// by position in a phrase.
        /// </summary>
        public string Copy1 { get; protected set; } = "copy";
        public string ShowHelp { get; protected set; } = "Show help";
        public string TextFiles { get; protected set; } = "Text files";
        public string Applications { get; protected set; } = "Applications";
        public string Contents { get; protected set; } = "Contents";
        public string About { get; protected set; } = "About";
        public string SendFeedback { get; protected set; } = "Send feedback";
        public string SoftwareLanguage { get; protected set; } = "Software language";
        public string CurrentSoftwareLanguage { get; protected set; } = "Current software language";
        public string TooltipShowUsefulHelpInfo { get; protected set; } = "Show useful help information";
        /// <summary>
        /// The 20-character limit is the same as the one EditScheme uses in Settings.
        /// </summary>
        [StringLocalization(MaxLength = 20)]
        public string EditSkippedList { get; protected set; } = "Edit skipped list";
        #region Warnings
        public string WarningAdminPrivileges { get; protected set; } = "This action requires administrative privileges to be performed. Run the program as an administrator.";
        public string WarningNotEnoughValidDataSupplied { get; protected set; } = "Not enough or not valid data";
        public string WarningBCWipeIsManagedByYourSystemAdmin { get; protected set; } = "BCWipe is managed by your system administrator.";
        /// <summary>
        /// The first argument is the description shown to translators, and it does not appear in
        /// the interface.
        /// </summary>
        [StringLocalization("Warning on Task Manager service side")]
        public string WarningTaskManager { get; protected set; } = "Task Manager service warning";
        public string ErrorLocalUserWipingPreventedJcm { get; protected set; } = "Local user wiping is prevented by JCM administrator!";
        /// <summary>
        /// With 'Saving' as the single argument the result is 'Saving could not have been
        /// processed.'; the argument opens the sentence, so it should be a capitalized word or
        /// phrase.
        /// </summary>
        [StringLocalization("Error of action could not be processed", Param0 = "action name")]
        public string ErrorActionCouldNotBeProcessed { get; protected set; } = "{0} could not have been processed.";
        /// <summary>
        /// {1} sits directly after 'starting' and directly before {0}, with no spaces in the text,
        /// so any spacing comes from the {1} argument; for example {0} = 'tool.exe' and {1} = ' '
        /// give 'Error starting tool.exe.'
        /// </summary>
        [StringLocalization("Error starting executable file", Param0 = "executable name", Param1 = "entity name")]
        public string ErrorStartingExecutable { get; protected set; } = "Error starting{1}{0}.";
        /// <summary>
        /// {0} and {1} are joined by one space, so record type 'Task' and property 'name' give
        /// 'Data must be specified: Task name.'
        /// </summary>
        [StringLocalization("Error about not selected record property", Param0 = "record type", Param1 = "record property")]
        public string ErrorNotSpecifiedRecordProperty { get; protected set; } = "Data must be specified: {0} {1}.";
        /// <summary>
        /// The attribute has a description but no Param entries, matching a text that has no format
        /// items.
        /// </summary>
        [StringLocalization("Error communicating with Task Manager service")]
        public string ErrorCommunicatingService { get; protected set; } = "Error communicating with Task Manager service.";
        #endregion
        /// <summary>
        /// ErrorTaskManager and WarningTaskManager differ only in their last word, 'message'
        /// against 'warning', so error and warning titles stay distinguishable.
        /// </summary>
        public string ErrorTaskManager { get; protected set; } = "Task Manager service message";
        /// <summary>
        /// The three help-file errors split the failure cases: file missing, path not valid, and a
        /// failure while opening; each needs its own translation.
        /// </summary>
        public string ErrorHelpFileNotFound { get; protected set; } = "Current language help file not found.";
        public string ErrorHelpFilePathNotValid { get; protected set; } = "Current language help file path is corrupt.";
        public string ErrorHelpFile { get; protected set; } = "Error opening current language help file.";
        /// <summary>
        /// Each dialog has its own 'Error showing ... dialog' key with no placeholder, so a new
        /// dialog needs a matching key here rather than a shared formatted one.
        /// </summary>
        public string ErrorShowingWipingSchemeEditorDialog { get; protected set; } = "Error showing wiping scheme editor dialog.";
        public string ErrorShowingDirtyRecordsDialog { get; protected set; } = "Error showing dirty records dialog.";
        public string ErrorShowingSkippedListEditorDialog { get; protected set; } = "Error showing skipped list editor dialog.";
        public string ErrorShowingLicenseDialog { get; protected set; } = "Error showing license dialog.";
        public string ErrorValueMustBePositiveInteger { get; protected set; } = "Value must be a positive integer.";
        /// <summary>
        /// The text names the next step, a click on Transparent Wiping, so it should stay in step
        /// with the TransparentWiping label further down.
        /// </summary>
        public string ErrorBCWipeAlreadyRunningTW { get; protected set; } = "BCWipe Task Manager is already running. Click Transparent Wiping to edit settings.";
        #region Home page
        /// <summary>
        /// OtherHistory shows 'Other activity', following the 'User activity' wording used for
        /// LocalHistory.
        /// </summary>
        public string Wipe { get; protected set; } = "Wipe";
        public string WipeAll { get; protected set; } = "Wipe all";
        public string OtherHistory { get; protected set; } = "Other activity";
        #region Computer state
        /// <summary>
        /// Total, Free, Reserved and Used are single words with no limit set, while ReservedSpace
        /// below is capped at 26 characters.
        /// </summary>
        public string Total { get; protected set; } = "Total";
        public string Free { get; protected set; } = "Free";
        public string Reserved { get; protected set; } = "Reserved";
        public string FreeSpace { get; protected set; } = "Free space";
        [StringLocalization(MaxLength = 26)]
        public string ReservedSpace { get; protected set; } = "Reserved space";
        /// <summary>
        /// The value leaves out the word 'space' and shows 'Reserved threshold'.
        /// </summary>
        public string ReservedSpaceThreshold { get; protected set; } = "Reserved threshold";
        public string Used { get; protected set; } = "Used"; 
        #endregion
        #endregion
        #region 'Wipe user activity' command
        public string SearchingRegistryForHistory { get; protected set; } = "Searching registry for history";
        public string WipeHistory { get; protected set; } = "Wipe history";
        /// <summary>
        /// WipeInternetHistory and WipeLocalHistory share the 35-character limit, so a translation
        /// of either must fit the same width.
        /// </summary>
        [StringLocalization(MaxLength = 35)]
        public string WipeInternetHistory { get; protected set; } = "Wipe browser history";
        [StringLocalization(MaxLength = 35)]
        public string WipeLocalHistory { get; protected set; } = "Wipe user activity";
        #endregion
        #region 'Delete with wiping' command
        /// <summary>
        /// DeleteWithWiping has no limit set, unlike the other command names around it.
        /// </summary>
        public string DeleteWithWiping { get; protected set; } = "Delete with wiping";
        #endregion
        #region 'Wipe free space' command
        /// <summary>
        /// WipeFreeSpace is capped at 31 characters, four fewer than the two history commands
        /// above.
        /// </summary>
        [StringLocalization(MaxLength = 31)]
        public string WipeFreeSpace { get; protected set; } = "Wipe free space";
        /// <summary>
        /// The longer WipeVolumeFreeSpace has no limit, so it is not a drop-in replacement for
        /// WipeFreeSpace where the limit applies.
        /// </summary>
        public string WipeVolumeFreeSpace { get; protected set; } = "Wipe volume free space";
        #endregion

        #region Task settings
        public string WipingTask { get; protected set; } = "Wiping task";
        public string Status { get; protected set; } = "Status";
        public string TaskName { get; protected set; } = "Task name";
        public string Schedule { get; protected set; } = "Schedule";
        public string WipingOptions { get; protected set; } = "Wiping options";
        public string WipingScheme { get; protected set; } = "Wiping scheme";
        public string StartTime { get; protected set; } = "Start time";
        public string AtSetTime { get; protected set; } = "At set time";
        #region 'Wipe user activity' command
        /// <summary>
        /// SearchRegistry is a command label and SearchingRegistryForHistory a progress text; they
        /// are separate keys with different grammar.
        /// </summary>
        public string SearchRegistry { get; protected set; } = "Search Registry for history";
        /// <summary>
        /// AddKey is held to 15 characters while AddRegistryKey in the tooltips region has no
        /// limit, so the two are not interchangeable.
        /// </summary>
        [StringLocalization(MaxLength = 15)]
        public string AddKey { get; protected set; } = "Add key";
        public string AdditionalRegistryKeys { get; protected set; } = "Additional Registry Keys";
        #endregion
        #region 'Delete with wiping' command
        [StringLocalization(MaxLength = 14)]
        public string AddFolderPath { get; protected set; } = "Add folder/path";
        public string FolderPath1 { get; protected set; } = "Folder/path";
        /// <summary>
        /// The 13-character limit is one above the 12 characters of 'Include only'.
        /// </summary>
        [StringLocalization(MaxLength = 13)]
        public string IncludeOnly { get; protected set; } = "Include only";
        /// <summary>
        /// AddSingleFile and AddFolderWithFilter are the two ways to add a record here; AddFile and
        /// AddFolder near the end hold shorter wording as separate keys.
        /// </summary>
        public string AddSingleFile { get; protected set; } = "Add single file";
        public string AddFolderWithFilter { get; protected set; } = "Add folder with include/exclude filter";
        /// <summary>
        /// EditDwwRecord and RemoveDwwRecord show plain 'Edit record' and 'Remove record'; the Dww
        /// in their names does not appear on screen.
        /// </summary>
        public string EditDwwRecord { get; protected set; } = "Edit record";
        public string RemoveDwwRecord { get; protected set; } = "Remove record";
        /// <summary>
        /// ImportListFromTextFile and the later ImportFileList are separate keys, so one can be
        /// reworded without touching the other.
        /// </summary>
        public string ImportListFromTextFile { get; protected set; } = "Import list from text file";
        #endregion
        #region 'Wipe free space' command
        #endregion
        #region Tooltips
        #region History
        /// <summary>
        /// Each tooltip here explains one command, TooltipSearchRegistry for SearchRegistry and
        /// TooltipAddKey for AddKey, so changing a command's meaning means revising its tooltip
        /// too.
        /// </summary>
        public string TooltipSearchRegistry { get; protected set; } = "Search Registry for additional user activity history and add results if present";
        public string TooltipAddKey { get; protected set; } = "Manually add Registry key";
        #endregion
        #region Delete with wiping
        /// <summary>
        /// {0} gets the directory and {1} an error message placed at the very end, so the message
        /// supplies its own closing punctuation; 'C:\Temp' and 'Access denied.' give 'Directory
        /// path: C:\Temp is invalid to use for deleting with wiping. Access denied.'
        /// </summary>
        [StringLocalization(Description = "Warning about invalid DWW folder path", Param0 = "directory path", Param1 = "error message")]
        public string WarningInvalidDwwFolder { get; protected set; } = "Directory path: {0} is invalid to use for deleting with wiping. {1}";
        /// <summary>
        /// The file name 'list.txt' gives 'File list.txt does not contain valid file paths.'
        /// </summary>
        [StringLocalization(Description = "Warning about file not containing valid file paths", Param0 = "file")]
        public string WarningFileValidFilePaths { get; protected set; } = "File {0} does not contain valid file paths.";
        #endregion
        #region Wipe free space
        #endregion
        #endregion
        #endregion
        #region Tasks
        /// <summary>
        /// The user name 'Operator' gives 'Task of this type does not exist in any task set of user
        /// Operator.'
        /// </summary>
        [StringLocalization(Description = "Error about task of this type does not exist in any task set of user", Param0 = "user")]
        public string ErrorNoTaskOfUser { get; protected set; } = "Task of this type does not exist in any task set of user {0}.";
        public string TaskBeingAdded { get; protected set; } = "Task being added...";
        #region Task state
        /// <summary>
        /// Pairs such as Started and IsNotStarted, or Stopping and Stopped, need clearly different
        /// translations so a list of task states reads without ambiguity.
        /// </summary>
        public string TaskStateUpdating { get; protected set; } = "Updating";
        public string TaskStateNoStatus { get; protected set; } = "No status";
        public string TaskStateAssigned { get; protected set; } = "Assigned";
        public string TaskStateModified { get; protected set; } = "Modified";
        public string TaskStateDeleted { get; protected set; } = "Deleted";
        public string TaskStateError { get; protected set; } = "Error";
        public string TaskStateQueued { get; protected set; } = "Queued";
        public string TaskStateQueuedAsap { get; protected set; } = "Queued ASAP";
        public string TaskStateStarted { get; protected set; } = "Started";
        public string TaskStateIsNotStarted { get; protected set; } = "Is not started";
        /// <summary>
        /// These texts match Paused above but are separate keys, so each can be translated on its
        /// own.
        /// </summary>
        public string TaskStatePaused { get; protected set; } = "Paused";
        public string TaskStateResumed { get; protected set; } = "Resumed";
        public string TaskStateStopping { get; protected set; } = "Stopping";
        public string TaskStateStopped { get; protected set; } = "Stopped";
        public string TaskStateFinished { get; protected set; } = "Finished";
        public string TaskStateDetails { get; protected set; } = "Details";
        public string TaskStateCancelled { get; protected set; } = "Cancelled";
        /// <summary>
        /// TaskStateStarting and TaskSetRunning end in an ellipsis, unlike the other states, which
        /// marks them as work still going on.
        /// </summary>
        public string TaskStateStarting { get; protected set; } = "Starting...";
        public string TaskSetRunning { get; protected set; } = "Running...";
        public string TaskSetFinished { get; protected set; } = "Task finished";
        /// <summary>
        /// TaskSetFinished above takes no name; this one does, so 'Nightly' gives 'Task Nightly
        /// finished.'
        /// </summary>
        [StringLocalization(Param0 = "task name")]
        public string TaskSetFinishedSuccessfully { get; protected set; } = "Task {0} finished.";
        /// <summary>
        /// Several command keys here show different words from their names: AddTaskSet shows 'Add
        /// task', ViewTaskSet 'Properties', RunNow 'Start' and DeleteTaskSet 'Delete task(s)'.
        /// </summary>
        public string AddTaskSet { get; protected set; } = "Add task";
        public string NewTask { get; protected set; } = "New task";
        public string ViewTaskSet { get; protected set; } = "Properties";
        public string EditTaskSet { get; protected set; } = "Edit the task";
        public string CreateTaskSetCopy { get; protected set; } = "Create copy";
        public string RunNow { get; protected set; } = "Start";
        /// <summary>
        /// The '(s)' lets one text serve one or many selected tasks, so no plural form has to be
        /// chosen in code.
        /// </summary>
        public string DeleteTaskSet { get; protected set; } = "Delete task(s)";
        public string ViewLogFile { get; protected set; } = "View log file";
        /// <summary>
        /// Each tooltip in this run matches a command key above it, so changing what a command does
        /// means updating its tooltip text as well.
        /// </summary>
        public string TooltipAddTaskSet { get; protected set; } = "Add new wiping task";
        public string TooltipViewTaskSet { get; protected set; } = "Selected task properties";
        public string TooltipEditTaskSet { get; protected set; } = "Edit selected task";
        public string TooltipCreateTaskSetCopy { get; protected set; } = "Create selected task copy";
        public string TooltipRunNow { get; protected set; } = "Run selected task";
        /// <summary>
        /// TooltipStop has no command key in this list; the stop texts StopTaskSet and StopEntity
        /// sit in the next region.
        /// </summary>
        public string TooltipStop { get; protected set; } = "Stop selected task";
        public string TooltipDeleteTaskSet { get; protected set; } = "Delete selected task(s)";
        /// <summary>
        /// TooltipViewTaskLogFile and TooltipViewLogFile differ only by the word 'selected' and are
        /// kept as separate keys.
        /// </summary>
        public string TooltipViewTaskLogFile { get; protected set; } = "View task log file";
        public string TooltipViewLogFile { get; protected set; } = "View selected task log file";
        #endregion

        #region Tooltips and hints
        public string AddRegistryKey { get; protected set; } = "Add registry key";
        public string EnterRegistryValue { get; protected set; } = "Enter registry value";
        public string EnterRegistryKeyDisplayName { get; protected set; } = "Enter key display name";
        public string StartTaskSet { get; protected set; } = "Start the task";
        public string StopTaskSet { get; protected set; } = "Stop the task";
        public string PauseTaskSet { get; protected set; } = "Pause the task";
        /// <summary>
        /// The entity type 'task' gives 'Stop the task', the same as StopTaskSet, so StopEntity
        /// lets other entity types share one key.
        /// </summary>
        [StringLocalization(Param0 = "entity type")]
        public string StopEntity { get; protected set; } = "Stop the {0}";
        public string AnotherTaskSetIsRunning { get; protected set; } = "Another task is running";
        public string TotalEstimatedTime { get; protected set; } = "Total estimated time";
        public string NextExecutionTime { get; protected set; } = "Next execution time";
        /// <summary>
        /// The 32-character limit leaves one spare character over the 31 of 'Calculating next
        /// execution time'.
        /// </summary>
        [StringLocalization(MaxLength = 32)]
        public string CalculatingTaskNextExecutionTime { get; protected set; } = "Calculating next execution time";
        public string SavingVolumesReservedSpace { get; protected set; } = "Saving volumes reserved space";
        public string CalculatingEstimatedTime { get; protected set; } = "Calculating estimated time";
        /// <summary>
        /// 'folder' and 'Documents' give "within 'folder' Documents"; {0} is quoted inside the text
        /// and {1} is not.
        /// </summary>
        [StringLocalization(Param0 = "entity type", Param1 = "entity name")]
        public string WithinItem { get; protected set; } = "within '{0}' {1}";
        /// <summary>
        /// The four Include texts each embed a command name, such as 'Wipe user activity' from
        /// WipeLocalHistory, so renaming a command text needs the matching Include text updated to
        /// match.
        /// </summary>
        public string IncludeWipeLocalHistoryTask { get; protected set; } = "Include Wipe user activity command";
        public string IncludeWipeInternetHistoryTask { get; protected set; } = "Include Wipe browser history command";
        public string IncludeDeleteWithWipingTask { get; protected set; } = "Include Delete with wiping command";
        public string IncludeWipeFreeSpaceTask { get; protected set; } = "Include Wipe free space command";
        /// <summary>
        /// TooltipTaskActions repeats the 'wiping commands' wording of Actions, so the two should
        /// change together.
        /// </summary>
        public string TooltipTaskActions { get; protected set; } = "Task wiping commands";
        public string TooltipTaskSchedule { get; protected set; } = "Task schedule";
        public string TooltipTaskWipingOptions { get; protected set; } = "Task wiping options";
        public string TooltipSaveTaskSet { get; protected set; } = "Save task settings";
        public string TooltipStopTaskSet { get; protected set; } = "Stop execution";
        public string TooltipTaskAdvanced { get; protected set; } = "Advanced task setting";
        /// <summary>
        /// The text speaks of the schedule being set as soon as possible, so it is translated from
        /// that wording and not from the key name.
        /// </summary>
        public string TooltipSaveAndStartTask { get; protected set; } = "Current schedule is set as soon as possible";
        /// <summary>
        /// The text ties file slack wiping to the Wipe free space command, so it should stay in
        /// step with the FileSlacks and WipeFreeSpace labels.
        /// </summary>
        public string TooltipFileSlacks { get; protected set; } = "File slacks wiping can only be disabled for Wipe free space command";
        public string TooltipOpenWipingSchemeEditor { get; protected set; } = "Open wiping scheme editor";
        public string TooltipEditExcludeListConfiguration { get; protected set; } = "Edit advanced exclude list configuration";
        /// <summary>
        /// The skipped list is described as applying only to the Wipe free space command. Its
        /// editor texts are above in this region.
        /// </summary>
        public string HintSkippedList { get; protected set; } = "Only applies to Wipe free space";
        /// <summary>
        /// The hint quotes the Registry Editor item 'Copy Key Name', which is Windows wording, so a
        /// translation should use the term the user's Windows shows.
        /// </summary>
        public string HintAddRegistryKey { get; protected set; } = "Enter key name. You can right-click the key in the left tree of Registry Editor, then choose 'Copy Key Name' and paste it into text field";
        /// <summary>
        /// The text tells users that a blank value name means any value, so an empty field here is
        /// a valid choice and not missing data.
        /// </summary>
        public string HintAddRegistryValue { get; protected set; } = "Specify entered registry key value name (leave blank for any)";
        public string HintAddRegistryKeyName { get; protected set; } = "Enter key name under which it will be displayed";
        #endregion

        #region Warnings
        /// <summary>
        /// 'Nightly' and 5 give 'The task Nightly is running now, time left 5 min. ...'; {1} is
        /// followed by 'min', so the caller passes the minutes as a bare number.
        /// </summary>
        [StringLocalization(Description = "Warning about another task set is currently running", Param0 = "task set name", Param1 = "time left")]
        public string WarningAnotherTaskSetIsRunning { get; protected set; } = "The task {0} is running now, time left {1} min. To run the task please stop currently running task or wait for its completion.";
        /// <summary>
        /// {0} sits between the two sentences as their separator, so the caller supplies the break
        /// and a translation keeps {0} in that place.
        /// </summary>
        public string WarningAllSelectedTasksWillBeRemoved { get; protected set; } = "All selected tasks will be removed.{0}Do you want to continue this operation?";
        /// <summary>
        /// A confirmation question offering a stop, while ErrorTaskSetIsCurrentlyRunning below
        /// blocks editing instead.
        /// </summary>
        public string WarningTaskSetIsRunning { get; protected set; } = "Do you really want to stop the task?";
        #endregion

        #region Errors
        /// <summary>
        /// One text covers two causes, an invalid key or missing permission, so the user is not
        /// told which of them occurred.
        /// </summary>
        public string ErrorBadOrNotAllowedRegistryKey { get; protected set; } = "Registry key is invalid or current user does not have enough permissions to access it.";
        /// <summary>
        /// {0} is the container and {1} is the required item, for example "The task must contain at
        /// least one command."
        /// </summary>
        public string ErrorEmptyTaskSet { get; protected set; } = "The {0} must contain at least one {1}.";
        /// <summary>
        /// {0} is used twice, so both places get the same value. For example, "task" gives "Data of
        /// the task was modified but not saved. Save task before running."
        /// </summary>
        public string ErrorUnsavedTaskSet { get; protected set; } = "Data of the {0} was modified but not saved. Save {0} before running.";
        public string ErrorTaskSetIsCurrentlyRunning { get; protected set; } = "The task is currently running. Please stop the task first to proceed with editing.";
        /// <summary>
        /// Unlike ErrorUnsavedTaskSet, this text ends with a yes or no question, so it fits a
        /// confirmation rather than a plain error.
        /// </summary>
        public string ErrorUnsavedComputerState { get; protected set; } = "Data of the computer state was modified but not saved. Unsaved changes will be lost. Are you sure you want to proceed?";
        /// <summary>
        /// {0} is the entity whose log path is missing, for example "task".
        /// </summary>
        public string ErrorLogFileNotDefined { get; protected set; } = "Log file path of the {0} is not defined.";
        public string ErrorSelectDateTimeInTheFuture { get; protected set; } = "Please select a valid date/time in the future.";
        /// <summary>
        /// {0} is the quoted command name. The variant below has different wording and no closing
        /// period, so the two keys are not interchangeable.
        /// </summary>
        public string ErrorCommandNoRecordsSelected { get; protected set; } = "Please check at least one selection within the '{0}' command.";
        /// <summary>
        /// This variant says 'select' and 'item' instead of 'check' and 'selection'; 'Wipe free
        /// space' gives "Please select at least one item within the 'Wipe free space' command".
        /// </summary>
        public string ErrorCommandNoRecordsSelected1 { get; protected set; } = "Please select at least one item within the '{0}' command";
        #endregion
        #endregion
        #region Transparent wiping
        public string TransparentWiping { get; protected set; } = "Transparent wiping";
        public string AddException { get; protected set; } = "Add exception";
        public string RemoveException { get; protected set; } = "Remove exception";
        /// <summary>
        /// Include has no limit set, while Exclude below is held to 13 characters.
        /// </summary>
        public string Include { get; protected set; } = "Include";
        /// <summary>
        /// The limit matches the button width. Raising it without widening the button breaks the
        /// layout.
        /// </summary>
        [StringLocalization(MaxLength = 13)]// MaxLength to fit in button
        public string Exclude { get; protected set; } = "Exclude";
        /// <summary>
        /// The include and exclude texts come in file, folder and pattern pairs, so each pair
        /// should keep a matching structure after translation.
        /// </summary>
        public string IncludeFile { get; protected set; } = "Include file";
        public string ExcludeFile { get; protected set; } = "Exclude file";
        public string IncludeFolder { get; protected set; } = "Include folder";
        public string ExcludeFolder { get; protected set; } = "Exclude folder";
        public string IncludePattern { get; protected set; } = "Include pattern";
        public string ExcludePattern { get; protected set; } = "Exclude pattern";
        public string EnterPattern { get; protected set; } = "Enter pattern";
        public string EditPattern { get; protected set; } = "Edit pattern";
        public string FileFilter { get; protected set; } = "File filter";
        public string AppFilter { get; protected set; } = "Application filter";
        public string FileLocation { get; protected set; } = "File location";
        public string Exceptions { get; protected set; } = "Exceptions";
        /// <summary>
        /// WriteLog and ViewLog share the 14-character limit that Close also uses.
        /// </summary>
        [StringLocalization(MaxLength = 14)]// MaxLength to fit in button
        public string WriteLog { get; protected set; } = "Write log";
        [StringLocalization(MaxLength = 14)]// MaxLength to fit in button
        public string ViewLog { get; protected set; } = "View log";
        /// <summary>
        /// The key name says path but the text says 'pass'; the text is what appears on screen.
        /// </summary>
        public string VerifyTheLastPath { get; protected set; } = "Verify last pass";
        public string ShowIconInSystemTray { get; protected set; } = "Show icon in System tray";
        #region Information, warnings
        public string SavingTransparentWiping { get; protected set; } = "Saving transparent wiping settings";
        /// <summary>
        /// '(recommended)' is part of the value, so the recommendation travels with the
        /// translation.
        /// </summary>
        public string ExcludeWindowsUpdate { get; protected set; } = "Exclude files related to Windows Update (recommended)";
        public string ExcludeAntivirusSoftware { get; protected set; } = "Exclude files related to antivirus software";
        /// <summary>
        /// The 28-character limit equals the length of 'Auto configure from log file', so the
        /// English value has no spare room.
        /// </summary>
        [StringLocalization(MaxLength = 28)]
        public string AutoConfigureFromLogFile { get; protected set; } = "Auto configure from log file";
        /// <summary>
        /// The text says all deleted files and folders are wiped; the exceptions hint below
        /// describes how that set is narrowed.
        /// </summary>
        public string HintTransparentWiping { get; protected set; } = "Transparent wiping runs as a background process and wipes all deleted files and folders on the fly.";
        /// <summary>
        /// {0} appears before each dash item, so every list entry starts at the separator the
        /// caller passes in. A translation must keep one {0} per item.
        /// </summary>
        public string HintTransparentWipingExceptions { get; protected set; } = "Some files do not contain sensitive or personal information. No need to wipe them, system deletion is enough. You can optimize Transparent Wiping process by adding exceptions:{0}– files from selected locations,{0}– files deleted by some applications.";
        public string TooltipToggleTransparentWiping { get; protected set; } = "Toggle transparent wiping";
        /// <summary>
        /// The text states that ticking the checkbox restores predefined excludes over manual
        /// edits, so it fits a prompt shown before that change.
        /// </summary>
        public string WarningExceptionsEdited { get; protected set; } = "Exceptions have been manually edited. Setting the checkbox will restore predefined excludes. Are you sure you want to proceed?";
        /// <summary>
        /// This text and WarningSwapFileEncryptionRestart are identical but separate keys, so each
        /// feature's restart notice can be worded on its own.
        /// </summary>
        public string WarningTransparentWipingRestart { get; protected set; } = "Computer restart is required";
        public string WarningNotAllTWDataProvided { get; protected set; } = "All data necessary for transparent wiping is not provided. Transparent wiping configuration was not saved.";
        public string ErrorPatternBlank { get; protected set; } = "Pattern cannot be blank.";
        public string ErrorToUpdateTWData { get; protected set; } = "Failed to update transparent wiping data";
        public string ErrorStartingAutoConfigure { get; protected set; } = "Error starting automatic configure utility.";
        #endregion
        #endregion
        #region Swap file encryption
        public string SwapFileEncryption { get; protected set; } = "Swap file encryption";
        public string ReadMore { get; protected set; } = "Read more";
        /// <summary>
        /// RandomizeSwap shows a full sentence about filling the swap file with random data at the
        /// next Windows start, not the short word in its name.
        /// </summary>
        public string RandomizeSwap { get; protected set; } = "Fill swap file with random data next time Windows starts";
        public string EncryptionAlgorithm { get; protected set; } = "Encryption algorithm";
        public string SavingSwapFileEncryption { get; protected set; } = "Saving swap file encryption settings";
        public string HintSwapFileEncryption { get; protected set; } = "Windows uses a swap file to cache your most frequently accessed files. Enable Swap File Encryption to protect traces of your sensitive data.";
        public string TooltipToggleSwapFileEncryption { get; protected set; } = "Toggle swap file encryption";
        public string WarningSwapFileEncryptionRestart { get; protected set; } = "Computer restart is required";
        /// <summary>
        /// This text ends 'configuration not saved' while the transparent wiping one says 'was not
        /// saved'; as separate keys they may differ.
        /// </summary>
        public string WarningNotAllSfeDataProvided { get; protected set; } = "All data necessary for swap file encryption is not provided. Swap file encryption configuration not saved.";
        /// <summary>
        /// Argument {1} comes before {0} in this text. A translation may move them, but it must
        /// keep both indices.
        /// </summary>
        public string ErrorFailedToUpdateSfeData { get; protected set; } = "Failed to update swap file encryption data:{1}{0}";
        #endregion
        #region Settings
        public string Settings { get; protected set; } = "Settings";
        #region Text control
        [StringLocalization(MaxLength = 20)]
        public string EditScheme { get; protected set; } = "Edit scheme";
        public string MFTRecords { get; protected set; } = "MFT records";
        public string NTFSTransactionLogFile { get; protected set; } = "NTFS Transaction log file";
        public string FileSlacks { get; protected set; } = "File slacks";
        public string DirectorySlacks { get; protected set; } = "Directory slacks";
        public string UseSkippedList { get; protected set; } = "Use skipped list";
        public string ViewDirtyRecords { get; protected set; } = "View dirty records";
        public string LogFilesForTasks { get; protected set; } = "Log files for wiping tasks";
        public string WriteLogFileForAllTasks { get; protected set; } = "Write log files for all tasks";
        public string OpenSkippedListEditor { get; protected set; } = "Open skipped list editor";
        #endregion
        #region Messages
        /// <summary>
        /// The four FieldName texts are only labels; this class holds no translator data for them.
        /// </summary>
        public string FieldNameTranslatorName { get; protected set; } = "Translator name";
        public string FieldNameTranslatorWeb { get; protected set; } = "Translator web site";
        public string FieldNameTranslatorEmail { get; protected set; } = "Translator e-mail";
        public string FieldNameTranslationDate { get; protected set; } = "Translation date";
        public string RetrievingApplicationSettings { get; protected set; } = "Retrieving application settings";
        public string SavingApplicationSettings { get; protected set; } = "Saving application settings";
        public string WarningNotAllSettingsDataProvided { get; protected set; } = "All settings necessary are not provided. Settings not saved.";
        public string ErrorOpeningUpdateUtility { get; protected set; } = "Error opening update utility.";
        #endregion
        #endregion
        #region Computer state
        /// <summary>
        /// Drive and Drives are lower case singular and plural forms, so a caller joining a count
        /// picks one of them; the choice by count is not made here.
        /// </summary>
        public string Drive { get; protected set; } = "drive";
        public string Drives { get; protected set; } = "drives";
        public string Capacity { get; protected set; } = "Capacity";
        /// <summary>
        /// ToKeepFree and ToBeReserved share the 16-character limit, and 'To be reserved' at 14
        /// characters leaves 2 spare.
        /// </summary>
        [StringLocalization(MaxLength = 16)]
        public string ToKeepFree { get; protected set; } = "To keep free";
        [StringLocalization(MaxLength = 16)]
        public string ToBeReserved { get; protected set; } = "To be reserved";
        public string TotalDiskSpace { get; protected set; } = "Total disk space";
        public string CommonUnusedSpace { get; protected set; } = "Common unused space";
        public string ReservedClean { get; protected set; } = "Reserved clean";
        public string CurrentFreeSpace { get; protected set; } = "Current free space";
        /// <summary>
        /// TotalFreeSpace shows 'Free space', the same text as FreeSpace in the home page region,
        /// under a different key.
        /// </summary>
        public string TotalFreeSpace { get; protected set; } = "Free space";
        /// <summary>
        /// Eleven characters is tight, and translations often need abbreviation.
        /// </summary>
        [StringLocalization(MaxLength = 11)]
        public string TotalHistory { get; protected set; } = "Total history";
        public string MinimalFreeSpace { get; protected set; } = "Minimal free space";
        public string ManageReservedSpace { get; protected set; } = "Manage reserved space";
        public string HideNetworkMappedDrives { get; protected set; } = "Hide network mapped drives";
        public string EnableReservedSpace { get; protected set; } = "Enable reserved space";
        public string SelectAmountForFreeSpace { get; protected set; } = "Select the optimal amount of free space available for use - the rest will remain clean and guarded.";
        public string BCWipeSsdDiskDetected { get; protected set; } = "BCWipe - SSD drive detected";
        public string BCWipeOnSsdDrives { get; protected set; } = "BCWipe on SSD drives";
        public string RecommendedForThisDrive { get; protected set; } = "Recommended for this drive";
        public string DisableReservedSpace { get; protected set; } = "Disable reserved space";
        public string TooltipReservedSpace { get; protected set; } = "Manage system-wide volume reserved space settings";
        /// <summary>
        /// HintReservedSpace and HintReservedSpace2 hold the same text as separate keys.
        /// HintReservedSpace1 states the threshold rule: with 100 GB free and a 20 GB threshold, 80
        /// GB would be reserved, and the reserve shrinks if free space falls under 20 GB.
        /// </summary>
        public string HintReservedSpace { get; protected set; } = "Reserved space helps wiping free space faster next time and protects your SSD from wearing out.";
        public string HintReservedSpace1 { get; protected set; } = "Select the minimum amount of free space remaining after wiping (threshold), the rest will be reserved. Reserved space automatically reduces if current free space becomes lower than the threshold.";
        public string HintReservedSpace2 { get; protected set; } = "Reserved space helps wiping free space faster next time and protects your SSD from wearing out.";
        /// <summary>
        /// Reserved space is described as being saved together with the task, not on its own.
        /// </summary>
        public string WarningReservedSpace { get; protected set; } = "Computer state-wide volume reserved space will be saved only on task saving.";
        /// <summary>
        /// The value 10 gives 'Minimal free space recommendation - 10%. ...'; the percent sign
        /// follows {0}, so the argument is the bare number.
        /// </summary>
        [StringLocalization("Warning about too low free space for reserved space usage", Param0 = "minimal free space recommendation percent")]
        public string WarningReservedSpaceTooLowFreeSpace { get; protected set; } = "Minimal free space recommendation - {0}%. The use of reserved space is not recommended.";
        /// <summary>
        /// Description and MaxLength guide translators. 56 characters is the room left for the
        /// short warning.
        /// </summary>
        [StringLocalization("Warning about ssd detected short text", MaxLength = 56)]
        public string WarningSsdDetected { get; protected set; } = "Wiping Free Space is recommended!";
        /// <summary>
        /// The full text has no MaxLength, unlike the short form above.
        /// </summary>
        [StringLocalization("Warning about ssd detected full text")]
        public string WarningSsdDetected1 { get; protected set; } = "Some of the target files are residing on an SSD drive. While wiping a file will make it immediately undetectable for software recovery tools, wiping free space is recommended for extra protection against lower-level recovery attacks.";
        [StringLocalization("Warning about ssd detected suggestion.", MaxLength = 56, Param0 = "drive names")]
        public string WarningSsdDetected2 { get; protected set; } = "When this task finishes, run '{1}' for {0} from the Drives panel, or create a task to schedule it for later.";
        /// <summary>
        /// {0} is the disk and {1} is the command name quoted in the text. It carries the same
        /// argument pair as WarningSsdDetected2.
        /// </summary>
        public string WarningSsdDetected3 { get; protected set; } = "You can enable '{1}' for the {0} disk in the current wiping task, or schedule it for later.";
        public string ErrorReservedSpaceVolumeNotChecked { get; protected set; } = "Volume to manage reserved space on is not selected.";
        /// <summary>
        /// The 1GB figure is text only. Changing the actual limit needs this wording updated to
        /// match.
        /// </summary>
        public string ErrorTooSmallFreeSpaceForReserving { get; protected set; } = "Free space on drive is less than 1GB. It is too small for reserving.";
        #endregion
        #region New in 1.0.1
        /// <summary>
        /// AddFile, AddFolder and ImportFileList are shorter forms of earlier Add and Import texts,
        /// kept as their own keys.
        /// </summary>
        public string AddFile { get; protected set; } = "Add file";
        public string AddFolder { get; protected set; } = "Add folder";
        public string ImportFileList { get; protected set; } = "Import file list";
        public string DefaultLocation { get; protected set; } = "Default location";
        public string GoToJeticosStore { get; protected set; } = "Go to Jalsalio's Store.";
        #region Task state
        /// <summary>
        /// These states extend the task state group earlier in the class; each state is its own
        /// key, so a new state needs a key here too.
        /// </summary>
        public string TaskStateFailed { get; protected set; } = "Failed";
        public string TaskStateTerminated { get; protected set; } = "Terminated";
        public string TaskStateSkipped { get; protected set; } = "Skipped";
        public string TaskStateUpdateStarted { get; protected set; } = "Update started";
        #endregion
        public string Example { get; protected set; } = "Example";
        /// <summary>
        /// {0} is the command name, quoted in the text.
        /// </summary>
        public string ErrorNoDisksSelectedInCommand { get; protected set; } = "Please select at least one volume in '{0}' command.";
        /// <summary>
        /// LogFile is held to 16 characters, while ViewLogFile and LogFilesForTasks have no limit.
        /// </summary>
        [StringLocalization(MaxLength = 16)]
        public string LogFile { get; protected set; } = "Log file";
        /// <summary>
        /// {0} is the file path or name.
        /// </summary>
        public string ErrorFileNotAccesssible { get; protected set; } = "File {0} is not acсessible";
        public string InProgress { get; protected set; } = "In progress";
        /// <summary>
        /// WipeNtfsLog is a short command text, separate from the longer NTFSTransactionLogFile
        /// label in Settings.
        /// </summary>
        public string WipeNtfsLog { get; protected set; } = "Wipe NTFS log";
        /// <summary>
        /// The explicit IDisplayString members forward to the base class values through base.
        /// Callers that use the interface therefore get whatever the base holds, even if this class
        /// declares a member with the same name.
        /// </summary>
        string IDisplayString.SavingEntity => base.SavingEntity;

        /// <summary>
        /// A get-only expression body, so through IDisplayString this text can be read but not set.
        /// </summary>
        string IDisplayString.DeletingEntity => base.DeletingEntity;

        string IDisplayString.StartingEntity => base.StartingEntity;

        /// <summary>
        /// A new interface member of this kind needs its own explicit line like these, or callers
        /// using IDisplayString get no forwarded value.
        /// </summary>
        string IDisplayString.StoppingEntity => base.StoppingEntity;
        #region New in 1.0.1
        #region SFE
        /// <summary>
        /// Lower case like Drive and Error, so it reads inside a longer line rather than as a
        /// heading.
        /// </summary>
        public string Disconnected { get; protected set; } = "disconnected";
        #endregion
        #endregion
        #endregion
    }
}
