/*
 * Tests conversions between Unix milliseconds and local DateTime, little-endian int framing, and
 * the string helpers for next names, ordinals, capitalisation and appending to a list.
 */
using System;
using System.Collections.Generic;
using Jalsalio.UI.Utils;
using Xunit;

namespace Jalsalio.UI.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void UnixMillisecondsRoundTripThroughLocalTime()
        {
            long ms = 1700000000123;
            DateTime local = ms.UnixTimeMsToLocalDateTime();
            Assert.Equal(DateTimeKind.Local, local.Kind);
            // Converting back to UTC gives the epoch plus the same milliseconds, so only the kind
            // changes and the instant is kept.
            Assert.Equal(DateTimeUtils.UnixEpoch.AddMilliseconds(ms), local.ToUniversalTime());
            Assert.Equal(ms, local.LocalDateTimeToUnixTimeMs());
            Assert.Equal(60000, DateTimeUtils.TimeSpanToUnixTimeMs(TimeSpan.FromMinutes(1)));
            // A value far beyond DateTime's range throws ArgumentException rather than giving a
            // clamped date.
            Assert.Throws<ArgumentException>(() => long.MaxValue.UnixTimeMsToLocalDateTime());
        }

        [Fact]
        public void FramingIntegersAreLittleEndianAndRoundTrip()
        {
            // The low byte of 0x01020304 comes first.
            Assert.Equal(new byte[] { 4, 3, 2, 1 }, ByteUtils.ToBytes(0x01020304));
            foreach (int i in new[] { 0, 100, -1, int.MinValue, int.MaxValue })
                Assert.Equal(i, ByteUtils.ToInt(ByteUtils.ToBytes(i)));
            // Two bytes are read low byte first as well: 4 + 3×256 = 0x0304.
            Assert.Equal(0x0304, ByteUtils.ToInt(new byte[] { 4, 3 }));
        }

        [Fact]
        public void NamesAndOrdinalsAsTheProgramsShowThem()
        {
            Assert.Equal("Job (1)", "Job".GetNextName());
            // A numeric suffix is counted up, 9 to 10, rather than given a second suffix.
            Assert.Equal("Job (10)", "Job (9)".GetNextName());
            // "(x)" is not a number, so a new " (1)" is added after it.
            Assert.Equal("Job (x) (1)", "Job (x)".GetNextName());
            Assert.Equal("21st", 21.GetOrdinal("last", "st", "nd", "rd", "th", 32));
            // 12 takes "th" rather than "nd".
            Assert.Equal("12th", 12.GetOrdinal("last", "st", "nd", "rd", "th", 32));
            // The value equal to the limit 32 is shown as the given word "last".
            Assert.Equal("last", 32.GetOrdinal("last", "st", "nd", "rd", "th", 32));
            Assert.Equal("Today", "today".CapitalizeStart());
            // "ID" is left as it is, while "Application" gets a lower-case first letter.
            Assert.Equal("ID", "ID".UncapitalizeStart());
            Assert.Equal("application", "Application".UncapitalizeStart());
            var drives = new List<string> { "C:" };
            // "c:" is not added beside "C:", and "d:" is stored as "D:".
            drives.AppendStrings(new[] { "c:", "d:" });
            Assert.Equal(new[] { "C:", "D:" }, drives);
        }
    }
}
