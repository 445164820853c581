using BLEServiceController.Service.BLE;
using Middleware.Base;
using Middleware.Base.Struct.FanSpeed;
namespace BLEServiceController.Service.BLE.FanSpeed;

using Base;

using Middleware.Base;

using static Util.Bytes;
using BLEServiceController.Protocol;

public class FanSpeedConsultDeviceModePulse : BLEPulseServiceBase
{
    public FanSpeedDeviceMode DeviceMode { get; private set; } = FanSpeedDeviceMode.Unknown;

    public FanSpeedConsultDeviceModePulse(BLEController controller, OutputCollection outputCollection, HIDController hid) : base(
        controller, outputCollection, hid)
    {
    }

    protected override void ServiceCallBack(byte[] msg)
    {
        // The payload bits are only read when bit 0 of the trace byte is set: bits 1-3 hold the
        // mode as the mode reply numbers it (0-3 the gears, 4 smart). Otherwise the pulse carries
        // no mode and the last one stays.
        if (GetBitValue(msg[(int)ProtocolBase.DefaultResponseCommand.AppTraceData], 0, length: 1) != 1)
            return;
        var value = GetBitValue(msg[(int)ProtocolBase.DefaultResponseCommand.AppTracePayload], 1, length: 3);

        DeviceMode = (FanSpeedDeviceMode)value;
        outputCollection.DeviceMode = DeviceMode;
    }
}
