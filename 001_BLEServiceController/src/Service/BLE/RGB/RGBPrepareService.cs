/*
 * Sends the bare RGB prepare command and succeeds at the first acknowledged reply, trying at most
 * ten times before giving up.
 */
using Middleware.Base;

using BLEServiceController.Protocol;
using BLEServiceController.Service.Base;
using BLEServiceController.Service.BLE;
using Middleware.Base.Struct.RGB;
namespace BLEServiceController.Service.BLE.RGB;

public class RGBPrepareService:BLEServiceBase
{
    public RGBPrepareService(ProtocolBase proto, BLEController controller, HIDController hid) : base(proto, controller, hid)
    {
    }

    public bool Run()
    {
        return TrySendMsg(10);
    }
}
