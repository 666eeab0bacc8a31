/*
 * Numeric application kinds, stored in the ApplicationType property of the library's exceptions.
 */
namespace Jalsalio.UI.Utils
{
    public enum ApplicationType
    {
        Undefined = 0,
        PrivacyGuard = 2,
        UtilityApp = 3,
        BCWipeGui = 4,
        ConsoleApp = 5,
        NotificationMode = 6
    }
}
