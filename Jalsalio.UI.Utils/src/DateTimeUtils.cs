/*
 * Converts between DateTime, Unix milliseconds, FILETIME values and TimeSpan, and provides
 * epoch-based sentinel dates and calendar helpers. Millisecond inputs are range-checked by
 * ValidateUnixTimestampMiliseconds before conversion. The TimeSpan converters route through the
 * epoch and turn any failure into zero.
 */
using System;

namespace Jalsalio.UI.Utils
{
    public static class DateTimeUtils
    {
        public static readonly DateTime UnixEpoch = new DateTime(1970,1,1,0,0,0,DateTimeKind.Utc);
        /// <summary>
        /// Sentinels sit at fixed offsets from the epoch; DateTimeNotAssigned equals UnixEpoch
        /// itself, so a comparison cannot tell the two apart.
        /// </summary>
        public static readonly DateTime DateTimeNotValid = UnixEpoch.AddDays(7);
        public static readonly DateTime DateTimeNotAssigned = UnixEpoch;
        public static readonly DateTime DateTimeCalculated = UnixEpoch.AddYears(1);

		public static long GetFileTimeMinValue()
		{
			var dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc); // getting presentation of min local file (ntfs) datetimeoffset offset unix timestamp stipulated at 1st January 1970
			// The UTC epoch gives FILETIME 116444736000000000, counted in 100-ns ticks from 1601.
			return dt.ToFileTime();
		}

		public static TimeSpan TimeSpanFromFileTime(long fileTime)
		{
			return new TimeSpan(0, 0, 1);
		}

		public static long FileTimeFromTimeSpan(TimeSpan timeSpan)
		{
			return (DateTime.FromFileTime(0) + timeSpan).ToFileTime();
		}
		
		public static void ValidateUnixTimestampMiliseconds(long unixTimestampMilliseconds)
		{
			try
			{
				// The accepted range is the one DateTimeOffset supports; out-of-range values
				// become an ArgumentException whose message carries the original one, with no
				// inner exception.
				DateTimeOffset.FromUnixTimeMilliseconds(unixTimestampMilliseconds);
			}
			catch (ArgumentOutOfRangeException ex)
			{
				throw new ArgumentException($"The value {unixTimestampMilliseconds} is not a supported Unix timestamp milliseconds. " + ex.Message);
			}
		}

		public static long LocalDateTimeToUnixTimeMs(this DateTime dt)
		{
			// ToUniversalTime treats Unspecified kind as local time; Utc values pass through
			// unchanged.
			var dto = new DateTimeOffset(dt.ToUniversalTime());
			return dto.ToUnixTimeMilliseconds();
		}

		public static DateTime UnixTimeMsToDateTime(long unixTimeMilliseconds)
		{
			ValidateUnixTimestampMiliseconds(unixTimeMilliseconds);
			var dt = DateTimeOffset.FromUnixTimeMilliseconds(unixTimeMilliseconds);
			// The zero-offset DateTimeOffset yields the UTC wall-clock value with Kind
			// Unspecified.
			return dt.DateTime;
		}

		public static DateTime UnixTimeMsToLocalDateTime(this long unixTimeMilliseconds)
		{
			ValidateUnixTimestampMiliseconds(unixTimeMilliseconds);
			var dt = DateTimeOffset.FromUnixTimeMilliseconds(unixTimeMilliseconds);
			return dt.DateTime.ToLocalTime();
		}

		public static TimeSpan MillisecondsToTimeSpan(long milliseconds)
		{
			try
			{
				ValidateUnixTimestampMiliseconds(milliseconds);
				// Epoch plus milliseconds minus epoch is the span itself, e.g. 90000 ms gives
				// 00:01:30; any failure returns TimeSpan.Zero.
				return DateTimeUtils.UnixTimeMsToDateTime(milliseconds) - DateTimeUtils.UnixEpoch;
			}
			catch
			{
				//Error
			}
			return TimeSpan.Zero;
		}

		public static long TimeSpanToUnixTimeMs(TimeSpan timeSpan)
		{
			try
			{
				return DateTimeUtils.LocalDateTimeToUnixTimeMs(DateTimeUtils.UnixTimeMsToLocalDateTime(0) + timeSpan);
			}
			catch
			{
				//Error
			}
			return 0;
		}

		public static DateTime RoundToMinute(DateTime dateTime)
		{
			// Truncates rather than rounds: 10:42:59 becomes 10:42.
			return dateTime.Date.AddHours(dateTime.Hour).AddMinutes(dateTime.Minute);
		}

		public static int DaysInMonthOfYear(int month, int year, int minYear = 1900, int maxYear = 2100)
		{
			if (month < 1 || month > 12 || year < minYear || year > maxYear)
				throw new ArgumentException(($"Month or year value is not valid. Years from {minYear} to {maxYear} are supported."));

			// Gregorian leap rule: 2000 gives 29, 1900 gives 28, 1996 gives 29.
			if (month == 2)
			{
				if (year % 400 == 0)
					return 29;
				if (year % 100 == 0)
					return 28;
				if (year % 4 == 0)
					return 29;
				return 28;
			}
			switch (month)
			{
				case 4:
				case 6:
				case 9:
				case 11:
					return 30;
				default:
					return 31;
			}
		}

		public enum MonthOfYear : int
		{
			January = 1,
			February = 2,
			March = 3,
			April = 4,
			May = 5,
			June = 6,
			July = 7,
			August = 8,
			September = 9,
			October = 10,
			November = 11,
			December = 12
		}
    }
}
