/*
 * Asks the device for its power type with a bare command. The first reply byte is cast to
 * FastChargeMode and logged.
 */
using Middleware.Base;
using BLEServiceController.Protocol;
using BLEServiceController.Service.Base;
using BLEServiceController.util;
using Middleware.Base.Struct;
namespace BLEServiceController.Service.BLE.System;

using Base;

public class GetFastChargeModeService : BLEServiceBase, RunnableService
{
    public GetFastChargeModeService(ProtocolBase proto, BLEController controller, HIDController hid) : base(proto, controller, hid)
    {
    }

    public bool GetFastChargeMode(out FastChargeMode? mode)
    {
        mode = null;
        var recvMsg = SendMsg();
        if (recvMsg == null)
        {
            return false;
        }

        mode = (FastChargeMode)recvMsg[0];
        StaticLog.Log.Info(this, 0, $"电源类型： {mode}");
        return true;
    }

    /// <summary>
    /// When the query fails, the output's FastChargeMode is left untouched.
    /// </summary>
    public bool Run(ref Middleware.Base.OutputCollection output)
    {
        if (!GetFastChargeMode(out var mode) || mode == null)
        {
            return false;
        }

        output.FastChargeMode = mode.Value;
        return true;
    }
}
