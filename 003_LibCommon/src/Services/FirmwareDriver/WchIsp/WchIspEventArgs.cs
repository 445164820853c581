/*
 * Event-argument types for the WCH ISP firmware driver. A base class stamps each instance with the
 * local time at construction. Three subclasses carry connection state with device info, download
 * progress, and a download result with a status code. Every property is get-only and set once in
 * the constructor, so a handler always sees a fixed snapshot.
 */
using System;

namespace LibCommon.Services.FirmwareDriver.WchIsp
{
    /// <summary>
    /// WCH ISP事件参数基类
    /// </summary>
    public class WchIspEventArgs : EventArgs
    {
        /// <summary>
        /// 事件发生时间
        /// </summary>
        public DateTime Timestamp { get; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public WchIspEventArgs()
        {
            // Taken from DateTime.Now, so the stamp is local time and marks when the arguments
            // were built, not when a handler runs. Subclasses get it through the implicit base
            // constructor call.
            Timestamp = DateTime.Now;
        }
    }

    /// <summary>
    /// 设备连接变化事件参数
    /// </summary>
    public class DeviceConnectionEventArgs : WchIspEventArgs
    {
        /// <summary>
        /// 设备是否已连接
        /// </summary>
        public bool IsConnected { get; }

        /// <summary>
        /// 设备信息
        /// </summary>
        public Isp55xDevInforS DeviceInfo { get; }

        /// <summary>
        /// 状态描述
        /// </summary>
        public string StatusDescription { get; }

        /// <summary>
        /// Arguments are stored exactly as given, without validation.
        /// </summary>
        public DeviceConnectionEventArgs(bool isConnected, Isp55xDevInforS deviceInfo, string statusDescription)
        {
            IsConnected = isConnected;
            DeviceInfo = deviceInfo;
            StatusDescription = statusDescription;
        }
    }

    /// <summary>
    /// 下载进度事件参数
    /// </summary>
    public class DownloadProgressEventArgs : WchIspEventArgs
    {
        /// <summary>
        /// 当前进度（0-100）
        /// </summary>
        public int Progress { get; }

        /// <summary>
        /// 状态描述
        /// </summary>
        public string StatusDescription { get; }

        /// <summary>
        /// The value is stored as given; nothing here clamps it into the documented 0-100 range.
        /// </summary>
        public DownloadProgressEventArgs(int progress, string statusDescription)
        {
            Progress = progress;
            StatusDescription = statusDescription;
        }
    }

    /// <summary>
    /// 下载完成事件参数
    /// </summary>
    public class DownloadCompletedEventArgs : WchIspEventArgs
    {
        /// <summary>
        /// 是否成功
        /// </summary>
        public bool IsSuccess { get; }

        /// <summary>
        /// 状态码
        /// </summary>
        public int StatusCode { get; }

        /// <summary>
        /// 状态描述
        /// </summary>
        public string StatusDescription { get; }

        public DownloadCompletedEventArgs(bool isSuccess, int statusCode, string statusDescription)
        {
            IsSuccess = isSuccess;
            StatusCode = statusCode;
            StatusDescription = statusDescription;
        }
    }
}
