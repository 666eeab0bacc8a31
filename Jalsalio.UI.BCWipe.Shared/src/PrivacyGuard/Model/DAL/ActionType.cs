/*
 * PrivacyGuard action kinds: Off through Process take 0 to 4, and Perform is pinned to 10.
 */
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;

namespace Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model.DAL
{
    public enum ActionType
    {
        Off,

        On,

        Service,

        Wipe,

        Process,

        Perform = 10
    }
}
