/*
 * Adds read-only properties computed from the stored strings of DisplayString, mostly trimming a
 * trailing space or changing the case of the first letter, and builds a date-and-time phrase for
 * use in a sentence. Each property is recomputed on every read, so it always follows the current
 * value of its source string.
 */
using Jalsalio.UI.Utils;
using Jalsalio.UI.Resources.Strings.Localization;
using System;

namespace Jalsalio.UI.Resources.Localization
{
    /// <summary>Predefined display string values</summary>
    public partial class DisplayString: LocalizableString
    {
        // custom part of the class (extendable)

        [NonSerializableAtrribute]
        public string EveryPluralNoCapsStart { get { return StringUtils.UncapitalizeStart(EveryPlural); } }

        /// <summary>
        /// Trims the trailing space that the stored form keeps. For example, "On {0} at {1} "
        /// becomes "On {0} at {1}".
        /// </summary>
        [NonSerializableAtrribute]
        public string OnDayAtTime1 { get { return OnDayAtTime_translationOnly.TrimEnd(); } }

        [NonSerializableAtrribute]
        public string TooltipStart { get { return TooltipStart1.TrimEnd(); } }

        [NonSerializableAtrribute]
        public string On_date { get { return On1.TrimEnd(); } }

        [NonSerializableAtrribute]
        public string OnCapsStart_date { get { return StringUtils.CapitalizeStart(On_date); } }

        [NonSerializableAtrribute]
        public string The { get { return The_article.TrimEnd(); } }

        protected string CapitalizeStart(string s)
        {
            return StringUtils.CapitalizeStart(s);
        }

        protected string UncapitalizeStart(string s)
        {
            return StringUtils.UncapitalizeStart(s);
        }

        /// <summary>Return date and time string suitable to use in sentence</summary>
        /// <param name="dateTime">Date and time</param>
        public string GetDisplayDateTime(DateTime dateTime)
        {
            // Picks the day label by comparing only the date part with DateTime.Today. For
            // example, yesterday at 14:05 gives the start-capitalized Yesterday text, then ", ",
            // At_time, a space and the culture's short time ("t"). Dates more than one day from
            // today fall through to the culture's short date ("d") instead of a word.
            if (dateTime.Date == DateTime.Today)
                return StringUtils.CapitalizeStart(Today) + ", " + At_time + " " + dateTime.ToString("t");
            else
            if (dateTime.Date == DateTime.Today.AddDays(-1))
                return StringUtils.CapitalizeStart(Yesterday) + ", " + At_time + " " + dateTime.ToString("t");
            else
            if (dateTime.Date == DateTime.Today.AddDays(1))
                return StringUtils.CapitalizeStart(Tomorrow) + ", " + At_time + " " + dateTime.ToString("t");
            else
                return dateTime.ToString("d") + ", " + At_time + " " + dateTime.ToString("t");
        }
    }
}
