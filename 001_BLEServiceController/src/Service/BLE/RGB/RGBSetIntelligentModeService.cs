/*
 * Sets the RGB intelligent mode by sending the mode's numeric value as a one-byte payload. It
 * succeeds at the first acknowledged reply out of up to ten attempts.
 */
using Middleware.Base;
using BLEServiceController.Protocol;
using BLEServiceController.Service.Base;
using BLEServiceController.Service.BLE;
using Middleware.Base.Struct.RGB;
namespace BLEServiceController.Service.BLE.RGB;

public class RGBSetIntelligentModeService : BLEServiceBase
{
    public RGBSetIntelligentModeService(ProtocolBase proto, BLEController controller, HIDController hid) : base(proto, controller, hid)
    {
    }

    public bool SetMode(RGBIntelligentMode mode)
    {
        var msg = new[] { (byte)mode };
        return TrySendMsg(10, msg);
    }
}
