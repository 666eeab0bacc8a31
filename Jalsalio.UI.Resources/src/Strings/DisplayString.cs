/*
 * Holds the English text for the program's labels, buttons, messages and date and unit words as
 * properties with protected setters, so a derived language class can replace any string and every
 * string it leaves alone keeps its English default. A few read-only members marked
 * NonSerializableAtrribute derive a variant from a stored string each time they are read. Most of
 * them trim the trailing space that plural, preposition and article forms carry, so they always
 * reflect whatever value a derived class assigned. GetDisplayDateTime and MegabytesToString
 * combine stored words with .NET culture formatting or StringUtils. StringLocalization attributes
 * attach a description, placeholder names or a maximum length to individual strings.
 */
using Jalsalio.UI.Resources.Strings.Localization;
using Jalsalio.UI.Utils;
using System;

namespace Jalsalio.UI.Resources.Strings {
   /// <summary>
   /// Base for string localization classes, default class is for English language
   /// </summary>
   public class DisplayString : LocalizableString {
      /// <summary>
      /// Derived on every read from EveryPlural without TrimEnd, so any trailing space in that
      /// value (the English default is "Every ") is kept. The result goes through
      /// StringUtils.UncapitalizeStart. Unlike EveryPlural1, nothing is stored here.
      /// </summary>
      [NonSerializableAtrribute]
      public string EveryPluralNoCapsStart => StringUtils.UncapitalizeStart(EveryPlural);
      /// <summary>
      /// Trims the translation-only template, so "On {0} at {1} " becomes "On {0} at {1}". The
      /// placeholders are untouched, so the result still works with string.Format. A derived class
      /// that assigns OnDayAtTime_translationOnly changes this value without further code.
      /// </summary>
      [NonSerializableAtrribute]
      public string OnDayAtTime1 => OnDayAtTime_translationOnly.TrimEnd();
      /// <summary>
      /// TooltipStart1 keeps its trailing space for joining to a following word; this trimmed form
      /// ("Start") is the one to use on its own.
      /// </summary>
      [NonSerializableAtrribute]
      public string TooltipStart => TooltipStart1.TrimEnd();
      /// <summary>
      /// Trims OnPreposition, so the English "on " becomes "on". Because this is an expression
      /// body, a translated preposition set later is picked up automatically.
      /// </summary>
      [NonSerializableAtrribute]
      public string On_date => OnPreposition.TrimEnd();
      /// <summary>
      /// Built on the already trimmed On_date rather than on OnPreposition, so the capitalized form
      /// carries no trailing space either.
      /// </summary>
      [NonSerializableAtrribute]
      public string OnCapsStart_date => StringUtils.CapitalizeStart(On_date);
      /// <summary>
      /// Trims The_article, so the English "the " becomes "the". Use this for standalone display
      /// and The_article when joining it to the next word.
      /// </summary>
      [NonSerializableAtrribute]
      public string The => The_article.TrimEnd();

      /// <summary>
      /// Protected wrapper that lets derived language classes capitalize without referring to
      /// StringUtils. GetDisplayDateTime uses it to put Today, Yesterday and Tomorrow, which are
      /// stored in lowercase, at the start of the result.
      /// </summary>
      protected string CapitalizeStart(string s) {
         return StringUtils.CapitalizeStart(s);
      }

      /// <summary>
      /// Counterpart of CapitalizeStart for derived classes. It forwards straight to
      /// StringUtils.UncapitalizeStart, the same helper EveryPluralNoCapsStart calls directly.
      /// </summary>
      protected string UncapitalizeStart(string s) {
         return StringUtils.UncapitalizeStart(s);
      }

      /// <summary>
      /// Produces "&lt;day word or short date&gt;, &lt;At_time&gt; &lt;short time&gt;". It checks
      /// only the calendar date against the local DateTime.Today, trying today, then yesterday,
      /// then tomorrow, before falling back to a numeric date. The words come from this object's
      /// possibly translated properties, but the "t" and "d" patterns come from the thread's
      /// current culture, not from the DisplayString language.
      /// </summary>
      public string GetDisplayDateTime(DateTime dateTime) {
         // Comparing .Date drops the time of day, so 00:05 and 23:55 on the current day both take
         // this branch. With the English defaults the result starts with the capitalized "today",
         // then ", at ", then the culture's short time.
         if (dateTime.Date == DateTime.Today) {
            return CapitalizeStart(Today) + ", " + At_time + " " + dateTime.ToString("t");
         }
         // AddDays(-1) on Today gives midnight yesterday, which matches any time on the previous
         // calendar day.
         if (dateTime.Date == DateTime.Today.AddDays(-1)) {
            return CapitalizeStart(Yesterday) + ", " + At_time + " " + dateTime.ToString("t");
         }
         // Same rule one day ahead. Anything two or more days away in either direction falls
         // through to the numeric date.
         if (dateTime.Date == DateTime.Today.AddDays(1)) {
            return CapitalizeStart(Tomorrow) + ", " + At_time + " " + dateTime.ToString("t");
         }
         // Fallback for every other date. For a value three days ago, the culture's short date
         // replaces the day word, for example "<short date>, at <short time>". No stored month or
         // weekday names are used here.
         return dateTime.ToString("d") + ", " + At_time + " " + dateTime.ToString("t");
      }

      /// <summary>
      /// Passes the five localized short labels, ordered from bytes to terabytes, along with the
      /// value. StringUtils.MegabytesToString picks the unit, so overriding BytesShort through
      /// TerabytesShort in a derived class changes the labels in its output.
      /// </summary>
      public string MegabytesToString(double mb) {
         return StringUtils.MegabytesToString(mb, BytesShort, KilobytesShort, MegabytesShort, GigabytesShort, TerabytesShort);
      }

      /// <summary>
      /// Each auto-property's initializer is the English default, and protected set lets only this
      /// class and derived classes replace it. Casing is part of the value: "version" and "error"
      /// are lowercase for use inside a sentence.
      /// </summary>
      public string About { get; protected set; } = "About";
      public string Version { get; protected set; } = "version";
      public string CopyrightName { get; protected set; } = "Copyright";
      public string Error { get; protected set; } = "error";
      /// <summary>
      /// MaxLength 14 is attached to the short button captions in this group. Translations of Close
      /// should stay within 14 characters.
      /// </summary>
      [StringLocalization(MaxLength = 14)]
      public string Close { get; protected set; } = "Close";
      /// <summary>
      /// The English default "Close and save" is exactly 14 characters, the full limit, so any
      /// change to it must not grow longer.
      /// </summary>
      [StringLocalization(MaxLength = 14)]
      public string CloseAndSave { get; protected set; } = "Close and save";
      /// <summary>
      /// Means that license file is missing or corrupted. User is expected to make sure software files and license files are installed.
      /// </summary>
      public string SoftwareIsNotProperlyInstalled { get; protected set; } = "The software is not properly installed.";
      /// <summary>
      /// Attached message to SoftwareIsNotProperlyInstalled string
      /// </summary>
      public string MakeSureYouUseTheLatestVersion { get; protected set; } = "Make sure you use the most recent software version provided.";
      public string ErrorExportedFunctionNotFoundInDll { get; protected set; } = "Exported function not found in the DLL module.";
      public string HomePage { get; protected set; } = "Home page";
      public string EmailAddress { get; protected set; } = "E-mail address";
      public string VendorInformation { get; protected set; } = "Vendor information";
      public string VisitWebPage { get; protected set; } = "Visit web page";
      public string Help { get; protected set; } = "Help";
      /// <summary>
      /// Lowercase and CapsStart members hold the same word in two casings, one for the middle of a
      /// sentence and one for its start. User and UserCapsStart follow the same pattern.
      /// </summary>
      public string Name { get; protected set; } = "name";
      public string NameCapsStart { get; protected set; } = "Name";
      public string User { get; protected set; } = "user";
      public string UserCapsStart { get; protected set; } = "User";
      /// <summary>
      /// Literal placeholder text, angle brackets included, for an empty list.
      /// </summary>
      public string EmptyList { get; protected set; } = "<empty>";
      public string None { get; protected set; } = "None";
      /// <summary>
      /// State of an object when enabled
      /// </summary>
      [StringLocalization("State of an object when enabled")]
      public string On { get; protected set; } = "On";
      /// <summary>
      /// State of an object when disabled
      /// </summary>
      [StringLocalization("State of an object when disabled")]
      public string Off { get; protected set; } = "Off";
      public string Ok { get; protected set; } = "OK";
      public string Cancel { get; protected set; } = "Cancel";
      public string Set { get; protected set; } = "Set";
      public string SaveSetting { get; protected set; } = "Save setting";
      public string CopyToClipboard { get; protected set; } = "Copy to clipboard";
      public string Asap { get; protected set; } = "As soon as possible";
      public string Complete { get; protected set; } = "Complete";
      /// <summary>
      /// A numeric suffix separates variants of the same word. Here Complete1 differs from Complete
      /// only in starting lowercase.
      /// </summary>
      public string Complete1 { get; protected set; } = "complete";
      public string TechnicalInformation { get; protected set; } = "Technical information";
      /// <summary>
      /// Stored in lowercase. GetDisplayDateTime capitalizes them only when they start the result.
      /// </summary>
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
      /// The editing and run-control captions from here to Resume share the 14-character limit used
      /// for Close.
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
      /// This caption gets a looser limit of 19. The English "Save and start" uses 14 of those
      /// characters.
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
      /// The member is named Repeat, but its English text is "Frequency" (9 characters) within a
      /// limit of 13.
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
      /// {0} is a declension of "saving" gerund into <see cref="SaveOption.TargetObjectType"/>. 
      /// {1} is <see cref="SaveOption.EntityIdentifierName"/>.
      /// </summary>
      [StringLocalization("Saving entity message", Param0 = "entity type", Param1 = "entity identifier")]
      public string SavingEntity { get; protected set; } = "Saving {0} {1}";
      /// <summary>
      /// {0} is a declension of "deleting" gerund into <see cref="SaveOption.TargetObjectType"/>.
      /// {1} is <see cref="SaveOption.EntityIdentifierName"/>.
      /// </summary>
      [StringLocalization("Deleting entity message", Param0 = "entity type", Param1 = "entity identifier")]
      public string DeletingEntity { get; protected set; } = "Deleting {0} {1}";
      /// <summary>
      /// {0} is a declension of "starting" gerund into <see cref="SaveOption.TargetObjectType"/>.
      /// {1} is <see cref="SaveOption.EntityIdentifierName"/>.
      /// </summary>
      [StringLocalization("Starting entity message", Param0 = "entity type", Param1 = "entity identifier")]
      public string StartingEntity { get; protected set; } = "Starting {0} {1}";
      /// <summary>
      /// {0} is a declension of "stopping" gerund into <see cref="SaveOption.TargetObjectType"/>. 
      /// {1} is <see cref="SaveOption.EntityIdentifierName"/>.
      /// </summary>
      [StringLocalization("Stopping entity message", Param0 = "entity type", Param1 = "entity identifier")]
      public string StoppingEntity { get; protected set; } = "Stopping {0} {1}";
      public string Browse { get; protected set; } = "Browse";
      public string BrowseForLocation { get; protected set; } = "Browse for location";
      public string BrowseForFile { get; protected set; } = "Browse for file";
      public string NotLicensed { get; protected set; } = "Trial version";
      /// <summary>
      /// A constructor description and a named MaxLength can be combined on one attribute. The
      /// Register caption is limited to 16 characters.
      /// </summary>
      [StringLocalization("Register software button caption", MaxLength = 16)]
      public string Register { get; protected set; } = "Register";
      public string EnterSoftwareLicense { get; protected set; } = "Manage software license";
      /// <summary>
      /// Ordinals come in four forms: lowercase, lowercase plural, capitalized and capitalized
      /// plural. All share the 9-character limit.
      /// </summary>
      [StringLocalization("First ordinal", MaxLength = 9)]
      public string First { get; protected set; } = "first";
      /// <summary>
      /// Plural forms end with a space, so they can be joined directly to a following word. The
      /// space counts toward MaxLength: "first " uses 6 of 9.
      /// </summary>
      [StringLocalization("First ordinal plural", MaxLength = 9)]
      public string FirstPlural { get; protected set; } = "first ";
      [StringLocalization("First ordinal", MaxLength = 9)]
      public string FirstCapsStart { get; protected set; } = "First";
      [StringLocalization("First ordinal plural", MaxLength = 9)]
      public string FirstCapsStartPlural { get; protected set; } = "First ";
      [StringLocalization("Second ordinal", MaxLength = 9)]
      public string Second { get; protected set; } = "second";
      [StringLocalization("Second ordinal plural", MaxLength = 9)]
      public string SecondPlural { get; protected set; } = "second ";
      [StringLocalization("Second ordinal", MaxLength = 9)]
      public string SecondCapsStart { get; protected set; } = "Second";
      [StringLocalization("Second ordinal plural", MaxLength = 9)]
      public string SecondCapsStartPlural { get; protected set; } = "Second ";
      [StringLocalization("Third ordinal", MaxLength = 9)]
      public string Third { get; protected set; } = "third";
      [StringLocalization("Third ordinal plural", MaxLength = 9)]
      public string ThirdPlural { get; protected set; } = "third ";
      [StringLocalization("Third ordinal", MaxLength = 9)]
      public string ThirdCapsStart { get; protected set; } = "Third";
      [StringLocalization("Third ordinal plural", MaxLength = 9)]
      public string ThirdCapsStartPlural { get; protected set; } = "Third ";
      [StringLocalization("Fourth ordinal", MaxLength = 9)]
      public string Fourth { get; protected set; } = "fourth";
      [StringLocalization("Fourth ordinal plural", MaxLength = 9)]
      public string FourthPlural { get; protected set; } = "fourth ";
      [StringLocalization("Fourth ordinal", MaxLength = 9)]
      public string FourthCapsStart { get; protected set; } = "Fourth";
      /// <summary>
      /// "Fourth " is the longest English ordinal at 7 characters, including its trailing space.
      /// </summary>
      [StringLocalization("Fourth ordinal plural", MaxLength = 9)]
      public string FourthCapsStartPlural { get; protected set; } = "Fourth ";
      /// <summary>
      /// Last follows the same four-form pattern as the numbered ordinals.
      /// </summary>
      [StringLocalization("Last ordinal", MaxLength = 9)]
      public string Last { get; protected set; } = "last";
      [StringLocalization("Last ordinal plural", MaxLength = 9)]
      public string LastPlural { get; protected set; } = "last ";
      [StringLocalization("Last ordinal", MaxLength = 9)]
      public string LastCapsStart { get; protected set; } = "Last";
      [StringLocalization("Last ordinal plural", MaxLength = 9)]
      public string LastCapsStartPlural { get; protected set; } = "Last ";
      public string OtherCapsStart { get; protected set; } = "Other";
      /// <summary>
      /// Suffixes for numeric ordinals, for example 1 followed by "st" gives "1st". Each has a
      /// plural twin ending in a space for joining to the next word.
      /// </summary>
      [StringLocalization("First ordinal ending")]
      public string OrdinalFirstEnding { get; protected set; } = "st";
      [StringLocalization("First ordinal ending plural")]
      public string OrdinalFirstEndingPlural { get; protected set; } = "st ";
      [StringLocalization("Second ordinal ending")]
      public string OrdinalSecondEnding { get; protected set; } = "nd";
      [StringLocalization("Second ordinal ending plural")]
      public string OrdinalSecondEndingPlural { get; protected set; } = "nd ";
      [StringLocalization("Third ordinal ending")]
      public string OrdinalThirdEnding { get; protected set; } = "rd";
      [StringLocalization("Third ordinal ending plural")]
      public string OrdinalThirdEndingPlural { get; protected set; } = "rd ";
      /// <summary>
      /// "th" is the common ending for ordinals that do not take "st", "nd" or "rd".
      /// </summary>
      [StringLocalization("Common ordinal ending")]
      public string OrdinalCommonEnding { get; protected set; } = "th";
      [StringLocalization("Common ordinal ending plural")]
      public string OrdinalCommonEndingPlural { get; protected set; } = "th ";
      /// <summary>
      /// Full unit names. MegabytesToString uses only the short forms below.
      /// </summary>
      public string Bytes { get; protected set; } = "Bytes";
      public string Kilobytes { get; protected set; } = "Kilobytes";
      public string Megabytes { get; protected set; } = "Megabytes";
      public string Gigabytes { get; protected set; } = "Gigabytes";
      public string Terabytes { get; protected set; } = "Terabytes";
      /// <summary>
      /// These five short labels are what MegabytesToString passes on.
      /// </summary>
      [StringLocalization("Short byte unit")]
      public string BytesShort { get; protected set; } = "B";
      [StringLocalization("Short kilobyte unit")]
      public string KilobytesShort { get; protected set; } = "KB";
      [StringLocalization("Short megabyte unit")]
      public string MegabytesShort { get; protected set; } = "MB";
      [StringLocalization("Short gigabyte unit")]
      public string GigabytesShort { get; protected set; } = "GB";
      [StringLocalization("Short terabyte unit")]
      public string TerabytesShort { get; protected set; } = "TB";
      /// <summary>
      /// Singular and "(s)" forms are mixed here. Year and Week are singular, Months and Weeks
      /// cover both numbers, and Days is capitalized.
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
      /// Short time-unit labels, all with descriptions for translators. WeeksShort is declared
      /// separately near the end of the class.
      /// </summary>
      [StringLocalization("Short millisecond unit")]
      public string MillisecondsShort { get; protected set; } = "ms";
      [StringLocalization("Short second unit")]
      public string SecondsShort { get; protected set; } = "s";
      [StringLocalization("Short minute unit")]
      public string MinutesShort { get; protected set; } = "min";
      [StringLocalization("Short hour unit")]
      public string HoursShort { get; protected set; } = "h";
      [StringLocalization("Short day unit")]
      public string DaysShort { get; protected set; } = "d";
      /// <summary>
      /// File and Files are capped at 7 characters, the same limit as Item and Items.
      /// </summary>
      [StringLocalization(MaxLength = 7)]
      public string File { get; protected set; } = "file";
      [StringLocalization(MaxLength = 7)]
      public string Files { get; protected set; } = "files";
      public string Folder { get; protected set; } = "folder";
      public string Pattern { get; protected set; } = "pattern";
      public string Key { get; protected set; } = "key";
      public string RegistryKeyCapsStart { get; protected set; } = "Registry key";
      public string RegistryKeysCapsStart { get; protected set; } = "Registry keys";
      /// <summary>
      /// GetDisplayDateTime does not read AM or PM. Its time part comes from the culture's "t"
      /// pattern.
      /// </summary>
      public string AM { get; protected set; } = "AM";
      public string PM { get; protected set; } = "PM";
      /// <summary>
      /// Full weekday names start the week on Monday. The short, very short and plural weekday sets
      /// are declared in the same order.
      /// </summary>
      public string Monday { get; protected set; } = "Monday";
      public string Tuesday { get; protected set; } = "Tuesday";
      public string Wednesday { get; protected set; } = "Wednesday";
      public string Thursday { get; protected set; } = "Thursday";
      public string Friday { get; protected set; } = "Friday";
      public string Saturday { get; protected set; } = "Saturday";
      public string Sunday { get; protected set; } = "Sunday";
      [StringLocalization("Short Monday name")]
      public string MondayShort { get; protected set; } = "Mon";
      [StringLocalization("Short Tuesday name")]
      public string TuesdayShort { get; protected set; } = "Tue";
      [StringLocalization("Short Wednesday name")]
      public string WednesdayShort { get; protected set; } = "Wed";
      [StringLocalization("Short Thursday name")]
      public string ThursdayShort { get; protected set; } = "Thu";
      [StringLocalization("Short Friday name")]
      public string FridayShort { get; protected set; } = "Fri";
      [StringLocalization("Short Saturday name")]
      public string SaturdayShort { get; protected set; } = "Sat";
      [StringLocalization("Short Sunday name")]
      public string SundayShort { get; protected set; } = "Sun";
      /// <summary>
      /// Full month names. The three-letter short forms follow.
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
      [StringLocalization("Short January name")]
      public string JanuaryShort { get; protected set; } = "Jan";
      [StringLocalization("Short February name")]
      public string FebruaryShort { get; protected set; } = "Feb";
      [StringLocalization("Short March name")]
      public string MarchShort { get; protected set; } = "Mar";
      [StringLocalization("Short April name")]
      public string AprilShort { get; protected set; } = "Apr";
      /// <summary>
      /// In English the short and full May are the same three letters. They stay separate members
      /// so a translation can differ.
      /// </summary>
      [StringLocalization("Short May name")]
      public string MayShort { get; protected set; } = "May";
      [StringLocalization("Short June name")]
      public string JuneShort { get; protected set; } = "Jun";
      [StringLocalization("Short July name")]
      public string JulyShort { get; protected set; } = "Jul";
      [StringLocalization("Short August name")]
      public string AugustShort { get; protected set; } = "Aug";
      [StringLocalization("Short September name")]
      public string SeptemberShort { get; protected set; } = "Sep";
      [StringLocalization("Short October name")]
      public string OctoberShort { get; protected set; } = "Oct";
      [StringLocalization("Short November name")]
      public string NovemberShort { get; protected set; } = "Nov";
      [StringLocalization("Short December name")]
      public string DecemberShort { get; protected set; } = "Dec";
      /// <summary>
      /// Labels for how often something happens, from Always to OnMonth.
      /// </summary>
      public string Always { get; protected set; } = "Always";
      public string OnceADay { get; protected set; } = "Once a day";
      public string OnceAWeek { get; protected set; } = "Once a week";
      public string OnceAMonth { get; protected set; } = "Once a month";
      /// <summary>
      /// OnDay shows "Date", while OnDay1 ("On day") and OnDay2 ("on day") hold different wordings.
      /// Each is a separate member and is translated on its own.
      /// </summary>
      public string OnDay { get; protected set; } = "Date";
      public string OnDay1 { get; protected set; } = "On day";
      public string OnDefinedWeekDay { get; protected set; } = "Weekday";
      public string Weekdays { get; protected set; } = "Weekdays";
      public string OnMonth { get; protected set; } = "On month";
      /// <summary>
      /// Every is the capitalized singular pronoun. EveryPlural ("Every ") and EveryPlural1 ("every
      /// ") are plural forms with a trailing space, and EveryPluralNoCapsStart is derived from the
      /// former.
      /// </summary>
      [StringLocalization("'Every' pronoun singular")]
      public string Every { get; protected set; } = "Every";
      [StringLocalization("'Every' pronoun plural")]
      public string EveryPlural { get; protected set; } = "Every ";
      [StringLocalization("'Every' pronoun plural")]
      public string EveryPlural1 { get; protected set; } = "every ";
      /// <summary>
      /// {0} is the day and {1} the time. string.Format with "Monday" and "10:00" gives "On Monday
      /// at 10:00".
      /// </summary>
      [StringLocalization("On day at time string", Param0 = "day", Param1 = "time")]
      public string OnDayAtTime { get; protected set; } = "On {0} at {1}";
      /// <summary>
      /// The same template with a trailing space. OnDayAtTime1 exposes the trimmed version.
      /// </summary>
      [StringLocalization("On day at time string in certain languages", Param0 = "day", Param1 = "time")]
      public string OnDayAtTime_translationOnly { get; protected set; } = "On {0} at {1} ";
      [StringLocalization("'At {time}' string", Param0 = "time")]
      public string AtTime { get; protected set; } = "At {0}";
      /// <summary>
      /// {0} takes an already formed ordinal. With "3rd" and "10:00" the result is "On the 3rd day
      /// at 10:00".
      /// </summary>
      [StringLocalization("Date/time string on the ordinal day at time", Param0 = "day", Param1 = "time")]
      public string OnOrdinalDayAtTime { get; protected set; } = "On the {0} day at {1}";
      /// <summary>
      /// {0} is the count N. With 5 the result is "every 5 days". EveryWeeks works the same way for
      /// weeks.
      /// </summary>
      [StringLocalization("'Every N days' string", Param0 = "days quantity (N)")]
      public string EveryDays { get; protected set; } = "every {0} days";
      public string TooltipConfirm { get; protected set; } = "Confirm";
      public string TooltipCloseWindow { get; protected set; } = "Close window";
      /// <summary>
      /// Two-placeholder form, {0} then {1}. QuestionConfirmDeletion1 takes a single argument.
      /// </summary>
      public string QuestionConfirmDeletion { get; protected set; } = "Are you sure you want to delete {0} {1}?";
      public string QuestionConfirmDeletion1 { get; protected set; } = "Are you sure you want to delete {0}?";
      public string WarningCaptionDefault { get; protected set; } = "Warning";
      public string WarningFileNotExists { get; protected set; } = "File {0} does not exist.";
      public string WarningUnsavedRecord { get; protected set; } = "You haven't saved the changes you made for {0} {1}.";
      public string WarningSaveDataBeforeClosing { get; protected set; } = "Please save data/settings prior to closing application.";
      /// <summary>
      /// Here {1} comes before {0}, unlike in WarningUnsavedRecord. string.Format binds by index,
      /// so arguments ("rule", "Daily") give: You haven't saved the changes you made for "Daily"
      /// rule. Save?
      /// </summary>
      public string QuestionSaveEntity { get; protected set; } = "You haven't saved the changes you made for \"{1}\" {0}. Save?";
      public string ErrorCaptionDefault { get; protected set; } = "Error";
      public string ErrorFileNotFound { get; protected set; } = "File {0} not found.";
      public string ErrorSecurity { get; protected set; } = "Security error was encountered.";
      public string ErrorValueTypeIsUnexpected { get; protected set; } = "Value type is unexpected.";
      /// <summary>
      /// ErrorEntityEmpty and ErrorRecordAlreadyExists take two arguments, placed in index order as
      /// "The {0} {1} ...".
      /// </summary>
      public string ErrorEntityEmpty { get; protected set; } = "The {0} {1} cannot be empty";
      public string ErrorNotLatinLayout { get; protected set; } = "Text entered must be in latin layout.";
      public string ErrorValueLowerThanAllowed { get; protected set; } = "Value specified is lower than allowed: {0}.";
      public string ErrorValueDoesNotExist { get; protected set; } = "Value does not exist.";
      public string ErrorRecordAlreadyExists { get; protected set; } = "The {0} {1} already exists.";
      public string ErrorInvalidString { get; protected set; } = "The string entered is not valid.";
      public string ErrorEmptyList { get; protected set; } = "List contains no records.";
      public string ErrorEmptyList1 { get; protected set; } = "Please select at least one {0}";
      public string ErrorFileRead { get; protected set; } = "Failed to read from file {0}.";
      public string ErrorUserNoPermissions { get; protected set; } = "File '{0}': program execution user does not have enough permissions.";
      public string ErrorFileNotExistsOrNoPermissions { get; protected set; } = "File '{0}' does not exist or program execution user does not have enough permissions.";
      /// <summary>
      /// {0} is quoted and {1} follows after a space, so a caller can append extra detail after the
      /// quoted value.
      /// </summary>
      public string ErrorWindowsReportedTryingToLaunch { get; protected set; } = "Windows reported an error trying to launch '{0}' {1}";
      public string ErrorHelpFileNotFound { get; protected set; } = "Current language help file not found.";
      public string ErrorHelpFilePathNotValid { get; protected set; } = "Current language help file path is corrupt.";
      public string ErrorHelpFile { get; protected set; } = "Error opening current language help file.";
      public string ErrorSoftwareTerminated { get; protected set; } = "Software terminated by system.";
      public string ErrorSoftwareNotInstalled { get; protected set; } = "Software not installed.";
      public string JeticosOnlineShop { get; protected set; } = "Get BCWipe for home use";
      public string DemoVersion { get; protected set; } = "Trial version!";
      public string Path { get; protected set; } = "Path";
      /// <summary>
      /// Stored without surrounding spaces. GetDisplayDateTime adds ", " before it and " " after
      /// it. AtSpaced and AtCapsStartSpaced are the variants that already include a trailing space.
      /// </summary>
      public string At_time { get; protected set; } = "at";
      public string OnDay2 { get; protected set; } = "on day";
      /// <summary>
      /// Two-letter weekday abbreviations, shorter than the three-letter Short set.
      /// </summary>
      [StringLocalization("Very short Monday name")]
      public string MondayVeryShort { get; protected set; } = "Mo";
      [StringLocalization("Very short Tuesday name")]
      public string TuesdayVeryShort { get; protected set; } = "Tu";
      [StringLocalization("Very short Wednesday name")]
      public string WednesdayVeryShort { get; protected set; } = "We";
      [StringLocalization("Very short Thursday name")]
      public string ThursdayVeryShort { get; protected set; } = "Th";
      [StringLocalization("Very short Friday name")]
      public string FridayVeryShort { get; protected set; } = "Fr";
      [StringLocalization("Very short Saturday name")]
      public string SaturdayVeryShort { get; protected set; } = "Sa";
      [StringLocalization("Very short Sunday name")]
      public string SundayVeryShort { get; protected set; } = "Su";
      /// <summary>
      /// For example there's a prior installed DLL which belongs to the APPLICATION but the 
      /// latter is corrupt or missing for sure, so we have to indicate that there's something wrong in the 
      /// application and signal that it should be repaired or update using the newest software pack.
      /// </summary>
      public string ErrorApplicationComponentMissing { get; protected set; } = "Application component is missing.";
      public string ErrorLicensing { get; protected set; } = "Licensing error.";
      /// <summary>
      /// Item and Items are limited to 7 characters, matching File and Files.
      /// </summary>
      [StringLocalization(MaxLength = 7)]
      public string Item { get; protected set; } = "item";
      [StringLocalization(MaxLength = 7)]
      public string Items { get; protected set; } = "items";
      public string Yes { get; protected set; } = "Yes";
      public string No { get; protected set; } = "No";
      /// <summary>
      /// Advanced gets a limit of 12, looser than the 14 used for most buttons only by two
      /// characters.
      /// </summary>
      [StringLocalization(MaxLength = 12)]
      public string Advanced { get; protected set; } = "Advanced";
      public string NotAssigned { get; protected set; } = "Not assigned";
      public string Copy { get; protected set; } = "Copy";
      public string Copy1 { get; protected set; } = "copy";
      public string ShowHelp { get; protected set; } = "Show help";
      public string Contents { get; protected set; } = "User Guide";
      public string SendFeedback { get; protected set; } = "Send feedback";
      public string SoftwareLanguage { get; protected set; } = "Software language";
      public string EnterpriseVersion { get; protected set; } = "Enterprise version";
      /// <summary>
      /// Same English text as TooltipCloseWindow. Keeping separate members lets a translation word
      /// them differently.
      /// </summary>
      public string TooltipCancel { get; protected set; } = "Close window";
      public string TooltipCloseWindowWithoutSaving { get; protected set; } = "Close window without saving";
      public string WarningAdminPrivileges { get; protected set; } = "This action requires administrative privileges to be performed. Run the program as an administrator.";
      public string WarningNotEnoughValidDataSupplied { get; protected set; } = "Not enough or not valid data";
      public string ErrorCritical { get; protected set; } = "Critical error has occurred. To maintain stable software state BCWipe has to be restarted.";
      public string ErrorAppWillBeClosed { get; protected set; } = "Application error occured might lead to its unstable state. Application will be closed.";
      /// <summary>
      /// Param0 names the placeholder for translators. The variant below has no placeholder, so its
      /// attribute carries only a description.
      /// </summary>
      [StringLocalization("Error of action could not have been processed", Param0 = "action name")]
      public string ErrorActionCouldNotBeProcessed { get; protected set; } = "'{0}' action could not have been processed.";
      [StringLocalization("Error of action could not have been processed")]
      public string ErrorActionCouldNotBeProcessed1 { get; protected set; } = "Action could not have been processed.";
      /// <summary>
      /// The entity name {1} comes before the executable name {0}. Arguments ("setup.exe",
      /// "installer") give "Error starting installer setup.exe."
      /// </summary>
      [StringLocalization("Error starting executable file", Param0 = "executable name", Param1 = "entity name")]
      public string ErrorStartingExecutable { get; protected set; } = "Error starting {1} {0}.";
      /// <summary>
      /// Arguments go in the order record type, then record property, after the colon.
      /// </summary>
      [StringLocalization("Error about not specified record property", Param0 = "record type", Param1 = "record property")]
      public string ErrorNotSpecifiedRecordProperty { get; protected set; } = "Data must be specified: {0} {1}.";
      public string ErrorValueMustBePositiveInteger { get; protected set; } = "Value must be a positive integer.";
      public string ErrorBadOrNotAllowedRegistryKey { get; protected set; } = "Registry key is invalid or current user does not have enough permissions to access it.";
      public string ErrorFileNotAccesssible { get; protected set; } = "File {0} is not accessible";
      public string Confirm { get; protected set; } = "Confirm";
      public string Reject { get; protected set; } = "Reject";
      public string Back { get; protected set; } = "Back";
      [StringLocalization("Display name of a command to open detailed view")]
      public string Details { get; protected set; } = "Details";
      public string FileNotPresentOrNoAccessRights { get; protected set; } = "file not present or not enough access rights";
      public string RebootIfPersists { get; protected set; } = "Reboot your computer if problem persists.";
      /// <summary>
      /// The description is given through the named Description property instead of the constructor
      /// argument the other attributes use.
      /// </summary>
      [StringLocalization(Description = "Request for software reinstallation", Param0 = "software name")]
      public string ReinstallSoftware { get; protected set; } = "Please reinstall {0} software.";
      public string ContactViaEmail { get; protected set; } = "Contact via email";
      public string JalsalioSoftware { get; protected set; } = "Jalsalio software";
      public string NoValidLicense { get; protected set; } = "No valid license found! Please register a valid license purchased from vendor.";
      public string NoAccessRights { get; protected set; } = "no access rights";
      public string Import { get; protected set; } = "Import";
      public string ErrorRegistryFailedWrite { get; protected set; } = "Failed to write data to Registry.";
      public string ErrorRegistryFailedRead { get; protected set; } = "Failed to read data from Registry.";
      public string Minimize { get; protected set; } = "Minimize";
      public string Maximize { get; protected set; } = "Maximize";
      public string Restore { get; protected set; } = "Restore";
      public string Size { get; protected set; } = "Size";
      public string Volumes { get; protected set; } = "Volumes";
      public string ErrorValueMustBePositiveNumber { get; protected set; } = "Value must be a positive number.";
      public string ErrorSoftwareInstallationIsCorrupt { get; protected set; } = "Software installation is corrupt.";
      public string ErrorSoftwareConfiguration { get; protected set; } = "Error in software configuration.";
      /// <summary>
      /// At1_time is capitalized with no trailing space. AtSpaced and AtCapsStartSpaced add a
      /// trailing space for direct concatenation with a time.
      /// </summary>
      public string At1_time { get; protected set; } = "At";
      public string AtSpaced { get; protected set; } = "at ";
      public string AtCapsStartSpaced { get; protected set; } = "At ";
      public string DefaultSettingsRestored { get; protected set; } = "Default settings will be restored and saved when edited.";
      /// <summary>
      /// Stored with a trailing space for joining. TooltipStart returns it trimmed.
      /// </summary>
      public string TooltipStart1 { get; protected set; } = "Start ";
      public string WarningNotValidData { get; protected set; } = "Not valid data";
      /// <summary>
      /// Plural weekday names, suitable for templates such as OnWeekDaysAtTime.
      /// </summary>
      public string MondayPlural { get; protected set; } = "Mondays";
      public string TuesdayPlural { get; protected set; } = "Tuesdays";
      public string WednesdayPlural { get; protected set; } = "Wednesdays";
      public string ThursdayPlural { get; protected set; } = "Thursdays";
      public string FridayPlural { get; protected set; } = "Fridays";
      public string SaturdayPlural { get; protected set; } = "Saturdays";
      public string SundayPlural { get; protected set; } = "Sundays";
      /// <summary>
      /// {0} is the count N. With 2 the result is "every 2 weeks".
      /// </summary>
      [StringLocalization("'Every N weeks' string", Param0 = "weeks quantity (N)")]
      public string EveryWeeks { get; protected set; } = "every {0} weeks";
      public string ByEvent { get; protected set; } = "By event";
      public string Skip { get; protected set; } = "Skip";
      public string Day { get; protected set; } = "Day";
      /// <summary>
      /// Three placeholders in order: ordinal, weekday, time. ("second", "Tuesdays", "09:00") gives
      /// "On the second Tuesdays at 09:00".
      /// </summary>
      [StringLocalization("Date/time string on weekdays at time", Param0 = "ordinal", Param1 = "weekdays", Param2 = "time")]
      public string OnWeekDaysAtTime { get; protected set; } = "On the {0} {1} at {2}";
      public string ErrorNameEmpty { get; protected set; } = "Name cannot be empty.";
      /// <summary>
      /// The trailing space is part of the stored value. On_date and OnCapsStart_date give trimmed
      /// forms.
      /// </summary>
      [StringLocalization("Preposition used with the day")]
      public string OnPreposition { get; protected set; } = "on ";
      /// <summary>
      /// Stored with a trailing space. The returns it trimmed.
      /// </summary>
      [StringLocalization("Article")]
      public string The_article { get; protected set; } = "the ";
      public string SelectFile { get; protected set; } = "Select file";
      public string SelectFiles { get; protected set; } = "Select file(s)";
      public string SaveAs { get; protected set; } = "Save as";
      public string TooltipShowUserManual { get; protected set; } = "Open user manual";
      public string TooltipSubmitATicket { get; protected set; } = "Submit Jalsalio software ticket";
      /// <summary>
      /// Carries NonSerializableAtrribute like the computed members at the top, even though it is a
      /// stored property with a protected setter.
      /// </summary>
      [NonSerializableAtrribute]
      public string Success { get; protected set; } = "Success";
      public string Cut { get; protected set; } = "Cut";
      public string Paste { get; protected set; } = "Paste";
      public string OpenLocation { get; protected set; } = "Open location";
      public string AddFile1 { get; protected set; } = "Add file";
      public string AddPathPattern { get; protected set; } = "Add path pattern";
      /// <summary>
      /// Short week label, next to the other short time units in purpose.
      /// </summary>
      [StringLocalization("Short week unit")]
      public string WeeksShort { get; protected set; } = "w";
      public string ErrorDataNotSaved { get; protected set; } = "Some data/settings have not been saved.";
      public string ErrorSoftwareClosed { get; protected set; } = "Software has been closed.";
      public string ExpiredDemoVersion { get; protected set; } = "Expired trial version!";
      public string CommonPreferences { get; protected set; } = "Common preferences";
      public string OpenSettings { get; protected set; } = "Open settings";
      public string TooltipReject { get; protected set; } = "Reject";
      /// <summary>
      /// {0} takes the name of the window that failed to show.
      /// </summary>
      public string ErrorShowingWindow { get; protected set; } = "Error showing {0} window";
      public string Application { get; protected set; } = "Application";
      public string Disk { get; protected set; } = "disk";
      /// <summary>
      /// "day(s)" covers both numbers in lowercase. Days holds the capitalized "Days" and DaysShort
      /// the single letter "d".
      /// </summary>
      public string Days1 { get; protected set; } = "day(s)";

   }
}
