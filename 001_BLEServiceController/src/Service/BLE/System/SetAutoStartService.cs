/*
 * Sends the auto-start setting stored by Config. The value is encoded as 1 for on and 2 for off,
 * never 0, and sent with up to ten attempts.
 */
using Middleware.Base;
using BLEServiceController.Protocol;
using BLEServiceController.Service.Base;
namespace BLEServiceController.Service.BLE.System;

using Base;

public class SetAutoStartService : BLEServiceBase, RunnableService, ConfigurableService
{
    private bool IsAutoStart;

    public SetAutoStartService(ProtocolBase proto, BLEController controller, HIDController hid) : base(proto, controller,
        hid)
    {
    }


    public bool Config(ref Middleware.Base.InputCollection config)
    {
        IsAutoStart = config.IsAutoStart;
        return true;
    }

    /// <summary>
    /// After a reset, or before any Config, Run sends 2, the off value.
    /// </summary>
    public void ResetConfig()
    {
        IsAutoStart = false;
    }

    public bool Run(ref Middleware.Base.OutputCollection output)
    {
        var origin = IsAutoStart ? 1 : 2;
        var msg = new[] { (byte)origin };
        return TrySendMsg(10, msg);
    }
}
