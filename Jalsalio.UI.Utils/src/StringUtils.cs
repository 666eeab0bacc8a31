/*
 * Turns sizes, durations, dates, counts and names into display text, with the unit and
 * relative-day words supplied by the caller. The nested FormattingStrings class collects the .NET
 * format patterns. The millisecond overload of TimeSpanToString goes through
 * DateTimeUtils.MillisecondsToTimeSpan, and the size formatter uses the 1024-based constants in
 * ByteUtils.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;

namespace Jalsalio.UI.Utils
{
	public static class StringUtils
	{
        /// <summary>
        /// Quoted slashes in the en-US patterns print a literal slash whatever the culture's date
        /// separator; the TimeSpan patterns escape colon and dot because TimeSpan custom formats
        /// reject unescaped literals.
        /// </summary>
        public class FormattingStrings
        {
            public const string IntegerTwoDigits = "D2";
            public const string DateTimeShort = "g";
            public const string DateTimeFull = "f";
            public const string DateTimeDateShort = "d";
            public const string DateTimeDateLong = "D";
            public const string DateTimeTimeShort = "t";
            public const string DateTimeSeconds = "ss";
            public const string DateTimeMilliseconds = "fff";
            public const string DateTimeEnUs = "MM'/'dd'/'yyyy h:mm tt";
            public const string DateTimeEnUsDate = "MM'/'dd'/'yyyy"; 
            public const string DateTimeEnUsTime = "h:mm tt";
            public const string TimeSpanH1M2S2Ms3 = @"h\:mm\:ss\.fff";
            public const string TimeSpanH1M2S2 = @"h\:mm\:ss";
            public const string TimeSpanH1M2 = @"h\:mm";
        }

		public static string MegabytesToString(double mb, string bUnit, string kbUnit, string mbUnit, string gbUnit, string tbUnit )
		{
			mb = Math.Abs(mb);
            // Input is in megabytes; the sign is dropped and fractions of a byte are truncated, so
            // 0.5 becomes 524288 bytes and lands in the kilobyte branch as 512.0 before trimming.
            long bytes = (long)(mb * ByteUtils.BytesInMegabyte);

			string strSize = string.Empty;
            string strUnit = bUnit;

            if (bytes == 0)
            {
                strSize = "0";
            }
            else if (bytes > 0 && bytes < ByteUtils.BytesInKilobyte) // up to 1KB (-1 byte ...KB); output size as f.i. 1023 B
            {
                strSize = string.Format("{0}", bytes);
            }
            else if (bytes >= ByteUtils.BytesInKilobyte && bytes < ByteUtils.BytesInMegabyte) // after 1KB (1K ... 1023KB); output size as f.i. 50.7 KB
            {
                strSize = string.Format("{0:f1}", (double)bytes / (double)ByteUtils.BytesInKilobyte);
                strUnit = kbUnit;
            }
            else if (bytes >= ByteUtils.BytesInMegabyte && bytes < ByteUtils.BytesInGigabyte) // after 1MB (1M ... 1023MB); output size as f.i. 800.9 MB
            {
                strSize = string.Format("{0:f1}", mb);
                strUnit = mbUnit;
            }
            else if (bytes >= ByteUtils.BytesInGigabyte && bytes < ByteUtils.BytesInTerabyte) // after 1GB (1G ... 1023TB); output size as f.i. 29.7 GB
            {
                // Subtracting 0.05 before the rounding f1 format makes it truncate to one decimal:
                // 29.78 GB gives 29.73 and prints 29.7.
                strSize = string.Format("{0:f1}", (double)bytes / (double)ByteUtils.BytesInGigabyte - 0.05);
                strUnit = gbUnit;
            }
            else if (bytes >= ByteUtils.BytesInTerabyte) // after 1TB (1T ...); output size as f.i. 3.3 TB
            {
                strSize = string.Format("{0:f1}", (double)bytes / (double)ByteUtils.BytesInTerabyte);
                strUnit = tbUnit; 
            }
            else
            {
                strSize = ((long)mb).ToString();
                strUnit = mbUnit;
            }
			// remove the , or . and 0 often used in iarrays and .# representations
			if (strSize.IndexOf(",0") > 0 || strSize.IndexOf(".0") > 0 || (strSize.IndexOf(".") > 0 && strSize.Length > 3))
				strSize = strSize.Substring(0, strSize.Length - 2);

			return strSize + " " + strUnit;
		}

		public static string TimeSpanToString(TimeSpan timeSpan, string mss, string ss, string ms, string hs, string ds)
		{
			TimeSpan mtimeSpan = timeSpan;
			// Leftover milliseconds round the span up a whole second, so 61.2 s becomes 62 s and
			// prints as 1 minute 2 seconds; zero or negative spans print 0 seconds.
			if (timeSpan > TimeSpan.Zero && timeSpan.Milliseconds > 0)
				mtimeSpan = timeSpan.Add(new TimeSpan(0, 0, 0, 1));
			if (mtimeSpan.TotalMilliseconds <= 0)
				return "0 " + ss;
			if (mtimeSpan.TotalSeconds < 1)
				return "1 " + ss;
			if (mtimeSpan.TotalMinutes < 1)
				return string.Format("{0} {1}", (int)mtimeSpan.TotalSeconds, ss);
			if (mtimeSpan.TotalHours < 1)
				return string.Format("{0} {1} {2} {3}", (int)mtimeSpan.TotalMinutes, ms, (int)mtimeSpan.TotalSeconds - (int)mtimeSpan.TotalMinutes * 60, ss);
			if (mtimeSpan.TotalDays < 1)
				return string.Format("{0} {1} {2} {3}", (int)mtimeSpan.TotalHours, hs, (int)mtimeSpan.TotalMinutes - (int)mtimeSpan.TotalHours * 60, ms);
			return string.Format("{0} {1} {2} {3}", (int)mtimeSpan.TotalDays, ds, (int)mtimeSpan.TotalHours - (int)mtimeSpan.TotalDays * 24, hs);
		}

		public static string TimeSpanToString(long timeSpanMs, string mss, string ss, string ms, string hs, string ds)
		{
			return TimeSpanToString(DateTimeUtils.MillisecondsToTimeSpan(timeSpanMs), mss, ss, ms, hs, ds);
		}

		public static string UnitsToString(int units, string singleUnit, string pluralUnit)
		{
			// Only exactly 1 takes the singular; 0 and negative counts take the plural.
			if (units == 1)
				return string.Format("{0} {1}", units, singleUnit);
			return string.Format("{0} {1}", units, pluralUnit);
		}

		public static string DateTimeToShortDisplayString(this DateTime dateTime, string yesterday, string today, string tomorrow)
		{
			// The relative word replaces the short-date text inside the general pattern's output,
			// which happens only where that text appears verbatim; otherwise the string comes back
			// unchanged.
			string d = dateTime.ToString(StringUtils.FormattingStrings.DateTimeDateShort);
			string g = dateTime.ToString(StringUtils.FormattingStrings.DateTimeShort);
			// Both operands are midnight dates and DateTime subtraction ignores time zones, so the
			// difference is a whole number of days and the comparison with 1 is exact.
			if (dateTime.Date == DateTime.Now.Date)
				g = g.Replace(d, today);
			else if ((DateTime.Now.Date - dateTime.Date).TotalDays == 1)
				g = g.Replace(d, yesterday);
            else if ((dateTime.Date - DateTime.Now.Date).TotalDays == 1)
				g = g.Replace(d, tomorrow);
			return g;
		}

		public static string DateTimeStringToDisplayString(DateTime dateTime, string yesterday, string today, string tomorrow, string representation)
		{
			// Same substitution as DateTimeToShortDisplayString, but applied to text the caller
			// has already formatted.
			string d = dateTime.ToString(StringUtils.FormattingStrings.DateTimeDateShort);
			if (dateTime.Date == DateTime.Now.Date)
				representation = representation.Replace(d, today);
			else if ((DateTime.Now.Date - dateTime.Date).Days == 1)
				representation = representation.Replace(d, yesterday);
			else if ((dateTime.Date - DateTime.Now.Date).Days == 1)
				representation = representation.Replace(d, tomorrow);
			return representation;
		}

		public static char? GetNextChar(char ch)
		{
			// Only symbol characters advance: the next code point is returned when it is a single
			// UTF-16 unit and itself a symbol, letter or digit, so '<' gives '=' while '$' gives
			// null because '%' is punctuation.
			if (char.IsSymbol(ch))
			{
				string chars = char.ConvertFromUtf32(char.ConvertToUtf32(ch.ToString(), 0) + 1);
				if (chars.Length == 1)
				{
					// char
					char a = chars[0];
					// valid char
					if (char.IsSymbol(a) || char.IsLetterOrDigit(a))
					{
						// next char
						return a;
					}
				}
				else
				{
					return null;
				}
			}
			return null;
		}

        public static string GetNextName(this string name)
        {
            if  (name.EndsWith(")"))
            {
                // For Report (3), the text after the last '(' is 3), trimmed to 3, so the result
                // is Report (4); a non-numeric suffix such as (x) falls through and gets (1)
                // appended.
                string last = name.Split('(').Last();
                last = last.Substring(0, last.Length - 1);
                int i = -1;
                if (int.TryParse(last, out i))
                    return name.Substring(0, name.Length - last.Length - 2) + "(" + (i + 1) + ")";
            }
            return name + " (1)";
        }

        public static string CapitalizeStart(this string s)
        {
            if (string.IsNullOrEmpty(s))
				return string.Empty;
            if (s.Length > 0)
                return char.ToUpper(s[0]) + s.Substring(1); 
            return s;
        }

		public static string UncapitalizeStart(this string s)
		{
			// Keeps the first letter when the first two are both upper case, so URL stays while
			// Name becomes name; empty input is returned as is.
			if (s.Length == 1)
				return char.ToLower(s[0]) + s.Substring(1);
			else if (s.Length >1)
				if (!char.IsUpper(s[0]) || !char.IsUpper(s[1]))
					return char.ToLower(s[0]) + s.Substring(1);
			return s;
		}

	    public static string ContractTo(int charactersCount, string str)
	    {
			if (str.Length <= charactersCount)
				return str;
		    // The cut leaves room for the ellipsis, so Hello world with 7 gives Hello… and the
		    // result never exceeds charactersCount; a count below 1 with a longer string makes
		    // Substring throw.
		    return str.Substring(0, Math.Min(charactersCount - 1, str.Length - 1)).Trim() + "…";
	    }

        public static string GetOrdinal(this int cardinal, string last, string firstEnding, string secondEnding, string thirdEnding, string commonEnding, int cardinalLast = GeneralUtils.EntryValueLast)
        {
			if (cardinal == cardinalLast)
				return last;

			string strOrdinal = string.Empty;

			// A tens digit of 1 takes the common ending, so 11, 12, 13 and 112 are treated like
			// 14, while 22 gets secondEnding; negative values also fall to the common ending,
			// because C# remainders keep the dividend's sign.
			if ((cardinal % 100) / 10 == 1)
				strOrdinal = commonEnding;
			else
				switch (cardinal % 10)
				{
					case 1:
						strOrdinal = firstEnding;
						break;
					case 2:
						strOrdinal = secondEnding;
						break;
					case 3:
						strOrdinal = thirdEnding;
						break;
					default:
						strOrdinal = commonEnding;
						break;
				}

			string strResult = string.Format("{0}", cardinal) + strOrdinal;

			return strResult;
		}


		public static string GetOrdinalLong(int cardinal, string last, string first, string second, string third, string fourth, int cardinalLast = GeneralUtils.EntryValueLast)
		{
			if (cardinal == cardinalLast)
				return last;

			string strOrdinal = string.Empty;

			// Only 1 to 4 have their own words; larger values reuse the last word, and values of 0
			// or below throw unless they equal cardinalLast.
			if (cardinal <= 0)
				throw new ArgumentException("Argument is not positive", "cardinal");
			else if (cardinal > 4)
				strOrdinal = last;
			else
				switch (cardinal % 10)
				{
					case 1:
						strOrdinal = first;
						break;
					case 2:
						strOrdinal = second;
						break;
					case 3:
						strOrdinal = third;
						break;
					default:
						strOrdinal = fourth;
						break;
				}

			return strOrdinal;
		}

		public static void AppendStrings(this IList<string> strings, IList<string> additionalStrings)
		{
			foreach (string str in additionalStrings)
			{
				// Each added string is stored upper-cased, and the check is case-sensitive, so an
				// existing abc does not stop ABC from being added, while an ABC already present is
				// skipped.
				if (!strings.Contains(str.ToUpper()))
				{
					strings.Add(str.ToUpper());
				}
			}
		}

		public static string EscapeSpaces(string strSpaceful)
		{
			// Only spaces are escaped; UnescapeSpaces also turns any %20 already in the original
			// text into a space, so a round trip is not exact for such strings.
			return strSpaceful.Replace(" ", "%20");
		}

		public static string UnescapeSpaces(string strSpaceless)
		{
			return strSpaceless.Replace("%20", " ");
		}
    }
}
