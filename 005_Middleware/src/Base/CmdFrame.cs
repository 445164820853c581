/*
 * Holds two sets of fan and lighting state. InputCollection is a persisted singleton: GetInstance
 * loads it from its JSON cache file through WriteableCache, falls back to the constructor
 * defaults, and stamps the requested device type on each call. OutputCollection is a plain holder
 * that Serialize turns into JSON and Clear returns mostly to its defaults.
 */
using Middleware.Base.Cmd;
using Middleware.Base.Struct;
using Middleware.Base.Struct.FanSpeed;
using Middleware.Base.Struct.RGB;
using Middleware.Util;
using System.Text.Json.Serialization;

namespace Middleware.Base
{
    public class InputCollection:WriteableCache<InputCollection>
    {
        /// <summary>
        /// This is a public field rather than a property, so System.Text.Json's default settings
        /// skip it and it is not stored in the cache file; GetInstance writes it on every call
        /// instead.
        /// </summary>
        public TestBLEDeviceType TestBLEDeviceType;
        //风扇转速配置信息
        public FanSpeedConfig FanSpeedConfig { get; set; }
        //呼吸灯配置信息
        public RGBConfig RGBConfig { get; set; }
        //是否改变灯塔配置
        public bool NotToChangeRGBConfig { get; set; }
        //灯光独立rgb模式
        public RGBMode RGBMode { get; set; }
        public BS2RGBMode BS2RGBMode { get; set; }
        public BS2RGBMode BS2SmartRGBMode { get; set; }
        //灯光上次的非智能模式
        public RGBMode LastNotSmartRGBMode { get; set; }
        public BS2RGBMode LastBS2NotSmartRGBMode { get; set; }
        //Tx指令合集
        public CmdCollection CmdCollection { get; set; }
        //风扇设置模式
        public FanSpeedDeviceMode SettingMode { get; set; }
        public FanSpeedType FanSpeedType { get; set; }
        //风扇目标转速
        public ushort TargetSpeed { get; set; }
        //灯光升降调速
        public RGBSpeedMode RGBSpeedMode { get; set; }
        //Mac地址
        public byte[] MacAddress { get; set; }
        //IP摄ID
        public int IpId { get; set; }
        public int IpIdLocal { get; set; }
        public bool IsAutoStart { get; set; }
        //智能启停模式
        public SmartStartStopMode SmartStartStopMode { get; set; }
        //灯塔开关
        public bool IsLedOpen { get; set; }
        //档位指示灯开关
        public bool GearPositionLedSwitch { get; set; }
        //静音风速
        public int SilentFanSpeed { get; set; }
        //标准风速
        public int StandardFanSpeed { get; set; }
        //高性能风速
        public int PerformanceFanSpeed { get; set; }
        //强劲风速
        public int TurboFanSpeed { get; set; }


        public int lastCheckTimestamp { get; set; }    //最后上报时间戳



        /// <summary>
        /// These defaults apply when no cache file can be read: PURE and Streamer lighting,
        /// SHUTDOWN fan mode, LED on, a zeroed six-byte MAC, IpId and IpIdLocal of -1, and the four
        /// fan presets that Reset also restores.
        /// </summary>
        public InputCollection()
        {
            this.FanSpeedConfig = new FanSpeedConfig();
            this.NotToChangeRGBConfig = false;
            this.RGBMode = RGBMode.PURE;
            this.BS2RGBMode = BS2RGBMode.Streamer;
            this.BS2SmartRGBMode = BS2RGBMode.INTELLIGENT;
            this.LastNotSmartRGBMode = RGBMode.PURE;
            this.RGBSpeedMode = RGBSpeedMode.FAST;
            CmdCollection = new CmdCollection();
            this.SettingMode = FanSpeedDeviceMode.SHUTDOWN;
            RGBConfig = new RGBConfig();
            IpId = -1;
            IpIdLocal = -1;
            this.MacAddress = new byte[6];
            this.lastCheckTimestamp = 0;
            SilentFanSpeed = 1700;
            StandardFanSpeed = 2400;
            PerformanceFanSpeed = 3000;
            TurboFanSpeed = 4000;
            IsLedOpen = true;

        }

        /// <summary>
        /// Restores only the four fan-speed presets to the constructor values (1700, 2400, 3000,
        /// 4000) and keeps every other setting as it is.
        /// </summary>
        public void Reset()
        {
            SilentFanSpeed = 1700;
            StandardFanSpeed = 2400;
            PerformanceFanSpeed = 3000;
            TurboFanSpeed = 4000;
        }

        /// <summary>
        /// Reads the cache file only while no instance exists and builds a default if that fails.
        /// The deviceType argument overwrites TestBLEDeviceType even on an existing instance, so a
        /// call with no argument switches the singleton back to BS1.
        /// </summary>
        public static InputCollection GetInstance(TestBLEDeviceType deviceType = TestBLEDeviceType.BS1){
            // ReadConfig runs only when instance is null. Resolving the file path inside it can
            // itself create a default instance through WriteableCache.GetInstance, and the next
            // line then replaces that instance.
            if(instance==null&&!ReadConfig())
            {
                instance=new InputCollection();
            }
            instance.TestBLEDeviceType = deviceType;
            return instance;
        }
        /// <summary>
        /// Gives the file name under the WriteableCache directory; the BS1 prefix stays the same
        /// whatever TestBLEDeviceType holds.
        /// </summary>
        public override string ConfigFileName()
        {
            return "BS1InputConfigCache.fdg";
        }
    }


    /// <summary>
    /// This holder is not persisted. Its byte arrays start at the sizes their comments give (4, 6
    /// and 13 bytes), and Clear replaces them with new arrays rather than resizing them.
    /// </summary>
    public class OutputCollection
    {
        //风扇转速比例状态通知
        public FanSpeedConsultStruct FanSpeedConsultResult { get; set; }
        //CPU温度
        public double CPUTemperature { get; set; }
        //GPU温度
        public double GPUTemperature { get; set; }
        //4字节版本号
        public byte[] FirmwareVersion { get; set; }
        //6字节Mac地址
        public byte[] MacAddress { get; set; }
        //13字节UUID
        public byte[] UUID { get; set; }
        //是否已开机
        public bool IsDeviceOpen { get; set; }
        //是否已连接
        public bool IsDeviceConnected { get; set; }
        public bool IsBlueToothOpen { get; set; }
        //连接模式 1 USB 2 蓝牙
        public byte ConnectType { get; set; }

        public bool IsDeviceOpenRiseEdge { get; set; }
        public FastChargeMode FastChargeMode { get; set; }
        public int Rssi { get; set; }

        public FanSpeedDeviceMode DeviceMode { get; set; }
        public FanSpeedMode FanSpeedMode { get; set; }
        public FanSpeedMode TempFanSpeedMode { get; set; }
        public RGBIntelligentMode RGBIntelligentMode { get; set; }
        public ushort IpId { get; set; }
        public bool IsAutoStart { get; set; }
        public TestBLEDeviceType ConnectBLEDeviceType { get; set; }

        //灯塔开关
        public bool IsLedOpen { get; set; }
        //灯光开关
        public bool IsRGBOpen { get; set; }
        //灯塔档位指示灯开关
        public bool IsSmartModeLed { get; set; }
        //档位指示灯开关
        public bool GearPositionLedSwitch { get; set; }
        //智能启停开关
        public SmartStartStopMode SmartStartStopMode { get; set; }

        public OutputCollection()
        {
            this.FanSpeedConsultResult = new FanSpeedConsultStruct();
            this.FirmwareVersion = new byte[4];
            this.MacAddress = new byte[6];
            this.UUID = new byte[13];
            this.IsDeviceOpen = false;
            this.IsDeviceConnected = false;
            this.IsBlueToothOpen = false;
            this.DeviceMode = FanSpeedDeviceMode.SHUTDOWN;
            this.FanSpeedMode = FanSpeedMode.STOP;
            this.RGBIntelligentMode = RGBIntelligentMode.SHUTDOWN;
            this.FastChargeMode = FastChargeMode.NONE;
            this.ConnectType = 0;
            this.Rssi = 0;
            this.IpId = 0;
        }
        /// <summary>
        /// Uses System.Text.Json defaults, so the byte arrays are written as base64 strings and the
        /// enums as numbers.
        /// </summary>
        public string Serialize()
        {
            return System.Text.Json.JsonSerializer.Serialize(this);
        }
        /// <summary>
        /// Unlike the constructor, this leaves IsBlueToothOpen, FanSpeedMode, TempFanSpeedMode,
        /// IpId, the temperatures and the remaining flags unchanged.
        /// </summary>
        public void Clear(){
            this.FanSpeedConsultResult = new FanSpeedConsultStruct();
            this.FirmwareVersion = new byte[4];
            this.MacAddress = new byte[6];
            this.UUID = new byte[13];
            this.IsDeviceOpen = false;
            this.IsDeviceConnected = false;
            this.DeviceMode = FanSpeedDeviceMode.SHUTDOWN;
            this.RGBIntelligentMode = RGBIntelligentMode.SHUTDOWN;
            this.FastChargeMode = FastChargeMode.NONE;
            this.ConnectType = 0;
            this.Rssi = 0;
        }
    }
}
