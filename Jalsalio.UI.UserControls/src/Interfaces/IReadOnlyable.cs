namespace Jalsalio.UI.UserControls.Interfaces
{
    /// <summary>
    /// A control that can be shown without taking input.
    /// </summary>
    public interface IReadOnlyable
    {
        bool IsReadOnly { get; set; }
    }
}
