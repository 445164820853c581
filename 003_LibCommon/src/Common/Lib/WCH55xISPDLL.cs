/*
 * Declares DllImport entry points into a native CH55x ISP library for enumerating devices, getting
 * and setting ISP options, programming and verifying flash, reading and writing data flash and OTP
 * bytes, reading configuration, and the end, stop and protect-removal calls. Every import names
 * dllFile, and most take a UInt32 device index first. Buffers are passed either as IntPtr, which
 * the caller allocates and keeps valid for the call, or as managed arrays and strings marshaled as
 * ANSI.
 */
using System;
using System.Runtime.InteropServices;

namespace LibCommon.Common.Lib
{
    public class WCH55xISPDLL
    {
        public const String dllFile = "WCH55xISPDLL.DLL";

        public const String dllFileX86 = "WCH55xISPDLLx86.DLL";

        public const Int32 mCH367_MAX_NUMBER = 16; //系统中CH367最大数量

        public delegate void mPCH55X_USB_NOTIFY_ROUTINE(UInt32 iEventStatus, UInt32 DevIndexArray,
            UInt32 DevCnt); //USB热插拔处理回调函数定义

        public delegate void mOutputPrint(byte InforType, IntPtr DataStr);

        public delegate void mAppendPrint(uint LineNo, IntPtr DataStr);

        private static mPCH55X_USB_NOTIFY_ROUTINE funcPCH55X_USB_NOTIFY_ROUTINE = null;

        private static mOutputPrint funcOutputPrint = null;

        private static mAppendPrint funcAppendPrint = null;

        //CH55x ISP下载函数 Multi-thread
        [DllImport(dllFile, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern bool WCH55x_GetIspDeviceInfor(UInt32 iIndex, IntPtr IspDevInfor);

        /// <summary>
        /// EntryPoint maps this managed name to the native WCH55x_SetIspOption export; the IntPtr
        /// lets the caller marshal the option block itself, while WCH55x_GetIspOption passes
        /// CH55xIspOptionS by ref.
        /// </summary>
        [DllImport(dllFile, EntryPoint = "WCH55x_SetIspOption", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern bool WCH55x_SetIspOptionPtr(IntPtr pIspOption);

        [DllImport(dllFile, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern bool WCH55x_GetIspOption(ref CH55xIspOptionS IspOption);

        [DllImport(dllFile, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern bool WCH55x_WriteDataFlash(UInt32 iIndex, UInt32 StartAddr, ref UInt32 oWriteLen,
            String DataBuf, bool bIsErase);

        /// <summary>
        /// A char array marshaled as ANSI is copied rather than pinned, so [In, Out] is what copies
        /// the native writes back into DataBuf.
        /// </summary>
        [DllImport(dllFile, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern bool WCH55x_ReadDataFlash(uint iIndex, UInt32 StartAddr, ref UInt32 oReadLen,
            [In, Out] char[] DataBuf);

        [DllImport(dllFile, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern bool WCH55xIsp_ReadConfig(UInt32 DevI, [In, Out] char[] IapCfgVal, [In, Out] char[] IspCfgVal,
            [In, Out] char[] CFlashCfgVal, UInt32[] BootVer, [In, Out] char[] UUID);

        /// <summary>
        /// With no explicit CallingConvention, the DllImport default Winapi applies, which is
        /// StdCall on Windows.
        /// </summary>
        [DllImport(dllFile, CharSet = CharSet.Ansi)]
        public static extern void WCH55x_StopOp();

        [DllImport(dllFile, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern UInt32 WCH55x_EnumDevices(IntPtr IspDevInfor, byte MaxDevCnt, ref byte BtChipSeries,
            ref byte BtChipType, ref bool IsPreBTV230);

        [DllImport(dllFile, CharSet = CharSet.Ansi)]
        public static extern bool WCH55x_FlashVerifyB(UInt32 iIndex, char[] UserFileDataBuf, UInt32 UserFileDataLen,
            byte UserFileDateType, char[] IAPFileDataBuf, UInt32 IAPFileDataLen,
            byte IAPFileDateType);

        /// <summary>
        /// UserFileDataBuf is a raw pointer the caller must keep valid during the call, while
        /// IAPFileDataBuf is copied as an ANSI string.
        /// </summary>
        [DllImport(dllFile, CharSet = CharSet.Ansi)]
        public static extern bool WCH55x_FlashProgramB(UInt32 iIndex, IntPtr UserFileDataBuf, UInt32 UserFileDataLen,
            byte UserFileDateType, String IAPFileDataBuf, UInt32 IAPFileDataLen,
            byte IAPFileDateType);

        [DllImport(dllFile, CharSet = CharSet.Ansi)]
        public static extern UInt32 WCH55x_EnumDevicesEx(ref Isp55xDevInforS IspDevInfor, byte MaxDevCnt,
            ref bool IsPreBTV230);

        /// <summary>
        /// DataBuf is a single byte passed by reference, so each call moves one byte at OffSet.
        /// </summary>
        [DllImport(dllFile, CharSet = CharSet.Ansi)]
        public static extern bool WCH55x_ReadOTP(UInt32 iIndex, byte OffSet, ref byte DataBuf);

        [DllImport(dllFile, CharSet = CharSet.Ansi)]
        public static extern bool WCH55x_WriteOTP(UInt32 iIndex, byte OffSet, ref byte DataBuf);

        [DllImport(dllFile, CharSet = CharSet.Ansi)]
        public static extern bool WCH55x_IspEnd(UInt32 iIndex, bool bIsDlReset);

        [DllImport(dllFile, CharSet = CharSet.Ansi)]
        public static extern bool WCH55x_IspSumilat(UInt32 iIndex);

        [DllImport(dllFile, CharSet = CharSet.Ansi)]
        public static extern bool WCH55x_IspRemoveProtect(UInt32 iIndex);
    };
}
