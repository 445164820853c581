using BLE_SPP.util;

using Util.LevelLogger;

using BLEServiceController.util;

namespace BLEServiceController.Protocol
{
    /// <summary>
    /// 妤打嫍鎶ュ崗璁? /// 鍖呭惈鍖咺D
    /// </summary>
    public abstract class BS1Protocol : ProtocolBase
    {
        /// <summary>
        /// Every command in this family frames with the two-byte prefix 0x5A 0xA5. Reply lengths
        /// and the reply header check both depend on its length.
        /// </summary>
        public BS1Protocol()
        {
            prefix = new byte[] { 0x5A, 0xA5 };
        }
    }

    /// <summary>
    /// 璇锋眰鍗忚
    /// 鍙傛暟涓嶈
    /// </summary>
    public abstract class RequestProtocol : BS1Protocol
    {
        /// <summary>
        /// Requests expect callbackLength 3 with a bool reply. With the 2-byte prefix, a reply
        /// frame is 2 + 3 + 1 = 6 bytes. Replies are matched on cmdId alone, so each command needs
        /// a distinct id.
        /// </summary>
        public RequestProtocol()
        {
            callbackLength = 3;
            PayloadType = typeof(bool);
        }
    }

    /// <summary>
    /// 鑾峰彇澶栧寳鐗堟湰淇濆ご
    /// </summary>
    public class GetFirmwareVersionProto : BS1Protocol
    {
        /// <summary>
        /// callbackLength 6 gives a 9-byte reply frame (2 + 6 + 1) and a 4-byte payload (6 − 2).
        /// </summary>
        public GetFirmwareVersionProto()
        {
            cmdId = 0x1;
            callbackLength = 6;
            PayloadType = typeof(byte[]);
        }
    }

    /// <summary>
    /// 鏌ヨ杩炴帴璁惧鐘舵€? /// </summary>
    public class IsDeviceOpenProto : RequestProtocol
    {
        public IsDeviceOpenProto()
        {
            cmdId = 0x2;
        }
    }

    /// <summary>
    /// 杩涘叆宸ュ巶妯″紡
    /// </summary>
    public class StartFactoryModeProto : RequestProtocol
    {
        public StartFactoryModeProto()
        {
            cmdId = 0x3;
        }
    }

    /// <summary>
    /// 鑾峰彇Mac鍦板潃
    /// </summary>
    public class GetMacAddressProto : BS1Protocol
    {
        public GetMacAddressProto()
        {
            cmdId = 0x4;
            // callbackLength 8 gives an 11-byte reply frame and a 6-byte payload.
            callbackLength = 8;
            PayloadType = typeof(byte[]);
        }
    }

    /// <summary>
    /// 鑾峰彇璁惧UUID
    /// </summary>
    public class GetUUIDProto : BS1Protocol
    {
        public GetUUIDProto()
        {
            cmdId = 0x0B;
            // callbackLength 15 gives an 18-byte reply frame and a 13-byte payload.
            callbackLength = 15;
            PayloadType = typeof(byte[]);
        }
    }

    /// <summary>
    /// 鎵閿佸畾
    /// </summary>
    public class OpenDeviceProto : RequestProtocol
    {
        public OpenDeviceProto()
        {
            cmdId = 0x5;
        }
    }

    /// <summary>
    /// 閲嶅惎璁惧
    /// </summary>
    public class ResetDeviceProto : RequestProtocol
    {
        public ResetDeviceProto()
        {
            cmdId = 0x6;
        }
    }

    /// <summary>
    /// 鑾峰彇楂樺嚮鍏呮ā寮? /// </summary>
    public class GetFastChargeModeProto : BS1Protocol
    {
        public GetFastChargeModeProto()
        {
            cmdId = 0x7;
            // callbackLength 3 leaves a one-byte payload, decoded as FastChargeMode.
            callbackLength = 3;
            PayloadType = typeof(Middleware.Base.Struct.FastChargeMode);
        }
    }

    /// <summary>
    /// 璁剧疆鍙樺共妯″紡
    /// </summary>
    public class SetFanSpeedMenualModeProto : RequestProtocol
    {
        public SetFanSpeedMenualModeProto()
        {
            cmdId = 0x8;
        }
    }
    /// <summary>
    /// 鑾峰彇ipid
    /// </summary>
    public class GetIpIdProto : BS1Protocol
    {
        public GetIpIdProto()
        {
            cmdId = 0x9;
            // callbackLength 3 leaves a one-byte payload, decoded as a byte.
            callbackLength = 3;
            PayloadType = typeof(byte);
        }
    }
    /// <summary>
    /// 璁剧疆ipid
    /// </summary>
    public class SetIpIdProto : RequestProtocol
    {
        public SetIpIdProto()
        {
            cmdId = 0xA;
        }
    }
    /// <summary>
    /// 璁剧疆鑷姩鍚姩
    /// </summary>
    public class SetAutoStartProto : RequestProtocol
    {
        public SetAutoStartProto()
        {
            cmdId = 0xC;
        }
    }

    /// <summary>
    /// 璁剧疆鏅鸿兘鍚姩鍋滄
    /// </summary>
    public class SetSmartStartStopProto : RequestProtocol
    {
        public SetSmartStartStopProto()
        {
            cmdId = 0xD;
        }
    }

    /// <summary>
    /// 鍏夋晥璁剧疆
    /// </summary>
    public class SetRGBLedProto : RequestProtocol
    {
        
        public SetRGBLedProto()
        {
            cmdId = 0xE;
        }
    }

    /// <summary>
    /// 璁剧疆妗ｄ綅鍏夋晥
    /// </summary>
    public class SetGearPositionLEDProto : RequestProtocol
    {
        public SetGearPositionLEDProto()
        {
            cmdId = 0x48;
        }
    }

    /// <summary>
    /// 璁剧疆鎵嬫焺鍙橀? /// </summary>
    public class FanSpeedSettingProto : RequestProtocol
    {
        public FanSpeedSettingProto()
        {
            cmdId = 0x21;
        }
    }

    /// <summary>
    /// 璁剧疆鍙樺共妯″紡
    /// </summary>
    public class FanSpeedModeSettingProto : RequestProtocol
    {
        public FanSpeedModeSettingProto()
        {
            cmdId = 0x26;
        }
    }

    /// <summary>
    /// 鏌ヨ鐗堟湰淇濆ご
    /// </summary>
    public class FanSpeedConsultProto : BS1Protocol
    {
        public FanSpeedConsultProto()
        {
            cmdId = 0x22;
            // callbackLength 6 leaves a 4-byte payload, decoded as FanSpeedConsultStruct.
            callbackLength = 6;
            PayloadType = typeof(Middleware.Base.Struct.FanSpeed.FanSpeedConsultStruct);
        }
    }

    /// <summary>
    /// 寮€鍚墜鐥瑰彉棰戦€氱煡
    /// </summary>
    public class FanSpeedStartSmartProto : RequestProtocol
    {
        public FanSpeedStartSmartProto()
        {
            cmdId = 0x23;
        }
    }

    /// <summary>
    /// 鍏抽棴鎵嬫焺鍙橀€氱煡
    /// </summary>
    public class FanSpeedEndSmartProto : RequestProtocol
    {
        public FanSpeedEndSmartProto()
        {
            cmdId = 0x24;
        }
    }

    /// <summary>
    /// 鏌ヨ鍙戝皠鍣ㄦā寮? /// </summary>
    public class FanSpeedConsultDeviceModeProto : BS1Protocol
    {
        public FanSpeedConsultDeviceModeProto()
        {
            cmdId = 0x25;
            // callbackLength 3 leaves a one-byte payload, decoded as FanSpeedDeviceMode.
            callbackLength = 3;
            PayloadType = typeof(Middleware.Base.Struct.FanSpeed.FanSpeedDeviceMode);
        }
    }

    /// <summary>
    /// RGB鍔ㄧ敾: 杩涘叆浼犺緭鐘舵€佸苟鎸囧畾鏁版嵁鎬婚暱
    /// </summary>
    public class RGBPrepareProto : RequestProtocol
    {
        public RGBPrepareProto()
        {
            cmdId = 0x41;
        }
    }

    /// <summary>
    /// RGB鍔ㄧ敾锛氭暟鎹紶杈?    /// </summary>
    public class RGBTransportProto : RequestProtocol
    {
        public RGBTransportProto()
        {
            cmdId = 0x42;
        }
    }

    /// <summary>
    /// RGB鍔ㄧ敾锛氬悓姝ヤ紶杈撴暟鎹? /// </summary>
    public class RGBFinishProto : RequestProtocol
    {
        public RGBFinishProto()
        {
            cmdId = 0x43;
        }
    }

    /// <summary>
    /// RGB鍔ㄧ敾锛氬紑濮嬫櫤鑳芥ā寮?    /// </summary>
    public class RGBSetIntelligentModeProto : RequestProtocol
    {
        public RGBSetIntelligentModeProto()
        {
            cmdId = 0x44;
        }
    }

    /// <summary>
    /// RGB鍔ㄧ敾: 鏌ヨRGB鏄惁宸插紑鍚? /// </summary>
    public class RGBConsultIsOnProto : RequestProtocol
    {
        public RGBConsultIsOnProto()
        {
            cmdId = 0x45;
        }
    }

    /// <summary>
    /// RGB鍔ㄧ敾锛氳缃敮鎸佺殑鍙鍜屽叧闂? /// </summary>
    public class RGBSetOnProto : RequestProtocol
    {
        public RGBSetOnProto()
        {
            cmdId = 0x46;
        }
    }

    public class RGBTransportOrderProto : RequestProtocol
    {
        public RGBTransportOrderProto()
        {
            cmdId = 0x47;
        }
    }

    /// <summary>
    /// 鍋滄椴嶅啺鍐冲績
    /// </summary>
    public class StopPulseProto : RequestProtocol
    {
        public StopPulseProto()
        {
            cmdId = 0xED;
        }
    }

    /// <summary>
    /// Bit positions of the pulse frame's status flags, each counted within its byte: byte 4
    /// holds Status and the 2-bit PowerType, byte 5 IsAutoStart and the 2-bit SmartModeConfig,
    /// byte 6 GearPositionLedSwitch and IsSmartModeLed. As in the device-mode byte, a flag takes
    /// bit 0 and the next field starts at bit 1.
    /// </summary>
    public static class IsDeviceOpenOffset
    {
        public enum Offset
        {
            Status = 0,
            PowerType = 1,
            IsAutoStart = 0,
            SmartModeConfig = 1,
            GearPositionLedSwitch = 0,
            IsSmartModeLed = 1,
        }
    }
}
