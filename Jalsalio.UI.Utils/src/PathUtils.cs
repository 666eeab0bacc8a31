using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Security.AccessControl;
using System.Threading;
using System.Windows;

namespace Jalsalio.UI.Utils
{
    /// <summary>
    /// Provides utility functions concerning directories, files, and paths.
    /// </summary>
    public class PathUtils
    {
        /// <summary>
        /// Returns the JalsalioITS directory.
        /// </summary>
        public static DirectoryInfo DirectoryInfoJalsalio
        {
            get
            {
                // Two levels above the folder of this assembly's file, so the result depends on
                // this assembly staying exactly two folders below the install root; moving it
                // changes every path derived here.
                return Directory.GetParent(Assembly.GetExecutingAssembly().Location).Parent.Parent;
            }
        }
        
        /// <summary>
        /// Returns the Shared directory in the JalsalioITS directory.
        /// </summary>
        public static DirectoryInfo DirectoryInfoJalsalioShared
        {
            get
            {
                // Built from the name property rather than probed on disk, so the returned
                // DirectoryInfo may point at a folder that does not exist.
                return new DirectoryInfo(System.IO.Path.Combine(DirectoryInfoJalsalio.FullName, DirectoryNameShared));
            }
        }

        /// <summary>
        /// Returns the UI directory in the Shared directory.
        /// </summary>
        public static DirectoryInfo DirectoryInfoJalsalioSharedUI
        {
            get
            {
                return new DirectoryInfo(System.IO.Path.Combine(DirectoryInfoJalsalioShared.FullName, DirectoryNameUI));
            }
        }

        /// <summary>
        /// Gets name of Jalsalio's Shared directory
        /// </summary>
        public static string DirectoryNameShared
        {
            get
            {
                return "Shared";
            }
        }

        /// <summary>
        /// Gets name of Jalsalio's UI directory
        /// </summary>
        public static string DirectoryNameUI
        {
            get
            {
                return "UI";
            }
        }

        /// <summary>
        /// Gets name of UtilityApp executable.
        /// </summary>
        public static string FileNameUtilityAppExe
        {
            get
            {
                return "UtilityApp.exe";
            }
        }

        /// <summary>
        /// Creates a process start info.
        /// </summary>
        /// <param name="commandLine">Command to be executed.</param>
        /// <param name="arguments">Arguments.</param>
        /// <returns>Process start info.</returns>
        private static ProcessStartInfo CreateProcessStartInfo(string commandLine, string arguments = "")
        {
            string commandLineToUse = commandLine ?? "";
            // The whole command is wrapped as cmd /c "command arguments" with no quoting of its
            // own, so a path with spaces is split by cmd unless the caller quotes it. A null
            // command becomes an empty string, giving cmd /c " arguments".
            return new ProcessStartInfo("cmd", "/c \"" + commandLineToUse + " " + arguments + "\"")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };
        }

        /// <summary>
        /// Verifies that the path format is valid.
        /// </summary>
        /// <param name="path">Path to be verified.</param>
        /// <returns>Wellformed path.</returns>
        public static string ValidateWellFormedPath(string path)
        {
            FileInfo file = null;

            // Test that the path is valid.
            try
            {
                // Only the constructor's format checks are relied on; the file itself need not
                // exist.
                file = new FileInfo(path);
            }
            catch (ArgumentException)
            {
                // Replace the file path with a valid one.
                if ((path.IndexOfAny(Path.GetInvalidPathChars()) < 0) || (path.IndexOfAny(new char[] { '*', '?' }) >= 0))
                {
                    // Only makes the reference non-null so the check below passes; the enum's name
                    // is used, not a real folder path, and the original path is what gets
                    // returned.
                    file = new FileInfo(Environment.SpecialFolder.CommonDocuments.ToString());
                }
            }
            catch (PathTooLongException)
            {
            }
            catch (NotSupportedException)
            {
            }

            // Null here means the path was rejected: too long, unsupported format, or an argument
            // error containing invalid characters and no wildcard.
            if (file == null)
            {
                throw new FormatException("\"" + path + "\" is not a well-formed file path");
            }
            // Returns the input unchanged, so the method only validates and never normalizes.
            return path;
        }

        /// <summary>
        /// Verifies that the path format is valid.
        /// </summary>
        /// <param name="path">Path to be verified.</param>
        /// <returns>Wellformed path.</returns>
        public static string ValidateWellFormedDirectoryPath(string path)
        {
            DirectoryInfo directory = null;

            // Test that the path is valid
            try
            {
                // Same rules as the file check above, applied through the directory constructor.
                directory = new DirectoryInfo(path);
            }
            catch (ArgumentException)
            {
                // Replace the directory path with a valid one.
                if ((path.IndexOfAny(Path.GetInvalidPathChars()) < 0) || (path.IndexOfAny(new char[] { '*', '?' }) >= 0))
                {
                    directory = new DirectoryInfo(Environment.SpecialFolder.CommonDocuments.ToString());
                }
            }
            catch (PathTooLongException)
            {
            }
            catch (NotSupportedException)
            {
            }

            // Rejected for the same cases as the file variant, with a directory-specific message.
            if (directory == null)
            {
                throw new FormatException("\"" + path + "\" is not a well-formed directory path");
            }
            return path;
        }

        /// <summary>
        /// Verifies that the file pattern format is valid.
        /// </summary>
        /// <param name="pattern">File pattern to be verified.</param>
        /// <returns>Wellformed file pattern.</returns>
        public static string ValidateWellFormedFilePattern(string pattern)
        {
            // Use directory info to validate the directory path.
            string[] patternArray = pattern.Split(new char[] { '\\', '/' });
            // NOTE! The filename will also be the last of the splitted array elements.
            // So, no need to bother trimming from the original pattern string.
            string filePattern = patternArray[patternArray.Length - 1]; // Get file pattern from last array element
            // Everything before the last segment, separator included, for example "C:\Logs\*.log"
            // gives "C:\Logs\" and "*.log". A pattern without separators gives an empty directory
            // part.
            string directoryPath = pattern.Substring(0, pattern.Length - filePattern.Length); // Get directory path by chopping the filename from the end of pattern
            // An empty or whitespace-only last segment is rejected, so a pattern ending in a
            // separator fails here.
            if (filePattern.Trim() == string.Empty)
            {
                throw new FormatException("\"" + pattern + "\" is not a well-formed file pattern.");
            }
            try
            {
                // The rest of the filename is tested by trying to get it with the Directory.GetFiles -method.
                // For some reason the intrinsic .NET Path class prohibits question marks, but not the method above.
                if (directoryPath.Trim(new char[] { ' ' }).Length > 0 && directoryPath != "*\\") // Ignore starting spaces when checking for validity. Why? Because they are used in the presentation layer so that the directory and the file can be shown in a single STextBlock -element.
                {
                    // The directory must exist, because GetFiles throws DirectoryNotFoundException
                    // otherwise, which becomes a FormatException. Leading spaces are dropped
                    // first, and "*\" as a directory part skips this check.
                    Directory.GetFiles(directoryPath.TrimStart(new char[] { ' ' }), "a.txt");
                }
                // Get entry assembly is not used because while unit testing it would be detected as nunit-agent.exe, not as this assembly.
                Directory.GetFiles(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), filePattern);
            }
            catch (DirectoryNotFoundException)
            {
                // An IOException or UnauthorizedAccessException from GetFiles is not caught and
                // reaches the caller as-is.
                throw new FormatException("\"" + pattern + "\" is not a well-formed file pattern.");
            }
            catch (ArgumentException)
            {
                throw new FormatException("\"" + pattern + "\" is not a well-formed file pattern.");
            }
            return pattern;
        }

        /// <summary>
        /// Executes the specified command line.
        /// </summary>
        /// <param name="commandLine">Command line to be executed.</param>
        /// <param name="arguments">Arguments to command line. Optional.</param>
        public static void ExecuteCommandLine(string commandLine, string arguments = "")
        {
            // Fire and forget: the exit code is not observed; the redirected output is drained and
            // the Process object is disposed once it exits.
            ProcessStartInfo processStartInfo = CreateProcessStartInfo(commandLine, arguments);
            Process process = new Process() { StartInfo = processStartInfo };
            process.Start();
            process.BeginOutputReadLine();
            process.Exited += (sender, e) =>
            {
                process.WaitForExit();
                process.Dispose();
            };
            process.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Executes the specified command line, but modal. That means the execution of the code invoking this function will block until
        /// the started process exits. API documentation on this: "The System.Diagnostics.Process.WaitForExit() method instructs
        /// the Process component to wait indefinitely for the associated process to exit. To avoid blocking the calling thread"
        /// Don't use it in MVVM.
        /// </summary>
        /// <param name="commandLine">Command line to be executed.</param>
        /// <param name="arguments">Arguments to command line. Optional.</param>
        public static void ExecuteCommandLineModal(string commandLine, string arguments = "")
        {
            try
            {
                ProcessStartInfo processStartInfo = CreateProcessStartInfo(commandLine, arguments);
                Process process = new Process() { StartInfo = processStartInfo };
                process.Start();
                // Blocks the calling thread with no timeout; on the UI thread the window stops
                // responding until the child exits.
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
            }
            catch (Exception caught)
            {
                // Every failure, including start errors, is shown to the user and swallowed, so
                // callers never see an exception from this path.
                MessageBox.Show(caught.Message);
            }
        }

        /// <summary>
        /// Starts the process. This is the one to use if you are unsure of whether the user has sufficient elevation.
        /// At first, it was not obvious, so this procedural information is from website:
        /// https://stackoverflow.com/questions/14045604/win32-error-740-unable-to-run-netsh-with-full-elevation
        /// 
        /// The extra check simply waits a few seconds, and throws if the process has already exited.
        /// </summary>
        /// <param name="commandLine">Command line to be executed.</param>
        /// <param name="arguments">Arguments to command line. Optional.</param>
        public static void ExecuteCommandLineWithElevationCheck(string commandLine, string arguments = "")
        {
            ProcessStartInfo processStartInfo = CreateProcessStartInfo(commandLine, arguments);
            Process process = new Process() { StartInfo = processStartInfo };
            process.Start();
            // A fixed three-second block on the calling thread. A process that finishes its work
            // within three seconds is reported as a failure just as a rejected start would be.
            System.Threading.Thread.Sleep(3000);
            if (process.HasExited)
            {
                // This is a SystemException, not a Win32Exception, so the wrapper in
                // StartProcessAbsolutePath does not rewrap it.
                throw new SystemException("Process " + commandLine + " exited after start.");
            }
        }

        /// <summary>
        /// Starts the process from an absolute path.
        /// It will check the execute permission for the current user.
        /// If the app needs elevation on startup, pass elevationCheck true.
        /// </summary>
        /// <param name="absolutePath">The absolute path to the executable.</param>
        /// <param name="arguments">Arguments to the executable.</param>
        /// <param name="modal">The modal flag, or nonwaiting indicator.</param>
        /// <param name="elevationCheck">The elevation check flag. Set to true if the program we are trying to open requires elevating.</param>
        public static void StartProcessAbsolutePath(string absolutePath, string arguments, bool modal = false, bool elevationCheck = true)
        {
            // Initialization
            FileInfo appFileInfo = new FileInfo(absolutePath);
            // The ACL is checked before starting. GetAccessControl throws if the file is missing
            // or its security descriptor cannot be read.
            UserUtils.CurrentUserSecurity currentUserSecurity = new UserUtils.CurrentUserSecurity();
            if (!currentUserSecurity.HasAccess(appFileInfo, FileSystemRights.ExecuteFile))
            {
                throw new SecurityException(String.Format("File \"{0}\": program execution user does not have execute access.", absolutePath));
            }

            // Start the process.
            CultureInfo oldCurrentUICulture =
                System.Threading.Thread.CurrentThread.CurrentUICulture;
                // The UI culture is switched to invariant for the duration of the start so that
                // exception messages produced here are not localized; the finally block restores
                // it even on failure.
                try
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture =
                    CultureInfo.InvariantCulture;
                // Modal takes precedence, so elevationCheck is ignored when modal is true.
                if (modal)
                {
                    ExecuteCommandLineModal("\"" + absolutePath + "\"", arguments);
                }
                else if (elevationCheck)
                {
                    ExecuteCommandLineWithElevationCheck("\"" + absolutePath + "\"", arguments);
                }
                else
                {
                    ExecuteCommandLine("\"" + absolutePath + "\"", arguments);
                }
            }
            catch (Win32Exception ex)
            {
                // Only the message text of the original error is kept; its native error code and
                // stack are not carried into the new exception.
                throw new Win32Exception(String.Format("Windows reported an error trying to launch \"{0}\" {1}", absolutePath, arguments) + ": " + ex.Message);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture =
                    oldCurrentUICulture;
            }
        }

        /// <summary>
        /// Verify that the path is an absolute path. This can be done in many ways, but different approaches have different problems with security
        /// versus specifity, when we're trying to combine a relative path with our solution. So here is one way to do it.
        /// </summary>
        /// <param name="path">The path to determine the absoluteness of.</param>
        /// <returns>True if the passed path contains a drive root separator.</returns>
        public static bool IsAbsolutePath(string path)
        {
            // Only drive-letter paths count. UNC paths such as \\server\share and "C:" without a
            // backslash return false, and a ":\" anywhere in the string returns true.
            return path.Contains(":\\");
        }

        /// <summary>
        /// This function returns the first path component in the directory chain which actually exists in the file system.
        /// </summary>
        /// <param name="directory">This should be a full path in the local filesystem.</param>
        /// <returns>Null if the filepath structure given is faulty or nothing exists on the path given. String otherwise. The root of the absolute path given is returned if nothing else is found.</returns>
        public static string GetFirstExistingParentDirectory(string directory)
        {
            DirectoryInfo parent;
            // Walks upward one level per pass until an existing ancestor is found; the start
            // directory itself is never tested, only its parents.
            do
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
                // GetParent returns null at a root, so a chain with no existing ancestor ends here
                // with null rather than looping.
                if (parent == null)
                {
                    return null;
                }
                if (parent.Exists)
                {
                    return parent.FullName;
                }
                // Each pass shortens the path, so the loop ends at a root at the latest.
                directory = parent.FullName;
            } while (true);
        }

        /// <summary>
        /// This function returns a version of the filename given with colons and path separators replaced.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns>The name with colons replaced with dashes and slashes and backslashes replaced with spaces.</returns>
        public static string GetWellFormedFileName(string fileName)
        {
            // For example "C:\a/b" becomes "C- a b". Other invalid file name characters such as *
            // or ? are left unchanged.
            return fileName.Replace(":", "-").Replace("\\", " ").Replace("/", " ");
        }

        /// <summary>
        /// This function is capable of executing random executables with possibly needed elevations.
        /// </summary>
        /// <param name="exePath">The full path containing the name of the FILE TO BE EXECUTED (yeah, it's not just the path, despite of the name).</param>
        /// <param name="arguments">The arguments with which to execute the file.</param>
        /// <param name="elevationCheck">Whether to start the file with elevation. Set to false if unsure.</param>
        /// <exception cref="FileNotFoundException">Thrown if the file was not found.</exception>
        /// <returns>True if the execution was successful; false if something went wrong.</returns>
        public static bool StartProcess(string exePath, string arguments = "", bool elevationCheck = false)
        {
            // The exception message covers both cases because File.Exists also returns false when
            // the file cannot be accessed.
            if (!File.Exists(exePath))
            {
                throw new FileNotFoundException("File '" + exePath + "' not found or has not enough access rights", exePath);
            }

            var processStartInfo = new ProcessStartInfo();

            // "We recommend that you set UseShellExecute to true in all cases. The CreateProcess function can start any application, but it might not start with the expected environment when you specify false for UseShellExecute."
            // https://msdn.microsoft.com/en-us/library/ms228333.aspx
            // UseShellExecute also makes it possible to start with elevation, which is a very likely scenario in any ITS application.
            processStartInfo.UseShellExecute = true;
            // The working directory is set to the executable's folder, and only the bare file name
            // is passed, which is resolved relative to that folder.
            processStartInfo.WorkingDirectory = Path.GetDirectoryName(exePath);
            processStartInfo.FileName = Path.GetFileName(exePath);
            processStartInfo.Arguments = arguments;
            if (elevationCheck)
            {
                // The runas verb works only with UseShellExecute set to true, as set above.
                processStartInfo.Verb = "runas";
            }
            
            try
            {
                Process.Start(processStartInfo);
            }
            catch (Win32Exception)
            {
                // Any start failure, including the user cancelling the elevation prompt, yields
                // false without detail. Other exception types still propagate.
                return false;
            }

            return true;
        }
    };
}
