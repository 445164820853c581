/*
 * Sends the gear-position LED switch stored by Config as one byte, 1 for on and 0 for off. Up to
 * ten attempts are made.
 */
using Middleware.Base;
using BLEServiceController.Protocol;
using BLEServiceController.Service.Base;
namespace BLEServiceController.Service.BLE.System;

using Base;

public class SetGearPositionLEDService : BLEServiceBase, RunnableService, ConfigurableService
{
    private bool isGearPositionLED;

    public SetGearPositionLEDService(ProtocolBase proto, BLEController controller, HIDController hid) : base(proto, controller, hid)
    {
    }

    public bool Config(ref Middleware.Base.InputCollection config)
    {
        this.isGearPositionLED = config.GearPositionLedSwitch;
        return true;
    }

    /// <summary>
    /// A reset turns the switch on. Before any Config the field is false, so Run sends 0.
    /// </summary>
    public void ResetConfig()
    {
        this.isGearPositionLED = true;
    }

    public bool Run(ref Middleware.Base.OutputCollection output)
    {
        byte[] msg = { (byte)(isGearPositionLED ? 1 : 0) };
        return TrySendMsg(10, msg);
    }
}
