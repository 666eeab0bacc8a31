/*
 * Declares icon identifiers by explicit number, plus an interface that pairs an Icon with a
 * settable Name. The numbers are not in declaration order and skip values: Internet1 is 22 after
 * Internet at 12, and none lie between 24 and 32.
 */
namespace Jalsalio.UI.BCWipeGUI.ViewModel
{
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
        Hdd = 36
    }

    public interface IShortcutViewModel
    {
        Icon Icon { get; set; }
        string Name { get; set; }
    }
}
