/*
 * Has the same packed layout as the LibCommon.Common.Lib struct of this name, but sits in a
 * separate namespace. The two are distinct types, so a value of one has to be copied field by
 * field into the other.
 */
using System;
using System.Runtime.InteropServices;

//所有设备都会通过一包协议传输给主机测试，如果设备有返回，则默认当前设备正在运行
//检查运行的设备属性，确保是我们烧录的设备
namespace LibCommon.Services.FirmwareDriver.WchIsp
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Isp55xDevInforS
    {
        //设备序列号
        public uint Index;                     //设备序列号+1,一般全局的编码,UDisk会有多个ISP进行烧写,+1在切换USB会定位设备
        public Byte McuType;                    //烧录的MCU类型,扩展原来的Id
        public bool IsSupportUID;               //支持UID

        //版本和UID
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public Byte[] IspVer;                   //Ver: ASCII码,只有6byte
        /// <summary>
        /// Each inline array must be allocated at exactly its SizeConst length, 8 here, before
        /// marshalling, or the marshaller throws.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public Byte[] IspMcuUID;                //MCU的UID,8byte,不足8byte的补FF

        //升级了NetAdp工具之后,要知道连接到的是哪个接口
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public Byte[] PortName;

        public bool DevIsOnline;                // 设备占线状态,比如连到WWW服务器的设备,避免被不同串口的应用程序下载
        public bool IsCoolBoot;                 // 设备在bootloader模式,没有运行用户代码
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public Byte[] MacAddr;                  // 设备MAC地址;
        public bool IsPreBTV230;                // 设备是经过协议V30的多机操作之前的旧格式
    };
}
