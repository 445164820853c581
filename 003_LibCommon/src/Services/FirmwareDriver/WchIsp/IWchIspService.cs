/*
 * Declares the contract for a disposable WCH ISP firmware service. It reports connection changes,
 * download progress and completion through events, exposes connection and download state, and
 * offers initialisation, device scanning, MCU selection, async firmware download returning an int,
 * protection removal, and data-flash reads and writes.
 */
using LibCommon.Services.FirmwareDriver.WchIsp;
using System;
using System.Threading.Tasks;

namespace LibCommon.Services.FirmwareDriver.WchIsp
{
	public interface IWchIspService : IDisposable
	{
		event EventHandler<DeviceConnectionEventArgs> DeviceConnectionChanged;
		event EventHandler<DownloadProgressEventArgs> DownloadProgressUpdated;
		event EventHandler<DownloadCompletedEventArgs> DownloadCompleted;

		bool IsConnected { get; }
		bool IsDownloading { get; }

		bool Initialize();

		bool StartDeviceScan();

		void StopDeviceScan();

		/// <summary>
		/// 如果一开始并不知道是什么芯片，可以给255
		/// </summary>
		/// <param name="mcuType"></param>
		/// <returns></returns>
		bool SetMcuType(byte mcuType);

		Task<int> DownloadFirmwareAsync(string firmwarePath);

		bool RemoveProtection();

		byte[] ReadDataFlash(uint startAddress, uint length);

		bool WriteDataFlash(uint startAddress, byte[] data, bool clearOnly = false);
	}
}
