/*
 * Keeps the production-test settings as a singleton that WriteableCache loads from and saves to
 * BSSeriesProductTest.fdg, with the constructor values as the fallback. BLEDeviceTypeInfo turns a
 * TestBLEDeviceType into a device id and an IP id. Options keeps one of these for the connected
 * device, starting from None.
 */
using Middleware.Base;
using Middleware.Base.Struct.RGB;
using Middleware.Util;

namespace Middleware.ProductTest
{
public class Options : WriteableCache<Options>
{
    public byte[] FirmwareVersion { get; set; }

    //断电时间
    public int FailureTime { get; set; }

    //需要检测电源的持续时间 (ms)
    public int RequireStableTime { get; set; }

    public int FanSpeedAvgCnt { get; set; }

    //Rssi检测范围
    public int RssiLimit { get; set; }
    //检测误差值
    public ushort FanSpeedError { get; set; }

    //普通模式1是否测试
    public bool DisableMode1Test { get; set; }
    //风扇目标转速
    public ushort Mode1TargetSpeed { get; set; }
    //普通模式2是否测试
    public bool DisableMode2Test { get; set; }
    //风扇目标转速
    public ushort Mode2TargetSpeed { get; set; }
    //普通模式3是否测试
    public bool DisableMode3Test { get; set; }
    //风扇目标转速
    public ushort Mode3TargetSpeed { get; set; }

    //普通模式4是否测试
    public bool DisableMode4Test { get; set; }
    //风扇目标转速
    public ushort Mode4TargetSpeed { get; set; }
    //智能模式是否测试
    public bool DisableSmartHighTest { get; set; }
    //风扇目标转速
    public ushort SmartHighTargetSpeed { get; set; }

    //智能低模式是否测试
    public bool DisableSmartLowTest { get; set; }
    //风扇目标转速
    public ushort SmartLowTargetSpeed { get; set; }

    //自动开启闪烁电源电压检测
    public bool AutoStart { get; set; }

    //是否重置出厂设置
    public bool IsResetFactory { get; set; }

    public ProductTestMode ProductTestMode { get; set; }

    //IP扇ID
    public byte TargetIpId { get; set; }

    public TestBLEDeviceType TestBLEDeviceType { get; set; }
    //连接的设备信息
    public BLEDeviceTypeInfo ConnectedDevice { get; set; }

    //修改iP摄ID
    public bool IsModifyIP { get; set; }



    /// <summary>
    ///  initilize default value
    /// </summary>
    public Options()
    {
    // Mode 1-4 tests are off by default while both smart-mode tests stay on; each target speed is
    // compared against FanSpeedError, 50 here.
    FailureTime = 15000;
    RequireStableTime = 0;
    FanSpeedError=50;

    DisableMode1Test=true;
    Mode1TargetSpeed=1300;
    DisableMode2Test=true;
    Mode2TargetSpeed=2100;
    DisableMode3Test=true;
    Mode3TargetSpeed=2700;
    DisableMode4Test=true;

    DisableSmartHighTest=false;
    SmartHighTargetSpeed=3100;
    DisableSmartLowTest=false;
    SmartLowTargetSpeed=2500;


    FanSpeedAvgCnt=1;

    // Four bytes, the same length OutputCollection uses for its reported firmware version.
    FirmwareVersion=new byte[]{0,0,4,0xF};
    AutoStart =false;
    ProductTestMode=ProductTestMode.FULL_DEVICE;
    RssiLimit=-90;
    TargetIpId=0;
    TestBLEDeviceType=TestBLEDeviceType.BS2;
    IsModifyIP = false;
    IsResetFactory = false;
    // None maps to device id -1 and IP id -1 until a device is assigned.
    ConnectedDevice = new BLEDeviceTypeInfo(TestBLEDeviceType.None);
    }
    /// <summary>
    /// Tries the cache file only while no instance exists and uses a fresh default if the file is
    /// missing or unreadable; later calls return the same object.
    /// </summary>
    public static new Options GetInstance()
    {
        if(instance==null&&!ReadConfig())
        {
            instance=new Options();
        }
        return instance;
    }

    public override string ConfigFileName()
    {
        return "BSSeriesProductTest.fdg";
    }
}
    public class BLEDeviceTypeInfo
    {
        /// <summary>
        /// DeviceId and IpId have private setters and are set only here, so they follow the type
        /// passed in; assigning DeviceType later does not update them.
        /// </summary>
        public BLEDeviceTypeInfo(TestBLEDeviceType deviceType)
        {
            DeviceType = deviceType;
            DeviceId = GetDeviceId(deviceType);
            IpId = GetIpId(deviceType);
        }

        public TestBLEDeviceType DeviceType { get; set; }

        public int DeviceId { get; private set; }

        public int IpId { get; private set; }

        public static BLEDeviceTypeInfo Create(TestBLEDeviceType deviceType) => new BLEDeviceTypeInfo(deviceType);

        public bool IsBS1Serial => DeviceType == TestBLEDeviceType.BS1;

        public bool IsBS2Serial => DeviceType == TestBLEDeviceType.BS2;

        /// <summary>
        /// True for both BS2Pro and BS2ProIP, so it never overlaps IsBS1Serial or IsBS2Serial.
        /// </summary>
        public bool IsBS2ProSerial => DeviceType is TestBLEDeviceType.BS2Pro or TestBLEDeviceType.BS2ProIP;

        /// <summary>
        /// BS1 and BS2 share id 0, BS2Pro gets 1 and BS2ProIP gets 2; None or any other value gives
        /// -1.
        /// </summary>
        private int GetDeviceId(TestBLEDeviceType type)
        {
            return type switch
            {
                TestBLEDeviceType.None => -1,
                TestBLEDeviceType.BS1 => 0,
                TestBLEDeviceType.BS2 => 0,
                TestBLEDeviceType.BS2Pro => 1,
                TestBLEDeviceType.BS2ProIP => 2,
                _ => -1,
            };
        }

        /// <summary>
        /// BS2Pro and BS2ProIP both give 2 and BS1 gives 1, while BS2, None and anything else give
        /// -1. For example, a BS2 device has IpId -1 even though its DeviceId is 0.
        /// </summary>
        private int GetIpId(TestBLEDeviceType type)
        {
            return type switch
            {
                TestBLEDeviceType.BS1 => 1,
                TestBLEDeviceType.BS2Pro => 2,
                TestBLEDeviceType.BS2ProIP => 2,
                _ => -1,
            };
        }
    }
}
