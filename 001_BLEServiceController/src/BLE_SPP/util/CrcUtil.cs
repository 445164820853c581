/*
 * Computes an 8-bit checksum as the plain byte sum of the first len bytes of a buffer, wrapping
 * modulo 256, and compares it with an expected byte; the overloads without len use the whole
 * array.
 */
using System;

namespace BLE_SPP.util
{
    class CrcUtil
    {
        /// <summary>
        /// 计算crc
        /// </summary>
        public static byte Crc8(byte[] array, int len)
        {
            byte cr8 = 0;
            for (UInt32 i = 0; i < len; i++)
            {
                // The byte cast wraps the sum: bytes 0xF0 and 0x20 add to 0x110, which keeps 0x10.
                cr8 = (byte)(cr8 + (byte)(((array[i]))));
            }
            return (cr8);
        }
        public static byte Crc8(byte[] array)
        {
            return Crc8(array, array.Length);
        }

        /// <summary>
        /// 判断crc是否正确
        /// </summary>
        public static bool CheckCrc8(byte crc8, byte[] array, int len)
        {
            byte aa = Crc8(array, len);
            return aa == crc8;
        }
        public static bool CheckCrc8(byte crc8, byte[] array)
        {
            byte aa = Crc8(array);
            return aa == crc8;
        }

    }
}
