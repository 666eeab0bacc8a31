namespace Jalsalio.UI.UserControls.ViewModel.ListEntry
{
    /// <summary>
    /// Which schedule view a regularity list entry opens. The start, logon and logoff/shutdown
    /// entries share one view, named ByEvent or AtStartupUserLogonLogoffShutdown.
    /// </summary>
    public enum RegularityViewType
    {
        Undefined,
        Once,
        Daily,
        Weekly,
        Monthly,
        ByEvent,
        AtStartupUserLogonLogoffShutdown = ByEvent
    }
}
