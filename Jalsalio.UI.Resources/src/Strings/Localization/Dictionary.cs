using System;

namespace Jalsalio.UI.Resources.Strings.Localization {
    /// <summary>
    /// Determines localization dictionary parameters and unique dictionary ID 
    /// </summary>
    public class Dictionary {
		/// <summary>
		/// Marks a dictionary that was never loaded; the parameterless-free constructor still lets
		/// callers pass it, and Index defaults to it.
		/// </summary>
		public static readonly IntPtr InvalidIndex = new IntPtr(-1);

        /// <summary>
        /// Dictionary's unique ID
        /// </summary>
        public IntPtr Index { get; set; } = InvalidIndex;

        /// <summary>
        /// Dictionary's language name
        /// For example: "German" or "English"
        /// </summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Path to file which was as source for the LangFile creation
        /// </summary>
        public string Path { get; set; } = string.Empty;

        /// <summary>
        /// Creates new instance of language dictionary
        /// </summary>
        /// <param name="index">Unique dictionary ID - successful result of LoadLang function</param>
        /// <param name="name">Translator specified name of localized language</param>
        public Dictionary( IntPtr index, string name = "") {
            // Stored as given; nothing here checks it against InvalidIndex, so callers must pass
            // the handle the load returned.
            Index = index;
            Name = name;
        }
    }
}
