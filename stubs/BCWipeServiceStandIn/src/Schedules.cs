// Stand-in for the BCWipe task manager service: the next run time of a task set's schedule, read
// from the schedule JSON of 003/002 Model/DAL/Schedule. Wipes nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace BCWipeServiceStandIn
{
    static class Schedules
    {
        static readonly string[] Days = { "onSunday", "onMonday", "onTuesday", "onWednesday", "onThursday", "onFriday", "onSaturday" };
        static readonly string[] Months = { "inJanuary", "inFebruary", "inMarch", "inApril", "inMay", "inJune", "inJuly",
                                            "inAugust", "inSeptember", "inOctober", "inNovember", "inDecember" };
        static readonly string[] Ordinals = { "theFirst", "theSecond", "theThird", "theFourth" };

        public static long ToUnixMs(DateTime local) => new DateTimeOffset(local.ToUniversalTime()).ToUnixTimeMilliseconds();

        static DateTime? Time(JObject kind, string name) =>
            (long?)kind[name] is long ms ? DateTimeOffset.FromUnixTimeMilliseconds(ms).UtcDateTime.ToLocalTime() : (DateTime?)null;

        static bool IsSet(JObject kind, string name) => (bool?)kind[name] == true;

        /// <summary>
        /// The first kind present wins, in the clients' order: once, daily, weekly, monthly. Runs at
        /// startup, logon or logoff and on demand have no time of their own, nor has a past
        /// one-time run: null.
        /// </summary>
        public static DateTime? NextRun(JObject schedule, DateTime now)
        {
            if (schedule["scheduleOnce"] is JObject once)
            {
                if (IsSet(once, "asap"))
                    return now;
                return Time(once, "startTimeDate") is DateTime at && at >= now ? at : (DateTime?)null;
            }
            if (schedule["scheduleDaily"] is JObject daily)
            {
                DateTime start = Time(daily, "startTime") ?? now;
                int every = Math.Max(1, (int?)daily["everyDays"] ?? 1);
                return start >= now ? start : start.AddDays(Math.Ceiling((now - start).TotalDays / every) * every);
            }
            if (schedule["scheduleWeekly"] is JObject weekly)
            {
                // Every N-th week counted from the week (Sunday first) the schedule starts in.
                DateTime start = Time(weekly, "startTime") ?? now;
                int every = Math.Max(1, (int?)weekly["everyWeeks"] ?? 1);
                DateTime firstWeek = start.Date.AddDays(-(int)start.DayOfWeek);
                DateTime from = (start > now ? start : now).Date;
                for (DateTime day = from; day < from.AddDays(7 * every + 7); day = day.AddDays(1))
                {
                    DateTime at = day + start.TimeOfDay;
                    if (at >= now && at >= start && IsSet(weekly, Days[(int)day.DayOfWeek]) && (day - firstWeek).Days / 7 % every == 0)
                        return at;
                }
                return null;
            }
            if (schedule["scheduleMonthly"] is JObject monthly)
            {
                // "everyDays" above 0 is a day of the month; 0 means the weekday pattern (the first
                // to fourth or last of the chosen weekdays). No month chosen means every month.
                DateTime start = Time(monthly, "startTime") ?? now;
                int dayOfMonth = (int?)monthly["everyDays"] ?? 0;
                bool anyMonth = Months.Any(m => IsSet(monthly, m));
                DateTime from = start > now ? start : now;
                for (DateTime month = new DateTime(from.Year, from.Month, 1); month < from.AddYears(2); month = month.AddMonths(1))
                {
                    if (anyMonth && !IsSet(monthly, Months[month.Month - 1]))
                        continue;
                    IEnumerable<DateTime> days = dayOfMonth > 0
                        ? new[] { month.AddDays(Math.Min(dayOfMonth, DateTime.DaysInMonth(month.Year, month.Month)) - 1) }
                        : WeekdaysOf(monthly, month);
                    foreach (DateTime day in days)
                        if (day + start.TimeOfDay >= now && day + start.TimeOfDay >= start)
                            return day + start.TimeOfDay;
                }
                return null;
            }
            return null;
        }

        static IEnumerable<DateTime> WeekdaysOf(JObject monthly, DateTime month)
        {
            for (DateTime day = month; day.Month == month.Month; day = day.AddDays(1))
            {
                if (!IsSet(monthly, Days[(int)day.DayOfWeek]))
                    continue;
                int nth = (day.Day - 1) / 7;
                bool isLast = day.AddDays(7).Month != month.Month;
                if (nth < Ordinals.Length && IsSet(monthly, Ordinals[nth]) || isLast && IsSet(monthly, "theLast"))
                    yield return day;
            }
        }

        /// <summary>
        /// Sets or drops "nextExecutionTime" (unix ms) in the schedule, and writes the day, month and
        /// ordinal flags the clients leave out (they send only the chosen ones) as false, since the
        /// clients' own defaults would read a missing flag as set.
        /// </summary>
        public static void Stamp(JObject schedule)
        {
            foreach (JObject kind in new[] { schedule["scheduleWeekly"], schedule["scheduleMonthly"] }.OfType<JObject>())
                foreach (string flag in Days.Concat(kind.Path.EndsWith("Monthly") ? Months.Concat(Ordinals).Append("theLast") : Enumerable.Empty<string>()))
                    if (kind[flag] == null || kind[flag].Type == JTokenType.Null)
                        kind[flag] = false;
            if (NextRun(schedule, DateTime.Now) is DateTime next)
                schedule["nextExecutionTime"] = ToUnixMs(next);
            else
                schedule.Remove("nextExecutionTime");
        }
    }
}
