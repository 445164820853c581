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

        private int scanId;

        public bool IsConnected => WchIspHelper.connectStatus;

        public bool SetMcuType(byte mcuType) => WchIspHelper.setIspMcuType(mcuType);
        public bool SetChipSeries(byte chipSeries) => WchIspHelper.setIspChipSeries(chipSeries);
        public bool SetBootPinNumber(byte bootPinNum) => WchIspHelper.setBootPinNum(bootPinNum);
        public bool SetClearDataFlash(bool isClear) => WchIspHelper.setIsClearDataFlash(isClear);

        public void StartDeviceScan()
        {
            var id = Interlocked.Increment(ref scanId);
            WchIspHelper.AddListen();
            new Thread(() =>
            {
                var firmware = WchIspHelper.EnumIspDeviceProc();
                // A scan replaced by a newer one reports nothing.
                if (firmware != null && id == scanId)
                {
                    DeviceConnected?.Invoke(this, firmware);
                }
            }) { IsBackground = true }.Start();
        }

        public void StopDeviceScan()
        {
            Interlocked.Increment(ref scanId);
            WchIspHelper.RemoveListen();
        }

        public Task<int> DownloadFirmwareAsync(string firmwarePath)
        {
            return Task.Run(() => WchIspHelper.ISPFlashDnThread_CH55xUSB(firmwarePath));
        }
    }
}
