/*
 * Wraps the HID client taken from HIDClient.GetInstance behind the open and close interface the
 * services use. Its connection state comes from the client's IsConnected.
 */
using BLE_SPP;
using BLEServiceController.Protocol;
using BLEServiceController.Service.Base;
using BLEServiceController.Service.BLE.System;
using BLEServiceController.util;
using LibHID;
using Middleware.Base;
namespace BLEServiceController.Service.BLE;

public class HIDController : OpenableService
{
    public HIDClient Client { get; private set; } = HIDClient.GetInstance();
    /// <summary>
    /// Routes the client's logging to the shared StaticLog from the moment the controller is built.
    /// </summary>
    public HIDController() : base()
    {
        SyncUpLogger();
    }

    public void Close()
    {
        Client.Close();
    }

    public bool IsOpened()
    {
        return Client.IsConnected();
    }

    /// <summary>
    /// Opening twice does nothing the second time. After Client.Open the result is the connection
    /// state, not the return of Open.
    /// </summary>
    public bool Open()
    {
        if (IsOpened())
        {
            return true;
        }

        Client.Open();

        return IsOpened();
    }

    public void SyncUpLogger()
    {
        Client.Log = StaticLog.Log;
    }
}
