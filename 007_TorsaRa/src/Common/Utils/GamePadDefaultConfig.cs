using System.Collections.Generic;
using LibCommon.Model.GamepadConfigBean;
using LibCommon.Utils;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Model.Game;

namespace TorsaRa.Common.Utils
{
    /// <summary>
    /// Default configs of the selected pad, built by LibCommon's config defaults.
    /// </summary>
    public class GamePadDefaultConfig
    {
        /// <summary>
        /// Default for pad slot cfgId: its LED and trigger presets come from the default tables'
        /// row cfgId. Null when no pad firmware is known. The mode ("xinput" or "switch") does not
        /// change the default.
        /// </summary>
        public static GameConfig GetDefaultConfigV1(string firmwareName, string mode, int cfgId)
        {
            if (firmwareName == null)
            {
                return null;
            }
            int deviceId = UniqueData.SelFDGDeviceInfo?.DeviceId ?? 0;
            AllConfigBean config = GamepadConfigUtilsV3.GetDefaultConfig(deviceId);
            config.Basic = new BasicBean(deviceId, cfgId);
            config.TriggerMapping = new TriggerMappingBean(deviceId, cfgId);
            return new GameConfig { GPCfgId = cfgId, Config = config };
        }

        /// <summary>
        /// Content of a new per-game config file: the default of slot 0.
        /// </summary>
        public static List<GameConfig> GetDefalutGameConfig(int deviceId)
        {
            return new List<GameConfig> { new GameConfig { GPCfgId = 0, Config = GamepadConfigUtilsV3.GetDefaultConfig(deviceId) } };
        }
    }
}
