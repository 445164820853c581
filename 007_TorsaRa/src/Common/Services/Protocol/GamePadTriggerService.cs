/*
 * Sends trigger-related requests: saving a trigger configuration or a module configuration from
 * ready-made strings, applying a temporary trigger vibration, and starting a calibration. The
 * string-based methods pass the caller's text through unchanged, while the others wrap their data
 * in a report that carries UniqueData.ReportId.
 */
using LibCommon.Model;
using LibCommon.Model.ProtocolModel;
using Newtonsoft.Json;

namespace TorsaRa.Common.Services.Protocol
{
    public class GamePadTriggerService : BaseProtocolService
    {
        /// <summary>
        /// 保存 扳机配置
        /// </summary>
        /// <param name="actionType"></param>
        /// <param name="objStr"></param>
        public static void ApplyConfig(FDGComPtoActionParams actionType, string objStr)
        {
            // objStr must already be serialized; this method adds only the action and its
            // parameter.
            PostMessage(LibCommon.Model.FDGComPtoAction.SET_TRIGGER_CONFIG, actionType, objStr);
        }

        /// <summary>
        /// 应用临时震动
        /// </summary>
        /// <param name="triggerVibModel"></param>
        public static void ApplyTmpVibTrigger(TriggerVibModel triggerVibModel)
        {
            TriggerVibReport report = new TriggerVibReport();
            report.ReportId = DataManager.UniqueData.ReportId;
            report.triggerVibModel = triggerVibModel;
            string msg = JsonConvert.SerializeObject(report);
            PostMessage(LibCommon.Model.FDGComPtoAction.SET_TRIGGER_VIBRATION, msg);
        }

        /// <summary>
        /// 应用模块配置
        /// </summary>
        /// <param name="paramStr"></param>
        public static void ApplyModConfig(string paramStr)
        {
            // No ReportId is added here, so any device targeting has to be inside paramStr.
            PostMessage(LibCommon.Model.FDGComPtoAction.SET_MOD_CONFIG, paramStr);
        }

        /// <summary>
        /// 扳机标定
        /// </summary>
        /// <param name="status"></param>
        public static void Calibration(byte status)
        {
            JoystickTriggerReport report = new JoystickTriggerReport();
            // The status byte is sent as given, without a range check.
            report.status = status;
            report.ReportId = DataManager.UniqueData.ReportId;
            string msg = JsonConvert.SerializeObject(report);
            PostMessage(LibCommon.Model.FDGComPtoAction.JOYSTICK_TRIGGER_CAL, msg);
        }
    }
}
