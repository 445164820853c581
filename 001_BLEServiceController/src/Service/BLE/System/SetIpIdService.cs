/*
 * Sends the IpId stored by Config as a one-byte payload with up to ten attempts.
 */
using Middleware.Base;
using BLEServiceController.Protocol;
using BLEServiceController.Service.Base;
namespace BLEServiceController.Service.BLE.System;

using Base;

public class SetIpIdService : BLEServiceBase, RunnableService, ConfigurableService
{
    private int ipId;
    public SetIpIdService(ProtocolBase proto, BLEController controller, HIDController hid) : base(proto, controller, hid)
    {
    }

    public bool Config(ref Middleware.Base.InputCollection config)
    {
        ipId = config.IpId;
        return true;
    }

    public void ResetConfig()
    {
        ipId = 0;
    }

    public bool Run(ref Middleware.Base.OutputCollection output)
    {
        // The cast keeps only the low 8 bits, so an IpId of 258 is sent as 2.
        return TrySendMsg(10, new[] { (byte)ipId });
    }
}
