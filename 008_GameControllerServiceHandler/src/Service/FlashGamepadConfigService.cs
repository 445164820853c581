/*
 * Takes JSON reports about a gamepad, finds the device by ReportId in
 * UsbDataManager.gFdgDeviceDic, and sends it configuration through XInputDataManager or
 * DInputDataManager, chosen by the device's ConnectMode. ApplyFlashConfigInfo and
 * ApplyFlashLEDConfigInfo split the byte map into groups with DataUtils.GroupContinuousIndices.
 * They write each group, poll the manager's IsWriting flag until it clears, and report the
 * combined result through GamepadConfigNotice. Each of the two keeps a static
 * CancellationTokenSource, so a 3000 ms watchdog can end a stuck write and a newer call can cancel
 * an older watchdog. SendSaveFlashConfigCmd and ReadRandomInfo each build one command and send it
 * without waiting for a reply.
 */
using LibCommon.Command;
using LibCommon.Model;
using LibCommon.Model.ProtocolModel;
using LibCommon.Utils;
using GameController.ServiceHandler.DataManager;
using GameController.ServiceHandler.Service.Protocol;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using LibCommon.Model.GamepadConfigBean;

namespace GameController.ServiceHandler.Service
{
    /***
     * 闪存配置服务
     */
    public class FlashGamepadConfigService
    {


        /// <summary>
        /// Shared by every call of ApplyFlashConfigInfo. Each call replaces it at the start and
        /// cancels it at the end, which stops that call's watchdog. Because it is static, a second
        /// call that overlaps the first cancels the first call's watchdog.
        /// </summary>
        private static CancellationTokenSource _applyFlashConfigCancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Plays the same role for ApplyFlashLEDConfigInfo. It is kept separate so that LED writes
        /// and button-config writes never cancel each other's watchdog.
        /// </summary>
        private static CancellationTokenSource _applyFlashLEDCancellationTokenSource = new CancellationTokenSource();
        
        public static async void ApplyKeyboardMouse(string gamepadConfigStr)
        {
            // Does the temp-config step shared with ApplyFlashConfigInfo and writes nothing to
            // flash. If ReportId names no known device, it returns silently and sends no callback.
            GamepadTmpConfigReport gamepadConfigModel = JsonConvert.DeserializeObject<GamepadTmpConfigReport>(gamepadConfigStr);
            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(gamepadConfigModel.ReportId))
            {
                return;
            }
            FDGDeviceInfo fdgDeviceInfo = UsbDataManager.gFdgDeviceDic[gamepadConfigModel.ReportId];

            FLog.d("gamepadConfigModel.CFGId:" + gamepadConfigModel.CFGId.ToString());
            // Only CFGId values outside 4..7 store ConfigBean as the temp config and reinitialise
            // KeyMouDataParse. For example, 3 or 8 take the branch, while 4, 5, 6 and 7 leave the
            // temp config untouched.
            if (gamepadConfigModel.CFGId < 4 || gamepadConfigModel.CFGId > 7)
            {
                ServiceConfigManager.WriteTmpConfig(JsonConvert.SerializeObject(gamepadConfigModel.ConfigBean));
                KeyMouDataParse.InitDefaultData();
            }

        }

        /// <summary>
        /// 更新设备闪存配置
        /// </summary>
        public static async void ApplyFlashConfigInfo(string gamepadConfigStr)
        {
            FLog.d("ApplyFlashConfigInfo--ApplyFlashConfigInfo");
            FLog.d("ApplyFlashConfigInfo--ApplyFlashConfigInfo");
            // The report is deserialized before the device check, so malformed JSON fails here
            // before any lookup. An unknown ReportId returns with no callback and no watchdog.
            GamepadTmpConfigReport gamepadConfigModel = JsonConvert.DeserializeObject<GamepadTmpConfigReport>(gamepadConfigStr);
            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(gamepadConfigModel.ReportId))
            {
                return;
            }
            FDGDeviceInfo fdgDeviceInfo = UsbDataManager.gFdgDeviceDic[gamepadConfigModel.ReportId];

            FLog.d("gamepadConfigModel.CFGId:" + gamepadConfigModel.CFGId.ToString());
            // Same CFGId 4..7 rule as ApplyKeyboardMouse. This temp-config step finishes before
            // any flash group is written.
            if (gamepadConfigModel.CFGId < 4 || gamepadConfigModel.CFGId > 7)
            {
                ServiceConfigManager.WriteTmpConfig(JsonConvert.SerializeObject(gamepadConfigModel.ConfigBean));
                KeyMouDataParse.InitDefaultData();
            }

            Dictionary<int, List<byte>> configByteList = gamepadConfigModel.ConfigByteList;
            // The result maps each group's start index to a list of byte packages. Further down,
            // that start index is cast to a byte and passed to the formatters along with CFGId.
            Dictionary<int, List<List<byte>>> tempFlashConfigLists = DataUtils.GroupContinuousIndices(configByteList);
            FLog.d("【Flash Write】tempFlashConfigLists:" + JsonConvert.SerializeObject(tempFlashConfigLists));
            // These stay null unless a K2-series XInput device has groups starting at 18 to 21.
            // They are sent only after every flash group has been written.
            byte[] leftTriggerCmdData = null;
            byte[] rightTriggerCmdData = null;
 
            // The earlier call's watchdog is cancelled before a new source is created, so the
            // watchdog registered below listens only to this call's token.
            _applyFlashConfigCancellationTokenSource?.Cancel();
            _applyFlashConfigCancellationTokenSource = new CancellationTokenSource();
            var token = _applyFlashConfigCancellationTokenSource.Token;
            if (tempFlashConfigLists.Count > 0)
            {
                // Watchdog: if a write has not finished after 3000 ms, report failure and clear
                // both managers' IsWriting so the polling loops below stop waiting. Replacing the
                // token source first cancels the watchdog of any earlier call still pending.
                Task.Delay(3000, token).ContinueWith(t =>
                {
                    if (!t.IsCanceled)
                    {
                        if (XInputDataManager.GetCurrentInstance().IsWriting == true || DInputDataManager.GetCurrentInstance().IsWriting)
                        {
                            GamepadConfigNotice.ApplyFlashConfigResultCB(false);
                        }
                        XInputDataManager.GetCurrentInstance().IsWriting = false;
                        DInputDataManager.GetCurrentInstance().IsWriting = false;
                    }

                }, token);
            }


            bool writeSuccess = true;
            // Enumerable.Reverse walks the groups from last to first in the dictionary's
            // enumeration order. The LED method below walks them in forward order.
            foreach (var kv in tempFlashConfigLists.Reverse())
            {
                Console.WriteLine("【Flash Write】Start Index: " + kv.Key);
                Console.WriteLine("【Flash Write】Package Count: " + kv.Value.Count);
                foreach (List<byte> list in kv.Value)
                {
                    Console.WriteLine("[ " + string.Join(", ", list) + " ]");
                }
                // Only the exact string "XInput" selects the XInput manager. Any other ConnectMode
                // value goes to the DInput branch.
                if (fdgDeviceInfo.ConnectMode == "XInput")
                {
                    // For K2-series devices, a group starting at 18 or 19 builds the left
                    // auto-trigger command, and one starting at 20 or 21 builds the right. Those
                    // groups are still written to flash below like any other.
                    if (GamePadVersionUtils.IsK2Serial(fdgDeviceInfo))
                    {
                        //k1 auto trigger
                        if(kv.Key == 18 || kv.Key == 19)
                        {
                            TriggerMappingBean triggerMappingBean = gamepadConfigModel.ConfigBean.TriggerMapping;

                            // Six bytes: Mode followed by MixedParams[0] to [4]. Convert.ToByte
                            // throws for values outside 0..255, and MixedParams needs at least
                            // five entries.
                            byte[] autoTriggerConfig1 = new byte[] {
                            Convert.ToByte(triggerMappingBean.LeftTrigger.AutoTrigger.Mode),
                            Convert.ToByte(triggerMappingBean.LeftTrigger.AutoTrigger.MixedParams[0]),
                            Convert.ToByte(triggerMappingBean.LeftTrigger.AutoTrigger.MixedParams[1]),
                            Convert.ToByte(triggerMappingBean.LeftTrigger.AutoTrigger.MixedParams[2]),
                            Convert.ToByte(triggerMappingBean.LeftTrigger.AutoTrigger.MixedParams[3]),
                            Convert.ToByte(triggerMappingBean.LeftTrigger.AutoTrigger.MixedParams[4]),
                            };

                            // This checks the global UsbDataManager.FDGDeviceInfo, not the
                            // fdgDeviceInfo looked up for this report. The command is built only
                            // when that global device reports XInput.
                            if (UsbDataManager.FDGDeviceInfo.ConnectMode == "XInput")
                            {
                                // The first argument is 1 for the left trigger and 2 for the
                                // right. If groups start at both 18 and 19, the second overwrites
                                // the first with the same bytes.
                                leftTriggerCmdData = XinputCommand.GetK1TempAutoTrigger(1, autoTriggerConfig1);
                                FLog.d("Auto trigger apply leftCmdData:" + CommonUtils.byteToHexString(leftTriggerCmdData));
                            }
                        }
                        //k2 auto trigger
                        if (kv.Key == 20 || kv.Key == 21)
                        {
                            TriggerMappingBean triggerMappingBean = gamepadConfigModel.ConfigBean.TriggerMapping;

                            byte[] autoTriggerConfig2 = new byte[] {
                            Convert.ToByte(triggerMappingBean.RightTrigger.AutoTrigger.Mode),
                            Convert.ToByte(triggerMappingBean.RightTrigger.AutoTrigger.MixedParams[0]),
                            Convert.ToByte(triggerMappingBean.RightTrigger.AutoTrigger.MixedParams[1]),
                            Convert.ToByte(triggerMappingBean.RightTrigger.AutoTrigger.MixedParams[2]),
                            Convert.ToByte(triggerMappingBean.RightTrigger.AutoTrigger.MixedParams[3]),
                            Convert.ToByte(triggerMappingBean.RightTrigger.AutoTrigger.MixedParams[4]),
                            };

                            if (UsbDataManager.FDGDeviceInfo.ConnectMode == "XInput")
                            {
                                rightTriggerCmdData = XinputCommand.GetK1TempAutoTrigger(2, autoTriggerConfig2);
                                FLog.d("Auto trigger apply rightCmdData:" + CommonUtils.byteToHexString(rightTriggerCmdData));
                            }
                        }
                    }
                    // Each group becomes a list of packages tagged with CFGId and the group's
                    // start index, both cast to one byte.
                    List<List<byte>> formatterWriteFlashFullData= XInputDataUtils.FormatterWriteFlashFullData(kv.Value, (byte)gamepadConfigModel.CFGId, (byte)kv.Key);
                    
                    FLog.d("X-ApplyFlashConfigInfo");
                    XInputDataManager.WriteFlash(formatterWriteFlashFullData);
                    // Blocks until the write clears IsWriting or the 3000 ms watchdog clears it.
                    // A group that failed leaves writeSuccess false for the whole write.
                    while (XInputDataManager.GetCurrentInstance().IsWriting)
                    {
                        await Task.Delay(40);
                    }
                    // If the watchdog cleared IsWriting, this reads whatever IsWriteFlashSuccess
                    // the manager last set. Polling here runs every 40 ms, against 20 ms on the
                    // other paths.
                    writeSuccess &= XInputDataManager.IsWriteFlashSuccess;
               
                }
                else
                {
                    FLog.d("D-ApplyFlashConfigInfo");
                    // The DInput path uses FormatterTempConfigFullData with the same WriteFlash
                    // and IsWriting handshake, and reads success from
                    // DInputDataManager.IsWriteFlashSuccess.
                    DInputDataManager.WriteFlash(DInputDataUtils.FormatterTempConfigFullData(kv.Value, (byte)gamepadConfigModel.CFGId, (byte)kv.Key));
                    while (DInputDataManager.GetCurrentInstance().IsWriting)
                    {
                        await Task.Delay(20);
                    }
                    writeSuccess &= DInputDataManager.IsWriteFlashSuccess;
                }

            }

            //k2 trigger
            if (leftTriggerCmdData != null)
            {
                // Auto-trigger commands are sent only after all groups are written, left before
                // right, through the XInput manager.
                XInputDataManager.GetCurrentInstance().SendByteArray(leftTriggerCmdData);
            }
            if (rightTriggerCmdData != null)
            {
                XInputDataManager.GetCurrentInstance().SendByteArray(rightTriggerCmdData);
            }

            if (tempFlashConfigLists.Count > 0)
            {
                // With an empty byte map there are no groups, so neither this callback nor the
                // watchdog runs. If the watchdog has already fired, failure has been reported once
                // and this reports the result again.
                GamepadConfigNotice.ApplyFlashConfigResultCB(writeSuccess);
            }

            // Cancelling here stops this call's watchdog, so it cannot later report failure or
            // reset IsWriting after the writes have finished.
            _applyFlashConfigCancellationTokenSource?.Cancel();
        }


        /// <summary>
        /// 更新设备灯效闪存配置
        /// </summary>
        public static async void ApplyFlashLEDConfigInfo(string gamepadConfigStr)
        {
            // The LED variant skips the temp-config step and any trigger handling. It writes
            // groups in forward order and reports through ApplyFlashLEDConfigResultCB.
            GamepadTmpConfigReport gamepadConfigModel = JsonConvert.DeserializeObject<GamepadTmpConfigReport>(gamepadConfigStr);
            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(gamepadConfigModel.ReportId))
            {
                return;
            }
            FDGDeviceInfo fdgDeviceInfo = UsbDataManager.gFdgDeviceDic[gamepadConfigModel.ReportId];
            Dictionary<int, List<byte>> configByteList = gamepadConfigModel.ConfigByteList;
            Dictionary<int, List<List<byte>>> tempFlashConfigLists = DataUtils.GroupContinuousIndices(configByteList);

            FLog.d("【Flash LED Write】tempFlashConfigLists:" + JsonConvert.SerializeObject(tempFlashConfigLists));

            // Uses its own token source, so a button-config call running at the same time keeps
            // its own watchdog.
            _applyFlashLEDCancellationTokenSource?.Cancel();
            _applyFlashLEDCancellationTokenSource = new CancellationTokenSource();
            var token = _applyFlashLEDCancellationTokenSource.Token;

            bool writeSuccess = true;
            if (tempFlashConfigLists.Count > 0)
            {
                // Same 3000 ms watchdog as the button config, over both managers.
                Task.Delay(3000, token).ContinueWith(t =>
                {
                    if (!t.IsCanceled)
                    {
                        if (XInputDataManager.GetCurrentInstance().IsWriting == true || DInputDataManager.GetCurrentInstance().IsWriting)
                        {
                            GamepadConfigNotice.ApplyFlashLEDConfigResultCB(false);
                        }
                        XInputDataManager.GetCurrentInstance().IsWriting = false;  
                        DInputDataManager.GetCurrentInstance().IsWriting = false;
                    }

                }, token);
            }


            foreach (var kv in tempFlashConfigLists)
            {
                Console.WriteLine("【Flash LED Write】Start Index: " + kv.Key);
                Console.WriteLine("【Flash LED Write】Package Count: " + kv.Value.Count);
                foreach (List<byte> list in kv.Value)
                {
                    Console.WriteLine("[ " + string.Join(", ", list) + " ]");
                }
                if (fdgDeviceInfo.ConnectMode == "XInput")
                {
                    // On XInput the LED data uses its own formatter and WriteLEDFlash, and success
                    // is read from IsWriteFlashLedSuccess rather than IsWriteFlashSuccess.
                    List<List<byte>> formatterWriteFlashLEDFullData = XInputDataUtils.FormatterWriteFlashLEDFullData(kv.Value, (byte)gamepadConfigModel.CFGId, (byte)kv.Key);

                    FLog.d("X-ApplyFlashConfigInfo");
                    XInputDataManager.WriteLEDFlash(formatterWriteFlashLEDFullData);
                    while (XInputDataManager.GetCurrentInstance().IsWriting)
                    {
                        await Task.Delay(20);
                    }
                    // As above, a group that failed leaves writeSuccess false.
                    writeSuccess &= XInputDataManager.IsWriteFlashLedSuccess;
                }
                else
                {
                    FLog.d("D-ApplyFlashConfigInfo");
                    // The DInput path reuses WriteFlash and IsWriteFlashSuccess and swaps in only
                    // the LED formatter.
                    DInputDataManager.WriteFlash(DInputDataUtils.FormatterTempLEDConfigFullData(kv.Value, (byte)gamepadConfigModel.CFGId, (byte)kv.Key));
                    while (DInputDataManager.GetCurrentInstance().IsWriting)
                    {
                        await Task.Delay(20);
                    }
                    writeSuccess &= DInputDataManager.IsWriteFlashSuccess;
                }

            }
            if (tempFlashConfigLists.Count > 0)
            {
                // As with the button config, the callback fires only when at least one group
                // existed.
                GamepadConfigNotice.ApplyFlashLEDConfigResultCB(writeSuccess);
            }           

            // Stops the LED watchdog once all groups are done.
            _applyFlashLEDCancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// 发送保存闪存指令
        /// </summary>
        /// <param name="reportStr"></param>
        public static void SendSaveFlashConfigCmd(string reportStr)
        {
            // Sends one command carrying randomId and returns at once. No reply is awaited and no
            // result callback is made here.
            GamepadConfigSaveReport report = JsonConvert.DeserializeObject<GamepadConfigSaveReport>(reportStr);
            int deviceReportId = report.ReportId;
            int randomId = report.randomId;
            FLog.d("RandomId:" + randomId.ToString());

            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(deviceReportId))
            {
                return;
            }
            FDGDeviceInfo fdgDeviceInfo = UsbDataManager.gFdgDeviceDic[deviceReportId];

            // Only the low 16 bits of randomId survive the short cast. The two bytes are swapped
            // into high-then-low order. For example, 0x1234 gives {0x34, 0x12} on a little-endian
            // machine, and this becomes {0x12, 0x34}.
            byte[] cfgIdByte = BitConverter.GetBytes((short)randomId);
            byte[] cfgIdBytes = new byte[2] { cfgIdByte[1], cfgIdByte[0] };
            if (fdgDeviceInfo.ConnectMode == "XInput")
            {
                // XInput sends command 0x50 with sub-code 0x03 and the two bytes. DInput builds
                // its command with DongleCommand.GetFlashSaveConfigCmd from the same bytes.
                byte[] xinputReadRandomCMD = XinputCommand.getSendData(0x50, 0x03, cfgIdBytes);
                XInputDataManager.GetCurrentInstance().SendByteArray(xinputReadRandomCMD);
            }
            else
            {
                byte[] dInputReadRandomCMD = DongleCommand.GetFlashSaveConfigCmd(cfgIdBytes);
                DInputDataManager.GetCurrentInstance().SendByteArray(dInputReadRandomCMD);
            }

        }

        /// <summary>
        /// 读取随机数
        /// </summary>
        /// <param name="reportStr"></param>
        public static void ReadRandomInfo(string reportStr) {
            // Only sends the request. Any reply is handled elsewhere, and an unknown ReportId
            // returns without sending anything.
            GamepadRandomConfigReport report = JsonConvert.DeserializeObject<GamepadRandomConfigReport>(reportStr);
            int deviceReportId = report.ReportId;
            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(deviceReportId))
            {
                return;
            }
            FDGDeviceInfo fdgDeviceInfo = UsbDataManager.gFdgDeviceDic[deviceReportId];

            if (fdgDeviceInfo.ConnectMode == "XInput")
            {
                FLog.d("读取随机数："+report.GamepadConfigId.ToString());
                // GamepadConfigId is cast to a single byte and sent as command 0x50 with sub-code
                // 0x02. The DInput branch passes the same byte to GetReadRandomInfoCmd.
                byte[] xinputReadRandomCMD = XinputCommand.getSendData(0x50, 0x02, (byte)report.GamepadConfigId);
                XInputDataManager.GetCurrentInstance().SendByteArray(xinputReadRandomCMD);
            }
            else
            {
                byte[] dInputReadRandomCMD = DongleCommand.GetReadRandomInfoCmd((byte)report.GamepadConfigId);
                DInputDataManager.GetCurrentInstance().SendByteArray(dInputReadRandomCMD);
            }


        }
    }
}
