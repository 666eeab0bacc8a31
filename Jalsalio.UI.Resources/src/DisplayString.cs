/*
 * Supplies the program's default English interface text as one class of string properties, each
 * set inline, readable by anyone and assignable only by this class and its subclasses through
 * protected setters. Callers read a property directly, either as a finished caption or as a
 * composite format string whose {0} and {1} placeholders they fill in. Attributes on some
 * properties record extra data for localization, such as a description, a maximum length or labels
 * for the format arguments. A separate marker attribute sets the web and mail targets apart from
 * the captions. No method here reads these values; the one helper passes text to the shared string
 * utilities.
 */
using Jalsalio.UI.Resources.Strings.Localization;
using Jalsalio.UI.Utils;

namespace Jalsalio.UI.Resources
{
	/// <summary>
	/// The base is the DisplayString in the Localization namespace, so inside this namespace the
	/// simple name means this class and the base needs its qualified name. The initialisers here
	/// run during construction before any subclass constructor body, so a language-specific
	/// subclass that assigns properties in its constructor replaces the English text.
	/// </summary>
	public class DisplayString : Localization.DisplayString
	{
		/// <summary>
		/// Passes the text straight to StringUtils.CapitalizeStart and returns its result
		/// unchanged, so null or empty input behaves as it does in that shared helper. Being
		/// protected, it can be called only from this class and its subclasses, for instance while
		/// a subclass assigns its own text.
		/// </summary>
		protected string CapitalizeStart(string s)
		{
			return StringUtils.CapitalizeStart(s);
		}

		/// <summary>
		/// The value is a web address rather than words for display, and the marker attribute sets
		/// it apart from the plain captions in the same way as the other address properties further
		/// down.
		/// </summary>
		[NonSerializableAtrribute]
		public string WebPageJalsalio { get; protected set; } = "http://www.vendor.example";
		/// <summary>
		/// The value begins with the mailto scheme, so opening it as a link starts a new e-mail
		/// rather than loading a web page.
		/// </summary>
		[NonSerializableAtrribute]
		public string EmailJalsalioSupport { get; protected set; } = "mailto:support@vendor.example";

		/// <summary>
		/// Captions from here on carry only their English default, and case is part of the stored
		/// text: Version and Error start in lower case while About does not, so a caller needing a
		/// capital start must produce it itself.
		/// </summary>
		public string About { get; protected set; } = "About";
		public string Version { get; protected set; } = "version";
		public string CopyrightName { get; protected set; } = "Copyright";
		public string Error { get; protected set; } = "error";
		/// <summary>
		/// MaxLength records a length limit alongside the text; Close is 5 characters against a
		/// limit of 14.
		/// </summary>
		[StringLocalization(MaxLength = 14)]
		public string Close { get; protected set; } = "Close";
		/// <summary>
		/// Close and save is exactly 14 characters, so this English default already sits at its
		/// recorded limit.
		/// </summary>
		[StringLocalization(MaxLength = 14)]
		public string CloseAndSave { get; protected set; } = "Close and save";
		public string SoftwareIsNotProperlyInstalled { get; protected set; } = "The software is not properly installed.";
		public string MakeSureYouUseTheLatestVersion { get; protected set; } = "Make sure you use the most recent software version provided.";
		public string ErrorExportedFunctionNotFoundInDll { get; protected set; } = "Exported function not found in the DLL module.";
		public string HomePage { get; protected set; } = "Home page";
		public string EmailAddress { get; protected set; } = "E-mail address";
		public string VendorInformation { get; protected set; } = "Vendor information";
		public string VisitWebPage { get; protected set; } = "Visit web page";
		public string Help { get; protected set; } = "Help";
		/// <summary>
		/// Name and User start in lower case while UserCapsStart holds the same word capitalized,
		/// so a caller picks the stored variant that matches the case it needs.
		/// </summary>
		public string Name { get; protected set; } = "name";
		public string User { get; protected set; } = "user";
		public string UserCapsStart { get; protected set; } = "User";
		public string EmptyList { get; protected set; } = "<empty>";
		public string None { get; protected set; } = "None";
		public string On { get; protected set; } = "On";
		public string Off { get; protected set; } = "Off";
		public string Ok { get; protected set; } = "OK";
		public string Cancel { get; protected set; } = "Cancel";
		public string Set { get; protected set; } = "Set";
		public string SaveSetting { get; protected set; } = "Save setting";
		public string CopyToClipboard { get; protected set; } = "Copy to clipboard";
		public string Asap { get; protected set; } = "As soon as possible";
		public string Complete { get; protected set; } = "Complete";
		/// <summary>
		/// Differs from Complete only by its lower-case start; the numeric suffix on this and
		/// similar names marks another variant of a caption, not an order of use.
		/// </summary>
		public string Complete1 { get; protected set; } = "complete";
		public string TechnicalInformation { get; protected set; } = "Technical information";
		public string Today { get; protected set; } = "today";
		public string Yesterday { get; protected set; } = "yesterday";
		public string Tomorrow { get; protected set; } = "tomorrow";
		public string Add { get; protected set; } = "Add";
		public string Remove { get; protected set; } = "Remove";
		public string FileNotPresent { get; protected set; } = "file not present";
		public string CheckForUpdates { get; protected set; } = "Check for updates";
		public string UpdateAvailable { get; protected set; } = "Update available";
		public string DaysLeft { get; protected set; } = "days left";
		public string Expired { get; protected set; } = "expired";
		public string Manage { get; protected set; } = "Manage";
		/// <summary>
		/// The button captions below share the limit of 14 characters, apart from SaveAndStart with
		/// 19 and Repeat with 13.
		/// </summary>
		[StringLocalization(MaxLength = 14)]
		public string Edit { get; protected set; } = "Edit";
		[StringLocalization(MaxLength = 14)]
		public string View { get; protected set; } = "View";
		[StringLocalization(MaxLength = 14)]
		public string Save { get; protected set; } = "Save";
		[StringLocalization(MaxLength = 14)]
		public string DontSave { get; protected set; } = "Don't save";
		[StringLocalization(MaxLength = 14)]
		public string Start { get; protected set; } = "Start";
		/// <summary>
		/// Save and start is 14 characters, leaving 5 characters of room under its limit of 19.
		/// </summary>
		[StringLocalization(MaxLength = 19)]
		public string SaveAndStart { get; protected set; } = "Save and start";
		[StringLocalization(MaxLength = 14)]
		public string Stop { get; protected set; } = "Stop";
		[StringLocalization(MaxLength = 14)]
		public string Pause { get; protected set; } = "Pause";
		[StringLocalization(MaxLength = 14)]
		public string Resume { get; protected set; } = "Resume";
		/// <summary>
		/// Its English text is Frequency, 9 characters against a recorded limit of 13.
		/// </summary>
		[StringLocalization(MaxLength = 13)]
		public string Repeat { get; protected set; } = "Frequency";
		public string SelectAll { get; protected set; } = "Select all";
		public string SelectFolder { get; protected set; } = "Select folder";
		public string FolderPath { get; protected set; } = "folder / path";
		public string UncheckAllItems { get; protected set; } = "Uncheck all items";
		public string CheckAllItems { get; protected set; } = "Check all items";
		public string Disable { get; protected set; } = "Disable";
		/// <summary>
		/// The four entity messages take the entity type as {0} and its identifier as {1}, as the
		/// Param0 and Param1 labels record; string.Format(SavingEntity, "task", "Nightly") gives
		/// Saving task Nightly. Passing fewer than two arguments makes string.Format throw a
		/// FormatException.
		/// </summary>
		[StringLocalization("Saving entity message", Param0 = "entity type", Param1 = "entity identifier")]
		public string SavingEntity { get; protected set; } = "Saving {0} {1}";
		[StringLocalization("Deleting entity message", Param0 = "entity type", Param1 = "entity identifier")]
		public string DeletingEntity { get; protected set; } = "Deleting {0} {1}";
		[StringLocalization("Starting entity message", Param0 = "entity type", Param1 = "entity identifier")]
		public string StartingEntity { get; protected set; } = "Starting {0} {1}";
		[StringLocalization("Stopping entity message", Param0 = "entity type", Param1 = "entity identifier")]
		public string StoppingEntity { get; protected set; } = "Stopping {0} {1}";
		public string Browse { get; protected set; } = "Browse";
		public string BrowseForLocation { get; protected set; } = "Browse for location";
		public string BrowseForFile { get; protected set; } = "Browse for file";

		public string NotLicensed { get; protected set; } = "Trial version";
		/// <summary>
		/// Carries both a description and a limit; Register is 8 characters against 16.
		/// </summary>
		[StringLocalization("Register software button caption", MaxLength = 16)]
		public string Register { get; protected set; } = "Register";
		public string EnterSoftwareLicense { get; protected set; } = "Manage software license";

		/// <summary>
		/// The capitalized ordinals share a limit of 9 characters; the longest English defaults,
		/// Second and Fourth, are 6.
		/// </summary>
		[StringLocalization("First ordinal", MaxLength = 9)]
		public string First { get; protected set; } = "First";
		[StringLocalization("Second ordinal", MaxLength = 9)]
		public string Second { get; protected set; } = "Second";
		[StringLocalization("Third ordinal", MaxLength = 9)]
		public string Third { get; protected set; } = "Third";
		[StringLocalization("Fourth ordinal", MaxLength = 9)]
		public string Fourth { get; protected set; } = "Fourth";
		[StringLocalization("Last ordinal", MaxLength = 9)]
		public string Last { get; protected set; } = "Last";
		/// <summary>
		/// LastNoCaps and Last1 further down both hold last in lower case, beside the capitalized
		/// Last above.
		/// </summary>
		public string LastNoCaps { get; protected set; } = "last";
		public string Other { get; protected set; } = "Other";
		/// <summary>
		/// Each ending holds only a suffix, with no digits and no placeholder, so whatever forms
		/// the ordinal supplies the number itself.
		/// </summary>
		[StringLocalization("First ordinal ending")]
		public string OrdinalFirstEnding { get; protected set; } = "st";
		[StringLocalization("Second ordinal ending")]
		public string OrdinalSecondEnding { get; protected set; } = "nd";
		[StringLocalization("Third ordinal ending")]
		public string OrdinalThirdEnding { get; protected set; } = "rd";
		[StringLocalization("Common ordinal ending")]
		public string OrdinalCommonEnding { get; protected set; } = "th";
		/// <summary>
		/// Full unit names come first and the short symbols follow, five of each from bytes to
		/// terabytes; these are names only, and no conversion factor is kept here.
		/// </summary>
		public string Bytes { get; protected set; } = "Bytes";
		public string Kilobytes { get; protected set; } = "Kilobytes";
		public string Megabytes { get; protected set; } = "Megabytes";
		public string Gigabytes { get; protected set; } = "Gigabytes";
		public string Terabytes { get; protected set; } = "Terabytes";
		/// <summary>
		/// Each short unit carries a description naming the unit, the only record here of what a
		/// one- or two-letter value such as B stands for.
		/// </summary>
		[StringLocalization("Short bytes unit")]
		public string BytesShort { get; protected set; } = "B";
		[StringLocalization("Short kilobytes unit")]
		public string KilobytesShort { get; protected set; } = "KB";
		[StringLocalization("Short megabytes unit")]
		public string MegabytesShort { get; protected set; } = "MB";
		[StringLocalization("Short gigabytes unit")]
		public string GigabytesShort { get; protected set; } = "GB";
		[StringLocalization("Short terabytes unit")]
		public string TerabytesShort { get; protected set; } = "TB";

		/// <summary>
		/// These period words mix forms: Year and Week are singular, Months and Weeks hold an
		/// optional (s) ending, and Days is capitalized, so the stored text decides the form shown.
		/// </summary>
		public string Year { get; protected set; } = "year";
		public string Months { get; protected set; } = "month(s)";
		public string Week { get; protected set; } = "week";
		public string Weeks { get; protected set; } = "week(s)";
		public string Days { get; protected set; } = "Days";

		public string Milliseconds { get; protected set; } = "Milliseconds";
		public string Seconds { get; protected set; } = "Seconds";
		public string Minutes { get; protected set; } = "Minutes";
		public string Hours { get; protected set; } = "Hours";
		/// <summary>
		/// The short time units follow the same pattern as the byte symbols; DaysShort sits here
		/// although the full Days caption is in the group above.
		/// </summary>
		[StringLocalization("Short milliseconds unit")]
		public string MillisecondsShort { get; protected set; } = "ms";
		[StringLocalization("Short seconds unit")]
		public string SecondsShort { get; protected set; } = "s";
		[StringLocalization("Short minutes unit")]
		public string MinutesShort { get; protected set; } = "min";
		[StringLocalization("Short hours unit")]
		public string HoursShort { get; protected set; } = "h";
		[StringLocalization("Short days unit")]
		public string DaysShort { get; protected set; } = "d";

		/// <summary>
		/// File, Files, Item and Items share a limit of 7 characters, and their English defaults of
		/// 4 or 5 characters fit it.
		/// </summary>
		[StringLocalization(MaxLength = 7)]
		public string File { get; protected set; } = "file";
		[StringLocalization(MaxLength = 7)]
		public string Files { get; protected set; } = "files";
		public string Folder { get; protected set; } = "folder";
		public string Pattern { get; protected set; } = "pattern";
		public string Key { get; protected set; } = "key";
		/// <summary>
		/// Registry key captions come in singular and plural, both capitalized, while Key above is
		/// a lower-case single word.
		/// </summary>
		public string RegistryKeyCapsStart { get; protected set; } = "Registry key";
		public string RegistryKeysCapsStart { get; protected set; } = "Registry keys";

		public string AM { get; protected set; } = "AM";
		public string PM { get; protected set; } = "PM";

		/// <summary>
		/// Weekday names come in three sets of seven: full here, three-letter forms next and
		/// two-letter forms further down, each listed from Monday to Sunday.
		/// </summary>
		public string Monday { get; protected set; } = "Monday";
		public string Tuesday { get; protected set; } = "Tuesday";
		public string Wednesday { get; protected set; } = "Wednesday";
		public string Thursday { get; protected set; } = "Thursday";
		public string Friday { get; protected set; } = "Friday";
		public string Saturday { get; protected set; } = "Saturday";
		public string Sunday { get; protected set; } = "Sunday";

		public string MondayShort { get; protected set; } = "Mon";
		public string TuesdayShort { get; protected set; } = "Tue";
		public string WednesdayShort { get; protected set; } = "Wed";
		public string ThursdayShort { get; protected set; } = "Thu";
		public string FridayShort { get; protected set; } = "Fri";
		public string SaturdayShort { get; protected set; } = "Sat";
		public string SundayShort { get; protected set; } = "Sun";

		/// <summary>
		/// Month names come in two sets of twelve, full and three-letter; May reads the same in
		/// both sets in English.
		/// </summary>
		public string January { get; protected set; } = "January";
		public string February { get; protected set; } = "February";
		public string March { get; protected set; } = "March";
		public string April { get; protected set; } = "April";
		public string May { get; protected set; } = "May";
		public string June { get; protected set; } = "June";
		public string July { get; protected set; } = "July";
		public string August { get; protected set; } = "August";
		public string September { get; protected set; } = "September";
		public string October { get; protected set; } = "October";
		public string November { get; protected set; } = "November";
		public string December { get; protected set; } = "December";

		public string JanuaryShort { get; protected set; } = "Jan";
		public string FebruaryShort { get; protected set; } = "Feb";
		public string MarchShort { get; protected set; } = "Mar";
		public string AprilShort { get; protected set; } = "Apr";
		public string MayShort { get; protected set; } = "May";
		public string JuneShort { get; protected set; } = "Jun";
		public string JulyShort { get; protected set; } = "Jul";
		public string AugustShort { get; protected set; } = "Aug";
		public string SeptemberShort { get; protected set; } = "Sep";
		public string OctoberShort { get; protected set; } = "Oct";
		public string NovemberShort { get; protected set; } = "Nov";
		public string DecemberShort { get; protected set; } = "Dec";

		public string Always { get; protected set; } = "Always";
		public string OnceADay { get; protected set; } = "Once a day";
		public string OnceAWeek { get; protected set; } = "Once a week";
		public string OnceAMonth { get; protected set; } = "Once a month";
		/// <summary>
		/// OnDay reads Date, OnDay1 reads On day and OnDay2 further down reads on day, so these
		/// variants differ in wording and not only in case.
		/// </summary>
		public string OnDay { get; protected set; } = "Date";
		public string OnDay1 { get; protected set; } = "On day";
		public string OnDefinedWeekDay { get; protected set; } = "Weekday";
		public string Weekdays { get; protected set; } = "Weekdays";
		public string OnMonth { get; protected set; } = "On month";
		public string Every { get; protected set; } = "Every";

		/// <summary>
		/// AtDefinedTime and OnDayAtTime take two arguments and AtTime one;
		/// string.Format(OnDayAtTime, "Monday", "10:00") gives On Monday at 10:00.
		/// </summary>
		public string AtDefinedTime { get; protected set; } = "At defined time: {0} on {1}";
		public string OnDayAtTime { get; protected set; } = "On {0} at {1}";
		public string AtTime { get; protected set; } = "At {0}";
		/// <summary>
		/// With "1st" and "10:00" as arguments this gives On the 1st at 10:00.
		/// </summary>
		public string OnOrdinalDayAtTime { get; protected set; } = "On the {0} at {1}";

		/// <summary>
		/// Lower case with a single placeholder; string.Format(EveryDays, 3) gives every 3 days.
		/// </summary>
		public string EveryDays { get; protected set; } = "every {0} days";

		public string TooltipConfirm { get; protected set; } = "Confirm";

		public string TooltipCloseWindow { get; protected set; } = "Close window";

		/// <summary>
		/// The two-argument and one-argument variants let the call site choose by how many values
		/// it has; with "task" and "Nightly" this one gives Are you sure you want to delete task
		/// Nightly?
		/// </summary>
		public string QuestionConfirmDeletion { get; protected set; } = "Are you sure you want to delete {0} {1}?";
		public string QuestionConfirmDeletion1 { get; protected set; } = "Are you sure you want to delete {0}?";
		public string WarningCaptionDefault { get; protected set; } = "Warning";
		/// <summary>
		/// Messages from here on mix plain sentences with one- and two-placeholder templates, and
		/// no attribute records the count, so it must be read from the text.
		/// </summary>
		public string WarningFileNotExists { get; protected set; } = "File {0} does not exist.";
		public string WarningUnsavedRecord { get; protected set; } = "You haven't saved the changes you made for {0} {1}.";
		public string QuestionSaveEntity { get; protected set; } = "You haven't saved the changes you made for {0} {1}. Save?";
		public string ErrorCaptionDefault { get; protected set; } = "Error";
		public string ErrorFileNotFound { get; protected set; } = "File {0} not found.";
		public string ErrorSecurity { get; protected set; } = "Security error was encountered.";
		public string ErrorValueTypeIsUnexpected { get; protected set; } = "Value type is unexpected.";
		/// <summary>
		/// With "task" and "Nightly" this gives The task Nightly cannot be empty;
		/// ErrorRecordAlreadyExists takes the same two arguments in the same order.
		/// </summary>
		public string ErrorEntityEmpty { get; protected set; } = "The {0} {1} cannot be empty.";
		public string ErrorNotLatinLayout { get; protected set; } = "Text entered must be in latin layout.";
		public string ErrorValueLowerThanAllowed { get; protected set; } = "Value specified is lower than allowed: {0}.";
		public string ErrorValueDoesNotExist { get; protected set; } = "Value does not exist.";
		public string ErrorRecordAlreadyExists { get; protected set; } = "The {0} {1} already exists.";
		public string ErrorInvalidString { get; protected set; } = "The string entered is not valid.";
		public string ErrorEmptyList { get; protected set; } = "List contains no records.";
		/// <summary>
		/// Unlike ErrorEmptyList, this variant takes one argument and ends without a full stop;
		/// with "file" it gives Please select at least one file.
		/// </summary>
		public string ErrorEmptyList1 { get; protected set; } = "Please select at least one {0}";
		public string ErrorFileRead { get; protected set; } = "Failed to read from file {0}.";
		/// <summary>
		/// The template itself wraps the file name in single quotes, here and in the next message,
		/// while ErrorFileRead above leaves it bare.
		/// </summary>
		public string ErrorUserNoPermissions { get; protected set; } = "File '{0}': program execution user does not have enough permissions.";
		public string ErrorFileNotExistsOrNoPermissions { get; protected set; } = "File '{0}' does not exist or program execution user does not have enough permissions.";
		/// <summary>
		/// A space separates the quoted {0} from {1}, so an empty second argument leaves that space
		/// at the end of the message.
		/// </summary>
		public string ErrorWindowsReportedTryingToLaunch { get; protected set; } = "Windows reported an error trying to launch '{0}' {1}";
		public string ErrorHelpFileNotFound { get; protected set; } = "Current language help file not found.";
		public string ErrorHelpFilePathNotValid { get; protected set; } = "Current language help file path is corrupt.";
		public string ErrorHelpFile { get; protected set; } = "Error opening current language help file.";
		public string JeticosOnlineShop { get; protected set; } = "Jalsalio's online shop.";
		public string DemoVersion { get; protected set; } = "Demo version!";
		public string Path { get; protected set; } = "Path";
		/// <summary>
		/// Lower-case ordinals beside the capitalized ones above, without the 9-character limit
		/// those carry.
		/// </summary>
		public string First1 { get; protected set; } = "first";
		public string Second1 { get; protected set; } = "second";
		public string Third1 { get; protected set; } = "third";
		public string Fourth1 { get; protected set; } = "fourth";
		public string Last1 { get; protected set; } = "last";
		public string At { get; protected set; } = "at";

		public string OnDay2 { get; protected set; } = "on day";

		/// <summary>
		/// The two-letter weekday forms complete the third set, from Monday to Sunday.
		/// </summary>
		public string MondayVeryShort { get; protected set; } = "Mo";
		public string TuesdayVeryShort { get; protected set; } = "Tu";
		public string WednesdayVeryShort { get; protected set; } = "We";
		public string ThursdayVeryShort { get; protected set; } = "Th";
		public string FridayVeryShort { get; protected set; } = "Fr";
		public string SaturdayVeryShort { get; protected set; } = "Sa";
		public string SundayVeryShort { get; protected set; } = "Su";
		public string ErrorApplicationComponentMissing { get; protected set; } = "Application component is missing.";
		public string ErrorLicensing { get; protected set; } = "Licensing error.";
		[StringLocalization(MaxLength = 7)]
		public string Item { get; protected set; } = "item";
		[StringLocalization(MaxLength = 7)]
		public string Items { get; protected set; } = "items";
		public string Yes { get; protected set; } = "Yes";
		public string No { get; protected set; } = "No";
		/// <summary>
		/// Advanced is 8 characters against a limit of 12.
		/// </summary>
		[StringLocalization(MaxLength = 12)]
		public string Advanced { get; protected set; } = "Advanced";
		public string NotAssigned { get; protected set; } = "Not assigned";
		public string Copy { get; protected set; } = "Copy";
		public string Copy1 { get; protected set; } = "copy";
		public string ShowHelp { get; protected set; } = "Show help";
		public string Contents { get; protected set; } = "Contents";
		public string SendFeedback { get; protected set; } = "Send feedback";
		public string SoftwareLanguage { get; protected set; } = "Software language";
		public string CurrentSoftwareLanguage { get; protected set; } = "Current software language";

		/// <summary>
		/// This and the next two addresses carry the same marker as the two near the top, so all
		/// five web and mail targets are set apart from the captions alike.
		/// </summary>
		[NonSerializableAtrribute]
		public string WebPageFeedback { get; protected set; } = "https://support.vendor.example/support/tickets/new";

		[NonSerializableAtrribute]
		public string WebPageOnlineShop { get; protected set; } = "https://www.vendor.example/online-shop/wiping";

		[NonSerializableAtrribute]
		public string WebPageEnterpriseSales { get; protected set; } = "https://www.vendor.example/buy-bcwipe";
		public string EnterpriseVersion { get; protected set; } = "Enterprise version";
		/// <summary>
		/// Holds the same text as TooltipCloseWindow, so both tooltips read alike unless a subclass
		/// assigns them differently.
		/// </summary>
		public string TooltipCancel { get; protected set; } = "Close window";
		public string TooltipCloseWindowWithoutSaving { get; protected set; } = "Close window without saving";
		public string WarningAdminPrivileges { get; protected set; } = "This action requires administrative privileges to be performed. Run the program as an administrator.";
		public string WarningNotEnoughValidDataSupplied { get; protected set; } = "Not enough or not valid data";
		public string ErrorCritical { get; protected set; } = "Critical error has occurred. To maintain stable software state BCWipe has to be restarted.";
		public string ErrorAppWillBeClosed { get; protected set; } = "Application error occured might lead to its unstable state. Application will be closed.";
		/// <summary>
		/// With "Export" as the action name this gives Export could not have been processed.
		/// </summary>
		[StringLocalization("Error of action could not have been processed", Param0 = "action name")]
		public string ErrorActionCouldNotBeProcessed { get; protected set; } = "{0} could not have been processed.";
		/// <summary>
		/// The template places {1} before {0}, so the entity name labelled Param1 comes first;
		/// string.Format(ErrorStartingExecutable, "setup.exe", "program") gives Error starting
		/// program setup.exe.
		/// </summary>
		[StringLocalization("Error starting executable file", Param0 = "executable name", Param1 = "entity name")]
		public string ErrorStartingExecutable { get; protected set; } = "Error starting {1} {0}.";
		/// <summary>
		/// With "task" and "name" this gives Data must be specified: task name.
		/// </summary>
		[StringLocalization("Error about not selected record property", Param0 = "record type", Param1 = "record property")]
		public string ErrorNotSpecifiedRecordProperty { get; protected set; } = "Data must be specified: {0} {1}.";
		public string ErrorValueMustBePositiveInteger { get; protected set; } = "Value must be a positive integer.";
		public string ErrorBadOrNotAllowedRegistryKey { get; protected set; } = "Registry key is invalid or current user does not have enough permissions to access it.";
		/// <summary>
		/// Ends without a full stop; with "log.txt" it gives File log.txt is not accessible
		/// </summary>
		public string ErrorFileNotAccesssible { get; protected set; } = "File {0} is not accessible";
	}
}
