/*
 * Declares the shared message and device models for gamepad communication: a property-change base
 * class, string action names plus an integer-to-name action table, a protocol envelope, and
 * holders for controller, firmware, chip, device, screen and standby data. Nearly all types are
 * passive field or property bags that other code fills from device replies and reads back, so the
 * field initializers are the values a reader sees before any reply arrives. The one computed value
 * is FDGDeviceInfo.DeviceId, which UpdateDeviceIdByDeviceInfo derives from substrings of
 * ProductName. Action names exist twice, once as constants and once as table entries, and each
 * copy is edited separately.
 */
using LibCommon.Model.Game;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace LibCommon.Model
{
    /// <summary>
    /// Base for bindable models: derived classes call OnPropertyChanged from their setters so
    /// listeners learn which property changed.
    /// </summary>
    [Serializable]
    public class BaseDto : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called without an argument, the compiler supplies the calling member's name, so a call
        /// from a property setter reports that property; pass a name explicitly to report a
        /// different property.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // The null-conditional call makes raising with no subscribers a no-op instead of a
            // NullReferenceException.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Action names used as message identifiers; the constant values, not the member names, are
    /// what gets compared, and ordinary string equality is case-sensitive, so UpdateGamepadInfo
    /// carries "UpdateGamePadInfo" with a capital P.
    /// </summary>
    public static class ComPtoAction
    {
        public const string UpdateGamepadInfo = "UpdateGamePadInfo"; // 获取手柄信息
        public const string GamepadConnect = "GamePadConnect"; //手柄连接
        public const string GamepadUnConnect = "GamePadUnConnect"; //手柄断开
        /// <summary>
        /// The value here is "GetConfigInfo", which differs from the member name and from the name
        /// stored for code 4 in Action.
        /// </summary>
        public const string GetGamepadConfigInfo = "GetConfigInfo"; //获取手柄配置信息
        public const string UpdateGamepadConfigInfo = "UpdateGamepadConfigInfo";//无线配置信息更新通知
        public const string ApplyGamepadConfigInfo = "ApplyGamepadConfigInfo"; //应用应用手柄配置
        public const string ApplyGamepadConfigCB = "ApplyGamepadConfigCB";// 应用结果回调;

        public const string ApplyScreenPic = "ApplyScreenPic";// 应用图片
        public const string ApplyScreenPicCB = "ApplyScreenPicCB";// 应用图片结果回调

        public const string GetScreenInfo = "GetScreenInfo"; //获取Screen信息(亮度、时间、旋转)
        public const string GetScreenInfoCB = "GetScreenInfoCB";//获取Screen信息结果回调
        public const string ApplyScreenInfo = "ApplyScreenInfo";// 应用Screen信息(亮度、时间、旋转)
        public const string ApplyScreenInfoCB = "ApplyScreenInfoCB";//应用Screen信息结果回调
        public const string UpdateGamepadId = "UpdateGamepadId";//更新GamepadId
        /// <summary>
        /// Maps numeric action codes to action names. Codes are not contiguous (29, 30, 35 and 36
        /// are absent, for example), so look up with TryGetValue rather than the indexer, which
        /// throws KeyNotFoundException for a missing code. Entry order in the initializer has no
        /// effect on lookups, but adding a key twice makes the static initializer throw and the
        /// whole type unusable. The strings are literals of their own, so changing a constant above
        /// does not change this table.
        /// </summary>
        public static Dictionary<int,string> Action = new Dictionary<int, string>()
        {
            {0,          "UpdateGamepadInfo"},
            {1,          "GamepadConnect"},
            {2,          "GamepadUnConnect"},
            {3,          "UpdateGamepadInfoNotify"},
            {4,          "GetGamepadConfigInfo"},
            {5,          "UpdateGamepadConfigInfo"},
            {6,          "ApplyGamepadConfigInfo"},
            {7,          "ApplyGamepadConfigCB"},
            {8,          "ApplyKbMoConfigInfo"},
            {9,          "ApplyKbMoConfigInfoCB"},
            {10,          "ApplyScreenPic"},
            {11,          "ApplyScreenPicCB"},
            {12,          "GetScreenInfo"},
            {13,          "GetScreenInfoCB"},
            {14,          "ApplyScreenInfo"},
            {15,          "ApplyScreenInfoCB"},
            {16,          "ApplyScreenSinglePicSuccessCB"},
            {17,          "ListenOperationData"},
            {18,          "ListenOperationDataCB"},
            {19,          "StopOperationData"},
            {20,          "ListenOperationMappingData"},
            {21,          "ListenOperationMappingDataCB"},
            {22,          "StopOperationMappingData"},
            {23,          "ApplyGamepadTriggerData"},
            {24,          "GetGamepadInfo"},
            {25,          "GetGamepadInfoCB"},
            {26,          "SwitchMode"},
            {27,          "SwitchXInputMode"},
            {28,          "SwitchDInputMode"},
            {40,          "ApplySleepTime"},
            {31,          "GetUUID" },
            {32,          "GetUUIDCB" },
            {33,          "GetSleepTime" },
            {34,          "GetSleepTimeCB" },
            {37,          "SetSwitchConfig" },
            {38,          "GetSwitchConfig" },
            {39,          "GetSwitchConfigCB" },
            {48,          "UpdateGamepadId"},
            {49,          "UpdateGamepadIdRead"},
            {50,          "MenuFuncCB"},
            {51,          "NRFLossCount"},
            {52,          "NRFLossCountCB"},
            {53,          "ServiceLog"},
            {54,          "StopCheck"},
            {57,          "UnInstallDriverService"},
            {58,          "SwitchKeyMouService"},
            {59,          "UpgradeCmd"},
            {61,          "GameModServiceNotify"},
            {62,          "ApplyModConfig"},
            {64,          "GetGamepadConfigId"},
            {65,          "GetGamepadConfigIdCB"},
            {66,          "GetKeyBurst"},
            {67,          "GetKeyBurstCB"},
            {68,          "SetKeyBurst"},
            {69,          "SetKeyBurstCB"},
            {70,          "ApplyTempConfig"},
            {71,          "ApplyTempConfigCB"},
            {72,          "ApplyTempLEDConfig"},
            {73,          "ApplyTempLEDConfigCB"},
            {74,          "SaveFlashConfig"},
            {75,          "SaveFlashConfigCB"},
            {76,          "TestMotor"},
            {77,          "ReadConfigRandom"},
            {78,          "ReadConfigRandomCB"},
            {79,          "ReadAllConfigRandom"},
            {80,          "ReadAllConfigRandomCB"},
            {81,          "SwichConfigID"},
            {82,          "SwichConfigIDCB"},
            {86,          "ChangeIPDeviceID"},
            {87,          "ApplyDefault"},
            {90,          "BLEDeviceConnect"},
            {91,          "BLEDeviceUnConnect"}
};
    }

    /// <summary>
    /// Envelope for one message: the action as a name string and as an FDGComPtoAction value, its
    /// parameters, and the payload as a string in ActionData.
    /// </summary>
    public class FDGComProtocolData
    {
        public string Action;
	    public FDGComPtoAction ActionNew;
        public FDGComPtoActionParams ActionParams;
	    public string ActionData;
    }


    /// <summary>
    /// Identity report for a controller and its host, tagged with its own Action name; connectType,
    /// runMode and rgbMode are strings even where they hold numeric codes, so compare them as text.
    /// </summary>
    public class FDGCoolerInfo
    {
        public string Action;
        public string Uid;//控制器的mac地址
        public string AppVersion;
        public string OsVersion;
        public string OsBit;
        public string Lang;
        public string deviceCode;
        public int deviceId;//2.4G:63,cable:64,unknow:7,2代手柄:25产品ID
        public string firmwareVersion;
        public string connectType;          //0板载，1扩展
        public string runMode;               //  0WS，1IP
        public string rgbMode;              //LED模式
    }

    /// <summary>
    /// Version strings of auxiliary chips; each public property reads and writes its private
    /// backing field directly with no validation, so null means never set.
    /// </summary>
    public class FDGDeviceExtChipInfo
    {
        private string extCpuVerion;
        private string lcdVersion;
        private string switchExtCpuVersion;
        private string weltarexCpuVersion;
        private string pyVersion;
        private string bs21Version;

        public string SwitchExtCpuVersion { get => switchExtCpuVersion; set => switchExtCpuVersion = value; }
        public string LcdVersion { get => lcdVersion; set => lcdVersion = value; }
        public string ExtCpuVerion { get => extCpuVerion; set => extCpuVerion = value; }
        public string PYVersion { get => pyVersion; set => pyVersion = value; }
        public string Bs21Version { get => bs21Version; set => bs21Version = value; }
    }
    /// <summary>
    /// Describes one device for firmware handling, combining identity (Id, names, MAC), chip
    /// details held as single bytes, the running firmware and its connection state; every member is
    /// a plain auto-property with only the type's own default (0, false or null).
    /// </summary>
    public class FDGDeviceFirmware
    {
        /// <summary>
        /// 设备的ID
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Cpu类型产品所属类别
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 产品名
        /// </summary>
        public string ShowName { get; set; }

        /// <summary>
        /// Cpu类型
        /// </summary>
        public string CpuType { get; set; }
        /// <summary>
        /// 设备MAC地址
        /// </summary>
        public string DeviceUID { get; set; }

        /// <summary>
        /// 设备CPU类型
        /// </summary>
        public byte MucType { get; set; }
        /// <summary>
        /// 设备芯片系列
        /// </summary>
        public byte ChipSeries { get; set; }
        /// <summary>
        /// 设备BOOT引脚
        /// </summary>
        public byte BootPinNum { get; set; }

        /// <summary>
        /// 当前固件版本名
        /// </summary>
        public string FirmName { get; set; }
        /// <summary>
        /// 当前固件版本
        /// </summary>
        public string FirmwareVersion { get; set; }
        /// <summary>
        /// 设备类型
        /// </summary>
        public string DeviceType { get; set; }


        /// <summary>
        /// 是否连接
        /// </summary>
        public bool IsConnect { get; set; }
        /// <summary>
        /// 连接状态
        /// </summary>
        public string ConnectStatusString { get; set; }

        /// <summary>
        /// 工作模式（IP/WS）
        /// </summary>
        public string Mode { get; set; }

        /// <summary>
        /// Unlike the other members this name starts with a lower-case letter, which is the key a
        /// serializer using member names will emit.
        /// </summary>
        public int dataLength { get; set; }
    }
    /// <summary>
    /// Runtime state of one connected gamepad; each public property simply wraps a private field,
    /// so the initializers below are the values seen before a device reply fills them.
    /// </summary>
    public class FDGDeviceInfo
    {
        private string firmwareVersion;
        private int firmwareVersionCode;
        private int configVersion = 0;
        /// <summary>
        /// -1 is the starting value for the battery level and both device IDs;
        /// UpdateDeviceIdByDeviceInfo also writes -1 when ProductName matches no known family.
        /// </summary>
        private int batteryPercent = -1;
        private int deviceId = -1;
        private int deviceIdInFlash = -1;
        /// <summary>
        /// Default package length used until a device sets another value.
        /// </summary>
        private int packageLength = 52;
        private string dongleVersion = "";              //wcpu固件版本
        private string deviceMac = "";                                  // /获取配置接口返回DeviceMac ,空值或为空，是在没有读取配置的时候
        private string deviceMacFixed = "";                             // 获取配置接口返回DeviceMac备份去掉高低位的mac
        private FDGConncetType connectType;
        private string connectMode = "unknow";                           //wifi,btc,unknow
        private string motionSensorType = "unknown";                     //cpu1cpu2返回陀螺仪类型
        private string hidName = "";                                    //设备名称
        private int selCfgId;
        /// <summary>
        /// The selected switch configuration ID starts at 4, while SelCfgId starts at 0.
        /// </summary>
        private int selSwitchCfgId = 4;
        private bool isConnect = false;
        private string cpuType;                                        //CpuType
        private string cpuName;                                        //CpuName
        private string gameHadleName;                                   //设备开机时的称
        private string productName;
        private string showGameHadleName;
        private string showEnGameHadleName;
        private string firmwareName;
        private string dongleFirmwareName;
        private string lcdFirmwareName;
        private string triggerFirmwareName;
        private string siFirmwareVersion;
        private string siFirmwareName;
        private int upgradeType;
        /// <summary>
        /// Default LED count until overwritten.
        /// </summary>
        private byte ledNum = 5;
        /// <summary>
        /// Theme colours are six hexadecimal digits with no leading '#', so code that parses or
        /// formats them must add any prefix itself.
        /// </summary>
        private string themeBgColor = "181818";
        private string themeFrColor = "3E95FF";
        private string themeFrHoverColor = "285AFA"; 
        private string resName;
        private bool isIP = false;

        /// <summary>
        /// Both lists stay null until assigned, so readers must check before iterating.
        /// </summary>
        private List<int> keyCateNum;
        private List<int> keys;

        public FDGDeviceExtChipInfo ExtChipInfo { get; set; }
        public int ConfigVersion { get => configVersion; set => configVersion = value; }
        public List<int> KeyCateNum { get => keyCateNum; set => keyCateNum = value; }
        public List<int> Keys { get => keys; set => keys = value; }
        public int SelCfgId { get => selCfgId; set => selCfgId = value; }
        public int SelSwitchCfgId { get => selSwitchCfgId; set => selSwitchCfgId = value; }
        public string FirmwareVersion { get => firmwareVersion; set => firmwareVersion = value; }
        public string HidName { get => hidName; set => hidName = value; }
        public string SIFirmwareVersion { get => siFirmwareVersion; set => siFirmwareVersion = value; }
        public string SIFirmwareName { get => siFirmwareName; set => siFirmwareName = value; }
        public int BatteryPercent { get => batteryPercent; set => batteryPercent = value; }
        public int DeviceId { get => deviceId; set => deviceId = value; }
        public int DeviceIdInFlash { get => deviceIdInFlash; set => deviceIdInFlash = value; }
        public FDGDeviceScreenInfo ScreenInfo { get; set; }

        public int PackageLength { get => packageLength; set => packageLength = value; }
        public FuncSetConfig SetConfig { get; set; }
        public int FirmwareVersionCode { get => firmwareVersionCode; set => firmwareVersionCode = value; }
        public string DongleVersion { get => dongleVersion; set => dongleVersion = value; }
        public string DeviceMac { get => deviceMac; set => deviceMac = value; }
        public string DeviceMacFixed { get => deviceMacFixed; set => deviceMacFixed = value; }
        public string MotionSensorType { get => motionSensorType; set => motionSensorType = value; }
        public FDGConncetType ConnectType { get => connectType; set => connectType = value; }
        public string ConnectMode { get => connectMode; set => connectMode = value; }
        public bool IsConnect { get => isConnect; set => isConnect = value; }
        public string CpuType { get => cpuType; set => cpuType = value; }
        public string CpuName { get => cpuName; set => cpuName = value; }
        public string GameHadleName { get => gameHadleName; set => gameHadleName = value; }
        public string ProductName { get => productName; set => productName = value; }
        public string ShowGameHadleName { get => showGameHadleName; set => showGameHadleName = value; }
        public string ShowEnGameHadleName { get => showEnGameHadleName; set => showEnGameHadleName = value; }
        public string FirmwareName { get => firmwareName; set => firmwareName = value; }
        public string DONGLEFirmwareName { get => dongleFirmwareName; set => dongleFirmwareName = value; }
        public string LcdFirmwareName { get => lcdFirmwareName; set => lcdFirmwareName = value; }
        public string TriggerFirmwareName { get => triggerFirmwareName; set => triggerFirmwareName = value; }
        public int UpgradeType { get => upgradeType; set => upgradeType = value; }
        public byte LedNum { get => ledNum; set => ledNum = value; }
        public string ThemeFrColor { get => themeFrColor; set => themeFrColor = value; }
        public string ThemeFrHoverColor { get => themeFrHoverColor; set => themeFrHoverColor = value; }
        public string ResName { get => resName; set => resName = value; }
        public string ThemeBgColor { get => themeBgColor; set => themeBgColor = value; }
        public bool IsIP { get => isIP; set => isIP = value; }
        /// <summary>
        /// Sets DeviceId from a lower-case family substring and a digit found in ProductName and
        /// returns the value it stored. The three families are tried in order, and within the first
        /// two the digit "4" is tested before "3", so a name containing both digits takes the "4"
        /// ID.
        /// </summary>
        public int UpdateDeviceIdByDeviceInfo()
        {
            // Contains here is ordinal and case-sensitive, so a capitalised family name matches no
            // branch and ends at -1; a null ProductName throws NullReferenceException.
            if (ProductName.Contains("apex"))
            {
                // A name in this family with neither "4" nor "3" leaves the block without
                // returning and ends at -1.
                if (ProductName.Contains("4")) // apex4：84
                {
                    DeviceId = 84;
                    return DeviceId;
                }
                if (ProductName.Contains("3")) // apex3：24
                {
                    DeviceId = 24;
                    return DeviceId;
                }
            }
            else if (ProductName.Contains("vader"))
            {
                // This second family maps "4" to 85 and "3" to 28; a name with neither digit also
                // falls through to -1.
                if (ProductName.Contains("4"))
                {
                    DeviceId = 85;
                    return DeviceId;
                }
                if (ProductName.Contains("3"))
                {
                    DeviceId = 28;
                    return DeviceId;
                }
            }
            else if (ProductName.Contains("direwolf"))    // direwolf2：82
            {
                // In the third family "3" is tested first and wins with 95.
                if (ProductName.Contains("3")) // direwolf3：95
                {
                    DeviceId = 95;
                    return DeviceId;
                }
                // Any other name in this family always gets an ID: with "2" it gets 82, with no
                // digit 25, so this family never yields -1.
                DeviceId = ProductName.Contains("2") ? 82 : 25;
                return DeviceId;
            }
            // Reached for names outside the three families and for names in the first two families
            // containing neither "3" nor "4".
            DeviceId = -1;
            return DeviceId;
        }

    }

    /// <summary>
    /// Screen settings as plain public fields with no change notification; all start at 0 or false.
    /// </summary>
    public class FDGDeviceScreenInfo
    {
        public int sleepTime;
        public bool isSwitch;
        public int statusbarStatus;
        public int resourceStatus;
    }

    /// <summary>
    /// Pairs a numeric standby time with its display string; neither is derived from the other
    /// here, so both must be set together.
    /// </summary>
    public class StandbyTimeModel
    {
        private int times;
        private string standbyTimes;

        public string StandbyTimes { get => standbyTimes; set => standbyTimes = value; }
        public int Times { get => times; set => times = value; }
    }
}
