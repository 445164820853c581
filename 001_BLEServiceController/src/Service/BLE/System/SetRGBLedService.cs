/*
 * Sends the gear-position LED and RGB LED switches together as a two-byte payload, in that order,
 * with up to ten attempts.
 */
using Middleware.Base;
using BLEServiceController.Protocol;
using BLEServiceController.Service.Base;
namespace BLEServiceController.Service.BLE.System;

using Base;

public class SetRGBLedService : BLEServiceBase, RunnableService, ConfigurableService
{
    private bool _isGearPositionLed;
    private bool _isRGBOpen;

    public SetRGBLedService(ProtocolBase proto, BLEController controller, HIDController hid) : base(proto, controller,
        hid)
    {
    }

    public bool Config(ref Middleware.Base.InputCollection config)
    {
        _isGearPositionLed = config.GearPositionLedSwitch;
        _isRGBOpen = config.IsLedOpen;
        return true;
    }

    public void ResetConfig()
    {
        _isGearPositionLed = true;
        _isRGBOpen = true;
    }

    public bool Run(ref Middleware.Base.OutputCollection output)
    {
        // Here on is 2 and off is 1, unlike the 1 and 0 of SetGearPositionLEDService. For example,
        // gear LED on and RGB off gives 02 01; after ResetConfig the payload is 02 02.
        var originGearPositionLed = _isGearPositionLed ? 2 : 1;
        var originRgbLed = _isRGBOpen ? 2 : 1;
        var msg = new[] { (byte)originGearPositionLed, (byte)originRgbLed };
        return TrySendMsg(10, msg);
    }
}
