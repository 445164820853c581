/*
 * Sends one fan-speed value as the two-byte payload from Bytes.UShort2Bytes. The result is false
 * when no reply arrives; otherwise it is whether the first reply byte is nonzero.
 */
using BLEServiceController.Protocol;
using BLEServiceController.Service.BLE;
using BLEServiceController.util;
using Middleware.Base;
using System;
using Util;

namespace BLEServiceController.Service.BLE.FanSpeed
{
    /// <summary>
    /// 设置变频值
    /// </summary>
    public class FanSpeedSettingService : BLEServiceBase
    {
        public FanSpeedSettingService(ProtocolBase proto, BLEController controller, HIDController hid) : base(proto, controller, hid) { }


        public bool UpdateFanSpeedData(ushort speed)
        {
            StaticLog.Log.Info(this, 0, $"-> runing FanSpeedSettingService");
            var rs = SendMsg(Bytes.UShort2Bytes(speed));
            if (rs == null)
            {
                return false;
            }
            return BitConverter.ToBoolean(rs);
        }
    }
}
