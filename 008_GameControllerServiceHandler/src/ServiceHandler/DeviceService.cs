using GameController.ServiceHandler.Config;
using GameController.ServiceHandler.Service;
using GameController.ServiceHandler.Service.Protocol;
using LibCommon.Utils;
using System;

namespace GameController.ServiceHandler.ServiceHandler
{
    /// <summary>
    /// Opens the HID pads at start and again whenever the system's device list changes.
    /// </summary>
    public class DeviceService
    {
        private static bool IsStarted = false;

        public static void Start()
        {
            DriveDetector.OpenDevice(false);
            if (IsStarted)
            {
                return;
            }
            IsStarted = true;
            HidSharp.DeviceList.Local.Changed += (sender, e) =>
            {
                FLog.d("DeviceService: device list changed");
                DriveDetector.OpenDevice(true);
            };
        }

        /// <summary>
        /// Reports whether a BS cooler is present over BLE.
        /// </summary>
        public static void FoundBLEDevices()
        {
            if (FDGDevice.HasLannomexBLEDevice())
            {
                BLEDeviceService.ConnectedCB();
            }
            else
            {
                BLEDeviceService.UnConnectedCB();
            }
        }
    }
}
