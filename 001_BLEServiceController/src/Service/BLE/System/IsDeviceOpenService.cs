/*
 * Checks whether the device is open with a single exchange. Any failure, including no reply, is
 * stored as closed.
 */
using Middleware.Base;
using BLEServiceController.Protocol;
using BLEServiceController.Service.Base;
namespace BLEServiceController.Service.BLE.System;

using Base;

class IsDeviceOpenService : BLEServiceBase, RunnableService
{
    public IsDeviceOpenService(ProtocolBase proto, BLEController controller, HIDController hid) : base(proto, controller, hid)
    {
    }

    public bool Run(ref Middleware.Base.OutputCollection output)
    {
        output.IsDeviceOpen = TrySendMsg(1);
        return output.IsDeviceOpen;
    }
}
