/*
 * Kinds of volume space, Undefined (0) through Total (7), with implicit values in declaration
 * order.
 */
namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Volume
{
    public enum VolumeSpaceKind
    {
        Undefined,

        Free,

        Used,

        Reserved,

        InternetHistory,

        LocalHistory,

        Available,

        Total
    }
}
