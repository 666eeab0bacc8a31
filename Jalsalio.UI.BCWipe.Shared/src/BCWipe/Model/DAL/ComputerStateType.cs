/*
 * Lists computer state kinds, from None (0) through SaveTask (4).
 */
namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL
{
    public enum ComputerStateType
    {
        None,

        EntireAll,

        EntireCheckedOnly,

        Difference,

        SaveTask
    }
}
