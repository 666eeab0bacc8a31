/*
 * Reads and writes Windows registry values through Microsoft.Win32. The readers open a hive in a
 * chosen view, 64-bit unless told otherwise, and return a value as int, string, byte array or raw
 * object. A missing key, a missing value or a wrong data type becomes an ArgumentException, and
 * access failures become a SecurityException. The writers target the 64-bit view of HKCU or HKLM
 * and create keys as needed. Path helpers split a full name such as
 * HKEY_LOCAL_MACHINE\Software\Jalsalio into hive and inner path. ValuesWatcher uses them with
 * GetValueData to poll a set of values every second and report changes.
 */
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows.Diagnostics;
using Jalsalio.UI.Windows.DllExports;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Security.Principal;
using System.Threading;

namespace Jalsalio.UI.Windows
{
    public class RegistryBase
    {
        public const string HivePrefix = "HKEY_";
        public const string HiveNameCurrentUser = "HKEY_CURRENT_USER";
        public const string HiveNameLocalMachine = "HKEY_LOCAL_MACHINE";
        public const string KeyNameDotnetFramework4VersionInstalled = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\";
        public const string ValueNameDotnetFrameworkReleaseInstalled = "Release";
        public const string KeyPathSoftwareJalsalio = @"Software\Jalsalio";
        /// <summary>
        /// The 32-bit redirected location of the Software\Jalsalio key, for reading from a 64-bit
        /// view without switching views.
        /// </summary>
        public const string KeyPathSoftware32Jalsalio = @"SOFTWARE\WOW6432Node\Jalsalio";
        public const string KeyNameOdsDirName = "ODSDir";
        public const string KeyPathToastApps = @"Software\Microsoft\Windows\CurrentVersion\Notifications\Settings\";
        public const string KeyNameToastJalsalioUI = "Jalsalio.UI";
        public const string ValueNameToastAppIsEnabled = "IsEnabled";
        public const int TimeoutWriteMs = 100;

        /// <summary>
        /// Reads ODSDir under HKLM\Software\Jalsalio in the 64-bit view through GetValueDataString,
        /// so a missing key, a missing value or a non-string value surfaces as ArgumentException
        /// rather than a null path.
        /// </summary>
        public static string GetDebugLoggingDirectoryPath()
        {
            return GetValueDataString(RegistryBase.KeyPathSoftwareJalsalio, RegistryBase.KeyNameOdsDirName, RegistryHive.LocalMachine, RegistryView.Registry64);
        }

        /// <summary>
        /// Strips everything up to and including the first backslash. For example,
        /// "HKEY_CURRENT_USER\Software\Jalsalio" becomes "Software\Jalsalio". A path with no
        /// backslash is returned whole, so a bare hive name comes back as itself.
        /// </summary>
        public static string GetRegistryKeyPathInsideHive(string registryKeyPathFull)
        {
            int slashIndex = registryKeyPathFull.IndexOf('\\');
            if (slashIndex != -1)
            {
                return registryKeyPathFull.Substring(slashIndex + 1);
            }
            else
            {
                return registryKeyPathFull;
            }
        }

        /// <summary>
        /// REG_DWORD data comes back from GetValue as a boxed int and is unboxed, and string data
        /// is parsed. Any other kind, such as a REG_QWORD that arrives as long, is rejected. A
        /// missing key or value throws instead of yielding a default, so callers that can tolerate
        /// absence should test with ValueExists first.
        /// </summary>
        public static int GetValueDataInt(string keyPath, string name, RegistryHive hive = RegistryHive.CurrentUser,
            RegistryView registryView = RegistryView.Registry64)
        {
            object value;
            int valueInt;
            // Access failures from opening or reading are rethrown below as SecurityException with
            // the original as inner exception, so callers handle one type for permission problems;
            // the ArgumentExceptions raised inside pass through unchanged.
            try
            {
                // OpenSubKey returns null rather than throwing when the key is absent, and the
                // null check below turns that into an ArgumentException.
                using (RegistryKey registryKey = RegistryKey.OpenBaseKey(hive, registryView).OpenSubKey(keyPath))
                {
                    if (registryKey != null)
                    {
                        value = registryKey.GetValue(name);
                        if (value != null)
                        {
                            if (value is int)
                            {
                                valueInt = (int)value;
                            }
                            else if (value is string)
                            {
                                // int.TryParse accepts an optional sign and surrounding
                                // whitespace, so " 42 " gives 42, while "0x2A", "4.2" or an empty
                                // string fails and throws ArgumentException.
                                int intResult = -1;
                                if (!int.TryParse((string)value, out intResult))
                                {
                                    throw new ArgumentException("Value type is unexpected.", "name");
                                }
                                else
                                {
                                    valueInt = intResult;
                                }
                            }
                            else
                            {
                                throw new ArgumentException("Value type is unexpected.", "name");
                            }
                        }
                        else
                        {
                            throw new ArgumentException("Value does not exist.", "hive, keyPath, name");
                        }
                    }
                    else
                    {
                        throw new ArgumentException("Key does not exist.", "hive, keyPath");
                    }
                }
            }
            catch (UnauthorizedAccessException uax)
            {
                throw new SecurityException("Security error was encountered.", uax);
            }
            catch (SecurityException sx)
            {
                throw new SecurityException("Security error was encountered.", sx);
            }
            return valueInt;
        }

        /// <summary>
        /// The write goes to the 64-bit view, also from a 32-bit process. Only HKCU and HKLM can be
        /// named.
        /// </summary>
        [Obsolete("Function is to be called from non-x64 built code only")]
        public static void SetValueDataIntRegistry64(string keyPath, string name, long value, RegistryHive hive = RegistryHive.CurrentUser)
        {
            switch (hive)
            {
                case RegistryHive.CurrentUser:
                case RegistryHive.LocalMachine:
                    break;
                default:
                    throw new ArgumentException("Parameter value is not supported", "hive");
            }
            try
            {
                // CreateSubKey creates the key if it is missing, in the 64-bit view that the readers
                // use. The kind is given so that a REG_DWORD is stored, which GetValueDataInt reads back.
                using (RegistryKey registryKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64).CreateSubKey(keyPath))
                {
                    registryKey.SetValue(name, value, RegistryValueKind.DWord);
                }
            }
            catch (UnauthorizedAccessException uax)
            {
                throw new SecurityException("Security error was encountered.", uax);
            }
        }

        /// <summary>
        /// Only string data is accepted. REG_SZ and REG_EXPAND_SZ both arrive as string, the latter
        /// with environment variables expanded by GetValue's default behaviour. A REG_MULTI_SZ
        /// arrives as string[] and is rejected.
        /// </summary>
        public static string GetValueDataString(string keyPath, string name, RegistryHive hive = RegistryHive.CurrentUser,
            RegistryView registryView = RegistryView.Registry64)
        {
            try
            {
                using (RegistryKey registryKey = RegistryKey.OpenBaseKey(hive, registryView).OpenSubKey(keyPath))
                {
                    if (registryKey != null)
                    {
                        object value = registryKey.GetValue(name);
                        if (value != null)
                        {
                            if (value is string)
                            {
                                return (string)value;
                            }
                            else
                            {
                                throw new ArgumentException("Value type is unexpected.", "name");
                            }
                        }
                        else
                        {
                            // Unlike the other readers, this message names the full value path,
                            // e.g. "CurrentUser\Software\Jalsalio\ODSDir".
                            throw new ArgumentException(string.Format("Value {0}\\{1}\\{2} does not exist.", hive, keyPath, name), "hive, keyPath, name");
                        }
                    }
                    else
                    {
                        throw new ArgumentException("Key does not exist.", "hive, keyPath");
                    }
                }
            }
            catch (UnauthorizedAccessException uax)
            {
                throw new SecurityException("Security error was encountered.", uax);
            }
            catch (SecurityException sx)
            {
                throw new SecurityException("Security error was encountered.", sx);
            }
        }

        /// <summary>
        /// Uses the same hive check and 64-bit target as SetValueDataIntRegistry64. With no kind
        /// given, RegistryKey.SetValue stores a string as REG_SZ, which GetValueDataString reads
        /// back.
        /// </summary>
        [Obsolete("Function is to be called from non-x64 built code only")]
        public static void SetValueDataStringRegistry64(string keyPath, string name, string value, RegistryHive hive = RegistryHive.CurrentUser)
        {
            switch (hive)
            {
                case RegistryHive.CurrentUser:
                case RegistryHive.LocalMachine:
                    break;
                default:
                    throw new ArgumentException("Parameter value is not supported", "hive");
            }
            try
            {
                using (RegistryKey registryKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64).CreateSubKey(keyPath))
                {
                    registryKey.SetValue(name, value);
                }
            }
            catch (UnauthorizedAccessException uax)
            {
                throw new SecurityException("Security error was encountered.", uax);
            }
        }

        /// <summary>
        /// A REG_BINARY value is returned as the byte array GetValue produces. Unlike the int and
        /// string readers, the messages here quote the value or key name, e.g. Key
        /// "Software\Jalsalio" does not exist.
        /// </summary>
        public static byte[] GetValueDataBinary(string keyPath, string name, RegistryHive hive = RegistryHive.CurrentUser,
            RegistryView registryView = RegistryView.Registry64)
        {
            try
            {
                using (RegistryKey registryKey = RegistryKey.OpenBaseKey(hive, registryView).OpenSubKey(keyPath))
                {
                    if (registryKey != null)
                    {
                        object value = registryKey.GetValue(name);
                        if (value != null)
                        {
                            if (value is byte[])
                            {
                                return (byte[])value;
                            }
                            else
                            {
                                throw new ArgumentException("Value \"" + name + "\" type is unexpected.", "name");
                            }
                        }
                        else
                        {
                            throw new ArgumentException("Value \"" + name + "\" does not exist.", "hive, keyPath, name");
                        }
                    }
                    else
                    {
                        throw new ArgumentException("Key \"" + keyPath + "\" does not exist.", "hive, keyPath");
                    }
                }
            }
            catch (UnauthorizedAccessException uax)
            {
                throw new SecurityException("Security error was encountered.", uax);
            }
            catch (SecurityException sx)
            {
                throw new SecurityException("Security error was encountered.", sx);
            }
        }

        /// <summary>
        /// With no kind given, RegistryKey.SetValue stores a byte array as REG_BINARY, so
        /// GetValueDataBinary can read it back; the hive rules match the other Registry64 writers.
        /// </summary>
        [Obsolete("Function is to be called from non-x64 built code only")]
        public static void SetValueDataBinaryRegistry64(string keyPath, string name, byte[] value, RegistryHive hive = RegistryHive.CurrentUser)
        {
            switch (hive)
            {
                case RegistryHive.CurrentUser:
                case RegistryHive.LocalMachine:
                    break;
                default:
                    throw new ArgumentException("Parameter value is not supported", "hive");
            }
            try
            {
                using (RegistryKey registryKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64).CreateSubKey(keyPath))
                {
                    registryKey.SetValue(name, value);
                }
            }
            catch (UnauthorizedAccessException uax)
            {
                throw new SecurityException("Security error was encountered.", uax);
            }
        }

        /// <summary>
        /// Works through Registry.CurrentUser or Registry.LocalMachine, so the key is made in the
        /// process's default view rather than the forced 64-bit view of the Set methods. An
        /// existing key is opened, not replaced, so a repeated call leaves it as it is.
        /// </summary>
        public static void CreateKey(string name, RegistryHive hive = RegistryHive.CurrentUser)
        {
            RegistryKey registryHive = null;
            switch (hive)
            {
                case RegistryHive.CurrentUser: registryHive = Registry.CurrentUser; break;
                case RegistryHive.LocalMachine: registryHive = Registry.LocalMachine; break;
                default: throw new ArgumentException("Only CurrentUser and LocalMachine hives are allowed", "hive");
            }
            using (RegistryKey registryKey = registryHive.CreateSubKey(name))
            {
                registryKey.Close();
            }
        }

        /// <summary>
        /// Answers with a bool where the readers throw: OpenSubKey yields null for a missing key,
        /// which becomes false. Both the base key and the sub-key are disposed.
        /// </summary>
        public static bool KeyExists(string keyPath, RegistryHive hive = RegistryHive.CurrentUser, RegistryView registryView = RegistryView.Registry64)
        {
            using (RegistryKey rk = RegistryKey.OpenBaseKey(hive, registryView))
            {
                using (RegistryKey key = rk.OpenSubKey(keyPath))
                {
                    return (key != null);
                }
            }
        }

        /// <summary>
        /// True only when the key opens and GetValue finds the name. A value with empty data still
        /// counts, because GetValue returns null only for a missing value.
        /// </summary>
        public static bool ValueExists(string keyPath, string name, RegistryHive hive = RegistryHive.CurrentUser, RegistryView registryView = RegistryView.Registry64)
        {
            using (RegistryKey rk = RegistryKey.OpenBaseKey(hive, registryView))
            {
                using (RegistryKey key = rk.OpenSubKey(keyPath))
                {
                    return (key != null && key.GetValue(name) != null);
                }
            }
        }

        /// <summary>
        /// Doubles every backslash by splitting on it and rejoining with two. For example,
        /// Software\Jalsalio splits into Software and Jalsalio, builds Software\\Jalsalio\\ and
        /// drops the last two characters, giving Software\\Jalsalio. A trailing backslash survives
        /// as a doubled one.
        /// </summary>
        public static string EscapePathManagementFormat(string path)
        {
            string[] compounds = path.Split('\\');
            string escapedPath = string.Empty;
            foreach (string compound in compounds)
            {
                escapedPath += compound + @"\\";
            }

            // Split returns at least one element, so escapedPath always ends with two backslashes.
            // For an empty path it is exactly those two, and trimming them gives an empty string.
            return (escapedPath.Length > 0 ? escapedPath.Substring(0, escapedPath.Length - 2) : string.Empty);
        }

        /// <summary>
        /// Gives the same result as GetRegistryKeyPathInsideHive:
        /// HKEY_LOCAL_MACHINE\Software\Jalsalio becomes Software\Jalsalio. ValuesWatcher uses this
        /// one for the path it passes to GetValueData.
        /// </summary>
        public static string GetKeyPathInsideHive(string registryKeyPathFull)
        {
            int slashIndex = registryKeyPathFull.IndexOf('\\');
            if (slashIndex != -1)
            {
                return registryKeyPathFull.Substring(slashIndex + 1);
            }
            else
            {
                return registryKeyPathFull;
            }
        }

        /// <summary>
        /// Maps the text before the first backslash to a hive by exact, case-sensitive match.
        /// HKEY_CURRENT_USER\Software gives CurrentUser. hkey_current_user\Software,
        /// HKEY_CLASSES_ROOT\x and a bare HKEY_CURRENT_USER with no backslash all throw
        /// ArgumentException, with the full path as message.
        /// </summary>
        public static RegistryHive GetHive(string registryKeyPathFull)
        {
            int slashIndex = registryKeyPathFull.IndexOf('\\');
            if (slashIndex != -1)
            {
                string hiveName = registryKeyPathFull.Substring(0, slashIndex);
                switch (hiveName)
                {
                    case HiveNameCurrentUser: return RegistryHive.CurrentUser;
                    case HiveNameLocalMachine: return RegistryHive.LocalMachine;
                    default: throw new ArgumentException(registryKeyPathFull);
                }
            }

            throw new ArgumentException(registryKeyPathFull);
        }

        /// <summary>
        /// Returns the raw object from GetValue, whose type follows the registry kind: int, long,
        /// string, string[] or byte[]. ValuesWatcher relies on this for its type-based comparison,
        /// and on the ArgumentException for a missing key or value.
        /// </summary>
        public static object GetValueData(string keyPath, string name, RegistryHive hive = RegistryHive.CurrentUser,
            RegistryView registryView = RegistryView.Registry64)
        {
            try
            {
                using (RegistryKey registryKey = RegistryKey.OpenBaseKey(hive, registryView).OpenSubKey(keyPath))
                {
                    if (registryKey != null)
                    {
                        object value = registryKey.GetValue(name);
                        if (value != null)
                        {
                            return value;
                        }
                        else
                        {
                            throw new ArgumentException("Value does not exist.", "hive, keyPath, name");
                        }
                    }
                    else
                    {
                        throw new ArgumentException("Key does not exist.", "hive, keyPath");
                    }
                }
            }
            catch (UnauthorizedAccessException uax)
            {
                throw new SecurityException("Security error was encountered.", uax);
            }
            catch (SecurityException sx)
            {
                throw new SecurityException("Security error was encountered.", sx);
            }
        }

        /// <summary>
        /// Class supports disposable and can be used in context using() or in try-finally situations.
        /// </summary>
        public class ValuesWatcher : IDisposable
        {
            public class ValueChangeEventArgs : EventArgs
            {
                public ValueChangeEventArgs(string fullKeyName, string valueName, object value)
                {
                    FullKeyName = fullKeyName;
                    ValueName = valueName;
                    Value = value;
                }

                public string FullKeyName { get; }
                public string ValueName { get; }
                public object Value { get; }
            }

            /// <summary>
            /// Raised from CheckRegistry on a thread-pool thread of System.Threading.Timer, so a
            /// handler that touches UI must marshal to its own thread. It fires before the stored
            /// snapshot is updated.
            /// </summary>
            public event EventHandler<ValueChangeEventArgs> ValueChanged;

            /// <summary>
            /// The delay runs from the end of one check to the start of the next, because the timer
            /// is one-shot and re-armed by each check.
            /// </summary>
            const int TimeoutCheckMs = 1000;
            /// <summary>
            /// Holds the last known data per (full key path, value name) pair, keyed by Tuple value
            /// equality. It is created once in the constructor and changed only when a change is
            /// reported. Entries of pairs dropped from toWatch remain.
            /// </summary>
            private readonly Dictionary<Tuple<string, string>, object> _currentRegValues;
            private readonly Timer timer;
            /// <summary>
            /// Holds the pairs still polled. CheckRegistry replaces the array with a smaller one
            /// when pairs become unreadable, so it only shrinks.
            /// </summary>
            private Tuple<string, string>[] toWatch = null;

            /// <param name="toWatchFull">Registry path must be fully qualified with hive name as a prefix and actual key(s) path to value to watch.</param>
            public ValuesWatcher(params Tuple<string, string>[] toWatchFull)
            {
                // Check first whether there is at least one registry value to watch.

                IList<Tuple<string,string>> list = new List<Tuple<string, string>>();

                // Entries whose key path is null are skipped; a null value name is kept.
                foreach (var reg in toWatchFull)
                {
                    if (reg.Item1 != null)
                    {
                        list.Add(reg);
                    }
                }

                toWatch = list.ToArray<Tuple<string, string>>();

                // With nothing to watch, neither the snapshot nor the timer is created, so no
                // check ever runs.
                if (toWatch.Length > 0)
                {
                    // Takes the starting snapshot. Registry.GetValue needs the full path and
                    // throws ArgumentException if it does not start with a valid root; a missing
                    // key or value is stored as null. Two identical pairs make ToDictionary throw
                    // for a duplicate key.
                    _currentRegValues = toWatch.ToDictionary(key => key, key => Microsoft.Win32.Registry.GetValue(key.Item1, key.Item2, null));
                    // A period of -1 makes the timer fire once after TimeoutCheckMs. CheckRegistry
                    // re-arms it when done, so two checks never overlap.
                    timer = new Timer(CheckRegistry, null, TimeoutCheckMs, -1);
                }
            }

            /// <summary>
            /// Polls each watched pair once. A pair whose hive, key or value cannot be read, or
            /// that is denied, is collected in absent and removed after the loop, so it is not
            /// polled again even if it appears later. For a readable pair, the new data is compared
            /// with the snapshot by type, and ValueChanged is raised for any difference.
            /// </summary>
            private void CheckRegistry(object state)
            {
                IList<Tuple<string,string>> absent = new List<Tuple<string, string>>();

                foreach (var reg in toWatch)
                {
                    string path = GetKeyPathInsideHive(reg.Item1);
                    string name = reg.Item2;
                    // Declared outside the lambda so the handlers can log it; if GetHive threw, it
                    // still holds the default value.
                    RegistryHive hive = default(RegistryHive);

                    object newValue = null;
                    // The labelled delegates serve as the try body and as the handlers for
                    // ArgumentException and SecurityException, and both handlers mark the pair
                    // absent. newValue stays null whenever the read did not finish.
                    DebugLogger.Instance.Try<ArgumentException, SecurityException>(
                        // try
                        () =>
                        {
                            // GetHive throws for any hive other than HKCU or HKLM; such a value is
                            // dropped from the watch list like one that cannot be read.
                            hive = GetHive(reg.Item1);
                            newValue = GetValueData(path, name, hive);
                        },
                        // catchArgumentException
                        (ax) => {
                            absent.Add(reg);
                            DebugLogger.Instance.Log(string.Format("Registry value {0}\\{1}\\{2}:", hive, path, name), DebugLogger.LogLevel.Testing);
                            return true;
                        },
                        // catchSecurityException
                        (sx) => {
                            absent.Add(reg);
                            DebugLogger.Instance.Log(string.Format("Registry value {0}\\{1}\\{2}:", hive, path, name), DebugLogger.LogLevel.Testing);
                            return true;
                        },
                        null,
                        DebugLogger.LogLevel.Testing);

                    // Null here means the read failed, since GetValueData never returns null; such
                    // a pair is already in absent and is not compared.
                    if (newValue != null)
                    {
                        bool changed = false;

                        if (newValue.GetType() == typeof(byte[]))
                        {
                            // The stored value may be null when it was missing at start-up, or of
                            // another type; either counts as a change.
                            if (!(_currentRegValues[reg] is byte[] currentBytes && currentBytes.SequenceEqual((byte[])newValue)))
                            {
                                changed = true;
                            }
                        }
                        else if (newValue.GetType() == typeof(string))
                        {
                            // Strings compare by value. A stored null or non-string becomes null
                            // through as, which differs from the new string and so counts as a
                            // change.
                            if ((_currentRegValues[reg] as string) != ((string)newValue))
                            {
                                changed = true;
                            }
                        }
                        else
                        {
                            // Other kinds, such as a boxed int or long, go through object.Equals,
                            // which compares boxed numbers by value: stored 5 and new 5 is no
                            // change, while stored 5 and new 6 raises the event.
                            if (!object.Equals(_currentRegValues[reg], newValue))
                            {
                                changed = true;
                            }
                        }

                        // The event carries the new data. The snapshot is then updated so that the
                        // same difference is not reported again on the next check.
                        if (changed)
                        {
                            ValueChanged?.Invoke(this, new ValueChangeEventArgs(reg.Item1, reg.Item2, newValue));
                            _currentRegValues[reg] = newValue;
                        }
                    }
                }

                if (absent.Count > 0)
                {
                    // Except compares Tuples by value, so every pair equal to an absent one is
                    // dropped.
                    toWatch = toWatch.Except(absent).ToArray();
                }

                try
                {
                    // Re-arms the one-shot timer, so the next check starts TimeoutCheckMs after
                    // this one ends.
                    timer.Change(TimeoutCheckMs, -1);
                }
                catch (ObjectDisposedException) { } // disposed while this check ran: polling has stopped
            }

            /// <summary>
            /// Stops polling by disposing the timer, and any exception from disposal is ignored. A
            /// check already running still completes and can still raise ValueChanged.
            /// </summary>
            public void Dispose()
            {
                try
                {
                    timer?.Dispose();
                }
                catch (Exception) { }
            }
        }
    }
}
