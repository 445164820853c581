/*
 * Closes the active link once consecutive exchange errors reach a limit. Run picks the HID or BLE
 * check by the global connect way. Each check reads the static ErrorTolerance that BLEServiceBase
 * raises on every unmatched or failed exchange and zeroes after a matched reply. When the count
 * reaches MaxErrorReopenCount, the link is closed and the count is reset.
 */
using BLEServiceController.Options;
using BLEServiceController.Service.BLE.System;
using BLEServiceController.util;
using LibHID;
using Middleware.Base;
namespace BLEServiceController.Service.BLE.System;

using Base;
using BLE_SPP;
using Middleware.Base;
using static BLEServiceBase;

using static BLEServiceController.Service.Base.ConnectWayGlobal;


class BLEErrorReopenService : OpenableService, RunnableService
{
    BLEController bc;
    HIDController hid;
    public BLEErrorReopenService(BLEController bLEController, HIDController hid)
    {
        bc = bLEController;
        this.hid = hid;
    }

    public void Close()
    {
        bc.Close();
        hid.Close();
    }

    /// <summary>
    /// Opens only the selected transport and leaves the other one as it is.
    /// </summary>
    public bool Open()
    {
        if (ConnectWayGlobal.ConnectWay == ConnectWayType.HID)
        {
            return hid.Open();
        }

        return bc.Open();
    }

    /// <summary>
    /// Returns false when the link is already closed, and true while the count is below the limit.
    /// For example, with MaxErrorReopenCount 5, the fifth consecutive error closes the link and
    /// zeroes the count. The result after closing is the IsDeviceConnected value already in output;
    /// it is not checked again after Close.
    /// </summary>
    public bool RerunBLE(ref OutputCollection output)
    {
        if (!bc.IsOpened())
            return false;
        var maxTry = BLEOptions.Inst().MaxErrorReopenCount;
        if (ErrorTolerance < maxTry)
        {
            return true;
        }

        StaticLog.Log.Error(this, 0, $"报错次数（{ErrorTolerance}）连续报错超过上限（{maxTry}）,强制断联");
        bc.Close();
        ErrorTolerance = 0;
        return output.IsDeviceConnected;
    }


    /// <summary>
    /// Works the same way as RerunBLE, but checks and closes the HID link.
    /// </summary>
    public bool RerunHID(ref OutputCollection output)
    {
        if (!hid.IsOpened())
        {
            return  false;
        }
        var maxTry = BLEOptions.Inst().MaxErrorReopenCount;
        if (ErrorTolerance < maxTry)
        {
            return true;
        }

        StaticLog.Log.Error(this, 0, $"报错次数（{ErrorTolerance}）连续报错超过上限（{maxTry}）,强制断联");
        hid.Close();
        ErrorTolerance = 0;
        return output.IsDeviceConnected;
    }

    bool RunnableService.Run(ref OutputCollection output)
    {
        if (ConnectWayGlobal.ConnectWay == ConnectWayType.HID)
        {
            return RerunHID( ref output);
        }

        return RerunBLE(ref output);
    }
}
