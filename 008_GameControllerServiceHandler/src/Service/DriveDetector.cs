using LibCommon.Utils;
using System;

namespace GameController.ServiceHandler.Service
{
    /// <summary>
    /// Re-scans the HID devices and opens the supported pads.
    /// </summary>
    public class DriveDetector
    {
        public static async void OpenDevice(bool status)
        {
            try
            {
                await HID.GetInstance().GetDeviceListAndOpen(status);
            }
            catch (Exception e)
            {
                FLog.d("DriveDetector OpenDevice Exception:" + e.Message);
            }
        }
    }
}
