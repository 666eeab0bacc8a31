// Stand-in for the Windows toast notification platform (WinRT Windows.UI.Notifications), which a
// .NET Framework build reaches only through Microsoft.Windows.SDK.Contracts, not served here.
// This build has no notification platform: every notifier and the history report it as
// PlatformNotSupportedException, the failure the callers take to mean "toasts unsupported".
using System;

namespace Windows.UI.Notifications
{
    internal static class Platform
    {
        internal static PlatformNotSupportedException NotSupported()
        {
            return new PlatformNotSupportedException("Windows toast notifications are not available in this build");
        }
    }
}
