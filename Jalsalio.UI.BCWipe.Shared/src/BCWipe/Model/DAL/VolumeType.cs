/*
 * Volume kinds: Undefined (0), then Fixed, Removable and Remote as 1 to 3.
 */
namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL
{
    public enum VolumeType
    {
        Undefined,

        Fixed,

        Removable,

        Remote
    }
}
