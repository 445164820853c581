/*
 * Requests smart fan-speed mode by resending the empty request up to 10 times, stopping at the
 * first reply whose first byte is 1 or 3. Replies with any other first byte, or no reply, count as
 * a failed attempt. The OutputCollection overload lets the service collection run it and leaves
 * the output untouched.
 */
using BLEServiceController.Protocol;
using BLEServiceController.Service.BLE;
using BLEServiceController.Service.Base;
using BLEServiceController.util;
using LibHID;
using Middleware.Base;

namespace BLEServiceController.Service.BLE.FanSpeed
{
    /// <summary>
    /// 发送手柄智能变频涉及
    /// </summary>
    public class FanSpeedStartSmartService : BLEServiceBase, RunnableService
    {
        public FanSpeedStartSmartService(ProtocolBase proto, BLEController controller, HIDController hid) : base(proto, controller, hid) { }

        public bool Run()
        {
            for(int i = 0; i < 10; i++)
            {
                var rs = SendMsg();
                if (rs != null)
                {
                    if(rs[0] == 1 || rs[0] == 3)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool Run(ref OutputCollection output)
        {
            return Run();
        }
    }
}
