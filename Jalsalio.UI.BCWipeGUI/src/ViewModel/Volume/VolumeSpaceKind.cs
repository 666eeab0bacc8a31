/*
 * Kinds of volume space: Undefined is 0, and the rest run from 1 to 7 in declaration order.
 */
namespace Jalsalio.UI.BCWipeGUI.ViewModel.Volume
{
    public enum VolumeSpaceKind
    {
        Undefined = 0,

        Free,
        Used,
        Reserved,
        InternetHistory,
        LocalHistory,
        Available,
        Total
    }
}
