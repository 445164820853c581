/*
 * Sends a caller-built GamepadTmpConfigReport to the gamepad under one of three actions: temporary
 * config, LED setting or keyboard-mouse pattern. Each method stamps the report with the current
 * UniqueData.ReportId before serializing it, so a reused report object targets the device selected
 * at the time of the call.
 */
using LibCommon.Model.ProtocolModel;
using Newtonsoft.Json;

namespace TorsaRa.Common.Services.Protocol
{
    public class FlashGamepadConfigService : BaseProtocolService
    {
        /// <summary>
        /// 将临时设置直接应用到手柄上，临时设置信息保存到flash
        /// </summary>
        /// <param name="tmpConfig"></param>
        public static void ApplyConfig(GamepadTmpConfigReport tmpConfig)
        {
            // Overwrites the ReportId on the caller's own object; the report passed in is changed,
            // not copied.
            tmpConfig.ReportId = DataManager.UniqueData.ReportId;
            string msg = JsonConvert.SerializeObject(tmpConfig);
            PostMessage(LibCommon.Model.FDGComPtoAction.SET_GAMEPAD_TMP_CONFIG, msg);
        }

        /// <summary>
        /// 应用临时设置LED
        /// </summary>
        /// <param name="tmpConfig"></param>
        public static void ApplyLEDConfig(GamepadTmpConfigReport tmpConfig)
        {
            tmpConfig.ReportId = DataManager.UniqueData.ReportId;
            string msg = JsonConvert.SerializeObject(tmpConfig);
            PostMessage(LibCommon.Model.FDGComPtoAction.ADVANCED_LED_SETTING, msg);
        }

        /// <summary>
        /// 应用键鼠独立配置
        /// </summary>
        /// <param name="tmpConfig"></param>
        public static void ApplyKeyboardMouse(GamepadTmpConfigReport tmpConfig)
        {
            tmpConfig.ReportId = DataManager.UniqueData.ReportId;
            string msg = JsonConvert.SerializeObject(tmpConfig);
            PostMessage(LibCommon.Model.FDGComPtoAction.KBMO_PATTERN, msg);
        }
    }
}
