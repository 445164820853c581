/*
 * Builds and posts requests that read, apply, save and switch gamepad configurations, along with
 * key-burst settings and motor tests. Most methods fill a report model with the current
 * UniqueData.ReportId and the relevant IDs or data, serialize it with Newtonsoft.Json and send it
 * under a specific FDGComPtoAction through BaseProtocolService. Some calls also set shared status
 * flags in UniqueData or ServiceStatus before sending, so anything that checks those flags after
 * the call sees the values set here.
 */
using TorsaRa.Common.DataManager;
using LibCommon.Model;
using LibCommon.Model.GamepadConfigBean;
using LibCommon.Model.ProtocolModel;
using LibCommon.Utils;
using Newtonsoft.Json;

namespace TorsaRa.Common.Services.Protocol
{
    public class GamePadConfigService : BaseProtocolService
    {
        /// <summary>
        /// 读取手柄配置
        /// </summary>
        public static void ReadGamePadConfig(int configId)
        {
           
            // Reads one stored configuration by ID. Only GamepadConfigId and ReportId are set; the
            // rest of the report keeps its defaults.
            GamepadConfigReport report = new GamepadConfigReport();
            report.GamepadConfigId = configId;
            report.ReportId = UniqueData.ReportId;
            string msg = JsonConvert.SerializeObject(report);
            PostMessage(FDGComPtoAction.READ_GAMEPAD_CONFIG, msg);
        }

        /// <summary>
        /// ConfigID 放外层
        /// </summary>
        /// <param name="configId"></param>
        public static void ReadGamePadConfigOnlyId(int configId)
        {
            // The flag is cleared before sending, so it reflects only this read.
            UniqueData.IsReadingGamepadConfigSuccess = false; //重新读取配置失败
            GamepadConfigReport report = new GamepadConfigReport();
            report.GamepadConfigId = configId;
            report.ReportId = UniqueData.ReportId;
            string msg = JsonConvert.SerializeObject(report);
            PostMessage(FDGComPtoAction.READ_GAMEPAD_CONFIG_ONLY_ID, msg);
        }
        /// <summary>
        /// 应用其他配置
        /// </summary>
        /// <param name="actionType"></param>
        /// <param name="isSwitchMode"></param>
        public static void ApplyConfig(FDGComPtoActionParams actionType, bool isSwitchMode = false)
        {
            // Runs before the flag is set and the message is sent, so whatever it prepares is in
            // place before the request goes out.
            ConfigService.StartConfigUpdate();
            ServiceStatus.IsSwitchApplyConfig = isSwitchMode;
            // Unlike the other ApplyConfig overload, this sends the whole shared
            // UniqueData.GPConfig as it stands rather than a newly built report.
            string msg = JsonConvert.SerializeObject(UniqueData.GPConfig);
            PostMessage(FDGComPtoAction.APPLY_GAMEPAD_CONFIG, actionType, msg);
        }

        /// <summary>
        /// 恢复到出厂设置
        /// </summary>
        public static void ApplyDefault()
        {
            // The factory-reset request carries an empty payload and no report ID; the action
            // alone identifies it.
            PostMessage(FDGComPtoAction.RESUME_ORIGINAL_CONFIG, string.Empty);
        }

        /// <summary>
        /// 按键宏
        /// </summary>
        /// <param name="actionType"></param>
        /// <param name="gpConfig"></param>
        public static void ApplyKbMoSpecifyCFG(FDGComPtoActionParams actionType, GamepadConfigReport gpConfig)
        {
            // The caller's report is sent as given, and its ReportId is not refreshed here.
            string msg = JsonConvert.SerializeObject(gpConfig);
            PostMessage(FDGComPtoAction.APPLY_KBMO_SPECIFY_CONFIG, actionType, msg);
        }

        /// <summary>
        /// 自定义配置
        /// </summary>
        /// <param name="actionType"></param>
        /// <param name="configBean"></param>
        public static void ApplyConfig(FDGComPtoActionParams actionType, AllConfigBean configBean, int ConfigId = 0)
        {
            // Reset first, so the status reflects only this apply attempt.
            ServiceStatus.IsApplyConfigSuccess = false;
            GamepadConfigReport report = new GamepadConfigReport();
            report.ReportId = UniqueData.ReportId;
            // Serializing and then deserializing produces a separate AllConfigBean, so later edits
            // to configBean do not change the report. A null configBean becomes a null ConfigBean.
            report.ConfigBean = JsonConvert.DeserializeObject<AllConfigBean>(Newtonsoft.Json.JsonConvert.SerializeObject(configBean));
            // ConfigId is 0 when the caller does not pass one.
            report.GamepadConfigId = ConfigId;
            string msg = JsonConvert.SerializeObject(report);
            PostMessage(FDGComPtoAction.APPLY_GAMEPAD_CONFIG, actionType, msg);
        }
        /// <summary>
        /// 读取连发器
        /// </summary>
        /// <param name="keyBurstInfo"></param>
        public static void ReadKeyBurst(KeyBurstModel keyBurstInfo)
        {
            // Reading and setting key burst use the same report shape; only the action differs.
            KeyBurstReport report = new KeyBurstReport();
            report.ReportId = UniqueData.ReportId;
            report.KeyBrustInfo = keyBurstInfo;
            string msg = JsonConvert.SerializeObject(report);
            PostMessage(FDGComPtoAction.READ_KEYBURST_CONFIG, msg);
        }
        /// <summary>
        /// 设置连发器
        /// </summary>
        /// <param name="keyBurstInfo"></param>
        public static void SetKeyBurst(KeyBurstModel keyBurstInfo)
        {
            KeyBurstReport report = new KeyBurstReport();
            report.ReportId = UniqueData.ReportId;
            report.KeyBrustInfo = keyBurstInfo;
            string msg = JsonConvert.SerializeObject(report);
            PostMessage(FDGComPtoAction.SET_KEYBURST_CONFIG, msg);
        }
        /// <summary>
        /// 马达测试
        /// </summary>
        /// <param name="leftLevel"></param>
        /// <param name="rightLevel"></param>
        public static void TestMotor(byte leftLevel = (byte)255, byte rightLevel = (byte)255)
        {
            // Both levels default to 255, the largest byte value, so calling TestMotor() with no
            // arguments requests the top level on both sides.
            GamepadMotorReport report = new GamepadMotorReport();
            report.ReportId = UniqueData.ReportId;
            report.LeftMotorLevel = leftLevel;
            report.RightMotorLevel = rightLevel;
            string msg = JsonConvert.SerializeObject(report);
            PostMessage(FDGComPtoAction.TEST_MOTOR, msg);
        }

        /// <summary>
        /// 保存Flash配置
        /// </summary>
        public static void SendSaveFlashConfig(int RandomCfgID)
        {
            GamepadConfigSaveReport gpSaveReport = new GamepadConfigSaveReport();
            gpSaveReport.ReportId = UniqueData.ReportId;
            gpSaveReport.randomId = RandomCfgID;
            string msg = JsonConvert.SerializeObject(gpSaveReport);
            // The exact payload is logged before sending, and this log line is written even when
            // the TCP client is absent.
            FLog.d("SendSaveFlashConfig:" + msg);
            PostMessage(FDGComPtoAction.SAVE_FLASH_CONFIG, msg);
        }

        /// <summary>
        /// 读取RandomCfgID
        /// </summary>
        /// <param name="CFGID"></param>
        public static void ReadRandomId(int CFGID)
        {
            // Reuses GamepadConfigReport with only the config ID set, to ask for that
            // configuration's random ID.
            GamepadConfigReport report = new GamepadConfigReport();
            report.GamepadConfigId = CFGID;
            report.ReportId = UniqueData.ReportId;
            string msg = JsonConvert.SerializeObject(report);
            PostMessage(FDGComPtoAction.READ_RANDOM_ID, msg);
        }

        /// <summary>
        /// 读取全部的RandomId
        /// </summary>
        public static void ReadAllRandomId()
        {
            // No configuration ID is set, so the request covers all configurations rather than
            // one.
            GamepadAllConfigRandomReport report = new GamepadAllConfigRandomReport();
            report.ReportId = UniqueData.ReportId;
            string msg = JsonConvert.SerializeObject(report);
            PostMessage(FDGComPtoAction.READ_ALL_RANDOM_ID, msg);
        }

        /// <summary>
        /// 切换当前配置
        /// </summary>
        /// <param name="CFGID"></param>
        public static void SwitchConfig(int CFGID)
        {
            // ConfigId selects the configuration to switch to; GamepadMapConfigStatus is left at
            // its default.
            SwitchConfigReport report = new SwitchConfigReport();
            report.ConfigId = CFGID;
            report.ReportId = UniqueData.ReportId;
            string msg = JsonConvert.SerializeObject(report);
            PostMessage(FDGComPtoAction.CHANGE_GAMEPAD_CONFIG, msg);
        }

        /// <summary>
        /// 开关手柄映射
        /// </summary>
        /// <param name="status"></param>
        public static void SwitchGamepadMapConfig(int status)
        {
            SwitchConfigReport report = new SwitchConfigReport();
            report.ReportId = UniqueData.ReportId;
            // The int is narrowed to a byte with no check, so values above 255 wrap; for example,
            // 256 becomes 0.
            report.GamepadMapConfigStatus = (byte)status;
            string msg = JsonConvert.SerializeObject(report);
            PostMessage(FDGComPtoAction.SWICTH_GAMEPAD_MAP_CONFIG, msg);
        }
    }
}
