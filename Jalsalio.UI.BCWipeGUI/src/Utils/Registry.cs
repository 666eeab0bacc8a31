/*
 * Persists GUI state in the current user's registry hive through RegistryUtils, always using the
 * 64-bit view. It stores the translation folder path per bundle, the main window's position and
 * size, and the recent settings: a log directory, three warning flags and the last wiping options.
 * Booleans are written as one-byte binary values with Convert.ToByte and read back by testing the
 * first byte. WriteRecent and ReadRecent call the wiping-options writer and reader, so the Recent
 * key and its WipingOptions subkey are saved and loaded together. Defaults differ on read: missing
 * warning flags become true, while missing wiping options become false or an empty string.
 */
using System;
using Jalsalio.UI.BCWipe.Shared.Utils;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.BCWipeGUI.ViewModel.Task;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows;
using Microsoft.Win32;
using File = System.IO.File;

namespace Jalsalio.UI.BCWipeGUI.Utils
{
    public class Registry
    {
        public const string KeyNameBCWipe = "BCWipe";
        public const string KeyNameBestCrypt = "BestCrypt";
        private const string KeyNamePositions = "Positions";
        private const string KeyNameRecent = "Recent";
        private const string KeyNameWipingOptions = "WipingOptions";
        /// <summary>
        /// These are subkey paths under HKEY_CURRENT_USER, since every call here passes
        /// RegistryHive.CurrentUser. The Positions, Recent and WipingOptions paths sit under the
        /// BCWipe key whichever bundle is installed.
        /// </summary>
        public const string KeyPathUserSoftwareJalsalioBestCrypt = @"Software\Jalsalio\BestCrypt";
        public const string KeyPathUserSoftwareJalsalioBCWipe = @"Software\Jalsalio\BCWipe";
        private const string KeyPathPositions = @"Software\Jalsalio\BCWipe\Positions";
        private const string KeyPathRecent = @"Software\Jalsalio\BCWipe\Recent";
        private const string KeyPathRecentWipingOptions = @"Software\Jalsalio\BCWipe\Recent\WipingOptions";
        /// <summary>
        /// Value names under those keys; renaming any of them leaves data already stored under the
        /// old name unread.
        /// </summary>
        private const string ValueNameWindowMainLeft = "WindowMainLeft";
        private const string ValueNameWindowMainTop = "WindowMainTop";
        private const string ValueNameWindowMainWidth = "WindowMainWidth";
        private const string ValueNameWindowMainHeight = "WindowMainHeight";
        private const string ValueNameTaskSetLogDirectoryPath = "TaskSetLogDirectoryPath";
        private const string ValueNameIsDirectorySlacksEnabled = "DirectorySlacksEnabled";
        private const string ValueNameIsFileSlacksEnabled = "FileSlacksEnabled";
        private const string ValueNameWipeNtfsMftRecords = "WipeNtfsMftRecords";
        private const string ValueNameViewLogEnabled = "ViewLogEnabled";
        private const string ValueNameWipingSchemeName = "WipingSchemeName";
        private const string ValueNameUseSkippedList = "UseSkippedList";
        private const string ValueNameSkippedList = "SkippedList";
        private const string ValueNameVerifyLastPass = "VerifyLastPass";
        private const string ValueNameWipeNtfsTransactionLogFile = "WipeNtfsTransactionLogFile";
        private const string ValueNameWriteLog = "WriteLog";
        public const string ValueNameTranslationFolder = "TranslationFolder";
        public const string ValueNameShowSsdWarning = "ShowSsdWarning";
        public const string ValueNameShowRestorePointsWarning = "ShowRestorePointsWarning";
        public const string ValueNameShowJalsalioSchemesWarning = "ShowJalsalioSchemesWarning";

        /// <summary>
        /// Any bundle other than BestCrypt, including values outside the enum, maps to the BCWipe
        /// key.
        /// </summary>
        public static string GetBundleKeyPath(Jalsalio.UI.BCWipeGUI.Utils.Application.SoftwareBundle bundle)
        {
            if (bundle == Application.SoftwareBundle.BestCrypt)
                return KeyPathUserSoftwareJalsalioBestCrypt;

            return KeyPathUserSoftwareJalsalioBCWipe;
        }

        /// <summary>
        /// Reads the value that Application.DirectoryPathAppTranslations tries first; the bundle
        /// argument picks which product key is read.
        /// </summary>
        public static string ReadTranslationDirPath(Application.SoftwareBundle bundle)
        {
            return RegistryUtils.GetValueDataString(GetBundleKeyPath(bundle), ValueNameTranslationFolder, RegistryHive.CurrentUser, RegistryView.Registry64);

        }

        public static void WriteTranslationDirPath(Application.SoftwareBundle bundle, string path)
        {
            RegistryUtils.SetValueDataStringRegistry64(GetBundleKeyPath(bundle), ValueNameTranslationFolder, path, RegistryHive.CurrentUser);
        }

        /// <summary>
        /// Window geometry is kept as integer values under the Positions key; the result for a
        /// missing value is whatever RegistryUtils.GetValueDataInt returns.
        /// </summary>
        public static int ReadWindowMainPositionLeft()
        {
            return RegistryUtils.GetValueDataInt(KeyPathPositions, ValueNameWindowMainLeft, RegistryHive.CurrentUser, RegistryView.Registry64);
        }

        public static int ReadWindowMainPositionTop()
        {
            return RegistryUtils.GetValueDataInt(KeyPathPositions, ValueNameWindowMainTop, RegistryHive.CurrentUser, RegistryView.Registry64);
        }

        public static int ReadWindowMainPositionWidth()
        {
            return RegistryUtils.GetValueDataInt(KeyPathPositions, ValueNameWindowMainWidth, RegistryHive.CurrentUser, RegistryView.Registry64);
        }

        public static int ReadWindowMainPositionHeight()
        {
            return RegistryUtils.GetValueDataInt(KeyPathPositions, ValueNameWindowMainHeight, RegistryHive.CurrentUser, RegistryView.Registry64);
        }

        /// <summary>
        /// The position writers call RegistryUtils directly rather than through
        /// Logger.Instance.Try, so an exception thrown there propagates to the caller.
        /// </summary>
        public static void WriteWindowMainPositionLeft(int left)
        {
            RegistryUtils.SetValueDataIntRegistry64(KeyPathPositions, ValueNameWindowMainLeft, left, RegistryHive.CurrentUser);
        }

        public static void WriteWindowMainPositionTop(int top)
        {
            RegistryUtils.SetValueDataIntRegistry64(KeyPathPositions, ValueNameWindowMainTop, top, RegistryHive.CurrentUser);
        }

        public static void WriteWindowMainPositionWidth(int width)
        {
            RegistryUtils.SetValueDataIntRegistry64(KeyPathPositions, ValueNameWindowMainWidth, width, RegistryHive.CurrentUser);
        }

        public static void WriteWindowMainPositionHeight(int height)
        {
            RegistryUtils.SetValueDataIntRegistry64(KeyPathPositions, ValueNameWindowMainHeight, height, RegistryHive.CurrentUser);
        }

        /// <summary>
        /// Each value is written in its own Logger.Instance.Try call, so the writes are attempted
        /// one by one rather than as a unit. A null log directory path is skipped, which keeps any
        /// path already stored. The three warning flags are stored as a single byte each: 1 for
        /// true, 0 for false.
        /// </summary>
        public static void WriteRecent(Recent recent)
        {
            if (recent.TaskSetLogDirectoryPath != null)
            {
                Logger.Instance.Try(
                    () =>
                    {
                        RegistryUtils.SetValueDataStringRegistry64(KeyPathRecent,
                            ValueNameTaskSetLogDirectoryPath,
                            recent.TaskSetLogDirectoryPath,
                            RegistryHive.CurrentUser);
                    });
            }
            // The wiping options go to the WipingOptions subkey through the same writer that can
            // also be called on its own.
            WriteRecentWipingOptions(recent.WipingOptions);

            Logger.Instance.Try(() => RegistryUtils.SetValueDataBinaryRegistry64(KeyPathRecent, ValueNameShowSsdWarning, new[] { Convert.ToByte(recent.ShowSsdWarning) }, RegistryHive.CurrentUser));
            Logger.Instance.Try(() => RegistryUtils.SetValueDataBinaryRegistry64(KeyPathRecent, ValueNameShowRestorePointsWarning, new[] { Convert.ToByte(recent.ShowRestorePointsWarning) }, RegistryHive.CurrentUser));
            Logger.Instance.Try(() => RegistryUtils.SetValueDataBinaryRegistry64(KeyPathRecent, ValueNameShowJalsalioSchemesWarning, new[] { Convert.ToByte(recent.ShowJalsalioSchemesWarning) }, RegistryHive.CurrentUser));
        }

        /// <summary>
        /// Builds a new Recent from stored values. Warning flags default to true and read false
        /// only when the stored array is empty or its first byte is 0. Example for ShowSsdWarning:
        /// no value gives bytes == null and true; stored {0} gives false; stored {1} gives true.
        /// </summary>
        public static Recent ReadRecent()
        {
            var recent = new Recent();

            Logger.Instance.Try(() => recent.TaskSetLogDirectoryPath = RegistryUtils.GetValueDataString(KeyPathRecent, ValueNameTaskSetLogDirectoryPath, RegistryHive.CurrentUser, RegistryView.Registry64));
            recent.WipingOptions = ReadRecentWipingOptions();
            byte[] bytes = null;
            Logger.Instance.Try(() => bytes = RegistryUtils.GetValueDataBinary(KeyPathRecent, ValueNameShowSsdWarning, RegistryHive.CurrentUser, RegistryView.Registry64));
            recent.ShowSsdWarning = bytes == null || (bytes.Length != 0 && bytes[0] != 0);
            // Cleared before each read so that, if a read fails before assigning, the flag takes
            // its default instead of reusing the previous flag's bytes.
            bytes = null;
            Logger.Instance.Try(() => bytes = RegistryUtils.GetValueDataBinary(KeyPathRecent, ValueNameShowRestorePointsWarning, RegistryHive.CurrentUser, RegistryView.Registry64));
            recent.ShowRestorePointsWarning = bytes == null || (bytes.Length != 0 && bytes[0] != 0);
            bytes = null;
            Logger.Instance.Try(() => bytes = RegistryUtils.GetValueDataBinary(KeyPathRecent, ValueNameShowJalsalioSchemesWarning, RegistryHive.CurrentUser, RegistryView.Registry64));
            recent.ShowJalsalioSchemesWarning = bytes == null || (bytes.Length != 0 && bytes[0] != 0);

            return recent;
        }

        /// <summary>
        /// Writes the eight options in separate Try calls: six booleans as one byte each, and the
        /// scheme name and skipped list as strings.
        /// </summary>
        public static void WriteRecentWipingOptions(TaskSetOptionsViewModel wipingOptions)
        {
            Logger.Instance.Try(() => RegistryUtils.SetValueDataBinaryRegistry64(KeyPathRecentWipingOptions, ValueNameIsDirectorySlacksEnabled, new[] { Convert.ToByte(wipingOptions.WipeDirectorySlacks) }, RegistryHive.CurrentUser));
            Logger.Instance.Try(() => RegistryUtils.SetValueDataBinaryRegistry64(KeyPathRecentWipingOptions, ValueNameIsFileSlacksEnabled, new[] { Convert.ToByte(wipingOptions.WipeFileSlacks) }, RegistryHive.CurrentUser));

            Logger.Instance.Try(() => RegistryUtils.SetValueDataStringRegistry64(KeyPathRecentWipingOptions, ValueNameWipingSchemeName, wipingOptions.SelectedWipingSchemeName, RegistryHive.CurrentUser));
            Logger.Instance.Try(() => RegistryUtils.SetValueDataBinaryRegistry64(KeyPathRecentWipingOptions, ValueNameUseSkippedList, new[] { Convert.ToByte(wipingOptions.UseSkippedList) }, RegistryHive.CurrentUser));
            Logger.Instance.Try(() => RegistryUtils.SetValueDataStringRegistry64(KeyPathRecentWipingOptions, ValueNameSkippedList, wipingOptions.SkippedListStr, RegistryHive.CurrentUser));
            Logger.Instance.Try(() => RegistryUtils.SetValueDataBinaryRegistry64(KeyPathRecentWipingOptions, ValueNameVerifyLastPass, new[] { Convert.ToByte(wipingOptions.VerifyLastPass) }, RegistryHive.CurrentUser));
            Logger.Instance.Try(() => RegistryUtils.SetValueDataBinaryRegistry64(KeyPathRecentWipingOptions, ValueNameWipeNtfsMftRecords, new[] { Convert.ToByte(wipingOptions.WipeNtfsMftRecords) }, RegistryHive.CurrentUser));
            Logger.Instance.Try(() => RegistryUtils.SetValueDataBinaryRegistry64(KeyPathRecentWipingOptions, ValueNameWipeNtfsTransactionLogFile, new[] { Convert.ToByte(wipingOptions.WipeNtfsTransactionLogFile) }, RegistryHive.CurrentUser));
        }

        /// <summary>
        /// Defaults here are the opposite of ReadRecent's flags. Each boolean is false unless its
        /// value exists, is non-empty and starts with a non-zero byte. A missing or empty string
        /// becomes string.Empty, so the view model never receives null. The two slack options are
        /// set through SetWipeDirectorySlacks and SetWipeFileSlacks, not through the properties
        /// that WriteRecentWipingOptions reads.
        /// </summary>
        public static TaskSetOptionsViewModel ReadRecentWipingOptions()
        {
            var wipingOptions = new TaskSetOptionsViewModel();

            byte[] bytes = null;
            Logger.Instance.Try(() => bytes = RegistryUtils.GetValueDataBinary(KeyPathRecentWipingOptions, ValueNameIsDirectorySlacksEnabled, RegistryHive.CurrentUser, RegistryView.Registry64));
            wipingOptions.SetWipeDirectorySlacks(bytes == null || bytes.Length == 0 ? false : bytes[0] != 0);
            bytes = null;
            Logger.Instance.Try(() => bytes = RegistryUtils.GetValueDataBinary(KeyPathRecentWipingOptions, ValueNameIsFileSlacksEnabled, RegistryHive.CurrentUser, RegistryView.Registry64));
            wipingOptions.SetWipeFileSlacks(bytes == null || bytes.Length == 0 ? false : bytes[0] != 0);

            string str = null;
            Logger.Instance.Try(() => str = RegistryUtils.GetValueDataString(KeyPathRecentWipingOptions, ValueNameWipingSchemeName, RegistryHive.CurrentUser, RegistryView.Registry64));
            wipingOptions.SelectedWipingSchemeName = string.IsNullOrEmpty(str) ? string.Empty : str;
            // As in ReadRecent, bytes and str are cleared before each read so a failed read yields
            // the default rather than the prior value.
            bytes = null;
            Logger.Instance.Try(() => bytes = RegistryUtils.GetValueDataBinary(KeyPathRecentWipingOptions, ValueNameUseSkippedList, RegistryHive.CurrentUser, RegistryView.Registry64));
            wipingOptions.UseSkippedList = bytes == null || bytes.Length == 0 ? false : bytes[0] != 0;
            str = null;
            Logger.Instance.Try(() => str = RegistryUtils.GetValueDataString(KeyPathRecentWipingOptions, ValueNameSkippedList, RegistryHive.CurrentUser, RegistryView.Registry64));
            wipingOptions.SkippedListStr = string.IsNullOrEmpty(str) ? string.Empty : str;
            bytes = null;
            Logger.Instance.Try(() => bytes = RegistryUtils.GetValueDataBinary(KeyPathRecentWipingOptions, ValueNameVerifyLastPass, RegistryHive.CurrentUser, RegistryView.Registry64));
            wipingOptions.VerifyLastPass = bytes == null || bytes.Length == 0 ? false : bytes[0] != 0;
            bytes = null;
            Logger.Instance.Try(() => bytes = RegistryUtils.GetValueDataBinary(KeyPathRecentWipingOptions, ValueNameWipeNtfsMftRecords, RegistryHive.CurrentUser, RegistryView.Registry64));
            wipingOptions.WipeNtfsMftRecords = bytes == null || bytes.Length == 0 ? false : bytes[0] != 0;
            bytes = null;
            Logger.Instance.Try(() => bytes = RegistryUtils.GetValueDataBinary(KeyPathRecentWipingOptions, ValueNameWipeNtfsTransactionLogFile, RegistryHive.CurrentUser, RegistryView.Registry64));
            wipingOptions.WipeNtfsTransactionLogFile = bytes == null || bytes.Length == 0 ? false : bytes[0] != 0;

            return wipingOptions;
        }
    }
}
