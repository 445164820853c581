using System;
using System.Collections.Generic;
using System.Linq;

namespace LibCommon.Utils
{
    public static class DataUtils
    {
        /// <summary>Byte positions in the 15-byte operate data (XInputDataUtils.FormatDataFrom*32).</summary>
        public enum DataProtocolField
        {
            KeyData0 = 4,
            KeyData1 = 5,
            KeyLtRt = 9
        }

        /// <summary>Bit index (0 = lowest) of a byte.</summary>
        public static bool GetBit(byte data, int index)
        {
            return ((data >> index) & 1) == 1;
        }

        /// <summary>Milliseconds since 1970-01-01 UTC.</summary>
        public static long GetCurrentTime()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        /// <summary>Bytes as hex separated by spaces, e.g. "A5 01".</summary>
        public static string ByteToHexString(byte[] data)
        {
            return data == null ? "" : BitConverter.ToString(data).Replace("-", " ");
        }

        /// <summary>Bytes as hex, each followed by ':' (e.g. "0A:1B:"), as the MAC text is built.</summary>
        public static string ByteToHexStringNew(byte[] data)
        {
            return data.byteToHexString();
        }

        /// <summary>Bytes as one run of hex digits, e.g. "A501" (the UUID text).</summary>
        public static string BytesToHexString(byte[] data)
        {
            return data == null ? "" : BitConverter.ToString(data).Replace("-", "");
        }

        public static string ListsToHexString(List<byte> data)
        {
            return ByteToHexString(data?.ToArray());
        }

        /// <summary>A 16-bit version as four 4-bit fields, high first: 0x0105 gives "0.1.0.5".</summary>
        public static string FormateVersion(int version)
        {
            return $"{(version >> 12) & 0xF}.{(version >> 8) & 0xF}.{(version >> 4) & 0xF}.{version & 0xF}";
        }

        /// <summary>The raw XInput report as 15-byte operate data.</summary>
        public static byte[] XInputFormatOperateEventData(byte[] readBuffer)
        {
            return XInputDataUtils.FormatDataFromXInput32(readBuffer);
        }

        /// <summary>The mapped XInput report (0x00 0x14 ...) as operate data with the stick high bytes.</summary>
        public static byte[] XInputFormatMapingData(byte[] readBuffer)
        {
            return XInputDataUtils.FormatDataFromXInput32Motion(readBuffer);
        }

        /// <summary>The raw DInput report as 15-byte operate data.</summary>
        public static byte[] DInputFormatOperateEventData(byte[] readBuffer)
        {
            return XInputDataUtils.FormatDataFromDInput32(readBuffer);
        }

        /// <summary>
        /// Packet index to packet for every packet of current that differs from last, or that last
        /// does not have. A null current gives none.
        /// </summary>
        public static Dictionary<int, List<byte>> FindConfigByteListDifferences(List<List<byte>> current,
            List<List<byte>> last)
        {
            var diffs = new Dictionary<int, List<byte>>();
            if (current == null) return diffs;
            for (var i = 0; i < current.Count; i++)
            {
                if (last == null || i >= last.Count || !current[i].SequenceEqual(last[i]))
                {
                    diffs[i] = current[i];
                }
            }
            return diffs;
        }

        /// <summary>
        /// Splits packets keyed by index into runs of consecutive indices, keyed by each run's first
        /// index, in ascending order: {3,4,7} gives {3: [p3, p4], 7: [p7]}.
        /// </summary>
        public static Dictionary<int, List<List<byte>>> GroupContinuousIndices(Dictionary<int, List<byte>> packets)
        {
            var groups = new Dictionary<int, List<List<byte>>>();
            if (packets == null) return groups;
            var start = -1;
            var previous = -2;
            foreach (var index in packets.Keys.OrderBy(k => k))
            {
                if (index != previous + 1)
                {
                    start = index;
                    groups[start] = new List<List<byte>>();
                }
                groups[start].Add(packets[index]);
                previous = index;
            }
            return groups;
        }
    }
}
