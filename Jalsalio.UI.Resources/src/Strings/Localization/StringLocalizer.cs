/*
 * Moves localizable strings between LocalizableString instances and text files and translates them
 * through a native dictionary library. Extract writes each instance's translatable properties as
 * "original"= / "original" line pairs, base-most type first; ApplyLocalization and
 * ReadLocalizationProperties parse a file back, first its translator information block of
 * KEY="value" entries, then the string section, mapping each original text to its property.
 * LoadLocalizationFile loads a file into the native library and returns a Dictionary whose Index
 * is then passed to TranslateUsingDictionary, LocalizeUsingLoadedDictionary and
 * ResetLocalizationDictionary. Each file read and native call runs with the thread's UI culture
 * set to invariant, and the caller's culture is restored in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Utils.Exceptions;
using Jalsalio.UI.Windows;
using Jalsalio.UI.Resources.DllExports;
using Jalsalio.UI.Windows.Diagnostics;

namespace Jalsalio.UI.Resources.Strings.Localization {

    /// <summary>
    /// Provides set of tools and functions to extract, localize, and obtain localized strings
    /// </summary>
    public class StringLocalizer {
        public static string FileNameLang = "LangFile.txt";

        /// <summary>
        /// Marker texts matched with Contains against header lines; the information block is read
        /// as a variable section, so its header is found by this name alone.
        /// </summary>
        private const string TranslatorInformationBlockStartString = "Translator Information Block";
        private const string SectionStartString = "Text file start";

        /// <summary>
        /// Seeks to the end before every write, so text is appended whatever the stream position
        /// is. GetBytes emits no byte-order mark. A failed write is only reported on the console,
        /// and later writes still go ahead.
        /// </summary>
        private static void WriteToEnd(FileStream writeStream, string s) {
            writeStream.Seek(0, SeekOrigin.End);

            UTF8Encoding encoding = new UTF8Encoding();
            byte[] data = encoding.GetBytes(s.ToArray());

            try {
                writeStream.Write(data, 0, data.Length);
            } catch (Exception ex) {
                Console.WriteLine(string.Format("StringLocalizer: Unable to write {0} bytes: {1}", data.Length, ex.Message));
            }
        }

        /// <summary>
        /// Writes one type's own public properties (DeclaredOnly), so calling it once per type in
        /// the hierarchy writes each property exactly once. The type must derive from
        /// LocalizableString; the base class itself is rejected. Metadata properties are skipped,
        /// attribute notes go out as // lines that the reader ignores, and a property whose value
        /// is not a string writes no entry.
        /// </summary>
        private static void WriteTypePropertiesValues(LocalizableString localizableString, Type type, FileStream writeStream) {
            if (!type.IsSubclassOf(typeof(LocalizableString)))
                throw new TypeInitializationException(
                    typeof(LocalizableString).FullName,
                    new Exception("Failed to write type properties values: type " + type.FullName + " is not a localizable string"));

            WriteToEnd(writeStream, Environment.NewLine + "//// Localizable strings type : " + type.FullName + Environment.NewLine + Environment.NewLine);

            PropertyInfo[] properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
            foreach (PropertyInfo property in properties) {
                if ((NonSerializableAtrribute)property.GetCustomAttribute(typeof(NonSerializableAtrribute)) != null)
                    continue;

                StringLocalizationAttribute stringLocalizationAttribute = (StringLocalizationAttribute)property.GetCustomAttribute(typeof(StringLocalizationAttribute));
                if (stringLocalizationAttribute != null) {
                    if (stringLocalizationAttribute.Description != null) {
                        WriteToEnd(writeStream, "// String description: " + stringLocalizationAttribute.Description + Environment.NewLine);
                    }
                
                    if (stringLocalizationAttribute.Param0 != null) {
                        WriteToEnd(writeStream, "// String parameter 0: " + stringLocalizationAttribute.Param0 + Environment.NewLine);
                    }
                
                    if (stringLocalizationAttribute.Param1 != null) {
                        WriteToEnd(writeStream, "// String parameter 1: " + stringLocalizationAttribute.Param1 + Environment.NewLine);
                    }

                    if (stringLocalizationAttribute.Param2 != null) {
                        WriteToEnd(writeStream, "// String parameter 2: " + stringLocalizationAttribute.Param2 + Environment.NewLine);
                    }

                    // Limits of 10000 and above, the Int32.MaxValue default included, are left
                    // out.
                    if (stringLocalizationAttribute.MaxLength < 10000)
                        WriteToEnd(writeStream, string.Format("// Maximum allowed length: {0} characters{1}", stringLocalizationAttribute.MaxLength, Environment.NewLine));
                }

                string value = property.GetValue(localizableString) as string;
                if (value != null) {
                    // The original text is written both as key and as placeholder translation:
                    // default "Open file" gives "Open file"= on one line, "Open file" on the next,
                    // then a blank line; the reader joins the two lines again.
                    WriteToEnd(writeStream, "\"" + value + "\"=" + Environment.NewLine + "\"" + value + "\"" + Environment.NewLine + System.Environment.NewLine);
                }
            }
        }

        /// <summary>
        /// Reads key="value" entries after a header line until the next section start or an "End
        /// of" line, from the stream's current position; the stream is not rewound here.
        /// </summary>
        private static void ReadSection(LocalizableString localizableString, FileStream readStream, string sectionName, bool isVariableSection = false) {
            // readString accumulates a line ending in '=' with the following line, so both the
            // one-line KEY="value" form and the two-line form written by Extract parse the same
            // way.
            string readString = string.Empty;
            bool sectionFound = false;

            // Left undisposed because disposing a StreamReader closes the underlying stream, which
            // the caller still owns and seeks afterwards. The reader buffers ahead, so the stream
            // position afterwards can lie past the lines consumed.
            StreamReader sr = new StreamReader(readStream, Encoding.UTF8);
            while (sr.Peek() >= 0) {
                string line = sr.ReadLine();
                line = line.Trim(' ');
                // A variable section header only needs to contain sectionName; a string section
                // header must contain both the "Text file start" marker and sectionName.
                if (!sectionFound) {
                    if ((isVariableSection || line.Contains(SectionStartString)) && line.Contains(sectionName))
                        sectionFound = true;
                } else {
                    // A following section header or an "End of <name>" line ends the read; running
                    // out of lines ends it too, without error.
                    if (line.Contains(SectionStartString) || line.Contains("End of " + sectionName))
                        return;

                    if (line.StartsWith("//"))
                        continue;

                    readString += line;

                    // Blank lines and lines ending in '=' wait for more text: "Open"= is held,
                    // then joined with "Abrir" into "Open"="Abrir" before splitting.
                    if (line.Length == 0 || line.Last() == '=')
                        continue;

                    // The key comes from the part before the first '='; a joined line with no '='
                    // is discarded and the buffer reset.
                    string[] lineSplitted = readString.Split('=');
                    readString = string.Empty;
                    if (lineSplitted.Length >= 2) {

                        string origValueWithParentheses = lineSplitted[0].Trim(' ');
                        string propName = null;

                        // Both branches strip the first and last character, the quotes:
                        // "PROGRAM_NAME" becomes PROGRAM_NAME. In a variable section the key goes
                        // to SetValue directly, and a key shorter than two characters throws
                        // ArgumentOutOfRangeException, which the public readers report as
                        // IOException. In a string section the key is original text mapped to a
                        // property name, and an unmatched text leaves propName null so the entry
                        // is skipped.
                        if (isVariableSection) {
                            propName = origValueWithParentheses.Substring(1, origValueWithParentheses.Length - 2);
                        } else {
                            DebugLogger.Instance.Try(
                                () => propName = localizableString.GetPropertyNameByOriginalValue(origValueWithParentheses.Substring(1, origValueWithParentheses.Length - 2)),
                                null, null, DebugLogger.LogLevel.Warning);
                        }

                        if (propName != null) {
                            // The value is trimmed and its quotes stripped the same way: "Abrir"
                            // becomes Abrir.
                            string origValWithParenthesesTrimmed = lineSplitted[1].Trim();
                            string origVal = origValWithParenthesesTrimmed.Substring(1, origValWithParenthesesTrimmed.Length - 2);

                            localizableString.SetValue(propName, origVal);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the string section, whose header is found by the sectionName passed in.
        /// </summary>
        private static void ReadTypePropertiesValues(LocalizableString localizableString, FileStream readStream, string sectionName) {
            ReadSection(localizableString, readStream, sectionName);
        }

        /// <summary>
        /// Writes original (untranslated) localizable strings of <paramref name="localizableString"/> and its base types to <paramref name="writeStream"/>
        /// </summary>
        /// <param name="localizableString">Instance of class containg at least one public string property to be translated</param>
        /// <param name="writeStream">Stream that the strings should be written to</param>
        public static void WriteLocalizablePropertiesValues(LocalizableString localizableString, FileStream writeStream) {
            // Collects the runtime type and its ancestors up to but not including
            // LocalizableString, then writes them base-most first so inherited strings come before
            // a subclass's own. Example: for C : B : LocalizableString the list is [C, B] and is
            // written B, then C; a direct subclass takes the else branch and writes only itself.
            IList<Type> types = new List<Type>();

            types.Add(localizableString.GetType());
            Type baseType = localizableString.GetType().BaseType;

            if (baseType != typeof(LocalizableString)) {
                do {
                    types.Add(baseType);
                    baseType = baseType.BaseType;
                } while (baseType != typeof(LocalizableString));

                foreach (Type type in types.Reverse()) {
                    WriteTypePropertiesValues(localizableString, type, writeStream);
                }
            } else {
                WriteTypePropertiesValues(localizableString, localizableString.GetType(), writeStream);
            }
        }

        /// <summary>
        /// Writes all instances into one file in array order. The existing file is deleted first
        /// because OpenWrite keeps a file's old contents, so shorter output would leave trailing
        /// bytes of a longer earlier file. Any failure, deletion included, is rethrown as
        /// UnauthorizedAccessException carrying the cause's message.
        /// </summary>
        public static void Extract(LocalizableString[] localizableStrings, string fileName = "Lang.txt") {
            try {
                if (FileSystem.FileExists(fileName))
                    File.Delete(fileName);
                
                using (FileStream readWriteStream = File.OpenWrite(fileName)) {
                    if (readWriteStream != null) {
                        if (!readWriteStream.CanWrite) {
                            Console.WriteLine("StringLocalizer: Opened file " + fileName + " but unable to write to it");
                            return;
                        }

                        foreach (LocalizableString localizableString in localizableStrings) {
                            WriteLocalizablePropertiesValues(localizableString, readWriteStream);
                        }
                    }
                }
            } catch (Exception ex) {
                throw new UnauthorizedAccessException("Unable to extract localizable properties to " + fileName + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Extracts localization strings from <paramref name="fileName"/> locale translation file to provided <paramref name="localizableString"/> array of localizable classes
        /// </summary>
        /// <param name="localizableString">Instance of class to be used as a localization dictionary</param>
        /// <param name="fileName">Path to the file with locale translations</param>
        public static void ApplyLocalization(LocalizableString localizableString, string fileName) {
            // Checked before the try block, so FileNotFoundException reaches the caller unwrapped.
            if (!FileSystem.FileExists(fileName))
                throw new FileNotFoundException("Localization file not found", fileName);

            CultureInfo previousCultureInfo = Thread.CurrentThread.CurrentUICulture;
            try {
                Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;

                using (FileStream readStream = File.OpenRead(fileName)) {
                    if (readStream != null) {
                        if (!readStream.CanRead)
                            throw new IOException("Opened file " + fileName + " but unable to read from it");

                        // Each read buffers ahead of the lines it returns, so the stream is rewound
                        // before the second one.
                        ReadSection(localizableString, readStream, TranslatorInformationBlockStartString, true);
                        readStream.Seek(0, SeekOrigin.Begin);
                        // The file name is passed as the section name, so the string section
                        // header inside the file must contain this same path text together with
                        // the section marker.
                        ReadTypePropertiesValues(localizableString, readStream, fileName);
                    }
                }
            } catch (UnauthorizedAccessException dex) { // do not intercept this exception yet
                // Access errors pass through unchanged; argument errors, such as a malformed
                // quoted entry, become IOException; anything else becomes
                // InvalidOperationException.
                throw dex;
            } catch (ArgumentException aex) {
                throw new IOException("Cannot read from file " + fileName, aex);
            }
            catch(Exception ex) {
                throw new InvalidOperationException("Unable to apply localization", ex);
            } finally {
                Thread.CurrentThread.CurrentUICulture = previousCultureInfo;
            }
        }

        /// <summary>
        /// Same flow as ApplyLocalization, but only the translator information block is read,
        /// filling the metadata properties and any property whose name appears as a key; the string
        /// section is not touched.
        /// </summary>
        public static void ReadLocalizationProperties(LocalizableString localizableString, string fileName) {
            if (!FileSystem.FileExists(fileName))
                throw new FileNotFoundException("Localization file not found", fileName);

            CultureInfo previousCultureInfo = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;

                using (FileStream readStream = File.OpenRead(fileName))
                {
                    if (readStream != null)
                    {
                        if (!readStream.CanRead)
                            throw new IOException("Opened file " + fileName + " but unable to read from it");

                        ReadSection(localizableString, readStream, TranslatorInformationBlockStartString, true);
                    }
                }
            }
            catch (UnauthorizedAccessException dex)
            {   // do not intercept this exception yet
                throw dex;
            }
            catch (ArgumentException aex)
            {
                throw new IOException("Cannot read from file " + fileName, aex);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Unable to read file " + fileName + " localization properties", ex);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = previousCultureInfo;
            }
        }

        /// <summary>
        /// Translates each settable, translatable property declared below LocalizableString: its
        /// default text is taken from a fresh instance, sent through TranslateUsingDictionary, and
        /// the result is written to localizableString. A text whose translation fails is
        /// remembered, so a later property with the same default skips the native call and keeps
        /// its current value.
        /// </summary>
        public static void LocalizeUsingLoadedDictionary(LocalizableString localizableString, Dictionary dictionary) {
            Type type = localizableString.GetType();
            object obj = Activator.CreateInstance(type);

            PropertyInfo[] properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public);
            IList<string> previouslyProcessedStrings = new List<string>();

            foreach (PropertyInfo property in properties) {
                // Metadata properties are excluded both by declaring type and by attribute;
                // read-only properties are skipped because the result could not be stored.
                if (property.DeclaringType == typeof(LocalizableString) ||
                    property.SetMethod == null ||
                    property.IsDefined(typeof(NonSerializableAtrribute))) {
                    continue;
                }

                object propertyValue = property.GetValue( obj);
                if (!(propertyValue is string defaultString))
                    continue;

                if (previouslyProcessedStrings.Contains(defaultString))
                    continue;
                
                string localizedString = null;
                // A translation that does not complete leaves localizedString null, which records
                // the text as failed below.
                DebugLogger.Instance.Try(
                    () => localizedString = TranslateUsingDictionary( defaultString, dictionary),
                    null, null, DebugLogger.LogLevel.Info);

                if (localizedString == null)
                    previouslyProcessedStrings.Add( defaultString);
                else
                    property.SetValue( localizableString, localizedString);
            }
        }


        /// <summary>
        /// Restores all serializable string properties to their original values
        /// </summary>
        /// <param name="localizableString">Instance of class to be used as a localization dictionary</param>
        public static void RestoreDefault(LocalizableString localizableString) {
            // Copies each non-metadata string property's default from a fresh instance back
            // through SetValue; metadata properties keep the values read from a file, and
            // properties without a setter are left as they are.
            Type type = localizableString.GetType();
            object obj = Activator.CreateInstance(type);

            PropertyInfo[] properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public);
            foreach (PropertyInfo property in properties) {
                NonSerializableAtrribute nonSerializable = (NonSerializableAtrribute)property.GetCustomAttribute(typeof(NonSerializableAtrribute));
                if (property.PropertyType != typeof(string) || nonSerializable != null)
                    continue;

                string targetValue = (string)property.GetValue(obj);
                localizableString.SetValue( property.Name, targetValue);
            }
        }

        /// <summary>
        /// Reads the file twice: the native library loads it into a dictionary whose index the
        /// returned Dictionary keeps, and ReadLocalizationProperties fills a throwaway instance
        /// from its information block to name the dictionary. Example: a file in folder de without
        /// a LANGUAGE_NAME_NEUTRAL entry is named de.
        /// </summary>
        public static Dictionary LoadLocalizationFile(string filePath) {
            // Restored in finally, so a current-directory change made during the native load does
            // not outlive this call.
            string curDir = Directory.GetCurrentDirectory();

            Dictionary dictionary = null;

            CultureInfo previousCultureInfo = Thread.CurrentThread.CurrentUICulture;

            try {
                Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;

                IntPtr dictionaryIndex = IntPtr.Zero;

                object result = null;
                LangFile2.ExecuteExported(() => {
                    // The index written through the ref argument is stored as is; if LoadLang
                    // leaves it unchanged it stays IntPtr.Zero rather than
                    // Dictionary.InvalidIndex.
                    result = LangFile2.LoadLang(filePath, ref dictionaryIndex);
                });

                dictionary = new Dictionary( dictionaryIndex);

                LocalizableString localizableString = new LocalizableString();
                ReadLocalizationProperties( localizableString, filePath);
                
                dictionary.Path = filePath;
                dictionary.Name = !string.IsNullOrEmpty(localizableString.LanguageNameNeutral) ? localizableString.LanguageNameNeutral : new FileInfo(filePath).Directory.Name;
            }
            catch(DllNotFoundException dnex) {
                // A missing native library becomes SoftwareException; every other failure,
                // property reading included, is wrapped in TargetInvocationException.
                throw new SoftwareException(dnex, ApplicationType.ConsoleApp);
            }
            catch(Exception ex) {
                throw new TargetInvocationException("Failed loading current localization dictionary", ex);
            }
            finally {
                Directory.SetCurrentDirectory(curDir);
                Thread.CurrentThread.CurrentUICulture = previousCultureInfo;
            }

            return dictionary;
        }


        /// <summary>
        /// Passes the dictionary's index back to the native library; any failure is wrapped in
        /// TargetInvocationException.
        /// </summary>
        public static void ResetLocalizationDictionary(Dictionary dictionary) {
            CultureInfo previousCultureInfo = Thread.CurrentThread.CurrentUICulture;

            try {
                Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
                LangFile2.ExecuteExported(() => {
                    LangFile2.Reset(dictionary.Index);
                });
            }
            catch (Exception ex) {
                throw new TargetInvocationException("Failed resetting current localization dictionary", ex);
            }
            finally {
                Thread.CurrentThread.CurrentUICulture = previousCultureInfo;
            }
        }

        /// <summary>
        /// Calls the native translator, which returns the text's address and reports a buffer
        /// address through bufferAddr; the text is copied into a managed string and the buffer is
        /// then released with FreeBuffer. Empty input returns empty without a native call. A null
        /// result raises NotSupportedException, and a FreeBuffer result of false raises
        /// InvalidOperationException.
        /// </summary>
        public static string TranslateUsingDictionary(string stringToTranslate, Dictionary dictionary) {

            if (stringToTranslate == string.Empty)
                return string.Empty;

            IntPtr bufferAddr = default(IntPtr);
            object returnValue = null;

            CultureInfo previousCultureInfo = Thread.CurrentThread.CurrentUICulture;

            try {
                Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;

                LangFile2.ExecuteExported(() => {
                    IntPtr resultAddress = LangFile2.TranslateStrCompatW(dictionary.Index, stringToTranslate, ref bufferAddr);
                    // Copied before the buffer is freed below; a zero address yields null.
                    returnValue = Marshal.PtrToStringUni(resultAddress);
                });
            }
            catch (Exception ex) {
                throw new TargetInvocationException("Failed to apply given string current(" + dictionary.Name + ") localization: \"" + stringToTranslate + "\"", ex);
            }
            finally {
                // Restored first, so a throw below leaves the caller's culture in place.
                Thread.CurrentThread.CurrentUICulture = previousCultureInfo;

                // Runs whether or not the native call threw, so after a failed call this
                // NotSupportedException replaces the TargetInvocationException thrown above.
                if (returnValue == null) {
                    throw new NotSupportedException(LangFile2.FileName + " has failed to apply given string current (" + dictionary.Name + ") localization: \"" + stringToTranslate + "\"");
                }

                if (returnValue is string result) {
                    try {
                        object resultCode = null;
                        LangFile2.ExecuteExported(() => {
                            resultCode = LangFile2.FreeBuffer(bufferAddr);
                        });

                        // The free result is checked only when it comes back as a bool.
                        if(resultCode is bool)
                        {
                            bool freeBufferResult = (bool) resultCode;
                            if (!freeBufferResult)
                                throw new InvalidOperationException(LangFile2.FileName + " has failed to free previously allocated buffer: \"" + result + "\"");
                        }
                    }
                    catch (TargetInvocationException tex) {
                        throw new TargetInvocationException(LangFile2.FileName + " has failed to free previously allocated buffer: \"" + result + "\"", tex);
                    }
                    catch (Exception) {
                        throw;
                    }
                }
            }

            return returnValue as string;
        }

        /// <summary>
        /// Returns the name of the folder holding the file, e.g. a Lang.txt inside folder es gives
        /// es; the file need not exist.
        /// </summary>
        public static string GetLocalizationFileLanguageName(string fileName) {
            // Trim local language dictionary file path and name and extract directory
            FileInfo localizationFileInfo = new FileInfo(fileName);
            DirectoryInfo directoryInfo = new DirectoryInfo(localizationFileInfo.DirectoryName);

            // base language name from directory name
            return directoryInfo.Name;
        }
    }
}
