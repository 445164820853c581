/*
 * Base for services that receive pulse messages over either an HID or a BLE link, picked from the
 * global connect-way setting each time Open runs. Open closes the unused link, opens the chosen
 * one, checks that it reports open and then routes its pulses to the abstract ServiceCallBack;
 * Close shuts both links.
 */
using BLEServiceController.Options;
using BLEServiceController.Service.Base;
using BLEServiceController.util;
using BLE_SPP;
using LibHID;
using Middleware.Base;

namespace BLEServiceController.Service.BLE;

public abstract class BLEPulseServiceBase : OpenableService
{
    protected BLEController bleController;
    protected HIDController hidController;
    protected OutputCollection outputCollection;

    protected BLEPulseServiceBase(BLEController controller, OutputCollection outputCollection,HIDController hid)
    {
        this.bleController = controller;
        this.outputCollection = outputCollection;
        this.hidController = hid;
    }
    public void Close()
    {
        bleController.Close();
        hidController.Close();
    }

    public bool Open()
    {
        // Any setting other than HID takes the BLE path below.
        if (ConnectWayGlobal.ConnectWay == ConnectWayType.HID)
        {
            bleController.Close();
            if (!hidController.Open())
            {
                return false;
            }
            if (!hidController.IsOpened())
            {
                return false;
            }
            // The callback is added on every successful Open; any earlier attachment is removed
            // first, so repeated Opens attach it only once.
            hidController.Client.PulseCallBack -= this.ServiceCallBack;
            hidController.Client.PulseCallBack += this.ServiceCallBack;
            return true;
        }

        hidController.Close();
        if (!bleController.Open())
        {
            return false;
        }

        if (!bleController.IsOpened())
        {
            return false;
        }
        // Registration uses the handle the BLE controller holds after its Open.
        bleController.Client.AddPulseCallBack(bleController.Handle, this.ServiceCallBack);
        return true;
    }
    
    /// <summary>
    /// Implemented by subclasses to handle the raw bytes of each pulse from the attached link.
    /// </summary>
    protected abstract void ServiceCallBack(byte[] msg);
    
}
