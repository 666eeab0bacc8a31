/*
 * Privacy levels ordered Low, Medium, High with values 0, 1, 2.
 */
namespace Jalsalio.UI.BCWipe.Shared.PrivacyGuard.ViewModel
{
    public enum PrivacyLevel
    {
        Low = 0,

        Medium,

        High
    }
}
