/*
 * Posts individual gamepad settings such as sleep time, joystick report rate, resolution, centre
 * sensitivity, return-to-centre type, jitter and rebound toggles, and auto correction, plus UUID,
 * upgrade and full-scan requests. Each method creates a new report, sets only the field for its
 * setting plus UniqueData.ReportId, serializes it with Newtonsoft.Json and sends it under its own
 * FDGComPtoAction. Settings that live in FuncSetConfig get a fresh FuncSetConfig each time, so the
 * other fields in it keep their defaults in the payload.
 */
using TorsaRa.Common.DataManager;
using LibCommon.Model;
using LibCommon.Model.Game;
using LibCommon.Model.ProtocolModel;
using LibCommon.Utils;
using Newtonsoft.Json;

namespace TorsaRa.Common.Services.Protocol
{
    public class GamePadSetService : BaseProtocolService
    {
        /// <summary>
        /// 应用沉浸空间 -- 休眠时间
        /// </summary>
        public static void GetSleepTime()
        {
            // Acts as a read request: only the ReportId is set, so sleepTime keeps its default in
            // the payload.
            GamepadSetReport report = new GamepadSetReport();
            report.ReportId = UniqueData.ReportId;
            string msg = JsonConvert.SerializeObject(report);
            PostMessage(LibCommon.Model.FDGComPtoAction.GET_SPACE_SLEEP_TIME, msg);
        }


        /// <summary>
        /// 设置sleepTime
        /// </summary>
        /// <param name="sleepTime"></param>
        public static void SetApplyTime(string sleepTime)
        {
            GamepadSetReport report = new GamepadSetReport();
            // The sleep time is passed as text and sent unchanged, with no format or range check
            // here.
            report.sleepTime = sleepTime;
            report.ReportId = UniqueData.ReportId;
            string msg = JsonConvert.SerializeObject(report);
            PostMessage(LibCommon.Model.FDGComPtoAction.SET_SPACE_SLEEP_TIME, msg);
        }

        /// <summary>
        /// 游戏设置-- 回报率 1：125，2：250，3：500，4：1000
        /// </summary>
        /// <param name="returnRateType"></param>
        public static void SetJsReturnRate(byte returnRateType)
        {
            GamepadSetReport report = new GamepadSetReport();
            report.funcSetConfig = new FuncSetConfig();
            // The byte is sent as given; nothing limits it to the four listed codes.
            report.funcSetConfig.returnRate = returnRateType;
            report.ReportId = UniqueData.ReportId;
            string msg = JsonConvert.SerializeObject(report);
            PostMessage(LibCommon.Model.FDGComPtoAction.SET_SPACE_RETURN_RATE, msg);
        }

        /// <summary>
        /// 设置遥感分辨率
        /// </summary>
        /// <param name="resolution"></param>
        public static void SetJSResolution(byte resolution)
        {
            GamepadSetReport report = new GamepadSetReport();
            report.funcSetConfig = new FuncSetConfig();
            // Only JSResolution is set, so the other FuncSetConfig fields go out at their
            // defaults.
            report.funcSetConfig.JSResolution = resolution;
            report.ReportId = UniqueData.ReportId;
            string msg = JsonConvert.SerializeObject(report);
            PostMessage(LibCommon.Model.FDGComPtoAction.SET_SPACE_RESOLUTION, msg);
        }

        /// <summary>
        /// 设置居中灵敏度
        /// </summary>
        /// <param name="sensitivity"></param>
        public static void SetJsSensitivity(byte sensitivity)
        {
            GamepadSetReport report = new GamepadSetReport();
            report.funcSetConfig = new FuncSetConfig();
            // The sensitivity byte is sent without any range check.
            report.funcSetConfig.JSLineCenterSensitive = sensitivity;
            report.ReportId = UniqueData.ReportId;
            string msg = JsonConvert.SerializeObject(report);
            PostMessage(LibCommon.Model.FDGComPtoAction.SET_SPACE_SENSITIVITY, msg);
        }

        /// <summary>
        /// 设置回中方式
        /// </summary>
        /// <param name="roundType"></param>
        public static void SetJsRoundType(byte roundType)
        {
            GamepadSetReport report = new();
            report.funcSetConfig = new FuncSetConfig();
            report.funcSetConfig.RoundType = roundType;
            report.ReportId = UniqueData.ReportId;
            string msg = JsonConvert.SerializeObject(report);
            PostMessage(LibCommon.Model.FDGComPtoAction.SET_SPACE_ROUND_TYPE, msg);
        }

        /// <summary>
        /// 获取手柄UUID
        /// </summary>
        public static void GetUUID()
        {
            // GamepadUUIDReport carries only the ReportId; the action alone asks for the UUID.
            GamepadUUIDReport report = new GamepadUUIDReport();
            report.ReportId = UniqueData.ReportId;
            string msg = JsonConvert.SerializeObject(report);
            PostMessage(LibCommon.Model.FDGComPtoAction.GET_UUID, msg);
        }

        /// <summary>
        /// 是否支持切换？
        /// </summary>
        public static void SetSwitchConfig(bool isSwitchConfig)
        {
            GamepadSetReport report = new GamepadSetReport();
            // isSwitchMode sits directly on the report, not inside FuncSetConfig, so funcSetConfig
            // stays unset here.
            report.isSwitchMode = isSwitchConfig;
            report.ReportId = UniqueData.ReportId;
            string msg = JsonConvert.SerializeObject(report);
            PostMessage(LibCommon.Model.FDGComPtoAction.SWICTH_Config, msg);
        }

        /// <summary>
        /// 扳机消抖开关
        /// </summary>
        public static void SetTriggerEliminateJitter(bool status)
        {
            GamepadSetReport report = new GamepadSetReport();
            report.funcSetConfig = new FuncSetConfig();
            // The same action is used for both true and false; the flag carries the choice.
            report.funcSetConfig.isTriggerEliminateJitter = status;
            report.ReportId = UniqueData.ReportId;
            string msg = JsonConvert.SerializeObject(report);
            PostMessage(LibCommon.Model.FDGComPtoAction.TOGGLE_ELIMINATE_JITTER, msg);
        }

        /// <summary>
        /// 应用SetJSRebounceAlgorithm回弹算法
        /// </summary>
        public static void SetJSRebounceAlgorithm(bool status)
        {
            GamepadSetReport report = new GamepadSetReport();
            report.funcSetConfig = new FuncSetConfig();
            report.funcSetConfig.isJSRebounceAlgorithm = status;
            report.ReportId = UniqueData.ReportId;
            string msg = JsonConvert.SerializeObject(report);
            PostMessage(LibCommon.Model.FDGComPtoAction.TOGGLE_JS_REBOUCE, msg);
        }

        /// <summary>
        /// 自动矫正摇杆
        /// </summary>
        public static void SetJoyAutoCorrect(bool status)
        {
            GamepadSetReport report = new GamepadSetReport();
            report.funcSetConfig = new FuncSetConfig();
            report.funcSetConfig.isJoyAutoCorrect = status;
            report.ReportId = UniqueData.ReportId;
            string msg = JsonConvert.SerializeObject(report);
            PostMessage(LibCommon.Model.FDGComPtoAction.JOY_AUTO_ADJUST, msg);
        }

        /// <summary>
        /// 发送升级消息
        /// </summary>
        public static void SendUpgradeCmd(byte mcuType)
        {
            GamepadUpgradeReport report = new GamepadUpgradeReport();
            report.ReportId = UniqueData.ReportId;
            // The mcuType byte is passed through unchecked.
            report.mcuType = mcuType;
            string msg = JsonConvert.SerializeObject(report);
            PostMessage(LibCommon.Model.FDGComPtoAction.UPGRADE_GAMEPAD, msg);
        }

        /// <summary>
        /// 收到发送全部配置的请求回应
        /// </summary>
        public static void GetAllGamepadConfig()
        {
            // Sends a report carrying only the ReportId to ask for all configurations to be
            // scanned.
            GamepadSetReport report = new GamepadSetReport();
            report.ReportId = UniqueData.ReportId;
            string msg = JsonConvert.SerializeObject(report);
            PostMessage(LibCommon.Model.FDGComPtoAction.SCAN_ALL_GAMEPAD_CONFIG, msg);
        }
    }
}
