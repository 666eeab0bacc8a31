/*
 * Four startup targets with implicit values 0 to 3, Main being 0.
 */
namespace Jalsalio.UI.BCWipeGUI.ViewModel
{
    public enum StartupWindow
    {
        Main,
        TransparentWipingFlyout,
        SwapFileEncryptionFlyout,
        TransparentWipingProperties
    }
}
