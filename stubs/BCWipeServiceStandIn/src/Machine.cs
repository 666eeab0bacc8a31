// Stand-in for the BCWipe task manager service: what it reads from this machine (volumes, sizes of
// files, registry history keys, the System Restore switch). It only reads; it wipes nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;

namespace BCWipeServiceStandIn
{
    static class Machine
    {
        /// <summary>Assumed speed of one wiping pass, for the estimated times.</summary>
        const long BytesPerSecond = 100L * 1024 * 1024;
        const int MaxFilesCounted = 500000;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern bool GetVolumeNameForVolumeMountPoint(string mountPoint, StringBuilder volumeName, int length);

        static string VolumeId(string mountPoint)
        {
            var name = new StringBuilder(64);
            return Pipes.OnWindows && GetVolumeNameForVolumeMountPoint(mountPoint, name, name.Capacity) ? name.ToString() : mountPoint;
        }

        /// <summary>
        /// The ready fixed, removable and network drives as 003/002 DAL Volume JSON, with the
        /// reserved-space settings kept for them (by uuid) laid over.
        /// </summary>
        public static JArray Volumes(JObject reserved)
        {
            var volumes = new JArray();
            string systemRoot = Path.GetPathRoot(Environment.SystemDirectory);
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                string type = drive.DriveType == DriveType.Fixed ? "FIXED" : drive.DriveType == DriveType.Removable ? "REMOVABLE"
                    : drive.DriveType == DriveType.Network ? "REMOTE" : null;
                JObject volume;
                try
                {
                    if (type == null || !drive.IsReady)
                        continue;
                    volume = new JObject
                    {
                        ["uuid"] = VolumeId(drive.Name), ["type"] = type, ["mountPoint"] = drive.Name, ["label"] = drive.VolumeLabel,
                        ["system"] = string.Equals(drive.Name, systemRoot, StringComparison.OrdinalIgnoreCase), ["ssd"] = false,
                        ["total"] = drive.TotalSize, ["freeSpace"] = drive.TotalFreeSpace, ["used"] = drive.TotalSize - drive.TotalFreeSpace,
                        ["invalid"] = false
                    };
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    continue; // a drive that went away or may not be read
                }
                if (reserved[(string)volume["uuid"]] is JObject settings)
                    volume.Merge(settings);
                volumes.Add(volume);
            }
            return volumes;
        }

        /// <summary>A wipe-free-space element per volume, with the sub-elements the clients know.</summary>
        public static JArray FreeSpaceElements(JArray volumes) => new JArray(volumes.Select(v => new JObject
        {
            ["elementId"] = v["mountPoint"], ["checked"] = "on", ["size"] = v["freeSpace"],
            ["displayName"] = string.IsNullOrEmpty((string)v["label"]) ? (string)v["mountPoint"] : $"{v["label"]} ({v["mountPoint"]})",
            ["subElements"] = new JArray(
                new JObject { ["subElementId"] = "space", ["displayName"] = "Free space", ["checked"] = "on" },
                new JObject { ["subElementId"] = "fileSlacks", ["displayName"] = "File slacks", ["checked"] = "on" },
                new JObject { ["subElementId"] = "directoryNodes", ["displayName"] = "Directory nodes", ["checked"] = "on" })
        }));

        /// <summary>
        /// Fills "size", "filesCount" and "estimatedTime" (ms, one pass) of a task element or
        /// sub-element from the files it names, its sub-elements included.
        /// </summary>
        public static void Measure(JObject element)
        {
            long size = 0, count = 0;
            foreach (JObject files in (element["files"] as JArray ?? new JArray()).OfType<JObject>())
                foreach (FileInfo file in FilesOf(files))
                {
                    size += file.Length;
                    count++;
                }
            foreach (JObject sub in (element["subElements"] as JArray ?? new JArray()).OfType<JObject>())
            {
                Measure(sub);
                size += (long)sub["size"];
                count += (long)sub["filesCount"];
            }
            element["size"] = size;
            element["filesCount"] = count;
            element["estimatedTime"] = size * 1000 / BytesPerSecond + count;
        }

        /// <summary>
        /// The files of a 003/002 DAL Files entry: its folder (or a file path), each include mask
        /// (a wildcard mask searches the subfolders too; none means "*"), less the exclude masks.
        /// </summary>
        static IEnumerable<FileInfo> FilesOf(JObject files)
        {
            string folder = (string)files["folder"];
            if (string.IsNullOrEmpty(folder))
                return Enumerable.Empty<FileInfo>();
            if (File.Exists(folder))
                return new[] { new FileInfo(folder) };
            if (!Directory.Exists(folder))
                return Enumerable.Empty<FileInfo>();
            var includes = files["includes"]?.Values<string>().ToList() ?? new List<string>();
            Regex[] excludes = (files["excludes"]?.Values<string>() ?? Enumerable.Empty<string>()).Select(Mask).ToArray();
            return (includes.Count == 0 ? new List<string> { "*" } : includes)
                .SelectMany(mask => Walk(new DirectoryInfo(folder), mask, mask.IndexOfAny(new[] { '*', '?' }) >= 0))
                .Where(file => !excludes.Any(x => x.IsMatch(file.Name)))
                .GroupBy(file => file.FullName).Select(g => g.First())
                .Take(MaxFilesCounted);
        }

        static Regex Mask(string mask) =>
            new Regex("^" + Regex.Escape(mask).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase);

        static IEnumerable<FileInfo> Walk(DirectoryInfo folder, string mask, bool deep)
        {
            FileInfo[] files = null;
            DirectoryInfo[] folders = null;
            try
            {
                files = folder.GetFiles(mask);
                folders = deep ? folder.GetDirectories() : new DirectoryInfo[0];
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is System.Security.SecurityException)
            {
            }
            foreach (FileInfo file in files ?? new FileInfo[0])
                yield return file;
            foreach (DirectoryInfo sub in (folders ?? new DirectoryInfo[0]).Where(d => (d.Attributes & FileAttributes.ReparsePoint) == 0))
                foreach (FileInfo file in Walk(sub, mask, deep))
                    yield return file;
        }

        /// <summary>
        /// History keys (most-recently-used lists, typed paths, recent documents, searches) under
        /// the user's Explorer key, as sub-elements of the "additionalRegistryKeys" element.
        /// </summary>
        public static JArray RegistryHistory(string sid)
        {
            const string explorer = @"Software\Microsoft\Windows\CurrentVersion\Explorer";
            var found = new JArray();
            if (!Pipes.OnWindows)
                return found;
            try
            {
                using (RegistryKey key = Registry.Users.OpenSubKey(sid + "\\" + explorer))
                    if (key != null)
                        SearchHistoryKeys(key, @"HKEY_CURRENT_USER\" + explorer, 3, found);
            }
            catch (Exception e) when (e is System.Security.SecurityException || e is UnauthorizedAccessException
                || e is IOException || e is PlatformNotSupportedException)
            {
                Log.Write("registry search: " + e.Message);
            }
            return found;
        }

        static void SearchHistoryKeys(RegistryKey key, string path, int depth, JArray found)
        {
            foreach (string name in key.GetSubKeyNames())
            {
                string subPath = path + "\\" + name;
                if (name.IndexOf("MRU", StringComparison.OrdinalIgnoreCase) >= 0 || name == "TypedPaths" || name == "RecentDocs" || name == "WordWheelQuery")
                    found.Add(new JObject
                    {
                        ["subElementId"] = subPath, ["displayName"] = name, ["checked"] = "on",
                        ["regKeys"] = new JArray(new JObject { ["name"] = subPath, ["value"] = "" })
                    });
                else if (depth > 1)
                    using (RegistryKey sub = key.OpenSubKey(name))
                        if (sub != null)
                            SearchHistoryKeys(sub, subPath, depth - 1, found);
            }
        }

        /// <summary>System Restore is on when Windows takes restore points (RPSessionInterval 1).</summary>
        public static bool IsSystemRestoreActive()
        {
            try
            {
                return Pipes.OnWindows && Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\SystemRestore",
                    "RPSessionInterval", 0) is int interval && interval != 0;
            }
            catch (System.Security.SecurityException)
            {
                return false;
            }
        }
    }
}
