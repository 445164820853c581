/*
 * Receives trigger instructions from DualSenseUdp, which calls onTriggerValue with each packet,
 * and turns left and right trigger instructions into auto-trigger commands for the connected
 * device. If the device's ConnectMode is "XInput", the command is built by XinputCommand and sent
 * through the XInput data manager. Otherwise it is built by DongleCommand and sent through the
 * DInput data manager. Start and ReStart reset the static IsNotifyModUDPOK flag, and the first
 * packet handled after device info exists sets it; each of these steps reports the flag through
 * GameModService.NofityUDP. Closing a mod or the PS5 mode sends the triggers saved in the
 * temporary config through AutoModeRecovery.
 */
using BELTAZO;
using GameController.ServiceHandler;
using GameController.ServiceHandler.Service.Protocol;
using LibCommon.Command;
using LibCommon.Utils;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using DataManager = GameController.ServiceHandler.DataManager;

namespace GameControllerService.Service
{
    /// <summary>
    /// DualSenseUdp calls onTriggerValue on the instance passed to EnableDualSense, so this class
    /// must be handed over as the listener before any trigger data arrives.
    /// </summary>
    public class GameTriggerModService : DualSenseUdp.TriggerValueListener
    {
        /// <summary>
        /// Static, so it is shared by every instance. Start and ReStart set it to false, and
        /// onTriggerValue sets it to true on the first packet it handles while device info is
        /// present.
        /// </summary>
        public static bool IsNotifyModUDPOK;

        /// <summary>
        /// Set by OnGameModStart and sent as GameMod in every NotifyUDPStatus report; it is null in
        /// reports sent before any mod has started.
        /// </summary>
        public LibCommon.Model.GameListTriggerModel CurrentModInfo;

        /// <summary>
        /// Set to true by OnGameModStart and to false by OnGameModClose; nothing in this class
        /// reads it.
        /// </summary>
        public static bool IsMonitorModData;

        /** 上一次左扳机配置数据 **/
        public string lastLeftModeData;
        /** 上一次右扳机配置数据 **/
        public string lastRightModeData;

        public GameTriggerModService()
        {

        }

        /// <summary>
        /// The false status report goes out before listening begins, so the receiver sees the
        /// not-ready state before any packet can flip it. Then kill is cleared and DualSenseUdp is
        /// enabled on port 7878 with this instance as listener.
        /// </summary>
        public void Start()
        {
            IsNotifyModUDPOK = false;
            NotifyUDPStatus();
            DualSenseUdp.kill = false;
            DualSenseUdp.EnableDualSense(7878, this);
        }

        /// <summary>
        /// Returns at once; the actual restart runs later on a continuation, so a caller cannot
        /// tell when listening resumes.
        /// </summary>
        public void ReStart()
        {

            IsNotifyModUDPOK = false;
            NotifyUDPStatus();
            DualSenseUdp.SetKill();
            GameUtils.d(" ReStart BELTAZO.DualSenseUdp.kill:" + DualSenseUdp.kill);
            // After the 5000 ms wait, UpdateGameModInfo runs before kill is cleared and
            // EnableDualSense is called, so the reloaded game data is in place by the time
            // listening resumes on the same port as Start.
            Task.Delay(5000).ContinueWith(t =>
            {
                UpdateGameModInfo();
                DualSenseUdp.kill = false;
                DualSenseUdp.EnableDualSense(7878, this);
            });
        }

        /// <summary>
        /// Static so it can be called without an instance; it only forwards to
        /// DualSenseUdp.InitGameData.
        /// </summary>
        public static void UpdateGameModInfo()
        {
            DualSenseUdp.InitGameData();
        }

        /// <summary>
        /// IsDataSuccess and IsModSuccess both end up equal to IsNotifyModUDPOK, so the report
        /// never has one true and the other false.
        /// </summary>
        public void NotifyUDPStatus()
        {
            var report = new LibCommon.Model.ProtocolModel.GameModTriggerReport();
            //说明启动UDP成功
            report.IsDataSuccess = IsNotifyModUDPOK;
            if (IsNotifyModUDPOK)
            {
                report.IsModSuccess = true;
            }
            else
            {
                report.IsModSuccess = false;
            }
            report.GameMod = CurrentModInfo;
            //发送消息
            GameModService.NofityUDP(report);
        }

        public void onTriggerValue(LibCommon.Resources.Packet packet)
        {
            // Without device info the packet is dropped after asking the XInput manager to fetch
            // it. Packets that arrive before a device is known are lost, not queued.
            if (DataManager.UsbDataManager.FDGDeviceInfo == null)
            {
                DataManager.XInputDataManager.GetCurrentInstance().GetCurrentDeviceInfo();
                return;
            }
            // Only the first handled packet flips the flag and sends a status report; later
            // packets skip this.
            if (!IsNotifyModUDPOK)
            {
                IsNotifyModUDPOK = true;
                NotifyUDPStatus();
            }
            // Declared once per packet, not per instruction. It is updated from parameters[8]
            // whenever an instruction has at least nine parameters.
            byte startPos = 0x00;
            foreach (var instruction in packet.instructions)
            {
                // parameters[1] picks the side (1 for left, 2 for right) and parameters[2] must
                // equal 19. Instructions of other types, or with other values, are ignored.
                if (instruction.type == LibCommon.Resources.InstructionType.Trigger && instruction.parameters.Length > 0)
                {
                    //左扳机
                    if (Convert.ToInt16(instruction.parameters[1]) == 1
                        && Convert.ToInt16(instruction.parameters[2]) == 19
                        && lastLeftModeData != JsonConvert.SerializeObject(instruction.parameters))
                    {
                        ////起始位置
                        if (instruction.parameters.Length >= 9)
                        {
                            startPos = Convert.ToByte(instruction.parameters[8]);
                        }
                        // The six bytes are parameters[3] through [7] followed by startPos. For
                        // example, parameters {x, 1, 19, 5, 10, 20, 30, 40, 3} give {5, 10, 20,
                        // 30, 40, 3} for the left trigger.
                        var modParams = new byte[] { Convert.ToByte(instruction.parameters[3]), Convert.ToByte(instruction.parameters[4]), Convert.ToByte(instruction.parameters[5]), Convert.ToByte(instruction.parameters[6]), Convert.ToByte(instruction.parameters[7]), startPos };

                        // As in AutoModeRecovery, non-XInput devices get the dongle command
                        // through the DInput manager.
                        if (DataManager.UsbDataManager.FDGDeviceInfo.ConnectMode == "XInput")
                        {
                            // The first argument is 0x01 on the left branch and 0x02 on the right
                            // branch, matching the side value checked in parameters[1].
                            var leftCmdData = XinputCommand.GetK1TempAutoTrigger(0x01, modParams);
                            FLog.d("Auto trigger apply leftCmdData:" + CommonUtils.byteToHexString(leftCmdData));
                            DataManager.XInputDataManager.GetCurrentInstance().SendByteArray(leftCmdData);
                        }
                        else
                        {
                            var leftCmdData = DongleCommand.GetK1TempAutoTrigger(0x01, modParams);
                            FLog.d("Auto trigger apply leftCmdData:" + CommonUtils.byteToHexString(leftCmdData));
                            DataManager.DInputDataManager.GetCurrentInstance().SendByteArray(leftCmdData);
                        }
                        // The JSON of the whole parameter array is cached after the send, so an
                        // identical instruction is skipped.
                        lastLeftModeData = JsonConvert.SerializeObject(instruction.parameters);
                    }
                    //右扳机
                    if (Convert.ToInt16(instruction.parameters[1]) == 0x02
                        && Convert.ToInt16(instruction.parameters[2]) == 19
                        && lastRightModeData != JsonConvert.SerializeObject(instruction.parameters))
                    {
                        ////起始位置
                        if (instruction.parameters.Length >= 9)
                        {
                            startPos = Convert.ToByte(instruction.parameters[8]);
                        }
                        // Same six-byte layout as the left side: parameters[3] through [7], then
                        // startPos.
                        var modParams = new byte[] { Convert.ToByte(instruction.parameters[3]), Convert.ToByte(instruction.parameters[4]), Convert.ToByte(instruction.parameters[5]), Convert.ToByte(instruction.parameters[6]), Convert.ToByte(instruction.parameters[7]), startPos };
                        if (DataManager.UsbDataManager.FDGDeviceInfo.ConnectMode == "XInput")
                        {
                            var rightCmdData = XinputCommand.GetK1TempAutoTrigger(0x02, modParams);
                            FLog.d("Auto trigger apply rightCmdData:" + CommonUtils.byteToHexString(rightCmdData));
                            DataManager.XInputDataManager.GetCurrentInstance().SendByteArray(rightCmdData);
                        }
                        else
                        {
                            var rightCmdData = DongleCommand.GetK1TempAutoTrigger(0x02, modParams);
                            FLog.d("Auto trigger apply rightCmdData:" + CommonUtils.byteToHexString(rightCmdData));
                            DataManager.DInputDataManager.GetCurrentInstance().SendByteArray(rightCmdData);
                        }
                        // Cached separately from the left value, so each trigger is compared only
                        // with its own last sent instruction.
                        lastRightModeData = JsonConvert.SerializeObject(instruction.parameters);
                    }
                }
            }

        }

        /** 恢复手柄的扳机默认数据 **/
        public void AutoModeRecovery(LibCommon.Model.GameListTriggerModel modInfo)
        {
            //发送之前的所有数据
            if (modInfo != null)
            {
                // modInfo only gates this method; its contents are not used. Trigger values come
                // from the temporary config, and an empty string or a config that deserializes to
                // null sends nothing.
                var cfgStr = ServiceConfigManager.ReadTmpConfig();
                LibCommon.Model.GamepadConfigBean.AllConfigBean allConfigBean = null;
                if (!string.IsNullOrEmpty(cfgStr))
                {
                    FLog.d("Keyboard Mouse Update");
                    allConfigBean = JsonConvert.DeserializeObject<LibCommon.Model.GamepadConfigBean.AllConfigBean>(cfgStr);
                }
                if (allConfigBean == null)
                {
                    return;
                }
                //左扳机
                if (allConfigBean.TriggerMapping.LeftTrigger != null)
                {
                    // Mode comes first, followed by MixedParams[0] through [4], the same six-byte
                    // shape as the live path. For example, Mode 2 with MixedParams {1, 2, 3, 4, 5}
                    // sends {2, 1, 2, 3, 4, 5}.
                    var modParams = new byte[] { Convert.ToByte(allConfigBean.TriggerMapping.LeftTrigger.AutoTrigger.Mode), Convert.ToByte(allConfigBean.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams[0]), Convert.ToByte(allConfigBean.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams[1]),
                        Convert.ToByte(allConfigBean.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams[2]), Convert.ToByte(allConfigBean.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams[3]), Convert.ToByte(allConfigBean.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams[4])};
                    // As on the live path, non-XInput devices are restored through the dongle
                    // command and DInput manager.
                    if (DataManager.UsbDataManager.FDGDeviceInfo.ConnectMode == "XInput")
                    {
                        var leftCmdData = XinputCommand.GetK1TempAutoTrigger(0x01, modParams);
                        FLog.d("Apply Default Trigger rightCmdData:" + CommonUtils.byteToHexString(leftCmdData));
                        DataManager.XInputDataManager.GetCurrentInstance().SendByteArray(leftCmdData);
                    }
                    else
                    {
                        var leftCmdData = DongleCommand.GetK1TempAutoTrigger(0x01, modParams);
                        FLog.d("Apply Default Trigger rightCmdData:" + CommonUtils.byteToHexString(leftCmdData));
                        DataManager.DInputDataManager.GetCurrentInstance().SendByteArray(leftCmdData);
                    }
                }
                //右扳机
                if (allConfigBean.TriggerMapping.RightTrigger != null)
                {
                    // Each side is restored only when its mapping is non-null, so a config with
                    // only a left trigger leaves the right trigger untouched.
                    var modParams = new byte[] { Convert.ToByte(allConfigBean.TriggerMapping.RightTrigger.AutoTrigger.Mode), Convert.ToByte(allConfigBean.TriggerMapping.RightTrigger.AutoTrigger.MixedParams[0]), Convert.ToByte(allConfigBean.TriggerMapping.RightTrigger.AutoTrigger.MixedParams[1]),
                        Convert.ToByte(allConfigBean.TriggerMapping.RightTrigger.AutoTrigger.MixedParams[2]), Convert.ToByte(allConfigBean.TriggerMapping.RightTrigger.AutoTrigger.MixedParams[3]), Convert.ToByte(allConfigBean.TriggerMapping.RightTrigger.AutoTrigger.MixedParams[4])};
                    if (DataManager.UsbDataManager.FDGDeviceInfo.ConnectMode == "XInput")
                    {
                        var rightCmdData = XinputCommand.GetK1TempAutoTrigger(0x02, modParams);
                        FLog.d("Apply Default Trigger rightCmdData:" + CommonUtils.byteToHexString(rightCmdData));
                        DataManager.XInputDataManager.GetCurrentInstance().SendByteArray(rightCmdData);
                    }
                    else
                    {
                        var rightCmdData = DongleCommand.GetK1TempAutoTrigger(0x02, modParams);
                        FLog.d("Apply Default Trigger rightCmdData:" + CommonUtils.byteToHexString(rightCmdData));
                        DataManager.DInputDataManager.GetCurrentInstance().SendByteArray(rightCmdData);
                    }
                }
            }
        }

        /// <summary>
        /// Records the mod for later status reports and starts DualSenseUdp listening on the same
        /// port used by Start and ReStart.
        /// </summary>
        public void OnGameModStart(LibCommon.Model.GameListTriggerModel modInfo)
        {
            IsMonitorModData = true;
            GameModService.Notify(modInfo, true);
            CurrentModInfo = modInfo;
            DualSenseUdp.StartListen(7878);
        }

        public void OnGameModClose(LibCommon.Model.GameListTriggerModel modInfo)
        {
            // CurrentModInfo is not cleared here. The last-sent caches are cleared, so a reopened
            // mod's parameters are sent again after the defaults are restored.
            IsMonitorModData = false;
            lastLeftModeData = null;
            lastRightModeData = null;
            var report = new LibCommon.Model.ProtocolModel.GameModTriggerReport();
            report.IsDataSuccess = false;
            report.IsModSuccess = false;
            report.GameMod = modInfo;
            // Listening is stopped before the false report is sent and before the saved triggers
            // are restored.
            DualSenseUdp.SetKill();
            //发送消息
            GameModService.NofityUDP(report);

            FLog.d("OnGameModClose modInfo:" + JsonConvert.SerializeObject(modInfo));

            AutoModeRecovery(modInfo);
        }

        /// <summary>
        /// Empty: closing by process name has no effect in this class.
        /// </summary>
        public void OnGameModProcessNameClose(string processName)
        {

        }

        /// <summary>
        /// Empty: closing by game id has no effect in this class.
        /// </summary>
        public void OnGameModGameIdClose(string processName)
        {

        }

        /// <summary>
        /// /PS5模拟版
        /// </summary>
        /// <param name="modInfo"></param>
        public void OnStartPS5Mode(LibCommon.Model.GameListTriggerModel modInfo)
        {
            // Acts only when GamePadVersionUtils reports auto-trigger support for the current
            // device id; otherwise nothing is notified or created.
            if (GamePadVersionUtils.IsSupportAutoTrigger(DataManager.UsbDataManager.FDGDeviceInfo.DeviceId))
            {
                FLog.d("开启PS5");
                GameModService.Notify(modInfo, true);

                GameController.ServiceHandler.Drivers.PS5Driver.GeneratePS5Device();

            }
        }
        /// <summary>
        /// /PS5模拟版
        /// </summary>
        /// <param name="modInfo"></param>
        public void OnClosePS5Mode(LibCommon.Model.GameListTriggerModel modInfo)
        {
            // Mirrors OnStartPS5Mode with the same support check: it reports false, removes the
            // device through PS5Driver, and then restores the triggers from the saved config.
            if (GamePadVersionUtils.IsSupportAutoTrigger(DataManager.UsbDataManager.FDGDeviceInfo.DeviceId))
            {
                FLog.d("关闭PS5");
                GameModService.Notify(modInfo, false);

                GameController.ServiceHandler.Drivers.PS5Driver.RemoveDevice();

                AutoModeRecovery(modInfo);
            }
        }
    }
}
