/*
 * Decodes device status from every pulse: the open state, auto-start, the smart start-stop mode
 * and the two LED switches, read from bytes 4, 5 and 6. It also flags the rising edge when the
 * device turns from closed to open.
 */
using Middleware.Base;
using BLEServiceController.util;
namespace BLEServiceController.Service.BLE.System;

using Base;
using Middleware.Base.Struct;

using static Util.Bytes;
using BLEServiceController.Protocol;

/// <summary>
/// 判断设备是否打开，这个包是一个脉冲包
/// </summary>
class IsDeviceOpenPulse : BLEPulseServiceBase
{
    public IsDeviceOpenPulse(BLEController controller, OutputCollection outputCollection, HIDController hid) : base(
        controller, outputCollection, hid)
    {
    }

    protected override void ServiceCallBack(byte[] msg)
    {
        var oldIsOpen = outputCollection.IsDeviceOpen;
        // The status bit is inverted: 0 means open.
        outputCollection.IsDeviceOpen = GetOneBit(msg[4], (int)IsDeviceOpenOffset.Offset.Status) == 0;
        outputCollection.IsAutoStart = GetOneBit(msg[5], (int)IsDeviceOpenOffset.Offset.IsAutoStart) == 1;
        outputCollection.SmartStartStopMode =
            (SmartStartStopMode)GetBitValue(msg[5], (int)IsDeviceOpenOffset.Offset.SmartModeConfig, 2);
        outputCollection.GearPositionLedSwitch = GetOneBit(msg[6], (int)IsDeviceOpenOffset.Offset.GearPositionLedSwitch) == 1;
        outputCollection.IsSmartModeLed = GetOneBit(msg[6], (int)IsDeviceOpenOffset.Offset.IsSmartModeLed) == 1;
        // For example, if the previous state was closed and this pulse reads open, the edge flag
        // is set and logged. A later open pulse does not log again. This method only ever sets the
        // flag to true and never clears it.
        if (!oldIsOpen && outputCollection.IsDeviceOpen)
        {
            outputCollection.IsDeviceOpenRiseEdge = true;
            StaticLog.Log.Info(this, 0, $"Open Device Rise Edge");
        }
    }
}
