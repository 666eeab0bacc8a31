/*
 * Declares the repeat frequencies a schedule can have, and an interface that pairs a nullable long
 * start time with a DateTime start time.
 */
using System;

// ReSharper disable once CheckNamespace
namespace Jalsalio.UI.BCWipeGUI.Model.DAL.Schedule
{
    public enum Regularity
    {
        Never = 0,
        Always = 1,
        OnceADay = 2,
        OnceAWeek = 3,
        OnceAMonth = 4
    }

    public interface IScheduleKind
    {
        long? JsonStartTime { get; set; }
        DateTime StartTime { get; set; }
    }
}
