/*
 * Receives 32-byte USB reports from the XBoxFilter driver callback and sends commands back through
 * the same driver, for a gamepad running in an XInput mode. ResolveUsbData sorts each report by
 * bytes 14 and 15 into three kinds: screen-transfer replies, command acknowledgements (the
 * sub-command is in byte 15 and the payload starts at byte 16), and ordinary input reports, which
 * feed listeners, key counting and key/mouse parsing. Most senders clear an entry in _ackCmdFlags
 * and start a delayed retry task on cts or dongle_cts, and the matching handler cancels it when
 * the reply arrives. Configuration reads collect 10-byte chunks into a table indexed by package
 * id. Configuration writes send FullConfigList one packet per acknowledgement. Progress lives in
 * static fields and in the lazily created currentInstance, so read and write sequences share
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using GameController.ServiceHandler.Service;
using GameController.ServiceHandler.Service.Module;
using GameController.ServiceHandler.Service.Protocol;
using LibCommon.Common.Delegate;
using LibCommon;
using LibCommon.Command;
using LibCommon.Config;
using LibCommon.Enums;
using LibCommon.Model;
using LibCommon.Model.Game;
using LibCommon.Model.ProtocolModel;
using LibCommon.Services.Data;
using LibCommon.Services.Driver;
using LibCommon.Utils;
using Newtonsoft.Json;

namespace GameController.ServiceHandler.DataManager
{
    /// <summary>
    /// Fields such as gFdgDeviceDic, ReportIndex, FDGDeviceInfo, retries, cts, dongle_cts,
    /// MaxRetryNum and _ackCmdFlags are not declared in this class; they come from the
    /// UsbDataManager base, and every retry loop in this class counts on the same retries field.
    /// </summary>
    public class XInputDataManager : UsbDataManager, IUsbDataManager
    {
        /// <summary>
        /// Holds the last acknowledgement or input report that was processed. It is compared with
        /// each new report so that a repeated identical report can be dropped.
        /// </summary>
        public byte[] LastXinputBuffer = new byte[32];
        /// <summary>
        /// Holds the last screen-protocol report. It is set to null as soon as any other report
        /// arrives, so an identical screen report arriving after that is processed again rather
        /// than dropped.
        /// </summary>
        public byte[] LastPicBuffer = new byte[32];

        /// <summary>
        /// Static id of the last package in a configuration read. HandleGamePadInfo overwrites it
        /// from the device info, and UpdateTempArrayByte can switch it when package 0 carries the
        /// newer layout, so its value depends on the device last connected.
        /// </summary>
        public static byte PackageLength = Constant.PackLength;
        /// <summary>
        /// Holds the packets of the write in progress, each inner list being one complete report
        /// sent unchanged. Packet 0 goes out first, and each acknowledgement advances to the next
        /// packet.
        /// </summary>
        private readonly List<List<byte>> FullConfigList = new List<List<byte>>();
        /// <summary>
        /// Id of the last LED configuration package. TempLedConfigArrayByte has one more row than
        /// this value, so rows 0 through this id all fit.
        /// </summary>
        public static byte LedPackageLength = Constant.LedPackLengthNew;

        /// <summary>
        /// Payload offset: bytes 14 and 15 carry the protocol markers and the sub-command, so byte
        /// 16 holds the first data byte, which is the package id in read and write
        /// acknowledgements.
        /// </summary>
        public const int StartByte = 16;
        /// <summary>
        /// Static target of the current configuration read. The config-read and LED-read handlers
        /// both fill and report this same object.
        /// </summary>
        public static GamepadConfigReport CurrentGamepadConfig;
        /// <summary>
        /// Process-wide instance returned by GetCurrentInstance; the static flash and apply helpers
        /// drive their writes through it.
        /// </summary>
        public static XInputDataManager currentInstance;

        //存储当前传输包的最后一个包ID号
        private static int FullPackageCount;
        /// <summary>
        /// Stays true from ReadGamePadConfig until the last config package arrives;
        /// HandleGamepadConfigReadCB ignores 0x22 packets while it is false.
        /// </summary>
        public static bool IsReading;
        public static bool IsLEDReading;
        /// <summary>
        /// Makes sure only the first start acknowledgement of a write advances to packet 1. It is
        /// cleared again when a write completes with result 100.
        /// </summary>
        private static bool IsStartSend;
        /// <summary>
        /// Guards BuildDataAndWrite so ApplyConfigResultCB fires at most once per apply, whichever
        /// write chain finishes it.
        /// </summary>
        private static bool IsSuccessNotify;
        /// <summary>
        /// Index of the packet sent most recently. A retry timer resends only if this still equals
        /// CurrentWPIndex, meaning no acknowledgement has moved the write forward since that send.
        /// </summary>
        private int currentIndex;
        /// <summary>
        /// Index of the next packet to send from FullConfigList; it is 0 for the opening packet of
        /// a write.
        /// </summary>
        private int CurrentWPIndex;
        /// <summary>
        /// Id of the write acknowledgement last received. For flash writes it is counted locally
        /// instead of being read from the report.
        /// </summary>
        private static int ReadPackageId = -1; //当前包的序号
        public bool IsActiveReadCFGID; //CFGType 为1时 主动获取
        public bool IsOnlyReadCFGID; //是不是只读CFGID
        public bool IsWriting; //是否正在写数据
        public static bool IsWriteFlash = false;
        public static bool IsWriteFlashSuccess = false;
        public static bool IsWriteFlashLedSuccess = false;
        private FDGDeviceExtChipInfo mFDGExtChipInfo;
        /// <summary>
        /// Read buffer for configuration packages: row n holds the 10 payload bytes of package n.
        /// It is reallocated when the package length is learned or changes.
        /// </summary>
        public byte[,] TempConfigArrByte = new byte[PackageLength, 10];
        public List<byte> TempConfigListByte = new List<byte>();
        /// <summary>
        /// Read buffer for LED packages, one 10-byte row per package id. Unlike the config table it
        /// is allocated once and is not resized between reads.
        /// </summary>
        public byte[,] TempLedConfigArrayByte = new byte[LedPackageLength + 1, 10];
        public List<byte> TempLedConfigListByte = new List<byte>();

        //WriteGamePadConfig CB
        private IDelegateCallback WriteConfigCallback;

        /// <summary>
        /// Registers the device for a report index and zeroes the shared retry counter, so that a
        /// later GetDeviceInfo cycle starts with its full retry budget.
        /// </summary>
        public void UpdateFDGInfo(int reportIndex, FDGDeviceInfo fdgDeviceInfo)
        {
            AddFDgInfo(reportIndex, fdgDeviceInfo);
            retries = 0; //测试发现第一次连没有问题，第二次就会失败。所以vid切换成功重新赋值变量
        }

        /// <summary>
        /// Always makes reportIndex the active ReportIndex, even when the entry already exists.
        /// Only a newly added entry can trigger a device-info request.
        /// </summary>
        public void AddFDgInfo(int reportIndex, FDGDeviceInfo fdgDeviceInfo)
        {
            ReportIndex = reportIndex;
            if (!gFdgDeviceDic.ContainsKey(reportIndex))
            {
                FLog.d("Before reportIndex:" + ReportIndex + " info:" + JsonConvert.SerializeObject(gFdgDeviceDic));
                gFdgDeviceDic.Add(ReportIndex, fdgDeviceInfo);
                FLog.d("After reportIndex:" + ReportIndex + " info:" + JsonConvert.SerializeObject(gFdgDeviceDic));
                // A negative DeviceId means the device type is not yet known, so the gamepad info
                // command is sent; HandleGamePadInfo fills the entry in from the reply.
                if (gFdgDeviceDic[ReportIndex].DeviceId < 0) GetDeviceInfo();
            }
            else
            {
                FLog.d("After reportIndex:" + ReportIndex + " info:" + JsonConvert.SerializeObject(gFdgDeviceDic));
            }
        }

        #region Resole Data

        /// <summary>
        /// Called for every report of at least 32 bytes. The checks below run in a set order:
        /// screen replies first, then input handling for non-acknowledgement reports, then
        /// duplicate suppression, then the acknowledgement dispatch, and finally key/mouse parsing.
        /// </summary>
        public void ResolveUsbData(byte[] readBuffer)
        {
            // 屏幕传输协议
            if (readBuffer[14] == 0x5A && readBuffer[15] == 0xA5)
            {
                // The same screen reply can arrive more than once; an exact repeat of the previous
                // screen report is dropped so that ScreenDataTransService sees each step only
                // once.
                if (LastPicBuffer != null && LastPicBuffer.SequenceEqual(readBuffer)) return;
                LastPicBuffer = readBuffer;
                var cmdType = readBuffer[StartByte];
                // 0xD0 and 0xD1 report transfer progress, and bytes 18 to 20 are forwarded as they
                // are. 0xD2 and 0xD3 end the transfer, so the stream is closed before the result
                // is reported.
                if (cmdType == 0xD0 || cmdType == 0xD1)
                {
                    var needResendData = DataUtils.ByteToHexString(readBuffer);
                    ScreenDataTransService.HandlerPicData(0x54, readBuffer[18], readBuffer[19], readBuffer[20]);
                }
                else if (cmdType == 0xD2 || cmdType == 0xD3)
                {
                    ScreenDataTransService.CloseStream(FDGDeviceInfo);
                    ScreenDataTransService.HandlerPicTransferResult(0x54, readBuffer[StartByte], readBuffer[18],
                        readBuffer[20]);
                }

                return;
            }

            LastPicBuffer = null;
            // Reports without 0xA5 in byte 14 are live input. Operation listeners take priority
            // over mapping listeners, and mapping data is forwarded only when bytes 0 and 1 are
            // 0x00 0x14.
            if (readBuffer[14] != 0xA5) //Normal Package
            {
                if (IsListenOperationData)
                {
                    var formatByte = DataUtils.XInputFormatOperateEventData(readBuffer);
                    InvokeUsbData(formatByte);
                }
                else if (IsListenMappingData)
                {
                    if (readBuffer[0] == 0x00 && readBuffer[1] == 0x14)
                    {
                        var formatMappingByte = DataUtils.XInputFormatMapingData(readBuffer);
                        InvokeUsbMappingData(formatMappingByte);
                    }
                }

                // Each input report is also reduced to a key string for press statistics. An empty
                // string is not queued, and enqueue failures are ignored so that input handling
                // goes on.
                var cmdKey = CommonUtils.byteToHexString(DataUtils.XInputFormatOperateEventData(readBuffer));

                if (!string.IsNullOrEmpty(cmdKey))
                    try
                    {
                        KeyCountService.RecordQueue.Enqueue(cmdKey);
                    }
                    catch (Exception e)
                    {
                    }
            }

            // For F3, FP3, FP4 and F4 devices an exact repeat of the previous report is dropped
            // here, before any acknowledgement or key/mouse processing. Other models only get this
            // check for acknowledgements.
            if (FDGDeviceInfo != null && LastXinputBuffer.SequenceEqual(readBuffer))
                if (GamePadVersionUtils.IsF3Serial(FDGDeviceInfo) ||
                    GamePadVersionUtils.IsFP3Serial(FDGDeviceInfo) || GamePadVersionUtils.IsFP4Serial(FDGDeviceInfo))
                    return;
            if (FDGDeviceInfo != null && GamePadVersionUtils.IsF4Serial(FDGDeviceInfo) &&
                LastXinputBuffer.SequenceEqual(readBuffer))
                return;
            // Builds the key used to match an acknowledgement with the request that cleared its
            // flag in _ackCmdFlags.
            var isCmdKey = GetCmdKey(readBuffer);
            if (readBuffer[14] == 0xA5)
            {
                // Repeats of the previous acknowledgement are ignored, so a reply resent by the
                // device does not run its handler twice.
                if (LastXinputBuffer.SequenceEqual(readBuffer)) return;
                var subCmdType = readBuffer[15];
                //args是一个byte[] array, 第一个参数(args[1])就是 status命令字
                switch (subCmdType)
                {
                    case 0x10:
                        FLog.d("CallBack-- XInputDataManager: HandleGamePadInfo");
                        // Runs once per request: GetDeviceInfo stores false for this key, the
                        // first reply sets it to true and is handled, and later replies are
                        // skipped until the next request clears the flag again.
                        if (_ackCmdFlags.TryGetValue(isCmdKey, out var xinputGamePadIsRecvNumBack))
                            if (xinputGamePadIsRecvNumBack)
                                break;
                        _ackCmdFlags[isCmdKey] = true;
                        HandleGamePadInfo(readBuffer);
                        break;
                    case 0x11:
                        HandleDongleInfo(readBuffer);
                        break;
                    case 0x20:
                        // The first config-id reply after a request is always handled. Later
                        // replies are still handled unless an active read is pending, which lets
                        // replies that arrive without a request reach the notification path.
                        if (!_ackCmdFlags.TryGetValue(isCmdKey, out var xinputgamepadcfgIdIsRecvNumBack) ||
                            !xinputgamepadcfgIdIsRecvNumBack)
                        {
                            _ackCmdFlags[isCmdKey] = true;
                            HandleGamepadConfigId(readBuffer);
                        }
                        else
                        {
                            if (IsActiveReadCFGID) break;
                            HandleGamepadConfigId(readBuffer);
                        }

                        break;
                    case 0x22: //READ CONFIG CB
                        HandleGamepadConfigReadCB(readBuffer);
                        break;
                    // Each LED read package arrives under sub-command 0x27 and is collected by
                    // HandleLedConfigReadCB in the same way config packages are.
                    case 0x27://READ LED CONFIG CB
                        HandleLedConfigReadCB(readBuffer);
                        break;
                    // 0x25 and 0x23 both count as the start acknowledgement of a config write, and
                    // 0x2A and 0x28 do the same for an LED write. All of them move the write from
                    // packet 0 to packet 1.
                    case 0x25: //START WRITECMD CB
                        FLog.d("xbox data recv StartKMPC:");
                        HandleStartWriteGamepadConfig();
                        break;
                    // Per-packet acknowledgement of a config write; it sends the next packet or
                    // finishes the write.
                    case 0x24: //WRITE CB
                        HandleWriteGamepadConfigCBK(readBuffer);
                        break;
                    case 0x2A:
                        FLog.d("xbox data recv StartWriteLED:");
                        HandleStartWriteLEDConfig();
                        break;
                    case 0x28:
                        FLog.d("xbox data recv StartFlashWriteLED:");
                        HandleStartWriteLEDConfig();
                        break;
                    case 0x29:
                        HandleWriteLEDConfigCBK(readBuffer);
                        break;
                    case 0x23:
                        HandleStartWriteGamepadConfig();
                        break;
                    case 0xA0:
                        HandlerUUIDCB(readBuffer);
                        break;
                    case 0x41:
                        HandlerNRFLossCount(readBuffer);
                        break;
                    // Sub-command 0x30 carries several replies told apart by byte 16. Replies
                    // 0x03, 0x05 and 0x06 are accepted without any action.
                    case 0x30: //K1 GetSetPlatformCb
                        switch (readBuffer[StartByte])
                        {
                            case 0x3:
                                break;
                            case 0x5:
                                break;
                            case 0x6:
                                break;
                            case 0x07:
                                HandleK1TriggerInfo(readBuffer);
                                break;
                            case 0x04: // Get SleepTime

                                // The first lookup only logs the flag. The second lookup applies
                                // the same run-once rule used for the gamepad info reply, keyed on
                                // the request from GetSleepTimeInfo.
                                _ackCmdFlags.TryGetValue(isCmdKey, out var isFirstAckReceived3);
                                FLog.d("isFirstAckReceived3:" + isFirstAckReceived3);
                                if (_ackCmdFlags.TryGetValue(isCmdKey, out var K1GetSleepTimeIsRecvNumBack))
                                    if (K1GetSleepTimeIsRecvNumBack)
                                        break;
                                _ackCmdFlags[isCmdKey] = true;
                                HanderScreenInfoSleepTime(readBuffer);
                                break;
                            case 0x02:
                                HanderScreenInfo(readBuffer);
                                break;
                            case 0x10:
                                ScreenDataTransService.HandlerPicData(0x18, 0, 0, 0);
                                break;
                            case 0x12:
                                ScreenDataTransService.CloseStream(FDGDeviceInfo);
                                break;
                            case 0x11:
                                ScreenDataTransService.HandlerPicData(0x18, 0, 0, 0);
                                break;
                            // The extension-chip reply is matched with the V3 key format.
                            // HandleGamePadInfo clears that key before it sends the request, and a
                            // true value skips the reply.
                            case 0x01:
                                var cmdKeyV3 = GetCmdKeyV3(readBuffer);
                                if (_ackCmdFlags.TryGetValue(cmdKeyV3, out var K1CMD_GET_K1_PID_INFOIsRecvNumBack))
                                    if (K1CMD_GET_K1_PID_INFOIsRecvNumBack)
                                        break;
                                HanderExtensionChipInfo(readBuffer);
                                break;
                        }

                        break;
                    case 0x60:
                        switch (readBuffer[StartByte])
                        {
                            case 0x02:
                                KeyBrustService.HandleBurstInfo(readBuffer);
                                break;
                        }

                        break;
                    // Sub-command 0x50 groups the config-table replies by byte 16. The MAP status
                    // reply 0x06 needs no handling.
                    case 0x50:
                        switch (readBuffer[StartByte])
                        {
                            // 爆点单组配置
                            case 0x03:
                                HandlerSaveFlashConfigCB(readBuffer);
                                break;

                            case 0x02:
                                HandlerReadRandomIdCB(readBuffer);
                                break;

                            // 切换单个配置ID回调
                            case 0x05:
                                HandlerSwitchConfigIdCB(readBuffer);
                                break;

                            // 设置MAP映射状态回调
                            case 0x06:
                                break;

                            // 读取配置表中全球所有RandomId回调
                            case 0x04:
                                HandlerReadAllConfigRandomIDCB(readBuffer);
                                break;
                            // 修改按键MAP/飞线 回调 功能开关
                            case 0x07:
                                HandlerAllFuncSetConfigCB(readBuffer);
                                break;
                            default:
                                break;
                        }

                        break;
                }

                // Recorded only after dispatch, so the duplicate check above compares each
                // acknowledgement with the last one that was processed.
                LastXinputBuffer = readBuffer;
                return;
            }

            try
            {
                // PkgNum counts every report that reaches this point, meaning non-duplicate
                // reports that are not acknowledgements.
                PkgNum++;
                // Key/mouse parsing runs only when the feature is enabled and the report has the
                // 0x00 0x14 input header. A parse exception is logged so that report handling goes
                // on.
                if (IsOpenKeyMouFunc && readBuffer[0] == 0x00 && readBuffer[1] == 0x14 && readBuffer[14] != 0x5A)
                {
                    if (GamePadVersionUtils.IsK2Serial(FDGDeviceInfo))
                        KeyMouDataParse.ParseXInputData(readBuffer, FDGDeviceInfo);
                    else
                        KeyMouDataParse.ParseXInputData(readBuffer, FDGDeviceInfo);
                }
            }
            catch (Exception e)
            {
                FLog.d(@"KeyMouDataParse.ParseXInputData Exception:" + e.Message + e.StackTrace);
            }

            LastXinputBuffer = readBuffer;
        }

        #endregion

        #region Send Data

        /// <summary>
        /// 获取基础信息
        /// </summary>
        public void GetDeviceInfo()
        {
            // The delay grows with the retry limit: if MaxRetryGamepadInfoNum were 3, the timer
            // would wait 1000 + 600 = 1600 ms. HandleGamePadInfo cancels cts when the reply
            // arrives, and otherwise the timer calls ResendDataPacket, which sends the request
            // again.
            FLog.d("GetDeviceInfo");
            var cmd = XinputCommand.getSendData(CommandDic.SubCmdId["GamePadInfo"]);
            SendByteArray(cmd);
            var isCmdKey = GetCmdKey(cmd, false);
            // Clearing the flag after sending arms the run-once check in ResolveUsbData for the
            // 0x10 reply.
            _ackCmdFlags[isCmdKey] = false;

            cts = new CancellationTokenSource();
            Task.Delay(1000 + 200 * MaxRetryGamepadInfoNum, cts.Token).ContinueWith(t =>
            {
                if (!t.IsCanceled && retries < MaxRetryGamepadInfoNum)
                {
                    FLog.d(
                        $"【Xinput Gamepad Info Retry：{retries}】");
                    // ResendDataPacket increments retries and calls back into this method, so each
                    // resend starts a new timer until the limit is reached or a reply cancels it.
                    ResendDataPacket(cmd);
                }
                else
                {
                    retries = 0; //重试3次之后仍然失败，重置次数
                }
            });
        }

        /// <summary>
        /// dongle Info
        /// </summary>
        public void GetDongleInfo()
        {
            // Uses dongle_cts rather than cts, so a dongle query and a gamepad-info or write timer
            // can be pending together without cancelling each other, although they share the
            // retries counter.
            FLog.d("Xinput - GetDongleInfo");
            var cmd = XinputCommand.getSendData(CommandDic.SubCmdId["DongleInfo"]);
            SendByteArray(cmd);
            var isCmdKey = GetCmdKey(cmd, false);
            _ackCmdFlags[isCmdKey] = false;
            dongle_cts = new CancellationTokenSource();
            // Waits 500 + 100 × MaxRetryGamepadInfoNum ms; with a limit of 3 that is 800 ms.
            // HandleDongleInfo cancels the wait and resets retries.
            Task.Delay(500 + 100 * MaxRetryGamepadInfoNum, dongle_cts.Token).ContinueWith(t =>
            {
                FLog.d(
                    $"【XInput GetDongleInfo Retry 1：{retries}_{MaxRetryGamepadInfoNum}_{t.IsCanceled}】");
                if (!t.IsCanceled && retries < MaxRetryGamepadInfoNum)
                {
                    FLog.d(
                        $"【GetDongleInfo Retry 2：{retries}】");
                    retries++;
                    GetDongleInfo();
                }
                else
                {
                    retries = 0; //重试3次之后仍然失败，重置次数
                }
            });
        }

        /// <summary>
        /// 获取屏幕的状态栏和资源状态信息
        /// </summary>
        /// <returns></returns>
        public bool GetScreenInfo()
        {
            // Sends the request and reports true whatever SendByteArray returns; the reply comes
            // back as 0x30/0x02 to HanderScreenInfo.
            SendByteArray(XinputCommand.getK1Info(0x02));
            return true;
        }

        /// <summary>
        /// Sends a switch to config ConfigId and resends every 2 s until cts is cancelled or
        /// retries reaches 2. Because retries is shared, earlier retries from other requests reduce
        /// how many resends happen here.
        /// </summary>
        public bool SwitchConfig(int ConfigId)
        {
            var SendSwitchCmd = XinputCommand.getSendData(0x50, 0x05, (byte)ConfigId);
            SendByteArray(SendSwitchCmd);

            cts = new CancellationTokenSource();
            Task.Delay(2000, cts.Token).ContinueWith(t =>
            {
                if (!t.IsCanceled)
                {
                    FLog.d($"【SwitchConfig Retry：{retries}】");
                    var maxRetryNum = 2;
                    if (retries < maxRetryNum)
                    {
                        retries++;
                        SwitchConfig(ConfigId);
                    }
                }
            });

            return true;
        }

        public bool SwitchMapConfig(byte status)
        {
            var cmd = XinputCommand.getSendData(0x50, 0x06, status);
            SendByteArray(cmd);
            return true;
        }

        public bool Calibration(byte status)
        {
            // The status byte is passed to the device without change, and no reply is waited for
            // here.
            var cmd = XinputCommand.getSendData(0x14, status);
            SendByteArray(cmd);
            return true;
        }

        /// <summary>
        /// Cancels any pending timer before starting its own 500 ms timer. Retries are bounded by
        /// MaxRetryNum, which HandleGamePadInfo sets per model (0, 3 or 5), so with 0 the request
        /// is sent only once.
        /// </summary>
        public bool ReadAllConfigRandomId()
        {
            var cmd = XinputCommand.getSendData(0x50, 0x04);
            SendByteArray(cmd);

            cts?.Cancel();
            cts = new CancellationTokenSource();
            Task.Delay(500, cts.Token).ContinueWith(t =>
            {
                if (!t.IsCanceled)
                {
                    FLog.d($"【SwitchConfig Retry：{retries}】");

                    if (retries < MaxRetryNum)
                    {
                        retries++;
                        ReadAllConfigRandomId();
                    }
                }
            });
            return true;
        }

        public bool ApplyScreenInfo(FDGDeviceScreenInfo fdgScreenInfo)
        {
            // Only statusbarStatus is sent; the device reports the resulting state back through
            // the 0x30/0x02 reply.
            var cmd = XinputCommand.setK1Info(0x3, (byte)fdgScreenInfo.statusbarStatus);
            SendByteArray(cmd);
            return true;
        }

        /// <summary>
        /// Begins a package-by-package read: state is reset, then a single request for
        /// GamepadConfigId is sent, and the device answers with 0x22 packages until the one whose
        /// id equals PackageLength. IsReading is set before the report check, so it stays set when
        /// the report id is not registered.
        /// </summary>
        public void ReadGamePadConfig(GamepadConfigReport gamepadConfigModel, bool isOnlyReadCfgID = false)
        {
            IsReading = true;
            IsOnlyReadCFGID = isOnlyReadCfgID;
            TempConfigListByte.Clear();

            CurrentGamepadConfig = gamepadConfigModel;
            if (!gFdgDeviceDic.ContainsKey(CurrentGamepadConfig.ReportId)) return;
            try
            {
                var cmdArray =
                    XinputCommand.getSendData(CommandDic.SubCmdId["ReadConfigId"], (byte)gamepadConfigModel.GamepadConfigId);
                FLog.d("Start ReadConfgIdCmd:" + DataUtils.ByteToHexString(cmdArray));
                FLog.d("DeviceId:" + gFdgDeviceDic[gamepadConfigModel.ReportId].DeviceId);
                // A negative DeviceId means the device type is still unknown, and no read request
                // is sent until HandleGamePadInfo has set it.
                if (gFdgDeviceDic[gamepadConfigModel.ReportId].DeviceId >= 0) SendByteArray(cmdArray);
            }
            catch (Exception e)
            {
                FLog.d("GetGamePadConfig Exception Message:" + e.Message);
            }
        }

        /// <summary>
        /// Starts a write of prepared packets; nothing happens if the list is empty or a write is
        /// already running. Only packet 0 is sent here, and the rest are driven by
        /// acknowledgements. For a 7-packet list FullPackageCount is 6, and the write is complete
        /// when packet 6 is acknowledged.
        /// </summary>
        public void WriteGamePadConfig(List<List<byte>> list, IDelegateCallback writeConfigCallback, bool isFlash)
        {
            FLog.d("WriteGamePadConfig count:" + list.Count + "IsWriting:" + IsWriting);
            if (list.Count <= 0 || list == null || IsWriting) return;
            WriteConfigCallback = writeConfigCallback;
            IsWriting = true;

            IsStartSend = false;
            FullConfigList.Clear();
            FullConfigList.AddRange(list);
            // FullPackageCount holds the index of the last packet, not the number of packets.
            FullPackageCount = FullConfigList.Count - 1;
            CurrentWPIndex = 0;
            ReadPackageId = 0;

            FLog.d("Start To Write Config Package Length:" + list.Count);
            // The first send is not a resend, so the retry byte offset of 1 has no effect on this
            // packet.
            SendFullConfigDataPacket(false, 1);
        }

        #endregion

        #region HandleRecv Data

        /// <summary>
        /// 处理手柄基础信息
        /// </summary>
        /// <param name="readBuffer"></param>
        public void HandleGamePadInfo(byte[] readBuffer)
        {
            // The reply is used only if the active ReportIndex has an entry. A reply that arrives
            // before AddFDgInfo registered the device is discarded.
            if (gFdgDeviceDic.Count <= 0 || !gFdgDeviceDic.ContainsKey(ReportIndex)) return;
            // Resetting retries and cancelling cts stops the GetDeviceInfo resend loop now that an
            // answer has arrived.
            retries = 0;
            cts?.Cancel();

            var currentDeviceInfo = GetCurrentDeviceInfo(ReportIndex);
            if (currentDeviceInfo == null) return;
            var serialByte = readBuffer[StartByte];
            currentDeviceInfo.DeviceId = serialByte;
            currentDeviceInfo.DeviceIdInFlash = serialByte; //eeprom中的设备类型
            // If byte 16 is not a known type in GameHandleListDic, the device info may correct
            // DeviceId itself before the checks below.
            if (!GameHandleListDic.gameHandleDic.ContainsKey(currentDeviceInfo.DeviceId))
                currentDeviceInfo.UpdateDeviceIdByDeviceInfo();

            // A DeviceId of 0 or below stops processing here, so FDGDeviceInfo and key statistics
            // are left unchanged for that reply.
            if (currentDeviceInfo.DeviceId <= 0) return;
            {
                // Bytes 17 to 20 are stored both in order as DeviceMac and reversed as
                // DeviceMacFixed, and each is turned into a hex string with the colons trimmed.
                var MacString = new[] { readBuffer[17], readBuffer[18], readBuffer[19], readBuffer[20] };
                var MacStringFixed = new[] { readBuffer[20], readBuffer[19], readBuffer[18], readBuffer[17] };
                currentDeviceInfo.DeviceMac = DataUtils.ByteToHexStringNew(MacString).Trim(':'); //改为连续写入的顺序
                currentDeviceInfo.DeviceMacFixed = DataUtils.ByteToHexStringNew(MacStringFixed)
                    .Trim(':'); // 手柄固件错误写反了，所以对应手柄只需要读反向顺序的MAC即可
                var firmwareVersionReversed = readBuffer[21];
                var firmwareVersion = readBuffer[22];
                var firmVerMajor = firmwareVersionReversed & 0x0F;
                var firmVerMinor = firmwareVersionReversed >> 4;
                var firmVerPatch = firmwareVersion & 0x0F;
                var firmVerNo = firmwareVersion >> 4; //四位数0-15
                var BatteryLevel = readBuffer[23];
                var SerialType = readBuffer[24];
                var SensorNum = readBuffer[25];
                var motionSensorType = readBuffer[26];
                // The raw battery value is clamped to 98..114 and scaled linearly to a percentage.
                // For example, 106 gives (106 − 98) / 16 × 100 = 50, anything at or below 98 gives
                // 0, and anything at or above 114 gives 100.
                const float minBatteryDec = 98.0f;
                const float maxBatteryDec = 114.0f;
                if (BatteryLevel < minBatteryDec)
                    BatteryLevel = (byte)minBatteryDec;
                else if (BatteryLevel > maxBatteryDec)
                    BatteryLevel = (byte)maxBatteryDec;
                var batteryPercent = (int)((BatteryLevel - minBatteryDec) / (maxBatteryDec - minBatteryDec) * 100);


                //固件版本需要4个数字表示
                currentDeviceInfo.FirmwareVersionCode = firmVerNo * 1000 + firmVerPatch * 100 + firmVerMinor * 10 +
                                                        firmVerMajor;
                currentDeviceInfo.FirmwareVersion =
                    firmVerNo + "." + firmVerPatch + "." + firmVerMinor + "." + firmVerMajor;
                currentDeviceInfo.BatteryPercent = batteryPercent;
                currentDeviceInfo.MotionSensorType = motionSensorType == 1 ? "QST" : "ST";
                currentDeviceInfo.SelCfgId = readBuffer[27];

                //由于需要直接使用设备信息页面，获取MC，CPU等信息
                if ((SerialType & 0xFF) > 0) currentDeviceInfo.CpuType = "wch";
                else currentDeviceInfo.CpuType = "nordic";
                if (firmVerNo >= 6 && firmVerPatch >= 1) currentDeviceInfo.CpuType = "wch"; // k1 pro 模式
                // For wch devices a sensor byte of 0x01 means a direct USB link. Any other value
                // means a dongle link, and that path queries dongle info, whose reply does the
                // later notification.
                if (currentDeviceInfo.CpuType == "wch")
                {
                    if ((SensorNum & 0xFF) == 0x01)
                    {
                        currentDeviceInfo.ConnectType = FDGConncetType.FDG_CONNECT_TYPE_USB;
                        currentDeviceInfo.CpuName = "ch573";
                    }
                    else
                    {
                        currentDeviceInfo.ConnectType = FDGConncetType.FDG_CONNECT_TYPE_DONGLE;
                        currentDeviceInfo.CpuName = "ch571";
                        GetDongleInfo();
                    }
                }

                // These per-id names are then replaced from GameHandleListDic, so DeviceId must
                // have an entry in GameHandleListDic.gameHandleDic or the lookups below throw.
                switch (currentDeviceInfo.DeviceId)
                {
                    case 20:
                    case 21:
                    case 23:
                        currentDeviceInfo.GameHadleName = "f1";
                        if (currentDeviceInfo.CpuType == "wch")
                            currentDeviceInfo.GameHadleName = "f1wch";
                        break;
                    case 19:
                        currentDeviceInfo.GameHadleName = "apex2";
                        break;
                    case 22:
                        currentDeviceInfo.GameHadleName = "f1p";
                        break;
                    case 24:
                        currentDeviceInfo.GameHadleName = "k1";
                        break;
                    case 25:
                        currentDeviceInfo.GameHadleName = "fp1";
                        break;
                }

                currentDeviceInfo.GameHadleName =
                    GameHandleListDic.gameHandleDic[currentDeviceInfo.DeviceId].GameHadleName;
                currentDeviceInfo.ShowGameHadleName = GameHandleListDic.gameHandleDic[currentDeviceInfo.DeviceId]
                    .ShowGameHadleName;
                currentDeviceInfo.FirmwareName =
                    GameHandleListDic.gameHandleDic[currentDeviceInfo.DeviceId].FirmwareName;
                currentDeviceInfo.DONGLEFirmwareName =
                    GameHandleListDic.gameHandleDic[currentDeviceInfo.DeviceId].DONGLEFirmwareName;

                currentDeviceInfo.SIFirmwareVersion = GameHandleListDic
                    .gameHandleDic[currentDeviceInfo.DeviceId].SIFirmwareVersion;                
                currentDeviceInfo.ResName = GameHandleListDic.gameHandleDic[currentDeviceInfo.DeviceId].ResName;
                currentDeviceInfo.IsIP = GameHandleListDic.gameHandleDic[currentDeviceInfo.DeviceId].IsIP;
                currentDeviceInfo.ThemeBgColor =
                    GameHandleListDic.gameHandleDic[currentDeviceInfo.DeviceId].ThemeBgColor;
                currentDeviceInfo.ThemeFrColor =
                    GameHandleListDic.gameHandleDic[currentDeviceInfo.DeviceId].ThemeFrColor;
                currentDeviceInfo.ThemeFrHoverColor =
                    GameHandleListDic.gameHandleDic[currentDeviceInfo.DeviceId].ThemeFrHoverColor;
                currentDeviceInfo.LedNum = GameHandleListDic.gameHandleDic[currentDeviceInfo.DeviceId].LedNum;
                currentDeviceInfo.LcdFirmwareName = GameHandleListDic
                    .gameHandleDic[currentDeviceInfo.DeviceId].LcdFirmwareName;
                currentDeviceInfo.TriggerFirmwareName = GameHandleListDic
                    .gameHandleDic[currentDeviceInfo.DeviceId].TriggerFirmwareName;

                // After the table lookup, these ids get fixed FirmwareName values. Ids 20 and 21
                // take "f1wch" when the CPU family is wch.
                switch (currentDeviceInfo.DeviceId)
                {
                    case 19:
                        currentDeviceInfo.FirmwareName = "apex2";
                        break;
                    case 20:
                    case 21:
                        currentDeviceInfo.FirmwareName = "f1";
                        if (currentDeviceInfo.CpuType == "wch")
                            currentDeviceInfo.FirmwareName = "f1wch";
                        break;
                    case 23:
                        currentDeviceInfo.FirmwareName = "f1p";
                        break;
                    case 22:
                        currentDeviceInfo.FirmwareName = "f1p";
                        break;
                    case 24:
                        currentDeviceInfo.FirmwareName = "k1";
                        break;
                    case 25:
                        currentDeviceInfo.FirmwareName = "fp1";
                        break;
                }

                // MaxRetryNum sets how many times a config packet or a random-id request is
                // resent. It is 3 for the f3 names, 5 for the k2 names and 0 for the others, and
                // the Hori names get a matching CURRENT_DEVICE_TYPE.
                MaxRetryNum = 0;
                switch (currentDeviceInfo.GameHadleName)
                {
                    case "f1":
                    case "f1wch":
                        Constant.CURRENT_DEVICE_TYPE = DeviceType.Hori_Standard;
                        break;
                    case "apex2":
                        Constant.CURRENT_DEVICE_TYPE = DeviceType.Hori_Apex3;
                        break;
                    case "f1p":
                        Constant.CURRENT_DEVICE_TYPE = DeviceType.Hori_Standard_Pro;
                        break;
                    case "k1":
                    case "fp1":
                    case "K1Pirate":
                    case "K1SF":
                        Constant.CURRENT_DEVICE_TYPE = DeviceType.Hori_K1;
                        break;
                    case "f3":
                    case "f3pip":
                    case "f3p":
                    case "f3peva":
                    {
                        MaxRetryNum = 3;
                        break;
                    }
                    case "k2":
                    case "k2hsh":
                    {
                        MaxRetryNum = 5;
                        break;
                    }
                    default:
                        MaxRetryNum = 0;
                        break;
                }

                currentDeviceInfo.IsConnect = true;
                currentDeviceInfo.Keys = GamePadHelper.GetKeysByDeviceId(currentDeviceInfo.DeviceId);

                if (currentDeviceInfo.DeviceId > 0)
                {
                    GamePadVersionUtils.UpdageGamepadConfigInfo(currentDeviceInfo);
                    // The read length now follows the connected model, and the buffer gets
                    // PackageLength + 1 rows so that the last package id is a valid row.
                    PackageLength = (byte)currentDeviceInfo.PackageLength;
                    TempConfigArrByte = new byte[PackageLength + 1, 10];
                    var isSend = false;
                    // Extension-chip info is requested only while ExtChipInfo is still null.
                    // isSend makes sure the request goes out at most once even when both
                    // conditions hold, and the V3 flag is cleared so that the 0x30/0x01 reply is
                    // not skipped.
                    if (GamePadVersionUtils.IsNeedGetExtChipInfo(currentDeviceInfo) &&
                        currentDeviceInfo.ExtChipInfo == null)
                    {
                        var getK1ExtInfoCmd = XinputCommand.getK1ExtInfo();
                        isSend = true;
                        var cmdExtKeyV3 = GetCmdKeyV3(getK1ExtInfoCmd, false);
                        _ackCmdFlags[cmdExtKeyV3] = false;
                        SendByteArray(getK1ExtInfoCmd);
                    }

                    if (GamePadVersionUtils.IsSupportSI(currentDeviceInfo) && currentDeviceInfo.ExtChipInfo == null && !isSend)
                    {
                        var getK1ExtInfoCmd = XinputCommand.getK1ExtInfo();
                        var cmdExtKeyV3 = GetCmdKeyV3(getK1ExtInfoCmd, false);
                        _ackCmdFlags[cmdExtKeyV3] = false;
                        SendByteArray(getK1ExtInfoCmd);
                    }
                }

                // Requests the selected config id as an active read. USB devices notify their info
                // right away, while dongle devices notify from HandleDongleInfo once the link type
                // is known.
                ReadGamepadConfigId();
                if (currentDeviceInfo.ConnectType == FDGConncetType.FDG_CONNECT_TYPE_USB &&
                    GamePadVersionUtils.IsFuncSupport(currentDeviceInfo) && currentDeviceInfo.DeviceId > 0)
                {
                    GamepadInfoNotice.ReadGamepadInfoCB();
                }
            }

            FDGDeviceInfo = currentDeviceInfo;
            FLog.d("CallBack-- XInput Mode Read gamehandle info(JSON)：" + JsonConvert.SerializeObject(gFdgDeviceDic));

            //使用mac地址查询键盘按键按下统计池中对应的数据
            KeyCountService.InitData(FDGDeviceInfo.DeviceMac);
            KeyCountService.UpdateStartUserTime(currentDeviceInfo.DeviceMac);
        }

        public void HandleGamepadConfigId(byte[] readBuffer)
        {
            var currentDeviceInfo = GetCurrentDeviceInfo(ReportIndex);
            if (currentDeviceInfo == null) return;
            // Byte 16 is the selected config id. SelSwitchCfgId defaults to 0x04 and takes byte 18
            // only when byte 17 is 0xA0.
            currentDeviceInfo.SelCfgId = readBuffer[StartByte];
            currentDeviceInfo.SelSwitchCfgId = 0x04; // 16 or 18 byte mean 0x04 switch success or not
            if (readBuffer[0x11] == 0xA0) currentDeviceInfo.SelSwitchCfgId = readBuffer[0x12];

            // An active read, started by ReadGamepadConfigId, is reported once through
            // ActiveReadGamepadIdCB and then cleared. Every other config-id reply is reported as a
            // read or a switch.
            if (IsActiveReadCFGID)
            {
                IsActiveReadCFGID = false;
                GamepadInfoNotice.ActiveReadGamepadIdCB();
            }
            else
            {
                GamepadInfoNotice.ReadOrSwitchGamepadIdCB();
            }
        }

        /// <summary>
        /// 接收dongle信息
        /// </summary>
        /// <param name="readBuffer"></param>
        public void HandleDongleInfo(byte[] readBuffer)
        {
            // Stops the GetDongleInfo retry loop and resets the shared retry counter.
            retries = 0;
            dongle_cts?.Cancel();
            var currentDeviceInfo = GetCurrentDeviceInfo(ReportIndex);
            if (currentDeviceInfo == null) return;
            var dongleByte = readBuffer[StartByte];
            var dongleReversedFirmver = readBuffer[0x11];
            var verMajor = dongleReversedFirmver & 0x0F;
            var verMinor = dongleReversedFirmver >> 4;
            var verPatch = dongleByte & 0x0F;
            var verNo = dongleByte >> 4; //四位数0-15
            if (verMajor + verMinor + verPatch + verNo > 0)
            {
                // is Dongle
                currentDeviceInfo.DongleVersion = verNo + "." + verPatch + "." + verMinor + "." + verMajor;
                FLog.d("xinput dongle Version :" + currentDeviceInfo.DongleVersion);
                currentDeviceInfo.ConnectType = FDGConncetType.FDG_CONNECT_TYPE_DONGLE;
            }
            else
            {
                // is USB
                currentDeviceInfo.ConnectType = FDGConncetType.FDG_CONNECT_TYPE_USB;
            }

            // Gamepad info is reported for supported models once DeviceId is known and the link
            // type has been set.
            if (GamePadVersionUtils.IsFuncSupport(currentDeviceInfo) && currentDeviceInfo.DeviceId > 0)
                GamepadInfoNotice.ReadGamepadInfoCB();
        }

        /// <summary>
        /// 屏幕的休眠时间
        /// </summary>
        /// <param name="readBuffer"></param>
        public void HanderScreenInfoSleepTime(byte[] readBuffer)
        {
            var currentDeviceInfo = GetCurrentDeviceInfo(ReportIndex);
            if (currentDeviceInfo == null) return;
            if (currentDeviceInfo.ScreenInfo == null) currentDeviceInfo.ScreenInfo = new FDGDeviceScreenInfo();
            currentDeviceInfo.ScreenInfo.sleepTime = readBuffer[0x11];
            currentDeviceInfo.ScreenInfo.isSwitch = readBuffer[0x12] == 0x1;
            // A sleep time of 255 is stored as 15 rather than passed on. isSwitch is true only
            // when byte 18 is exactly 0x01.
            if (readBuffer[0x11] == 255) currentDeviceInfo.ScreenInfo.sleepTime = 15;
            // 发送休眠时间

            GamepadInfoNotice.GetSleepTimeCB(JsonConvert.SerializeObject(currentDeviceInfo));
        }

        /// <summary>
        /// 外壳的状态栏和资源状态信息
        /// @0	0x01关闭屏幕显示	0x02打开屏幕显示
        /// @1	0x01切换到同步模式	0x02切换到独立模式
        /// </summary>
        /// <param name="readBuffer"></param>
        public void HanderScreenInfo(byte[] readBuffer)
        {
            FLog.d("HanderScreenInfo:" + ReportIndex);
            var currentDeviceInfo = GetCurrentDeviceInfo(ReportIndex);
            if (currentDeviceInfo == null) return;
            if (currentDeviceInfo.ScreenInfo == null) currentDeviceInfo.ScreenInfo = new FDGDeviceScreenInfo();
            // Bytes 17 and 18 are stored as they are and posted with the report id, so that
            // listeners can tell which device they belong to.
            currentDeviceInfo.ScreenInfo.statusbarStatus = readBuffer[0x11];
            currentDeviceInfo.ScreenInfo.resourceStatus = readBuffer[0x12];

            var model = new ScreenInfoReport();
            model.ReportId = ReportIndex;
            model.ScreenInfo = currentDeviceInfo.ScreenInfo;
            FLog.d("screenInfoR:" + JsonConvert.SerializeObject(model));
            OBTAROProtocolService.PostMessage((int)FDGMessageType.FDG_MSG_SCREEN_INFO,
                JsonConvert.SerializeObject(model));
        }

        /// <summary>
        /// 扩展芯片信息
        /// </summary>
        /// <param name="data"></param>
        public void HanderExtensionChipInfo(byte[] data)
        {
            var currentDeviceInfo = GetCurrentDeviceInfo(ReportIndex);
            if (currentDeviceInfo == null) return;

            var firmwareVersionMajor = 0;
            var firmwareHighMajor = 0;
            var firmwareVersionMinor = 0;
            var firmwareHighMinor = 0;

            var lcdVersionMajor = 0;
            var lcdHighMajor = 0;
            var lcdVersionMinor = 0;
            var lcdHighMinor = 0;

            var switchVersionMajor = 0;
            var switchHighMajor = 0;
            var switchVersionMinor = 0;
            var switchHighMinor = 0;

            // Uses one lazily created object held by this manager and fills it in place. The
            // device info then references that same object.
            var extChipInfo = GetExtChipInfo();
            if (GamePadVersionUtils.K2Serial.Contains(currentDeviceInfo.DeviceId))
            {
                // On K2 models, the high nibble is masked and shifted down. For example, 0x23
                // gives 2 and 3.
                firmwareHighMajor = (data[0x11] & 0xF0) >> 4;
                firmwareVersionMajor = data[0x11] & 0x0F;
                firmwareVersionMinor = data[0x12] & 0x0F;
                firmwareHighMinor = data[0x12] >> 4;

                lcdHighMajor = (data[0x13] & 0xF0) >> 4;
                lcdVersionMajor = data[0x13] & 0x0F;
                lcdVersionMinor = data[0x14] & 0x0F;
                lcdHighMinor = data[0x14] >> 4;

                switchHighMajor = (data[0x15] & 0xF0) >> 4;
                switchVersionMajor = data[0x15] & 0x0F;
                switchVersionMinor = data[0x16] & 0x0F;
                switchHighMinor = data[0x16] >> 4;
                extChipInfo.ExtCpuVerion = firmwareHighMajor + "." + firmwareVersionMajor + "." +
                                           firmwareHighMinor + "." +
                                           firmwareVersionMinor;
                extChipInfo.LcdVersion = lcdHighMajor + "." + lcdVersionMajor + "." + lcdHighMinor + "." +
                                         lcdVersionMinor;
                extChipInfo.SwitchExtCpuVersion = switchHighMajor + "." + switchVersionMajor +
                                                  "." + switchHighMinor + "." + switchVersionMinor;
            }
            else
            {
                // On other models the first byte is used whole as the major number, so 0x11 = 7
                // and 0x12 = 0x21 give the extension CPU version "7.2.1". The switch version keeps
                // the four-part nibble layout.
                firmwareVersionMajor = data[0x11];
                firmwareVersionMinor = data[0x12] & 0x0F;
                firmwareHighMinor = data[0x12] >> 4;

                lcdVersionMajor = data[0x13];
                lcdVersionMinor = data[0x14] & 0x0F;
                lcdHighMinor = data[0x14] >> 4;

                switchVersionMajor = data[0x15] & 0x0F;
                switchHighMajor = data[0x15] >> 4;

                switchVersionMinor = data[0x16] & 0x0F;
                switchHighMinor = data[0x16] >> 4;
                extChipInfo.ExtCpuVerion = firmwareVersionMajor + "." + firmwareHighMinor + "." +
                                           firmwareVersionMinor;
                extChipInfo.LcdVersion =
                    lcdVersionMajor + "." + lcdHighMinor + "." + lcdVersionMinor;
                extChipInfo.SwitchExtCpuVersion =
                    switchHighMajor + "." + switchVersionMajor + "." + switchHighMinor + "." + switchVersionMinor;
            }

            var versionPy = data[0x17]; // 扩展版本固件版本
            var versionAlt = data[0x18];

            //获取标准版本号
            var versionBs = data[0x19];
            var bs21CommVersion = data[0x1A];
            // Each version is formed from two bytes read high byte first; for example, 0x01 and
            // 0x02 give 0x0102 = 258, which DataUtils.FormateVersion turns into text.
            var pyV = (versionPy << 8) | versionAlt;
            extChipInfo.PYVersion = DataUtils.FormateVersion(pyV);
            var bs21V = (versionBs << 8) | bs21CommVersion;
            extChipInfo.Bs21Version = DataUtils.FormateVersion(bs21V);
            currentDeviceInfo.ExtChipInfo = extChipInfo;

            GamepadInfoNotice.NotifyGamepadInfoUpdate();
        }

        /// <summary>
        /// 手柄配置信息读取完成回调
        /// </summary>
        /// <param name="readBuffer"></param>
        public async void HandleGamepadConfigReadCB(byte[] readBuffer)
        {
            // Each 0x22 package carries its id in byte 16 and 10 config bytes from byte 17.
            // Packages arriving while no read is active are ignored.
            var PackageId = (int)readBuffer[StartByte];
            if (IsReading)
            {
                // Package ids above PackageLength are not stored. UpdateTempArrayByte can raise
                // PackageLength while it handles package 0, before the end check below runs.
                if (PackageId <= PackageLength) UpdateTempArrayByte(readBuffer);

                FLog.d($"【XInput】Read Cfg ID:{CurrentGamepadConfig.GamepadConfigId}" +
                       $"- CallBack Length::{PackageLength} " +
                       $"Index:{PackageId} Receive Length:{TempConfigArrByte.Length} ");

                // The read is complete only when the package whose id equals PackageLength
                // arrives. If it is lost, IsReading stays true and nothing is reported.
                if (PackageId == PackageLength)
                {
                    IsReading = false;
                    if (CurrentGamepadConfig != null)
                    {
                        GamepadConfigBase.CurrentDeviceId = gFdgDeviceDic[ReportIndex].DeviceId;
                        var packDatalist = new List<byte>();
                        // Flattens the table row by row, so the result is (PackageLength + 1) × 10
                        // bytes with package 0 first.
                        for (var i = 0; i < TempConfigArrByte.GetLength(0); i++)
                        for (var j = 0; j < TempConfigArrByte.GetLength(1); j++)
                            packDatalist.Add(TempConfigArrByte[i, j]);
                        // The first two bytes form a big-endian version: 0x00, 0x02 gives 2. Only
                        // byte 1 picks the decoder, and a value other than 1, 2 or 3 leaves
                        // ConfigBean as it was.
                        if (packDatalist.Count >= 2)
                            CurrentConfigVersion = BitConverter.ToInt16(new[] { packDatalist[1], packDatalist[0] }, 0);
                        FLog.d($"【XInput】CurrentConfigVersion:{packDatalist[1]}");
                        if (packDatalist[1] == 1)
                            CurrentGamepadConfig.ConfigBean =
                                GamepadConfigUtilsV1.ConvertGPConfigByByte(packDatalist);
                        else if (packDatalist[1] == 2)
                            CurrentGamepadConfig.ConfigBean =
                                GamepadConfigUtilsV2.ConvertGPConfigByByte(packDatalist);
                        else if (packDatalist[1] == 3)
                            CurrentGamepadConfig.ConfigBean =
                                GamepadConfigUtilsV3.ConvertGPConfigByByte(packDatalist);
                        if (CurrentGamepadConfig.ConfigBean != null)
                        {
                            var currentDeviceInfo = gFdgDeviceDic[ReportIndex];
                            FLog.d("currentDeviceInfo:" + JsonConvert.SerializeObject(currentDeviceInfo));
                            var isSupportNewLedConfig =
                                GamePadVersionUtils.IsSupportNewLedConfig(currentDeviceInfo);
                            FLog.d("isSupportNewLedConfig:" + isSupportNewLedConfig);
                            // On models with the newer LED layout the reply is held back: an LED
                            // read starts after 50 ms, and HandleLedConfigReadCB reports the
                            // combined result.
                            if (isSupportNewLedConfig)
                            {
                                await Task.Delay(50).ContinueWith(t => { ReadNewLedConfig(CurrentGamepadConfig); });
                            }
                            else
                            {
                                FLog.d("IsOnlyReadCFGID:" + IsOnlyReadCFGID);
                                if (IsOnlyReadCFGID)
                                    GamepadConfigNotice.ReadConfigOnlyCFGIDCB(CurrentGamepadConfig);
                                else
                                    GamepadConfigNotice.ReadConfigCB(CurrentGamepadConfig);
                                TempConfigListByte.Clear();
                            }
                        }
                    }

                    FLog.d("Gamepad Config Info is read Finished");
                }
            }
        }

        public void HandleStartWriteGamepadConfig()
        {
            FLog.d("IsStartSend:" + IsStartSend);
            FLog.d("IsStartSend:" + IsStartSend);
            // The start acknowledgement stops the retry timer of packet 0. It sends packet 1 only
            // once per write, even if the device repeats the start reply.
            retries = 0;
            cts?.Cancel();
            if (!IsStartSend)
            {
                CurrentWPIndex += 1;
                SendFullConfigDataPacket();
                IsStartSend = true;
            }
        }

        public void HandleWriteGamepadConfigCBK(byte[] readBuffer)
        {
            FLog.d(
                $"Gamepad Config CB【ReadPackageId:{ReadPackageId}】 【FullPackageCount:{FullPackageCount}】【CurrentWPIndex:{CurrentWPIndex}】");
            // Only a write started through WriteGamePadConfig has a callback. Without one, the
            // acknowledgement is ignored.
            if (WriteConfigCallback == null) return;
            retries = 0;
            cts?.Cancel();
            // During a flash write the id is counted locally and goes up by one per
            // acknowledgement. Otherwise the id is taken from byte 16 of the reply.
            if (IsWriteFlash) ReadPackageId++;
            else ReadPackageId = readBuffer[StartByte];

            // An acknowledgement for a packet before the current index is stale or repeated and
            // does not move the write forward.
            if (ReadPackageId < CurrentWPIndex) return;
            CurrentWPIndex += 1;
            // With FullPackageCount 6: the acknowledgement of id 5 moves the index to 6 and sends
            // packet 6, then id 6 moves it to 7 and ends the write. The callback gets 100 only
            // when the last id was acknowledged; ending by index alone clears the state without a
            // callback.
            if (CurrentWPIndex > FullPackageCount || ReadPackageId == FullPackageCount)
            {
                if (IsWriting)
                {
                    FLog.d(
                        $"Gamepad Config Send Success【ReadPackageId:{ReadPackageId}】 【FullPackageCount:{FullPackageCount}】【CurrentWPIndex:{CurrentWPIndex}】");
                    FullConfigList.Clear();
                    CurrentWPIndex = 0;
                    // IsWriting is cleared before the callback runs, so the callback can start the
                    // next write itself; BuildDataAndWrite chains its extension write this way.
                    IsWriting = false;
                    if (ReadPackageId == FullPackageCount)
                    {
                        WriteConfigCallback.Invoke(100);
                        IsStartSend = false;
                    }

                    FLog.d($"Gamepad Config Send Success【IsWriting:{IsWriting}】");
                }
            }
            else
            {
                SendFullConfigDataPacket();
            }
        }

        // K1 STG
        public void HandleK1TriggerInfo(byte[] readBuffer)
        {
        }

        #endregion

        public bool SendByteArray(byte[] data)
        {
            // Returns false without sending when the driver reports it cannot write. Callers that
            // ignore the result still count the command as sent.
            if (!XBoxFilter.canWrite())
            {
                FLog.d("XFilter: CanWrite:------------>>： " + XBoxFilter.canWrite());
                return false;
            }

            try
            {
                // The driver takes an unmanaged pointer, so the bytes are copied into a buffer of
                // the same length. The finally block frees that buffer whether the write succeeds
                // or throws.
                var outputBuffer = Marshal.AllocHGlobal(data.Length);
                try
                {
                    Marshal.Copy(data, 0, outputBuffer, data.Length);
                    var result = XBoxFilter.writeData(outputBuffer, (uint)data.Length);
                    FLog.d($"XFilter WriteData[{data.Length}]: {DataUtils.ByteToHexString(data)}:------------>>:{result}");
                    return result;
                }
                finally
                {
                    Marshal.FreeHGlobal(outputBuffer);
                }
            }
            catch (Exception e)
            {
                FLog.d("Xinput Mode Write Error:" + e.Message);
                return false;
            }
        }

        public static XInputDataManager GetCurrentInstance()
        {
            // Created on first use; later calls return the same instance.
            if (currentInstance == null)
                currentInstance = new XInputDataManager();
            return currentInstance;
        }

        public bool CallbackDataReceive(IntPtr pData, uint Context)
        {
            try
            {
                if (pData == IntPtr.Zero)
                {
                    FLog.d("xboxfilter callback error");
                }

                var readInfo =
                    (PXBOX_DATA_ITEM)Marshal.PtrToStructure(pData, typeof(PXBOX_DATA_ITEM));
                // Only reports of 32 bytes or more are dispatched, because ResolveUsbData reads
                // fixed offsets up to byte 29. Shorter data is dropped, and any exception is
                // logged and the method still returns true.
                if (readInfo.usbData == null) return false;
                DataUtils.ByteToHexString(readInfo.usbData);
                if (readInfo.usbData.Length >= 32)
                {
                    var extend = readInfo.usbData[1];
                    ResolveUsbData(readInfo.usbData);
                }
            }
            catch (Exception e)
            {
                FLog.d("XInputDataManager callback error" + e.Message + "Exception:" + e.StackTrace);
            }

            return true;
        }

        /// <summary>
        /// 超时自动重发
        /// </summary>
        private void ResendDataPacket(byte[] Cmd)
        {
            FLog.d(
                $"【ResendDataPacket retries:】:{retries}__MaxRetryGamepadInfoNum:{MaxRetryGamepadInfoNum}___currentIndex:{currentIndex}___CurrentWPIndex:{CurrentWPIndex}");
            // Resends the gamepad info request through GetDeviceInfo, but only under the retry
            // limit and while currentIndex equals CurrentWPIndex, so a config write that has moved
            // forward prevents the resend.
            if (retries < MaxRetryGamepadInfoNum && currentIndex == CurrentWPIndex)
            {
                retries++;
                GetDeviceInfo();
            }
        }

        public bool GetSleepTimeInfo()
        {
            // Clears the flag for the sleep-time request so that the first 0x30/0x04 reply is
            // handled and any later copies are skipped.
            var cmd = XinputCommand.getK1Info(0x04);
            SendByteArray(cmd);
            var isCmdKey = GetCmdKey(cmd, false);
            _ackCmdFlags[isCmdKey] = false;
            return true;
        }

        // 获取配置类功能的开关状态
        public bool GetAllFuncSetConfigStatus()
        {
            // Clears the flag for this request so that its reply can be matched; the reply is
            // handled under 0x50/0x07.
            var cmd = XinputCommand.GetGamePadMapConfigCmd(0x07);
            SendByteArray(cmd);
            var isCmdKey = GetCmdKey(cmd, false);
            _ackCmdFlags[isCmdKey] = false;
            return true;
        }

        public bool SwitchXInput2Android()
        {
            // Both mode switches return the driver's write result directly, without waiting for or
            // retrying an acknowledgement.
            var cmd = XinputCommand.getSendData(0x17);
            var isSuccess = SendByteArray(cmd);
            return isSuccess;
        }

        public bool SwitchXInput2OTA()
        {
            var cmd = XinputCommand.getSendData(0x30, 0x0F);
            var isSuccess = SendByteArray(cmd);
            return isSuccess;
        }

        //////LED Config

        public void ReadNewLedConfig(GamepadConfigReport gamepadConfigModel)
        {
            FLog.d("Start Read Led ConfgId ReadNewLedConfig 00");
            IsLEDReading = true;
            TempLedConfigListByte.Clear();

            CurrentGamepadConfig = gamepadConfigModel;
            if (!gFdgDeviceDic.ContainsKey(CurrentGamepadConfig.ReportId)) return;
            try
            {
                var cmdArray =
                    XinputCommand.getSendData(CommandDic.SubCmdId["ReadLedConfigById"],
                        (byte)gamepadConfigModel.GamepadConfigId);
                FLog.d("Start Read Led ConfgId Cmd  11:" + DataUtils.ByteToHexString(cmdArray));

                if (gFdgDeviceDic[gamepadConfigModel.ReportId].DeviceId >= 0)
                {
                    FLog.d("Start Read Led ConfgId 22:");
                    SendByteArray(cmdArray);
                }
            }
            catch (Exception e)
            {
                FLog.d("Get GamePad Led Config Exception Message:" + e.Message);
            }
        }

        /// <summary>
        /// 获取当前ConfigId
        /// </summary>
        public void ReadGamepadConfigId()
        {
            // Marks the next config-id reply as an active read, so that HandleGamepadConfigId
            // sends it to ActiveReadGamepadIdCB and not to the switch notification.
            IsActiveReadCFGID = true;
            var cmdArray = XinputCommand.getSendData(CommandDic.SubCmdId["GetCurConfigId"]);
            SendByteArray(cmdArray);
            var cmdKey = GetCmdKey(cmdArray, false);
            _ackCmdFlags[cmdKey] = false;
        }

        public void UpdateGamePadInfo()
        {
        }

        public FDGDeviceExtChipInfo GetExtChipInfo()
        {
            if (mFDGExtChipInfo == null) mFDGExtChipInfo = new FDGDeviceExtChipInfo();
            return mFDGExtChipInfo;
        }

        public void HandleLedConfigReadCB(byte[] readBuffer)
        {
            var PackageId = (int)readBuffer[StartByte];
            if (IsLEDReading)
            {
                // Collects LED packages up to LedPackageLength. The package whose id equals
                // LedPackageLength completes the read.
                if (PackageId <= LedPackageLength) UpdateTempLedConfigArrayByte(readBuffer);

                FLog.d($"【XInput】Read LED Cfg ID:{CurrentGamepadConfig.GamepadConfigId}" +
                       $"- CallBack Length::{LedPackageLength} " +
                       $"Index:{PackageId} Receive Length:{TempLedConfigArrayByte.Length} ");

                if (PackageId == LedPackageLength)
                {
                    IsLEDReading = false;
                    if (CurrentGamepadConfig != null)
                    {
                        GamepadConfigBase.CurrentDeviceId = gFdgDeviceDic[ReportIndex].DeviceId;
                        var packDatalist = new List<byte>();
                        for (var i = 0; i < TempLedConfigArrayByte.GetLength(0); i++)
                        for (var j = 0; j < TempLedConfigArrayByte.GetLength(1); j++)
                            packDatalist.Add(TempLedConfigArrayByte[i, j]);
                        // The LED settings are placed into ConfigBean, which the preceding config
                        // read filled in. Listeners are told about the combined config only when
                        // the device supports the newer LED layout.
                        CurrentGamepadConfig.ConfigBean.Basic.NewLedConfig =
                            GamepadConfigUtilsV2.ConvertLEDConfigByByte(packDatalist);
                        if (CurrentGamepadConfig.ConfigBean != null &&
                            GamePadVersionUtils.IsSupportNewLedConfig(gFdgDeviceDic[ReportIndex]))
                        {
                            if (IsOnlyReadCFGID)
                                GamepadConfigNotice.ReadConfigOnlyCFGIDCB(CurrentGamepadConfig);
                            else
                                GamepadConfigNotice.ReadConfigCB(CurrentGamepadConfig);
                            TempLedConfigListByte.Clear();
                        }
                    }

                    FLog.d("LED Config Info is read Finished");
                }
            }
        }

        public void HandleStartWriteLEDConfig()
        {
            FLog.d("IsStartSend:" + IsStartSend);
            retries = 0;
            cts?.Cancel();
            // Same start handling as for a config write: a repeated start reply does not send
            // packet 1 again.
            if (!IsStartSend)
            {
                CurrentWPIndex += 1;
                SendFullConfigDataPacket();
                IsStartSend = true;
            }
        }

        // led changed
        public void HandleWriteLEDConfigCBK(byte[] readBuffer)
        {
            FLog.d(
                $"Gamepad LED Config CB【ReadPackageId:{ReadPackageId}】 【FullPackageCount:{FullPackageCount}】【CurrentWPIndex:{CurrentWPIndex}】");
            if (WriteConfigCallback == null) return;
            retries = 0;
            cts?.Cancel();
            // Counts acknowledgements the same way as the config handler. Here IsWriting is
            // cleared only after the callback has returned.
            if (IsWriteFlash) ReadPackageId++;
            else ReadPackageId = readBuffer[StartByte];

            if (ReadPackageId < CurrentWPIndex) return;
            CurrentWPIndex += 1;
            if (CurrentWPIndex > FullPackageCount || ReadPackageId == FullPackageCount)
            {
                if (IsWriting)
                {
                    FLog.d(
                        $"Gamepad LED Config Send Success【ReadPackageId:{ReadPackageId}】 【FullPackageCount:{FullPackageCount}】【CurrentWPIndex:{CurrentWPIndex}】");
                    FullConfigList.Clear();
                    CurrentWPIndex = 0;
                    if (ReadPackageId == FullPackageCount)
                    {
                        WriteConfigCallback.Invoke(100);
                        IsStartSend = false;
                    }

                    IsWriting = false;
                }
            }
            else
            {
                SendFullConfigDataPacket();
            }
        }

        private void SendFullConfigDataPacket(bool IsReSend = false, int retray = 1)
        {
            FLog.d($"CurrentWPIndex:{CurrentWPIndex}_FullConfigList.Count:{FullConfigList.Count}");
            //发送包 可能会超过实际包数导致越界 
            var state = IsReSend
                ? CurrentWPIndex <= FullConfigList.Count
                : CurrentWPIndex < FullConfigList.Count;
            if (state)
            {
                // Records which packet the timer protects, so that ResendDataPacket can tell
                // whether an acknowledgement has moved past it.
                currentIndex = CurrentWPIndex;
                FLog.d(
                    $"Gamepad Config Send Config Daata:【ReadPackageId:{ReadPackageId}】 【FullPackageCount:{FullPackageCount}】【CurrentWPIndex:{CurrentWPIndex}】");
                var data = FullConfigList[CurrentWPIndex].ToArray();
                // A resend raises the packet's last byte by the retry count: if that byte is 0x10,
                // the second retry sends 0x12. The copy made by ToArray is changed, not
                // FullConfigList.
                if (IsReSend)
                    data[data.Length - 1] = (byte)(data[data.Length - 1] + retray);

                SendByteArray(data);

                // Every acknowledgement handler cancels cts. If none arrives within
                // RetrayDelayCheckTime, the same packet is sent again.
                cts = new CancellationTokenSource();
                Task.Delay(RetrayDelayCheckTime, cts.Token).ContinueWith(t =>
                {
                    if (!t.IsCanceled) ResendDataPacket();
                });
            }
        }

        private void ResendDataPacket()
        {
            FLog.d(
                $"重传1【ResendDataPacket】:retry:{retries}___Max:{MaxRetryNum}__currentIndex:{currentIndex}___CurrentWPIndex:{CurrentWPIndex}");
            // Resends the current packet while retries is under MaxRetryNum and no acknowledgement
            // has moved the write forward. With MaxRetryNum 0 a lost packet is never resent.
            if (retries < MaxRetryNum && currentIndex == CurrentWPIndex)
            {
                retries++;
                SendFullConfigDataPacket(true, retries);
                FLog.d($"重传2【ResendDataPacket】:{retries}__currentIndex:{currentIndex}___CurrentWPIndex:{CurrentWPIndex}");
            }
        }

        /// <summary>
        /// 更新Temp 组装6*10为一整个byte 
        /// </summary>
        /// <param name="readBuffer"></param>
        public void UpdateTempListByte(byte[] readBuffer)
        {
            // Appends the 10 payload bytes (17 to 26) of a 32-byte report to TempConfigListByte;
            // other lengths are ignored.
            try
            {
                var len = 10;
                var startIndex = 17;
                if (readBuffer.Length == 0 || readBuffer.Length > 32 ||
                    readBuffer.Length != 32)
                    return;
                var PackageId = (int)readBuffer[StartByte];
                for (var i = 0; i < len; i++)
                    TempConfigListByte.Add(readBuffer[i + startIndex]);
            }
            catch (Exception e)
            {
                FLog.d("Update Temp Config List Exception Msg:" + e.Message);
            }
        }

        public void UpdateTempArrayByte(byte[] readBuffer)
        {
            var len = 10;
            var startIndex = 17;
            try
            {
                if (readBuffer.Length == 0 || readBuffer.Length > 32 ||
                    readBuffer.Length != 32)
                    return;
                var PackageId = readBuffer[StartByte];
                // Package 0 starts a new read. If its first payload bytes are 0x01 0x03,
                // PackageLength switches to Constant.PackLengthNewV31, and the table is
                // reallocated either way, so rows from a previous read are cleared.
                if (PackageId == 0)
                {
                    if (readBuffer[startIndex] == 0x01 && readBuffer[startIndex + 1] == 0x03)
                        PackageLength = Constant.PackLengthNewV31;
                    TempConfigArrByte =
                        new byte[PackageLength + 1, len]; //第一维度为包序号，V3.1和V2.0加载长度不一样需要区分
                }

                // Row index is the package id. An id outside the table throws, which is logged,
                // and that package is lost.
                for (var i = 0; i < len; i++)
                {
                    TempConfigArrByte[(int)PackageId, i] = readBuffer[i + startIndex];
                }
            }
            catch (Exception e)
            {
                FLog.d("Update Temp Config Array Exception Msg:" + e.Message);
            }
        }


        ////Update Led Config
        public void UpdateTempLedConfigListByte(byte[] readBuffer)
        {
            try
            {
                var len = 10;
                var startIndex = 17;
                if (readBuffer.Length == 0 || readBuffer.Length > 32 ||
                    readBuffer.Length != 32)
                    return;
                var PackageId = (int)readBuffer[StartByte];
                for (var i = 0; i < len; i++)
                    TempLedConfigListByte.Add(readBuffer[i + startIndex]);
            }
            catch (Exception e)
            {
                FLog.d("Update Temp Config List Exception Msg:" + e.Message);
            }
        }

        /// <summary>
        /// Unlike the config table, the LED table is not reallocated when package 0 arrives. Rows
        /// from an earlier LED read remain until they are overwritten.
        /// </summary>
        public void UpdateTempLedConfigArrayByte(byte[] readBuffer)
        {
            try
            {
                var len = 10;
                var startIndex = 17;
                if (readBuffer.Length == 0 || readBuffer.Length > 32 ||
                    readBuffer.Length != 32)
                    return;
                var PackageId = readBuffer[StartByte];

                for (var i = 0; i < len; i++)
                {
                    TempLedConfigArrayByte[(int)PackageId, i] = readBuffer[i + startIndex];
                }
            }
            catch (Exception e)
            {
                FLog.d("Update Temp Config Array Exception Msg:" + e.Message);
            }
        }

        //写入配置到Flash中
        public static async void WriteFlash(List<List<byte>> sendFlashByteList)
        {
            // Sets IsWriteFlash so that acknowledgements are counted locally. The callback clears
            // it and marks success only when the write completes with result 100.
            if (GetCurrentInstance().IsWriting) return; // 加载中
            IsWriteFlash = true;
            IsWriteFlashSuccess = false;
            GetCurrentInstance().WriteGamePadConfig(sendFlashByteList, result =>
            {
                if (result == 100)
                {
                    FLog.d("WriteFlash:" + result);
                    IsWriteFlash = false;
                    IsWriteFlashSuccess = true;
                }
            }, true);
        }

        public static async void WriteLEDFlash(List<List<byte>> sendFlashByteList)
        {
            if (GetCurrentInstance().IsWriting) return; // 加载中
            IsWriteFlash = true;
            IsWriteFlashLedSuccess = false;
            GetCurrentInstance().WriteGamePadConfig(sendFlashByteList, result =>
            {
                if (result == 100)
                {
                    FLog.d("WriteFlash:" + result);
                    IsWriteFlash = false;
                    IsWriteFlashLedSuccess = true;
                }
            }, true);
        }

        //Build Data And Write

        //Config+ Write Config+Extension Config+Write Led Config

        public static async void BuildDataAndWrite(FDGDeviceInfo fdgDeviceInfo,
            GamepadConfigReport gamepadConfigModel)
        {
            // Resets the once-only notification and tells ConfigApplier that no apply has
            // succeeded yet, before the busy and empty checks can return.
            IsSuccessNotify = false;

            var configModel = gamepadConfigModel;
            var configApplier = new ConfigApplier();
            ConfigApplier.SetIsApplySuccessed(IsSuccessNotify);
            ConfigApplier._cts?.Cancel();
            if (GetCurrentInstance().IsWriting) return; // 加载中
            if (configModel == null || configModel.ConfigBean == null) return;
            FLog.d("XInputBuildDataWrite fdgDeviceInfo:" + JsonConvert.SerializeObject(fdgDeviceInfo));
            FLog.d("XInputBuildDataWrite gamepadConfigModel:" + JsonConvert.SerializeObject(configModel));
            FLog.d("Config Version1:" + JsonConvert.SerializeObject(fdgDeviceInfo));
            var IsApplySuccessed = false;
            List<List<byte>> sendWriteFullData = null;
            List<List<byte>> ExtSendWriteFullData = new List<List<byte>>();
            var extConfigList = new List<byte>();
            List<List<byte>> NewLedSendWriteFullData = new List<List<byte>>();
            var newConfigLedList = new List<byte>();

            FLog.d($"Config Version 2:{fdgDeviceInfo?.ConfigVersion}");
            try
            {
                FLog.d($"Config Version 3:{fdgDeviceInfo?.ConfigVersion}");
                List<byte> configDataList = null;
                // The encoder is chosen by the device's ConfigVersion. With any other version
                // configDataList stays null, the Count call throws into the catch, and the method
                // returns because sendWriteFullData is still null.
                if (fdgDeviceInfo.ConfigVersion == 1)
                    configDataList = GamepadConfigUtilsV1.ConvertByteByGPConfig(configModel.ConfigBean);
                else if (fdgDeviceInfo.ConfigVersion == 2)
                    configDataList = GamepadConfigUtilsV2.ConvertByteByGPConfig(configModel.ConfigBean);
                else if (fdgDeviceInfo.ConfigVersion == 3)
                    configDataList = GamepadConfigUtilsV3.ConvertByteByGPConfig(configModel.ConfigBean);
                FLog.d("configDataList:" + configDataList.Count);
                FLog.d("gamepadConfigModel GamepadConfigId:" + configModel.GamepadConfigId);
                sendWriteFullData =
                    XInputDataUtils.FormatterWriteFullData(configDataList, (byte)configModel.GamepadConfigId);
                FLog.d("sendWriteFullData length:" + sendWriteFullData.Count);
                // Extension trigger data is built only for version-1 configs on devices that
                // support both auto trigger and trigger vibration.
                if (GamePadVersionUtils.IsSupportAutoTrigger(fdgDeviceInfo.DeviceId) &&
                    GamePadVersionUtils.IsSupportTriggerVibration(fdgDeviceInfo) &&
                    fdgDeviceInfo.ConfigVersion == 1)
                {
                    extConfigList = GamepadConfigUtilsV1.GetExtFullConfigListByConfig(configModel.ConfigBean);
                    if (extConfigList.Count > 0)
                        ExtSendWriteFullData = XInputDataUtils.FormatterWriteTestPartlyAppointData(extConfigList,
                        0x04, true);
                }

                if (GamePadVersionUtils.IsSupportNewLedConfig(fdgDeviceInfo))
                {
                    newConfigLedList = GamepadConfigUtilsV2.ConvertByteByLedConfig(configModel.ConfigBean);
                    if (newConfigLedList.Count > 0)
                        NewLedSendWriteFullData =
                            XInputDataUtils.LedFormatterWriteFullData(newConfigLedList,
                                (byte)configModel.GamepadConfigId);
                }
            }
            catch (Exception e)
            {
                FLog.d("XInputBuildDataWrite Exception:" + e.Message + " stack trace:" + e.StackTrace);
            }

            if (sendWriteFullData == null) return;
            for (var i = 0; i < sendWriteFullData.Count; i++)
                FLog.d("X配置列表页-配置写入待发送配置:" + DataUtils.ByteToHexString(sendWriteFullData[i].ToArray()));
            for (var i = 0; i < ExtSendWriteFullData.Count; i++)
                FLog.d("X配置列表页-配置写入待发送配置 扩展配置:" + DataUtils.ByteToHexString(ExtSendWriteFullData[i].ToArray()));
            for (var i = 0; i < NewLedSendWriteFullData.Count; i++)
                FLog.d("X配置列表页-配置写入待发送配置 灯光配置:" + DataUtils.ByteToHexString(NewLedSendWriteFullData[i].ToArray()));
            var _cts = new CancellationTokenSource();
            // Two chains are possible. With extension data the order is config write, then
            // extension write, then close-keymap and close-macro commands and a notification, and
            // the LED data is not written on this path. Without it the order is config write, then
            // the LED write if there is any, then the same commands and notification.
            if (extConfigList.Count > 0)
            {
                configApplier.writeConfigTask = Task.Run(() =>
                {
                    FLog.d("Xinput start send data ,package length:" + sendWriteFullData.Count);
                    // WriteGamePadConfig returns once packet 0 has been sent, so the nested write
                    // starts from inside the acknowledgement handling, after the device confirms
                    // the last packet of the previous write.
                    GetCurrentInstance().WriteGamePadConfig(sendWriteFullData, result =>
                    {
                        if (result == 100)
                        {
                            FLog.d("Xinput start send EXT data ,package length:" + ExtSendWriteFullData.Count);
                            GetCurrentInstance().WriteGamePadConfig(ExtSendWriteFullData, extResult =>
                            {
                                if (extResult == 100)
                                {
                                    IsApplySuccessed = true;
                                    var closeKeymapCmd = XinputCommand.getOpenKeyMapCmd();
                                    var closeMacroCmd = XinputCommand.getSendData(CommandDic.SubCmdId["CloseMacro"]);
                                    GetCurrentInstance().SendByteArray(closeKeymapCmd);
                                    GetCurrentInstance().SendByteArray(closeMacroCmd);
                                    FLog.d("ApplyConfigResultCB:::: Config Without LED");
                                    if (!IsSuccessNotify)
                                    {
                                        IsSuccessNotify = true;
                                        ConfigApplier.SetIsApplySuccessed(IsSuccessNotify);
                                        GamepadConfigNotice.ApplyConfigResultCB(IsApplySuccessed);
                                        FLog.d("【gamepadConfigModel CB】  CFGID:" + gamepadConfigModel.GamepadConfigId);
                                    }
                                }
                            }, false);
                        }
                    }, false);
                }, _cts.Token);
            }
            else
            {
                configApplier.writeConfigTask = Task.Run(() =>
                {
                    FLog.d("Xinput start send CONFIG data ,package length 1:" + sendWriteFullData.Count);
                    GetCurrentInstance().WriteGamePadConfig(sendWriteFullData, result =>
                    {
                        FLog.d($"Result:{result}_ConfigApplier.IsSuccessNotify:" +
                               ConfigApplier.IsSuccessNotify);
                        if (result == 100)
                        {
                            if (NewLedSendWriteFullData.Count > 0)
                            {
                                configApplier.writeConfigTask = Task.Run(async () =>
                                {
                                    // Waits 500 ms before the LED write. If ConfigApplier has
                                    // already been told of success, the LED write is skipped.
                                    if (ConfigApplier.IsSuccessNotify)
                                    {
                                        FLog.d("ConfigApplier.IsSuccessNotify:" + ConfigApplier.IsSuccessNotify);
                                        return;
                                    }

                                    await Task.Delay(500);
                                    FLog.d("Xinput start send LED data ,package length 2:" +
                                           NewLedSendWriteFullData.Count);
                                    GetCurrentInstance().WriteGamePadConfig(NewLedSendWriteFullData, result2 =>
                                    {
                                        if (result2 == 100)
                                        {
                                            IsApplySuccessed = true;
                                            var closeKeymapCmd = XinputCommand.getOpenKeyMapCmd();
                                            var closeMacroCmd =
                                                XinputCommand.getSendData(CommandDic.SubCmdId["CloseMacro"]);
                                            GetCurrentInstance().SendByteArray(closeKeymapCmd);
                                            GetCurrentInstance().SendByteArray(closeMacroCmd);
                                            FLog.d("ApplyConfigResultCB::::Config+LED");
                                            if (!IsSuccessNotify)
                                            {
                                                IsSuccessNotify = true;
                                                ConfigApplier.SetIsApplySuccessed(IsSuccessNotify);
                                                GamepadConfigNotice.ApplyConfigResultCB(IsApplySuccessed);
                                                FLog.d("【gamepadConfigModel CB】  CFGID:" +
                                                       gamepadConfigModel.GamepadConfigId);
                                            }
                                        }
                                    }, false);
                                }, _cts.Token);
                            }
                            else
                            {
                                IsApplySuccessed = true;
                                var closeKeymapCmd = XinputCommand.getOpenKeyMapCmd();
                                var closeMacroCmd = XinputCommand.getSendData(CommandDic.SubCmdId["CloseMacro"]);
                                GetCurrentInstance().SendByteArray(closeKeymapCmd);
                                GetCurrentInstance().SendByteArray(closeMacroCmd);
                                FLog.d("ApplyConfigResultCB::::Config");
                                if (!IsSuccessNotify)
                                {
                                    IsSuccessNotify = true;
                                    ConfigApplier.SetIsApplySuccessed(IsSuccessNotify);
                                    GamepadConfigNotice.ApplyConfigResultCB(IsApplySuccessed);
                                    FLog.d("【gamepadConfigModel CB】  CFGID:" + gamepadConfigModel.GamepadConfigId);
                                }
                            }
                        }
                    }, false);
                }, _cts.Token);
            }

            // The method waits for ConfigApplier.ApplyConfigAsync and then cancels the token
            // passed to the write tasks.
            await configApplier.ApplyConfigAsync();
            _cts?.Cancel();
        }

        public void HandlerUUIDCB(byte[] readBuffer)
        {
            var model = new GamepadUUIDReport();
            // The UUID is the ten bytes 16 to 25, turned into a hex string. Reports shorter than
            // 32 bytes produce no callback.
            var startByteIndex = 15;
            if (readBuffer.Count() >= 32)
            {
                var uuidByte = new[]
                {
                    readBuffer[startByteIndex + 1], readBuffer[startByteIndex + 2], readBuffer[startByteIndex + 3],
                    readBuffer[startByteIndex + 4], readBuffer[startByteIndex + 5], readBuffer[startByteIndex + 6],
                    readBuffer[startByteIndex + 7], readBuffer[startByteIndex + 8], readBuffer[startByteIndex + 9],
                    readBuffer[startByteIndex + 10]
                };

                model.uuid = DataUtils.BytesToHexString(uuidByte);
                GamepadInfoNotice.GetUUIDCB(JsonConvert.SerializeObject(model));
            }
        }

        public void HandlerNRFLossCount(byte[] readBuffer)
        {
            var model = new GamePadCountReport();
            var startByteIndex = 15;
            if (readBuffer.Count() >= 32)
            {
                var modelGamepad = new GamepadCount();
                var isNewLossCount = false;
                if (FDGDeviceInfo != null && GamePadVersionUtils.IsF3Serial(FDGDeviceInfo) &&
                    GamePadVersionUtils.CompareVersion(FDGDeviceInfo.FirmwareVersion, "6.7.4.6") >= 0 &&
                    GamePadVersionUtils.CompareVersion(FDGDeviceInfo.DongleVersion, "0.4.1.6") >= 0
                   )
                    isNewLossCount = true;
                if (readBuffer[29] == 2)
                    isNewLossCount = true;
                else if (readBuffer[29] == 1)
                    isNewLossCount = false;
                modelGamepad.DataVersionNew = isNewLossCount;
                if (isNewLossCount)
                {
                    // PkgLoss is little-endian in bytes 17 and 18, so 0x10, 0x02 gives 0x0210 =
                    // 528. In the newer layout the ten frequency counters are single bytes at 19
                    // to 28.
                    modelGamepad.PkgIndex = readBuffer[startByteIndex + 1];
                    modelGamepad.PkgLoss = readBuffer[startByteIndex + 3] << 8 |
                                           readBuffer[startByteIndex + 2];
                    modelGamepad.Frq1Loss = readBuffer[startByteIndex + 4];
                    modelGamepad.Frq2Loss = readBuffer[startByteIndex + 5];
                    modelGamepad.Frq3Loss = readBuffer[startByteIndex + 6];
                    modelGamepad.Frq4Loss = readBuffer[startByteIndex + 7];
                    modelGamepad.Frq5Loss = readBuffer[startByteIndex + 8];
                    modelGamepad.Frq6Loss = readBuffer[startByteIndex + 9];
                    modelGamepad.Frq7Loss = readBuffer[startByteIndex + 10];
                    modelGamepad.Frq8Loss = readBuffer[startByteIndex + 11];
                    modelGamepad.Frq9Loss = readBuffer[startByteIndex + 12];
                    modelGamepad.Frq10Loss = readBuffer[startByteIndex + 13];
                }
                else
                {
                    // In the older layout the frequency counters are five little-endian 16-bit
                    // values in bytes 19 to 28, so each can exceed 255.
                    modelGamepad.PkgIndex = readBuffer[startByteIndex + 1];
                    modelGamepad.PkgLoss = readBuffer[startByteIndex + 3] << 8 |
                                           readBuffer[startByteIndex + 2];
                    modelGamepad.Frq1Loss = readBuffer[startByteIndex + 5] << 8 |
                                            readBuffer[startByteIndex + 4];
                    modelGamepad.Frq2Loss = readBuffer[startByteIndex + 7] << 8 |
                                            readBuffer[startByteIndex + 6];
                    modelGamepad.Frq3Loss = readBuffer[startByteIndex + 9] << 8 |
                                            readBuffer[startByteIndex + 8];
                    modelGamepad.Frq4Loss = readBuffer[startByteIndex + 11] << 8 |
                                            readBuffer[startByteIndex + 10];
                    modelGamepad.Frq5Loss = readBuffer[startByteIndex + 13] << 8 |
                                            readBuffer[startByteIndex + 12];
                }


                model.gamepadCount = modelGamepad;
                // Reports with a package loss above 1000 are dropped and not passed on.
                if (modelGamepad.PkgLoss > 1000) // 数据过大 出现异常值
                    return;
                GamepadNRFLossCountService.NRFLossCountCB(JsonConvert.SerializeObject(model));
            }
        }
    }
}
