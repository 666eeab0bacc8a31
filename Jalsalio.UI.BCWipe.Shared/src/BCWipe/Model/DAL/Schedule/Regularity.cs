/*
 * Lists how often something repeats, Never (0) through OnceAMonth (4).
 */
namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Schedule
{
    public enum Regularity
    {
        Never,
        Always,
        OnceADay,
        OnceAWeek,
        OnceAMonth
    }
}
