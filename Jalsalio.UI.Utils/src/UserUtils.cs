using System;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Diagnostics;
using System.ComponentModel;
using System.Reflection;
using System.IO;
using System.Security;

namespace Jalsalio.UI.Utils
{
    /// <summary>
    /// This class provides management of the user information of the current user: the user's identity,
    /// the administrator role check, starting applications as administrator and permission checking.
    /// </summary>
    public class UserUtils
    {
        /// <summary>
        /// This gets the security identifier of the current client.
        /// </summary>
        /// <returns>A string, i.e. this user's (or in service mode account's) SID.</returns>
        public static string GetCurrentUserSID()
        {
            // The SID string of the process token, for example "S-1-5-21-...". Under a service
            // account it is the service's SID.
            return WindowsIdentity.GetCurrent().User.ToString();
        }

        /// <summary>
        /// This gets the name of the current client.
        /// </summary>
        /// <returns>The user name.</returns>
        public static string GetCurrentUserName()
        {
            return WindowsIdentity.GetCurrent().Name.ToString();
        }
        /// <summary>
        /// This function gets the current user's role in the system (admin or user).
        /// </summary>
        /// <returns>True if the user is in the admin role. False if not.</returns>
        public static bool HasCurrentUserAdminRole()
        {
            // Checks group membership in the current token. Under UAC a filtered admin token may
            // report false until the process is elevated.
            return (new WindowsPrincipal(WindowsIdentity.GetCurrent())).IsInRole(RoleName.BuiltInAdministrators);
        }

        /// <summary>
        /// This is a role name class containing a couple of account and group names.
        /// </summary>
        public static class RoleName
        {
            /* Network logon role name */
            public const string NTAuthorityNetwork = @"NT AUTHORITY\NETWORK";
            /* Admins' SID/role name */
            public const string BuiltInAdministrators = @"BUILTIN\Administrators";
            /* Users' SID/role name */
            public const string BuiltinUsers = @"BUILTIN\Users";
            /* Localsystem used by some services' SID/role name */
            public const string LocalSystem = @"SYSTEM";
            /* Creator owner of newly created files/directories */
            public const string CreatorOwner = @"CREATOR OWNER";
            /* Everyone in the system (except for the ANONYMOUS LOGON) */
            public const string Everyone = @"Everyone";
        };

        /// <summary>
        /// Starts the given application as administrator without waiting for it to exit.
        /// </summary>
        /// <param name="exeFilePath">The full path to the payload application to run as admin.</param>
        /// <param name="arguments">The arguments for the payload application</param>
        /// <remarks>Read the following page by Microsoft to understand the process:
        /// https://msdn.microsoft.com/en-us/library/windows/desktop/bb762153%28v=vs.85%29.aspx
        /// </remarks>
        /// <returns>True if the application was started. False if not (for example the user cancelled
        /// the elevation prompt).</returns>
        public static bool StartRunApplicationAsAdministrator(string exeFilePath, string arguments = "")
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.UseShellExecute = true;
            startInfo.WorkingDirectory = System.IO.Path.GetDirectoryName(exeFilePath);
            startInfo.FileName = System.IO.Path.GetFileName(exeFilePath);
            startInfo.Arguments = arguments;
            // The runas verb requires UseShellExecute set to true, as set above, and raises the
            // elevation prompt.
            startInfo.Verb = "runas";

            try
            {
                Process.Start(startInfo);
            }
            catch (Win32Exception)
            {
                // Cancelling the prompt raises a Win32Exception and ends here as false. Other
                // exception types propagate to the caller.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Starts the given application as administrator and waits until it exits.
        /// </summary>
        /// <param name="exeFileName">The payload application to run as admin and wait until it exits.</param>
        /// <param name="arguments">The arguments for the payload application</param>
        /// <remarks>Read the following page by Microsoft to understand the process:
        /// https://msdn.microsoft.com/en-us/library/windows/desktop/bb762153%28v=vs.85%29.aspx
        /// </remarks>
        /// <returns>True if the payload app exited with code 0, false if it could not be started or waited for, null if it exited with another code</returns>
        public static bool? StartRunApplicationAsAdministratorAwait(string exeFileName, string arguments = "")
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.UseShellExecute = true;
            // The working directory is set to this assembly's folder. The
            // executable name is resolved by the shell, not against this directory.
            startInfo.WorkingDirectory = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            startInfo.FileName = exeFileName;
            startInfo.Arguments = arguments;
            startInfo.Verb = "runas";

            Process process = null;
            try
            {
                // With the shell, Process.Start can return null when no new process is created.
                process = Process.Start(startInfo);
            }
            catch (Exception)
            {
                // Any start failure is reported as false, the same as a cancelled prompt.
                return false;
            }

            try
            {
                // Waits with no timeout on the calling thread.
                process.WaitForExit();
            }
            catch (Win32Exception)
            {
                return false;
            }
            catch (SystemException)
            {
                return false;
            }

            // A non-zero exit gives null, so the three results are true on success, false if it
            // did not run, and null on failure.
            bool? returnValue = null;
            if (process.ExitCode == 0)
            {
                returnValue = true;
            }

            return returnValue;
        }

        /// <summary>
        /// Starts the given application as administrator and waits until it exits. Exceptions are passed on to the caller.
        /// </summary>
        /// <param name="exeFileName">The payload application to run as admin and wait until it exits.</param>
        /// <param name="arguments">The arguments for the payload application</param>
        /// <remarks>Read the following page by Microsoft to understand the process:
        /// https://msdn.microsoft.com/en-us/library/windows/desktop/bb762153%28v=vs.85%29.aspx
        /// </remarks>
        /// <exception cref="InvalidOperationException">Thrown if the process could not be started.</exception>
        /// <exception cref="Win32Exception">Thrown if the process could not be started or waited for.</exception>
        /// <returns>True if the payload app exited with code 0, false if not</returns>
        public static bool StartRunApplicationAsAdministratorAwaitThrowing(string exeFileName, string arguments = "")
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.UseShellExecute = true;
            // The same working-directory value as in the non-throwing variant: the assembly's
            // folder.
            startInfo.WorkingDirectory = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            startInfo.FileName = exeFileName;
            startInfo.Arguments = arguments;
            startInfo.Verb = "runas";

            Process process = null;
            try
            {
                // A cancelled elevation prompt reaches the caller as a Win32Exception.
                process = Process.Start(startInfo);
            }
            catch (InvalidOperationException) // See remarks.
            {
                throw;
            }

            try
            {
                process.WaitForExit();
            }
            catch (Win32Exception)
            {
                throw;
            }
            catch (SystemException)
            {
                throw;
            }

            bool returnValue = false;
            // Only exit code 0 counts as success.
            if (process.ExitCode == 0)
            {
                returnValue = true; // The return code denotes success.
            }
            else
            {
                returnValue = false; // The exit code indicates that something went wrong.
            }

            return returnValue;
        }


        /// <summary>
        /// This class implements the user-related security status, which can be used to check if the
        /// specific user has permissions to access a specific directory or a file with the file
        /// system access rule flags provided.
        /// </summary>
        public class CurrentUserSecurity
        {
            // The Windows identity and principal for this current security process. Effectively the account
            // used to decide access rights.
            WindowsIdentity _currentUser;
            WindowsPrincipal _currentPrincipal;

            /// <summary>
            /// This constructor initializes the current user info for this instance.
            /// </summary>
            public CurrentUserSecurity()
            {
                // The identity is captured once, so an instance reflects the token at construction
                // time.
                this._currentUser = WindowsIdentity.GetCurrent();
                this._currentPrincipal = new WindowsPrincipal(this._currentUser);
            }

            /// <summary>
            /// Checks if directory can be accessed using the specified file system rights.
            /// </summary>
            /// <param name="directory">Directory to be checked.</param>
            /// <param name="right">Access rights.</param>
            /// <returns>True, if access rights exist for the user or the user's groups.</returns>
            public bool HasAccess(DirectoryInfo directory, FileSystemRights right)
            {
                // Use the supplied directory as the one being inspected.
                var acl = directory.GetAccessControl()
                    .GetAccessRules(true, true, typeof(SecurityIdentifier));

                return HasFileOrDirectoryAccess(right, acl);
            }

            /// <summary>
            /// Checks if file can be accessed using the specified file system rights.
            /// </summary>
            /// <param name="file">File to be checked.</param>
            /// <param name="right">Access rights.</param>
            /// <returns>True, if access rights exist for the user or the user's groups.</returns>
            public bool HasAccess(FileInfo file, FileSystemRights right)
            {
                // Use the supplied file information as the data of the file being inspected.
                var acl = file.GetAccessControl()
                    .GetAccessRules(true, true, typeof(SecurityIdentifier));

                return HasFileOrDirectoryAccess(right, acl);
            }

            /// <summary>
            /// A generic Windows file system object ACL traversal routine. Just the code for this in the public
            /// functions.
            /// </summary>
            /// <param name="right">Access rights.</param>
            /// <param name="acl">ACL collectionto be checked.</param>
            /// <returns>True, if access rights exist for the user or the user's groups.</returns>
            private bool HasFileOrDirectoryAccess(FileSystemRights right, AuthorizationRuleCollection acl)
            {
                // These values are the calculated truth value
                // for this scenario.
                bool allow = false;
                bool inheritedAllow = false;
                bool inheritedDeny = false;

                // Intentionally, this loop walk only in top-down order through the ACL chain for each file or dir.
                for (int i = 0; i < acl.Count; i++)
                {
                    FileSystemAccessRule currentRule = (FileSystemAccessRule)acl[i];
                    // Matches rules for the user's own SID or any group in the token. The cast
                    // assumes the rules came back as SecurityIdentifier, which the callers
                    // request.
                    if (_currentUser.User.Equals(currentRule.IdentityReference) ||  // It is me
                        _currentPrincipal.IsInRole((SecurityIdentifier)currentRule.IdentityReference)) // I'm in a role on which this ACL rule has been applied.
                    {
                        // An explicit deny rule denies access regardless of what other rules say;
                        // an inherited deny rule can be overridden by an explicit allow rule.
                        if (currentRule.AccessControlType.Equals(AccessControlType.Deny))
                        {
                            // A deny rule counts if it covers any bit of the requested right, so
                            // a partial deny blocks a combined request.
                            if ((currentRule.FileSystemRights & right) != 0)
                            {
                                if (currentRule.IsInherited)
                                {
                                    inheritedDeny = true;
                                }
                                else
                                {
                                    // An explicit deny ends the check immediately, whatever rules
                                    // come after it.
                                    return false;
                                }

                            }
                        }
                        else if (currentRule.AccessControlType.Equals(AccessControlType.Allow))
                        {
                            // An allow counts only if it covers every requested bit; rights
                            // spread across several allow rules are not combined.
                            if ((currentRule.FileSystemRights & right) == right)
                            {
                                if (currentRule.IsInherited)
                                {
                                    inheritedAllow = true;
                                }
                                else
                                {
                                    allow = true;
                                }
                            }
                        }
                    }
                }

                // The truth-table needed to pass:
                if (allow)
                {
                    return true;
                }
                else if (inheritedAllow && !inheritedDeny)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
    }
}
