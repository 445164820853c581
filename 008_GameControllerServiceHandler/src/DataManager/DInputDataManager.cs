/*
 * Parses HID input reports from a DInput gamepad link and sends commands back over the matching
 * HID stream. CallbackDataReceive stores each report in the static eReport and ReportIndex, checks
 * that its id is registered in gFdgDeviceDic, and routes it by header bytes; ResolveUsbData then
 * dispatches on bytes 3, 4 and 15 to handlers that update the device entry and raise notices.
 * Config and LED reads arrive as numbered packets that are placed by position into a byte array
 * and parsed when the final packet id arrives. Writes send one packet at a time, advancing on each
 * acknowledgement and resending on a timer. SendByteArray picks its stream from eReport, so every
 * command goes to the device that sent the latest report.
 */
using GameController.ServiceHandler.Service;
using GameController.ServiceHandler.Service.Protocol;
using HidSharp;
using LibCommon;
using LibCommon.Command;
using LibCommon.Common.Delegate;
using LibCommon.Config;
using LibCommon.Model;
using LibCommon.Model.ProtocolModel;
using LibCommon.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GameController.ServiceHandler.DataManager
{
    /// <summary>
    /// Shared singleton (see GetCurrentInstance) whose fields carry the state of the current read
    /// and the current write batch; because the buffers and indices are single fields, only one
    /// config read and one write batch can be tracked at a time.
    /// </summary>
    public class DInputDataManager : UsbDataManager,IUsbDataManager
    {
        /// <summary>
        /// Backing field for GetCurrentInstance; static entry points such as WriteFlash and
        /// BuildDataAndWrite reach the instance only through that method.
        /// </summary>
        public static DInputDataManager? instance;
        public static DeviceStream? deviceStream;
        /// <summary>
        /// Last report passed to CallbackDataReceive. Handlers read eReport.reportID to find their
        /// device entry, and SendByteArray uses it to choose the HID stream, so it must be set
        /// before any handler or send runs.
        /// </summary>
        public static Report? eReport;
        /// <summary>
        /// Report id used to index gFdgDeviceDic; set by CallbackDataReceive for each report and by
        /// UpdateFDGInfo when a device is registered.
        /// </summary>
        public static int ReportIndex = 0;
        /// <summary>
        /// Target of the config read in progress: ReadGamePadConfig and ReadNewLedConfig set it,
        /// and the read handlers fill its ConfigBean when the final packet arrives.
        /// </summary>
        public static GamepadConfigReport CurrentGamepadConfig;
        /// <summary>
        /// Called with 100 when a write batch completes. Each WriteGamePadConfig call replaces it,
        /// which is how a completion callback can chain the next batch.
        /// </summary>
        private IDelegateCallback? WriteConfigCallback;
        /// <summary>
        /// Holds a reference to the buffer last passed to ResolveUsbData; the array is not copied.
        /// </summary>
        public byte[] LastDinputBuffer = new byte[32];
        /// <summary>
        /// Packets of the batch being written, each sent as one HID output report; cleared when the
        /// batch ends.
        /// </summary>
        private List<List<byte>> FullConfigList = new List<List<byte>>();
        /// <summary>
        /// Index of the packet that was last sent and is awaiting acknowledgement.
        /// </summary>
        private int CurrentWPIndex = 0;
        /// <summary>
        /// Id of the last packet of a config read: ids 0 to PackageLength each carry up to ten
        /// bytes, so the buffer holds (PackageLength + 1) * 10 bytes. HandleGamePadInfo and
        /// UpdateTempListByte change it, and the one value is shared by all devices.
        /// </summary>
        public static byte PackageLength = Constant.PackLength;
        /// <summary>
        /// Id of the last packet of an LED config read, checked by HandleLEDConfigReadCB and
        /// UpdateLEDTempListByte.
        /// </summary>
        public static byte LEDPackageLength = Constant.LedPackLengthNew;
        /// <summary>
        /// Index of the last packet in FullConfigList, i.e. Count - 1.
        /// </summary>
        static int FullPackageCount = 0;
        /// <summary>
        /// Packet id from the latest write acknowledgement; -1 until the first one arrives.
        /// </summary>
        static int ReadPackageId = -1;
        /// <summary>
        /// Created on demand by GetExtChipInfo and filled in place by HanderExtensionChipInfo; one
        /// object is shared by all report ids.
        /// </summary>
        private FDGDeviceExtChipInfo? mOBTAROExtChipInfo = default;

        /// <summary>
        /// True from the start of a write batch until its end is acknowledged; WriteFlash and
        /// BuildDataAndWrite refuse to start while it is set, but WriteGamePadConfig itself does
        /// not check it.
        /// </summary>
        public bool IsWriting = false;
        /// <summary>
        /// Set false when WriteFlash starts and true when its batch reports 100.
        /// </summary>
        public static bool IsWriteFlashSuccess = false;
        public bool IsReading = false;
        /// <summary>
        /// Gate for HandleLEDConfigReadCB: set just before the LED read command is sent and cleared
        /// when the final LED packet arrives.
        /// </summary>
        public bool IsLEDReading = false;
        /// <summary>
        /// Chooses ReadConfigOnlyCFGIDCB over ReadConfigCB when a read completes; only the
        /// two-argument ReadGamePadConfig sets it, so its value persists into later reads.
        /// </summary>
        public bool IsOnlyReadCFGID = false;
        /// <summary>
        /// Makes BuildDataAndWrite report success at most once per apply, across its chained
        /// callbacks.
        /// </summary>
        private static bool IsSuccessNotify = false;
        /// <summary>
        /// Positional buffer: packet n's bytes go to offset n * 10 onwards, so packets may arrive
        /// in any order; this array, not the list, is what gets parsed.
        /// </summary>
        public byte[] TempConfigArrByte;
        /// <summary>
        /// Same positional buffer for LED config packets.
        /// </summary>
        public byte[] TempLEDConfigArrByte;
        /// <summary>
        /// Packet index at the last send; ResendDataPacket compares it with CurrentWPIndex to tell
        /// whether an acknowledgement has moved the batch on.
        /// </summary>
        private int currentIndex = 0;
        /// <summary>
        /// Bytes in arrival order; only its count is tested before it is replaced by a copy of
        /// TempConfigArrByte.
        /// </summary>
        public List<byte> TempConfigListByte = new List<byte>();
        public List<byte> TempLEDConfigListByte = new List<byte>();
      

        public DInputDataManager() 
        {
           
        }
        /// <summary>
        /// Creates the instance on the first call and returns the same one on every later call.
        /// </summary>
        public static DInputDataManager GetCurrentInstance()
        {
            if (instance == null)
            {
                instance = new DInputDataManager();
            }

            return instance;
        }

        /*
         * 回调参数：e（report)ReportId
         * 将回调数据,根据数据类型进行业务处理
         */
        public bool CallbackDataReceive(Report e)
        {
            try
            {
                    // Stored before the id check, so even a report that is rejected below becomes
                    // the target of later SendByteArray calls and handler lookups.
                    eReport = e;
                    ReportIndex = eReport.reportID;
                    byte[] recBuf = e.reportBuff;

                    // Reports from a report id with no registered device entry are dropped, and
                    // false is returned. The handlers below index gFdgDeviceDic without
                    // checking again, so this guard must stay first.
                    if (!gFdgDeviceDic.ContainsKey(ReportIndex))
                    {
                        FLog.d($"error error!!!!");
                        return false;
                    }

                    //优先处理猫抓实时数据
                    if (IsOpenKeyMouFunc && recBuf[0] == 0x04 && recBuf[1] == 0xFE)
                    {
                        // The header checks below are separate ifs rather than a chain, so one
                        // buffer may be handled by several of them.
                        KeyMouDataParse.ParseDInputData(recBuf);
                    }

                    //接收器返回 双摇杆调试模式反馈值
                    if (recBuf[0] == 0x04 && recBuf[1] == 0xFF && recBuf[2] == 0xF0)
                    {
                        // All three header forms here go to ResolveUsbData, which dispatches
                        // further on bytes 3, 4 and 15.
                        ResolveUsbData(recBuf);
                    }
                    //接收器返回 双摇杆调试模式反馈值,passThrough
                    if (recBuf[0] == 0x04 && recBuf[1] == 0xF0 && recBuf[2] == 0xFF)
                    {
                        ResolveUsbData(recBuf);
                    }
                    //接收器返回 双摇杆调试模式反馈值
                    if (recBuf[0] == 0x04 && recBuf[1] == 0xF1 && recBuf[2] == 0xFF || (recBuf[0] == 0x04 && recBuf[1] == 0x23))
                    {
                        // && binds tighter than ||, so this matches 04 F1 FF as well as any buffer
                        // starting 04 23 whatever its third byte.
                        ResolveUsbData(recBuf);
                    }
                    //接收器返回 接收器版本
                    if (recBuf[0] == 0x04 && recBuf[1] == 0x11)
                    {
                        FLog.d($"接收器返回：接收器版本 回调" + DataUtils.ByteToHexString(recBuf));

                        // The version is read from bytes 2 and 3 of this report.
                        HandleDongleInfo(recBuf);
                    }



                    //如果侦听当前操作事件，则将操作事件类型数据分发到订阅的委托中
                    if (UsbDataManager.IsListenOperationData)
                    {
                        // Runs for every accepted report while listening is on, whether or not a
                        // branch above matched.
                        var info = DataUtils.DInputFormatOperateEventData(recBuf);
                        InvokeUsbData(info);
                    }
                

            }
            catch (Exception ex)
            {
                // A buffer too short for the indexes used above throws, and the exception is only
                // logged here; the method still returns true.
                FLog.d($"OnDataReceived exception:{ex.Message} stack trace:{ex.StackTrace}");
            }

            // True for every report with a registered id, even if no branch matched or a handler
            // threw.
            return true;

        }

        /// <summary>
        /// Checks run in a fixed order: bytes 3 and 4 equal to AA AC first, then byte 15 equal to
        /// EB or E5, and only if none match, the remaining checks. Unless the first check matches,
        /// byte 15 is read, so a buffer shorter than 16 bytes throws; CallbackDataReceive catches
        /// that.
        /// </summary>
        public void ResolveUsbData(byte[] recBuf)
        {
            // Used only for the device-info check against _ackCmdFlags below.
            string key = GetCmdKey(recBuf, true, true);

            LastDinputBuffer = recBuf;

            // The & 0xFF masks leave byte values unchanged.
            if ((recBuf[3] & 0xFF) == 0xAA && (recBuf[4] & 0xFF) == 0xAC)
            {
                FLog.d("接收器返回：配置Id：" + DataUtils.ByteToHexString(recBuf));
                HandleGamepadConfigId(recBuf);
            }
            else if ((recBuf[15] & 0xFF) == 0xEB)
            {
                FLog.d("接收器返回：手柄信息" + DataUtils.ByteToHexString(recBuf));
                HandleGamepadConfigReadCB(recBuf);
            }
            else if ((recBuf[15] & 0xFF) == 0xE5)
            {
                FLog.d("接收器返回：手柄信息" + DataUtils.ByteToHexString(recBuf));
                HandleLEDConfigReadCB(recBuf);
            }
            else
            {
                if (recBuf[0] == 0x04 && recBuf[1] == 0x11)
                {
                    FLog.d("接收器返回：接收器版本 回调" + DataUtils.ByteToHexString(recBuf));
                    HandleDongleInfo(recBuf);
                }
                // EA, E7 and 33 at byte 15 are all handled as write acknowledgements; these ifs
                // are not exclusive, so the same buffer continues into the checks that follow.
                if ((recBuf[15] & 0xFF) == 0xEA)
                {
                    HandleWriteGamepadConfigCBK(recBuf);
                }
                if ((recBuf[15] & 0xFF) == 0xE7)
                {
                    HandleWriteGamepadConfigCBK(recBuf);
                }
                if ((recBuf[15] & 0xFF) == 0x33)
                {
                    HandleWriteGamepadConfigCBK(recBuf);
                }
                if ((recBuf[15] & 0xFF) == 0xEC)
                {
                    // GetDeviceInfo sets this flag to false after sending, so a device-info reply
                    // is accepted when the flag is false or absent; the return then skips every
                    // remaining check.
                    if (!UsbDataManager._ackCmdFlags.TryGetValue(key, out var value) || !value)
                    {
                        FLog.d("接收器返回：手柄信息" + DataUtils.ByteToHexString(recBuf));
                        LibCommon.Utils.FLog.d("手柄信息");
                        HandleGamePadInfo(recBuf);
                        return;
                    }
                }

                // Only logged; no handler runs for this reply.
                if ((recBuf[0] & 0xFF) == 0x04 && recBuf[3] == 0xA0 && recBuf[4] == 0x02)
                {
                    FLog.d("接收器返回：扳机参数信息：" + DataUtils.ByteToHexString(recBuf));
                }
                else if ((recBuf[3] & 0xFF) == 0xF5 && recBuf[4] == 0x01 )
                {
                    FLog.d("接收器返回：手柄扩展信息" + DataUtils.ByteToHexString(recBuf));
                    HanderExtensionChipInfo(recBuf);
                }
                else if ((recBuf[3] & 0xFF) == 0xF2 && recBuf[4] == 0x03)
                {
                    FLog.d("接收器返回：屏幕状态栏信息," + DataUtils.ByteToHexString(recBuf));
                    HanderScreenInfo(recBuf);
                }
                else if ((recBuf[3] & 0xFF) == 0xF2 && recBuf[4] == 0x04 )
                {
                    FLog.d("接收器返回：屏幕休眠," + DataUtils.ByteToHexString(recBuf));
                    HanderScreenInfoSleepTime(recBuf);
                }
                else if ((recBuf[3] & 0xFF) == 0x60 && recBuf[4] == 0x02)
                {
                    // Turbo read: key id, trigger type and frequency follow the sub-command.
                    Service.Module.KeyBrustService.HandleBurstInfo(recBuf, 4);
                }
                else if ((recBuf[3] & 0xFF) == 0x50)
                {
                    // The handlers read the connect mode of FDGDeviceInfo: the pad that answered.
                    FDGDeviceInfo = gFdgDeviceDic[ReportIndex];
                    // The sub-command in byte 4 picks the handler; other values are ignored.
                    switch (recBuf[4])
                    {
                        case 0x03:
                            HandlerSaveFlashConfigCB(recBuf);
                            break;
                        case 0x02:
                            HandlerReadRandomIdCB(recBuf);
                            break;
                        case 0x05:
                            HandlerSwitchConfigIdCB(recBuf);
                            break;
                        case 0x07:
                            HandlerAllFuncSetConfigCB(recBuf);
                            break;
                    }
                }
                else
                {
                    // Picture transfer replies pass bytes 2 to 4 together with the device id of
                    // the reporting entry.
                    if (recBuf[0] == 0x04 && recBuf[1] == 0xF0 )
                    {
                        FLog.d("onCallbackHandle start cmd:" + DataUtils.ByteToHexString(recBuf));
                        
                        //添加文件传输逻辑
                        ScreenDataTransService.HandlerPicData(UsbDataManager.gFdgDeviceDic[ReportIndex].DeviceId, recBuf[2], recBuf[3], recBuf[4]);
                    }
                    if (recBuf[0] == 0x04 && recBuf[1] == 0x23)
                    {
                        //添加文件传输逻辑
                        ScreenDataTransService.HandlerPicData(UsbDataManager.gFdgDeviceDic[ReportIndex].DeviceId, recBuf[2], recBuf[3], recBuf[4]);
                    }
                    // UUID reply, parsed by HandlerUUIDCB.
                    if ((recBuf[3] & 0xFF) == 0xFa && recBuf[4] == 0xA0 )
                    {
                        HandlerUUIDCB(recBuf);
                    }
                }
            }
        }
        /*
         * 获取手柄信息
         * C5 0F 
         */
        public void GetDeviceInfo()
        {
            //文档中， dInput中有两个get设备信息的接口
            //C5 0F
            //C5 ED
            byte[] cmd = DongleCommand.getDeviceInfoInAndroid();
            FLog.d("【DInput: GetDeviceInfo】：");
            SendByteArray(cmd);
            var retryKey = GetCmdKey(cmd,false,false);
            // Marks the reply as not yet received, which lets the EC branch of ResolveUsbData pass
            // it to HandleGamePadInfo.
            UsbDataManager._ackCmdFlags[retryKey] = false;

        }
        /// <summary>
        /// Returns true whatever SendByteArray reports.
        /// </summary>
        public bool SwitchAndroid2XInput()
        {


            byte[] cmd = DongleCommand.getSwitchAndroid2XInput();

            SendByteArray(cmd);
            return true;
        }

        public bool GetScreenInfo()
        {
            FLog.d("【DInput: GetScreenInfo】 :");
            // The two replies come back as separate reports and are parsed, after dispatch by
            // ResolveUsbData, by HanderScreenInfoSleepTime and HanderScreenInfo.
            SendByteArray(DongleCommand.getScreenSleepTimeCmd());
            SendByteArray(DongleCommand.getScreenStatusBarCmd());

            return true;
        }
        /// <summary>
        /// Both values are cast to byte, so anything above 255 keeps only its low eight bits;
        /// returns true whatever the sends report.
        /// </summary>
        public bool ApplyScreenInfo(FDGDeviceScreenInfo obtaroScreenInfo)
        {

            var colorCMD = DongleCommand.getStatusBarSetCommand((byte)obtaroScreenInfo.statusbarStatus);
            SendByteArray(colorCMD);

            //所属dInput
            var switchCMD = DongleCommand.getLedStandbyCommand((byte)obtaroScreenInfo.sleepTime);
            FLog.d("DInput: Start ApplyScreenInfo:" );
            SendByteArray(switchCMD);

            return true;
        }
        /// <summary>
        /// The flag stays set for later calls to the one-argument overload until this overload is
        /// called again.
        /// </summary>
        public void ReadGamePadConfig(GamepadConfigReport gamepadConfigModel, bool isOnlyReadCFGID)
        {
            IsOnlyReadCFGID = isOnlyReadCFGID;
            ReadGamePadConfig(gamepadConfigModel);
        }

        /// <summary>
        /// Resets the buffers and sends the read command for the config id; the reply packets,
        /// marked EB in byte 15, are collected by HandleGamepadConfigReadCB, which parses them and
        /// raises the notice.
        /// </summary>
        public void ReadGamePadConfig(GamepadConfigReport gamepadConfigModel)
        {

            IsReading = false;

            CurrentGamepadConfig = gamepadConfigModel;

            TempConfigListByte.Clear();

            // Sized from the current PackageLength; a value of 9, for example, gives ids 0 to 9
            // and 100 bytes. UpdateTempListByte may reallocate it when packet 0 arrives.
            TempConfigArrByte = new byte[(PackageLength + 1) * 10];

            // An unregistered report id returns silently after the buffers were already reset, and
            // no notice is raised.
            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(CurrentGamepadConfig.ReportId))
            {
                return;
            }
            try
            {
                var cmd = DongleCommand.getReadConfigCommand(CurrentGamepadConfig.GamepadConfigId);
                FLog.d("Start ReadConfgIdCmd:" + DataUtils.ByteToHexString(cmd));
                FLog.d("Start ReadConfgIdCmd:" + DataUtils.ByteToHexString(cmd));


                // The command is sent only when the entry has a non-negative DeviceId.
                if (UsbDataManager.gFdgDeviceDic[gamepadConfigModel.ReportId].DeviceId >= 0)
                {
                    FLog.d("DInput: Start ReadGamePadConfig DeviceId:" + UsbDataManager.gFdgDeviceDic[gamepadConfigModel.ReportId].DeviceId.ToString() + " CFG ID:" + CurrentGamepadConfig.GamepadConfigId.ToString());
                    SendByteArray(cmd);
                }
            }
            catch (Exception ex)
            {
                FLog.d("GetGamePadConfig Exception Message:" + ex.Message);
            }

        }
        /// <summary>
        /// Second step of a read for F3-series pads: HandleGamepadConfigReadCB calls it after the
        /// main config has been parsed, and the LED data is attached to that ConfigBean, so
        /// CurrentGamepadConfig must already hold one.
        /// </summary>
        public void ReadNewLedConfig(GamepadConfigReport gamepadConfigModel)
        {
            IsLEDReading = false;

            CurrentGamepadConfig = gamepadConfigModel;

            TempLEDConfigListByte.Clear();

            TempLEDConfigArrByte = new byte[(PackageLength + 1) * 10];

            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(CurrentGamepadConfig.ReportId))
            {
                return;
            }
            try
            {
                var cmd = DongleCommand.getReadLEDConfigCommand(CurrentGamepadConfig.GamepadConfigId);
                FLog.d("Start Read LED ConfgId Cmd:" + DataUtils.ByteToHexString(cmd));
                FLog.d("Start Read LED ConfgIdCmd:" + DataUtils.ByteToHexString(cmd));


                if (UsbDataManager.gFdgDeviceDic[gamepadConfigModel.ReportId].DeviceId >= 0)
                {
                    FLog.d("DInput: Start ReadGamePadConfig DeviceId:" + UsbDataManager.gFdgDeviceDic[gamepadConfigModel.ReportId].DeviceId.ToString() + " LED  CFG ID:" + CurrentGamepadConfig.GamepadConfigId.ToString());
                    // Must be set before the send, because HandleLEDConfigReadCB does not complete
                    // a read while it is false.
                    IsLEDReading = true;
                    SendByteArray(cmd);
                }
            }
            catch (Exception ex)
            {
                FLog.d("GetGamePadConfig Exception Message:" + ex.Message);
            }

        }

        /// <summary>
        /// Delegates to the two-argument overload.
        /// </summary>
        public void WriteGamePadConfig(List<List<byte>> list, IDelegateCallback writeConfigCallback, bool isFlash)
        {
            WriteGamePadConfig(list, writeConfigCallback);
        }

        /// <summary>
        /// Writes a flash (temporary) config batch; the batch is finished when the write callback
        /// reports 100.
        /// </summary>
        public static void WriteFlash(List<List<byte>> sendFlashByteList)
        {
            // Returns without touching IsWriteFlashSuccess while another batch is being written.
            if (GetCurrentInstance().IsWriting) return;
            // Cleared first so a caller polling it sees false until the 100 callback arrives.
            IsWriteFlashSuccess = false;
            GetCurrentInstance().WriteGamePadConfig(sendFlashByteList, result =>
            {
                FLog.d("DInput WriteFlash:" + result);
                IsWriteFlashSuccess = result == 100;
            }, true);
        }

        /// <summary>
        /// configId is cast to byte. The result is false only when no HID stream exists for the
        /// current report id.
        /// </summary>
        public bool SwitchConfig(int configId)
        {
            return SendByteArray(DongleCommand.GetSetFuncConfigCmd(CommandDic.SubFunc_SwitchConfig, (byte)configId));
        }

        /// <summary>
        /// Same sub-function command form as SwitchConfig; the result is SendByteArray's.
        /// </summary>
        public bool SwitchMapConfig(byte status)
        {
            return SendByteArray(DongleCommand.GetSetFuncConfigCmd(CommandDic.SubFunc_SwitchMapConfig, status));
        }

        /// <summary>
        /// Wraps XinputCommand.getSendData output with DongleCommand.Frame before sending, as
        /// SwitchAndroid2OTA does.
        /// </summary>
        public bool Calibration(byte status)
        {
            return SendByteArray(DongleCommand.Frame(XinputCommand.getSendData(CommandDic.CablirationFlag, status)));
        }

        public bool SwitchAndroid2OTA()
        {
            return SendByteArray(DongleCommand.Frame(XinputCommand.getSendData(CommandDic.K1CmdID, CommandDic.XinputToOTACmd)));
        }

        /// <summary>
        /// Null or empty lists return without calling the callback. Otherwise the callback and list
        /// are replaced, the index starts at 0, and only packet 0 is sent here; each later packet
        /// is sent from HandleWriteGamepadConfigCBK once the one before is acknowledged.
        /// </summary>
        public void WriteGamePadConfig(List<List<byte>> list, IDelegateCallback writeConfigCallback)
        {
            if (list == null || list.Count <= 0)
            {
                return;
            }
            WriteConfigCallback = writeConfigCallback;

            IsWriting = true;
            FullConfigList.Clear();
            FullConfigList.AddRange(list);
            // Index of the last packet: a 5-packet list gives 4.
            FullPackageCount = FullConfigList.Count - 1;
            CurrentWPIndex = 0;
            FLog.d("Start To Write Config Info");

            SendFullConfigDataPacket();

        }

        /*
         * K1扩展芯片信息
         * F5 01 CPU版本号 CPU Build日期 LCD版本号 LCD_Build日期 CPU版本号 CPU_Build日期
         */
        public void HanderExtensionChipInfo(byte[] data)
        {
            // Each version is one byte followed by a byte split into nibbles, printed as
            // byte.high.low: data[5] = 2 and data[6] = 0x31 give "2.3.1".
            int d1 = data[5];
            int intPart = data[6] & 0x0F;
            int frac = (data[6] >> 4) & 0x0F;
            int d2 = data[7];//屏驱固件版本号
            int intPart1 = data[8] & 0x0F;
            int frac1 = (data[8] >> 4) & 0x0F;
            int d3 = data[9];//SI扩展固件版本号
            int intPart2 = data[10] & 0x0F;
            int frac2 = (data[10] >> 4) & 0x0F;
            LibCommon.Utils.FLog.d($"handerExtensionChipInfo");

            // The shared object is updated in place, so anyone holding it sees the new strings.
            FDGDeviceExtChipInfo obtaroExtChipInfo = GetExtChipInfo();

            // Concatenate the integer and fractional parts to form your desired version string:
            obtaroExtChipInfo.ExtCpuVerion = string.Format("{0}.{1}.{2}", d1, frac, intPart);
            obtaroExtChipInfo.LcdVersion = string.Format("{0}.{1}.{2}", d2, frac1, intPart1);
            obtaroExtChipInfo.SwitchExtCpuVersion = string.Format("{0}.{1}.{2}", d3, frac2, intPart2);

        }

        /// <summary>
        /// Created once and reused for every device.
        /// </summary>
        public FDGDeviceExtChipInfo GetExtChipInfo()
        {
            if (mOBTAROExtChipInfo == null)
            {

                mOBTAROExtChipInfo = new FDGDeviceExtChipInfo();
            }
            return mOBTAROExtChipInfo;
        }

        /// <summary>
        /// Updates the screen info of the entry for eReport.reportID, creating it if needed;
        /// unregistered ids return without a notice.
        /// </summary>
        public void HanderScreenInfoSleepTime(byte[] readBuffer)
        {
            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(eReport.reportID))
            {
                return;
            }
            var obtaroDeviceInfo = UsbDataManager.gFdgDeviceDic[eReport.reportID];

            if (obtaroDeviceInfo.ScreenInfo == null)
            {
                obtaroDeviceInfo.ScreenInfo = new FDGDeviceScreenInfo();
            }
            // Byte 5 is the sleep time, and byte 6 equal to 1 sets isSwitch.
            obtaroDeviceInfo.ScreenInfo.sleepTime = readBuffer[5];
            obtaroDeviceInfo.ScreenInfo.isSwitch = readBuffer[6] == (byte)0x01;

            // A sleep time of 0xFF is stored as 0x0F instead; this override must come after the
            // assignment above.
            if (readBuffer[5] == 0xFF)
            {
                obtaroDeviceInfo.ScreenInfo.sleepTime = 0x0F;
            }
            // The whole device entry, not only its screen info, is passed to the notice.
            var str = JsonConvert.SerializeObject(obtaroDeviceInfo);
            GamepadInfoNotice.GetSleepTimeCB(str);
        }

        /// <summary>
        /// Bytes 5 and 6 become the status bar and resource status, posted as a screen-info message
        /// tagged with the report id.
        /// </summary>
        public void HanderScreenInfo(byte[] readBuffer)
        {
            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(eReport.reportID))
            {
                return;
            }

            var obtaroDeviceInfo = UsbDataManager.gFdgDeviceDic[eReport.reportID];

            if (obtaroDeviceInfo.ScreenInfo == null)
            {
                obtaroDeviceInfo.ScreenInfo = new FDGDeviceScreenInfo();
            }
            obtaroDeviceInfo.ScreenInfo.statusbarStatus = readBuffer[5];
            obtaroDeviceInfo.ScreenInfo.resourceStatus = readBuffer[6];

            GameController.ServiceHandler.Service.OBTAROProtocolService.PostMessage((int)FDGMessageType.FDG_MSG_SCREEN_INFO, JsonConvert.SerializeObject(new ScreenInfoReport { ReportId = eReport.reportID, ScreenInfo = obtaroDeviceInfo.ScreenInfo }));
        }
        public void HandleDongleInfo(byte[] readBuffer)
        {
            FLog.d($"HandleDongleInfo:1");

            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(eReport.reportID))
            {
                return;
            }
            FLog.d($"HandleDongleInfo:2");
            var obtaroDeviceInfo = UsbDataManager.gFdgDeviceDic[eReport.reportID];
            var versionHigh = readBuffer[2];
            var versionLow = readBuffer[3];
            int low = versionHigh & 0x0F;
            int high = (versionHigh >> 4) & 0x0F;

            int low1 = versionLow & 0x0F;
            int high1 = (versionLow >> 4) & 0x0F;

            // The nibble sum is zero only when both bytes are zero, which marks single mode; any
            // non-zero byte means dual mode with a version string.
            var verionCode = low + high + low1 + high1;
            if (verionCode > 0)
            {
                obtaroDeviceInfo.DongleVersion = string.Format("{0}.{1}.{2}.{3}", high, low, high1, low1);
                obtaroDeviceInfo.ConnectType = FDGConncetType.DUAL_MODE;//如果存在接收器版本信息，说明apex2连接的是双模
                FLog.d($"xinput dongle Version :{obtaroDeviceInfo.DongleVersion}"); ;
            }
            else
            {
                //如果不存在接收器版本信息，说明apex2连接的是单模
                obtaroDeviceInfo.ConnectType = FDGConncetType.SINGLE_MODE;
            }
            //通知C++
            GamepadInfoNotice.ReadGamepadInfoCB();
            FLog.d($"HandleDongleInfo:3");
        }

        /// <summary>
        /// Packets are stored by id, and the read completes when the packet whose id equals
        /// PackageLength arrives, whether or not every earlier id has arrived; ids that never came
        /// leave zeros in the array.
        /// </summary>
        public void HandleGamepadConfigReadCB(byte[] readBuffer)
        {
            int ReportPackageId = readBuffer[3]; //第几个包从0开始

            // Runs before the comparison below because packet 0 can change PackageLength.
            UpdateTempListByte(readBuffer);
            FLog.d($"【DInput】Read Cfg ID:{CurrentGamepadConfig.GamepadConfigId}- CallBack Length:{PackageLength} Index:{ReportPackageId} Receive Length:{TempConfigListByte.Count} ");
            if (ReportPackageId == PackageLength)
            {
                IsReading = false;
                if (TempConfigListByte.Count > 0)
                {

                    if (CurrentGamepadConfig != null)
                    {
                        // ReportIndex is the report that carried this final packet.
                        var obtaroDeviceInfo = UsbDataManager.gFdgDeviceDic[ReportIndex];
                        GamepadConfigBase.CurrentDeviceId = obtaroDeviceInfo.DeviceId;

                        TempConfigListByte.Clear();
                        // The list is replaced by the positional array, so the parser sees bytes
                        // in packet order, padded with zeros up to (PackageLength + 1) * 10.
                        TempConfigListByte = TempConfigArrByte.ToList();
                        FLog.d("【Gamepad Config Read Complate:】data num:" + TempConfigListByte.Count.ToString());
                        FLog.d("【Gamepad Config Read Complate:】data num:" + TempConfigListByte.Count.ToString());
                        CurrentGamepadConfig.ConfigBean = GamepadConfigUtilsV3.ConvertGPConfigByByte(TempConfigListByte);
                        if (CurrentGamepadConfig.ConfigBean != null)
                        {

                            var DDD = UsbDataManager.gFdgDeviceDic[ReportIndex];
                            // F3-series pads chain into the LED read and get their notice from
                            // HandleLEDConfigReadCB; other pads are notified here.
                            if (GamePadVersionUtils.IsF3Serial(DDD))
                            {
                                ReadNewLedConfig(CurrentGamepadConfig);

                            }
                            else if (IsOnlyReadCFGID)
                            {
                                GamepadConfigNotice.ReadConfigOnlyCFGIDCB(CurrentGamepadConfig);
                                TempConfigListByte.Clear();
                            }
                            else 
                            { 
                                GamepadConfigNotice.ReadConfigCB(CurrentGamepadConfig);
                                TempConfigListByte.Clear();
                            }
                        }
                    }
                }

                FLog.d("Config Info is read Finished");
            }


        }
        public void HandleLEDConfigReadCB(byte[] readBuffer)
        {
            int ReportPackageId = readBuffer[3]; //第几个包从0开始

            // Packets are stored even while IsLEDReading is false; only the completion step below
            // is gated.
            UpdateLEDTempListByte(readBuffer);
            if (IsLEDReading)
            {
                FLog.d($"【DInput】Read LED Cfg ID:{CurrentGamepadConfig.GamepadConfigId}- CallBack Length:{PackageLength} Index:{ReportPackageId} Receive Length:{TempLEDConfigListByte.Count} ");
                // Completes on the packet whose id equals LEDPackageLength, as the main read does
                // with PackageLength.
                if (ReportPackageId == LEDPackageLength)
                {
                    IsLEDReading = false;
                    if (TempLEDConfigListByte.Count > 0)
                    {

                        if (CurrentGamepadConfig != null)
                        {
                            var obtaroDeviceInfo = UsbDataManager.gFdgDeviceDic[ReportIndex];
                            GamepadConfigBase.CurrentDeviceId = obtaroDeviceInfo.DeviceId;

                            TempLEDConfigListByte.Clear();
                            TempLEDConfigListByte = TempLEDConfigArrByte.ToList();
                            FLog.d("【Gamepad Config Read Complate:】data num:" + TempLEDConfigListByte.Count.ToString());
                            FLog.d("【Gamepad Config Read Complate:】data num:" + TempLEDConfigListByte.Count.ToString());
                            // Replaces the LED part of the ConfigBean parsed by the main read.
                            CurrentGamepadConfig.ConfigBean.Basic.NewLedConfig = GamepadConfigUtilsV2.ConvertLEDConfigByByte(TempLEDConfigListByte);
                            if (CurrentGamepadConfig.ConfigBean != null)
                            {


                                    if (IsOnlyReadCFGID)
                                        GamepadConfigNotice.ReadConfigOnlyCFGIDCB(CurrentGamepadConfig);
                                    else
                                        GamepadConfigNotice.ReadConfigCB(CurrentGamepadConfig);
                                    TempLEDConfigListByte.Clear();

                            }
                        }
                    }

                    FLog.d("Config Info is read Finished");
                }
            }

        }
        /// <summary>
        /// Byte layout read here: 3 device id, 4 selected config, 5 to 8 MAC, 9 and 10 firmware
        /// version, 11 battery, 12 CPU flag, 13 link mode, 14 motion sensor. Fields come from
        /// eReport.reportBuff, the report being handled; only the selected config is read from
        /// readBuffer.
        /// </summary>
        public void HandleGamePadInfo(byte[] readBuffer)
        {
            // 从回调中获取
            byte[] recBuf = eReport.reportBuff;

            var DD = UsbDataManager.gFdgDeviceDic[eReport.reportID];
            var deviceId = recBuf[3];
            DD.DeviceId = deviceId;
            // If the id is not in gameHandleDic the method returns here, leaving this serialized
            // table in FirmwareVersion and sending no notice; otherwise the value is overwritten
            // below.
            DD.FirmwareVersion = Newtonsoft.Json.JsonConvert.SerializeObject(GameHandleListDic.gameHandleDic);
            if (!GameHandleListDic.gameHandleDic.ContainsKey(deviceId))
            {
                return;
            }
            DD.GameHadleName = GameHandleListDic.gameHandleDic[deviceId].GameHadleName;
            DD.FirmwareName = GameHandleListDic.gameHandleDic[deviceId].FirmwareName;

            byte[] bytes = new byte[4] { recBuf[5], recBuf[6], recBuf[7], recBuf[8] };
            // TrimEnd removes any trailing ':' from the hex string.
            DD.DeviceMac = DataUtils.ByteToHexString(bytes).TrimEnd(':');
            //固件版本号                             
            int low = recBuf[9] & 0x0F;
            int high = (recBuf[9] >> 4) & 0x0F;

            int low1 = recBuf[10] & 0x0F;
            int high1 = (recBuf[10] >> 4) & 0x0F;
            DD.FirmwareVersionCode = (high1 * 1000) + (low1 * 100) + (high * 10) + (low);
            DD.FirmwareVersion = high1 + "." + low1 + "." + high + "." + low;

            //固件电池信息
            int batery = recBuf[11];
            // The raw value is clamped to 98..114 and mapped linearly to 0..100: 106 gives (106 -
            // 98) / 16 * 100 = 50.
            int minpower = 98;//2V
            int maxpower = 114;//2.8f(5V)  2V(max power)
            if (batery < minpower)
            {
                batery = minpower;//3312
            }
            else if (batery > maxpower)
            {
                batery = maxpower;//4151
            }

            int percent = (int)(((batery - (minpower * 1) / 1.00f) / (maxpower - (minpower * 1)) / 1.00f) * 100);

            DD.BatteryPercent = percent;
            //判断天弈手柄的体感芯片类型  f3的体感芯片是 QST  f1是ST
            if (recBuf[14] == 1)
            {
                DD.MotionSensorType = "ST";
            }
            else if (recBuf[14] == 2)
            {
                DD.MotionSensorType = "QST";
            }
            //判断本地搜索的cpu类型
            if ((recBuf[12] & 0xFF) > 0)
            {
                DD.CpuType = "wch";
            }
            else
            {
                DD.CpuType = "nordic";
            }
            // Firmware whose first digit is at least 6 and second digit at least 1 is forced to
            // wch, e.g. 6.1.x.x; 7.0.x.x is not, because low1 is 0.
            if (high1 >= 6 && low1 >= 1)
            {
                DD.CpuType = "wch";
            }
            // For wch, byte 13 equal to 1 means single mode; anything else means dual mode and
            // asks the dongle for its version, whose reply goes to HandleDongleInfo. For nordic,
            // ConnectType keeps its earlier value.
            if (DD.CpuType == "wch")
            {
                // 搜索到的cpu类型是wch 就判断是单模还是双模
                if ((recBuf[13] & 0xFF) == 0x01)
                {
                    DD.ConnectType = FDGConncetType.SINGLE_MODE;
                    DD.CpuName = "ch573";
                }
                else
                {
                    DD.ConnectType = FDGConncetType.DUAL_MODE;
                    DD.CpuName = "ch571";
                    FLog.d("getDongleVersionCommand:");
                    SendByteArray(DongleCommand.getDongleVersionCommand());

                }
            }

            // deviceId was checked against gameHandleDic above, so these lookups find an entry.
            DD.GameHadleName = GameHandleListDic.gameHandleDic[DD.DeviceId].GameHadleName;
            DD.ShowGameHadleName = GameHandleListDic.gameHandleDic[DD.DeviceId].ShowGameHadleName;

            DD.FirmwareName = GameHandleListDic.gameHandleDic[DD.DeviceId].FirmwareName;
            DD.DONGLEFirmwareName = GameHandleListDic.gameHandleDic[DD.DeviceId].DONGLEFirmwareName;
            DD.ResName = GameHandleListDic.gameHandleDic[DD.DeviceId].ResName;
            DD.IsIP = GameHandleListDic.gameHandleDic[DD.DeviceId].IsIP;
            DD.ThemeBgColor = GameHandleListDic.gameHandleDic[DD.DeviceId].ThemeBgColor;
            DD.ThemeFrColor = GameHandleListDic.gameHandleDic[DD.DeviceId].ThemeFrColor;

            // Fixed firmware names for ids 19 to 25 override the table's; ids 20 and 21 share one,
            // with a separate name for wch.
            switch (DD.DeviceId)
            {
                case 19:
                    DD.FirmwareName = "apex2";
                    break;
                case 20://天策V2不区分型号
                case 21:
                    DD.FirmwareName = "f1";
                    if (DD.CpuType == "wch")
                    {
                        DD.FirmwareName = "f1wch";
                    }
                    break;
                case 23:
                    DD.FirmwareName = "f1p";
                    break;
                case 22:
                    DD.FirmwareName = "f1p";
                    break;
                case 24:
                    DD.FirmwareName = "k1";
                    break;
                case 25:
                    DD.FirmwareName = "fp1";
                    break;

            }

            DD.SelCfgId = readBuffer[4];
            DD.Keys = GamePadHelper.GetKeysByDeviceId(deviceId);

            // The entry's own length is set here; the shared static PackageLength changes only
            // when DeviceId is above 0, and then applies to every later read on any device.
            if (GamePadVersionUtils.IsSupportNewProtol(DD))
            {
                DD.PackageLength = (byte)Constant.PackLengthNew;//新协议
            }
            else
            {
                DD.PackageLength = (byte)Constant.PackLength;
            }

            if (DD.DeviceId > 0)
            {
                if (GamePadVersionUtils.IsSupportNewProtol(DD))
                {
                    PackageLength = Constant.PackLengthNew;//新协议
                }
                else
                {
                    PackageLength = Constant.PackLength;
                }
            }

            // A pad that is both K1-series and SI-capable sends this request twice.
            if (GamePadVersionUtils.IsK1Serial(DD))
            {
                SendByteArray(DongleCommand.getK1ExtensionChipInfo());

            }
            if(GamePadVersionUtils.IsSupportSI(DD))
            { 
                SendByteArray(DongleCommand.getK1ExtensionChipInfo());

            }
            
            //在dInput 模式 下，手柄信息是接收器中获取并返回的通过callback
            //这里的回调是c++接收的callback
            if (DD.ConnectType == FDGConncetType.SINGLE_MODE)
            {
                GamepadInfoNotice.ReadGamepadInfoCB();
            }
            // As on XInput, the pad that gave its info becomes the current pad.
            FDGDeviceInfo = DD;
          
            FLog.d("DInput hander deviceInfo gFdgDeviceDic:" + JsonConvert.SerializeObject(gFdgDeviceDic));

        }

        /// <summary>
        /// Byte 5 becomes the selected config id of the reporting device.
        /// </summary>
        public void HandleGamepadConfigId(byte[] readBuffer)
        {
            var obtaroDeviceInfo = UsbDataManager.gFdgDeviceDic[ReportIndex];
            obtaroDeviceInfo.SelCfgId = readBuffer[5];
            GamepadInfoNotice.ReadOrSwitchGamepadIdCB();
        }

        public void HandleK1TriggerInfo(byte[] readBuffer)
        {
        }

        public void HandleStartWriteGamepadConfig()
        {
        }

        /*
         * 分包发送结果回调
         */
        public void HandleWriteGamepadConfigCBK(byte[] readBuffer)
        {
            // Without a callback no write was ever started, so the acknowledgement is dropped. The
            // callback is kept after a batch ends, so later acknowledgements pass this check and
            // are filtered by the index check below.
            if (WriteConfigCallback == null)
            {

                return;
            }
            // Every acknowledgement resets the retry count and cancels the pending resend timer.
            retries = 0;
            cts?.Cancel();
            ReadPackageId = readBuffer[3];

            // An acknowledgement for a packet other than the current one is repeated, or is the
            // late one for the last packet of the batch before, so it must not move the index.
            if (ReadPackageId != CurrentWPIndex)
            {
                //避免重复发送
                return;
            }

            // Example with 3 packets (FullPackageCount 2): ack 0 moves the index to 1 and sends
            // packet 1; ack 1 moves it to 2, which exceeds 1, so packet 2 is sent below without a
            // resend timer, the batch is cleared and the callback gets 100. A later ack 2 no
            // longer matches CurrentWPIndex 0 and is ignored.
            CurrentWPIndex++;

            if (CurrentWPIndex > FullPackageCount - 1)
            {
                // The last packet is sent and 100 reported only when the acknowledged packet is
                // the second to last, so completion is reported for batches of two or more
                // packets.
                if (ReadPackageId == FullPackageCount - 1)
                {
                    FLog.d("Write Config packageIndex end:" + CurrentWPIndex.ToString());
                    SendByteArray(FullConfigList[CurrentWPIndex].ToArray());

                }
                // State is reset and IsWriting cleared before the callback runs, so the callback
                // can start the next batch through WriteGamePadConfig.
                FullConfigList.Clear();
                CurrentWPIndex = 0;

                //100 表示发送完成
                IsWriting = false;
                if (ReadPackageId == FullPackageCount - 1)
                {
                    WriteConfigCallback(100);
                }

            }
            else
            {
                SendFullConfigDataPacket();
            }
        }

        /// <summary>
        /// Sends the packet at CurrentWPIndex when it is in range and arms a resend after
        /// RetrayDelayCheckTime; the next acknowledgement cancels that timer through cts. An
        /// out-of-range index sends nothing.
        /// </summary>
        private void SendFullConfigDataPacket()
        {
            if (CurrentWPIndex < FullConfigList.Count)
            {

                FLog.d("SendDataPacket Config package Index:" + CurrentWPIndex);
                FLog.d($"【SendDataPacket】 Config package Index:【{CurrentWPIndex}】");
                    currentIndex = CurrentWPIndex;

                FLog.d("DInput Config Send Config Data:" +
                                                                    "【ReadPackageId:" + ReadPackageId.ToString() + "】 " +
                                                                    "【FullPackageCount:" + FullPackageCount.ToString() + "】" +
                                                                    "【CurrentWPIndex:" + CurrentWPIndex.ToString() + "】"

                    );
                SendByteArray(FullConfigList[CurrentWPIndex].ToArray());
                // A new token source per send; the previous one was either cancelled by an
                // acknowledgement or its delay has already run out.
                cts = new CancellationTokenSource();
                // The delay task is discarded; its continuation resends only if the delay was not
                // cancelled.
                _ = Task.Delay(RetrayDelayCheckTime, cts.Token).ContinueWith(t =>
                {
                    if (!t.IsCanceled)
                    {
                        ResendDataPacket();
                    }
                });
            }
        }
        /// <summary>
        /// Resends while retries is below 3 and no acknowledgement has moved the index, and each
        /// resend arms a new timer, so one packet goes out at most four times. After that nothing
        /// more is sent and no callback is made, so callers waiting on the callback get no result.
        /// </summary>
        private void ResendDataPacket()
        {
            FLog.d($"【ResendDataPacket----】:{retries}__currentIndex:{currentIndex}___CurrentWPIndex:{CurrentWPIndex}");
            FLog.d($"【ResendDataPacket0】:{retries}");
            if (retries < 3 && currentIndex == CurrentWPIndex)
            {
                FLog.d($"【ResendDataPacket----ReSend】times:{retries}_CurrentWPIndex:{CurrentWPIndex}");
                FLog.d($"【ResendDataPacket----ReSend】:{retries}");
                retries++;
                SendFullConfigDataPacket();
            }
        }


        public void UpdateTempListByte(byte[] readBuffer)
        {
            int ReportPackageId = readBuffer[3]; //第几个包从0开始

            // As on XInput, packet 0 starting 0x01 0x03 is a V3.1 config, longer than V2.0, so the
            // packet count and the array follow it.
            if (ReportPackageId == 0 && readBuffer[4] == 0x01 && readBuffer[5] == 0x03)
            {
                // Reallocating discards bytes already stored, so data from packets that arrived
                // before packet 0 is lost.
                PackageLength = Constant.PackLengthNewV31;
                TempConfigArrByte = new byte[(PackageLength + 1) * 10];
            }
            // Ids above PackageLength are dropped.
            if (ReportPackageId > PackageLength)
            {
                return;
            }

            List<byte> RealByteList = DInputDataUtils.GetRealByteFromCallback(readBuffer);
            try
            {

                for (int i = 0; i < RealByteList.Count; i++)
                {
                    TempConfigListByte.Add(RealByteList[i]);
                    // Packet id n fills offsets n * 10 onwards: packet 3 with ten bytes fills 30
                    // to 39. A write past the array end throws and is logged, leaving the bytes
                    // before it stored.
                    TempConfigArrByte[ReportPackageId * 10 + i] = RealByteList[i];
                }            
            }
            catch (Exception ex)
            {
                FLog.d("Update Temp Config List Exception Msg:" + ex.Message);
            }

        }

        /// <summary>
        /// Same as UpdateTempListByte for the LED buffer, bounded by LEDPackageLength and with no
        /// length switch.
        /// </summary>
        public void UpdateLEDTempListByte(byte[] readBuffer)
        {
            int ReportPackageId = readBuffer[3]; //第几个包从0开始

            if (ReportPackageId > LEDPackageLength)
            {
                return;
            }

            List<byte> RealByteList = DInputDataUtils.GetRealByteFromCallback(readBuffer);
            try
            {

                for (int i = 0; i < RealByteList.Count; i++)
                {
                    TempLEDConfigListByte.Add(RealByteList[i]);
                    TempLEDConfigArrByte[ReportPackageId * 10 + i] = RealByteList[i];
                }
            }
            catch (Exception ex)
            {
                FLog.d("Update Temp LED Config List Exception Msg:" + ex.Message);
            }

        }
        /// <summary>
        /// Registers the device the first time its report id is seen and asks it for its info; for
        /// an id already present only ReportIndex changes. The request goes through SendByteArray,
        /// which picks the stream by eReport rather than by reportIndex.
        /// </summary>
        public void UpdateFDGInfo(int reportIndex, FDGDeviceInfo obtaroDeviceInfo)
        {
            ReportIndex = reportIndex;
            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(reportIndex))
            {
                FLog.d("Before reportIndex:" + ReportIndex.ToString() + " info:" + JsonConvert.SerializeObject(UsbDataManager.gFdgDeviceDic));
                UsbDataManager.gFdgDeviceDic.Add(ReportIndex, obtaroDeviceInfo);

                FLog.d("After reportIndex:" + ReportIndex.ToString() + " info:" + JsonConvert.SerializeObject(UsbDataManager.gFdgDeviceDic));
                GetDeviceInfo();
            }
        }
        /// <summary>
        /// Turns the config into packet batches and writes them in sequence: the main config, then
        /// either extension data or LED data. ApplyConfigResultCB gets false at once when busy or
        /// when there is no config, true once the last batch reports 100, and false after
        /// ApplyConfigDelayCheckTime if success has not come by then. A success arriving after that
        /// wait is still reported.
        /// </summary>
        public static async void BuildDataAndWrite(FDGDeviceInfo obtaroDeviceInfo,GamepadConfigReport gamepadConfigModel)
        {
            bool IsApplySuccessed = false;

            // Cleared per apply so this apply's success notice can fire once.
            IsSuccessNotify = false;
            FLog.d("DInputBuildDataWrite:0");

            if (GetCurrentInstance().IsWriting)
            {
                GamepadConfigNotice.ApplyConfigResultCB(IsApplySuccessed);
                FLog.d("DInputBuildDataWrite:1");

                return;
            }

            if (gamepadConfigModel == null || gamepadConfigModel.ConfigBean == null)
            {
                FLog.d("DInputBuildDataWrite:2");

                GamepadConfigNotice.ApplyConfigResultCB(IsApplySuccessed);
                return;
            }
            try
            {
                FLog.d("DInputBuildDataWrite:3");

                List<byte> configDataList = GamepadConfigUtilsV3.ConvertByteByGPConfig(gamepadConfigModel.ConfigBean);

                FLog.d("start write Data ConfigBean:" + JsonConvert.SerializeObject(gamepadConfigModel.ConfigBean));

                FLog.d("start write Data configDataList num:" + configDataList.Count.ToString());

                // The config id is cast to byte before formatting.
                List<List<byte>> sendWriteFullData = DInputDataUtils.FormatterWriteFullData(configDataList.ToArray(), (byte)gamepadConfigModel.GamepadConfigId);



                List<byte> ExtConfigDataList = new List<byte>();
                List<List<byte>> ExtSendWriteFullData = new List<List<byte>>();
                // Extension data needs both checks, one on the device id and one on the whole
                // entry.
                if (GamePadVersionUtils.IsSupportAutoTrigger(obtaroDeviceInfo.DeviceId) && GamePadVersionUtils.IsSupportTriggerVibration(obtaroDeviceInfo))
                {
                    ExtConfigDataList = GamepadConfigUtilsV1.GetExtFullConfigListByConfig(gamepadConfigModel.ConfigBean);
                    if (ExtConfigDataList.Count > 0)
                    {
                        ExtSendWriteFullData = DInputDataUtils.GetExtConfigListByConfig(ExtConfigDataList);
                    }

                }


                List<byte> LEDConfigDataList = new List<byte>();
                List<List<byte>> LEDSendWriteFullData = new List<List<byte>>();
                if (GamePadVersionUtils.IsF3Serial(obtaroDeviceInfo))
                {
                    LEDConfigDataList = GamepadConfigUtilsV2.ConvertByteByLedConfig(gamepadConfigModel.ConfigBean);
                    FLog.d("LEDConfigDataList count:" + LEDConfigDataList.Count);

                    LEDSendWriteFullData = DInputDataUtils.FormatterWriteFullLEDData(LEDConfigDataList.ToArray(), (byte)gamepadConfigModel.GamepadConfigId);



                }

                // Logging only; each packet is logged twice.
                for (int i = 0; i < sendWriteFullData.Count; i++)
                {
                    FLog.d("D配置列表页-配置写入待发送配置  CONFIG:" + DataUtils.ByteToHexString(sendWriteFullData[i].ToArray()));
                    FLog.d("D配置列表页-配置写入待发送配置 CONFIG:" + DataUtils.ByteToHexString(sendWriteFullData[i].ToArray()));
                }
                for (int i = 0; i < ExtSendWriteFullData.Count; i++)
                {
                    FLog.d("D配置列表页-配置写入待发送配置 扩展配置:" + DataUtils.ByteToHexString(ExtSendWriteFullData[i].ToArray()));
                    FLog.d("D配置列表页-配置写入待发送配置 扩展配置:" + DataUtils.ByteToHexString(ExtSendWriteFullData[i].ToArray()));
                }
                for (int i = 0; i < LEDSendWriteFullData.Count; i++)
                {
                    FLog.d("D配置列表页-配置写入待发送配置 LED灯光:" + DataUtils.ByteToHexString(LEDSendWriteFullData[i].ToArray()));
                    FLog.d("D配置列表页-配置写入待发送配置 LED灯光:" + DataUtils.ByteToHexString(LEDSendWriteFullData[i].ToArray()));
                }
                Task writeConfigTask;
                // When extension data exists, only the main and extension batches are written; the
                // LED batch built above is not sent in this branch.
                if (ExtConfigDataList.Count > 0)
                {
                    // WriteGamePadConfig sends only packet 0 and returns, so this task ends almost
                    // at once; the rest of the chain runs from acknowledgement callbacks.
                    writeConfigTask = Task.Run(() =>
                    {

                        FLog.d("Dinput start send data ,package length:" + sendWriteFullData.Count);

                        GetCurrentInstance().WriteGamePadConfig(sendWriteFullData, (result) =>
                        {
                            if (result == 100)
                            {
                                FLog.d("Dinput start send EXT data ,package length:" + ExtSendWriteFullData.Count);

                                // Called from inside the main batch's 100 callback, after
                                // IsWriting was cleared, so the second batch can start.
                                GetCurrentInstance().WriteGamePadConfig(ExtSendWriteFullData, (extResult) =>
                                {
                                    if (extResult == 100)
                                    {
                                        IsApplySuccessed = true;
                                        if (!IsSuccessNotify)
                                        {
                                            IsSuccessNotify = true;
                                            GamepadConfigNotice.ApplyConfigResultCB(IsApplySuccessed);
                                            FLog.d(
                                                $"【gamepadConfigModel CB】  CFGID:{gamepadConfigModel.GamepadConfigId}"
                                            );
                                        }
                                    }
                                });
                            }
                        });
                    });
                }
                else
                {
                    writeConfigTask = Task.Run(() =>
                    {

                        FLog.d("Dinput start send Config  data ,package length:" + sendWriteFullData.Count);

                        // The await below hands control back to the acknowledgement handler, so
                        // the LED batch starts about 500 ms after the main batch completes.
                        GetCurrentInstance().WriteGamePadConfig(sendWriteFullData, async (result) =>
                        {
                            if (result == 100)
                            {
                                FLog.d("Dinput start send Led data ,package length:" + LEDSendWriteFullData.Count);

                                if (LEDSendWriteFullData.Count > 0)
                                {
                                    await Task.Delay(500);
                                    GetCurrentInstance().WriteGamePadConfig(LEDSendWriteFullData, (result2) =>
                                    {
                                        if (result2 == 100)
                                        {
                                            IsApplySuccessed = true;
                                            if (!IsSuccessNotify)
                                            {
                                                IsSuccessNotify = true;
                                                GamepadConfigNotice.ApplyConfigResultCB(IsApplySuccessed);
                                                FLog.d(
                                                    $"【gamepadConfigModel CB】  CFGID:{gamepadConfigModel.GamepadConfigId}"
                                                );
                                            }
                                        }
                                    });
                                }
                                else
                                {

                                    // Without LED data, completion of the main batch counts as
                                    // success.
                                    IsApplySuccessed = true;
                                    if (!IsSuccessNotify)
                                    {
                                        IsSuccessNotify = true;
                                        GamepadConfigNotice.ApplyConfigResultCB(IsApplySuccessed);
                                    }
                                }

                            }
                        });
                    });
                }

              
                // writeConfigTask is always set by now, so only IsApplySuccessed decides whether
                // the false notice is sent.
                await Task.Delay(ApplyConfigDelayCheckTime);
                if (writeConfigTask != null && !IsApplySuccessed)
                {
                    GamepadConfigNotice.ApplyConfigResultCB(IsApplySuccessed);
                }

            }
            catch (Exception e)
            {
                // An exception while building the batches is only logged, and no result notice is
                // sent.
                FLog.d("write config exception:" + e.Message + " stackTrace:" + e.StackTrace);
            }

        }

        //产品指令：0xFA 40 uuid, response: new protocol 0xFA C0 UUID
        public void HandlerUUIDCB(byte[] readBuffer)
        {

            // The UUID is the ten bytes at offsets 5 to 14; buffers shorter than 16 bytes are
            // ignored without a notice.
            GamepadUUIDReport GamepadUUIDModel = new GamepadUUIDReport();
            int DataStartIndex = 4;

            var dataLength = readBuffer.Count();


            if (dataLength >= 16)
            {
                byte[] bytes = new byte[10] { readBuffer[DataStartIndex + 1], readBuffer[DataStartIndex + 2], readBuffer[DataStartIndex + 3], readBuffer[DataStartIndex + 4], readBuffer[DataStartIndex + 5], readBuffer[DataStartIndex + 6], readBuffer[DataStartIndex + 7], readBuffer[DataStartIndex + 8], readBuffer[DataStartIndex + 9], readBuffer[DataStartIndex + 10] };
                GamepadUUIDModel.uuid = DataUtils.BytesToHexString(bytes);

                string GamepadUUIDModelStr = Newtonsoft.Json.JsonConvert.SerializeObject(GamepadUUIDModel);
                GamepadInfoNotice.GetUUIDCB(GamepadUUIDModelStr);

            }

        }

        /// <summary>
        /// The stream is chosen by eReport.reportID, so commands go to the device that sent the
        /// latest report. Returns false only when no stream is registered for that id; a null
        /// stream or a failed write still returns true.
        /// </summary>
        public bool SendByteArray(byte[] data)
        {   
            FLog.d($"DInput[RID:{eReport?.reportID}]: Send To Dongle Length->>：" + data.Length + ",CMD------>>" + DataUtils.ByteToHexString(data));
            LibCommon.Utils.FLog.d($"DInputsssss111111[RID:{eReport?.reportID}]: Send To Dongle Length->>：" + data.Length + ",CMD------>>" + DataUtils.ByteToHexString(data));

            if (!HID.gDeviceStreamList.ContainsKey(eReport.reportID))
            {
                LibCommon.Utils.FLog.d($"DInputsssss2222222[RID:{eReport?.reportID}]: Send To Dongle Length->>：" + data.Length + ",CMD------>>" + DataUtils.ByteToHexString(data));
                return false;
            }
            try
            {

                LibCommon.Utils.FLog.d($"DInputsssss333333[RID:{eReport.reportID}]: Send To Dongle Length->>：" + data.Length + ",CMD------>>" + DataUtils.ByteToHexString(data));
                DeviceStream hidDeviceStream = HID.gDeviceStreamList[eReport.reportID];

                // WriteAsync is not awaited, so the method returns before the write completes, and
                // the catch sees only exceptions thrown while starting it.
                if (hidDeviceStream != null)
                {
                    StateObject state = new StateObject();
                    state.reportId = eReport.reportID;
                    state.hidStream = hidDeviceStream;
                    //dInput写入例子
                    hidDeviceStream.WriteAsync(data, 0, data.Length);
                }

            }
            catch (Exception ex)
            {
                FLog.d("BeginAsyncReadNew exception:" + ex.Message + " stack trace:" + ex.StackTrace);
            }
            return true;
        }
    }
}
