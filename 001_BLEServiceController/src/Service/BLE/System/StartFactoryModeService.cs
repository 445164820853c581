/*
 * Starts factory mode with a bare command. The unpacked reply is stored in the output's MacAddress
 * as is, without the byte reversal that GetMacAddressService applies.
 */
using Middleware.Base;
using BLEServiceController.Protocol;
using BLEServiceController.Service.Base;
namespace BLEServiceController.Service.BLE.System;

using Base;

class StartFactoryModeService : BLEServiceBase, RunnableService
{
    public StartFactoryModeService(ProtocolBase proto, BLEController controller, HIDController hid) : base(proto, controller, hid)
    {
    }

    public bool Run(ref Middleware.Base.OutputCollection output)
    {
        var recvMsg = SendMsg();
        if (recvMsg == null)
        {
            return false;
        }

        output.MacAddress = recvMsg;
        return true;
    }
}
