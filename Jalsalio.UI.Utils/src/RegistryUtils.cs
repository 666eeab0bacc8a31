using System;
using System.Security.Principal;
using Microsoft.Win32;
using System.Security;

namespace Jalsalio.UI.Utils
{
    /// <summary>
    /// This class is a utility class containing routines and properties which will ease out using Windows' Registry.
    /// It reads and writes integer, string and binary values.
    /// </summary>
    public class RegistryUtils
    {
        /// <summary>
        /// Used for JCManager Registry flags, Jalsalio specific flags.
        /// </summary>
        public enum JcmFlags
        {
            /// <summary>
            /// In BCWipe software, this means the client cannot be run or the application installed from manually.
            /// Instead they can only be run by installers or the Jalsalio Central Manager.
            /// </summary>
            PreventBCWipeClientManualRun = 1,
        };

        /// <summary>
        /// This hive prefix begins all top level registry hive names.
        /// </summary>
        public const string HivePrefix = "HKEY_";

        /// <summary>
        /// Specifies the Jalsalio ODS dir name.
        /// </summary>
        public const string KeyNameOdsDirName = "ODSDir";

        /// <summary>
        /// This sub key prefix defines our product registry tree 64-bit software root keys path as a subkeypath.
        /// </summary>
        public const string KeyPathSoftwareJalsalio = @"Software\Jalsalio";

        /// <summary>
        /// This sub key prefix defines our product registry tree 32-bit software root keys path as subkeypath.
        /// </summary>
        public const string KeyPathSoftware32Jalsalio = @"SOFTWARE\WOW6432Node\Jalsalio";

        /// <summary>
        /// This Local Machine registry hive name.
        /// </summary>
        public const string HiveNameLocalMachine = @"HKEY_LOCAL_MACHINE";
        
        /// <summary>
        /// This Current User registry hive name is the top-most hive of the user settings only
        /// </summary>
        public const string HiveNameCurrentUser = @"HKEY_CURRENT_USER";

        /// <summary>
        /// This value name defines the value which specifies Jalsalio's Central Manager flags.
        /// </summary>
        public const string ValueNameJcmFlags = @"JCM_flags";

        /// <summary>
        /// Retrieves Jalsalio's Central Manager 32-bit flags from the local machine hive.
        /// </summary>
        /// <returns>The flags value.</returns>
        public static int GetJcmFlags()
        {
            // The 32-bit registry node is read explicitly through the 64-bit view, so the same
            // value is found whether this process runs as 32- or 64-bit.
            return GetValueDataInt(KeyPathSoftware32Jalsalio, RegistryUtils.ValueNameJcmFlags, RegistryHive.LocalMachine, RegistryView.Registry64);
        }

        /// <summary>
        /// This function retrieves Jalsalio's debug logging directory path from its local machine registry settings.
        /// </summary>
        /// <returns>String containing the path.</returns>
        public static string GetDebugLoggingDirectoryPath()
        {
            // Unlike the flags, this is read from the non-redirected 64-bit Software key.
            return GetValueDataString(KeyPathSoftwareJalsalio, KeyNameOdsDirName, RegistryHive.LocalMachine, RegistryView.Registry64);
        }

        /// <summary>
        /// returns the key path inside the HKEY given the key. Parses the hive away if found from the beginning.
        /// </summary>
        /// <param name="registryKeyPathFull">
        /// The full path to the registry key inside a hive.
        /// For example: HKEY_LOCAL_MACHINE\SOFTWARE\Example\Key.
        /// </param>
        /// <returns>The parsed path or input param, when nothing was found to be parseable.</returns>
        public static string GetRegistryKeyPathInsideHive(string registryKeyPathFull)
        {
            // Everything after the first backslash, for example
            // "HKEY_LOCAL_MACHINE\SOFTWARE\Example" gives "SOFTWARE\Example". The first segment is
            // dropped whether or not it is a hive name, so "SOFTWARE\Example" gives "Example".
            int firstBackslashPathIndex = registryKeyPathFull.IndexOf('\\');
            if (firstBackslashPathIndex != -1)
            {
                return registryKeyPathFull.Substring(firstBackslashPathIndex + 1);
            }

            // A string without backslashes is taken as already relative and returned unchanged.
            return registryKeyPathFull;
        }

        /// <summary>
        /// Shortens the hive name that begins a full key path to its usual abbreviation, for
        /// showing the key: "HKEY_CURRENT_USER\Software\Example" gives "HKCU\Software\Example".
        /// A path that does not begin with a hive name is returned unchanged.
        /// </summary>
        /// <param name="registryKeyPathFull">The full path to the registry key, hive first.</param>
        /// <returns>The path with its hive abbreviated.</returns>
        public static string ShortenRegistryKeyDisplayName(string registryKeyPathFull)
        {
            int firstBackslashPathIndex = registryKeyPathFull.IndexOf('\\');
            string hiveName = firstBackslashPathIndex != -1 ? registryKeyPathFull.Substring(0, firstBackslashPathIndex) : registryKeyPathFull;
            string abbreviation;
            switch (hiveName.ToUpperInvariant())
            {
                case "HKEY_CLASSES_ROOT": abbreviation = "HKCR"; break;
                case HiveNameCurrentUser: abbreviation = "HKCU"; break;
                case HiveNameLocalMachine: abbreviation = "HKLM"; break;
                case "HKEY_USERS": abbreviation = "HKU"; break;
                case "HKEY_CURRENT_CONFIG": abbreviation = "HKCC"; break;
                default: return registryKeyPathFull;
            }

            return abbreviation + registryKeyPathFull.Substring(hiveName.Length);
        }

        /// <summary>
        /// This function retrieves any dword/integer type value from the registry at given location.
        /// </summary>
        /// <param name="keyPath">Full path to the key between the HIVE_NAME\ and \VALUE_NAME parts.</param>
        /// <param name="name">Name of the value or null for the default value of the key.</param>
        /// <param name="hive">The Main Hive to be used from WinReg which we will enter from.</param>
        /// <param name="registryView">The registry view to be used.</param>
        /// <returns>The integer value.</returns>
        public static int GetValueDataInt(string keyPath, string name, RegistryHive hive = RegistryHive.CurrentUser, RegistryView registryView = RegistryView.Registry64)
        {
            object valueOfKey;
            int returnValue;

            try
            {
                // OpenSubKey opens the key read-only and returns null for a missing key, which is
                // handled below. The base key itself is not put in a using block.
                using (var key = RegistryKey.OpenBaseKey(hive, registryView).OpenSubKey(keyPath))
                {
                    if (key != null)
                    {
                        valueOfKey = key.GetValue(name);
                        if (valueOfKey != null)
                        {
                            // REG_DWORD arrives as int. A QWORD arrives as long and is rejected by
                            // the branch below, as is a binary value.
                            if (valueOfKey is int)
                            {
                                returnValue = (int)valueOfKey;
                            }
                            else if (valueOfKey is string)
                            {
                                // String data such as "42" is accepted. A number written in hex,
                                // for example "0x2A", does not parse and is rejected.
                                if (!Int32.TryParse((string)valueOfKey, out int integerParseResult))
                                {
                                    throw new ArgumentException("Value type is unexpected.", "name");
                                }
                                else
                                {
                                    returnValue = integerParseResult;
                                }
                            }
                            else // No other types are valid; return this exception.
                            {
                                throw new ArgumentException("Value type is unexpected.", "name");
                            }
                        }
                        else // No value by the name was found.
                        {
                            // Missing keys and values surface as ArgumentException, so callers
                            // must catch it to treat absence as a default.
                            throw new ArgumentException("Value does not exist.", "hive, keyPath, name");
                        }
                    }
                    else // Can't get the key from the registry.
                    {
                        throw new ArgumentException("Key does not exist.", "hive, keyPath");
                    }
                }
            }
            catch (System.UnauthorizedAccessException uaexc)
            {
                // Both access failures are mapped to SecurityException so that callers need only
                // one catch for permission problems.
                throw new SecurityException("Security error was encountered.", uaexc);
            }
            catch (System.Security.SecurityException sexc)
            {
                throw new SecurityException("Security error was encountered.", sexc);
            }

            // Every branch that does not set returnValue throws, so it is always assigned here.
            return returnValue;
        }

        /// <summary>
        /// This function can be used to set registry DWORD values. So far these functions contain no support for
        /// setting Key/Value properties with overridden ACLs.
        /// </summary>
        /// <remarks>
        /// Function is to be called from x86 built code only. It writes the 64-bit view of
        /// HKEY_LOCAL_MACHINE or HKEY_CURRENT_USER.
        /// </remarks>
        /// <param name="keyPath">The registry key path inside the hive.</param>
        /// <param name="name">The name of the registry value.</param>
        /// <param name="value">The integer to be set</param>
        /// <param name="hive">One of HKEY_LOCAL_MACHINE or HKEY_CURRENT_USER</param>
        [Obsolete("Function is to be called from x86 built code only")]
        public static void SetValueDataIntRegistry64(string keyPath, string name, long value,
            RegistryHive hive = RegistryHive.CurrentUser)
        {
            // Only these two hives are supported.
            switch (hive)
            {
                case RegistryHive.CurrentUser:
                case RegistryHive.LocalMachine:
                    break;
                default: // Let's not support other ones, those are rare in Jalsalio.
                    throw new ArgumentException("Parameter value is not supported", "hive");
            }

            try
            {
                // Creates the key if it is missing, in the 64-bit view whatever the process bitness.
                // The value kind is given explicitly so that a DWORD is written.
                using (var key = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64).CreateSubKey(keyPath))
                {
                    key.SetValue(name, value, RegistryValueKind.DWord);
                }
            }
            catch (System.UnauthorizedAccessException uaexc)
            {
                throw new SecurityException("Security error was encountered.", uaexc);
            }
        }

        /// <summary>
        /// This function retrieves any registry string at provided location.
        /// </summary>
        /// <param name="keyPath">Full path to the key between the HIVE_NAME\ and \VALUE_NAME parts.</param>
        /// <param name="name">Name of the value or null for the default value of the key.</param>
        /// <param name="hive">The Main Hive to be used from WinReg which we will enter from.</param>
        /// <param name="registryView">The registry view to be used.</param>
        /// <returns>The string.</returns>
        public static string GetValueDataString(string keyPath, string name, RegistryHive hive = RegistryHive.CurrentUser, RegistryView registryView = RegistryView.Registry64)
        {
            try
            {
                using (var key = RegistryKey.OpenBaseKey(hive, registryView).OpenSubKey(keyPath))
                {
                    if (key != null)
                    {
                        object valueOfKey = key.GetValue(name);
                        if (valueOfKey != null)
                        {
                            // Only REG_SZ and REG_EXPAND_SZ arrive as a string. A multi-string
                            // arrives as an array and is rejected.
                            if (valueOfKey is string)
                            {
                                return (string)valueOfKey;
                            }
                            else // No other types are valid; return this exception.
                            {
                                throw new ArgumentException("Value type is unexpected.", "name");
                            }
                        }
                        else // No value by the name was found.
                        {
                            throw new ArgumentException("Value does not exist.", "hive, keyPath, name");
                        }
                    }
                    else // Can't get the key from the registry.
                    {
                        throw new ArgumentException("Key does not exist.", "hive, keyPath");
                    }
                }
            }
            catch (System.UnauthorizedAccessException uaexc)
            {
                throw new SecurityException("Security error was encountered.", uaexc);
            }
            catch (System.Security.SecurityException sexc)
            {
                throw new SecurityException("Security error was encountered.", sexc);
            }
        }

        /// <summary>
        /// This function can be used to set registry string values. So far these functions contain no support for
        /// setting Key/Value properties with overridden ACLs.
        /// </summary>
        /// <remarks>
        /// Function is to be called from x86 built code only. It writes the 64-bit view of
        /// HKEY_LOCAL_MACHINE or HKEY_CURRENT_USER.
        /// </remarks>
        /// <param name="keyPath">The registry key path inside the hive.</param>
        /// <param name="name">The name of the registry value.</param>
        /// <param name="value">The string to be set</param>
        /// <param name="hive">One of HKEY_LOCAL_MACHINE or HKEY_CURRENT_USER</param>
        [Obsolete("Function is to be called from x86 built code only")]
        public static void SetValueDataStringRegistry64(string keyPath, string name, string value,
            RegistryHive hive = RegistryHive.CurrentUser)
        {
            switch (hive)
            {
                case RegistryHive.CurrentUser:
                case RegistryHive.LocalMachine:
                    break;
                default: // Let's not support other ones, those are rare in Jalsalio.
                    throw new ArgumentException("Parameter value is not supported", "hive");
            }

            try
            {
                using (var key = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64).CreateSubKey(keyPath))
                {
                    key.SetValue(name, value);
                }
            }
            catch (System.UnauthorizedAccessException uaexc)
            {
                throw new SecurityException("Security error was encountered.", uaexc);
            }
        }

        /// <summary>
        /// This function retrieves any registry binary at provided location.
        /// </summary>
        /// <param name="keyPath">Full path to the key between the HIVE_NAME\ and \VALUE_NAME parts.</param>
        /// <param name="name">Name of the value or null for the default value of the key.</param>
        /// <param name="hive">The Main Hive to be used from WinReg which we will enter from.</param>
        /// <param name="registryView">The registry view to be used.</param>
        /// <returns>The byte array.</returns>
        public static byte[] GetValueDataBinary(string keyPath, string name, RegistryHive hive = RegistryHive.CurrentUser, RegistryView registryView = RegistryView.Registry64)
        {

            try
            {
                using (var key = RegistryKey.OpenBaseKey(hive, registryView).OpenSubKey(keyPath))
                {
                    if (key != null)
                    {
                        object valueOfKey = key.GetValue(name);
                        if (valueOfKey != null)
                        {
                            // Only REG_BINARY data arrives as a byte array; other kinds are
                            // rejected.
                            if (valueOfKey is byte[])
                            {
                                return (byte[])valueOfKey;
                            }
                            else // No other types are valid; return this exception.
                            {
                                throw new ArgumentException("Value type is unexpected.", "name");
                            }
                        }
                        else // No value by the name was found.
                        {
                            throw new ArgumentException("Value does not exist.", "hive, keyPath, name");
                        }
                    }
                    else // Can't get the key from the registry.
                    {
                        throw new ArgumentException("Key does not exist.", "hive, keyPath");
                    }
                }
            }
            catch (System.UnauthorizedAccessException uaexc)
            {
                throw new SecurityException("Security error was encountered.", uaexc);
            }
            catch (System.Security.SecurityException sexc)
            {
                throw new SecurityException("Security error was encountered.", sexc);
            }
        }

        /// <summary>
        /// This function can be used to set registry binary values. So far these functions contain no support for setting Key/Value
        /// properties with overridden ACLs.
        /// </summary>
        /// <remarks>
        /// Function is to be called from x86 built code only. It writes the 64-bit view of
        /// HKEY_LOCAL_MACHINE or HKEY_CURRENT_USER.
        /// </remarks>
        /// <param name="keyPath">The registry key path inside the hive.</param>
        /// <param name="name">The name of the registry value.</param>
        /// <param name="value">The byte array to be set.</param>
        /// <param name="hive">One of HKEY_LOCAL_MACHINE or HKEY_CURRENT_USER</param>
        [Obsolete("Function is to be called from x86 built code only")]
        public static void SetValueDataBinaryRegistry64(string keyPath, string name, byte[] value,
            RegistryHive hive = RegistryHive.CurrentUser)
        {
            switch (hive)
            {
                case RegistryHive.CurrentUser:
                case RegistryHive.LocalMachine:
                    break;
                default: // Let's not support other ones, those are rare in Jalsalio.
                    throw new ArgumentException("Parameter value is not supported", "hive");
            }

            try
            {
                // A byte array is written as REG_BINARY.
                using (var key = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64).CreateSubKey(keyPath))
                {
                    key.SetValue(name, value);
                }
            }
            catch (System.UnauthorizedAccessException uaexc)
            {
                throw new SecurityException("Security error was encountered.", uaexc);
            }
        }
    };
}
