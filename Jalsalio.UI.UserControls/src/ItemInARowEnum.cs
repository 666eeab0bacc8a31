using Jalsalio.UI.UserControls.ViewModel.ListEntry;

namespace Jalsalio.UI.UserControls
{
    /// <summary>
    /// Which occurrence in a month is meant, as the schedule stores it: 1 to 4, and the last one
    /// as ListEntry.ValueLast.
    /// </summary>
    public enum ItemInARowEnum
    {
        First = 1,
        Second = 2,
        Third = 3,
        Fourth = 4,
        Last = ListEntry.ValueLast
    }
}
