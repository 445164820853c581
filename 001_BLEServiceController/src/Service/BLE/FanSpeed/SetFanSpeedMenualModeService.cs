/*
 * Switches the device to the manual fan-speed mode chosen through Config. The stored
 * FanSpeedDeviceMode is sent as a one-byte payload of the enum value plus one, via TrySendMsg with
 * 10 as its first argument. SetMode sends a raw byte the same way without touching the stored mode
 * or any output.
 */
using BLEServiceController.Protocol;
using BLEServiceController.Service.BLE;
using BLEServiceController.Service.Base;
using BLEServiceController.util;
using LibHID;
using Middleware.Base;
using Middleware.Base.Struct.FanSpeed;

namespace BLEServiceController.Service.BLE.FanSpeed
{
    public class SetFanSpeedMenualModeService : BLEServiceBase, ConfigurableService, RunnableService
    {
        public SetFanSpeedMenualModeService(ProtocolBase proto, BLEController controller, HIDController hid) : base(proto, controller, hid) { }
        FanSpeedDeviceMode mode = FanSpeedDeviceMode.None;
        public bool Config(ref InputCollection config)
        {
            mode = config.SettingMode;
            return true;
        }

        public void ResetConfig()
        {
            mode = FanSpeedDeviceMode.None;
        }

        public bool Run(ref OutputCollection output)
        {
            // None and Handle_SmartForcedMode are never sent and count as success, so after
            // ResetConfig, Run does nothing.
            if (mode == FanSpeedDeviceMode.Handle_SmartForcedMode || mode == FanSpeedDeviceMode.None)
            {
                return true;
            }
                
            // A mode whose enum value is 2 goes out as byte 3; output.DeviceMode is updated only
            // when the send succeeds.
            if (TrySendMsg(10, new byte[] { (byte)(mode + 1) }))
            {
                output.DeviceMode = mode;
                return true;
            }
            return false;
        }

        public bool SetMode(byte mode)
        {
            
            if (TrySendMsg(10, new byte[] { (byte)(mode + 1) }))
            {
                return true;
            }
            return false;
        }
    }
}
