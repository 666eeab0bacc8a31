/*
 * Holds a single value, PreventClientManualRun, set explicitly to 1.
 */
namespace Jalsalio.UI.BCWipeGUI.ViewModel
{
    public enum JcmFlags
    {
        PreventClientManualRun = 1
    }
}
