/*
 * Registry paths under the 32-bit software view, with Service and Debug subkeys built by
 * concatenation.
 */
namespace Jalsalio.UI.Shared.BCWipe.Model
{
    public class Utils
    {
        public const string BCWipeMachineSoftware32KeyPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Jalsalio\BCWipe";

        public const string ServiceKeyPath = BCWipeMachineSoftware32KeyPath + "\\Service";
        public const string ServiceDebugKeyPath = ServiceKeyPath + "\\Debug";
    }
}
