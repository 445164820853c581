using System.IO;

namespace TorsaRa.Common.Utils
{
    /// <summary>Checksum and file reading of the HID OTA firmware windows.</summary>
    public static class FirmwareUpgradeUtils
    {
        /// <summary>CRC-16/CCITT (polynomial 0x1021, start 0xFFFF) over the first len bytes.</summary>
        public static ushort crc16(byte[] data, ushort len)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < len; i++)
            {
                crc ^= (ushort)(data[i] << 8);
                for (int b = 0; b < 8; b++)
                {
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
                }
            }
            return crc;
        }

        /// <summary>Reads the file into buffer (at most its length); length gets the bytes read.</summary>
        public static void ReadBinFile(string path, ref byte[] buffer, ref uint length)
        {
            using var stream = File.OpenRead(path);
            int read, total = 0;
            while (total < buffer.Length && (read = stream.Read(buffer, total, buffer.Length - total)) > 0)
            {
                total += read;
            }
            length = (uint)total;
        }
    }
}
