/*
 * Reports which transport is in use and whether it is connected. The output's connect type is the
 * connect way's numeric value, and the connected flag comes from the selected link only.
 */
using Middleware.Base;
using BLEServiceController.Service.Base;
using static  BLEServiceController.Service.Base.ConnectWayGlobal;
namespace BLEServiceController.Service.BLE.System;

class CheckBLEConnect : OpenableService, RunnableService
{
    BLEController controller;
    HIDController hid;
    public CheckBLEConnect(BLEController controller,HIDController hid)
    {
        this.controller = controller;
        this.hid  =hid;
    }

    public void Close()
    {
        controller.Close();
        hid.Close();
    }

    public bool Open()
    {
        if (ConnectWayGlobal.ConnectWay == ConnectWayType.HID)
        {
            return hid.Open();
        }

        return controller.Open();
    }

    public bool Run(ref Middleware.Base.OutputCollection output)
    {
        output.ConnectType = (byte)ConnectWay; 
        
        output.IsDeviceConnected =
            ConnectWay == ConnectWayType.HID ? hid.IsOpened() : controller.IsOpened();
        // On a lost link, both transports are queried again and their results discarded; the
        // output keeps the selected link's state.
        if (!output.IsDeviceConnected)
        {
            hid.IsOpened();
            controller.IsOpened();
        }

        return output.IsDeviceConnected;
    }
}
