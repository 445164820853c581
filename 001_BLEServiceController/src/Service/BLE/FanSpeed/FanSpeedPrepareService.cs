/*
 * Makes sure the device is in smart fan-speed mode before use. Open opens the start service and
 * the pulse-based mode reader. CheckAndStart sends the start request only when the mode last
 * reported by the reader is not Handle_SmartForcedMode, and treats that mode as already started.
 * Close closes both services.
 */
using Middleware.Base.Struct.FanSpeed;
using Util.LevelLogger;
using BLEServiceController.Service.Base;
using BLEServiceController.util;

namespace BLEServiceController.Service.BLE.FanSpeed
{
    /// <summary>
    /// 准备智能变频模式
    /// </summary>
    public class FanSpeedPrepareService : OpenableService
    {
        FanSpeedStartSmartService start;
        FanSpeedConsultDeviceModePulse consult;
        public FanSpeedPrepareService(FanSpeedStartSmartService start, FanSpeedConsultDeviceModePulse consult)
        {
            this.start = start;
            this.consult = consult;
        }

        public void Close()
        {
            start.Close();
            consult.Close();
        }

        public bool Open()
        {
            // The check short-circuits: if start.Open fails, consult is never opened.
            if (!start.Open() || !consult.Open())
            {
                return false;
            }

            return true;
        }

        public bool CheckAndStart()
        {
            if (consult.DeviceMode != FanSpeedDeviceMode.Handle_SmartForcedMode)
            {
                StaticLog.Log.Info(this, 0, "=> FanSpeedPrepareService");
                return start.Run();
            }
            else
            {
                return true;
            }
        }
    }
}
