using System;
using System.Threading;
using System.Threading.Tasks;
using LibCommon.Model;
using LibCommon.Services.Driver;

namespace LibCommon.Services.FirmwareDriver.WchIsp
{
    /// <summary>
    /// The firmware screen's handle on WchIspHelper: looks for a WCH boot-loader device on a
    /// background thread, reports it through DeviceConnected, and flashes a firmware file.
    /// DownloadFirmwareAsync gives WchIspHelper's code: 1 on success, a negative value otherwise.
    /// WchIspHelper does not detect a device going away, so DeviceDisconnected is not raised.
    /// </summary>
    public class WchIspManager
    {
        public event EventHandler<FDGDeviceFirmware> DeviceConnected;
        public event EventHandler<FDGDeviceFirmware> DeviceDisconnected;

        private volatile bool scanning;

        public bool IsConnected => WchIspHelper.connectStatus;

        public bool SetMcuType(byte mcuType) => WchIspHelper.setIspMcuType(mcuType);
        public bool SetChipSeries(byte chipSeries) => WchIspHelper.setIspChipSeries(chipSeries);
        public bool SetBootPinNumber(byte bootPinNum) => WchIspHelper.setBootPinNum(bootPinNum);
        public bool SetClearDataFlash(bool isClear) => WchIspHelper.setIsClearDataFlash(isClear);

        public void StartDeviceScan()
        {
            scanning = true;
            WchIspHelper.AddListen();
            new Thread(() =>
            {
                var firmware = WchIspHelper.EnumIspDeviceProc();
                // A device found while a scan runs is reported, also by the thread of a scan that
                // was stopped and started again before its poll ended (the newer thread then finds
                // the device connected and ends with nothing).
                if (firmware != null && scanning)
                {
                    DeviceConnected?.Invoke(this, firmware);
                }
            }) { IsBackground = true }.Start();
        }

        public void StopDeviceScan()
        {
            scanning = false;
            WchIspHelper.RemoveListen();
        }

        public Task<int> DownloadFirmwareAsync(string firmwarePath)
        {
            return Task.Run(() => WchIspHelper.ISPFlashDnThread_CH55xUSB(firmwarePath));
        }
    }
}
