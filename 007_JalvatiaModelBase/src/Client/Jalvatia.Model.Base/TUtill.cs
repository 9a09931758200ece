/*
 * Reads and writes unsigned big-endian integers one to four bytes wide in byte arrays. The Get
 * methods read at an index passed by ref and move it past the bytes consumed, so successive calls
 * walk through a buffer field by field. The Set methods clamp the value to the width's maximum,
 * write the most significant byte first, and return the index just after the written bytes so
 * writes can be chained.
 */
namespace Jalvatia.Model.Base
{
    public class TUtill
    {
        public static long Get3(byte[] vs, ref int index)
        {
            // The most significant byte comes first: the bytes 01 02 03 give 0x010203, which is
            // 66051.
            long returnL = 0L + vs[index + 2] + (vs[index + 1] << 8) + (vs[index] << 16);

            // Moving the shared index past the bytes lets the next Get call continue where this
            // one stopped.
            index = index + 3;
            return returnL;
        }

        public static long Get2(byte[] vs, ref int index)
        {
            long returnL = 0L + vs[index + 1] + (vs[index] << 8);

            index = index + 2;
            return returnL;
        }

        public static long Get1(byte[] vs, ref int index)
        {
            ulong returnL = 0UL + vs[index];

            index = index + 1;
            return (long)returnL;
        }

        public static int SetSetByteHexa_4Length(long v, ref byte[] returnValue, int startIndex)
        {
            // Values above 32 bits saturate to 0xFFFFFFFF instead of wrapping. Negative values are
            // not clamped, and the low four bytes of their two's-complement form are written.
            if (v > 4294967295L)
            {
                v = 4294967295L;
            }

            returnValue[startIndex + 3] = (byte)(v & 0xFF);
            returnValue[startIndex + 2] = (byte)((v & 0xFF00) >> 8);
            returnValue[startIndex + 1] = (byte)((v & 0xFF0000) >> 16);
            returnValue[startIndex] = (byte)((v & 0xFF000000) >> 24);

            return (startIndex + 4);
        }

        public static int SetSetByteHexa_3Length(long v, ref byte[] returnValue, int startIndex)
        {
            // For example, 16777216 is clamped to 16777215 and written as FF FF FF.
            if (v > 16777215L)
            {
                v = 16777215L;
            }

            returnValue[startIndex + 2] = (byte)(v & 0xFF);
            returnValue[startIndex + 1] = (byte)((v & 0xFF00) >> 8);
            returnValue[startIndex] = (byte)((v & 0xFF0000) >> 16);

            return (startIndex + 3);
        }


        public static int SetSetByteHexa_2Length(long v, ref byte[] returnValue, int startIndex)
        {
            if (v > 65535L)
            {
                v = 65535L;
            }

            returnValue[startIndex + 1] = (byte)(v & 0xFF);
            returnValue[startIndex] = (byte)((v & 0xFF00) >> 8);

            return (startIndex + 2);
        }

        public static int SetSetByteHexa_1Length(long v, ref byte[] returnValue, int startIndex)
        {
            if (v > 255)
            {
                v = 255;
            }

            returnValue[startIndex] = (byte)(v & 0xFF);

            return (startIndex + 1);
        }
    }
}
