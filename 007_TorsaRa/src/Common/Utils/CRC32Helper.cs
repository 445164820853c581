/*
 * Computes a running CRC-32 with the reflected polynomial 0xEDB88320. The constructor builds a
 * 256-entry lookup table, Update folds bytes into the register one at a time, and GetCRC32 returns
 * the register's bitwise complement. Chunks passed to successive Update calls give the same result
 * as one call with their concatenation; the bytes of "123456789" yield 0xCBF43926.
 */
namespace TorsaRa.Common.Utils
{
    public class CRC32Helper
    {
        /// <summary>
        /// 默认多项式
        /// </summary>
        private const uint DefaultPolynomial = 0xedb88320u;

        private uint[] crc32Table;

        /// <summary>
        /// Starts as all ones and is never reset, so one instance covers one data stream.
        /// </summary>
        private uint crcValue = 0xFFFFFFFF;

        public CRC32Helper()
        {
            this.crc32Table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint n = i;
                for (uint j = 8; j > 0; j--)
                {
                    if ((n & 1) == 1)
                    {
                        n = (n >> 1) ^ DefaultPolynomial;
                    }
                    else
                    {
                        n >>= 1;
                    }
                }
                this.crc32Table[i] = n;
            }
        }

        public void Update(byte[] bytes)
        {
            foreach (byte b in bytes)
            {
                this.crcValue = this.crc32Table[(this.crcValue ^ b) & 0xFF] ^ (this.crcValue >> 8);
            }
        }

        public uint GetCRC32()
        {
            return ~this.crcValue;
        }
    }
}
