/*
 * Declares static P/Invoke bindings to a native WCH55x ISP library: setting ISP options,
 * enumerating devices, reading device information, programming and verifying flash, reading and
 * writing data flash, and two further per-device calls. The class holds no managed state of its
 * own beyond three private delegate fields; each call goes straight to the DLL, and most devices
 * are addressed by a numeric index. Delegate types describe callback signatures that the native
 * side can invoke.
 */
using System;
using System.Runtime.InteropServices;

namespace LibCommon.Services.FirmwareDriver.WchIsp
{
    public static class WCH55xISPDLL
    {
        /// <summary>
        /// Resolved by the runtime loader on the first call to any binding; if the DLL cannot be
        /// found, that call throws DllNotFoundException.
        /// </summary>
        private const string DllName = "WCH55xISPDLL.dll";

        // ===-------------------------------
        // ==============静态成员============
        // ===-------------------------------

        private static mPCH55X_USB_NOTIFY_ROUTINE funcPCH55X_USB_NOTIFY_ROUTINE;

        private static mOutputPrint funcOutputPrint;

        private static mAppendPrint funcAppendPrint;

        public delegate void mPCH55X_USB_NOTIFY_ROUTINE(uint iEventStatus, uint DevIndexArray, uint DevCnt);

        public delegate void mOutputPrint(byte InforType, IntPtr DataStr);

        public delegate void mAppendPrint(uint LineNo, IntPtr DataStr);

        /// <summary>
        /// The option block travels as a raw pointer, so the caller must marshal it into unmanaged
        /// memory first.
        /// </summary>
        [DllImport(DllName, EntryPoint = "WCH55x_SetIspOption", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern bool WCH55x_SetIspOption(IntPtr pIspOption);

        /// <summary>
        /// The three ref parameters let the native code write values back into the caller's
        /// variables.
        /// </summary>
        [DllImport(DllName, EntryPoint = "WCH55x_EnumDevices", CallingConvention = CallingConvention.StdCall)]
        public static extern uint WCH55x_EnumDevices(IntPtr pIspDevInfor, uint maxDevCount, ref byte chipSeries, ref byte chipType, ref bool isPreV230Boot);

        [DllImport(DllName, EntryPoint = "WCH55x_GetIspDeviceInfor", CallingConvention = CallingConvention.StdCall)]
        public static extern bool WCH55x_GetIspDeviceInfor(uint index, ref Isp55xDevInforS pIspDevInfor);

        /// <summary>
        /// No CallingConvention is given here, so the Winapi default applies; the IAP data is
        /// marshaled as an ANSI string.
        /// </summary>
        [DllImport(DllName, EntryPoint = "WCH55x_FlashProgramB", CharSet = CharSet.Ansi)]
        public static extern bool WCH55x_FlashProgramB(uint iIndex, IntPtr UserFileDataBuf, uint UserFileDataLen, byte UserFileDateType, string IAPFileDataBuf, uint IAPFileDataLen, byte IAPFileDateType);

        [DllImport(DllName, EntryPoint = "WCH55x_FlashVerifyB", CallingConvention = CallingConvention.StdCall)]
        public static extern bool WCH55x_FlashVerifyB(uint index, IntPtr userFileDataBuf, uint userFileDataLen, byte userFileDateType, [MarshalAs(UnmanagedType.LPStr)] string iapFileDataBuf, uint iapFileDataLen, byte iapFileDateType);

        /// <summary>
        /// The array goes out as a pointer to its first element, so it must be large enough for
        /// what the native call writes; readLen is passed by reference and may be updated.
        /// </summary>
        [DllImport(DllName, EntryPoint = "WCH55x_ReadDataFlash", CallingConvention = CallingConvention.StdCall)]
        public static extern bool WCH55x_ReadDataFlash(uint index, uint startAddr, ref uint readLen, [MarshalAs(UnmanagedType.LPArray)] byte[] dataBuf);

        [DllImport(DllName, EntryPoint = "WCH55x_WriteDataFlash", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern bool WCH55x_WriteDataFlash(uint iIndex, uint StartAddr, ref uint oWriteLen, string DataBuf, bool bIsErase);

        /// <summary>
        /// This overload shares its entry point with the string version above and takes raw bytes
        /// instead.
        /// </summary>
        [DllImport(DllName, EntryPoint = "WCH55x_WriteDataFlash", CallingConvention = CallingConvention.StdCall)]
        public static extern bool WCH55x_WriteDataFlash(uint index, uint startAddr, ref uint writeLen, [MarshalAs(UnmanagedType.LPArray)] byte[] dataBuf, bool isErase);

        [DllImport(DllName, EntryPoint = "WCH55x_IspRemoveProtect", CallingConvention = CallingConvention.StdCall)]
        public static extern bool WCH55x_IspRemoveProtect(uint index);

        [DllImport(DllName, EntryPoint = "WCH55x_IspSumilat", CallingConvention = CallingConvention.StdCall)]
        public static extern bool WCH55x_IspSumilat(uint index);
    }
}
