using LibCommon.Command;
using System.Collections.Generic;
using System.Linq;

namespace LibCommon.Utils
{
    /// <summary>
    /// DInput twins of the XInputDataUtils packet builders: the same packets, each sent in a
    /// DongleCommand output report. A config read reply carries its packet id in byte 3 and ten
    /// config bytes from byte 4.
    /// </summary>
    public static class DInputDataUtils
    {
        public const int RealByteStart = 4;
        public const int RealByteLength = 10;

        private static List<List<byte>> ToDInput(List<List<byte>> packets)
        {
            return packets.Select(p => DongleCommand.Frame(p.ToArray()).ToList()).ToList();
        }

        /// <summary>
        /// isTemp builds the temporary (unsaved) form, which has no start packet.
        /// </summary>
        public static List<List<byte>> FormatterWriteFullData(byte[] configData, byte configId, bool isTemp = false)
        {
            return ToDInput(isTemp ? XInputDataUtils.FormatterTempWriteFullData(configData.ToList())
                : XInputDataUtils.FormatterWriteFullData(configData.ToList(), configId));
        }

        public static List<List<byte>> FormatterWriteFullLEDData(byte[] configData, byte configId, bool isTemp = false)
        {
            return ToDInput(isTemp ? XInputDataUtils.FormatterFlashLEDTempWriteFullData(configData.ToList())
                : XInputDataUtils.LedFormatterWriteFullData(configData.ToList(), configId));
        }

        /// <summary>
        /// The app's packets come framed already (it builds them with FormatterWriteFullData), so
        /// only the start packet put before them is framed here.
        /// </summary>
        public static List<List<byte>> FormatterTempConfigFullData(List<List<byte>> configDataList, byte configId, byte startPkgIndex)
        {
            return ToDInputStart(XInputDataUtils.FormatterWriteFlashFullData(configDataList, configId, startPkgIndex));
        }

        public static List<List<byte>> FormatterTempLEDConfigFullData(List<List<byte>> configDataList, byte configId, byte startPkgIndex)
        {
            return ToDInputStart(XInputDataUtils.FormatterWriteFlashLEDFullData(configDataList, configId, startPkgIndex));
        }

        private static List<List<byte>> ToDInputStart(List<List<byte>> packets)
        {
            packets[0] = DongleCommand.Frame(packets[0].ToArray()).ToList();
            return packets;
        }

        /// <summary>
        /// The extension block (trigger vibration and auto trigger) goes out as partial packets of
        /// type 4, as the XInput path sends it.
        /// </summary>
        public static List<List<byte>> GetExtConfigListByConfig(List<byte> extConfigList)
        {
            return ToDInput(XInputDataUtils.FormatterWriteTestPartlyAppointData(extConfigList, 0x04, true));
        }

        public static List<byte> GetRealByteFromCallback(byte[] readBuffer)
        {
            return readBuffer.Skip(RealByteStart).Take(RealByteLength).ToList();
        }
    }
}
