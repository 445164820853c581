/*
 * Drives a gamepad over an XInput filter channel. Raw reports arrive through CallbackDataReceive,
 * and ResolveUsbData drops exact repeats. It sends command replies (byte 14 equal to 0xA5, command
 * id in byte 15, payload from byte 16) to handlers, which fill the OBTARODeviceInfo entry chosen
 * by the static ReportIndex and raise protocol notifications. Requests go out through
 * SendByteArray, and several reply kinds are accepted once per request through _ackCmdFlags.
 * Config and LED reads collect 10 bytes per reply until the reply offset reaches the expected
 * package length. Writes send a packet list one packet at a time, advancing on each
 * acknowledgement and resending up to three times on timeout; BuildDataAndWrite chains such writes
 * and reports the overall result.
 */
using GameControllerService.Service;

using LibCommon.Command;
using LibCommon.Common.Delegate;
using LibCommon.Config;
using LibCommon.Model;
using LibCommon.Model.Game;
using LibCommon.Model.ProtocolModel;
using LibCommon.Services.Driver;
using LibCommon.Utils;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace GameControllerService.DataManager
{
    /// <summary>
    /// Reached through GetCurrentInstance. Most protocol state is static, so every instance shares
    /// PackageLength, ReportIndex, CurrentGamepadConfig and the read and start flags. The write
    /// queue, IsWriting and the temp byte lists belong to the instance, which is why the shared
    /// instance is used for writes.
    /// </summary>
    public class XInputDataManager : UsbDataManager, IUsbDataManager
    {
        /// <summary>
        /// End marker for config reads: HandleGamepadConfigReadCB stops collecting when a reply's
        /// offset byte equals it. HandleGamePadInfo switches it between Constant.PackLengthNew and
        /// Constant.PackLength depending on the pad's protocol support.
        /// </summary>
        public static byte PackageLength = Constant.PackLength;
        /// <summary>
        /// End marker for LED config reads, compared in HandleLedConfigReadCB; no code here changes
        /// it after initialisation.
        /// </summary>
        public static byte LedPackageLength = Constant.LedPackLengthNew;
        /// <summary>
        /// Index of the last packet of the current write, set to the list count minus one; a
        /// three-packet write uses indices 0 to 2, so this holds 2.
        /// </summary>
        private static int FullPackageCount = 0;
        /// <summary>
        /// Packet index echoed by the latest write acknowledgement (payload byte 16); it stays -1
        /// until the first acknowledgement arrives.
        /// </summary>
        private static int ReadPackageId = -1;
        /// <summary>
        /// True from ReadGamePadConfig until the reply whose offset equals PackageLength;
        /// config-read replies arriving while it is false are ignored.
        /// </summary>
        public static bool IsReading = false;
        /// <summary>
        /// LED counterpart of IsReading, set by ReadNewLedConfig and cleared by
        /// HandleLedConfigReadCB on the final reply.
        /// </summary>
        public static bool IsLEDReading = false;
        /// <summary>
        /// Set once the first start reply of a write has advanced past packet 0, so repeated start
        /// replies do not advance the index again. Cleared by WriteGamePadConfig and when a write
        /// ends with its last acknowledgement.
        /// </summary>
        private static bool IsStartSend = false;
        /// <summary>
        /// Lets BuildDataAndWrite send its success notice at most once; reset at the start of every
        /// call.
        /// </summary>
        private static bool IsSuccessNotify = false;
        /// <summary>
        /// Index of the first payload byte in a command reply; bytes 14 and 15 hold the reply
        /// marker and command id.
        /// </summary>
        public const int StartByte = 16;
        /// <summary>
        /// Previous report, compared in ResolveUsbData to drop exact repeats; assignment stores the
        /// caller's array reference.
        /// </summary>
        public byte[] LastXinputBuffer = new byte[32];
        /// <summary>
        /// Config request being read; set by both read starters and filled by the read handlers
        /// before it is handed to the notice callbacks.
        /// </summary>
        public static GamepadConfigReport CurrentGamepadConfig;
        /// <summary>
        /// Packets of the write in progress; SendFullConfigDataPacket sends one entry per step.
        /// </summary>
        private List<List<byte>> FullConfigList = new List<List<byte>>();
        /// <summary>
        /// Index of the packet being sent or awaiting acknowledgement.
        /// </summary>
        private int CurrentWPIndex = 0;
        /// <summary>
        /// Blocks overlapping writes: WriteGamePadConfig and BuildDataAndWrite return early while
        /// it is true. It is cleared on completion or after resends run out.
        /// </summary>
        public bool IsWriting = false;
        /// <summary>
        /// Index of the packet most recently sent. ResendDataPacket compares it with CurrentWPIndex
        /// to tell whether that packet has since been acknowledged.
        /// </summary>
        private int currentIndex = 0;
        /// <summary>
        /// Key into gObtaroDeviceDic used by every reply handler; it follows the latest
        /// UpdateOBTAROInfo call, so replies are attributed to that device.
        /// </summary>
        public static int ReportIndex;
        /// <summary>
        /// Payload gathered across config-read replies, 10 bytes per reply; the LED list below
        /// works the same way for LED reads.
        /// </summary>
        public List<byte> TempConfigListByte = new List<byte>();
        public List<byte> TempLedConfigListByte = new List<byte>();
        public static XInputDataManager currentInstance;
        /// <summary>
        /// Completion callback of the current write, invoked with 100 after the last packet is
        /// acknowledged.
        /// </summary>
        private IDelegateCallback WriteConfigCallback;

        public XInputDataManager()
        {
        }
        /// <summary>
        /// Creates the instance on first use and returns it afterwards; BuildDataAndWrite and its
        /// nested callbacks all go through it, so they share one write queue and IsWriting flag.
        /// </summary>
        public static XInputDataManager GetCurrentInstance()
        {
            if (currentInstance == null)
            {
                currentInstance = new XInputDataManager();
            }
            return currentInstance;
        }

        /// <summary>
        /// Records reportIndex as the current device for every handler, even when it is already
        /// known. Only an unknown index is added to gObtaroDeviceDic and triggers GetDeviceInfo,
        /// whose reply is decoded by HandleGamePadInfo.
        /// </summary>
        public void UpdateOBTAROInfo(int reportIndex, OBTARODeviceInfo obtaroDeviceInfo)
        {
            ReportIndex = reportIndex;
            if (!gObtaroDeviceDic.ContainsKey(reportIndex))
            {
                Service.FSLog.DebugMessages("Before reportIndex:" + ReportIndex.ToString() + " info:" + Newtonsoft.Json.JsonConvert.SerializeObject(gObtaroDeviceDic));
                gObtaroDeviceDic.Add(ReportIndex, obtaroDeviceInfo);
                Service.FSLog.DebugMessages("After reportIndex:" + ReportIndex.ToString() + " info:" + Newtonsoft.Json.JsonConvert.SerializeObject(gObtaroDeviceDic));
                // start get info
                GetDeviceInfo();
            }
           
        }
        /// <summary>
        /// callback data receive
        /// </summary>
        /// <param name="pData"></param>
        /// <param name="Context"></param>
        /// <returns></returns>
        public bool CallbackDataReceive(IntPtr pData, uint Context)
        {
            try
            {
                if (pData == IntPtr.Zero)
                {
                    Service.FSLog.DebugMessages("xboxfilter callback error");
                }
                // Copies the native structure into a managed PXBOX_DATA_ITEM whose usbData holds
                // the report bytes.
                PXBOX_DATA_ITEM itemBuf = (PXBOX_DATA_ITEM)Marshal.PtrToStructure(pData, typeof(PXBOX_DATA_ITEM));
                // Only a missing byte array yields false; a parsed report yields true, and so does
                // an exception, which is logged.
                if (itemBuf.usbData == null)
                {
                    return false;
                }
                String oldPackage = DataUtils.ByteToHexString(itemBuf.usbData);
                ResolveUsbData(itemBuf.usbData);

            }
            catch (Exception e)
            {
                Service.FSLog.DebugMessages("XInputDataManager callback error" + e.Message + "Exception:" + e.StackTrace);
            }

            return true;
        }

        /// <summary>
        /// parsing data
        /// </summary>
        /// <param name="readBuffer"></param>
        public void ResolveUsbData(byte[] readBuffer)
        {

            // When operation listening is on, every non-reply report is reformatted and forwarded
            // before the repeat check, so identical consecutive input reports are still forwarded.
            if (IsListenOperationData)
            {
                if (readBuffer[14] != 0xA5)
                {
                    byte[] operateEventData = DataUtils.XInputFormatOperateEventData(readBuffer);
                    InvokeUsbData(operateEventData);
                }
            }
            // A report byte-identical to the previous one, length included, is dropped, so a reply
            // the device repeats unchanged is handled only once.
            if (LastXinputBuffer.SequenceEqual(readBuffer)) { return; }
            else
            {
                LastXinputBuffer = readBuffer;
                // Computed for every report but consulted only for GAMEPAD_INFO and the
                // K1_SYSTEM_INFO sub-reply.
                string cmdKey = GetCmdKey(readBuffer, true, false);
                // 0xA5 in byte 14 marks a command reply whose id in byte 15 picks the handler;
                // every other report is treated as input data.
                if (readBuffer[14] == 0xA5)
                {
                    switch (readBuffer[15])
                    {
                        case (byte)XCmdReceiveIndex.GAMEPAD_INFO:
                            Service.FSLog.DebugMessages("CallBack-- XInputDataManager: HandleGamePadInfo");

                            // Handled only when no flag exists for this key or it is false.
                            // Setting it true makes later copies skip until GetDeviceInfo stores
                            // false again.
                            if (!_ackCmdFlags.TryGetValue(cmdKey, out bool isUpdated) || !isUpdated)
                            {
                                _ackCmdFlags[cmdKey] = true;
                                HandleGamePadInfo(readBuffer);
                            }
                            break;
                        case (byte)XCmdReceiveIndex.DONGLE_INFO:
                            HandleDongleInfo(readBuffer);
                            break;
                        case (byte)XCmdReceiveIndex.GAMEPAD_CONFIGID:
                            HandleGamepadConfigId(readBuffer);
                            break;
                        case (byte)XCmdReceiveIndex.READ_CONFIG_CBK:
                            HandleGamepadConfigReadCB(readBuffer);
                            break;
                        case (byte)XCmdReceiveIndex.READ_NEW_LED_CFG_CB:
                            HandleLedConfigReadCB(readBuffer);
                            break;
                        // Start reply for a config write: moves from packet 0 to packet 1, once
                        // per write.
                        case (byte)XCmdReceiveIndex.START_KMPC:
                            Service.FSLog.DebugMessages("xbox data recv StartKMPC:");
                            HandleStartWriteGamepadConfig();
                            break;
                        // Per-packet acknowledgement; it drives the remaining packets of the
                        // write.
                        case (byte)XCmdReceiveIndex.WRITE_CONFIG_CBK:
                            HandleWriteGamepadConfigCBK(readBuffer);
                            break;
                        case (byte)XCmdReceiveIndex.START_WRITE_LED:
                            Service.FSLog.DebugMessages("xbox data recv StartWriteLED:");
                            HandleStartWriteLEDConfig();
                            break;
                        case (byte)XCmdReceiveIndex.WRITE_LED_CBK:
                            HandleWriteLEDConfigCBK(readBuffer);
                            break;
                        // Treated exactly like START_KMPC.
                        case (byte)XCmdReceiveIndex.SET_K1_KEYMAP_CMD:
                            HandleStartWriteGamepadConfig();
                            break;
                        case (byte)XCmdReceiveIndex.GET_UUID_REC:
                            HandlerUUIDCB(readBuffer);
                            break;
                        case (byte)XCmdReceiveIndex.DONGLE_LOSS:
                            HandlerNRFLossCount(readBuffer);
                            break;
                        // Common replies carry their sub-command in payload byte 16 rather than
                        // byte 15.
                        case (byte)XCmdReceiveIndex.COMMON_CMD:
                            switch (readBuffer[StartByte])
                            {
                                case (byte)K1KeyMapChildCmd.REC_K1_TRIGGER_RET:
                                    HandleK1TriggerInfo(readBuffer);
                                    break;
                                case (byte)K1KeyMapChildCmd.K1_SYSTEM_INFO:
                                    {
                                        // Same once-per-request gate as GAMEPAD_INFO;
                                        // GetSleepTimeInfo resets the flag to false and
                                        // GetScreenInfo does not.
                                        if (!_ackCmdFlags.TryGetValue(cmdKey, out bool isSleepTimeUpdated) || !isSleepTimeUpdated)
                                        {
                                            _ackCmdFlags[cmdKey] = true;
                                            HanderScreenInfoSleepTime(readBuffer);
                                        }
                                        break;
                                    }
                                case (byte)K1KeyMapChildCmd.K1_UI_INFO:
                                    HanderScreenInfo(readBuffer);
                                    break;
                                // Screen data replies and the DATA_START and DATA_END markers all
                                // go to the same screen transfer handler.
                                case (byte)K1KeyMapChildCmd.TFT_SCREEN_DATA_CB:
                                    //F3 Screen pic data
                                    Service.ScreenDataTransService.HanderPicData(readBuffer);
                                    break;
                                case (byte)ScreenCmd.DATA_START:
                                case (byte)ScreenCmd.DATA_END:
                                    //F3 Screen pic data
                                    Service.ScreenDataTransService.HanderPicData(readBuffer);
                                    break;
                                case (byte)K1KeyMapChildCmd.K1_EXT_CHIP_INFO:
                                    HanderExtensionChipInfo(readBuffer);
                                    break;
                                default:
                                    break;
                            }
                            break;
                        default:
                            break;
                    }

                }
                else
                {
                    // need to parse keymudata 
                    try
                    {
                        // Only reports starting with bytes 0x00, 0x14 reach the key/mouse parser;
                        // others are dropped. Parser exceptions are logged so the receive callback
                        // keeps running.
                        if (readBuffer[0] == 0x00 && readBuffer[1] == 0x14)
                        {
                            Service.KeyMouDataParse.ParseXInputData(readBuffer);
                        }
                    }
                    catch (Exception e)
                    {
                        Service.FSLog.DebugMessages("KeyMouDataParse.ParseXInputData Exception:" + e.Message + e.StackTrace);
                    }

                }
            }
        }

        #region Function
        #region Send Command

        // Get Device Info Command
        public void GetDeviceInfo()
        {
            // Skips the request when the entry is null or already has a positive DeviceId, so
            // repeated calls do not re-query a known pad.
            if (gObtaroDeviceDic[ReportIndex] == null) { return; }
            if (gObtaroDeviceDic[ReportIndex].DeviceId > 0) { return; }
            var gamePadInfoCmd = XinputCommand.getSendData(CommandDic.SubCmdId["GamePadInfo"]);
            SendByteArray(gamePadInfoCmd);
            // Storing false arms the gate in ResolveUsbData, so one GAMEPAD_INFO reply with this
            // key is handled.
            string cmdKey = GetCmdKey(gamePadInfoCmd, false);
            _ackCmdFlags[cmdKey] = false;
        }
        /// <summary>
        /// Requests system info and then UI info, and returns true whatever the sends did. The ack
        /// flag is left as is, so the system-info reply is handled only if its flag is absent or
        /// still false.
        /// </summary>
        public bool GetScreenInfo()
        {
            var K1GetSleepTimeInfoCMD = XinputCommand.getK1Info((byte)K1KeyMapChildCmd.K1_SYSTEM_INFO);
            SendByteArray(K1GetSleepTimeInfoCMD);
            var K1GetScreenInfoCMD = XinputCommand.getK1Info((byte)K1KeyMapChildCmd.K1_UI_INFO);
            SendByteArray(K1GetScreenInfoCMD);
            return true;
        }
        /// <summary>
        /// Requests system info and arms its ack flag so HanderScreenInfoSleepTime runs once for
        /// the reply; always returns true.
        /// </summary>
        public bool GetSleepTimeInfo()
        {
            var K1GetSleepTimeInfoCMD = XinputCommand.getK1Info((byte)K1KeyMapChildCmd.K1_SYSTEM_INFO);
            SendByteArray(K1GetSleepTimeInfoCMD);
            string cmdKey = GetCmdKey(K1GetSleepTimeInfoCMD, false);
            _ackCmdFlags[cmdKey] = false;
            return true;
        }

        /// <summary>
        /// Delegates the mode switch to DongleCommand and always returns true.
        /// </summary>
        public bool SwitchXInput2Android()
        {
            DongleCommand.SwitchXInput2Android();
            return true;
        }



        /// <summary>
        /// set k1 screen Info
        /// </summary>
        /// <param name="obtaroScreenInfo"></param>
        /// <returns></returns>
        public bool ApplyScreenInfo(OBTARODeviceScreenInfo obtaroScreenInfo)
        {
            // Status-bar switch is sent before the sleep time; each value is sent as a single byte
            // and the method returns true regardless of send results.
            var K1setScreenInfoCMD = XinputCommand.setK1Info((byte)K1KeyMapChildCmd.K1_UI_SWITCH, (byte)obtaroScreenInfo.statusbarStatus);
            SendByteArray(K1setScreenInfoCMD);
            var K1SetSleepTimeInfoCMD = XinputCommand.setK1Info((byte)K1KeyMapChildCmd.K1_SYSTEM_WAKETIME, (byte)obtaroScreenInfo.sleepTime);
            SendByteArray(K1SetSleepTimeInfoCMD);
            return true;
        }

        /// <summary>
        /// Read Gamepad Config
        /// </summary>
        /// <param name="gamepadConfigModel"></param>
        /// <returns></returns>
        public void ReadGamePadConfig(GamepadConfigReport gamepadConfigModel)
        {
            IsReading = true;

            TempConfigListByte.Clear();
            CurrentGamepadConfig = gamepadConfigModel;
            if (!gObtaroDeviceDic.ContainsKey(CurrentGamepadConfig.ReportId))
            {
                return;
            }
            try
            {
                byte[] getConfigFullData = XinputCommand.getSendData(CommandDic.SubCmdId["ReadConfigId"], (byte)gamepadConfigModel.GamepadConfigId);
                Service.FSLog.DebugMessages("Start ReadConfgIdCmd:" + DataUtils.ByteToHexString(getConfigFullData));
                // A DeviceId of 0 still sends; only a negative id suppresses the request.
                if (gObtaroDeviceDic[gamepadConfigModel.ReportId].DeviceId >= 0)
                {
                    SendByteArray(getConfigFullData);
                }


            }
            catch (Exception e)
            {
                Service.FSLog.DebugMessages("GetGamePadConfig Exception Message:" + e.Message);

            }


        }
        /// <summary>
        /// Read Gamepad Config
        /// </summary>
        /// <param name="gamepadConfigModel"></param>
        /// <returns></returns>
        public void ReadNewLedConfig(GamepadConfigReport gamepadConfigModel)
        {
            Service.FSLog.DebugMessages("Start Read Led ConfgId ReadNewLedConfig 00");
            IsLEDReading = true;

            TempLedConfigListByte.Clear();
            CurrentGamepadConfig = gamepadConfigModel;
            if (!gObtaroDeviceDic.ContainsKey(CurrentGamepadConfig.ReportId))
            {
                return;
            }
            try
            {
                byte[] getConfigFullData = XinputCommand.getSendData(CommandDic.SubCmdId["ReadLedConfigById"], (byte)gamepadConfigModel.GamepadConfigId);
                Service.FSLog.DebugMessages("Start Read Led ConfgId Cmd  11:" + DataUtils.ByteToHexString(getConfigFullData));
                if (gObtaroDeviceDic[gamepadConfigModel.ReportId].DeviceId >= 0)
                {
                    Service.FSLog.DebugMessages("Start Read Led ConfgId 22:" );
                    SendByteArray(getConfigFullData);
                }
            }
            catch (Exception e)
            {
                Service.FSLog.DebugMessages("Get GamePad Led Config Exception Message:" + e.Message);
            }


        }


        /// <summary>
        /// Write Gamepad Config
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public void WriteGamePadConfig(List<List<byte>> list, IDelegateCallback writeConfigCallback)
        {
           
            FLog.d("Start to Write WriteGamePadConfig count:" + list.Count.ToString());
            if (list.Count <= 0 || list == null || IsWriting) { return; }
            WriteConfigCallback = writeConfigCallback;
            IsWriting = true;
            IsStartSend = false;
            FullConfigList.Clear();
            FullConfigList.AddRange(list);
            // Stores the last index, not the count; four packets give 3.
            FullPackageCount = FullConfigList.Count - 1;
            CurrentWPIndex = 0;
            FLog.d("Start To Write Config Info");
            SendFullConfigDataPacket();

        }


        // GAMEPAD_INFO
        /// <summary>
        /// Handler GamePad Info from Received Data
        /// </summary>
        /// <param name="readBuffer"></param>
        public void HandleGamePadInfo(byte[] readBuffer)
        {
            if (gObtaroDeviceDic.Count <= 0 || !gObtaroDeviceDic.ContainsKey(ReportIndex))
            {
                return;
            }


            OBTARODeviceInfo obtaroDeviceInfo = gObtaroDeviceDic[ReportIndex];
            byte deviceType = readBuffer[StartByte];
            obtaroDeviceInfo.DeviceId = deviceType;
            if (!GameHandleListDic.gameHandleName.ContainsKey(obtaroDeviceInfo.DeviceId))
            {
                return;
            }
            byte[] byte8 = new byte[] { readBuffer[17], readBuffer[18], readBuffer[19], readBuffer[20] };
            // Hex string of the four bytes, with any trailing ':' trimmed.
            obtaroDeviceInfo.DeviceMac = DataUtils.ByteToHexString(byte8).TrimEnd(':');
            byte H1 = readBuffer[21];
            byte H2 = readBuffer[22];
            int h1_num_hight = (H1 & 0xF);
            int h1_num_low = (H1 & 0xF0) >> 4;
            int h2_num_hight = (H2 & 0xF);
            int h2_num_low = (H2 & 0xF0) >> 4;
            var battery = readBuffer[23];
            var byte8_0 = readBuffer[24];
            var byte8_1 = readBuffer[25];
            var byte9_1 = readBuffer[26];
            int voltageLower = 98;
            int voltageUpper = 114;
            // Battery byte is clamped to 98..114 and mapped linearly onto 0..100, truncated. For
            // example, 106 gives (106-98)/16*100 = 50, 110 gives 75, and any value at or below 98
            // gives 0.
            if (battery < voltageLower)
            {
                battery = (byte)voltageLower;
            }
            else if (battery > voltageUpper)
            {
                battery = (byte)voltageUpper;
            }
            int batteryPercent = (int)(((float)(battery - voltageLower) / (float)(voltageUpper - voltageLower)) * 100);

            obtaroDeviceInfo.FirmwareVersionCode = h2_num_low * 1000 + h2_num_hight * 100 + h1_num_low * 10 + h1_num_hight;
            obtaroDeviceInfo.FirmwareVersion = $"{h2_num_low}.{h2_num_hight}.{h1_num_low}.{h1_num_hight}";
            obtaroDeviceInfo.BatteryPercent = (int)batteryPercent;
            obtaroDeviceInfo.MotionSensorType = byte9_1 == 0x01 ? "QST" : "ST";
            // Byte 27 (StartByte + 11) is the selected config id.
            obtaroDeviceInfo.SelCfgId = (int)readBuffer[StartByte + 11];

            // Byte 24 of 1 or more sets CpuType "wch", and 0 the other value. The check below
            // forces "wch" whenever h2_num_low is at least 6 and h2_num_hight at least 1, as in
            // version 6.1.x.x.
            if ((byte8_0 >= 0x1))
            {
                obtaroDeviceInfo.CpuType = "wch";
            }
            else
            {
                obtaroDeviceInfo.CpuType = "nordic";
            }
            //此为补丁修复QST手柄查询CPU的机制（无CPU），特殊处理
            if (h2_num_low >= 6 && h2_num_hight >= 1)
            {
                obtaroDeviceInfo.CpuType = "wch";
            }
            // Only "wch" pads read byte 25: 1 means direct connection, anything else dongle
            // connection plus a DONGLE_INFO request. HandleDongleInfo then sets ConnectType again
            // and sends the notice. Other pads keep their previous ConnectType.
            if (obtaroDeviceInfo.CpuType == "wch")
            {
                if (((byte8_1) & 0xFF) == 1)
                {
                    obtaroDeviceInfo.ConnectType = OBTAROConncetType.DirectConnect;
                    obtaroDeviceInfo.CpuName = "ch573";
                }
                else
                {
                    obtaroDeviceInfo.ConnectType = OBTAROConncetType.DongleConnect;
                    obtaroDeviceInfo.CpuName = "ch571";
                    var donggleInfoCmd = XinputCommand.getSendData(CommandDic.SubCmdId["DongleInfo"]);
                    SendByteArray(donggleInfoCmd);
                }
            }
            switch (obtaroDeviceInfo.DeviceId)
            {
                case (int)XGamHandleId.F3_QST:
                case (int)XGamHandleId.F3_ST:
                case (int)XGamHandleId.F3_WCH://For F3 wch
                    obtaroDeviceInfo.GameHadleName = "f1";
                    if (obtaroDeviceInfo.CpuType == "wch")
                    {
                        obtaroDeviceInfo.GameHadleName = "f1wch";
                    }
                    break;
                case (int)XGamHandleId.APEX2:
                    obtaroDeviceInfo.GameHadleName = "apex2";
                    break;
                case (int)XGamHandleId.F3PirateWCH:
                    obtaroDeviceInfo.GameHadleName = "f1p";
                    break;
                case (int)XGamHandleId.K1:
                    obtaroDeviceInfo.GameHadleName = "k1";
                    break;

                case (int)XGamHandleId.FP1:
                    obtaroDeviceInfo.GameHadleName = "fp1";
                    break;
                default:
                    break;
            }
            // GameHadleName and the display, firmware, resource and theme fields are copied from
            // GameHandleListDic for this DeviceId; gameHandleName was checked above for this key.
            obtaroDeviceInfo.GameHadleName = GameHandleListDic.gameHandleName[obtaroDeviceInfo.DeviceId];
            obtaroDeviceInfo.ShowGameHadleName = GameHandleListDic.gameHandleDic[obtaroDeviceInfo.DeviceId].ShowGameHadleName;
            obtaroDeviceInfo.FirmwareName = GameHandleListDic.gameHandleDic[obtaroDeviceInfo.DeviceId].FirmwareName;
            obtaroDeviceInfo.DONGLEFirmwareName = GameHandleListDic.gameHandleDic[obtaroDeviceInfo.DeviceId].DONGLEFirmwareName;
            obtaroDeviceInfo.ResName = GameHandleListDic.gameHandleDic[obtaroDeviceInfo.DeviceId].ResName;
            obtaroDeviceInfo.IsIP = GameHandleListDic.gameHandleDic[obtaroDeviceInfo.DeviceId].IsIP;
            obtaroDeviceInfo.ThemeBgColor = GameHandleListDic.gameHandleDic[obtaroDeviceInfo.DeviceId].ThemeBgColor;
            obtaroDeviceInfo.ThemeFrColor = GameHandleListDic.gameHandleDic[obtaroDeviceInfo.DeviceId].ThemeFrColor;
            // Sets FirmwareName for known ids; F3 ST and QST pads get "f1wch" instead of "f1" when
            // CpuType is "wch".
            switch (obtaroDeviceInfo.DeviceId)
            {
                case (int)XGamHandleId.APEX2:
                    obtaroDeviceInfo.FirmwareName = "apex2";
                    break;
                case (int)XGamHandleId.F3_ST:
                case (int)XGamHandleId.F3_QST:
                    obtaroDeviceInfo.FirmwareName = "f1";
                    if (obtaroDeviceInfo.CpuType == "wch")
                    {
                        obtaroDeviceInfo.FirmwareName = "f1wch";
                    }
                    break;
                case (int)XGamHandleId.F3PirateWCH:
                    obtaroDeviceInfo.FirmwareName = "f1p";
                    break;
                case (int)XGamHandleId.F3PirateWCHUW:
                    obtaroDeviceInfo.FirmwareName = "f1p";
                    break;
                case (int)XGamHandleId.K1:
                    obtaroDeviceInfo.FirmwareName = "k1";
                    break;

                case (int)XGamHandleId.FP1:
                    obtaroDeviceInfo.FirmwareName = "fp1";
                    break;
                default:
                    break;
            }


            // device type
            switch (obtaroDeviceInfo.GameHadleName)
            {
                case "f1":
                case "f1wch":
                    Constant.CURRENT_DEVICE_TYPE = GameHandleType.FPS;
                    break;
                case "apex2":
                    Constant.CURRENT_DEVICE_TYPE = GameHandleType.MOBA;
                    break;
                case "f1p":
                    Constant.CURRENT_DEVICE_TYPE = GameHandleType.F3P;
                    break;
                case "k1":
                case "K1Pirate":
                case "K1SF":
                case "fp1":
                    Constant.CURRENT_DEVICE_TYPE = GameHandleType.K1;
                    break;
                default:
                    break;
            }
            obtaroDeviceInfo.IsConnect = true;//GamePad is Connect
            obtaroDeviceInfo.Keys = GamePadHelper.GetKeysByDeviceId(obtaroDeviceInfo.DeviceId);
            // keys
            if (obtaroDeviceInfo.DeviceId > 0)
            {
                if (GamePadVersionUtils.IsSupportNewProtol(obtaroDeviceInfo))
                {
                    PackageLength = Constant.PackLengthNew;
                }
                else
                {
                    PackageLength = Constant.PackLength;
                }
                // K1-series and SI-capable pads without extension chip info are asked for it; each
                // matching condition sends its own request.
                if (GamePadVersionUtils.IsK1Serial(obtaroDeviceInfo)&&obtaroDeviceInfo.ExtChipInfo==null)
                {
                    SendByteArray(XinputCommand.getK1ExtInfo());
                }
                if(GamePadVersionUtils.IsSupportSI(obtaroDeviceInfo)&& obtaroDeviceInfo.ExtChipInfo == null)
                {
                    SendByteArray(XinputCommand.getK1ExtInfo());
                }
            }

            // Direct-connected pads are announced here; dongle-connected pads are announced from
            // HandleDongleInfo once its reply arrives.
            if (obtaroDeviceInfo.ConnectType == OBTAROConncetType.DirectConnect)
            {
                Service.Protocol.GamepadInfoNotice.ReadGamepadInfoCB();
            }
            Service.FSLog.DebugMessages("CallBack-- XInput Mode Read gamehandle info(JSON)：" + Newtonsoft.Json.JsonConvert.SerializeObject(gObtaroDeviceDic));
        }


        // GAMEPAD_CONFIGID
        /// <summary>
        ///Handle Gamepad ConfigId  from Received Data
        /// </summary>
        /// <param name="readBuffer"></param>
        public void HandleGamepadConfigId(byte[] readBuffer)
        {
            OBTARODeviceInfo gamepadInfoModel = gObtaroDeviceDic[ReportIndex];
            gamepadInfoModel.SelCfgId = (int)readBuffer[StartByte];

            Service.Protocol.GamepadInfoNotice.ReadOrSwitchGamepadIdCB();
        }

        // DONGLE_INFO
        /// <summary>
        ///Handle Dongle Info from Received Data
        /// </summary>
        /// <param name="readBuffer"></param>
        public void HandleDongleInfo(byte[] readBuffer)
        {
            OBTARODeviceInfo gamepadInfoModel = gObtaroDeviceDic[ReportIndex];
            byte firmwareH1 = readBuffer[StartByte];
            byte firmwareH2 = readBuffer[17];
            int h1_num_hight = (firmwareH2 & 0xF);
            int h1_num_low = (firmwareH2 & 0xF0) >> 4;

            int h2_num_hight = (firmwareH1 & 0xF);
            int h2_num_low = (firmwareH1 & 0xF0) >> 4;
            int xinput_customVersion = h1_num_hight + h1_num_low + h2_num_hight + h2_num_low;
            if (xinput_customVersion > 0)
            {
                gamepadInfoModel.DongleVersion = $"{h2_num_low}.{h2_num_hight}.{h1_num_low}.{h1_num_hight}";
                FLog.d("xinput dongle Version :" + gamepadInfoModel.DongleVersion);
                gamepadInfoModel.ConnectType = OBTAROConncetType.DongleConnect;
            }
            else
            {
                gamepadInfoModel.ConnectType = OBTAROConncetType.DirectConnect;
            }
            Service.Protocol.GamepadInfoNotice.ReadGamepadInfoCB();
        }

        /// <summary>
        /// Handler Gamepad Config Read CallBack
        /// </summary>
        /// <param name="readBuffer"></param>
        public void HandleGamepadConfigReadCB(byte[] readBuffer)
        {
            int offset = (int)readBuffer[StartByte];
            if (IsReading)
            {
                UpdateTempListByte(readBuffer);
                Service.FSLog.DebugMessages($"【XInput】Read Cfg ID:{CurrentGamepadConfig.GamepadConfigId}- CallBack Length::{PackageLength} Index:{offset} Receive Length:{TempConfigListByte.Count} ");
                if (offset == PackageLength)
                {
                    IsReading = false;
                    if (TempConfigListByte.Count > 0)
                    {
                        if (CurrentGamepadConfig != null)
                        {
                            // Updated to this pad's id before the conversion call below.
                            GamepadConfigUtils.CurrentDeviceId = gObtaroDeviceDic[ReportIndex].DeviceId;
                            CurrentGamepadConfig.ConfigBean = GamepadConfigUtils.ConvertGPConfigByByte(TempConfigListByte);
                            if (CurrentGamepadConfig.ConfigBean != null)
                            {
                                OBTARODeviceInfo gamepadInfoModel = gObtaroDeviceDic[ReportIndex];
                                if (GamePadVersionUtils.IsF3Serial(gamepadInfoModel))
                                {
                                    // TempConfigListByte is kept on this path; the next
                                    // ReadGamePadConfig clears it.
                                    ReadNewLedConfig(CurrentGamepadConfig);
                                }
                                else
                                {
                                    Service.Protocol.GamepadConfigNotice.ReadConfigCB(CurrentGamepadConfig);
                                    TempConfigListByte.Clear();
                                }

                            }
                        }
                    }
                    FLog.d("Config Info is read Finished");
                }
            }


        }

        /// <summary>
        /// Handle Gamepad Led Config Read CallBack
        /// </summary>
        /// <param name="readBuffer"></param>
        public void HandleLedConfigReadCB(byte[] readBuffer)
        {
            int offset = (int)readBuffer[StartByte];
            if (IsLEDReading)
            {
                UpdateTempLedConfigListByte(readBuffer);
                Service.FSLog.DebugMessages($"【XInput】Read LED Cfg ID:{CurrentGamepadConfig.GamepadConfigId}- CallBack Length::{LedPackageLength} Index:{offset} Receive Length:{TempLedConfigListByte.Count} ");
                if (offset == LedPackageLength)
                {
                    IsLEDReading = false;
                    if (TempLedConfigListByte.Count > 0)
                    {
                        if (CurrentGamepadConfig != null)
                        {
                            GamepadConfigUtils.CurrentDeviceId = gObtaroDeviceDic[ReportIndex].DeviceId;
                            CurrentGamepadConfig.ConfigBean.Basic.NewLedConfig = GamepadConfigUtils.ConvertLEDConfigByByte(TempLedConfigListByte);

                            //for f3 New Led Config Support
                            if (CurrentGamepadConfig.ConfigBean != null)
                            {

                                OBTARODeviceInfo gamepadInfoModel = gObtaroDeviceDic[ReportIndex];
                                if (GamePadVersionUtils.IsF3Serial(gamepadInfoModel))
                                {
                                    Service.Protocol.GamepadConfigNotice.ReadConfigCB(CurrentGamepadConfig);
                                    TempLedConfigListByte.Clear();
                                }


                            }
                        }
                    }
                    FLog.d("Config Info is read Finished");
                }
            }
        }

        /// <summary>
        /// Handler KMPC Send ,than write Config Info
        /// </summary>
        public void HandleStartWriteGamepadConfig()
        {
            FLog.d("IsStartSend:" + IsStartSend.ToString());
            Service.FSLog.DebugMessages("IsStartSend:" + IsStartSend.ToString());
            if (!IsStartSend)
            {

                CurrentWPIndex++;
                SendFullConfigDataPacket();
                IsStartSend = true;
            }

        }

        /// <summary>
        /// Handler LED Send ,than write Config Info
        /// </summary>
        public void HandleStartWriteLEDConfig()
        {
            FLog.d("IsStartSend:" + IsStartSend.ToString());
            Service.FSLog.DebugMessages("IsStartSend:" + IsStartSend.ToString());
            if (!IsStartSend)
            {

                CurrentWPIndex++;
                SendFullConfigDataPacket();
                IsStartSend = true;
            }

        }

        /// <summary>
        /// Handler Gamepad Config Write Call Back
        /// </summary>
        /// <param name="readBuffer"></param>
        public void HandleWriteGamepadConfigCBK(byte[] readBuffer)
        {
            if (WriteConfigCallback == null)
            {

                return;
            };
            // Retries are reset and the timer cancelled for every acknowledgement, including the
            // stale ones ignored below.
            retries = 0;
            cts?.Cancel();
            ReadPackageId = (int)readBuffer[StartByte];
            if (ReadPackageId < CurrentWPIndex)
            {
                return;
            }
            CurrentWPIndex++;

            // The write ends when the index passes the last packet or the last packet is
            // acknowledged. The callback fires only in the second case; otherwise the caller hears
            // nothing and BuildDataAndWrite's timeout reports failure.
            if ((CurrentWPIndex > FullPackageCount) || ReadPackageId == FullPackageCount)
            {
                if (IsWriting)
                {
                    Service.FSLog.DebugMessages($"Gamepad Config Send Success【ReadPackageId:{ReadPackageId}】 【FullPackageCount:{FullPackageCount}】【CurrentWPIndex:{CurrentWPIndex}】");
                    FullConfigList.Clear();
                    CurrentWPIndex = 0;
                    IsWriting = false;
                    if (ReadPackageId == FullPackageCount)
                    {
                        // The callback may start the next write synchronously, so the write
                        // state is cleared first; chained writes in BuildDataAndWrite rely on it.
                        IsStartSend = false;
                        WriteConfigCallback(100);
                    }
                }
            }
            else
            {
                SendFullConfigDataPacket();
            }
        }
        /// <summary>
        /// Handler Gamepad LED Config Write Call Back
        /// </summary>
        /// <param name="readBuffer"></param>
        public void HandleWriteLEDConfigCBK(byte[] readBuffer)
        {
            if (WriteConfigCallback == null)
            {

                return;
            };
            retries = 0;
            cts?.Cancel();
            ReadPackageId = (int)readBuffer[StartByte];
            if (ReadPackageId < CurrentWPIndex)
            {
                return;
            }
            CurrentWPIndex++;

            if ((CurrentWPIndex > FullPackageCount) || ReadPackageId == FullPackageCount)
            {
                if (IsWriting)
                {
                    Service.FSLog.DebugMessages($"Gamepad LED Config Send Success【ReadPackageId:{ReadPackageId}】 【FullPackageCount:{FullPackageCount}】【CurrentWPIndex:{CurrentWPIndex}】");
                    FullConfigList.Clear();
                    CurrentWPIndex = 0;
                    if (ReadPackageId == FullPackageCount)
                    {
                        WriteConfigCallback(100);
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
        /// <summary>
        /// send package cmd by index
        /// </summary>
        private void SendFullConfigDataPacket()
        {
            if (CurrentWPIndex < FullConfigList.Count)
            {
                currentIndex = CurrentWPIndex;
                Service.FSLog.DebugMessages($"Gamepad Config Send Config Daata:【ReadPackageId:{ReadPackageId}】 【FullPackageCount:{FullPackageCount}】【CurrentWPIndex:{CurrentWPIndex}】");
                SendByteArray(FullConfigList[CurrentWPIndex].ToArray());
                // 启动发送数据包重试计时
                cts = new CancellationTokenSource();
                Task.Delay(RetrayDelayCheckTime, cts.Token).ContinueWith(t =>
                {
                    if (!t.IsCanceled)
                    {
                        ResendDataPacket();
                    }
                });
            }
        }
        /// <summary>
        /// 重试机制（3次未收回回复处理）
        /// </summary>
        private void ResendDataPacket()
        {
            // Resends only while the same packet is still pending and at most 3 times; after that
            // the write is abandoned and IsWriting is cleared.
            if (retries < 3 && currentIndex == CurrentWPIndex)
            {
                // Counting the first send, one packet is transmitted at most four times; once it
                // has been acknowledged the indices differ and nothing happens.
                retries++;
                SendFullConfigDataPacket();
            }
            else if (currentIndex == CurrentWPIndex)
            {
                //Retry Failed!
                retries = 0;
                // No failure callback is raised; BuildDataAndWrite learns of the failure only from
                // its timeout.
                IsWriting = false;
            }
        }


        /// <summary>
        /// Handle k1Trigger Info
        /// </summary>
        /// <param name="readBuffer"></param>
        public void HandleK1TriggerInfo(byte[] readBuffer)
        {

        }


        #endregion

        #region Format Data
        /// <summary>
        /// Stores sleep time from byte 17 and the switch flag from byte 18 (1 means true),
        /// replacing a sleep time of 0xFF with 15. The whole device entry is then sent as JSON.
        /// </summary>
        public void HanderScreenInfoSleepTime(byte[] readBuffer)
        {
            if (gObtaroDeviceDic.Count <= 0 || !gObtaroDeviceDic.ContainsKey(ReportIndex))
            {
                return;
            }

            OBTARODeviceInfo obtaroDeviceInfo = gObtaroDeviceDic[ReportIndex];
            if (obtaroDeviceInfo.ScreenInfo == null)
            {
                obtaroDeviceInfo.ScreenInfo = new OBTARODeviceScreenInfo();
            }
            obtaroDeviceInfo.ScreenInfo.sleepTime = readBuffer[17];
            obtaroDeviceInfo.ScreenInfo.isSwitch = readBuffer[18] == 1 ? true : false;
            if (readBuffer[17] == 0xFF)
            {
                obtaroDeviceInfo.ScreenInfo.sleepTime = 15;
            }
            string jsonInfo = Newtonsoft.Json.JsonConvert.SerializeObject(obtaroDeviceInfo);
            Service.Protocol.GamepadInfoNotice.GetSleepTimeCB(jsonInfo);

        }

        /// <summary>
        /// Stores status-bar state from byte 17 and resource state from byte 18, then posts a
        /// ScreenInfoReport for the current ReportIndex.
        /// </summary>
        public void HanderScreenInfo(byte[] readBuffer)
        {
            if (gObtaroDeviceDic.Count <= 0 || !gObtaroDeviceDic.ContainsKey(ReportIndex))
            {
                return;
            }
            OBTARODeviceInfo obtaroDeviceInfo = gObtaroDeviceDic[ReportIndex];
            if (obtaroDeviceInfo.ScreenInfo == null)
            {
                obtaroDeviceInfo.ScreenInfo = new OBTARODeviceScreenInfo();
            }
            obtaroDeviceInfo.ScreenInfo.statusbarStatus = readBuffer[17];
            obtaroDeviceInfo.ScreenInfo.resourceStatus = readBuffer[18];
            ScreenInfoReport screenInfoReport = new ScreenInfoReport();
            screenInfoReport.ReportId = ReportIndex;
            screenInfoReport.ScreenInfo = obtaroDeviceInfo.ScreenInfo;

            Service.OBTAROProtocolService.PostMessage(ProtocolCmdType.OBTARO_CALLBACK_SCREENINFO, Newtonsoft.Json.JsonConvert.SerializeObject(screenInfoReport));
        }

        /// <summary>
        /// UpdateGamePadInfo,at Capacitydlg page
        /// </summary>
        public void UpdateGamePadInfo()
        {
        }
        public void HanderExtensionChipInfo(byte[] readBuffer)
        {
        }
        #endregion
        #region Func Private
        /// <summary>
        /// Appends bytes 17..26 of a reply, but only for a buffer of exactly 32 bytes. Any other
        /// length adds nothing, yet HandleGamepadConfigReadCB still checks its offset for the end
        /// of the read.
        /// </summary>
        public void UpdateTempListByte(byte[] readBuffer)
        {
            try
            {
                int contentLength = 10;
                int contentStartByte = 17;
                if (readBuffer.Length == 0 || readBuffer.Length > 32 || readBuffer.Length != 32) { return; }
                var offset = readBuffer[16];
                for (int i = 0; i < contentLength; i++)
                {
                    TempConfigListByte.Add(readBuffer[i + contentStartByte]);
                }


            }
            catch (Exception e)
            {
                Service.FSLog.DebugMessages("Update Temp Config List Exception Msg:" + e.Message);
            }
            finally
            {
            }

        }
        /// <summary>
        /// Same 32-byte rule and 17..26 slice as UpdateTempListByte, feeding the LED buffer.
        /// </summary>
        public void UpdateTempLedConfigListByte(byte[] readBuffer)
        {
            try
            {
                int contentLength = 10;
                int contentStartByte = 17;
                if (readBuffer.Length == 0 || readBuffer.Length > 32 || readBuffer.Length != 32) { return; }
                var offset = readBuffer[16];
                for (int i = 0; i < contentLength; i++)
                {
                    TempLedConfigListByte.Add(readBuffer[i + contentStartByte]);
                }

            }
            catch (Exception e)
            {
                Service.FSLog.DebugMessages("Update Temp Config List Exception Msg:" + e.Message);
            }
            finally
            {

            }

        }
        #endregion
        #endregion

        /// <summary>
        /// Encodes a config into write packets, sends them in sequence through the shared instance
        /// and reports via ApplyConfigResultCB. Success is reported once from the last completion
        /// callback, and failure if ApplyConfigDelayCheckTime elapses first. It returns at once if
        /// a write is running or the config is missing, and is async void, so callers cannot await
        /// it.
        /// </summary>
        public static async void BuildDataAndWrite(OBTARODeviceInfo obtaroDeviceInfo, GamepadConfigReport gamepadConfigModel)
        {
            #region validator the param
            // Static, so every call shares the flag; it is reset per call.
            IsSuccessNotify = false;
            if (GetCurrentInstance().IsWriting) return;
            if (gamepadConfigModel == null || gamepadConfigModel.ConfigBean == null)
            {
                return;
            }
            Service.FSLog.DebugMessages("XInputBuildDataWrite obtaroDeviceInfo:" + Newtonsoft.Json.JsonConvert.SerializeObject(obtaroDeviceInfo));
            Service.FSLog.DebugMessages("XInputBuildDataWrite gamepadConfigModel:" + Newtonsoft.Json.JsonConvert.SerializeObject(gamepadConfigModel));

            #endregion
            bool IsApplySuccessed = false;
            List<List<byte>> sendWriteFullData = null;
            List<byte> ExtConfigDataList = new List<byte>();
            List<List<byte>> ExtSendWriteFullData = new List<List<byte>>();

            List<byte> NewLedConfigDataList = new List<byte>();
            List<List<byte>> NewLedSendWriteFullData = new List<List<byte>>();
            List<byte> configDataList;
            try
            {
                // Main config packets are always built; extension packets only for pads supporting
                // both auto trigger and trigger vibration, and LED packets only for F3-series
                // pads.
                configDataList = GamepadConfigUtils.ConvertByteByGPConfig(gamepadConfigModel.ConfigBean);
                sendWriteFullData = XInputDataUtils.FormatterWriteFullData(configDataList, (byte)gamepadConfigModel.GamepadConfigId);

                //ExtSupport Part
                //配置写入包
                // Extension Chip configs
                if (GamePadVersionUtils.IsSupportAutoTrigger(obtaroDeviceInfo.DeviceId))
                {
                    if (GamePadVersionUtils.IsSupportTriggerVibration(obtaroDeviceInfo))
                    {
                        ExtConfigDataList = GamepadConfigUtils.GetExtFullConfigListByConfig(gamepadConfigModel.ConfigBean);
                        if (ExtConfigDataList.Count > 0)
                        {
                            ExtSendWriteFullData = XInputDataUtils.FormatterWriteTestPartlyAppointData(ExtConfigDataList,
                            (byte)XInputDataTestPartlyActionIndex.SET_K1_EXT, true);
                        }
                    }
                }

                if (GamePadVersionUtils.IsF3Serial(obtaroDeviceInfo))
                {
                    NewLedConfigDataList = GamepadConfigUtils.ConvertByteByLedConfig(gamepadConfigModel.ConfigBean);
                    if (NewLedConfigDataList.Count > 0)
                    {
                        NewLedSendWriteFullData = XInputDataUtils.LedFormatterWriteFullData(NewLedConfigDataList, (byte)gamepadConfigModel.GamepadConfigId);
                    }
                }
            }
            catch (Exception e)
            {
                Service.FSLog.DebugMessages("XInputBuildDataWrite Exception:" + e.Message + " stack trace:" + e.StackTrace);
                // A failure while building packets is reported immediately, and nothing is sent.
                Service.Protocol.GamepadConfigNotice.ApplyConfigResultCB(false);
                return;
            }


            // If building the packets threw, the method has already returned above.
            for (int i = 0; i < sendWriteFullData.Count; i++)
            {
                FLog.d($"X配置列表页-配置写入待发送配置:{DataUtils.ByteToHexString(sendWriteFullData[i].ToArray())}");
            }
            for (int i = 0; i < ExtSendWriteFullData.Count; i++)
            {
                FLog.d($"X配置列表页-配置写入待发送配置 扩展配置:{DataUtils.ByteToHexString(ExtSendWriteFullData[i].ToArray())}");
            }
            for (int i = 0; i < NewLedSendWriteFullData.Count; i++)
            {
                FLog.d($"X配置列表页-配置写入待发送配置 灯光配置:{DataUtils.ByteToHexString(NewLedSendWriteFullData[i].ToArray())}");
            }


            Task writeConfigTask;
            // With extension bytes the sequence is main config, then extension packets; LED
            // packets are sent only by the other branch.
            if (ExtConfigDataList.Count > 0)
            {
                writeConfigTask = Task.Run(() =>
                {
                    
                    //Send GamePad Config Data
                    Service.FSLog.DebugMessages("Xinput start send data ,package length:" + sendWriteFullData.Count.ToString());
                    GetCurrentInstance().WriteGamePadConfig(sendWriteFullData, result =>
                    {
                        if (result == 100)
                        {
                            //Send Ext Gamepad Config Data
                            Service.FSLog.DebugMessages("Xinput start send EXT data ,package length:" + ExtSendWriteFullData.Count.ToString());
                            // Started synchronously from inside the first write's completion
                            // callback, on the acknowledgement handling path.
                            GetCurrentInstance().WriteGamePadConfig(ExtSendWriteFullData, extResult =>
                            {
                                if (extResult == 100)
                                {
                                    IsApplySuccessed = true;
                                    // After the final write the key map is opened and macros
                                    // closed before success is reported.
                                    byte[] OpenKeyMapCMD = XinputCommand.getOpenKeyMapCmd();
                                    byte[] CloseMacroCMD = XinputCommand.getSendData(CommandDic.SubCmdId["CloseMacro"]);
                                    GetCurrentInstance().SendByteArray(OpenKeyMapCMD);
                                    GetCurrentInstance().SendByteArray(CloseMacroCMD);
                                    FLog.d("ApplyConfigResultCB::::1");

                                    if (!IsSuccessNotify)
                                    {
                                        IsSuccessNotify = true;
                                        Service.Protocol.GamepadConfigNotice.ApplyConfigResultCB(IsApplySuccessed);
                                        Service.FSLog.DebugMessages("【gamepadConfigModel CB】  CFGID:" + gamepadConfigModel.GamepadConfigId.ToString());
                                    }
                                }
                            });
                        }

                    });
                });
            }
            else
            {
                // Without extension bytes: main config, then the LED packets if any were built,
                // otherwise finish at once.
                writeConfigTask = Task.Run(async () =>
                {
                    //Send GamePad Config Data
                    Service.FSLog.DebugMessages("Xinput start send CONFIG data ,package length 1:" + sendWriteFullData.Count.ToString());
                    GetCurrentInstance().WriteGamePadConfig(sendWriteFullData, async result =>
                    {
                        if (result == 100)
                        {
                            //Send LED Gamepad Config Data
                            if (NewLedSendWriteFullData.Count > 0)
                            {
                                // The LED write runs on a new task after a 500 ms wait, outside
                                // the acknowledgement handler, and reassigns the local
                                // writeConfigTask.
                                writeConfigTask = Task.Run(async () =>
                                {
                                    await Task.Delay(500);
                                    Service.FSLog.DebugMessages("Xinput start send LED data ,package length 2:" + NewLedSendWriteFullData.Count.ToString());
                                    GetCurrentInstance().WriteGamePadConfig(NewLedSendWriteFullData, result2 =>
                                    {
                                        if (result2 == 100)
                                        {
                                            IsApplySuccessed = true;
                                            byte[] OpenKeyMapCMD = XinputCommand.getOpenKeyMapCmd();
                                            byte[] CloseMacroCMD = XinputCommand.getSendData(CommandDic.SubCmdId["CloseMacro"]);
                                            GetCurrentInstance().SendByteArray(OpenKeyMapCMD);
                                            GetCurrentInstance().SendByteArray(CloseMacroCMD);

                                            FLog.d("ApplyConfigResultCB::::2");    
                                            if (!IsSuccessNotify)
                                            {
                                                IsSuccessNotify = true;
                                                Service.Protocol.GamepadConfigNotice.ApplyConfigResultCB(IsApplySuccessed);
                                                Service.FSLog.DebugMessages("【gamepadConfigModel CB】  CFGID:" + gamepadConfigModel.GamepadConfigId.ToString());
                                            }
                                        }

                                    });
                                });

                            }
                            else
                            {
                                IsApplySuccessed = true;
                                byte[] OpenKeyMapCMD = XinputCommand.getOpenKeyMapCmd();
                                byte[] CloseMacroCMD = XinputCommand.getSendData(CommandDic.SubCmdId["CloseMacro"]);
                                GetCurrentInstance().SendByteArray(OpenKeyMapCMD);
                                GetCurrentInstance().SendByteArray(CloseMacroCMD);
                                FLog.d("ApplyConfigResultCB::::2");
                                if (!IsSuccessNotify)
                                {
                                    IsSuccessNotify = true;
                                    Service.Protocol.GamepadConfigNotice.ApplyConfigResultCB(IsApplySuccessed);
                                    Service.FSLog.DebugMessages("【gamepadConfigModel CB】  CFGID:" + gamepadConfigModel.GamepadConfigId.ToString());
                                }
                            }
                        }

                    });
                });
            }

            // IsApplySuccessed is captured by the callbacks; if none has set it when the wait
            // ends, failure is reported.
            await Task.Delay(ApplyConfigDelayCheckTime);
            if (writeConfigTask != null && !IsApplySuccessed)
            {
                //Apply Failed
                FLog.d("ApplyConfigResultCB::::3");
                Service.Protocol.GamepadConfigNotice.ApplyConfigResultCB(IsApplySuccessed);
            }
        }

        #region INIT
        /// <summary>
        /// For replies of at least 32 bytes, bytes 16..25 become the uuid hex string passed to
        /// GetUUIDCB; shorter replies are ignored.
        /// </summary>
        public void HandlerUUIDCB(byte[] readBuffer)
        {
            GamepadUUIDReport gamepadUUIDReport = new GamepadUUIDReport();
            int key_value_start_byte = StartByte - 1;
            if (readBuffer.Count() >= 32)
            {
                byte[] byte8 = new byte[] { readBuffer[key_value_start_byte + 1], readBuffer[key_value_start_byte + 2], readBuffer[key_value_start_byte + 3], readBuffer[key_value_start_byte + 4], readBuffer[key_value_start_byte + 5], readBuffer[key_value_start_byte + 6], readBuffer[key_value_start_byte + 7], readBuffer[key_value_start_byte + 8], readBuffer[key_value_start_byte + 9], readBuffer[key_value_start_byte + 10] };
                gamepadUUIDReport.uuid = DataUtils.BytesToHexString(byte8);
                string jsonInfo = Newtonsoft.Json.JsonConvert.SerializeObject(gamepadUUIDReport);
                Service.Protocol.GamepadInfoNotice.GetUUIDCB(jsonInfo);
            }
        }

        
        /// <summary>
        /// Reads the packet index from byte 16 and six 16-bit little-endian counters from bytes
        /// 17..28, low byte first. For example, byte 17 = 0x34 and byte 18 = 0x12 give PkgLoss
        /// 0x1234 = 4660. Replies shorter than 32 bytes are ignored.
        /// </summary>
        public void HandlerNRFLossCount(byte[] readBuffer)
        {
            GamePadCountReport gamepadUUIDReport = new GamePadCountReport();
            int key_value_start_byte = StartByte - 1;
            if (readBuffer.Count() >= 32)
            {
                GamepadCount gamepadCount = new GamepadCount();
                gamepadCount.PkgIndex = (int)readBuffer[key_value_start_byte + 1];
                gamepadCount.PkgLoss= readBuffer[key_value_start_byte + 3] << 8 | readBuffer[key_value_start_byte + 2]; 
                gamepadCount.Frq1Loss= readBuffer[key_value_start_byte + 5] << 8 | readBuffer[key_value_start_byte + 4]; 
                gamepadCount.Frq2Loss= readBuffer[key_value_start_byte + 7] << 8 | readBuffer[key_value_start_byte + 6]; 
                gamepadCount.Frq3Loss= readBuffer[key_value_start_byte + 9] << 8 | readBuffer[key_value_start_byte + 8]; 
                gamepadCount.Frq4Loss= readBuffer[key_value_start_byte + 11] << 8 | readBuffer[key_value_start_byte + 10];
                gamepadCount.Frq5Loss= readBuffer[key_value_start_byte + 13] << 8 | readBuffer[key_value_start_byte + 12]; 

                gamepadUUIDReport.gamepadCount= gamepadCount;
                string jsonInfo = Newtonsoft.Json.JsonConvert.SerializeObject(gamepadUUIDReport);
                Service.Protocol.GamepadNRFLossCountService.NRFLossCountCB(jsonInfo);
            }
        }
        #endregion
        #region Func Private

        /// <summary>
        /// 发送数据通道
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool SendByteArray(byte[] data)
        {
            Service.FSLog.DebugMessages("XFilter: Send To Dongle Length->>：" + data.Length.ToString() + ",CMD------>>" + DataUtils.ByteToHexString(data));
            if (!XBoxFilter.canWrite())
            {
                Service.FSLog.DebugMessages("XFilter: CanWrite:------------>>：" + XBoxFilter.canWrite().ToString() + " CanWrite");
                return false;
            }
            try
            {
                if (data != null)
                {

                    IntPtr pBuffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(data.Length);
                    try
                    {
                        Marshal.Copy(data, 0, pBuffer, data.Length);

                        bool success = XBoxFilter.writeData(pBuffer, (uint)data.Length);
                    }
                    finally
                    {
                        Marshal.FreeHGlobal(pBuffer);
                    }


                }


            }
            catch (Exception e)
            {
                FLog.d("Xinput Mode Write Error:" + e.Message);
            }
            finally
            {
            }
            return true;
        }
        #endregion
    }

}
