/*
 * Sends the injected protocol's request with no payload. It treats the exchange as failed when no
 * reply arrives or the first reply byte is 3; any other first byte is logged and counted as
 * success.
 */
using BLEServiceController.Protocol;
using BLEServiceController.Service.BLE;
using BLEServiceController.util;
using Middleware.Base;
using LibHID;

namespace BLEServiceController.Service.BLE.FanSpeed
{
    /// <summary>
    /// 结束手柄智能变频模式
    /// </summary>
    public class FanSpeedEndSmartService : BLEServiceBase
    {
        public FanSpeedEndSmartService(ProtocolBase proto, BLEController controller, HIDController hid) : base(proto, controller, hid) { }

        public bool Run()
        {
            var rs = SendMsg();
            if (rs == null || rs[0] == 3)
            {
                return false;
            }

            StaticLog.Log.Info(this, 0, "结束智能变频模式");
            return true;
        }
    }
}
