// ReSharper disable once CheckNamespace
namespace Jalsalio.UI.BCWipeGUI.Model.DAL.Task
{
    /// <summary>
    /// All is 0, so an unset field selects All rather than UseManual.
    /// </summary>
    public enum WipeLevel
    {
        All = 0,
        ExcludeSystemAndAntivirus = 1,
        ExcludeSystem = 2,
        ExcludeAntivirus = 3,
        UseManual = 4
    }
}
