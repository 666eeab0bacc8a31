/*
 * Enums choosing whether the GUI opens a view at startup and, if so, which window, flyout or tab.
 */
namespace Jalsalio.UI.BCWipeGUI.ViewModel
{
    public enum StartupBehaviour
    {
        DoNothing,
        OpenView
    }

    public enum StartupView
    {
        Main,
        TransparentWipingFlyout,
        SwapFileEncryptionFlyout,
        TransparentWipingProperties,
        PrivacyGuardTab,
        PrivacyGuardTabJalsalioRecommended
    }
}
