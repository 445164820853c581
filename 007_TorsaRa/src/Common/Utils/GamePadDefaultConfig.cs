using System.Collections.Generic;
using TorsaRa.Assets.Localization.Language;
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
        /// Default config for pad slot cfgId: its LED presets come from row cfgId of the default
        /// tables; its triggers are LibCommon's default, whose auto-trigger block the config bytes
        /// always hold. Null when no pad firmware is known. The mode ("xinput" or "switch") does
        /// not change the default.
        /// </summary>
        public static GameConfig GetDefaultConfigV1(string firmwareName, string mode, int cfgId)
        {
            if (firmwareName == null)
            {
                return null;
            }
            int deviceId = UniqueData.SelFDGDeviceInfo?.DeviceId ?? 0;
            AllConfigBean config = GamepadConfigUtilsV3.GetDefaultConfig(deviceId);
            config.Basic = new BasicBean(deviceId, cfgId) { NewLedConfig = new NewLedConfigBean() };
            return new GameConfig { GPCfgId = cfgId, Config = config };
        }

        /// <summary>
        /// Content of a new per-game config file: one default config, tied to no pad slot, which the
        /// configs read from the pad later replace.
        /// </summary>
        public static List<GameConfig> GetDefalutGameConfig(int deviceId)
        {
            return new List<GameConfig> { new GameConfig { Name = StrResources.Home_Config, Config = GamepadConfigUtilsV3.GetDefaultConfig(deviceId) } };
        }
    }
}
