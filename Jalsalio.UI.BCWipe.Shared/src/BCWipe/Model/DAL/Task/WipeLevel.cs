/*
 * Scope options for a wipe, from everything to exclusions or manual selection.
 */
namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Task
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
