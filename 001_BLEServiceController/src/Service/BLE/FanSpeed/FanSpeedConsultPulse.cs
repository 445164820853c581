/*
 * Decodes each fan-speed pulse into the shared output. The pulse bytes that GrepBytes selects with
 * 7 and 4 go through the explicit FanSpeedConsultStruct conversion, which replaces the whole
 * result on every pulse.
 */
using Middleware.Base;
using Middleware.Base.Struct.FanSpeed;
namespace BLEServiceController.Service.BLE.FanSpeed;

using Base;

using Middleware.Base;
using BLEServiceController.Protocol;

class FanSpeedConsultPulse : BLEPulseServiceBase
{
    public FanSpeedConsultPulse(BLEController controller, OutputCollection outputCollection, HIDController hid) : base(
        controller, outputCollection, hid)
    {
    }

    protected override void ServiceCallBack(byte[] msg)
    {
        var buf = Util.Bytes.GrepBytes(msg, 7, 4);
        outputCollection.FanSpeedConsultResult = (FanSpeedConsultStruct)buf;
    }
}
