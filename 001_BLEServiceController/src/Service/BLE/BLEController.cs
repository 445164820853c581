/*
 * Holds the shared BLE client, a connection handle and the device id to target. The id comes from
 * options at construction, is replaced by Config and cleared by ResetConfig. Close and IsOpened
 * act on the client through the handle, which is zero at start and after Close.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using BLEServiceController.Options;
using BLEServiceController.Service.Base;
using BLEServiceController.util;
using Middleware.Base;
namespace BLEServiceController.Service.BLE;

public partial class BLEController : OpenableService,
    ConfigurableService
{
    public BLEController()
    {
        Client = BLE_SPP.BLEClient.GetInstance();
        Handle = IntPtr.Zero;
        SyncUpLogger();
        // A null or empty option leaves targetDevId null.
        if (!string.IsNullOrEmpty(BLEOptions.Inst().DevId))
        {
            targetDevId = BLEOptions.Inst().DevId;
        }

    }

    public readonly BLE_SPP.BLEClient Client;
    public IntPtr Handle;
    private string? targetDevId;

    public void Close()
    {
        Client.Close();
        Handle = IntPtr.Zero;
    }



    public bool Config(ref InputCollection config)
    {
        targetDevId = config.CmdCollection.OpenDeviceDevId;

        // A null id from the input overwrites any id taken from options and makes Config return
        // false.
        return targetDevId != null;
    }



    public bool IsOpened()
    {
        return Client.IsConnected(Handle);
    }

    public bool RegisterNotify()
    {

        // Only a zero status from the client counts as success.
        return Client.RegisterNotify(Handle) == 0;
    }

    public void ResetConfig()
    {
        targetDevId = null;
    }

    public void SyncUpLogger()
    {
        Client.Log = StaticLog.Log;
    }
}
