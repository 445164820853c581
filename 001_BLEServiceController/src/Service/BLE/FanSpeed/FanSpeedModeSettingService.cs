/*
 * Sets the device's fan-speed mode and target speed in one request. Config stores the
 * InputCollection reference, and Run reads SettingMode and TargetSpeed from it at send time. Run
 * packs the two values into a three-byte payload and turns the reply into a boolean. Run refuses
 * to send until Config has been called, and ResetConfig leaves the stored config in place.
 */
using BLEServiceController.Protocol;
using BLEServiceController.Service.BLE;
using BLEServiceController.Service.Base;
using BLEServiceController.util;
using Middleware.Base;
using Middleware.Base.Struct.FanSpeed;
using Util.LevelLogger;
using LibHID;
using System;
using Newtonsoft.Json;

namespace BLEServiceController.Service.BLE.FanSpeed
{
    /// <summary>
    /// 设置变频模式
    /// </summary>
    public class FanSpeedModeSettingService : BLEServiceBase, RunnableService, ConfigurableService
    {
        public FanSpeedModeSettingService(ProtocolBase proto, BLEController controller, HIDController hid) : base(proto, controller, hid) { }

        ushort speed = 0;
        byte mode = 0;
        InputCollection _config = null;
        public bool Config(ref InputCollection config)
        {
            _config = config;
            speed = config.TargetSpeed;
            mode = (byte)config.SettingMode;
            return true;
        }

        public void ResetConfig()
        {
        }

        public bool Run(ref OutputCollection output)
        {
            if(_config == null)
            {
                return false;
            }
            // The values are re-read here because _config is held by reference, so changes made to
            // the collection after Config still reach the device.
            speed = _config.TargetSpeed;
            mode = (byte)_config.SettingMode;
            StaticLog.Log.Info(this, 0, $"-> runing FanSpeedModeSettingService: mode:{mode}, speed:{speed},TargetSpeed:{_config.TargetSpeed},config:" + JsonConvert.SerializeObject(_config));
  
            // Byte 0 is the mode and bytes 1-2 are the speed, in the byte order that
            // Util.Bytes.UShort2Bytes produces.
            byte[] data = new byte[3]; // mode + speed
            byte[] speedBytes = Util.Bytes.UShort2Bytes(speed);
            data[0] = mode;
            Array.Copy(speedBytes, 0, data, 1, 2);
            var rs = SendMsg(data);
            if(rs == null)
            {
                return false;
            }
            // BitConverter.ToBoolean looks only at rs[0], so any nonzero first reply byte counts
            // as success.
            return BitConverter.ToBoolean(rs);
        }
    }
}
