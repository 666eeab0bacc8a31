using Jalsalio.UI.Utils.Exceptions;
using Jalsalio.UI.Windows.Diagnostics;
using Jalsalio.UI.Windows.DllExports;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Security.AccessControl;
using System.Text;

namespace Jalsalio.UI.Windows
{
    /// <summary>
    /// Provides file system access through custom well-known directory paths
    /// </summary>
    public class FileSystem
    {
        /// <summary>
        /// Gets elevation request timeout, in milliseconds
        /// </summary>
        public const int ElevationRequestTimeoutMs = 5000;

        /// <summary>
        /// Gets or sets the custom Jalsalio directory path
        /// </summary>
        public static DirectoryInfo DirectoryInfoJalsalioCustom { get; set; } = null;

        /// <summary>
        /// Gets default Jalsalio directory path
        /// </summary>
        public static DirectoryInfo DirectoryInfoJalsalioDefault
        {
            get
            {
                var executableDirectory = Directory.GetParent(Assembly.GetExecutingAssembly().Location);
                // Both checks must fail to throw: the exe folder not being UI and its parent not
                // being Shared. The installation root is two levels above the exe folder.
                if(executableDirectory.Name.ToUpper() != DirectoryNameUI.ToUpper() &&
                    executableDirectory.Parent.Name.ToUpper() != DirectoryNameShared.ToUpper())
                {
                    throw new SoftwareException("Application installation is corrupt. Please reinstall the application.");
                }
                return executableDirectory.Parent.Parent;
            }
        }

        /// <summary>
        /// Gets User profile Documents directory name
        /// </summary>
        public static string DirectoryNameUserProfileDocuments
        {
            get
            {
                return "Documents";
            }
        }

        /// <summary>
        /// Gets Jalsalio Shared directory name
        /// </summary>
        public static string DirectoryNameShared
        {
            get
            {
                return "Shared";
            }
        }

        /// <summary>
        /// Gets Jalsalio UI directory name
        /// </summary>
        public static string DirectoryNameUI
        {
            get
            {
                return "UI";
            }
        }

        /// <summary>
        /// Gets Jalsalio Translation directory name
        /// </summary>
        public static string DirectoryNameTranslation
        {
            get
            {
                return "Translation";
            }
        }

        /// <summary>
        /// Gets Jalsalio directory path
        /// </summary>
        public static DirectoryInfo DirectoryInfoJalsalio
        {
            get
            {
                if (DirectoryInfoJalsalioCustom != null)
                {
                    return DirectoryInfoJalsalioCustom;
                }
                return DirectoryInfoJalsalioDefault;
            }
        }

        /// <summary>
        /// Gets Jalsalio Shared directory path
        /// </summary>
        public static DirectoryInfo DirectoryInfoJalsalioShared
        {
            get
            {
                return new DirectoryInfo(Path.Combine(DirectoryInfoJalsalio.FullName, DirectoryNameShared));
            }
        }

        /// <summary>
        /// Gets Jalsalio Shared UI directory path
        /// </summary>
        public static DirectoryInfo DirectoryInfoJalsalioSharedUI
        {
            get
            {
                return new DirectoryInfo(Path.Combine(DirectoryInfoJalsalioShared.FullName, DirectoryNameUI));
            }
        }

        /// <summary>
        /// Gets User profile Documents directory path
        /// </summary>
        public static DirectoryInfo DirectoryInfoUserProfileDocuments
        {
            get
            {
                return new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), DirectoryNameUserProfileDocuments));
            }
        }

        /// <summary>
        /// Creates command line process start information
        /// </summary>
        /// <param name="commandLine">The command line</param>
        /// <param name="arguments">Command line process arguments</param>
        /// <returns></returns>
        private static ProcessStartInfo CreateCommandLineProcessStartInfo(string commandLine, string arguments = "")
        {
            // The whole command is wrapped in one pair of quotes for cmd /c, so quotes inside
            // commandLine or arguments change how cmd parses it.
            return new ProcessStartInfo("cmd", "/c \"" + commandLine + " " + arguments + "\"")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true,
            };
        }
        /// <summary>
        /// A returned from file system functions last result value
        /// </summary>
        public static object LastResult = new object();

        /// <summary>
        /// Validates file path against being not well-formed
        /// </summary>
        /// <param name="path">The file path</param>
        /// <returns>the specified file path as it is</returns>
        /// <exception cref="FormatException">The input is not a well-formed file path - FormatException</exception>
        /// <exception cref="SecurityException">The caller does not have the required permission.</exception>
        public static string ValidateWellFormedFilePath(string path)
        {
            FileInfo info = null;
            try
            {
                // FileInfo only checks the syntax and never touches the disk, so a path that does
                // not exist still passes.
                info = new FileInfo(path);
            }
            catch (ArgumentNullException)
            {
                //Path is null 
                //nothing to do
            }
            catch (ArgumentException)  //The path is a zero-length string
            {
                //it is possible the situation may have arisen due to the use of wildcard path characters 
                //that were not supposed to be actually processed
                path = path.Replace('*', 'a');
                // Wildcards are replaced with ordinary letters so that only the rest of the path
                // is checked. The returned path is the altered one, not the input.
                path = path.Replace('?', 'b');
                try
                {
                    info = new FileInfo(path);
                }
                catch (Exception)
                {
                    throw;
                }
            }
            catch (PathTooLongException)  //The Path is too long (pathstring or filename become too long)
            {
                //Nothing to do
            }
            catch (NotSupportedException) //The path contains a colon (":") that is not part of a volume identifier (for example, "c:\").
            {
                //Nothing to do
            }
            // A null, too long, or colon-misplaced path leaves info null and ends in a
            // FormatException.
            if (info == null)
            {
                throw new FormatException($"\"{path}\" is not a well-formed file path");
            }
            return path;
        }

        /// <summary>
        /// Validates file path against being not well-formed
        /// </summary>
        /// <param name="path">The file path</param>
        /// <returns>the specified file path as it is</returns>
        /// <exception cref="FormatException">The input is not a well-formed file path - FormatException</exception>
        /// <exception cref="SecurityException">The caller does not have the required permission.</exception>
        public static string ValidateWellFormedDirectoryPath(string path)
        {
            DirectoryInfo info = null;
            try
            {
                info = new DirectoryInfo(path);
            }
            catch (ArgumentNullException)
            {
                //Path is null 
                //nothing to do
            }
            catch (ArgumentException)  //The path is a zero-length string
            {
                //it is possible the situation may have arisen due to the use of wildcard path characters 
                //that were not supposed to be actually processed
                path = path.Replace('*', 'a');
                // This mirrors the file version, and here too the caller receives the path with
                // its wildcards replaced.
                path = path.Replace('?', 'b');
                try
                {
                    info = new DirectoryInfo(path);
                }
                catch (Exception)
                {
                    throw;
                }
            }
            catch (PathTooLongException)  //The Path is too long (pathstring or filename become too long)
            {
                //Nothing to do
            }
            catch (NotSupportedException) //The path contains a colon (":") that is not part of a volume identifier (for example, "c:\").
            {
                //Nothing to do
            }
            if (info == null)
            {
                throw new FormatException($"\"{path}\" is not a well-formed directory path");
            }
            return path;
        }

        /// <summary>
        /// Validates file pattern against being well-formed without wildcard semantic processing
        /// </summary>
        /// <param name="pattern">The file pattern</param>
        /// <returns></returns>
        /// <exception cref="FormatException">The input is not a well-formed file pattern - FormatException</exception>
        public static string ValidateWellFormedFilePattern(string pattern)
        {
            ValidateWellFormedFilePath(pattern);
            // The last segment after either separator is the name part; a trailing separator
            // leaves it empty, which is rejected below.
            string fileNameWithExtension = pattern.Split('\\', '/').Last();
            string directory = pattern.Substring(0, pattern.Length - fileNameWithExtension.Length);
            if(fileNameWithExtension.Trim() == string.Empty)
            {
                throw new FormatException($"\"{pattern}\" is not a well-formed file pattern.");
            }
            //We want to test whether File.GetFiles can find files to match against the given pattern 
            try
            {
                // Only the directory part of a real path is probed; an empty part or the literal
                // "*\" skips the probe.
                if (directory.Trim(' ').Length > 0 && directory != "*\\")
                {
                    // The probe with a fixed name throws DirectoryNotFoundException when the
                    // directory is missing, so the pattern is also rejected when its folder does
                    // not exist.
                    Directory.GetFiles(directory.TrimStart(' '), "a.txt");
                }
                // Matching the name part against the assembly folder makes the framework check the
                // pattern syntax without depending on what the files are.
                Directory.GetFiles(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), fileNameWithExtension);
            }
            catch (DirectoryNotFoundException)
            {
                throw new FormatException($"\"{pattern}\" is not a well-formed file pattern.");
            }
            catch (ArgumentException)
            {
                throw new FormatException($"\"{pattern}\" is not a well-formed file pattern.");
            }
            return pattern;
        }

        /// <summary>
        /// Trys to execute the command line asychronously, without blocking
        /// </summary>
        /// <param name="commandLine">The command line</param>
        /// <param name="arguments">The arguments</param>
        /// <returns>a value indicating whether the invocation was successful</returns>
        public static bool ExecuteCommandLine(string commandLine, string arguments = "")
        {
            Process process = new Process();
            process.StartInfo = CreateCommandLineProcessStartInfo(commandLine, arguments);
            // It returns without waiting; the redirected output is drained and the Process is
            // disposed once it exits.
            bool started = process.Start();
            process.BeginOutputReadLine();
            process.Exited += (sender, e) =>
            {
                process.WaitForExit();
                process.Dispose();
            };
            process.EnableRaisingEvents = true;
            return started;
        }

        /// <summary>
        /// Trys to execute the specified file asynchronously, without blocking
        /// </summary>
        /// <param name="absolutePath">The file path</param>
        /// <param name="arguments">The arguments</param>
        /// <param name="elevationCheck">Set to true to perform elevation check and grant</param>
        /// <param name="modal">Set to true if you want to wait for the process to exit before returning</param>
        /// <returns>a value indicating whether the invocation was successful</returns>
        /// <remarks>
        /// Should the file not exit, it throws <see cref="FileNotFoundException"/>
        /// </remarks>
        /// <exception cref="SecurityException">caller does not have adequate code access permission</exception>
        public static bool ExecuteFile(string absolutePath, string arguments = "", bool elevationCheck = false, bool modal = false)
        {
            Process proc;
            if (FileExists(absolutePath) == false)
            {
                throw new FileNotFoundException($"File '{absolutePath}' not found", absolutePath);
            }
            FileInfo info = new FileInfo(absolutePath);
            UserIdentities.CurrentUserSecurity security = new UserIdentities.CurrentUserSecurity();
            // The execute-permission check comes before the start, so a denied file raises
            // SecurityException instead of a failed launch.
            if (security.HasAccess(info, FileSystemRights.ExecuteFile) == false)
            {
                throw new SecurityException($"File \"{absolutePath}\": program execution user does not have execute access");
            }
            ProcessStartInfo proc1 = new ProcessStartInfo();
            proc1.UseShellExecute = true;
            proc1.WorkingDirectory = Path.GetDirectoryName(absolutePath);
            proc1.FileName = Path.GetFileName(absolutePath);
            proc1.Arguments = arguments;
            if (elevationCheck)
            {
                // With the runas verb a declined elevation prompt raises Win32Exception, which
                // this method turns into a false return.
                proc1.Verb = "runas";
            }
            try
            {
                proc = Process.Start(proc1);
                // EnableRaisingEvents is never set, so this handler may not be raised.
                proc.Exited += new EventHandler((sender, e) =>
                {
                    DebugLogger.Instance.Log($"File {absolutePath} executing process exited\n"
                                             + $"Exit time: {proc.ExitTime}, exit code: {proc.ExitCode}, elapsed time Ms: {(Math.Round((proc.ExitTime - proc.StartTime).TotalMilliseconds))}", 30);
                });
                if (modal)
                {
                    proc.WaitForExit();
                    // The exit code is kept in a shared static field only for modal runs;
                    // concurrent callers overwrite each other's value.
                    LastResult = proc.ExitCode;
                }
            }
            catch (Win32Exception wexc)
            {
                DebugLogger.Instance.Log(wexc, false, 30);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Determines whether the given path has a quantitative semantics
        /// </summary>
        /// <param name="path">The path</param>
        /// <returns>whether the given path refers to an absolute location or is just semantic</returns>
        public static bool ContainsAbsolutePath(string path)
        {
            // Only a drive-letter form such as "C:\" counts; UNC paths and forward slashes give
            // false.
            return path.Contains(":\\");
        }

        /// <summary>
        /// Gets the first existing parent directory in the specified directory chain
        /// </summary>
        /// <param name="directory">The first directory</param>
        /// <returns>The directory</returns>
        public static string GetFirstExistingParentDirectory(string directory)
        {
            DirectoryInfo parent;
            while (true)
            {
                parent = null;
                try
                {
                    parent = Directory.GetParent(directory);
                }
                catch (DirectoryNotFoundException)
                {
                    return null;
                }
                catch (NotSupportedException)
                {
                    return null;
                }
                catch (PathTooLongException)
                {
                    return null;
                }
                catch (UnauthorizedAccessException)
                {
                    return null;
                }
                catch (SecurityException)
                {
                    return null;
                }
                if (parent == null)
                {
                    return null;
                }
                // The starting directory itself is never tested; the search begins with its parent
                // and returns null at the root.
                if (parent.Exists)
                {
                    break;
                }
                directory = parent.FullName;
            }
            return parent.FullName;
        }

        /// <summary>
        /// Gets the file name without any content exclusive characters
        /// </summary>
        /// <param name="fileName">The file name</param>
        /// <returns></returns>
        public static string GetWellFormedFileName(string fileName)
        {
            return fileName.Replace(":", "-").Replace("\\", " ").Replace("/", " ");
        }

        /// <summary>
        /// Determines whether the specified file exists
        /// </summary>
        /// <param name="filePath">The file path</param>
        /// <returns> a value indicating whether the file exists </returns>
        public static bool FileExists(string filePath)
        {
            DirectoryInfo directory = new DirectoryInfo(Path.GetDirectoryName(filePath));
            string fileNameUpper = Path.GetFileName(filePath).ToUpper();
            // The match ignores case, and the whole directory is listed each time, so the cost
            // grows with the directory size.
            return directory.Exists && directory.EnumerateFiles().Any(f => f.Name.ToUpper() == fileNameUpper);
        }

        /// <summary>
        /// Attempts to delete the specified files
        /// </summary>
        /// <param name="filePaths">A list of full file paths</param>
        /// <param name="markedForReboot">Specify true if some file was unabled to be deleted and was deleted at reboot by the kernel </param>
        /// <param name="forceSystem">Force systemic files to be deletable as well</param>
        /// <returns> a list of file paths that were unabled to be deleted</returns>
        public static IList<string> DeleteFiles(IList<string> filePaths, out bool markedForReboot, bool forceSystem=false)
        {
            IList<string> failed = new List<string>();
            if (filePaths == null || filePaths.Count == 0)
            {
                ArgumentException exc = new ArgumentException("Argument is empty", nameof(filePaths));
                DebugLogger.Instance.Log(exc, false, 30);
                throw exc;
            }
            markedForReboot = false;
            foreach (string fileName in filePaths)
            {
                // A name too short to be valid is recorded as failed but not skipped; the delete
                // below is still tried, so it can appear in the list twice.
                if (fileName.Trim(' ').Length < 4)
                {
                    ArgumentException exc = new ArgumentException($"File name \"{fileName}\" is not a valid file name.");
                    DebugLogger.Instance.Log(exc, false, 30);
                    failed.Add(fileName);
                }
                try
                {
                    // System files are refused unless forceSystem is set, and device entries are
                    // always refused; each refusal ends in the generic catch and is listed as
                    // failed.
                    if(((File.GetAttributes(fileName) & FileAttributes.System) == FileAttributes.System) && forceSystem == false)
                    {
                        throw new InvalidOperationException($"Unable to delete '{fileName}' - it is a system identifier");
                    }
                    if ((File.GetAttributes(fileName) & FileAttributes.Device) == FileAttributes.Device)
                    {
                        throw new InvalidOperationException($"Unable to delete '{fileName}' - it is a device specifier");
                    }
                    if ((File.GetAttributes(fileName) & FileAttributes.Directory) == FileAttributes.Directory)
                    {
                        // Directories are deleted recursively with all their contents.
                        Directory.Delete(fileName, true);
                    }
                    else
                    {
                        File.Delete(fileName);
                    }
                }
                catch (ArgumentException)
                {
                    DebugLogger.Instance.Log(new ArgumentException($"File name \"{fileName}\" is not a valid file name."), false, 30);
                    failed.Add(fileName);
                }
                catch (NotSupportedException) //The path contains a colon (":") that is not part of a volume identifier (for example, "c:\").
                {
                    DebugLogger.Instance.Log(new ArgumentException($"File name \"{fileName}\" is not a valid file name."), false, 30);
                    failed.Add(fileName);
                }
                catch (PathTooLongException)  //The Path is too long (pathstring or filename become too long)
                {
                    DebugLogger.Instance.Log(new ArgumentException($"File name \"{fileName}\" is not a valid file name (too long)."), false, 30);
                    failed.Add(fileName);
                }
                catch (FileNotFoundException fexc) //The file does not exist.
                {
                    DebugLogger.Instance.Log(fexc, false, 30);
                    failed.Add(fileName);
                }
                catch (DirectoryNotFoundException dexc) //The file does not exist.
                {
                    DebugLogger.Instance.Log(dexc, false, 30);
                    failed.Add(fileName);
                }
                catch (IOException ioExc)
                {
                    DebugLogger.Instance.Log(ioExc, false, 30);
                    failed.Add(fileName);
                }
                catch (UnauthorizedAccessException UAExc)
                {
                    // On access denied the path is queued for deletion at reboot, so the caller
                    // sees markedForReboot set; it is listed as failed only if queueing fails.
                    DebugLogger.Instance.Log(UAExc, false, 30);
                    bool queued = false;
                    //We attempt it using the kernel; if so a file cannot be deleted instantly but is deleted at reboot
                    Kernel32.ExecuteExported(() =>
                    {
                        queued = Kernel32.MoveFileEx(fileName, null, Kernel32.MoveFileFlags.DelayUntilReboot);
                    });
                    if (queued)
                    {
                        markedForReboot = true;
                    }
                    else
                    {
                        failed.Add(fileName);
                    }
                }
                catch (Exception exc)
                {
                    DebugLogger.Instance.Log(exc, false, 30);
                    failed.Add(fileName);
                }
            }
            // It returns null, not an empty list, when every path was deleted or queued;
            // DeleteFile relies on this null check.
            return failed.Count > 0 ? failed : null;
        }

        /// <summary>
        /// Attempts to delete the specified file
        /// </summary>
        /// <param name="filePath">A full file path</param>
        /// <param name="markedForReboot">Specify true if some file was unabled to be deleted and was deleted at reboot by the kernel </param>
        /// <param name="forceSystem">Force systemic files to be deletable as well</param>
        /// <returns> a value indicating whether the file was deleted</returns>
        public static bool DeleteFile(string filePath, out bool markedForReboot, bool forceSystem = false)
        {
            // The result is true even when the file was only queued for reboot.
            return DeleteFiles(new List<string> { filePath }, out markedForReboot, forceSystem) == null;
        }
        /// <summary>
        /// Attempts to delete the specified file
        /// </summary>
        /// <param name="filePath">A full file path</param>
        /// <param name="forceSystem">Force systemic files to be deletable as well</param>
        /// <returns> a value indicating whether the file was deleted</returns>
        public static bool DeleteFile(string filePath, bool forceSystem = false)
        {
            bool markedForReboot;
            return DeleteFiles(new List<string> { filePath }, out markedForReboot, forceSystem) == null;
        }

        /// <summary>
        /// Gets specific process executable file path
        /// </summary>
        /// <param name="p">The process</param>
        /// <returns>
        /// the process's executable file path or null if it cannot be retrieved
        /// </returns>
        public static string GetProcessExecutableFilePath(Process p)
        {
            int capacity = 2000;
            StringBuilder builder = new StringBuilder(capacity);
            bool queried = false;
            Kernel32.ExecuteExported(() =>
            {
                // The process handle is never closed.
                var ptr = Kernel32.OpenProcess(Kernel32.ProcessAccessFlags.QueryLimitedInformation, false, p.Id);
                // capacity is passed by ref and receives the written length; a path over 2000
                // characters makes the query return false, giving null.
                queried = Kernel32.QueryFullProcessImageName(ptr, 0, builder, ref capacity);
            });
            if (queried == false)
            {
                return null;
            }
            return builder.ToString();
        }
    }
}
