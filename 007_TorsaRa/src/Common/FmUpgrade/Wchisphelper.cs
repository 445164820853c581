/*
 * Drives firmware download to a USB ISP device through native WCH55xISPDLL calls, keeping all
 * state in static fields shared by every caller. CH55x_SetIspOption rebuilds the option struct
 * from the static settings and hands it to the native library; each setter changes one setting and
 * repeats that push. EnumIspDeviceProc polls until a device connects or a flag ends it, recording
 * the device count and first device's info, which ISPFlashDnThread_CH55xUSB needs, so enumeration
 * must succeed first. RemoveListen and AddListen flip the flags that stop or allow polling.
 */
using LibCommon.Utils;
using Newtonsoft.Json;
using System.IO;
using System.Runtime.InteropServices;

namespace TorsaRa.Common.FmUpgrade;
internal class WchIspHelper
{
    private delegate bool WriteFlashProgramDelegate(uint index, IntPtr pDataBuf, uint uOutFileLen);

    public static bool AfxIspIsRunning = false;
    public static bool AfxIspDevIsChanged = false;
    public static bool AfxAutoDnAfterPlug = true;

    /// <summary>
    /// One shared option struct; CH55x_SetIspOption overwrites its fields on every call, and the
    /// download reads IspMcuSeries and IsClearDataFlash from it.
    /// </summary>
    public static CH55xIspOptionS IspOption = new CH55xIspOptionS();
    public static Isp55xDevInforS[] oAfxDnDev = new Isp55xDevInforS[WchIspHelper.MAX_ISPDEV_NUM];
    public static Isp55xDevInforS[] mIsp55xDevInforS = new Isp55xDevInforS[WchIspHelper.MAX_ISPDEV_NUM];
    /// <summary>
    /// Holds the first device found by the last successful enumeration; the download programs its
    /// Index.
    /// </summary>
    public static Isp55xDevInforS curIsp55xDevInfor = new Isp55xDevInforS();

    /// <summary>
    /// These four settings are copied into IspOption on each CH55x_SetIspOption call and are
    /// changed through the set methods below.
    /// </summary>
    public static byte IspMcuType = 130;
    public static bool IsClearDataFlash = false;
    public static byte BootPinNum = 0;
    public static byte IspChipSeries = 6;
    public static uint LastSerPortSel = 0;
    /// <summary>
    /// Device count from the last enumeration pass; a download proceeds only when it is above zero.
    /// </summary>
    public static uint AfxDnDevCnt = 0;
    public static uint AfxIspDnSuccCnt = 0;
    public static uint AfxIspDnErrCnt = 0;

    public static bool downLoadStatus = false;
    /// <summary>
    /// True ends the polling loop; set when enumeration finds a device with Index 20 or less,
    /// cleared by a failed download and by AddListen.
    /// </summary>
    public static bool connectStatus = false;
    public static bool IsDownloading = false;
    public static bool StopProcThread = false;
    public static bool IsDeviceChanged = false;
    public static bool IsStartDownload = false;
    public const int MAX_ISPDEV_NUM = 16;
    /// <summary>
    /// Logs the marshaled sizes of three native structs and pushes the options once; a failed push
    /// is only logged.
    /// </summary>
    public static void Initialize()
    {
        Isp55xDevInforS dev = new Isp55xDevInforS();
        FLog.d("Isp55xDevInforS size:" + Marshal.SizeOf(dev).ToString());

        CHIP_INFOEX chipinfoex = new CHIP_INFOEX();
        FLog.d("CHIP_INFOEX size:" + Marshal.SizeOf(chipinfoex).ToString());
        CH55xIspOptionS IspOption1 = new CH55xIspOptionS();
        FLog.d("CH55xIspOptionS size:" + Marshal.SizeOf(IspOption1).ToString());
        if (!CH55x_SetIspOption())
        {
            FLog.d("CH55x_SetIspOption init failed");
        }
    }


    public static void StartEnumIspDeviceProcThread()
    {
        // A plain new Thread is a foreground thread, so it keeps the process alive until the loop
        // returns; the returned device is discarded, and callers see the outcome through
        // connectStatus and curIsp55xDevInfor.
        new Thread(o =>
        {
            EnumIspDeviceProc();
        }).Start();
    }
    public static LibCommon.Model.FDGDeviceFirmware? EnumIspDeviceProc()
    {
        // Each pass sleeps one second before checking the exit flags, so RemoveListen or a
        // download takes effect within about a second.
        while (true)
        {
            Thread.Sleep(1000);
            FLog.d("EnumIspDeviceProc");
            if (connectStatus) return null;
            if (StopProcThread) return null;
            if (IsDownloading)
            {
                FLog.d("IsDownloading:" +  IsDownloading.ToString());
                return null;
            }
            if (IsStartDownload)
            {
                FLog.d("IsStartDownload:" +  IsStartDownload.ToString());
                return null;
            }

            // Options are pushed again on each pass, so setter changes apply to the next
            // enumeration.
            if (!WchIspHelper.CH55x_SetIspOption())
            {
                FLog.d("CH55x_SetIspOption init failed");
                return null;
            }
            uint num;
            byte[] devNameBuffer = new byte[512];
            byte[] wchId = new byte[2];
            byte[] wchPid = new byte[2];
            bool supportHsUsb = false;

            // The address of a separately allocated struct buffer is written into the first bytes
            // of a block sized for ten structs, and that block goes to WCH55x_EnumDevices with a
            // capacity of 10.
            IntPtr[] intPtrs = new IntPtr[1] { Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Isp55xDevInforS))) };
            IntPtr dev = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Isp55xDevInforS)) * 10);
            Marshal.Copy(intPtrs, 0, dev, 1);
            AfxDnDevCnt = WCH55xISPDLL.WCH55x_EnumDevices(dev, 10, ref wchId[0], ref wchPid[0], ref supportHsUsb);
            FLog.d("AfxDnDevCnt:" + AfxDnDevCnt.ToString());
            
            // With no device, connectStatus is cleared and the loop polls again.
            if (AfxDnDevCnt == 0)
            {
                Marshal.FreeHGlobal(dev);
                connectStatus = false;
                var device = new LibCommon.Model.FDGDeviceFirmware();
                device.ConnectStatusString = "设备未连接";
                device.IsConnect = false;
            }
            else if (AfxDnDevCnt != 0)
            {
                FLog.d("found device");
                curIsp55xDevInfor = (Isp55xDevInforS)Marshal.PtrToStructure(dev, typeof(Isp55xDevInforS));
                // Index 20 or less counts as connected, the same limit WriteFlashProgram enforces.
                // Example: Index 3 returns a connected device; Index 25 leaves connectStatus false
                // and the loop polls again.
                if (curIsp55xDevInfor.Index <= 20)
                {
                    connectStatus = true;
                }
                if (connectStatus)
                {
                    var device = new LibCommon.Model.FDGDeviceFirmware();
                    device.ConnectStatusString = "连接成功";
                    device.IsConnect = true;
                    Marshal.FreeHGlobal(dev);
                    return device;
                }
            }

        }
    }
    /// <summary>
    /// Setting IsDownloading and IsStartDownload first makes a running enumeration loop return on
    /// its next pass. Results: 1 success, -1 when CH55x_SetIspOption returns false, -2 unprotect
    /// failed or no device enumerated, -4 data flash clear failed, -5 programming returned false,
    /// -6 programming threw.
    /// </summary>
    public static int ISPFlashDnThread_CH55xUSB(string fullPath)
    {
        IsDownloading = true;
        IsStartDownload = true;
        AfxIspIsRunning = true;
        int res;
        if (!WchIspHelper.CH55x_SetIspOption())
        {
            res = -1;  // 驱动构建失败
            FLog.d("CH55x_SetIspOption error");
            return res;
        }
        // Only index 0 is checked against AfxDnDevCnt, so only the first enumerated device can be
        // programmed.
        uint index =0;//当前仅支持1个设备
        if (index < AfxDnDevCnt)
        {
            // For chip series 4, protection on device 0 is removed before anything is written.
            if (IspOption.IspMcuSeries == 4)
            {
                if (!WCH55xISPDLL.WCH55x_IspRemoveProtect(index))
                {
                    res = -2;
                    FLog.d("设备解保护失败!");
                    return res;
                }
            }

            Isp55xDevInforS devInfor = curIsp55xDevInfor;
            // Passed by reference, so the native call may change it; the value is not read
            // afterwards.
            uint lDataLen = 1048576u;
               
            // Reflects the static IsClearDataFlash, copied into IspOption by the
            // CH55x_SetIspOption call at the start of this method.
            if (IspOption.IsClearDataFlash)
            {
                if (!WCH55xISPDLL.WCH55x_WriteDataFlash(devInfor.Index, 0u, ref lDataLen, "CLEAR", true))
                {

                    FLog.d("清空DataFlash失败...");
                    res = -4;
                    return res;
                }
                else
                {
                    FLog.d("清空DataFlash成功...");

                }
                
            }

            // The raw file bytes are copied into the buffer, and their count is passed as the
            // program length.
            byte[] fileData = File.ReadAllBytes(fullPath);
            uint num3 = (uint)fileData.Length;
           
            FLog.d("fullPath:"+fullPath);
            IntPtr pDataBuf = Marshal.AllocHGlobal(fileData.Length);
            Marshal.Copy(fileData, 0, pDataBuf, fileData.Length);
            bool connStatus = false;
            try
            {
                FLog.d("WCH55x_FlashProgramB IspOption:" + Newtonsoft.Json.JsonConvert.SerializeObject(IspOption));

                {
                    // Programs the device by the Index recorded during enumeration rather than the
                    // local index 0.
                    connStatus = WCH55xISPDLL.WCH55x_FlashProgramB(devInfor.Index, pDataBuf, num3, 0, "", 0u, 0);

                }
               
            }
            catch (Exception ex)
            {

                // The exception is logged locally and reported through SendLogToServer before
                // returning -6.
                FLog.LogException(ex);
                Common.Utils.ALiErrLogUtils.SendLogToServer(ex);
                res = -6;
                FLog.d("download error:" + res.ToString()+ " message:"+ex.Message + " StackTrace:" + ex.StackTrace);
                return res;
            }
            finally
            {
            }

            if (!connStatus)
            {
                FLog.d("download error");
                // A failed write clears connectStatus so a restarted enumeration loop can detect
                // the device again.
                AfxIspDnErrCnt++;
                connectStatus = false;
                res = -5;
                
            }
            else
            {
                res = 1;
                FLog.d("download success");
                AfxIspDnSuccCnt++;
               
            }
            // Only IsDownloading is cleared here; IsStartDownload stays true until AddListen, so a
            // new enumeration loop still returns at once.
            IsDownloading = false;
            return res;
        }
        res = -2;
        return res;
    }
    /// <summary>
    /// Rejects an index above 20, matching the enumeration limit, then calls the same programming
    /// routine as the download.
    /// </summary>
    private static bool WriteFlashProgram(uint index, IntPtr pDataBuf, uint uOutFileLen)
    {
            FLog.d("WriteFlashProgram index:" + index.ToString() + " pDataBuf:" + pDataBuf.ToString() + " uOutFileLen:" + uOutFileLen.ToString());
            if (index > 20)
            {
                return false;
            }
            else
            {
                return WCH55xISPDLL.WCH55x_FlashProgramB(index, pDataBuf, uOutFileLen, 0, "", 0u, 0);
            }
            
    }

    /// <summary>
    /// Rebuilds every option on each call, taking MCU type, chip series, boot pin and
    /// clear-data-flash from the statics, then marshals the struct to unmanaged memory for
    /// WCH55x_SetIspOptionPtr. The native result does not change the return value; only an
    /// exception returns false.
    /// </summary>
    public static bool CH55x_SetIspOption()
    {
        byte[] arrayPath = new byte[64];
        byte[] arrayFirm = new byte[260];
        bool ret = false;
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
        IspOption.LV_RST_VOL = 0;
        IspOption.IsUsbdMode = false;
        IspOption.IsStopRst = false;
        IspOption.IsStandbyRst = false;
        IspOption.IsUsbdPu = false;
        IspOption.IsIwdgSw = false;
        IspOption.IsEraseAllCFlash = true;
        IspOption.Baud = new byte[4]
        {
            64,
             66,
             15,
             0
        };
        // Applies when the series set through setIspChipSeries is 0 and the MCU type is 3 or less;
        // these four options are then forced off.
        if (IspOption.IspMcuSeries == 0)
        {
            if (IspOption.IspMcuType <= 3)
            {
                IspOption.IsXtOscStrong = false;
                IspOption.IsEnableP0PullUp = false;
                IspOption.IsFirstRunIAP = false;
                IspOption.IsEnableIAP = false;
            }
        }
        if (IspOption.IspInterface == 1)
        {
            IspOption.IsEnableUsbPnpNotify = false;
        }
        
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf<CH55xIspOptionS>(IspOption));
        Marshal.StructureToPtr<CH55xIspOptionS>(IspOption, ptr, false);
        try
        {
            if (WCH55xISPDLL.WCH55x_SetIspOptionPtr(ptr))
            {
               
                ret = true;
            }
            else
            {
                ret = true;
            }
               
                
        }
        catch (Exception ex)
        {
            FLog.LogException(ex);
            Common.Utils.ALiErrLogUtils.SendLogToServer(ex);
            return false;
        }
        return ret;
    }

    /// <summary>
    /// Each setter stores its value and re-pushes the whole option set, returning
    /// CH55x_SetIspOption's result.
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
    /// Makes a running enumeration loop return null on its next pass; AddListen clears these flags
    /// plus connectStatus and IsDownloading so a new loop polls until a device connects.
    /// </summary>
    public static void RemoveListen()
    {
        IsStartDownload = true;
        StopProcThread = true;
    }
    public static void AddListen()
    {
        IsStartDownload = false;
        IsDownloading = false;
        connectStatus = false;
        StopProcThread = false;
    }
}
