using System;
using System.Threading;
using BLEServiceController.Options;

namespace BLEServiceController.Service.BLE;

public partial class BLEController
{
    /// <summary>
    /// The device last opened by any controller. The client is one per process and every scan
    /// closes all its devices, so another factory's controller takes this one over instead.
    /// </summary>
    private static IntPtr openedHandle;

    /// <summary>
    /// Tries each of BLEOptions.DeviceNames, up to OpenBleMaxRetryCount rounds with
    /// OpenBleRetryInterval ms between them, and registers the notify callback on the first
    /// device found.
    /// </summary>
    public bool Open()
    {
        if (IsOpened())
        {
            return true;
        }
        if (Client.IsConnected(openedHandle))
        {
            Handle = openedHandle;
            return true;
        }
        var options = BLEOptions.Inst();
        for (var i = 0; i < options.OpenBleMaxRetryCount; i++)
        {
            foreach (var name in options.DeviceNames)
            {
                Handle = Client.Open(name, options.ServiceUUID, options.NotifyUUID, options.WriteUUID,
                                     options.MaxSearchDeviceCnt, targetDevId);
                if (Handle != IntPtr.Zero)
                {
                    openedHandle = Handle;
                    return RegisterNotify();
                }
            }
            Thread.Sleep(options.OpenBleRetryInterval);
        }
        return false;
    }
}
