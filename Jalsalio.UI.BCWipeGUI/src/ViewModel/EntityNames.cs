/*
 * Supplies the nouns the UI puts into its messages, each as a public property with an English
 * starting value. Singular, plural and capital-first forms are kept as separate strings, so no
 * casing or pluralising is computed anywhere.
 */
using Jalsalio.UI.BCWipeGUI.Model;
using Jalsalio.UI.Resources.Strings.Localization;

namespace Jalsalio.UI.BCWipeGUI.ViewModel
{
    /// <summary>
    /// Defaults are the English names; the protected setters let localization replace them.
    /// </summary>
    public class EntityNames : LocalizableString, IEntityNames
    {
        public string ComputerState { get; protected set; } = "computer state";

        /// <summary>
        /// TaskSet holds the word "task", while the Task property below holds "command"; callers
        /// get the word by which property they read, not by what the property's name suggests.
        /// </summary>
        public string TaskSet { get; protected set; } = "task";

        public string TaskSetCapsStart { get; protected set; } = "Task";

        /// <summary>
        /// Plural forms written with "(s)" serve any count with one string, so no count-based
        /// choice is made here.
        /// </summary>
        public string TaskSets { get; protected set; } = "task(s)";

        public string Task { get; protected set; } = "command";

        public string WipingScheme { get; protected set; } = "wiping scheme";

        public string WipingSchemeCapsStart { get; protected set; } = "Wiping scheme";

        public string WipingSchemes { get; protected set; } = "wiping schemes";

        public string User { get; protected set; } = "user";

        public string Volume { get; protected set; } = "volume";

        /// <summary>
        /// The 7-character limit lets localized text fit where it is shown.
        /// </summary>
        [StringLocalization(MaxLength = 7)]
        public string File { get; protected set; } = "file";

        /// <summary>
        /// Same 7-character limit as the singular form.
        /// </summary>
        [StringLocalization(MaxLength = 7)]
        public string Files { get; protected set; } = "files";

        public string Folder { get; protected set; } = "folder";

        public string Pattern { get; protected set; } = "pattern";

        /// <summary>
        /// Key is the short lower-case word; the two registry forms below are separate
        /// capital-first phrases, not built from it.
        /// </summary>
        public string Key { get; protected set; } = "key";

        public string RegistryKeyCapsStart { get; protected set; } = "Registry key";

        public string RegistryKeysCapsStart { get; protected set; } = "Registry keys";

        public string Year { get; protected set; } = "year";

        public string Months { get; protected set; } = "month(s)";

        public string Week { get; protected set; } = "week";

        public string Weeks { get; protected set; } = "week(s)";

        public string Days { get; protected set; } = "day(s)";
    }
}
