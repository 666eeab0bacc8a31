namespace Jalsalio.UI.UserControls
{
    /// <summary>
    /// A control or window that checks its own input; silent checks without telling the user.
    /// </summary>
    public interface IValidated
    {
        bool Validate(bool silent = false);
    }
}
