namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Notifications
{
    /// <summary>
    /// The monitoring ids start at 10201 and follow in order: BrowserHistory 10202 through
    /// VolumesOnSsd 10205. Finalize is fixed at 10300.
    /// </summary>
    public enum NotificationTypeId
    {
        Undefined,

        /// <summary>
        /// JunkFiles monitoring
        /// </summary>
        JunkFiles = 10201,

        /// <summary>
        /// Browser history monitoring
        /// </summary>
        BrowserHistory,

        /// <summary>
        /// Dirty free space monitoring
        /// </summary>
        DirtyFreeSpace,

        /// <summary>
        /// PrivacyGuard monitoring
        /// </summary>
        PrivacyGuard,

        /// <summary>
        /// SSD detected monitoring 10205
        /// </summary>
        VolumesOnSsd,

        /// <summary>
        /// Notify BCWipe connector about task completion and pass notification data
        /// </summary>
        Finalize = 10300
    }
}
