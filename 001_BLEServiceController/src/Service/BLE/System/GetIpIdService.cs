/*
 * Reads the device's IpId from the first reply byte.
 */
using Middleware.Base;
using BLEServiceController.Protocol;
using BLEServiceController.Service.Base;
using BLEServiceController.Service.BLE;
using Middleware.Base.Struct;
namespace BLEServiceController.Service.BLE.System;

using Base;

class GetIpIdService : BLEServiceBase, RunnableService
{
    public GetIpIdService(ProtocolBase proto, BLEController controller, HIDController hid) : base(proto, controller, hid)
    {
    }

    public bool Run(ref Middleware.Base.OutputCollection output)
    {
        var recvMsg = SendMsg();
        // An empty reply fails the same way as a missing one.
        if (recvMsg == null || recvMsg.Length < 1)
        {
            return false;
        }

        output.IpId = recvMsg[0];
        // Only IpId 2 sets the device type, to RM03. Other values leave whatever type the output
        // already holds, such as one set by GetRssiService.
        if (output.IpId == 2)
        {
            output.ConnectBLEDeviceType = TestBLEDeviceType.RM03;
        }
        return true;
    }
}
