/*
 * Read-only set of entity name strings, several of them in singular and plural pairs such as
 * TaskSet and TaskSets, WipingScheme and WipingSchemes, and File and Files. The last group names
 * schedule periods.
 */
namespace Jalsalio.UI.BCWipeGUI.Model
{
    public interface IEntityNames
    {
        string ComputerState { get; }
        string TaskSet { get; }
        string TaskSets { get; }
        string Task { get; }
        string User { get; }
        string Volume { get; }

        string WipingScheme { get; }
        string WipingSchemes  { get; }

        string Key { get; }
        string RegistryKeysCapsStart { get; }

        string File { get; }
        string Files { get; }

        // Schedule

        string Year { get; }
        string Months { get; }
        string Week { get; }
        string Weeks { get; }
        string Days { get; }
    }
}
