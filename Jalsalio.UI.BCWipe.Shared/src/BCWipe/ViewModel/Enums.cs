/*
 * Groups the enums that view models use to pick a screen, an item icon and a startup action; each
 * is nested in the Enums class, so callers write Enums.ApplicationView and so on.
 */
namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel
{
    public class Enums
    {
        public enum ApplicationView
        {
            /// <summary>
            /// Undefined is -1 and None is 0, so the two never compare equal, and the default value
            /// of this enum, 0, is None.
            /// </summary>
            Undefined = -1,
            None = 0,
            Main = 1,
            TransparentWipingPropertiesMode = 2,
            SsdManager = 3,
            TransparentWiping = 4,
            SwapFileEncryption = 5,
            AppSettings = 6,
            WindowsPrivacy = 7,
            WindowsPrivacyJalsalioRecommended = 8,
            Notifications = 9
        }

        public enum Icon
        {
            Other = 0,
            Chrome = 1,
            Firefox = 2,
            IE = 3,
            Edge = 4,
            Opera = 5,
            Windows = 6,
            USB = 7,
            Folder = 8,
            Recycle = 9,
            Favorites = 10,
            Favorites1 = 11,
            Internet = 12,
            /// <summary>
            /// Values do not follow declaration order: Internet1 is 22, which comes after
            /// Registry's 21, and the numbering jumps from 23 to 33. Any stored or cast number must
            /// therefore be matched by value, not by position.
            /// </summary>
            Internet1 = 22,
            Play = 13,
            Printer = 14,
            Search = 15,
            Shortcuts = 16,
            WarnFolders = 17,
            Explorer = 18,
            Network = 19,
            Temp = 20,
            Registry = 21,
            NetworkDrive = 23,
            Brave = 33,
            Dissenter = 34,
            Ssd = 35,
            Hdd = 36
        }

        public enum StartupBehaviour
        {
            DoNothing = 0,
            OpenView = 1
        }
    }
}
