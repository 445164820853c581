/*
 * Asks the device for its firmware version and stores the whole unpacked reply in the output. When
 * no reply arrives it returns false and leaves the output unchanged.
 */
using Middleware.Base;
using BLEServiceController.Protocol;
using BLEServiceController.Service.Base;
using BLEServiceController.Service.BLE;
namespace BLEServiceController.Service.BLE.System;

using Base;

class GetFirmwareVersionService : BLEServiceBase, RunnableService
{
    public GetFirmwareVersionService(ProtocolBase proto, BLEController controller, HIDController hid) : base(proto, controller, hid)
    {
    }

    public bool Run(ref Middleware.Base.OutputCollection output)
    {
        var recvMsg = SendMsg();
        if (recvMsg == null)
        {
            return false;
        }

        output.FirmwareVersion = recvMsg;
        return true;
    }
}
