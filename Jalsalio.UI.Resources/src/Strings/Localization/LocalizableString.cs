/*
 * Provides a base class whose public string properties serve as a translation table: a subclass
 * gives each property its original text as default, lookups map that text to a property name, and
 * the property's current value is the possibly translated text. The two attributes mark properties
 * for the localizer: one carries translator notes and a length limit, the other marks the built-in
 * metadata properties declared here. SetValue sends the upper-case keys of a file's information
 * block to those metadata properties and otherwise sets the property of the same name, so file
 * keys and property names share one path. Lookups build a fresh instance of the runtime type, so
 * every subclass needs a public parameterless constructor.
 */
using System;
using System.Reflection;
using Jalsalio.UI.Windows.Diagnostics;

namespace Jalsalio.UI.Resources.Strings.Localization {
    /// <summary>
    /// Translator notes for one property; fields left null are not written out.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class StringLocalizationAttribute : Attribute {
        /// <summary>
        /// The localizer writes this limit only when it is below 10000, so the Int32.MaxValue
        /// default writes no limit line.
        /// </summary>
        public int MaxLength = Int32.MaxValue;
        public string Description, Param0, Param1, Param2;

        public StringLocalizationAttribute() {}
        public StringLocalizationAttribute(string description) {
            Description = description;
        }
    }

    /// <summary>
    /// Marks properties holding file metadata rather than translatable text; the localizer skips
    /// them when writing strings, restoring defaults and translating through a dictionary.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class NonSerializableAtrribute : Attribute {}

    /// <summary>
    /// Provides localization dictionary encapsulating properties and localization function
    /// </summary>
    public class LocalizableString {

        public const string LanguageNameNeutralGerman = "German";
        public const string LanguageNameNeutralItalian = "Italian";
        public const string LanguageNameNeutralFrench = "French";
        public const string LanguageNameNeutralRussian = "Russian";
        public const string LanguageNameNeutralSpanish = "Spanish";

        public const string LocalizationKeyEnglish = "en";
        public const string LocalizationKeyGerman = "de";
        public const string LocalizationKeyItalian = "it";
        public const string LocalizationKeyFrench = "fr";
        public const string LocalizationKeyRussian = "ru";
        public const string LocalizationKeySpanish = "es";

        /// <summary>
        /// Keys as they appear in a file's translator information block; SetValue maps each one to
        /// the metadata property of the same meaning, e.g. "PROGRAM_NAME" to ProgramName.
        /// </summary>
        public const string PropNameLanguageNameNeutral = "LANGUAGE_NAME_NEUTRAL";
        public const string PropNameLanguageNameNative = "LANGUAGE_NAME_NATIVE";
        public const string PropNameLanguageLocaleNumber = "LANGUAGE_LOCALE_NUMBER";
        public const string PropNameLanguageReadStart = "LANGUAGE_READ_START";
        public const string PropNameProgramName = "PROGRAM_NAME";
        public const string PropNameProgramVersion = "PROGRAM_VERSION";
        public const string PropNameTranslatorName = "TRANSLATOR_NAME";
        public const string PropNameTranslatorEmail = "TRANSLATOR_EMAIL";
        public const string PropNameTranslatorWeb = "TRANSLATOR_WEB";
        public const string PropNameTranslatingDate = "TRANSLATING_DATE";
        public const string PropNameHelpFile = "HELP_FILE";
        public const string PropNameHelpFileWebSite = "HELP_FILE_WEB_SITE";
        public const string PropNameSetupLicenseFile = "SETUP_LICENSE_FILE";

        /// <summary>
        /// Finds the public string property whose default equals value by reading a freshly built
        /// instance rather than this one, so the match is made on original text even after this
        /// instance was translated. Comparison is case-sensitive; if two properties share a
        /// default, the first one reflection returns wins. Example: a subclass property OkButton
        /// with default "OK" gives "OkButton" for "OK". No match, null value included, throws
        /// MissingMemberException.
        /// </summary>
        public string GetPropertyNameByOriginalValue(string value) {
            Type classType = GetType();

            // Activator throws when the runtime type has no public parameterless constructor.
            object classInstance = Activator.CreateInstance(classType);

            PropertyInfo[] instanceProps = classType.GetProperties(BindingFlags.Instance | BindingFlags.Public);
            foreach (PropertyInfo prop in instanceProps) {
                // Inherited metadata properties are included, so a text equal to a metadata
                // default such as "Left" resolves to LanguageReadStart.
                if (prop.PropertyType != typeof(string))
                    continue;
                
                string propString = prop.GetValue(classInstance) as string;
                if (propString != null && string.Compare(propString, value) == 0)
                    return prop.Name;
            }

            throw new MissingMemberException(classType.Name, "[PropertyName] with value == \"" + value + "\"");
        }

        /// <summary>
        /// Translates one original text in two steps: original text to property name through the
        /// default instance, then that property's current value on this instance. Empty input
        /// returns at once; when no property matches, a warning is logged and the original text
        /// comes back unchanged.
        /// </summary>
        public string GetLocalizedSingleString(string originalSingleString) {
            if (originalSingleString == string.Empty)
                return string.Empty;

            string propName = null;
            // propName stays null if the lookup does not complete, which selects the fallback at
            // the end.
            DebugLogger.Instance.Try(
                () => propName = GetPropertyNameByOriginalValue( originalSingleString),
                null, null, DebugLogger.LogLevel.Warning);

            if (propName != null) {
                // A null current value fails this type test too and takes the warning path below.
                if (GetValue(propName) is string localizedString)
                    return localizedString;

                DebugLogger.Instance.Log("Property of original value \"" + originalSingleString + "\" is not of type string", DebugLogger.LogLevel.Warning);
                return originalSingleString;
            }

            DebugLogger.Instance.Log("Failed to find property of original value \"" + originalSingleString + "\"", DebugLogger.LogLevel.Warning);
            return originalSingleString;
        }

        /// <summary>
        /// Looks the name up on the runtime type, so subclass properties are found; an unknown name
        /// throws MissingMemberException rather than returning null.
        /// </summary>
        public object GetValue(string propertyName) {
            PropertyInfo targetProperty = GetType().GetProperty( propertyName);
            if (targetProperty == null) {
                throw new MissingMemberException(GetType().FullName, propertyName);
            }

            return targetProperty.GetValue( this);
        }

        /// <summary>
        /// Information-block keys are matched first and resolved on the base class, where the
        /// metadata properties are declared; any other key is taken as a property name on the
        /// runtime type. Example: "PROGRAM_NAME" sets ProgramName, while "OkButton" sets that
        /// subclass property.
        /// </summary>
        public void SetValue(string propertyName, string propertyValue) {
            Type originalPropertyType = typeof(LocalizableString);

            PropertyInfo targetProperty = null;
            switch (propertyName) {
                case PropNameLanguageNameNeutral:
                    targetProperty = originalPropertyType.GetProperty("LanguageNameNeutral");
                    break;
                case PropNameLanguageNameNative:
                    targetProperty = originalPropertyType.GetProperty("LanguageNameNative");
                    break;
                case PropNameLanguageLocaleNumber:
                    targetProperty = originalPropertyType.GetProperty("LanguageLocaleNumber");
                    break;
                case PropNameLanguageReadStart:
                    targetProperty = originalPropertyType.GetProperty("LanguageReadStart");
                    break;
                case PropNameHelpFile:
                    targetProperty = originalPropertyType.GetProperty("HelpFile");
                    break;
                case PropNameHelpFileWebSite:
                    targetProperty = originalPropertyType.GetProperty("HelpFileWebSite");
                    break;
                case PropNameProgramName:
                    targetProperty = originalPropertyType.GetProperty("ProgramName");
                    break;
                case PropNameProgramVersion:
                    targetProperty = originalPropertyType.GetProperty("ProgramVersion");
                    break;
                case PropNameTranslatingDate:
                    targetProperty = originalPropertyType.GetProperty("TranslatingDate");
                    break;
                case PropNameTranslatorEmail:
                    targetProperty = originalPropertyType.GetProperty("TranslatorEmail");
                    break;
                case PropNameTranslatorName:
                    targetProperty = originalPropertyType.GetProperty("TranslatorName");
                    break;
                case PropNameTranslatorWeb:
                    targetProperty = originalPropertyType.GetProperty("TranslatorWeb");
                    break;
                case PropNameSetupLicenseFile:
                    targetProperty = originalPropertyType.GetProperty("SetupLicenseFile");
                    break;
                default:
                    Type type = GetType();

                    // An unknown name throws, while a known property without a setter is skipped
                    // without error.
                    PropertyInfo prop = type.GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public);
                    if (prop == null) {
                        throw new MissingMemberException(type.FullName, propertyName);
                    }

                    if (prop.SetMethod != null) {
                        prop.SetValue(this, propertyValue);
                    }

                    return;
            }

            // Skips the write only when a mapped metadata property cannot be found by name.
            targetProperty?.SetValue(this, propertyValue);
        }

        /// <summary>
        /// Metadata filled from the translator information block of a language file.
        /// </summary>
        [NonSerializableAtrribute] 
        public string LanguageNameNeutral { get; set; } = "";
        
        [NonSerializableAtrribute]
        public string LanguageNameNative { get; set; } = "";

        /// <summary>
        /// Kept as a string because SetValue passes file text through without conversion.
        /// </summary>
        [NonSerializableAtrribute]
        public string LanguageLocaleNumber { get; set; } = "0";

        [NonSerializableAtrribute]
        public string LanguageReadStart { get; set; } = "Left";

        [NonSerializableAtrribute]
        public string ProgramName { get; set; } = "";

        [NonSerializableAtrribute]
        public string ProgramVersion { get; set; } = "";

        [NonSerializableAtrribute]
        public string TranslatorName { get; set; } = "";
        
        [NonSerializableAtrribute]
        public string TranslatorEmail { get; set; } = "";
        
        [NonSerializableAtrribute]
        public string TranslatorWeb { get; set; } = "";
        
        [NonSerializableAtrribute]
        public string TranslatingDate { get; set; } = "";

        [NonSerializableAtrribute]
        public string HelpFile { get; set; } = "";

        [NonSerializableAtrribute]
        public string HelpFileWebSite { get; set; } = "";

        [NonSerializableAtrribute]
        public string SetupLicenseFile { get; set; } = "setupLicense.txt";

        /// <summary>
        /// Shows the native name followed by the neutral name in parentheses, e.g. "Deutsch
        /// (German)"; without a native name only the neutral name is returned, and with neither the
        /// result is empty.
        /// </summary>
        public override string ToString() {
            bool containsNative = !string.IsNullOrEmpty(LanguageNameNative);
            return (containsNative? LanguageNameNative + " (" : string.Empty) + LanguageNameNeutral + (containsNative? ")" : string.Empty);
        }
    }
}
