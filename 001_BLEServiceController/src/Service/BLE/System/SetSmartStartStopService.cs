/*
 * Sends the smart start-stop mode stored by Config as its one-byte enum value, with up to ten
 * attempts. ResetConfig sets the mode to value 0.
 */
using Middleware.Base;
using BLEServiceController.Protocol;
using BLEServiceController.Service.Base;
namespace BLEServiceController.Service.BLE.System;

using Base;

public class SetSmartStartStopService : BLEServiceBase, RunnableService,ConfigurableService
{
    private SmartStartStopMode _smartStartStopMode;

    public SetSmartStartStopService(ProtocolBase proto, BLEController controller, HIDController hid) : base(proto, controller, hid)
    {
    }


    public bool Config(ref Middleware.Base.InputCollection config)
    {
        _smartStartStopMode = config.SmartStartStopMode;
        return true;
    }

    public void ResetConfig()
    {
        _smartStartStopMode = 0;
    }

    public bool Run(ref Middleware.Base.OutputCollection output)
    {
        var origin = (byte)_smartStartStopMode;
        var msg = new[] { origin };
        return TrySendMsg(10, msg);
    }
}
