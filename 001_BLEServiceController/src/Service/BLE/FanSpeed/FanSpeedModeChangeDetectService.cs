/*
 * Wraps a FanSpeedConsultDeviceModeService to detect when the device has left
 * Handle_SmartForcedMode. Each FromSmartForced2Top call queries the mode, takes it from
 * output.DeviceMode and compares it with the mode held before the most recent change. Open and
 * Close only forward to the wrapped service.
 */
using Middleware.Base;
using Middleware.Base.Struct.FanSpeed;

namespace BLEServiceController.Service.BLE.FanSpeed
{
    /// <summary>
    /// 结束检测服务
    /// </summary>
    public class FanSpeedModeChangeDetectService
    {
        FanSpeedConsultDeviceModeService fanSpeedConsultDeviceModeService;
        public FanSpeedModeChangeDetectService(FanSpeedConsultDeviceModeService fanSpeedConsultDeviceModeService)
        {
            this.fanSpeedConsultDeviceModeService = fanSpeedConsultDeviceModeService;
        }

        public void Close()
        {
            fanSpeedConsultDeviceModeService.Close();
        }

        public bool Open()
        {
            return fanSpeedConsultDeviceModeService.Open();
        }

        FanSpeedDeviceMode lastMode = FanSpeedDeviceMode.None;
        FanSpeedDeviceMode currentMode = FanSpeedDeviceMode.None;

        FanSpeedDeviceMode CurrentMode
        {
            get
            {
                return currentMode;
            }
            set
            {
                // Repeated readings of the same mode leave lastMode untouched, so lastMode holds
                // the mode before the latest change, not the previous poll.
                if(value == currentMode)
                {
                    return;
                }
                lastMode = currentMode;
                currentMode = value;
            }
        }

        /// <summary>
        /// 查询设备模式, 是否是从智能模式变回来
        /// </summary>
        /// <returns></returns>
        public bool FromSmartForced2Top(ref OutputCollection output)
        {
            // Run's return value is not checked; the mode is taken from output.DeviceMode as it
            // stands after the call.
            fanSpeedConsultDeviceModeService.Run(ref output);
            CurrentMode = output.DeviceMode;

            // Polls reading SmartForced, SmartForced, Manual give lastMode = SmartForced and
            // currentMode = Manual on the third call, which returns true. A fourth poll still
            // reading Manual leaves both fields unchanged and returns true again.
            if(lastMode == FanSpeedDeviceMode.Handle_SmartForcedMode 
                && currentMode != lastMode)
            {
                return true;
            }
            return false;
        }
    }
}
