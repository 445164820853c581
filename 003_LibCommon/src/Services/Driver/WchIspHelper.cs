/*
 * Drives a CH55x-series in-system programming library: it keeps one static option block, polls for
 * connected devices and writes a firmware file to the first device found. CH55x_SetIspOption
 * rebuilds IspOption from the static settings (MCU type, chip series, boot pin, data-flash
 * clearing) and hands it to the native library. The set* methods change one setting and reapply
 * it, and both enumeration and download reapply it before they start. EnumIspDeviceProc stores the
 * device count and the first device record in static fields, which ISPFlashDnThread_CH55xUSB then
 * uses. The connect, stop and download flags are shared between the polling loop and the download,
 * and AddListen and RemoveListen reset or set them.
 */
using LibCommon.Common.Lib;
using LibCommon.Model;
using LibCommon.Utils;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Runtime.InteropServices;
using static LibCommon.Common.Lib.WCH55xISPDLL;

namespace LibCommon.Services.Driver
{
    public class WchIspHelper
    {
        public static bool AfxIspIsRunning = false;
        public static bool AfxIspDevIsChanged = false;
        public static bool AfxAutoDnAfterPlug = true;
        /// <summary>
        /// Rebuilt field by field on every CH55x_SetIspOption call, so direct edits to it are
        /// overwritten there.
        /// </summary>
        public static CH55xIspOptionS IspOption = new CH55xIspOptionS();
        public const int MAX_ISPDEV_NUM = 16;

        public static Isp55xDevInforS[] oAfxDnDev = new Isp55xDevInforS[MAX_ISPDEV_NUM];
        public static Isp55xDevInforS[] mIsp55xDevInforS = new Isp55xDevInforS[16];
        private delegate bool WriteFlashProgramDelegate(uint index, IntPtr pDataBuf, uint uOutFileLen);
        /// <summary>
        /// Holds the first device record from the latest enumeration; its Index selects the device
        /// that gets flashed.
        /// </summary>
        public static Isp55xDevInforS curIsp55xDevInfor = new Isp55xDevInforS();
        /// <summary>
        /// IspMcuType, IsClearDataFlash, BootPinNum and IspChipSeries are the inputs that
        /// CH55x_SetIspOption copies into IspOption.
        /// </summary>
        public static byte IspMcuType = (byte)0x82;
        public static bool IsClearDataFlash = false;
        public static byte BootPinNum = 0;
        public static byte IspChipSeries = 0x06;
        public static uint LastSerPortSel = 0;
        /// <summary>
        /// Device count from the last WCH55x_EnumDevices call; a download returns -2 while this is
        /// 0.
        /// </summary>
        public static uint AfxDnDevCnt = 0;
        /// <summary>
        /// Counters incremented after each flash the library reports as succeeded or failed;
        /// nothing here resets them.
        /// </summary>
        public static uint AfxIspDnSuccCnt = 0;
        public static uint AfxIspDnErrCnt = 0;
        public static bool downLoadStatus = false;

        /// <summary>
        /// Set once a device with an Index of at most 20 is found. While it is set,
        /// EnumIspDeviceProc returns null at its next check. AddListen clears it.
        /// </summary>
        public static bool connectStatus = false;

        public static bool StopProcThread = false;

        public static bool IsDownloading = false;
        /// <summary>
        /// 设备是否变动
        /// </summary>
        public static bool IsDeviceChanged = false;
        /// <summary>
        /// 是否在准备开始下载
        /// </summary>
        public static bool IsStartDownload = false;
        /// <summary>
        /// Logs the marshalled sizes of the three interop structures, which must match the layouts
        /// the native library reads, then applies the option block once.
        /// </summary>
        public static void Initialize()
        {
            Isp55xDevInforS tmp1;
            tmp1 = new Isp55xDevInforS();
            uint dev55xSize = (uint)Marshal.SizeOf(tmp1);
            Utils.FLog.d("Isp55xDevInforS size:" + dev55xSize);

            CHIP_INFOEX tmp2;
            tmp2 = new CHIP_INFOEX();
            uint chipInfoSize = (uint)Marshal.SizeOf(tmp2);
            Utils.FLog.d("CHIP_INFOEX size:" + chipInfoSize);


            CH55xIspOptionS tmp3;
            tmp3 = new CH55xIspOptionS();
            uint spotOptionSize = (uint)Marshal.SizeOf(tmp3);
            Utils.FLog.d("CH55xIspOptionS size:" + spotOptionSize);

            if (!CH55x_SetIspOption())
            {
                Utils.FLog.d("CH55x_SetIspOption init failed");
                return;
            }
        }


        /// <summary>
        /// Runs EnumIspDeviceProc on its own thread; the device it returns is discarded.
        /// </summary>
        public static void StartEnumIspDeviceProcThread()
        {
            new System.Threading.Thread(o => EnumIspDeviceProc()).Start();
        }

        /// <summary>
        /// ISP设备枚举处理过程
        /// </summary>
        /// <returns></returns>
        public static FDGDeviceFirmware EnumIspDeviceProc()
        {
            // Polls once a second. It returns null as soon as a device is already connected,
            // polling is stopped, a download is running or about to start, or the options cannot
            // be applied. It returns a connected FDGDeviceFirmware once a usable device is found,
            // and otherwise keeps polling.
            while (true)
            {
                System.Threading.Thread.Sleep(1000);
                if (connectStatus)
                {
                    return null;
                }
                if (StopProcThread)
                {
                    return null;
                }
                FLog.d("EnumIspDeviceProc");
                if (IsDownloading)
                {
                    FLog.d("IsDownloading:" + IsDownloading);
                    return null;
                }
                if (IsStartDownload)
                {
                    FLog.d("IsStartDownload:" + IsStartDownload);
                    return null;
                }


                if (!CH55x_SetIspOption())
                {
                    Utils.FLog.d("CH55x_SetIspOption init failed");
                    return null;
                }
                byte[] chipSeriesIdBuffer = new byte[512];
                byte[] pStatus = new byte[2];
                byte[] mDevInfoLen = new byte[2];
                bool firstIn = false;


                // Before enumeration, the address of a separately allocated record is written into
                // the first slot of the list buffer.
                IntPtr[] mArrIntptr = new IntPtr[1];
                mArrIntptr[0] = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Isp55xDevInforS)));
                IntPtr pDevList = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Isp55xDevInforS)) * 10);
                Marshal.Copy(mArrIntptr, 0, pDevList, 1);
                // The native call receives a buffer sized for 10 device records and is told 10
                // devices; the count it returns becomes the device total checked by
                // ISPFlashDnThread_CH55xUSB.
                AfxDnDevCnt = WCH55xISPDLL.WCH55x_EnumDevices(pDevList, 10, ref mDevInfoLen[0], ref pStatus[0], ref firstIn);

                Utils.FLog.d("AfxDnDevCnt:" + AfxDnDevCnt);
                Utils.FLog.d($"Isp55xDevInforS 结构体大小: {Marshal.SizeOf(default(Isp55xDevInforS))}");
                Utils.FLog.d($"CHIP_INFOEX 结构体大小: {Marshal.SizeOf(default(CHIP_INFOEX))}");
                Utils.FLog.d($"CH55xIspOptionS 结构体大小: {Marshal.SizeOf(default(CH55xIspOptionS))}");
                // With no device, the list buffer is freed and a not-connected result is built,
                // then dropped, and the loop polls again.
                if (AfxDnDevCnt <= 0)
                {
                    Marshal.FreeHGlobal(pDevList);
                    connectStatus = false;
                    FDGDeviceFirmware firmware = new FDGDeviceFirmware();
                    firmware.ConnectStatusString = "设备未连接";
                    firmware.IsConnect = false;
                 
                }
                else if (AfxDnDevCnt > 0)
                {
                    Utils.FLog.d("found device");
                    curIsp55xDevInfor = (Isp55xDevInforS)Marshal.PtrToStructure(pDevList, typeof(Isp55xDevInforS));
                    // A device whose Index is above 20 is not treated as connected, the same limit
                    // WriteFlashProgram applies; the loop then polls again.
                    if (curIsp55xDevInfor.Index <= 20)
                    {
                        connectStatus = true;
                    }

                    if (connectStatus)
                    {

                        FDGDeviceFirmware firmware = new FDGDeviceFirmware();
                        firmware.ConnectStatusString = "连接成功";
                        firmware.IsConnect = true;
                        Marshal.FreeHGlobal(pDevList);
                        return firmware;
                    }
                   
                }


            }

        }

        /// <summary>
        /// ISP下载线程处理
        /// </summary>
        /// <returns></returns>
        public static int ISPFlashDnThread_CH55xUSB(String fullPath)
        {

            // Setting both flags makes a running EnumIspDeviceProc return at its next check.
            // Return codes: -1 options not applied, -2 no device or unprotect failed, -4
            // data-flash clear failed, -6 exception from the flash call, -5 flash failed, 1
            // success.
            IsDownloading = true;
            IsStartDownload = true;

            AfxIspIsRunning = true;
            int retCode;
            if (!CH55x_SetIspOption())
            {
                retCode = -1;
                FLog.d("CH55x_SetIspOption error");
                return retCode;
            }

            // Only the first device is handled. With AfxDnDevCnt still 0, as before any
            // enumeration, this returns -2.
            uint index = 0;
            if (index >= AfxDnDevCnt)
            {
                retCode = -2;
                return retCode;
            }
            // Protection is removed first only for chip series 4; if that fails, the download
            // returns -2.
            if (IspOption.IspMcuSeries == 4)
            {
                if (!WCH55x_IspRemoveProtect(index))
                {
                    retCode = -2;
                    FLog.d("设备解保护失败!");
                    return retCode;
                }
            }
            Isp55xDevInforS devStatus = curIsp55xDevInfor;
            uint dataLength = 1024 * 1024;
            // When the option is set, data flash is cleared before programming; if clearing fails,
            // the download stops with -4.
            if (IspOption.IsClearDataFlash)
            {

                if (!WCH55xISPDLL.WCH55x_WriteDataFlash(devStatus.Index, 0, ref dataLength, "CLEAR", true))
                {
                    FLog.d("清空DataFlash失败...");
                    retCode = -4;
                    return retCode;
                }
                else
                {
                    FLog.d("清空DataFlash成功...");
                }
            }


            // The raw file bytes are copied into the buffer, and their count is passed as the
            // program length.
            byte[] hexData = File.ReadAllBytes(fullPath);
            uint fileLen = (uint)hexData.Length;
            FLog.d("fullPath:" + fullPath);
            IntPtr pHexData = Marshal.AllocHGlobal(hexData.Length);
            Marshal.Copy(hexData, 0, pHexData, hexData.Length);
            bool flashRes = false;
            // Only the native flash call is guarded. An exception there returns -6 without
            // touching the error counter.
            try
            {
                FLog.d("WCH55x_FlashProgramB IspOption:" + JsonConvert.SerializeObject(IspOption));
                flashRes = WCH55xISPDLL.WCH55x_FlashProgramB(devStatus.Index, pHexData, fileLen, 0, "", 0, 0);
            }
            catch (System.Exception ex)
            {
                retCode = -6;
                FLog.d("download error:" + retCode + " message:" + ex.Message+ " StackTrace:"+ ex.StackTrace);
                return retCode;
            }
            
            if (!flashRes)
            {
                AfxIspDnErrCnt++;
                retCode = -5;
                FLog.d("download error:"+ retCode);
            }
            else
            {
                retCode = 1;
                FLog.d("download success");
                AfxIspDnSuccCnt++;
            }
            // IsStartDownload stays set until AddListen clears it, so polling does not resume on
            // its own after a download.
            IsDownloading = false;

            return retCode;
        }

        /// <summary>
        /// Programs the device at index with the same fixed arguments as the download and refuses
        /// any index above 20. Its signature matches WriteFlashProgramDelegate.
        /// </summary>
        private static bool WriteFlashProgram(uint index, IntPtr pDataBuf, uint uOutFileLen)
        {
            FLog.d("WriteFlashProgram index:" + index + " pDataBuf:" + pDataBuf + " uOutFileLen:" + uOutFileLen);
            if (index > 20)
            {
                return false;
            }
            return WCH55xISPDLL.WCH55x_FlashProgramB(index, pDataBuf, uOutFileLen, 0, "", 0, 0);
        }

        #region 刷机相关

        /// <summary>
        /// Copies the static settings and a fixed set of flags into IspOption, marshals it into
        /// unmanaged memory and passes the pointer to WCH55x_SetIspOptionPtr. The result is true
        /// whether the native call returns true or false; only an exception makes it false.
        /// </summary>
        public static bool CH55x_SetIspOption()
        {
            byte[] mStrBaudRate = new byte[64];
            byte[] mStrOptDir = new byte[260];
            bool bOK = false;

            IspOption.IspMcuType = IspMcuType;
            IspOption.IspMcuSeries = IspChipSeries;
            IspOption.IspInterface = 0;
            IspOption.IsMcuResetAfterIsp = true;
            IspOption.IsEnableLongRest = false;
            IspOption.IsEnableResetPin = false;
            IspOption.IsXtOscStrong = false;
            IspOption.IsEnableP0PullUp = true;
            IspOption.IsEnableIAP = false;
            IspOption.IAPStartAddr = 0;
            IspOption.IsEnableUsbPnpNotify = false;
            IspOption.BootPinNum = BootPinNum;
            IspOption.IsNoKeyDnAtSer = false;
            IspOption.IsClearDataFlash = IsClearDataFlash;
            IspOption.IsBootLoader = true;
            IspOption.IsCodeProtect = true;
            IspOption.IsEnableCfgBuf64K = false;
            IspOption.EnableIce = false;
            IspOption.IsSetDevIP = false;
            IspOption.LV_RST_VOL = 0x00;
            IspOption.IsUsbdMode = false;
            IspOption.IsStopRst = false;
            IspOption.IsStandbyRst = false;
            IspOption.IsUsbdPu = false;
            IspOption.IsIwdgSw = false;
            IspOption.IsEraseAllCFlash = true;

            IspOption.Baud = new byte[4];
            IspOption.Baud[0] = (byte)0x40;
            IspOption.Baud[1] = (byte)0x42;
            IspOption.Baud[2] = (byte)0x0F;
            IspOption.Baud[3] = (byte)0x00;
            // For series 0 with an MCU type of 3 or below, the oscillator, P0 pull-up and IAP
            // flags are forced off.
            if (IspOption.IspMcuSeries == 0 && IspOption.IspMcuType <= 3)
            {
                IspOption.IsXtOscStrong = false;
                IspOption.IsEnableP0PullUp = false;
                IspOption.IsFirstRunIAP = false;
                IspOption.IsEnableIAP = false;//没有IAP功能 强制不启用IAP功能
            }
            if (IspOption.IspInterface == 1)
            {
                IspOption.IsEnableUsbPnpNotify = false;
            }
            // The buffer is sized by Marshal.SizeOf, which gives the unmanaged layout the native
            // function reads rather than the managed size.
            IntPtr pIspOption = Marshal.AllocHGlobal(Marshal.SizeOf<CH55xIspOptionS>(IspOption));
            Marshal.StructureToPtr(IspOption, pIspOption, false);
            try
            {
                if (WCH55xISPDLL.WCH55x_SetIspOptionPtr(pIspOption))
                {
                    bOK = true;
                }
                else
                {
                    bOK = true; //设置为False时可能不会如何操作,暂时强制设置成true
                }
            }
            catch
            {
                return false;
            }

            return bOK;
        }

        /// <summary>
        /// Each setter stores one setting, reapplies the whole option block and returns the result
        /// of that call.
        /// </summary>
        public static bool setIspMcuType(byte mcuType)
        {
            IspMcuType = mcuType;
            return CH55x_SetIspOption();
        }
        public static bool setIsClearDataFlash(bool isClearDataFlash)
        {
            IsClearDataFlash = isClearDataFlash;
            return CH55x_SetIspOption();
        }
        public static bool setBootPinNum(byte bootPinNum)
        {
            BootPinNum = bootPinNum;
            return CH55x_SetIspOption();
        }
        public static bool setIspChipSeries(byte ChipSeries)
        {
            IspChipSeries = ChipSeries;
            return CH55x_SetIspOption();
        }
        /// <summary>
        /// Marks a download as starting and stops polling, so EnumIspDeviceProc returns null at its
        /// next check.
        /// </summary>
        public static void RemoveListen()
        {
            IsStartDownload = true;
            StopProcThread = true;
        }
        /// <summary>
        /// Clears every flag that makes EnumIspDeviceProc return early, so a new polling run keeps
        /// searching for a device.
        /// </summary>
        public static void AddListen()
        {
            IsStartDownload = false;
            IsDownloading = false;
            connectStatus = false;
            StopProcThread = false;
        }
        #endregion
    }
}
