/*
 * Asks the device for its fan mode with a bare command and casts the first reply byte to
 * FanSpeedDeviceMode; when no reply arrives the result is Unknown.
 */
using Middleware.Base;
using BLEServiceController.Protocol;
using BLEServiceController.Service.Base;
using Middleware.Base.Struct.FanSpeed;
namespace BLEServiceController.Service.BLE.FanSpeed;

using Base;

using Middleware.Base;

using BLEServiceController.Service.BLE;

public class FanSpeedConsultDeviceModeService: BLEServiceBase , RunnableService
{
    public FanSpeedConsultDeviceModeService(ProtocolBase proto, BLEController controller, HIDController hid) : base(proto, controller, hid)
    {
    }

    public FanSpeedDeviceMode Run()
    {
        var recvMsg = SendMsg();
        if (recvMsg == null)
        {
            return FanSpeedDeviceMode.Unknown;
        }

        return (FanSpeedDeviceMode)recvMsg[0];
    }

    /// <summary>
    /// Always returns true, so a failed query shows up only as DeviceMode Unknown in the output.
    /// </summary>
    public bool Run(ref Middleware.Base.OutputCollection output)
    {
        output.DeviceMode = Run();
        return true;
    }
}
