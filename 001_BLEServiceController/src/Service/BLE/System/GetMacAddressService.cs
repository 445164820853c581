/*
 * Asks the device for its MAC address and stores the reply in reversed byte order. For example, a
 * reply of 01 02 03 04 05 06 is stored as 06 05 04 03 02 01.
 */
using System;
using Middleware.Base;
using BLEServiceController.Protocol;
using BLEServiceController.Service.Base;
namespace BLEServiceController.Service.BLE.System;

using Base;

class GetMacAddressService : BLEServiceBase, RunnableService
{
    public GetMacAddressService(ProtocolBase proto, BLEController controller, HIDController hid) : base(proto, controller, hid)
    {
    }

    public bool Run(ref Middleware.Base.OutputCollection output)
    {
        var recvMsg = SendMsg();
        if (recvMsg == null)
        {
            return false;
        }

        Array.Reverse(recvMsg);
        output.MacAddress = recvMsg;
        return true;
    }
}
