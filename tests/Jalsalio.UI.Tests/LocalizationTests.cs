/*
 * Tests the localization path. A temporary language file is written in the layout the localizer
 * parses, then either applied straight to a display-string object or first loaded into a
 * Dictionary, and the resulting properties are checked for translated and default values. One test
 * also restores the defaults, and another resets the dictionary and checks that a failing
 * translation leaves the UI culture alone. The extract test goes the other way: it writes a
 * language file from a display-string instance and checks the notes written above its entries.
 */
using System.Globalization;
using System.IO;
using Jalsalio.UI.Resources.Strings.Localization;
using Xunit;
using LegacyDisplayString = Jalsalio.UI.Resources.Localization.DisplayString;

namespace Jalsalio.UI.Tests
{
    public class LocalizationTests
    {
        // A language file as StringLocalizer.ApplyLocalization reads it: the translator block, then
        // the text section whose header names the file; entries are "original"="translation".
        private static string WriteLanguageFile()
        {
            // Each call makes its own new temporary directory, so no two tests share a file. The
            // same path is written into the "Text file start" header, so the header always names
            // the file it sits in.
            string path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "LangFile.txt");
            // "Close" puts its translation on the next line and "Jalsalio software" keeps it on
            // the same line, so both entry layouts are parsed. There is no "OK" entry, so Ok must
            // keep its default.
            File.WriteAllText(path,
                "// Translator Information Block\n\"LANGUAGE_NAME_NEUTRAL\"=\n\"German\"\n\"LANGUAGE_NAME_NATIVE\"=\"Deutsch\"\n" +
                "// End of Translator Information Block\n// Text file start " + path + "\n" +
                "\"Close\"=\n\"Schliessen\"\n\"Jalsalio software\"=\"Jalsalio-Software\"\n");
            return path;
        }

        [Fact]
        public void LanguageFileTranslatesDisplayStringAndKeepsDefaultsForMissingKeys()
        {
            // 002's DisplayString derives from the root one, which the legacy dialogs hold as
            // Localization.DisplayString (MessageBoxLegacy.DisplayStringStatic).
            var displayString = new Jalsalio.UI.Resources.DisplayString();
            // The implicit conversion to the base type lets a translation be read back through the
            // type the legacy dialogs use.
            LegacyDisplayString legacy = displayString;

            StringLocalizer.ApplyLocalization(displayString, WriteLanguageFile());

            // ToString joins the native name with the neutral name in parentheses, both taken from
            // the translator block.
            Assert.Equal("Deutsch (German)", displayString.ToString());
            Assert.Equal("Schliessen", displayString.Close);
            Assert.Equal("Jalsalio-Software", legacy.JalsalioSoftware);
            Assert.Equal("OK", displayString.Ok);
            Assert.Equal("Schliessen", displayString.GetLocalizedSingleString("Close"));

            // After the restore, Close is back to its English default while LanguageNameNeutral
            // still reads "German", so the translator information is not reset.
            StringLocalizer.RestoreDefault(displayString);
            Assert.Equal("Close", displayString.Close);
            Assert.Equal("German", displayString.LanguageNameNeutral);
        }

        [Fact]
        public void ExtractWritesAttributeNotesAndSkipsNonSerializableStrings()
        {
            string path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "Lang.txt");

            StringLocalizer.Extract(new LocalizableString[] { new Jalsalio.UI.Resources.Strings.DisplayString() }, path);

            // Normalizes Windows line endings so the expected fragments, written with "\n", match
            // on any platform.
            string text = File.ReadAllText(path).Replace("\r\n", "\n");
            Assert.Contains("// String description: Error of action could not have been processed\n// String parameter 0: action name\n" +
                "\"'{0}' action could not have been processed.\"=\n\"'{0}' action could not have been processed.\"\n", text);
            // The length limit note sits on the line directly above the entry it applies to.
            Assert.Contains("// Maximum allowed length: 14 characters\n\"Close and save\"=", text);
            Assert.DoesNotContain("\"Success\"=", text);
        }

        [Fact]
        public void LoadedDictionaryTranslatesThroughTheLanguageLibrary()
        {
            var displayString = new Jalsalio.UI.Resources.DisplayString();
            Dictionary dictionary = StringLocalizer.LoadLocalizationFile(WriteLanguageFile());
            // The dictionary takes its Name from the neutral language name in the translator
            // block.
            Assert.Equal("German", dictionary.Name);

            StringLocalizer.LocalizeUsingLoadedDictionary(displayString, dictionary);
            Assert.Equal("Schliessen", displayString.Close);
            Assert.Equal("OK", displayString.Ok);

            // After the reset the dictionary can no longer translate, and the assertion below
            // expects NotSupportedException.
            StringLocalizer.ResetLocalizationDictionary(dictionary);
            // A failed translation leaves the caller's UI culture in place.
            CultureInfo previous = CultureInfo.CurrentUICulture, culture = CultureInfo.CurrentUICulture = new CultureInfo("en-US");
            Assert.Throws<System.NotSupportedException>(() => StringLocalizer.TranslateUsingDictionary("Close", dictionary));
            Assert.Same(culture, CultureInfo.CurrentUICulture);
            // Puts the thread's UI culture back so later tests on the same thread start from it.
            CultureInfo.CurrentUICulture = previous;
        }
    }
}
