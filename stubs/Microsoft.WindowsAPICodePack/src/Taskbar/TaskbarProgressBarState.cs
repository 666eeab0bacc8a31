// Stand-in for Microsoft.WindowsAPICodePack (not served here): provides only the taskbar
// progress state enum, with the values of the shell's TBPF_* progress flags.
namespace Microsoft.WindowsAPICodePack.Taskbar
{
    /// <summary>
    /// State of the progress bar shown on a taskbar button.
    /// </summary>
    public enum TaskbarProgressBarState
    {
        NoProgress = 0,
        Indeterminate = 0x1,
        Normal = 0x2,
        Error = 0x4,
        Paused = 0x8
    }
}
