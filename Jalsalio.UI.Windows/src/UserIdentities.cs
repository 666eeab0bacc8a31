using Jalsalio.UI.Windows.DllExports;

using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Jalsalio.UI.Windows
{
    /// <summary>
    /// Queries about the current Windows user. Identities are read at call or construction time and
    /// do not track impersonation changes afterward.
    /// </summary>
    public class UserIdentities
    {
        public class CurrentUserSecurity
        {
            private readonly WindowsIdentity _currentUser;
            private readonly WindowsPrincipal _currentPrincipal;

            public CurrentUserSecurity()
            {
                _currentUser = WindowsIdentity.GetCurrent();
                _currentPrincipal = new WindowsPrincipal(_currentUser);
            }

            /// <summary>
            /// Reads the directory's ACL. Throws if the caller may not read the security
            /// descriptor.
            /// </summary>
            public bool HasAccess(DirectoryInfo directory, FileSystemRights right)
            {
                // Get the collection of authorization rules that apply to the directory.
                AuthorizationRuleCollection acl = directory.GetAccessControl()
                    .GetAccessRules(true, true, typeof(SecurityIdentifier));
                return HasFileOrDirectoryAccess(right, acl);
            }

            public bool HasAccess(FileInfo file, FileSystemRights right)
            {
                // Get the collection of authorization rules that apply to the file.
                AuthorizationRuleCollection acl = file.GetAccessControl()
                    .GetAccessRules(true, true, typeof(SecurityIdentifier));
                return HasFileOrDirectoryAccess(right, acl);
            }

            /// <summary>
            /// An approximation of Windows access checking. An allow rule matches only if it covers
            /// every bit in the requested right, a deny rule if it covers any of them. Matching is
            /// by the user's SID or a group membership.
            /// Precedence: an explicit deny, then an explicit allow, then an inherited allow with
            /// no inherited deny. Rules that grant only part of the right are ignored, so split
            /// grants read as no access.
            /// </summary>
            private bool HasFileOrDirectoryAccess(FileSystemRights right,
                AuthorizationRuleCollection acl)
            {
                bool allow = false;
                bool inheritedAllow = false;
                bool inheritedDeny = false;

                for (int i = 0; i < acl.Count; i++)
                {
                    var currentRule = (FileSystemAccessRule)acl[i];
                    // If the current rule applies to the current user.
                    if (_currentUser.User.Equals(currentRule.IdentityReference) ||
                        _currentPrincipal.IsInRole((SecurityIdentifier)currentRule.IdentityReference))
                    {

                        if (currentRule.AccessControlType.Equals(AccessControlType.Deny))
                        {

                            if ((currentRule.FileSystemRights & right) != 0)
                            {
                                if (currentRule.IsInherited)
                                {
                                    inheritedDeny = true;
                                }
                                else
                                { // Non inherited "deny" takes overall precedence.
                                    return false;
                                }
                            }
                        }
                        else if (currentRule.AccessControlType
                                        .Equals(AccessControlType.Allow))
                        {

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

                if (allow)
                { // Non inherited "allow" takes precedence over inherited rules.
                    return true;
                }
                // No matching rule at all means no access.
                return inheritedAllow && !inheritedDeny;
            }
        }

        public static string GetCurrentUserSID()
        {
            return WindowsIdentity.GetCurrent().User.ToString();
        }

        public static string GetCurrentUserName()
        {
            return WindowsIdentity.GetCurrent().Name;
        }

        /// <summary>
        /// On a UAC-filtered token, this is false until the process runs elevated.
        /// </summary>
        public static bool HasCurrentUserAdminRole()
        {
            var id = WindowsIdentity.GetCurrent();
            var principal = new WindowsPrincipal(id);

            return principal.IsInRole(RoleName.BuiltInAdministrators);
        }

        /// <summary>
        /// System User Identities SIDs: https://msdn.microsoft.com/en-us/library/windows/desktop/aa379649(v=vs.85).aspx
        /// </summary>
        public static class RoleName
        {
            public const string NTAuthorityNetwork = "NT AUTHORITY\\NETWORK";
            public const string BuiltInAdministrators = @"BUILTIN\Administrators";
            public const string BuiltinUsers = @"BUILTIN\Users";
            public const string LocalSystem = "SYSTEM";
            // S-1-3-0 Credator Owner that primarily comes from established folders permissions with
            // inherited ACL records.
            public const string CreatorOwner = "CREATOR OWNER";
            public const string Everyone = "Everyone";
        }
    }
}
