/*
 * Asks whether the RGB lighting is on. Up to ten exchanges are tried, and the answer is yes at the
 * first reply whose first byte reads true.
 */
using Middleware.Base;
using BLEServiceController.Protocol;
using BLEServiceController.Service.Base;
using BLEServiceController.Service.BLE;
namespace BLEServiceController.Service.BLE.RGB;

class RGBConsultIsOnService : BLEServiceBase
{
    public RGBConsultIsOnService(ProtocolBase proto, BLEController controller, HIDController hid) : base(proto, controller, hid)
    {
    }

    public bool IsRGBOn()
    {
        return TrySendMsg(10);
    }
}
