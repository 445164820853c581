/*
 * Asks the device for its UUID and stores the whole unpacked reply in the output; when no reply
 * arrives it returns false.
 */
using Middleware.Base;
using BLEServiceController.Protocol;
using BLEServiceController.Service.Base;
namespace BLEServiceController.Service.BLE.System;

using Base;

class GetUUIDService : BLEServiceBase, RunnableService
{
    public GetUUIDService(ProtocolBase proto, BLEController controller, HIDController hid) : base(proto, controller, hid)
    {
    }

    public bool Run(ref Middleware.Base.OutputCollection output)
    {
        var recvMsg = SendMsg();
        if (recvMsg == null)
        {
            return false;
        }

        output.UUID = recvMsg;
        return true;
    }
}
