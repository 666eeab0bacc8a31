namespace Jalsalio.UI.UserControls
{
    /// <summary>
    /// A control whose whole content can be turned on or off.
    /// </summary>
    public interface ICheckableControl
    {
        bool IsChecked { get; set; }
    }
}
