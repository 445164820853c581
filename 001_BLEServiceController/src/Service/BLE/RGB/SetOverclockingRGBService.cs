/*
 * Sends the overclocking RGB command with a one-byte payload of 5. It succeeds at the first
 * acknowledged reply out of up to ten attempts.
 */
using Middleware.Base;
using BLEServiceController.Protocol;
using BLEServiceController.Service.Base;
namespace BLEServiceController.Service.BLE.RGB;

class SetOverclockingRGBService : BLEServiceBase, RunnableService
{
    public SetOverclockingRGBService(ProtocolBase proto, BLEController controller, HIDController hid) : base(proto, controller, hid)
    {
    }

    public bool Run(ref Middleware.Base.OutputCollection output)
    {
        return TrySendMsg(10, new byte[] { 5 });
    }
}
