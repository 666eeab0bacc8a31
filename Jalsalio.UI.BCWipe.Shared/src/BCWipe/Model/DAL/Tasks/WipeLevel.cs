/*
 * Wipe levels with explicit values 0 to 4; All is the default 0.
 */
namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks
{
    public enum WipeLevel
    {
        All = 0,
        ExcludeSystemAndAntivirus = 1,
        ExcludeSystem = 2,
        ExcludeAntivirus = 3,
        UseManual = 4,
    }
}
