using System.Collections.Generic;
using LibCommon.Model.GamepadConfigBean;

namespace LibCommon.Utils
{
    /// <summary>
    /// Config version 1. No version-1 layout is written down anywhere, so the conversions are
    /// GamepadConfigUtilsV3's (whose reader fills only defaults for a version other than 3). The
    /// extension block is the trigger vibration, lunpan and auto-trigger range (bytes 154-224) of
    /// that layout.
    /// </summary>
    public class GamepadConfigUtilsV1 : GamepadConfigUtilsV3
    {
        public const int ExtConfigStart = 154;
        public const int ExtConfigLength = 71;

        public static List<byte> GetExtFullConfigListByConfig(AllConfigBean config)
        {
            List<byte> configBytes = ConvertByteByGPConfig(config);
            if (configBytes == null || configBytes.Count < ExtConfigStart + ExtConfigLength)
            {
                return new List<byte>();
            }
            return configBytes.GetRange(ExtConfigStart, ExtConfigLength);
        }
    }
}
