/*
 * Runnable service whose Run sends the injected protocol's request through SendMsgInMode from the
 * base class and always returns true, so a failed send is never reported to the caller.
 */
using BLEServiceController.Protocol;
using BLEServiceController.Service.BLE;
using BLEServiceController.Service.Base;
using BLEServiceController.util;
using LibHID;
using Middleware.Base;
using Middleware.Base.Struct.FanSpeed;

namespace BLEServiceController.Service.BLE.Debug
{
    public class StopPulseService : BLEServiceBase, RunnableService
    {
        public StopPulseService(ProtocolBase proto, BLEController controller, HIDController hid) : base(proto, controller, hid) { }

        public bool Run(ref OutputCollection output)
        {
            SendMsgInMode();
            return true;
        }
    }
}
