/*
 * Holds the English default wording for a desktop wiping program's labels, tooltips, hints,
 * warnings, errors and {n} format templates, one string property per text, and replaces them with
 * a translation on request. Stored properties start from their initializers, so a new instance
 * shows English until ApplyLocalization runs. That method finds a translation file by directory
 * name and loads it into one dictionary. It passes the dictionary first to the shared-strings
 * loader and then to StringLocalizer for this instance, reads the file's extra properties, then
 * switches the help file name. Many properties carry attributes recording translator notes,
 * placeholder meanings and MaxLength values.
 */
using Jalsalio.UI.BCWipe.Shared.BCWipe.Utils;
using Jalsalio.UI.BCWipe.Shared.Utils;
using Jalsalio.UI.Resources.Strings;
using Jalsalio.UI.Resources.Strings.Localization;
using Jalsalio.UI.Utils.Exceptions;
using Jalsalio.UI.Windows.Diagnostics;
using System;
using System.IO;
using System.Reflection;

namespace Jalsalio.UI.BCWipe.Shared
{
	/// <summary>
	/// Shares its simple name with the base it extends, so the base is written with its full
	/// namespace. HelpFile, read at the end of ApplyLocalization, is not declared here and comes
	/// from that base. A property below is named System, so a name like System.IO.Path written
	/// inside this class would bind to that string property first. The file reaches Exception and
	/// the other framework types through its using directives, and a fully qualified framework name
	/// inside this class would need the global:: prefix.
	/// </summary>
	public class DisplayString : Jalsalio.UI.Resources.Strings.DisplayString
	{
		/// <summary>
		/// The three name properties starting here, WipeFreeSpaceNoun and Ssd are the only members
		/// carrying NonSerializableAtrribute; a new member that should be treated like them needs
		/// the marker added by hand.
		/// </summary>
		[NonSerializableAtrribute]
		public string BCWipe { get; protected set; } = "BCWipe";

		[NonSerializableAtrribute]
		public string PrivacyGuard { get; protected set; } = "BCWipe Privacy Guard";

		/// <summary>
		/// PrivacyGuard1 is the short form of the name held by PrivacyGuard, without the leading
		/// product word.
		/// </summary>
		[NonSerializableAtrribute]
		public string PrivacyGuard1 { get; protected set; } = "Privacy Guard";

		/// <summary>
		/// Entity nouns come in several forms. TaskSet gives 'task' in lower case for use inside a
		/// sentence, TaskSetCapsStart gives 'Task' to start one, and TaskSets gives 'task(s)' when
		/// the count may be one or more.
		/// </summary>
		public string ComputerState { get; protected set; } = "computer state";
		public string TaskSet { get; protected set; } = "task";
		public string TaskSetCapsStart { get; protected set; } = "Task";
		public string TaskSets { get; protected set; } = "task(s)";
		/// <summary>
		/// The displayed words do not follow the property names: Task reads 'command', while the
		/// task itself is TaskSet, so choose a property by its text rather than its name.
		/// </summary>
		public string Task { get; protected set; } = "command";
		public string WipingScheme { get; protected set; } = "wiping scheme";
		public string WipingSchemeCapsStart { get; protected set; } = "Wiping scheme";
		public string WipingSchemes { get; protected set; } = "wiping schemes";
		public string BCWipeTWProperties { get; protected set; } = "BCWipe Transparent wiping properties";

		/// <summary>
		/// These license lines are fixed sentences without placeholders, unlike
		/// ErrorEnterpriseLicenseNeeded further down, which takes a name as {0}.
		/// </summary>
		public string ForEnterpriseSalesPleaseContact { get; protected set; } = "DoD, DoE, and NIST wiping schemes are available exclusively with the Enterprise license.";

		public string JalsalioEnterpriseSales { get; protected set; } = "Get BCWipe for business use";

		public string EachEndpointMustBeCoveredLicense { get; protected set; } = "Each endpoint where BCWipe is used must be covered with its own license.";

		public string SystemEventRaised { get; protected set; } = "System event raised";
		public string WarningServiceTerminated { get; protected set; } = "Task Manager was terminated. The application will now exit. You have unsaved data changes.";
		public string WarningJcmManaged { get; protected set; } = "BCWipe is installed as client software, managed by Jalsalio Central Manager.";
		public string WarningDemoMode { get; protected set; } = "Purchase license to unlock full version of BCWipe.";
		public string ErrorBCWipeServiceCouldNotStart { get; protected set; } = "BCWipe service could not start. Please reinstall the software.";
		/// <summary>
		/// The \n\n in the literal splits the message into two paragraphs with a blank line between
		/// them; the same escape appears in HintTransparentWipingExceptions and
		/// WarningRestorePointsDetected.
		/// </summary>
		public string ErrorDemoWipingSchemes { get; protected set; } = "The trial version of BCWipe features one-pass wiping schemes only.\n\nTo unlock more effective wiping schemes, please purchase a license from our online store (home use only).";

		public string UpdateNow { get; protected set; } = "Update now";
		public string UpdateSoftwareNow { get; protected set; } = "Update software now";
		public string DownloadAndInstallAutomatically { get; protected set; } = "Download and install automatically";
		public string OpenBCAutomaticUpdateUtility { get; protected set; } = "Open BC Automatic Update utility";
		public string AutomaticUpdate { get; protected set; } = "Automatic update";

		public string CustomRegistryKeys { get; protected set; } = "Custom Registry keys";
		public string FileNamesOrPattern { get; protected set; } = "File names or patterns";
		public string Filters { get; protected set; } = "Filters";
		public string Volume { get; protected set; } = "Volume";
		public string LocalUser { get; protected set; } = "Local user";
		public string SystemUser { get; protected set; } = "System user";

		// Scheduler tasks repetition known periods
		public string Once { get; protected set; } = "Once";
		public string Daily { get; protected set; } = "Daily";
		public string Weekly { get; protected set; } = "Weekly";
		public string Monthly { get; protected set; } = "Monthly";
		/// <summary>
		/// AtUserLogon, AtStartup and AtUserLogoffShutdown name trigger events rather than repeat
		/// intervals like Once through Monthly above them.
		/// </summary>
		public string AtUserLogon { get; protected set; } = "At user logon";
		public string AtStartup { get; protected set; } = "At startup";
		public string AtUserLogoffShutdown { get; protected set; } = "At user logoff/shutdown";

		/// <summary>
		/// Duration choices keep the number inside the text, so '2 weeks' is one stored phrase with
		/// digits and unit together, not built from a count.
		/// </summary>
		public string TwoWeeks { get; protected set; } = "2 weeks";
		public string OneMonth { get; protected set; } = "1 month";
		public string ThreeMonths { get; protected set; } = "3 months";
		public string SixMonths { get; protected set; } = "6 months";

		// Software Types, used in inculde/exclude options
		public string GoogleChrome { get; protected set; } = "Google Chrome";

		// Storage Types
		public string System { get; protected set; } = "System";
		public string Removable { get; protected set; } = "Removable";
		public string Fixed { get; protected set; } = "Fixed";
		public string Network { get; protected set; } = "Network";

		// Common Display Strings
		public string TemporaryFiles { get; protected set; } = "Temporary files";
		public string RecycleBin { get; protected set; } = "Recycle bin";
		public string InternetFiles { get; protected set; } = "Internet files";
		/// <summary>
		/// More names that differ from their text: DrivesOverview reads 'Drives', LocalHistory
		/// 'User activity', InternetHistory 'Browser history', Actions 'Wiping commands' and
		/// Requesting 'Retrieving'.
		/// </summary>
		public string DrivesOverview { get; protected set; } = "Drives";
		public string LocalHistory { get; protected set; } = "User activity";
		public string InternetHistory { get; protected set; } = "Browser history";
		public string RefreshInformation { get; protected set; } = "Refresh information";
		public string Actions { get; protected set; } = "Wiping commands";
		public string Requesting { get; protected set; } = "Retrieving";
		/// <summary>
		/// Paused here and TaskStatePaused further down hold the same English word as two separate
		/// properties, so editing one leaves the other unchanged.
		/// </summary>
		public string Paused { get; protected set; } = "Paused";
		public string Calculated { get; protected set; } = "Calculated...";
		public string Threshold { get; protected set; } = "Threshold";
		public string EstimatedTime { get; protected set; } = "Estimated time";
		public string SelectLogFilesLocation { get; protected set; } = "Select the default location for log files:";
		public string DoNotWarnMoreAboutThisRequest { get; protected set; } = "Do not warn more about this request";
		public string ViewMode { get; protected set; } = "View mode";
		public string EditMode { get; protected set; } = "Edit mode";
		public string ShowThisMessageNextTime { get; protected set; } = "Show this message next time";
		public string DeleteLogFilesOlderThan { get; protected set; } = "Delete log files older than";
		public string ManagedByJcmAdmin { get; protected set; } = "Managed by JCM administrator";

		public string ViewFiles { get; protected set; } = "View files";
		/// <summary>
		/// MaxLength values below are recorded on StringLocalizationAttribute beside each property;
		/// here the English default is 27 characters against a limit of 45.
		/// </summary>
		[StringLocalizationAttribute(MaxLength = 45)]
		public string SearchRegistry { get; protected set; } = "Search Registry for history";
		/// <summary>
		/// 'Add key' uses 7 of its 15 characters.
		/// </summary>
		[StringLocalizationAttribute(MaxLength = 15)]
		public string AddKey { get; protected set; } = "Add key";
		public string AdditionalRegistryKeys { get; protected set; } = "Additional Registry Keys";
		public string FolderPath1 { get; protected set; } = "Folder/path";
		/// <summary>
		/// 'Include only' is 12 characters against a MaxLength of 13, leaving one character of
		/// room.
		/// </summary>
		[StringLocalizationAttribute(MaxLength = 13)]
		public string IncludeOnly { get; protected set; } = "Include only";
		public string AddSingleFile { get; protected set; } = "Add specific file(s)";
		[StringLocalizationAttribute(MaxLength = 14)]
		public string AddFolderPath { get; protected set; } = "Add folder/path";
		public string AddFolderWithFilter { get; protected set; } = "Add folder with include/exclude filter";
		public string EditDwwRecord { get; protected set; } = "Edit record";
		public string RemoveRecord { get; protected set; } = "Remove record";
		public string ImportListFromTextFile { get; protected set; } = "Import list from text file";

		public string TextFiles { get; protected set; } = "Text files";
		public string Applications { get; protected set; } = "Applications";

		public string TooltipShowUsefulHelpInfo { get; protected set; } = "Show useful help information";
		/// <summary>
		/// TooltipSearchRegistry and TooltipAddKey hold the longer hover text for the
		/// SearchRegistry and AddKey labels above; unlike those labels they carry no MaxLength.
		/// </summary>
		public string TooltipSearchRegistry { get; protected set; } = "Search Registry for additional user activity history and add results if present";
		public string TooltipAddKey { get; protected set; } = "Manually add Registry key";

		/// <summary>
		/// 'Edit skipped list' is 17 of 32 characters.
		/// </summary>
		[StringLocalizationAttribute(MaxLength = 32)]
		public string EditSkippedList { get; protected set; } = "Edit skipped list";
		public string WarningBCWipeIsManagedByYourSystemAdmin { get; protected set; } = "BCWipe is managed by your system administrator.";
		/// <summary>
		/// Here the attribute's note is passed as a positional argument instead of through
		/// Description =. Both forms occur in this class, sometimes together with named Param or
		/// MaxLength values.
		/// </summary>
		[StringLocalizationAttribute("Warning on Task Manager service side")]
		public string WarningTaskManager { get; protected set; } = "Task Manager service warning";
		public string ErrorLocalUserWipingPreventedJcm { get; protected set; } = "Local user wiping is prevented by JCM administrator!";
		[StringLocalizationAttribute("Error communicating with Task Manager service")]
		public string ErrorCommunicatingService { get; protected set; } = "Error communicating with Task Manager service.";
		public string ErrorTaskManager { get; protected set; } = "Task Manager service message";
		public string ErrorShowingWipingSchemeEditorDialog { get; protected set; } = "Error showing wiping scheme editor dialog.";
		public string ErrorShowingDirtyRecordsDialog { get; protected set; } = "Error showing dirty records dialog.";
		public string ErrorShowingSkippedListEditorDialog { get; protected set; } = "Error showing skipped list editor dialog.";
		public string ErrorShowingLicenseDialog { get; protected set; } = "Error showing license dialog.";
		public string ErrorBCWipeAlreadyRunningTW { get; protected set; } = "BCWipe Task Manager is already running. Click Transparent Wiping to edit settings.";

		/// <summary>
		/// Takes two arguments in order, the path and then an error text that follows the sentence;
		/// ("D:\Data", "Access is denied.") gives "Directory path: D:\Data is invalid to use for
		/// deleting with wiping. Access is denied."
		/// </summary>
		[StringLocalizationAttribute(Description = "Warning about invalid DWW directory path", Param0 = "directory path", Param1 = "error message")]
		public string WarningInvalidDwwFolder { get; protected set; } = "Directory path: {0} is invalid to use for deleting with wiping. {1}";
		/// <summary>
		/// One argument fills {0}; with 'list.txt' it gives "File list.txt does not contain valid
		/// file paths."
		/// </summary>
		[StringLocalizationAttribute(Description = "Warning about file not containing valid file paths", Param0 = "file")]
		public string WarningFileValidFilePaths { get; protected set; } = "File {0} does not contain valid file paths.";

		// Error/Information Messages
		[StringLocalizationAttribute(Description = "Error about task of this type does not exist in any task set of user", Param0 = "user")]
		public string ErrorNoTaskOfUser { get; protected set; } = "Task of this type does not exist in any task set of user {0}.";

		/// <summary>
		/// Applies translation from file to all its available strings
		/// </summary>
		/// <param name="localizationDirName">Name of localization directory - different for service, tray, GUI interactions</param>
		public void ApplyLocalization(string localizationDirName)
		{
			// Declared before the try so the later calls can use it. If GetLocalizationFilePath
			// fails with any exception other than FileNotFoundException, that exception leaves
			// this method as it is, neither logged nor wrapped here, and no later step runs.
			string localizationFilePath = null;
			try
			{
				// Get the software localization file path
				localizationFilePath = BCWipeSoftware.GetLocalizationFilePath(localizationDirName);
			}
			catch (FileNotFoundException e)
			{
				// The original exception is logged before it is wrapped, so its details reach the
				// debug log even if a caller only shows the new message.
				DebugLogger.Instance.Log(e, false, 30);
				// Thrown before the help file name is touched, so a missing file leaves
				// HelpUtils.MainAppHelpFileName at whatever value it had before the call.
				throw new SoftwareException("Error applying selected localization. Localization file does not exist.", e);
			}

			// Help file name should be in English. Save the application default .chm file name for tooltips
			HelpUtils.MainAppHelpFileName = "BCWipe.chm";

			// Declared outside the try so the finally block can see it; it stays null when
			// LoadLocalizationFile throws, and the reset is then skipped. By this point the help
			// file name already holds the fixed English default, so any failure below leaves that
			// default rather than an earlier translated name.
			Dictionary localizationDictionary = null;
			// The steps depend on their order: the dictionary must exist before the shared loader
			// and StringLocalizer use it. The help file name switches to the inherited HelpFile
			// only after every earlier step has returned. Nothing here restores values changed by
			// earlier steps when a later one fails, so they stay changed.
			try
			{
				// Load the selected localization file to be applied up to the right program part
				localizationDictionary = StringLocalizer.LoadLocalizationFile(localizationFilePath);

				// Load the translations of the shared language strings
				BCWipeSharedSoftware.LoadLocalizationTranslation(localizationDictionary);

				// Update the field values and content with strings from the file
				StringLocalizer.LocalizeUsingLoadedDictionary(this, localizationDictionary);

				// Read extra localization info (if any localization property fields exist, such as translator's name, etc.)
				StringLocalizer.ReadLocalizationProperties(this, localizationFilePath);

				// Update help file name so it would be used for tooltips
				HelpUtils.MainAppHelpFileName = HelpFile;
			}
			catch (SoftwareException e)
			{
				// A SoftwareException from any step is wrapped in a new one with a
				// missing-component message, so the caller receives two nested SoftwareExceptions,
				// the inner one carrying the first message.
				DebugLogger.Instance.Log(e, false, 30);
				throw new SoftwareException("Error applying selected localization. Software component is missing.", e);
			}
			catch (TargetInvocationException e)
			{
				// TargetInvocationException is the wrapper .NET reflection throws when an invoked
				// member fails; the real cause sits in its InnerException, one level below the
				// SoftwareException built here.
				DebugLogger.Instance.Log(e, false, 30);
				throw new SoftwareException("Error applying selected localization.", e);
			}
			catch (Exception e)
			{
				// Any other exception also leaves as a SoftwareException, so callers of this block
				// handle one type. This general clause has to come after the specific ones,
				// because C# rejects a catch clause that an earlier, broader clause already
				// covers.
				DebugLogger.Instance.Log(e, false, 30);
				throw new SoftwareException("Error applying selected localization.", e);
			}
			finally
			{
				// Runs on success and also after a catch block has thrown; the null check skips
				// the reset when the dictionary never loaded. An exception thrown by the reset
				// itself would replace any exception already on its way to the caller.
				if (localizationDictionary != null)
					StringLocalizer.ResetLocalizationDictionary(localizationDictionary);
			}
		}

		/// <summary>
		/// TaskBeingAdded and the TaskState labels are fixed status words; four more, from
		/// TaskStateFailed to TaskStateUpdateStarted, appear further down.
		/// </summary>
		public string TaskBeingAdded { get; protected set; } = "Task being added...";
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
		public string TaskStatePaused { get; protected set; } = "Paused";
		public string TaskStateResumed { get; protected set; } = "Resumed";
		public string TaskStateStopping { get; protected set; } = "Stopping";
		public string TaskStateStopped { get; protected set; } = "Stopped";
		public string TaskStateFinished { get; protected set; } = "Finished";
		public string TaskStateDetails { get; protected set; } = "Details";
		public string TaskStateCancelled { get; protected set; } = "Cancelled";
		/// <summary>
		/// Like TaskBeingAdded, TaskStateStarting ends in '...', unlike the other state words.
		/// </summary>
		public string TaskStateStarting { get; protected set; } = "Starting...";

		public string TaskSetRunning { get; protected set; } = "Running...";
		/// <summary>
		/// TaskSetFinished is a standalone label; MessageTaskSetFinished below adds the task's
		/// name.
		/// </summary>
		public string TaskSetFinished { get; protected set; } = "Task finished";
		/// <summary>
		/// The quotes are escaped in the literal and become part of the text, so the name 'Nightly'
		/// gives: Task "Nightly" finished.
		/// </summary>
		[StringLocalizationAttribute(Param0 = "task name")]
		public string MessageTaskSetFinished { get; protected set; } = "Task \"{0}\" finished.";

		public string AddTaskSet { get; protected set; } = "Add wiping task";
		public string NewTask { get; protected set; } = "New task";
		/// <summary>
		/// ViewTaskSet reads 'Properties' and RunNow reads 'Start', so these labels again differ
		/// from their names; each of these has a Tooltip property with the same suffix just below.
		/// </summary>
		public string ViewTaskSet { get; protected set; } = "Properties";
		public string EditTaskSet { get; protected set; } = "Edit the task";
		public string CreateTaskSetCopy { get; protected set; } = "Create copy";
		public string RunNow { get; protected set; } = "Start";
		public string DeleteTaskSet { get; protected set; } = "Delete task(s)";
		public string ViewLogFile { get; protected set; } = "View log file";

		public string TooltipAddTaskSet { get; protected set; } = "Add new wiping task";
		public string TooltipViewTaskSet { get; protected set; } = "Selected task properties";
		public string TooltipEditTaskSet { get; protected set; } = "Edit selected task";
		public string TooltipCreateTaskSetCopy { get; protected set; } = "Create selected task copy";
		public string TooltipRunNow { get; protected set; } = "Run selected task";
		public string TooltipStop { get; protected set; } = "Stop selected task";
		public string TooltipDeleteTaskSet { get; protected set; } = "Delete selected task(s)";
		public string TooltipViewTaskLogFile { get; protected set; } = "View task log file";
		public string TooltipViewLogFile { get; protected set; } = "View selected task log file";

		public string AddRegistryKey { get; protected set; } = "Add Registry key";
		public string EnterRegistryValue { get; protected set; } = "Enter Registry value";
		public string EnterRegistryKeyDisplayName { get; protected set; } = "Enter key display name";

		public string StartTaskSet { get; protected set; } = "Start the task";
		public string StopTaskSet { get; protected set; } = "Stop the task";
		public string PauseTaskSet { get; protected set; } = "Pause the task";
		/// <summary>
		/// Takes one entity type; passing the TaskSet text 'task' gives 'Stop the task', the same
		/// wording StopTaskSet holds as fixed text.
		/// </summary>
		[StringLocalizationAttribute(Param0 = "entity type")]
		public string StopEntity { get; protected set; } = "Stop the {0}";
		public string AnotherTaskSetIsRunning { get; protected set; } = "Another task is running";
		public string TotalEstimatedTime { get; protected set; } = "Total estimated time";
		public string NextExecutionTime { get; protected set; } = "Next execution time";
		/// <summary>
		/// 'Calculating next execution time' is 31 characters, one short of the MaxLength of 32.
		/// </summary>
		[StringLocalizationAttribute(MaxLength = 32)]
		public string CalculatingTaskNextExecutionTime { get; protected set; } = "Calculating next execution time";
		public string SavingVolumesReservedSpace { get; protected set; } = "Saving volumes reserved space";
		public string CalculatingEstimatedTime { get; protected set; } = "Calculating estimated time";
		/// <summary>
		/// Param0 is the entity type and Param1 its name, and only {0} is quoted: arguments 'drive'
		/// and 'C:' give "within 'drive' C:".
		/// </summary>
		[StringLocalizationAttribute(Param0 = "entity type", Param1 = "entity name")]
		public string WithinItem { get; protected set; } = "within '{0}' {1}";
		/// <summary>
		/// These Include labels name the same four commands as WipeLocalHistory,
		/// WipeInternetHistory, DeleteWithWiping and WipeFreeSpace further down, but as fixed text
		/// rather than built from those properties.
		/// </summary>
		public string IncludeWipeLocalHistoryTask { get; protected set; } = "Include Wipe user activity command";
		public string IncludeWipeInternetHistoryTask { get; protected set; } = "Include Wipe browser history command";
		public string IncludeDeleteWithWipingTask { get; protected set; } = "Include Delete with wiping command";
		public string IncludeWipeFreeSpaceTask { get; protected set; } = "Include Wipe free space command";
		public string TooltipTaskActions { get; protected set; } = "Task wiping commands";
		public string TooltipTaskSchedule { get; protected set; } = "Task schedule";
		public string TooltipTaskWipingOptions { get; protected set; } = "Task wiping options";
		public string TooltipSaveTaskSet { get; protected set; } = "Save task settings";
		public string TooltipStopTaskSet { get; protected set; } = "Stop execution";
		public string TooltipTaskAdvanced { get; protected set; } = "Advanced task setting";
		/// <summary>
		/// The text speaks of an as-soon-as-possible schedule rather than saving and starting, so
		/// the property name again does not match its wording.
		/// </summary>
		public string TooltipSaveAndStartTask { get; protected set; } = "Current schedule is set as soon as possible";
		public string TooltipFileSlacks { get; protected set; } = "File slacks wiping can only be disabled for Wipe free space command";
		public string TooltipOpenWipingSchemeEditor { get; protected set; } = "Open wiping scheme editor";
		public string TooltipEditExcludeListConfiguration { get; protected set; } = "Edit advanced exclude list configuration";
		public string HintSkippedList { get; protected set; } = "Only applies to Wipe free space";
		public string HintAddRegistryKey { get; protected set; } = "Enter key name. You can right-click the key in the left tree of Registry Editor, then choose 'Copy Key Name' and paste it into text field";
		public string HintAddRegistryValue { get; protected set; } = "Specify entered Registry key value name (leave blank for any)";
		public string HintAddRegistryKeyName { get; protected set; } = "Enter key name under which it will be displayed";

		/// <summary>
		/// Param0 is the task name and Param1 the minutes left; ("Nightly", 5) gives "The task
		/// Nightly is running now, time left 5 min. ..." followed by the fixed advice.
		/// </summary>
		[StringLocalizationAttribute(Description = "Warning about another task set is currently running", Param0 = "task set name", Param1 = "time left")]
		public string WarningAnotherTaskSetIsRunning { get; protected set; } = "The task {0} is running now, time left {1} min. To run the task please stop currently running task or wait for its completion.";
		public string WarningAllSelectedTasksWillBeRemoved { get; protected set; } = "All selected tasks will be removed. Do you want to continue this operation?";
		public string WarningTaskSetIsRunning { get; protected set; } = "Do you really want to stop the task?";
		public string ErrorEmptyTaskSet { get; protected set; } = "The task must contain at least one command.";
		public string ErrorUnsavedTaskSet { get; protected set; } = "Data of the task was modified but not saved. Save task before running.";
		public string ErrorTaskSetIsCurrentlyRunning { get; protected set; } = "The task is currently running. Please stop the task first to proceed with editing.";
		public string ErrorUnsavedComputerState { get; protected set; } = "Data of the computer state was modified but not saved. Unsaved changes will be lost. Are you sure you want to proceed?";
		public string ErrorLogFileNotDefined { get; protected set; } = "Current task log file path is not defined.";
		public string ErrorSelectDateTimeInTheFuture { get; protected set; } = "Please select a valid date/time in the future.";
		/// <summary>
		/// Two near-identical messages, one saying 'checked' and the other 'selected'. With 'Wipe
		/// free space' as the command name, the first reads "No selection is checked within the
		/// 'Wipe free space' command."
		/// </summary>
		[StringLocalizationAttribute(Param0 = "command name")]
		public string ErrorCommandNoRecordsSelected { get; protected set; } = "No selection is checked within the '{0}' command.";
		[StringLocalizationAttribute(Param0 = "command name")]
		public string ErrorCommandNoRecordsSelected1 { get; protected set; } = "No item is selected within the '{0}' command.";

		// Transparent Wiping
		[StringLocalizationAttribute(MaxLength = 32)]
		public string TransparentWiping { get; protected set; } = "Transparent wiping";
		/// <summary>
		/// The Transparent wiping label above this line is capped at 32 characters and uses 18.
		/// From here to the end of the section only Exclude, WriteLog, ViewLog and
		/// AutoConfigureFromLogFile carry a MaxLength.
		/// </summary>
		public string AddException { get; protected set; } = "Add exception";
		public string RemoveException { get; protected set; } = "Remove exception";
		public string Include { get; protected set; } = "Include";
		/// <summary>
		/// 'Exclude' uses 7 of 13 characters, the same limit as IncludeOnly, while Include just
		/// above has no MaxLength.
		/// </summary>
		[StringLocalizationAttribute(MaxLength = 13)]
		public string Exclude { get; protected set; } = "Exclude";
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
		/// 'Write log' is 9 and 'View log' 8 characters, each under a MaxLength of 14.
		/// </summary>
		[StringLocalizationAttribute(MaxLength = 14)]
		public string WriteLog { get; protected set; } = "Write log";
		[StringLocalizationAttribute(MaxLength = 14)]
		public string ViewLog { get; protected set; } = "View log";
		/// <summary>
		/// The text reads 'Verify last pass', whatever the property name says.
		/// </summary>
		public string VerifyTheLastPath { get; protected set; } = "Verify last pass";
		public string ShowIconInSystemTray { get; protected set; } = "Show icon in System tray";
		public string SavingTransparentWiping { get; protected set; } = "Saving Transparent wiping settings";
		public string ExcludeWindowsUpdate { get; protected set; } = "Exclude files related to Windows Update (recommended)";
		public string ExcludeAntivirusSoftware { get; protected set; } = "Exclude files related to antivirus software";
		/// <summary>
		/// The English default is exactly 28 characters, the full MaxLength, so any longer wording
		/// here goes past the recorded limit.
		/// </summary>
		[StringLocalizationAttribute(MaxLength = 28)]
		public string AutoConfigureFromLogFile { get; protected set; } = "Auto configure from log file";
		public string HintTransparentWiping { get; protected set; } = "Transparent wiping runs as a background process and wipes all deleted files and folders on the fly.";
		/// <summary>
		/// After a \n\n break, each list line starts with an en dash and the lines are separated by
		/// single \n escapes, so the hint shows a paragraph followed by a two-item list.
		/// </summary>
		public string HintTransparentWipingExceptions { get; protected set; } = "Some files do not contain sensitive or personal information. No need to wipe them, system deletion is enough. You can optimize Transparent Wiping process by adding exceptions:\n\n– files from selected locations,\n– files deleted by some applications.";
		public string TooltipToggleTransparentWiping { get; protected set; } = "Toggle Transparent wiping";

		public string WarningExceptionsEdited { get; protected set; } = "Exceptions have been manually edited. Setting the checkbox will restore predefined excludes. Are you sure you want to proceed?";
		public string WarningTransparentWipingRestart { get; protected set; } = "Computer restart is required";
		public string WarningNotAllTWDataProvided { get; protected set; } = "All data necessary for Transparent wiping is not provided. Transparent wiping configuration was not saved.";
		public string ErrorPatternBlank { get; protected set; } = "Pattern cannot be blank.";
		public string ErrorToUpdateTWData { get; protected set; } = "Failed to update Transparent wiping data";
		public string ErrorStartingAutoConfigure { get; protected set; } = "Error starting automatic configure utility.";

		// Swap File Encryption
		[StringLocalizationAttribute(MaxLength = 32)]
		public string SwapFileEncryption { get; protected set; } = "Swap file encryption";
		public string ReadMore { get; protected set; } = "Read more";
		public string RandomizeSwap { get; protected set; } = "Fill swap file with random data next time Windows starts";
		public string EncryptionAlgorithm { get; protected set; } = "Encryption algorithm";
		public string SavingSwapFileEncryption { get; protected set; } = "Saving swap file encryption settings";
		public string HintSwapFileEncryption { get; protected set; } = "Windows uses a swap file to cache your most frequently accessed files. Enable swap file encryption to protect traces of your sensitive data.";
		public string TooltipToggleSwapFileEncryption { get; protected set; } = "Toggle swap file encryption";
		/// <summary>
		/// Same English text as WarningTransparentWipingRestart, held as a separate property;
		/// editing one leaves the other unchanged.
		/// </summary>
		public string WarningSwapFileEncryptionRestart { get; protected set; } = "Computer restart is required";
		public string WarningNotAllSfeDataProvided { get; protected set; } = "All data necessary for swap file encryption is not provided. Swap file encryption configuration not saved.";
		/// <summary>
		/// Argument 1 goes directly after the colon and argument 0 directly after it, with no space
		/// between them. string.Format throws FormatException unless two arguments are given;
		/// ("Access denied", " ") gives "Failed to update swap file encryption data: Access
		/// denied".
		/// </summary>
		public string ErrorFailedToUpdateSfeData { get; protected set; } = "Failed to update swap file encryption data:{1}{0}";


		public string Settings { get; protected set; } = "Settings";
		/// <summary>
		/// 'Edit scheme' uses 11 of 20 characters.
		/// </summary>
		[StringLocalizationAttribute(MaxLength = 20)]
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
		public string FieldNameTranslatorName { get; protected set; } = "Translator name";
		public string FieldNameTranslatorWeb { get; protected set; } = "Translator web site";
		public string FieldNameTranslatorEmail { get; protected set; } = "Translator e-mail";
		public string FieldNameTranslationDate { get; protected set; } = "Translation date";
		public string RetrievingApplicationSettings { get; protected set; } = "Retrieving application settings";
		public string SavingApplicationSettings { get; protected set; } = "Saving application settings";
		public string WarningNotAllSettingsDataProvided { get; protected set; } = "All settings necessary are not provided. Settings not saved.";
		public string ErrorOpeningUpdateUtility { get; protected set; } = "Error opening update utility.";

		/// <summary>
		/// Drive and Drives are written in lower case, unlike the capitalised labels around them.
		/// </summary>
		public string Drive { get; protected set; } = "drive";
		public string Drives { get; protected set; } = "drives";
		public string Capacity { get; protected set; } = "Capacity";
		/// <summary>
		/// 'To keep free' (12 characters) and 'To be reserved' (14) share a MaxLength of 16.
		/// </summary>
		[StringLocalizationAttribute(MaxLength = 16)]
		public string ToKeepFree { get; protected set; } = "To keep free";
		[StringLocalizationAttribute(MaxLength = 16)]
		public string ToBeReserved { get; protected set; } = "To be reserved";
		public string TotalDiskSpace { get; protected set; } = "Total disk space";
		public string CommonUnusedSpace { get; protected set; } = "Common unused space";
		public string ReservedClean { get; protected set; } = "Reserved clean";
		public string CurrentFreeSpace { get; protected set; } = "Current free space";
		public string TotalFreeSpace { get; protected set; } = "Free space";
		[StringLocalizationAttribute(MaxLength = 11)]
		public string TotalHistory { get; protected set; } = "Total history";
		public string MinimalFreeSpace { get; protected set; } = "Minimal free space";
		public string ManageReservedSpace { get; protected set; } = "Manage reserved space";
		public string HideNetworkMappedDrives { get; protected set; } = "Hide network mapped drives";
		public string EnableReservedSpace { get; protected set; } = "Enable reserved space";
		public string SelectAmountForFreeSpace { get; protected set; } = "Select the optimal amount of free space available for use - the rest will remain clean and guarded.";
		public string BCWipeSsdDiskDetected { get; protected set; } = "BCWipe - SSD drive detected";
		public string BCWipeOnSsdDrives { get; protected set; } = "BCWipe on SSD drives";
		public string RecommendedForThisVolume { get; protected set; } = "Recommended for this volume";
		public string DisableReservedSpace { get; protected set; } = "Disable reserved space";

		public string TooltipReservedSpace { get; protected set; } = "Manage selected volume reserved space settings";
		public string HintReservedSpace { get; protected set; } = "Reserved space helps wiping free space faster next time and protects your SSD from wearing out.";
		public string HintReservedSpace1 { get; protected set; } = "Select the minimum amount of free space remaining after wiping (threshold), the rest will be reserved. Reserved space automatically reduces if current free space becomes lower than the threshold.";
		/// <summary>
		/// Identical to HintReservedSpace; HintReservedSpace1 between them carries the threshold
		/// explanation.
		/// </summary>
		public string HintReservedSpace2 { get; protected set; } = "Reserved space helps wiping free space faster next time and protects your SSD from wearing out.";
		public string WarningReservedSpace { get; protected set; } = "Computer state-wide volume reserved space will be saved only on task saving.";
		/// <summary>
		/// The percent sign is literal text after the placeholder, so passing 20 yields "Minimal
		/// free space recommendation - 20%. The use of reserved space is not recommended."
		/// </summary>
		[StringLocalizationAttribute("Warning about too low free space for reserved space usage", Param0 = "minimal free space recommendation percent")]
		public string WarningReservedSpaceTooLowFreeSpace { get; protected set; } = "Minimal free space recommendation - {0}%. The use of reserved space is not recommended.";

		/// <summary>
		/// The short form is 33 characters against a MaxLength of 56; WarningSsdDetected1 below
		/// holds the full explanation.
		/// </summary>
		[StringLocalizationAttribute("Warning about ssd detected short text", MaxLength = 56)]
		public string WarningSsdDetected { get; protected set; } = "Wiping Free Space is recommended!";

		[StringLocalizationAttribute("Warning about SSD detected - full text")]
		public string WarningSsdDetected1 { get; protected set; } = "Some of the target files are residing on an SSD drive. While wiping a file will make it immediately undetectable for software recovery tools, wiping free space is recommended for extra protection against lower-level recovery attacks.";

		/// <summary>
		/// {1} appears before {0} in the text. Arguments ("C:", "Wipe free space") give "When this
		/// task finishes, run 'Wipe free space' for C: from the Drives panel, or create a task to
		/// schedule it for later."
		/// </summary>
		[StringLocalizationAttribute("Warning about SSD detected - suggestion.", MaxLength = 56, Param0 = "drive names", Param1 = "command name")]
		public string WarningSsdDetected2 { get; protected set; } = "When this task finishes, run '{1}' for {0} from the Drives panel, or create a task to schedule it for later.";

		[StringLocalizationAttribute("Command suggestion.", MaxLength = 56, Param0 = "command name", Param1 = "disk name")]
		public string WarningSsdDetected3 { get; protected set; } = "SSD Deep Clean can help automating the task, performing the in-depth cleaning in the background.";

		public string ErrorReservedSpaceVolumeNotChecked { get; protected set; } = "Volume to manage reserved space on is not selected.";
		public string ErrorTooSmallFreeSpaceForReserving { get; protected set; } = "Drive free space is less than 1GB. It is too small for reserving.";

		public string AddFile { get; protected set; } = "Add file(s)";
		public string AddFolder { get; protected set; } = "Add folder";
		public string ImportFileList { get; protected set; } = "Import file list";
		public string DefaultLocation { get; protected set; } = "Default location";

		// License Warning Display Strings
		public string GoToJeticosStore { get; protected set; } = "Go to Jalsalio's Store.";

		// Wiping Tasks Statuses
		public string TaskStateFailed { get; protected set; } = "Failed";
		/// <summary>
		/// With TaskStateFailed just above, these extend the status labels listed after
		/// ApplyLocalization.
		/// </summary>
		public string TaskStateTerminated { get; protected set; } = "Terminated";
		public string TaskStateSkipped { get; protected set; } = "Skipped";
		public string TaskStateUpdateStarted { get; protected set; } = "Update started";

		public string Example { get; protected set; } = "Example";

		/// <summary>
		/// With the WipeFreeSpace text as the command name this gives "Please select at least one
		/// volume in 'Wipe free space' command."
		/// </summary>
		[StringLocalizationAttribute("No volumes selected in command string", Param0 = "command name")]
		public string ErrorNoDisksSelectedInCommand { get; protected set; } = "Please select at least one volume in '{0}' command.";

		/// <summary>
		/// 'Log file' uses 8 of 16 characters.
		/// </summary>
		[StringLocalizationAttribute(MaxLength = 16)]
		public string LogFile { get; protected set; } = "Log file";
		public string InProgress { get; protected set; } = "In progress";

		// Task Actions
		[StringLocalizationAttribute(Description = "Wipe history task name as a noun")]
		public string WipeHistory { get; protected set; } = "Wipe history";
		/// <summary>
		/// 'Wipe browser history' (20 characters), 'Wipe user activity' (18) and 'Delete with
		/// wiping' (18) each sit under a MaxLength of 35.
		/// </summary>
		[StringLocalizationAttribute(Description = "Wipe browser history command name as a noun", MaxLength = 35)]
		public string WipeInternetHistory { get; protected set; } = "Wipe browser history";
		[StringLocalizationAttribute(Description = "Wipe user activity command name as a noun", MaxLength = 35)]
		public string WipeLocalHistory { get; protected set; } = "Wipe user activity";
		[StringLocalizationAttribute(Description = "Delete with wiping command name as a noun", MaxLength = 35)]
		public string DeleteWithWiping { get; protected set; } = "Delete with wiping";
		/// <summary>
		/// 'Wipe free space' is 15 of 31 characters; WipeFreeSpace1 below has the same words plus a
		/// trailing space and is described as the verb form.
		/// </summary>
		[StringLocalizationAttribute(Description = "Wipe free space command name as a noun", MaxLength = 31)]
		public string WipeFreeSpace { get; protected set; } = "Wipe free space";
		public string Wipe { get; protected set; } = "Wipe";
		public string WipeAll { get; protected set; } = "Wipe all";
		public string WipeNtfsLog { get; protected set; } = "Wipe NTFS log";
		public string Disconnected { get; protected set; } = "disconnected";
		/// <summary>
		/// The trailing space is part of the stored value, so this text is 16 characters, still
		/// under the MaxLength of 31.
		/// </summary>
		[StringLocalizationAttribute(Description = "Wipe free space command name as a verb", MaxLength = 31)]
		public string WipeFreeSpace1 { get; protected set; } = "Wipe free space ";

		/// <summary>
		/// Computed on each read from WipeFreeSpace1 with trailing whitespace removed, so 'Wipe
		/// free space ' becomes 'Wipe free space'. It has no setter or initializer and follows
		/// whatever WipeFreeSpace1 holds, including a translated value.
		/// </summary>
		[NonSerializableAtrribute]
		public string WipeFreeSpaceNoun
		{
			get { return WipeFreeSpace1.TrimEnd(); }
		}

		public string WipeVolumeFreeSpace { get; protected set; } = "Wipe volume free space";
		public string Privacy { get; protected set; } = "Privacy";

		// Task Details Strings
		public string WipingTask { get; protected set; } = "Wiping task";
		public string Status { get; protected set; } = "Status";
		public string TaskName { get; protected set; } = "Task name";
		public string Schedule { get; protected set; } = "Schedule";
		public string WipingOptions { get; protected set; } = "Wiping options";
		public string StartTime { get; protected set; } = "Start time";
		public string AtSetTime { get; protected set; } = "At defined time";
		public string OtherHistory { get; protected set; } = "Other activity";
		public string Total { get; protected set; } = "Total";
		public string Free { get; protected set; } = "Free";
		public string Reserved { get; protected set; } = "Reserved";
		public string FreeSpace { get; protected set; } = "Free space";
		/// <summary>
		/// 'Reserved space' uses 14 of 26 characters.
		/// </summary>
		[StringLocalizationAttribute(MaxLength = 26)]
		public string ReservedSpace { get; protected set; } = "Reserved space";
		public string ReservedSpaceThreshold { get; protected set; } = "Reserved threshold";
		public string Used { get; protected set; } = "Used";

		// Current privacy settings string, consists of 3 strings written in sequence 
		[StringLocalizationAttribute("start of percent-showing string '[start] 50% [end]'", MaxLength = 50)]
		public string CurrentPrivacySettingsMatch { get; protected set; } = "Current privacy settings match";
		/// <summary>
		/// The closing piece of the same sequence. The default full text is "Current privacy
		/// settings match 50% of Jalsalio recommended settings".
		/// </summary>
		[StringLocalizationAttribute("end of percent-showing string '[start] 50% [end]'", MaxLength = 30)]
		public string OfJalsalioRecommendedSettings { get; protected set; } = "of Jalsalio recommended settings";
		/// <summary>
		/// The privacy level names are written in lower case, unlike the labels around them.
		/// </summary>
		public string MediumPrivacyLevel { get; protected set; } = "medium privacy level";
		public string HighPrivacyLevel { get; protected set; } = "high privacy level";
		public string LowPrivacyLevel { get; protected set; } = "low privacy level";
		public string UseJalsalioRecommended { get; protected set; } = "Use Jalsalio recommended settings";
		public string OpenPrivacySettings { get; protected set; } = "Open privacy settings";
		public string HintPrivacyWindows10 { get; protected set; } = "Windows privacy settings by default allow Microsoft to have all kind of user information such as apps you install, actions you do, words you type, etc. In order to protect your privacy Jalsalio recommends to turn most of privacy settings off.";
		public string TooltipToggleJalsalioRecommended { get; protected set; } = "Apply Jalsalio recommended settings values";
		public string TooltipUsePrivacyGuard { get; protected set; } = "Use Privacy Guard utility to control particular settings";

		// Estimated strings
		public string SearchingRegistryForHistory { get; protected set; } = "Searching Registry for history";

		/// <summary>
		/// The property is spelled Ranjael while its text reads Rijndael. Each cipher label states
		/// its key size inside the text: 256, 448, 256 and 256 bits in declared order.
		/// </summary>
		public string Ranjael { get; protected set; } = "Rijndael 256-bit key";
		public string Blowfish { get; protected set; } = "Blowfish 448-bit key";
		public string Twofish { get; protected set; } = "Twofish 256-bit key";
		public string Gost { get; protected set; } = "GOST 28147-89 256-bit key";

		public string ErrorUserHavingNoPrivileges { get; protected set; } = "Program launcher user is not having enough access privileges to use BCWipe engine.";
		/// <summary>
		/// Three variants of the engine-state error follow. The plain one asks for a reboot, the
		/// one ending in 1 first asks to check for other instances running with higher privileges,
		/// and the one ending in 2 rewords the reboot advice.
		/// </summary>
		public string ErrorBCWipeNotInTheCorrectState { get; protected set; } = "BCWipe engine is not in the appropriate working state. Please reboot your computer.";
		public string ErrorBCWipeNotInTheCorrectState1 { get; protected set; } = "BCWipe engine is not in the appropriate working state. First, make sure no application using it is already started with access privileges higher than yours. If none, please reboot your computer.";
		public string ErrorBCWipeNotInTheCorrectState2 { get; protected set; } = "BCWipe engine is not in a correct working state. Please reboot your computer to have wiping possibility.";
		public string NoRunningTask { get; protected set; } = "No running task";

		public string WarningAdminPrivilegesRequired { get; protected set; } = "You must have administrator privileges for this operation.";
		public string WarningPrivacyGuardAdmin { get; protected set; } = "Do you want to restart as administrator?";
		public string BCWipeIsWithBestCrypt { get; protected set; } = "BCWipe is installed with BestCrypt Suite.";

		/// <summary>
		/// Lower-case fragments without final punctuation, unlike the full sentences around them.
		/// </summary>
		public string IsInProgress { get; protected set; } = "is in progress";
		public string TryLater { get; protected set; } = "try later";
		public string TriesExceeded { get; protected set; } = "tries exceeded";
		/// <summary>
		/// Takes the file as {0}; unlike most templates here it has no attribute, so nothing
		/// records what the placeholder means.
		/// </summary>
		public string FileIsMissing { get; protected set; } = "File {0} is missing";
		public string DataRetrieving { get; protected set; } = "Data retrieving";
		public string Notification { get; protected set; } = "Notification";
		public string ErrorReadNotification { get; protected set; } = "Failed to read notification info";
		public string Events { get; protected set; } = "Events";
		public string Attention { get; protected set; } = "Attention!";
		public string WarningRestorePointsDetected { get; protected set; } = "BCWipe has detected existing restore points created by Windows System Protection. They contain shadow copies of deleted files.\n\nAll related restore points will be deleted automatically when the task is started.";

		public string WipeNtfsLogFile { get; protected set; } = "Wipe NTFS log file";

		public string NoValidLicenseBCWipe { get; protected set; } = "BCWipe software has no valid license applied.";

		public string ErrorRestoringRecentPrivacy { get; protected set; } = "Failed restoring recent privacy state.";
		public string ErrorReadingRecentPrivacyState { get; protected set; } = "Failed reading saved recent privacy state.";
		public string ErrorApplyingRecentPrivacyState { get; protected set; } = "Failed applying recent privacy state.";
		public string PrivacyStateSuccessfullyRestored { get; protected set; } = "Privacy state successfully restored.";
		public string ErrorApplyingRecommendedPrivacy { get; protected set; } = "Failed applying Jalsalio recommended privacy state.";
		public string ErrorStartWiping { get; protected set; } = "Failed to start wiping.";
		public string UnexpectedTMResponse { get; protected set; } = "Task Manager request processing resulted in unexpected data response.";

		// Used as a license command shortage - butnot as a separate command
		public string ErrorEnterpriseLicenseNeeded { get; protected set; } = "This functionality is only available with a license for {0} - Enterprise Edition.";

		/// <summary>
		/// This one ends in a space. The other free-space texts are FreeSpace and TotalFreeSpace
		/// ('Free space'), FreeSpaceWFS ('Free Space'), FreeSpace2 ('{0} free space') and
		/// FreeSpace3 ('free space'); each is a separate property.
		/// </summary>
		public string FreeSpace1 { get; protected set; } = "Free space ";
		public string WipingTaskSetSuccessfullyCreated { get; protected set; } = "Wiping task successfully created.";

		public string BCWipeEngineIsAlreadyInUse { get; protected set; } = "BCWipe engine is already in use.";
		public string ErrorApplicationSettingsCorrupt { get; protected set; } = "Application settings are corrupt.";

		// Buttons
		public string RemoveAll { get; protected set; } = "Remove all";

		// Privacy related strings
		public string WarningPrivacySettingsUnavailable { get; protected set; } = "Windows privacy settings are unavailable.";
		public string WarningWipingSchemesUpdated { get; protected set; } = "Wiping schemes updated!";
		public string NewSchemesReplaced { get; protected set; } = "As the DoD and NIST wiping schemes are being retired from BCWipe – Home Edition, we are adding two new standards to replace those: Jalsalio SSD and Jalsalio HDD. The replacement will be automatic, no action is required from the user side.";
		public string LearnMoreChange { get; protected set; } = "Learn more about the change";
		public string OldSchemesEnterpriseAvailable { get; protected set; } = "For the customers requiring the DoD and NIST schemes for compliance, those will remain available with the Enterprise license.";
		public string ContactUsToMigrateLicense { get; protected set; } = "Contact us to migrate your license";
		public string Contact { get; protected set; } = "Contact";

		public string UseMainUtilityUIBCWipe { get; protected set; } = "BCWipe engine is already in use. Use open interface.";
		public string ActivationStatus { get; protected set; } = "Activation status";
		/// <summary>
		/// Both end in two spaces that belong to the value, and no property here trims them the way
		/// WipeFreeSpaceNoun trims WipeFreeSpace1.
		/// </summary>
		public string Edit1 { get; protected set; } = "Edit  ";
		public string View1 { get; protected set; } = "View  ";
		/// <summary>
		/// Title-case counterparts of FileSlacks, DirectorySlacks and FreeSpace, kept as separate
		/// properties.
		/// </summary>
		public string FileSlacksWFS { get; protected set; } = "File Slacks";
		public string DirectorySlacksWFS { get; protected set; } = "Directory Slacks";
		public string FreeSpaceWFS { get; protected set; } = "Free Space";

		public string Wiping { get; protected set; } = "Wiping";
		public string CreatingTask { get; protected set; } = "Creating task";
		/// <summary>
		/// Same words as AddFolder but with a trailing space in the value.
		/// </summary>
		public string AddFolder1 { get; protected set; } = "Add folder ";

		public string TooltipStartTask { get; protected set; } = "Start task";
		public string ErrorExpiredDemo { get; protected set; } = "You are using expired trial version of BCWipe. Please purchase a valid license.";
		public string TurnCommandOn { get; protected set; } = "Please turn at least one wiping command on.";
		public string ErrorSavingRecentPrivacyState { get; protected set; } = "Failed saving recent privacy state.";
		public string ErrorSavingOriginalPrivacyState { get; protected set; } = "Failed saving original privacy state.";
		public string FullLicenseRequired { get; protected set; } = "Full license required";
		public string SuccessEnablingToast { get; protected set; } = "System Notifications successfully enabled.";
		public string ErrorEnablingToast { get; protected set; } = "Failed to enable System Notifications.";
		public string Wiped { get; protected set; } = "Wiped";
		/// <summary>
		/// Nine characters including the trailing space, exactly the MaxLength of 9; the space
		/// counts, so this text has no room left under the limit.
		/// </summary>
		[StringLocalizationAttribute(MaxLength = 9)]
		public string Reserved1 { get; protected set; } = "Reserved ";
		/// <summary>
		/// 'Wipe now' uses 8 of 15 characters.
		/// </summary>
		[StringLocalizationAttribute(MaxLength = 15)]
		public string WipeNow { get; protected set; } = "Wipe now";
		public string TooltipWipeNow { get; protected set; } = "Start wiping task now";

		/// <summary>
		/// The last member marked with NonSerializableAtrribute, alongside the three name
		/// properties at the top and WipeFreeSpaceNoun.
		/// </summary>
		[NonSerializableAtrribute]
		public string Ssd { get; protected set; } = "SSD";

		/// <summary>
		/// One placeholder in front of lower-case words, so '12 GB' gives '12 GB free space';
		/// FreeSpace3 is the same phrase without a placeholder.
		/// </summary>
		public string FreeSpace2 { get; protected set; } = "{0} free space";
		public string FreeSpace3 { get; protected set; } = "free space";
		public string ErrorProcessNotification { get; protected set; } = "Failed to process notification.";
	}
}
