/*
 * Size constants in powers of 1024, and conversions between an int and a four-byte little-endian
 * array.
 */
using System;
using System.IO.Compression;
using System.Security.Cryptography;

namespace Jalsalio.UI.Utils
{
    public class ByteUtils
    {
        public const int SizeOfInt = 4;
        public const byte BitsInByte = 8;
        public const byte ByteMaxValue = 255;
        public static long BytesInKilobyte
        {
            get { return (long)1024; }
        }
        public static long BytesInMegabyte
        {
            get { return ByteUtils.BytesInKilobyte * ByteUtils.BytesInKilobyte; }
        }
        public static long BytesInGigabyte
        {
            get { return ByteUtils.BytesInMegabyte * ByteUtils.BytesInKilobyte; }
        }
        public static long BytesInTerabyte
        {
            // Megabyte squared, i.e. 1024^4 = 1,099,511,627,776 bytes.
            get { return ByteUtils.BytesInMegabyte * ByteUtils.BytesInMegabyte; }
        }

        public static byte[] ToBytes(int i)
        {
            // The least significant byte goes to index 0: 0x01020304 becomes {0x04, 0x03, 0x02,
            // 0x01}.
            byte[] result = { 0, 0, 0, (byte)(i >> 24) };
            result[2] = (byte)(i >> 16);
            result[1] = (byte)(i >> 8);
            result[0] = (byte)(i);
            return result;
        }

        public static int ToInt(byte[] bytes)
        {
            if (bytes.Length == 0)
                return 0;
            int result = bytes[0];
            // Reads at most four bytes and ignores the rest; shorter arrays leave the high bytes
            // zero, so {0x04, 0x03} yields 0x0304 = 772.
            for (int i = 1; i < Math.Min(SizeOfInt, bytes.Length); i++)
                result |= bytes[i] << i * BitsInByte;
            return result;
        }
    }
}
