/*
 * Decodes the power type from every status pulse. It reads a 2-bit field of byte 4 at the
 * PowerType offset and casts it to FastChargeMode. This is the same byte that IsDeviceOpenPulse
 * reads for the open status.
 */
using Middleware.Base;
using Middleware.Base.Struct;
namespace BLEServiceController.Service.BLE.System;


using Base;

using Middleware.Base.Struct;

using static Util.Bytes;
using BLEServiceController.Protocol;

public class GetFastChargeModePulse : BLEPulseServiceBase
{
    public GetFastChargeModePulse(BLEController controller, OutputCollection outputCollection,HIDController hid) : base(
        controller, outputCollection, hid)
    {
    }

    protected override void ServiceCallBack(byte[] msg)
    {
        var value = GetBitValue(msg[4], (int)IsDeviceOpenOffset.Offset.PowerType, length: 2);
        outputCollection.FastChargeMode = (FastChargeMode)value;
    }
}
