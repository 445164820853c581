/*
 * Sends the bare open-device command and succeeds at the first acknowledged reply out of up to ten
 * attempts.
 */
using Middleware.Base;
using BLEServiceController.Protocol;
using BLEServiceController.Service.Base;
namespace BLEServiceController.Service.BLE.System;

using Base;

class OpenDeviceService : BLEServiceBase, RunnableService
{
    public OpenDeviceService(ProtocolBase proto, BLEController controller, HIDController hid) : base(proto, controller, hid)
    {
    }

    public bool Run(ref Middleware.Base.OutputCollection output)
    {
        return TrySendMsg(10);
    }
}
