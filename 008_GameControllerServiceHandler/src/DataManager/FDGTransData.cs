/*
 * Takes JSON requests from the client, reads the action code from each one and runs the matching
 * handler. Most handlers parse ActionData into their own report model and look up its ReportId in
 * UsbDataManager.gFdgDeviceDic. They return quietly when the pad is not in the dictionary.
 * Otherwise they use the device's ConnectMode to choose between the XInputDataManager and
 * DInputDataManager singletons, then send a command frame or call a manager method. State shared
 * with the rest of the service lives in static flags: IsListenOperationData, IsListenMappingData,
 * IsFMUpgrade and IsOpenKeyMouFunc on UsbDataManager, and IsAllowCheck here. Every dispatch path
 * is static, so callers need no instance of this class.
 */
using BELTAZO;
using GameController.ServiceHandler.ServiceHandler;
using LibCommon;
using LibCommon.Command;
using LibCommon.Model;
using LibCommon.Model.ProtocolModel;
using LibCommon.Services.Driver;
using LibCommon.Services.UsbHook;
using LibCommon.Utils;
using Newtonsoft.Json;
using System;

namespace GameController.ServiceHandler.DataManager
{
    /// <summary>
    /// Implements IUsbOperatDataEvent, but the request path runs through the static
    /// ProcessReceiveData and the static handlers it calls, so none of them needs an instance.
    /// </summary>
    public class FDGTransData : IUsbOperatDataEvent
    {
        /// <summary>
        /// Starts true and changes only through SetCheckStatus, which copies the client's isOpen
        /// flag into it. It is shared across the process because it is static.
        /// </summary>
        public static bool IsAllowCheck = true;

        public void OnReceiveData(byte[] data)
        {
        }

        /// <summary>
        /// Single entry point for one client message. It handles exactly one action per call,
        /// synchronously on the caller's thread. Only the outer JSON parse is guarded here. A
        /// handler that throws while parsing its own ActionData, such as GetGamepadConfigInfo or
        /// SendTmpTriggerCmd, passes the exception back to whoever called this method.
        /// </summary>
        public static void ProcessReceiveData(string receiveData)
        {
            FDGComProtocolData protocolModel;

            try
            {
                // The payload is one JSON object whose ActionNew selects the handler. ActionData
                // is a string, usually more JSON, that each handler parses into its own model.
                protocolModel = JsonConvert.DeserializeObject<FDGComProtocolData>(receiveData);
            }
            catch (Exception e)
            {
                // Text that is not valid JSON is dropped here with no log and no reply, so the
                // client gets no sign that the message was rejected.
                return;
            }

            // Passed to ReadGamePadConfig so one reader serves two actions: the full config
            // request (false) and the config-id-only request (true). It is declared outside the
            // switch so both case blocks can use it.
            bool IsOnlyReadCFGID = false;
            // Any action not listed falls through to default and is ignored. Several actions share
            // a handler, and for those the payload, not the action code, decides what happens:
            // both key-switch actions go to SetDataListening, and all three mode actions go to
            // ApplySwitchMode.
            switch (protocolModel.ActionNew)
            {
                case FDGComPtoAction.ACTION_RECEIVE_UDP_FROM_CLIENT_FIND:
                    {
                        FLog.d("客户端主动获取手柄信息:" + protocolModel.ActionData);
                        // A discovery request starts two things: a fresh gamepad info notice, and
                        // a Bluetooth LE scan so wireless pads are found too.
                        GameController.ServiceHandler.Service.Protocol.GamepadInfoNotice.ReadGamepadInfoNew();

                        //广播查询 添加蓝牙获取
                        GameController.ServiceHandler.ServiceHandler.DeviceService.FoundBLEDevices();
                        break;
                    }
                case FDGComPtoAction.ACTION_RECEIVE_FOR_GAMEPAD_CONFIG_REQUEST:
                    {
                        FLog.d("读取手柄配置:" + protocolModel.ActionData);
                        // IsOnlyReadCFGID is still false here, so the full configuration is
                        // requested.
                        GetGamepadConfigInfo(protocolModel.ActionData, IsOnlyReadCFGID);
                        break;
                    }
                case FDGComPtoAction.ACTION_RECEIVE_GET_CONFIG_ID:
                    {
                        // The flag is set only in this case and then passed on, so the same read
                        // path returns just the config id.
                        IsOnlyReadCFGID = true;
                        GetGamepadConfigInfo(protocolModel.ActionData, IsOnlyReadCFGID);
                        break;
                    }
                case FDGComPtoAction.ACTION_RECEIVE_FOR_GAMEPAD_CONFIG_APPLY:
                    {
                        // Writes a full pad configuration. See ApplyGamepadConfigInfo for its
                        // order of steps and for the ids that skip the temporary config file.
                        ApplyGamepadConfigInfo(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_RECEIVE_FOR_KM_CONFIG_APPLY:
                    {
                        // Updates only the temporary keyboard/mouse config. It does not look up a
                        // device, so it works when no pad is connected.
                        ApplyKbMoConfig(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_RECEIVE_FOR_SCREEN_PIC:
                    {
                        ApplyScreenPic(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_RECEIVE_FOR_SCREEN_INFO:
                    {
                        GetScreenInfo(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_RECEIVE_FOR_SCREEN_APPLY:
                    {
                        ApplyScreenInfo(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_RECEIVE_START_IMPORT_SCAN_CODE:
                    {
                        // Import start and stop only flip the global UsbDataManager flag.
                        // ActionData is not read and no pad is looked up.
                        UsbDataManager.IsListenOperationData = true;
                        break;
                    }
                case FDGComPtoAction.ACTION_RECEIVE_STOP_IMPORT_SCAN_CODE:
                    {
                        UsbDataManager.IsListenOperationData = false;
                        break;
                    }
                case FDGComPtoAction.ACTION_RECEIVE_START_KEY_SWITCH:
                    {
                        // Start and stop share one handler. The isListen field inside ActionData,
                        // not the action code, picks the direction.
                        SetDataListening(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_RECEIVE_STOP_KEY_SWITCH:
                    {
                        SetDataListening(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_SWITCH_TRIGGER_MODE:
                    {
                        // Sends the trigger frame straight to the XInput manager, without a
                        // ReportId lookup or a check of the device's mode.
                        ApplyTriggerInfo(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_SWITCH_TO_ANDROID_MODE:
                    {
                        // All three mode-switch actions go to the same method. Only the mode
                        // string inside ActionData picks the transition.
                        ApplySwitchMode(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_SWITCH_TO_XINPUT_MODE:
                    {
                        ApplySwitchMode(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_SWITCH_TO_IDLE:
                    {
                        ApplySwitchMode(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_UPGRADE_PROCESS_CHANGE:
                    {
                        // ActionData here is a bare boolean string such as "true", not JSON.
                        ChangGamePadStatus(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_SET_AUTO_SLEEP_TIME:
                    {
                        // From here down, the function-setting actions pass the raw ActionData
                        // string to GamepadFuncConfigService, which parses and applies it itself.
                        GameController.ServiceHandler.Service.GamepadFuncConfigService.SetSleepTime(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_GET_AUTO_SLEEP_TIME:
                    {
                        GameController.ServiceHandler.Service.GamepadFuncConfigService.GetSleepTime(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_GET_CFG_FUC_SET:
                    {
                        GameController.ServiceHandler.Service.GamepadFuncConfigService.GetAllFuncSetConfig(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_SWITCH_XINPUT_MAP:
                    {
                        GameController.ServiceHandler.Service.GamepadFuncConfigService.SwitchMapConfig(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_SET_CFG_FUC_SET_SWITCH:
                    {
                        GameController.ServiceHandler.Service.GamepadFuncConfigService.SetSwitchConfig(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_SET_FUC_SET_TRIGGER_ELIMINATE_JITTER:
                    {
                        GameController.ServiceHandler.Service.GamepadFuncConfigService.SetFuncConfigTriggerEliminateJitter(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_SET_FUC_SET_JSHEIGHTFILTER_REBPUNCE_ALGORITHM:
                    {
                        GameController.ServiceHandler.Service.GamepadFuncConfigService.SetJSRebounceAlgorithm(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_SET_FUC_SET_JS_SCREEN_CENTER:
                    {
                        GameController.ServiceHandler.Service.GamepadFuncConfigService.SetFuncConfigJoyAutoCorrect(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_SET_FUC_SET_JS_RESOLUTION:
                    {
                        GameController.ServiceHandler.Service.GamepadFuncConfigService.SetJsResolution(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_SET_FUC_SET_JS_INTERVAL:
                    {
                        GameController.ServiceHandler.Service.GamepadFuncConfigService.SetJsLineCenterSens(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_SET_FUC_SET_JS_RETURN_RATE:
                    {
                        GameController.ServiceHandler.Service.GamepadFuncConfigService.SetReturnRate(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_SET_FUC_SET_JS_ROUND:
                    {
                        GameController.ServiceHandler.Service.GamepadFuncConfigService.SetJSRoundType(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_RECEIVE_FOR_4K_OPERATE_CHECK_GAMEPAD_UUID:
                    {

                        // The UUID request goes to either manager, chosen by the pad's
                        // ConnectMode.
                        GetUUID(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_RECEIVE_FOR_SEND_NRF_LOSS_PACKAGE_CMD:
                    {
                        SendNRFLossCount(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_RECEIVE_FOR_SERVICE_LOG_CMD:
                    {
                        ServiceLog(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_SEND_CHECK_STATUS_CMD:
                    {
                        SetCheckStatus(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_SEND_DRIVER_INFO_CMD:
                    {
                        // The driver-info and uninstall actions ignore ActionData entirely.
                        NotifyDriverInfo();
                        break;
                    }
                case FDGComPtoAction.ACTION_RECEIVE_FOR_DRIVER_UNINSTALL_CMD:
                    {
                        UnInstallDriver();
                        break;
                    }
                case FDGComPtoAction.ACTION_SWITCH_KEY_MOU_SERVICE_MODE:
                    {
                        // Only stores the client's isOpen flag in UsbDataManager.IsOpenKeyMouFunc.
                        // Nothing is sent to a pad.
                        SwitchKeyMouService(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_SEND_UPGRADE_CMD:
                    {
                        SendUpgradeCmd(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_SEND_TMP_TRIGGER_CMD:
                    {
                        SendTmpTriggerCmd(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_RECEIVE_FOR_MOD_APPLY:
                    {
                        ApplyModInfo(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_GET_KEY_BURST:
                    {
                        // The burst get and set actions pass the raw string to KeyBrustService.
                        GameController.ServiceHandler.Service.Module.KeyBrustService.GetBrust(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_SET_KEY_BURST:
                    {
                        GameController.ServiceHandler.Service.Module.KeyBrustService.SetBurst(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_BUILD_FLASH_FMT:
                    {
                        // The three flash-building actions and the flash save action all pass the
                        // raw string to FlashGamepadConfigService.
                        GameController.ServiceHandler.Service.FlashGamepadConfigService.ApplyFlashConfigInfo(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_BUILD_FLASH_LED_FMT:
                    {
                        GameController.ServiceHandler.Service.FlashGamepadConfigService.ApplyFlashLEDConfigInfo(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_BUILD_FLASH_KEY_FMT:
                    {
                        GameController.ServiceHandler.Service.FlashGamepadConfigService.ApplyKeyboardMouse(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_TEST_MOTOR:
                    {
                        TestMotor(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_SAVE_DATA_FLASH_CFG:
                    {
                        GameController.ServiceHandler.Service.FlashGamepadConfigService.SendSaveFlashConfigCmd(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_GET_RANDOM:
                    {
                        FLog.d("开始读取随机数：" + protocolModel.ActionData);
                        // ActionData is logged before the random-number read is started.
                        GameController.ServiceHandler.Service.FlashGamepadConfigService.ReadRandomInfo(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_SWITCH_CONFIG:
                    {
                        SwitchConfig(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_READ_ALL_CONFIG_RANDOM_ID:
                    {
                        ReadAllConfigRandomID(protocolModel.ActionData);
                        break;
                    }

                case FDGComPtoAction.ACTION_DEBUG_USER_IP:
                    {
                        // ChangeDeviceIP reads ActionData as a plain word, not JSON. Only the
                        // exact value "xinput" selects the XInput path.
                        ChangeDeviceIP(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_DEFAULT_NO_CONFIG_TYPE:
                    {
                        // ApplyDefault does not read the payload. It always sends its fixed 32
                        // burst-reset commands over XInput.
                        ApplyDefault(protocolModel.ActionData);
                        break;
                    }
                case FDGComPtoAction.ACTION_CALIBRATION:
                    {
                        GameController.ServiceHandler.Service.GamepadFuncConfigService.Calibration(protocolModel.ActionData);
                        break;
                    }
                default:
                    {
                        // Unknown or newer action codes are ignored without logging.
                        break;
                    }
            }
        }

        public static void ChangGamePadStatus(string param)
        {
            // bool.Parse accepts "true" or "false" in any letter case, with surrounding whitespace
            // allowed. Any other text throws a FormatException, and nothing here catches it. The
            // flag is stored before the check below, so other code reading IsFMUpgrade sees the
            // new value at once.
            UsbDataManager.IsFMUpgrade = bool.Parse(param);
            if (UsbDataManager.IsFMUpgrade)
            {
                // Starting an upgrade clears the device dictionary. After that, every handler that
                // looks up a ReportId returns early until the dictionary is filled again, so no
                // config traffic reaches a pad during the upgrade. When param is false, only the
                // flag is cleared here.
                UsbDataManager.gFdgDeviceDic.Clear();
                GameController.ServiceHandler.Service.DriveDetector.OpenDevice(false);
            }
        }

        /// <summary>
        /// Asks the matching manager to read a pad's configuration. When IsOnlyReadCFGID is true,
        /// only the config id is requested.
        /// </summary>
        public static void GetGamepadConfigInfo(string actionData, bool IsOnlyReadCFGID = false)
        {
            // This parse sits outside the try block, so a malformed payload throws to the caller
            // of ProcessReceiveData instead of being logged here.
            GamepadConfigReport gamepadConfigReport = JsonConvert.DeserializeObject<GamepadConfigReport>(actionData);
            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(gamepadConfigReport.ReportId))
            {
                return;
            }
            // The comparison is exact and case-sensitive, so only "XInput" takes this branch.
            // Every other value, including "xinput", goes to the DInput manager.
            if (UsbDataManager.gFdgDeviceDic[gamepadConfigReport.ReportId].ConnectMode == "XInput")
            {
                try
                {
                    XInputDataManager.GetCurrentInstance().ReadGamePadConfig(gamepadConfigReport, IsOnlyReadCFGID);
                }
                catch (Exception e)
                {
                    FLog.d("GetGamepadConfigInfo Exception:" + e.Message);
                }
            }
            else
            {
                try
                {
                    DInputDataManager.GetCurrentInstance().ReadGamePadConfig(gamepadConfigReport, IsOnlyReadCFGID);
                }
                catch (Exception e)
                {
                    FLog.d("GetGamepadConfigInfo Exception:" + e.Message);
                }
            }
        }

        public static void GetScreenInfo(string actionData)
        {
            // Only ReportId matters here. It decides whether a request is sent at all and which
            // manager gets it, because the managers' GetScreenInfo takes no device argument.
            ScreenInfoReport screenInfoReport = JsonConvert.DeserializeObject<ScreenInfoReport>(actionData);
            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(screenInfoReport.ReportId))
            {
                return;
            }
            FDGDeviceInfo fdgDeviceInfo = UsbDataManager.gFdgDeviceDic[screenInfoReport.ReportId];
            try
            {
                // This branch is the inverse of the one in GetGamepadConfigInfo, but it routes the
                // same way: only an exact "XInput" goes to the XInput manager.
                if (fdgDeviceInfo.ConnectMode != "XInput")
                {
                    DInputDataManager.GetCurrentInstance().GetScreenInfo();
                }
                else
                {
                    XInputDataManager.GetCurrentInstance().GetScreenInfo();
                }

            }
            catch (Exception e)
            {
                FLog.d("GetGamepadConfigInfo Exception:" + e.Message);
            }
        }

        /// <summary>
        /// Pushes a screen layout to the pad. It does nothing when the pad is unknown or the report
        /// carries no ScreenInfo.
        /// </summary>
        public static void ApplyScreenInfo(string actionData)
        {
            ScreenInfoReport screenInfoReport = JsonConvert.DeserializeObject<ScreenInfoReport>(actionData);
            int reportId = screenInfoReport.ReportId;
            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(reportId))
            {
                return;
            }
            FDGDeviceScreenInfo screenInfoByte = screenInfoReport.ScreenInfo;
            // A report that names a connected pad but has no ScreenInfo ends here, and no empty
            // frame is sent.
            if (null == screenInfoByte)
            {
                return;
            }
            FDGDeviceInfo fdgDeviceInfo = UsbDataManager.gFdgDeviceDic[reportId];
            try
            {
                if (fdgDeviceInfo.ConnectMode != "XInput")
                {
                    DInputDataManager.GetCurrentInstance().ApplyScreenInfo(screenInfoByte);
                }
                else
                {
                    XInputDataManager.GetCurrentInstance().ApplyScreenInfo(screenInfoByte);
                }
            }
            catch (Exception e)
            {
                FLog.d("GetGamepadConfigInfo Exception:" + e.Message);
            }
        }

        /// <summary>
        /// Builds a fixed 20-byte trigger frame and sends it without a ReportId lookup or a try
        /// block, so parse or send errors reach the caller.
        /// </summary>
        public static void ApplyTriggerInfo(string objStr)
        {
            TriggerF3Model triggerF3 = JsonConvert.DeserializeObject<TriggerF3Model>(objStr);
            FLog.d("ApplyTriggerInfo:" + objStr);
            // The first three bytes are fixed header constants. Bytes 3 to 11 hold the model
            // fields in the order below, and bytes 12 to 19 stay zero.
            byte[] buffer = new byte[20];
            buffer[0] = 0xA5;
            buffer[1] = 81;
            buffer[2] = 1;
            // Each cast to byte keeps only the low eight bits, so a field value of 300 would go
            // out as 44. Values from 0 to 255 pass through unchanged.
            buffer[3] = (byte)triggerF3.TriggerMode;
            buffer[4] = (byte)triggerF3.TriggerType;
            buffer[5] = (byte)triggerF3.IsBind;
            buffer[6] = (byte)triggerF3.MinValue;
            buffer[7] = (byte)triggerF3.MaxValue;
            buffer[8] = (byte)triggerF3.VibFilter;
            buffer[9] = (byte)triggerF3.VibMinTime;
            buffer[10] = (byte)triggerF3.StartPos;
            buffer[11] = (byte)triggerF3.VibStrength;
            XInputDataManager.GetCurrentInstance().SendByteArray(buffer);
        }

        /// <summary>
        /// Chooses a mode transition from the payload's mode string alone. The device's ConnectMode
        /// is not consulted when picking the branch, so the client must name the right source mode.
        /// </summary>
        public static void ApplySwitchMode(string actionData)
        {
            GamepadModeReport gamepadModeReport = JsonConvert.DeserializeObject<GamepadModeReport>(actionData);
            int reportId = gamepadModeReport.ReportId;
            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(reportId))
            {
                return;
            }
            FDGDeviceInfo fdgDeviceInfo = UsbDataManager.gFdgDeviceDic[reportId];
            try
            {
                // Matching ignores case. "dinput" switches XInput to Android, "xinput_ota"
                // switches XInput to OTA, and "dinput_ota" switches Android to OTA. Any other
                // value, including the payload sent with the idle action, takes the final branch
                // and switches Android to XInput.
                if (gamepadModeReport.mode.ToLower() == "dinput")
                {
                    FLog.d("【Switch Mode】XInput=>DInput");
                    XInputDataManager.GetCurrentInstance().SwitchXInput2Android();
                }
                else if (gamepadModeReport.mode.ToLower() == "xinput_ota")
                {
                    FLog.d("【Switch Mode】XInput=>OTA");
                    XInputDataManager.GetCurrentInstance().SwitchXInput2OTA();
                }
                else if (gamepadModeReport.mode.ToLower() == "dinput_ota")
                {
                    FLog.d("【Switch Mode】XInput=>OTA");
                    DInputDataManager.GetCurrentInstance().SwitchAndroid2OTA();
                }
                else
                {
                    // This is the fallback branch. A null mode string instead throws inside the
                    // try on ToLower and is only logged.
                    FLog.d("【Switch Mode】DInput=>XInput");
                    DInputDataManager.GetCurrentInstance().SwitchAndroid2XInput();
                }
            }
            catch (Exception e)
            {
                FLog.d("GetGamepadConfigInfo Exception:" + e.Message + "stack trance:" + e.StackTrace);
            }

        }

        /// <summary>
        /// msg is optional. With no argument, or an empty one, the method only restarts the mod
        /// service.
        /// </summary>
        public static void ApplyModInfo(string msg = "")
        {
            if (!string.IsNullOrEmpty(msg))
            {
                GameListTriggerModel gameListTriggerModel = JsonConvert.DeserializeObject<GameListTriggerModel>(msg);
                // The PS5 device is removed only when the request both selects the PS5 map mode
                // and turns it off. Any other combination keeps it before the restart.
                if (gameListTriggerModel.MapMode == AutoTriggerMapMode.PS5
                    && gameListTriggerModel.IsOpen == false)
                {
                    Drivers.PS5Driver.RemoveDevice();
                }
            }
            // The restart runs on every call, whether or not msg was given.
            GamepadMonitorCenter.ReStartModService();
        }

        /// <summary>
        /// Applies a full pad configuration in a fixed order. First it restarts the mod service,
        /// then it updates the temporary config for eligible ids, then it writes to the pad if the
        /// pad is connected. The first two steps run even when the ReportId is unknown.
        /// </summary>
        public static void ApplyGamepadConfigInfo(string gamepadConfigStr)
        {
            FLog.d("ApplyGamepadConfigInfo");
            // Called with no argument, so it only restarts the mod service and never removes the
            // PS5 device.
            ApplyModInfo();
            GamepadConfigReport gamepadConfigModel = JsonConvert.DeserializeObject<GamepadConfigReport>(gamepadConfigStr);
            FLog.d("gamepadConfigModel REPORT ID:" + gamepadConfigModel.ReportId.ToString());
            FLog.d("gamepadConfigModel:" + JsonConvert.SerializeObject(gamepadConfigModel));
            // Only ids 4 to 7 inclusive skip the temporary config step. For example, id 2 or id 8
            // rewrites the temp config and reinitialises key/mouse defaults, while id 5 leaves
            // both alone.
            if (gamepadConfigModel.GamepadConfigId < 4 || gamepadConfigModel.GamepadConfigId > 7)
            {
                ServiceConfigManager.WriteTmpConfig(JsonConvert.SerializeObject(gamepadConfigModel.ConfigBean));
                // Runs only after the temporary config has been written, so the reset always
                // follows the new file content.
                GameController.ServiceHandler.Service.KeyMouDataParse.InitDefaultData();
            }
            // The whole device dictionary is serialized into the log on every apply.
            FLog.d("gFdgDeviceDic:" + JsonConvert.SerializeObject(UsbDataManager.gFdgDeviceDic));
            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(gamepadConfigModel.ReportId))
            {
                return;
            }
            FDGDeviceInfo fdgDeviceInfo = UsbDataManager.gFdgDeviceDic[gamepadConfigModel.ReportId];
            FLog.d("fdgDeviceInfo:" + JsonConvert.SerializeObject(fdgDeviceInfo));
            try
            {
                // An exact, case-sensitive "XInput" picks the XInput builder. These are static
                // BuildDataAndWrite methods that take the device info, not the singleton instance.
                if (fdgDeviceInfo.ConnectMode == "XInput")
                {
                    FLog.d("XInputBuildDataWrite");
                    XInputDataManager.BuildDataAndWrite(fdgDeviceInfo, gamepadConfigModel);
                }
                else
                {
                    FLog.d("DInputBuildDataWrite");
                    DInputDataManager.BuildDataAndWrite(fdgDeviceInfo, gamepadConfigModel);
                }

            }
            catch (Exception e)
            {
                FLog.d("ApplyGamepadConfigInfo Exception:" + e.Message + " stack trace:" + e.StackTrace);
            }
        }

        /// <summary>
        /// Handles the keyboard/mouse config action. It repeats the temporary-config step from
        /// ApplyGamepadConfigInfo with the same 4 to 7 exclusion, but does no mod restart, device
        /// lookup or write to the pad.
        /// </summary>
        public static void ApplyKbMoConfig(string gamepadConfigStr)
        {
            GamepadConfigReport gamepadConfigModel = JsonConvert.DeserializeObject<GamepadConfigReport>(gamepadConfigStr);
            if (gamepadConfigModel.GamepadConfigId < 4 || gamepadConfigModel.GamepadConfigId > 7)
            {
                ServiceConfigManager.WriteTmpConfig(JsonConvert.SerializeObject(gamepadConfigModel.ConfigBean));
                GameController.ServiceHandler.Service.KeyMouDataParse.InitDefaultData();
            }
        }

        /// <summary>
        /// No try block here, so exceptions from parsing or from ScreenDataTransService reach the
        /// caller.
        /// </summary>
        public static void ApplyScreenPic(string screenPicReportStr)
        {
            ScreenPicReport screenPicReportModel = JsonConvert.DeserializeObject<ScreenPicReport>(screenPicReportStr);
            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(screenPicReportModel.ReportId))
            {
                return;
            }
            FDGDeviceInfo fdgDeviceInfo = UsbDataManager.gFdgDeviceDic[screenPicReportModel.ReportId];
            // Passes the looked-up device info together with the picture payload, so the screen
            // service knows which pad to target.
            GameController.ServiceHandler.Service.ScreenDataTransService.ApplyScreenPic(fdgDeviceInfo, screenPicReportModel.ScreenPic);
        }


        public static void SetDataListening(string actionData)
        {
            // Handles both key-switch start and stop. isListen decides whether mapping data is
            // listened for.
            OperateDataStatusReport operateDataStatusReport = JsonConvert.DeserializeObject<OperateDataStatusReport>(actionData);
            int reportId = operateDataStatusReport.ReportId;
            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(reportId))
            {
                return;
            }
            // The global flag changes only after the pad is found, so a request for an unknown
            // ReportId leaves it untouched.
            UsbDataManager.IsListenMappingData = operateDataStatusReport.isListen;
            FDGDeviceInfo fdgDeviceInfo = UsbDataManager.gFdgDeviceDic[reportId];
            try
            {
                // Matching ignores case. Only DInput pads get the switch command, and other modes
                // receive just the flag change above.
                if (fdgDeviceInfo.ConnectMode.ToLower() == "dinput")
                {
                    byte[] sendData = DongleCommand.getSwitchOriginData(operateDataStatusReport.isListen);
                    DInputDataManager.GetCurrentInstance().SendByteArray(sendData);
                }


            }
            catch (Exception e)
            {
                FLog.d("SetDataListening Exception:" + e.Message + "stack trance:" + e.StackTrace);
            }
        }

        /// <summary>
        /// Sends the open or close command for the loss-package count. Only XInput pads receive a
        /// command; for other pads the method just logs.
        /// </summary>
        public static void SendNRFLossCount(string actionData)
        {
            FLog.d("SendNRFLossCount:0");
            GamePadCountReport gamepadCountReport = JsonConvert.DeserializeObject<GamePadCountReport>(actionData);
            int reportId = gamepadCountReport.ReportId;
            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(reportId))
            {
                return;
            }
            FLog.d("SendNRFLossCount:1");
            FDGDeviceInfo fdgDeviceInfo = UsbDataManager.gFdgDeviceDic[reportId];
            try
            {
                // Open is encoded as 0x01 and closed as 0x02, not 0x00, so false still sends a
                // non-zero byte.
                byte isOpen = gamepadCountReport.isOpen ? (byte)0x01 : (byte)0x02;
                if (fdgDeviceInfo.ConnectMode == "XInput")
                {
                    // The sub-command byte and the open/closed byte are wrapped by
                    // XinputCommand.getSendData into a complete frame.
                    byte[] sendData = LibCommon.Command.XinputCommand.getSendData((byte)0x41, isOpen);
                    XInputDataManager.GetCurrentInstance().SendByteArray(sendData);
                }

            }
            catch (Exception e)
            {
                FLog.d("ApplySleepTime Exception:" + e.Message + "stack trance:" + e.StackTrace);
            }
        }

        /// <summary>
        /// Turns service logging on or off for the whole process. No device lookup is involved.
        /// </summary>
        public static void ServiceLog(string actionData) {
            FLog.d("ServiceLog:0");
            ServiceLogReport serviceLogReport = JsonConvert.DeserializeObject<ServiceLogReport>(actionData);
            FLog.d("ServiceLog:" + serviceLogReport.isOpen.ToString());
            // Applies the client's isOpen flag to FLog.
            FLog.setLog(serviceLogReport.isOpen);
        }


        /// <summary>
        /// Stores the client's check permission in the static IsAllowCheck field described above.
        /// </summary>
        public static void SetCheckStatus(string actionData) {
            ServiceCheckReport iSAllowCheckReportModel = JsonConvert.DeserializeObject<ServiceCheckReport>(actionData);
            FLog.d("SetCheckStatus:"+ iSAllowCheckReportModel.isOpen.ToString());
            IsAllowCheck = iSAllowCheckReportModel.isOpen;
        }

        /// <summary>
        /// Sends a UUID request in the format of the connected pad's mode.
        /// </summary>
        public static void GetUUID(string actionData)
        {
            GamepadUUIDReport gamepadUUIDReport = JsonConvert.DeserializeObject<GamepadUUIDReport>(actionData);
            int reportId = gamepadUUIDReport.ReportId;
            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(reportId))
            {
                return;
            }
            FDGDeviceInfo fdgDeviceInfo = UsbDataManager.gFdgDeviceDic[reportId];
            try
            {
                if (fdgDeviceInfo.ConnectMode == "XInput")
                {
                    // XInput pads use the generic frame builder with a single sub-command byte.
                    // Other pads use a dedicated dongle command.
                    byte[] sendData = XinputCommand.getSendData((byte)0xA0);
                    XInputDataManager.GetCurrentInstance().SendByteArray(sendData);
                }
                else
                {
                    byte[] sendData = DongleCommand.getUUIDCommand();
                    DInputDataManager.GetCurrentInstance().SendByteArray(sendData);
                }

            }
            catch (Exception e)
            {
                FLog.d("GetUUID Exception:" + e.Message + "stack trance:" + e.StackTrace);
            }
        }

        /// <summary>
        /// 通知客户端驱动信息
        /// </summary>
        public static void NotifyDriverInfo()
        {
            // Passes the result of XBoxFilter.canWrite() to DriverInfoService.Notify, so the
            // client learns whether the filter driver can be written.
            GameController.ServiceHandler.Service.Protocol.DriverInfoService.Notify(XBoxFilter.canWrite());
        }


        /// <summary>
        /// 卸载驱动
        /// </summary>
        public static void UnInstallDriver()
        {
            // Asks the XBox filter singleton to remove its driver.
            XBoxFilter.GetInstance().RemoveDirver();
        }

        public static void SwitchKeyMouService(string actionData)
        {
            // Only stores the client's flag in UsbDataManager.IsOpenKeyMouFunc; nothing is sent to
            // a pad. A payload that deserializes to null throws here.
            UsbDataManager.IsOpenKeyMouFunc = JsonConvert.DeserializeObject<KeyMouServiceReport>(actionData).isOpen;
        }

        /// <summary>
        /// Sends the upgrade command for the chosen MCU type to whichever manager matches the pad's
        /// mode.
        /// </summary>
        public static void SendUpgradeCmd(string actionData) {
            GamepadUpgradeReport gamepadUpgradeReport = JsonConvert.DeserializeObject<GamepadUpgradeReport>(actionData);
            int reportId = gamepadUpgradeReport.ReportId;

            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(reportId))
            {
                return;
            }
            FDGDeviceInfo fdgDeviceInfo = UsbDataManager.gFdgDeviceDic[reportId];
            try {
                if (fdgDeviceInfo.ConnectMode == "XInput") {
                    // mcuType is passed straight to the mode-specific builder. The XInput and
                    // dongle frames are built by different classes.
                    byte[] sendData=LibCommon.Command.XinputCommand.GetSoftUpgradeCmd(gamepadUpgradeReport.mcuType);
                    XInputDataManager.GetCurrentInstance().SendByteArray(sendData);
                } else {
                    byte[] sendData= LibCommon.Command.DongleCommand.GetSoftUpgradeCmd(gamepadUpgradeReport.mcuType);
                    DInputDataManager.GetCurrentInstance().SendByteArray(sendData);
                }
            } catch (Exception e) {
                FLog.d("GetUUID Exception:" + e.Message + "stack trance:" + e.StackTrace);
            }
        }

        /// <summary>
        /// Applies the trigger vibration settings in two stages. When BindType is non-zero, it
        /// first sends temporary auto-trigger commands for ids 1 and 2 and parses the press values.
        /// Then, for XInput pads only, it sends the vibration set command for both triggers. DInput
        /// pads get only the first stage.
        /// </summary>
        public static void SendTmpTriggerCmd(string actionData) {
            TriggerVibReport gamepadTriggerReport = JsonConvert.DeserializeObject<TriggerVibReport>(actionData);
            int reportId = gamepadTriggerReport.ReportId;

            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(reportId))
            {
                return;
            }
            TriggerVibModel triggerVibModel = gamepadTriggerReport.triggerVibModel;
            FDGDeviceInfo fdgDeviceInfo = UsbDataManager.gFdgDeviceDic[reportId];
            // BindType is narrowed to a byte. Zero means no binding, which skips the auto-trigger
            // commands and leaves pressBuffers null.
            byte type = (byte)triggerVibModel.BindType;
            byte[] pressBuffers = null;
            if (type > 0)
            {
                // The same fixed six-byte key code goes with both ids.
                byte[] keyCodeData = { 1, 0, 1, 0, 0, 0 };
                if (fdgDeviceInfo.ConnectMode == "XInput")
                {
                    byte[] cmd = XinputCommand.GetK1TempAutoTrigger(1, keyCodeData);
                    byte[] cmd2 = XinputCommand.GetK1TempAutoTrigger(2, keyCodeData);
                    XInputDataManager.GetCurrentInstance().SendByteArray(cmd);
                    XInputDataManager.GetCurrentInstance().SendByteArray(cmd2);
                }
                else
                {
                    byte[] cmd = DongleCommand.GetK1TempAutoTrigger(1, keyCodeData);
                    byte[] cmd2 = DongleCommand.GetK1TempAutoTrigger(2, keyCodeData);
                    DInputDataManager.GetCurrentInstance().SendByteArray(cmd);
                    DInputDataManager.GetCurrentInstance().SendByteArray(cmd2);
                }
                if (!string.IsNullOrEmpty(triggerVibModel.BindParams))
                {
                    // BindParams is a comma-separated list of up to five decimal bytes. "10,20,30"
                    // gives {10,20,30,0,0}, and in "1,2,3,4,5,6" the sixth value is dropped by the
                    // break below.
                    string[] bindParams = triggerVibModel.BindParams.Split(',');
                    pressBuffers = new byte[5];
                    for (int i = 0; i < bindParams.Length; i++)
                    {
                        if (i >= pressBuffers.Length)
                        {
                            break;
                        }
                        // Convert.ToByte throws FormatException for non-numeric text and
                        // OverflowException for values above 255. With no try block here, the
                        // exception reaches the caller after the auto-trigger commands have
                        // already been sent.
                        pressBuffers[i] = Convert.ToByte(bindParams[i]);
                    }
                }
            }
            // The app's request names the pad, not a trigger: both triggers (1 L2, 2 R2) get the
            // settings.
            if (fdgDeviceInfo.ConnectMode == "XInput")
            {
                // pressBuffers is null unless BindType was non-zero and BindParams was non-empty,
                // so the builder must accept a null press array.
                byte[] cmd = XinputCommand.GetTriggerVibSetCmd(1, type, triggerVibModel.VibFilter, pressBuffers, triggerVibModel.PwmScal);
                // Blocks the calling thread for 50 ms on every XInput request. The pause comes
                // after the first command is built and before either command is sent.
                System.Threading.Thread.Sleep(50);
                byte[] cmd2 = XinputCommand.GetTriggerVibSetCmd((byte)2, type, triggerVibModel.VibFilter, pressBuffers, triggerVibModel.PwmScal);
                XInputDataManager.GetCurrentInstance().SendByteArray(cmd);
                XInputDataManager.GetCurrentInstance().SendByteArray(cmd2);
            }
        }


        /// <summary>
        /// Runs a motor test. XInput pads get the requested left and right levels, while other
        /// modes get one fixed strong test command and the levels are ignored.
        /// </summary>
        public static void TestMotor(string reportStr)
        {
            GamepadMotorReport gamepadMotorReport = JsonConvert.DeserializeObject<GamepadMotorReport>(reportStr);
            int reportId = gamepadMotorReport.ReportId;
            // LeftMotorLevel and RightMotorLevel are already bytes, so they are not cast or
            // clamped before being framed.
            byte largeMotor = gamepadMotorReport.LeftMotorLevel;
            byte smallMotor = gamepadMotorReport.RightMotorLevel;
            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(reportId))
            {
                return;
            }
            FDGDeviceInfo fdgDeviceInfo = UsbDataManager.gFdgDeviceDic[reportId];
            if (fdgDeviceInfo.ConnectMode == "XInput")
            {
                //设置电动机
                byte[] data = XinputCommand.getSendData(LibCommon.Command.CommandDic.SubCmdId["MotorShock"], largeMotor, smallMotor);
                XinputCommand.getSendData(LibCommon.Command.CommandDic.SubCmdId["MotorShock"], 0x00, 0x00);
                // Only the frame built with the requested levels is sent.
                XInputDataManager.GetCurrentInstance().SendByteArray(data);
            }
            else
            {
                byte[] data = DongleCommand.getTestMotorCommandStrong();
                DInputDataManager.GetCurrentInstance().SendByteArray(data);
            }
        }

        /// <summary>
        /// Selects the active configuration on the pad and records the choice on the shared device
        /// info.
        /// </summary>
        public static void SwitchConfig(string actionData)
        {
            SwitchConfigReport gamepadSwtichConfigModel = JsonConvert.DeserializeObject<SwitchConfigReport>(actionData);
            int reportId = gamepadSwtichConfigModel.ReportId;
            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(reportId))
            {
                return;
            }
            FDGDeviceInfo fdgDeviceInfo = UsbDataManager.gFdgDeviceDic[reportId];
            // SelCfgId is updated on the shared device entry before the command is sent, so the
            // cached selection changes even if the send throws.
            fdgDeviceInfo.SelCfgId = gamepadSwtichConfigModel.ConfigId;
            try
            {
                // Matching ignores case here, unlike the exact "XInput" checks in other handlers.
                if (fdgDeviceInfo.ConnectMode.ToLower() != "xinput")
                {
                    DInputDataManager.GetCurrentInstance().SwitchConfig(gamepadSwtichConfigModel.ConfigId);
                }
                else
                {
                    XInputDataManager.GetCurrentInstance().SwitchConfig(gamepadSwtichConfigModel.ConfigId);
                }
            }
            catch (Exception e)
            {
                FLog.d("GetGamepadConfigInfo Exception:" + e.Message);
            }

        }

        /// <summary>
        /// Asks XInput pads for the random ids of all their configurations. Pads in other modes get
        /// no request.
        /// </summary>
        public static void ReadAllConfigRandomID(string actionData)
        {
            GamepadAllConfigRandomReport randomReportModel = JsonConvert.DeserializeObject<GamepadAllConfigRandomReport>(actionData);
            int reportId = randomReportModel.ReportId;
            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(reportId))
            {
                return;
            }
            FDGDeviceInfo fdgDeviceInfo = UsbDataManager.gFdgDeviceDic[reportId];
            try
            {
                if (fdgDeviceInfo.ConnectMode.ToLower() == "xinput")
                {

                    XInputDataManager.GetCurrentInstance().ReadAllConfigRandomId();
                }

            }
            catch (Exception e)
            {
                FLog.d("GetGamepadConfigInfo Exception:" + e.Message);
            }
        }

        /// <summary>
        /// No device lookup: the payload alone picks the transport. Only the exact, case-sensitive
        /// "xinput" uses the XInput manager, and any other value, including "XInput", goes to the
        /// dongle path.
        /// </summary>
        public static async void ChangeDeviceIP(string actionData)
        {
            if (actionData == "xinput")
            {
                // The same constant is passed to both the XInput and the dongle builder.
                byte[] sendData = LibCommon.Command.XinputCommand.getSwitchIPCommand(85);
                XInputDataManager.GetCurrentInstance().SendByteArray(sendData);
            }
            else
            {
                byte[] sendData = DongleCommand.SetDeviceIdIP(85);
                DInputDataManager.GetCurrentInstance().SendByteArray(sendData);
            }
        }

        /// <summary>
        /// Resets burst on 32 key indices by sending one burst-set command per index, with both
        /// values set to 0. The commands always go through the XInput manager, whatever the
        /// connected pad's mode, and str is not read.
        /// </summary>
        public static void ApplyDefault(string str)
        {
            // The byte counter runs from 0 to 31 and stops at 32, well below byte overflow, so
            // exactly 32 frames are sent.
            for (byte i = 0; i < 32; i++)
            {
                byte[] sendData = LibCommon.Command.XinputCommand.getBurstSetCommand(i, 0, 0);
                XInputDataManager.GetCurrentInstance().SendByteArray(sendData);
            }
        }
        public delegate void IDelegateCallback(byte[] receiveData);
        IDelegateCallback mIDelegateCallback;
        public event EventHandler<byte[]> OnUsbOperatData;
    }
}
