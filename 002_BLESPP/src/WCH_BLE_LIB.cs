using System;
using System.Runtime.InteropServices;

namespace BLE_SPP
{
    /// <summary>
    /// Marshaled inline as exactly 20 entries, which bounds how many scan results can be held.
    /// </summary>
    public struct BLEDeviceInfos
    {
        /// <summary>
        /// SizeConst must match the native layout, or every entry after the first is read at the
        /// wrong offset.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public _BLENameDevID[] infos;
    }


    /// <summary>
    /// Always marshaled as 255 bytes whatever the notified length, matching
    /// BLENotifyData.MaxDataLength.
    /// </summary>
    public struct ReadByteBuffer
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 255)]
        public byte[] data;
    }

    /// <summary>
    /// Field order and sizes mirror the native struct: two 260-byte NUL-padded buffers followed by
    /// an int RSSI.
    /// </summary>
    public struct _BLENameDevID
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
        public byte[] Name;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
        public byte[] DevID;
        public int Rssi;
    }

    /// <summary>
    /// Any delegate passed to native code must stay referenced while it is registered. BLEClient
    /// keeps its delegates in fields.
    /// </summary>
    public delegate void pFunDevConnChangeCallBack(IntPtr hDev, byte ConnectStatus);
    /// <summary>
    /// pMac is marshaled as 6 bytes.
    /// </summary>
    public delegate void pFunRSSICallBack([MarshalAs(UnmanagedType.LPArray, SizeConst = 6)] byte[] pMac, int rssi);
    /// <summary>
    /// ptr carries the value given as the last argument of WCHBLERegisterReadNotify.
    /// </summary>
    public delegate void pFunReadCallBack(IntPtr ptr, ref ReadByteBuffer readBuffer, UInt64 length);

    /// <summary>
    /// Every method binds to the same native library by entry point. bool results use default
    /// P/Invoke marshaling as a 4-byte BOOL.
    /// </summary>
    public class WCH_BLE_LIB
    {
        /// <summary>
        /// The path is relative and has no extension, so the runtime adds the platform suffix and
        /// resolves it by its library search.
        /// </summary>
        private const string LibPath = "lib/x64/WCHBLEDLL";

        /// <summary>
        /// 初始化蓝牙库
        /// </summary>
        [DllImport(LibPath, EntryPoint = "WCHBLEInit")]
        public static extern void WCHBLEInit();


        /// <summary>
        /// 获取蓝牙打开状态 
        /// </summary>
        /// <returns> 蓝牙是否已经打开 </returns>
        [DllImport(LibPath, EntryPoint = "WCHBLEIsBluetoothOpened")]
        public static extern bool WCHBLEIsBluetoothOpened();

      
        /// <summary>
        /// 获取蓝牙的版本号
        /// </summary>
        [DllImport(LibPath, EntryPoint = "WCHBLEGetBluetoothVer")]
        public static extern byte WCHBLEGetBluetoothVer();


        /// <summary>
        /// 蓝牙是否支持：低功耗
        /// </summary>
        /// <returns>是否支持</returns>
        [DllImport(LibPath, EntryPoint = "WCHBLEIsLowEnergySupported")]
        public static extern bool WCHBLEIsLowEnergySupported();

        /// <summary>
        /// 蓝牙是否支持：Peripheral
        /// </summary>
        [DllImport(LibPath, EntryPoint = "WCHBLEIsPeripheralRoleSupported")]
        public static extern bool WCHBLEIsPeripheralRoleSupported();

        /// <summary>
        /// 蓝牙是否支持：Central
        /// </summary>
        [DllImport(LibPath, EntryPoint = "WCHBLEIsCentralRoleSupported")]
        public static extern bool WCHBLEIsCentralRoleSupported();

        /// <summary>
        /// 蓝牙是否支持：Secure Connections
        /// </summary>
        [DllImport(LibPath, EntryPoint = "WCHBLEAreLowEnergySecureConnectionsSupported")]
        public static extern bool WCHBLEAreLowEnergySecureConnectionsSupported();

        /// <summary>
        /// 蓝牙是否支持：AdvertisementOffloadSupported
        /// </summary>
        [DllImport(LibPath, EntryPoint = "WCHBLEIsAdvertisementOffloadSupported")]
        public static extern bool WCHBLEIsAdvertisementOffloadSupported();


        /// <summary>
        /// 枚举蓝牙设备
        /// </summary>
        /// <param name="scanTimes">扫描时长，单位ms</param>
        /// <param name="DevIDFilter">MAC地址过滤名称，包含即可</param>
        /// <param name="pBLENameDevIDArry">储存设备信息的结构体引用</param>
        /// <param name="pNum">结构体数组长度</param>
        [DllImport(LibPath, EntryPoint = "WCHBLEEnumDevice")]
        public static extern void WCHBLEEnumDevice(uint scanTimes,string DevIDFilter, ref BLEDeviceInfos pBLENameDevIDArry, ref uint pNum);

        /// <summary>
        /// 打开一个设备
        /// </summary>
        /// <param name="deviceID">设备ID</param>
        /// <param name="pFunDevConnChange">设备断连调用函数</param>
        /// <returns>设备指针地址</returns>
        [DllImport(LibPath, EntryPoint = "WCHBLEOpenDevice")]
        public static extern IntPtr WCHBLEOpenDevice(String deviceID, pFunDevConnChangeCallBack pFunDevConnChange);


        /// <summary>
        /// 断开设备连接
        /// </summary>
        /// <param name="handle">设备指针地址</param>
        [DllImport(LibPath, EntryPoint = "WCHBLECloseDevice")]
        public static extern void WCHBLECloseDevice(IntPtr handle);


        /// <summary>
        /// 获取所有服务
        /// </summary>
        /// <param name="handle">设备指针地址</param>
        /// <param name="pUUIDArray">储存服务主件指针</param>
        /// <param name="outNum">主服务个数</param>
        [DllImport(LibPath, EntryPoint = "WCHBLEGetAllServicesUUID")]
        public static extern byte WCHBLEGetAllServicesUUID(IntPtr handle, UInt16[] pUUIDArray, ref UInt16 outNum);


        /// <summary>
        /// 获取必须服务下的字节服务UUID
        /// </summary>
        /// <param name="handle">设备指针地址</param>
        /// <param name="serviceUUID">必要服务UUID</param>
        /// <param name="pUUIDArray">储存服务主件地址</param>
        /// <param name="outNum">字服务个数</param> 
        [DllImport(LibPath, EntryPoint = "WCHBLEGetCharacteristicByUUID")]
        public static extern byte WCHBLEGetCharacteristicByUUID(IntPtr handle, UInt16 serviceUUID, UInt16[] pUUIDArray, ref UInt16 outNum);

        /// <summary>
        /// 获取服务权限
        /// </summary>
        /// <param name="handle">设备指针地址</param>
        /// <param name="serviceUUID">服务的UUID</param>
        /// <param name="characteristicUUID">特征UUID</param>
        /// <param name="outAction">储存读写权限</param>
        [DllImport(LibPath, EntryPoint = "WCHBLEGetCharacteristicAction")]
        public static extern byte WCHBLEGetCharacteristicAction(IntPtr handle, UInt16 serviceUUID, UInt16 characteristicUUID, ref UInt64 outAction);

        /// <summary>
        /// 写入数据
        /// </summary>
        /// <param name="handle">设备指针地址</param>
        /// <param name="serviceUUID">服务UUID</param>
        /// <param name="characteristicUUID">特征UUID</param>
        /// <param name="bWriteWithResponse">是否带反馈的写入</param>
        /// <param name="buffer">数据</param>
        /// <param name="length">数据长度</param>
        [DllImport(LibPath, EntryPoint = "WCHBLEWriteCharacteristic")]
        public static extern byte WCHBLEWriteCharacteristic(IntPtr handle, UInt16 serviceUUID, UInt16 characteristicUUID, bool bWriteWithResponse, byte[] buffer, uint length);

       
        /// <summary>
        /// 读取特征
        /// </summary>
        /// <param name="handle">设备指针地址</param>
        /// <param name="serviceUUID">服务UUID</param>
        /// <param name="characteristicUUID">特征UUID</param>
        /// <param name="buffer">读取的存储数据</param>
        /// <param name="length">数据长度</param>
        [DllImport(LibPath, EntryPoint = "WCHBLEReadCharacteristic")]
        public static extern byte WCHBLEReadCharacteristic(IntPtr handle, UInt16 serviceUUID, UInt16 characteristicUUID, byte[] buffer, uint length);


        /// <summary>
        /// 注册读指定服务UUID的特征UUID的回调函数
        /// </summary>
        /// <param name="handle">设备指针地址</param>
        /// <param name="serviceUUID">服务UUID</param>
        /// <param name="characteristicUUID">特征UUID</param>
        /// <param name="pfun">回调函数</param>
        [DllImport(LibPath, EntryPoint = "WCHBLERegisterReadNotify")]
        public static extern byte WCHBLERegisterReadNotify(IntPtr handle, UInt16 serviceUUID, UInt16 characteristicUUID, pFunReadCallBack pfun, IntPtr ptr);

        /// <summary>
        /// 注册RSSI调用函数
        /// </summary>
        [DllImport(LibPath, EntryPoint = "WCHBLERegisterRSSINotify")]
        public static extern byte WCHBLERegisterRSSINotify(pFunRSSICallBack pfun);


    }
}
