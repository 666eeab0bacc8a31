// Stand-in for MahApps.Metro (not served here): provides MahApps.Metro.Actions.CommandTriggerAction,
// which the programs only construct, to have this assembly loaded at start.
namespace MahApps.Metro.Actions
{
    /// <summary>
    /// Trigger action of the MahApps assembly; nothing here attaches it to a trigger.
    /// </summary>
    public class CommandTriggerAction
    {
    }
}
