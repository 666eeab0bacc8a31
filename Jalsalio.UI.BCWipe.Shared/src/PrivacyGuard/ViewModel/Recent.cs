/*
 * Declares Recent, a class with no state and only an empty constructor.
 */
namespace Jalsalio.UI.BCWipe.Shared.PrivacyGuard.ViewModel
{
    public class Recent
    {

        public Recent()
        {
        }
    }
}
