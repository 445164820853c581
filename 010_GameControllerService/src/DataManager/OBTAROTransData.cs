/*
 * Takes a JSON envelope from the app, logs it, and dispatches on its ActionNew code to a static
 * handler that receives the envelope's ActionData string. Most handlers deserialize that string
 * into a report model and look its ReportId up in the dictionary shared through UsbDataManager.
 * They then send a request through the XInput manager when the device's ConnectMode is exactly
 * "XInput", and through the DInput manager or dongle commands otherwise. The listen and
 * firmware-upgrade flags on UsbDataManager are also set from here. The upgrade path empties the
 * shared dictionary, after which the handlers that look up a device do nothing until it is filled
 * again.
 */
using GameControllerService.Service;
using LibCommon.Command;
using LibCommon.Model;
using LibCommon.Model.ProtocolModel;
using LibCommon.Services.UsbHook;
using LibCommon.Utils;
using Newtonsoft.Json;
using System;

namespace GameControllerService.DataManager
{
    /// <summary>
    /// Routes JSON commands from the companion app to the controller managers. Each handler looks
    /// up the target device by ReportId in UsbDataManager.gObtaroDeviceDic and returns silently
    /// when it is absent.
    /// </summary>
    class OBTAROTransData : IUsbOperatDataEvent
    {
        /// <summary>
        /// 代理方法回调
        /// </summary>
        public delegate void IDelegateCallback(byte[] receiveData);

        private IDelegateCallback mIDelegateCallback;

        public event EventHandler<byte[]> OnUsbOperatData;

        public void OnReceiveData(byte[] data)
        {

        }

        /// <summary>
        /// Only the envelope parse and its logging are guarded. Once dispatch starts, anything a
        /// handler throws outside its own try leaves this method as an exception, for example a
        /// payload that fails to deserialize or a bool.Parse failure.
        /// </summary>
        public static void ProcessReceiveData(string receiveData)
        {
            FSLog.DebugMessages("OBTAROTransData ProcessReceiveData:" + receiveData);
            OBTAROComProtocolData obtaroComProtocolData;
            try
            {
                obtaroComProtocolData = JsonConvert.DeserializeObject<OBTAROComProtocolData>(receiveData);
                // ToString on a null ActionData, or reading ActionData from a null envelope,
                // throws here inside the try, so such a message ends at the catch below and is
                // never dispatched.
                FSLog.DebugMessages("OBTAROTransData ProcessReceiveData ActionData:" + obtaroComProtocolData.ActionData.ToString());
                FSLog.DebugMessages("OBTAROTransData ProcessReceiveData ActionNew:" + obtaroComProtocolData.ActionNew.ToString());
                FSLog.DebugMessages("OBTAROTransData ProcessReceiveData Action:" + obtaroComProtocolData.Action);
            }
            catch (Exception ex)
            {
                // Unparseable envelopes are dropped without logging the exception.
                return;
            }
            if (obtaroComProtocolData == null)
            {
                return;
            }
            // Dispatch uses ActionNew; the Action field is only logged above. An action code with
            // no matching case falls through, and nothing happens.
            switch (obtaroComProtocolData.ActionNew)
            {
                case OBTAROComPtoAction.CMD_SERVICE_QUERY_DEVICE_INFO:
                    FSLog.DebugMessages("客户端主动获取手柄信息:" + obtaroComProtocolData.ActionData);
                    // The ActionData payload is only logged; no payload or ReportId is passed to
                    // the read.
                    Protocol.GamepadInfoNotice.ReadGamepadInfoNew();
                    break;

                case OBTAROComPtoAction.CMD_SERVICE_READ_CONFIG:
                    FSLog.DebugMessages("读取手柄配置:" + obtaroComProtocolData.ActionData);
                    FLog.d("读取手柄配置:" + obtaroComProtocolData.ActionData);
                    GetGamepadConfigInfo(obtaroComProtocolData.ActionData);
                    break;

                case OBTAROComPtoAction.CMD_CONFIG_UUID:
                    break;

                case OBTAROComPtoAction.CMD_CONFIG_FWVERX:
                    break;

                case OBTAROComPtoAction.CMD_SERVICE_APPLY_CONFIG:
                    ApplyGamepadConfigInfo(obtaroComProtocolData.ActionData);
                    break;

                case OBTAROComPtoAction.CMD_TRANSCODE_SCREEN_PIC:
                    ApplyScreenPic(obtaroComProtocolData.ActionData);
                    break;

                    case OBTAROComPtoAction.CMD_SERVICE_READ_SCREEN_INFO:
                        GetScreenInfo(obtaroComProtocolData.ActionData);
                        break;

                    case OBTAROComPtoAction.CMD_SERVICE_APPLY_SCREEN_INFO:
                        ApplyScreenInfo(obtaroComProtocolData.ActionData);
                        break;

                // The listen flag is a static on UsbDataManager, so starting or stopping it
                // applies to every device, with no ReportId lookup.
                case OBTAROComPtoAction.CMD_BUTTON_LISTEN_EVENT:
                    UsbDataManager.IsListenOperationData = true;
                    break;

                case OBTAROComPtoAction.CMD_BUTTON_LISTEN_EVENT_STOP:
                    UsbDataManager.IsListenOperationData = false;
                    break;

                case OBTAROComPtoAction.CMD_SERVICE_APPLY_TRIGGER_CONFIG:
                    ApplyTriggerInfo(obtaroComProtocolData.ActionData);
                    break;

                    // Both codes go to ApplySwitchMode, which picks the switch direction from the
                    // device's current ConnectMode, not from which of these two codes arrived.
                    case OBTAROComPtoAction.CMD_SERVICE_APPLY_D2X_CONFIG:
                        ApplySwitchMode(obtaroComProtocolData.ActionData);
                        break;
                        case OBTAROComPtoAction.CMD_SERVICE_APPLY_X2D_CONFIG:
                        ApplySwitchMode(obtaroComProtocolData.ActionData);
                        break;
                case OBTAROComPtoAction.CMD_SERVICE_CHANG_STATUS:
                    ChangGamePadStatus(obtaroComProtocolData.ActionData);
                    break;

                case OBTAROComPtoAction.CMD_SERVICE_APPLY_SLEEP_CONFIG:
                    ApplySleepTime(obtaroComProtocolData.ActionData);
                    break;

                case OBTAROComPtoAction.CMD_GET_SLEEP_TIME:
                    GetSleepTime(obtaroComProtocolData.ActionData);
                    break;

                case OBTAROComPtoAction.CMD_GET_UUID:
                    GetUUID(obtaroComProtocolData.ActionData);
                    break;

                case OBTAROComPtoAction.CMD_SERVICE_LOG_SWITCH:
                    ServiceLog(obtaroComProtocolData.ActionData);
                    break;

                // CMD_FORBID_ONCLICK is served by SetSwitchConfig, which sends the payload's
                // isSwitchMode flag to the device.
                case OBTAROComPtoAction.CMD_FORBID_ONCLICK:
                    SetSwitchConfig(obtaroComProtocolData.ActionData);
                    break;

                case OBTAROComPtoAction.CMD_SERVICE_NRFLOSSVALUE:
                    SendNRFLossCount(obtaroComProtocolData.ActionData);
                    break;

            }

        }

        /// <summary>
        /// Parses the payload as a plain bool, accepting "true" or "false" in any letter case; any
        /// other text makes bool.Parse throw, and nothing here catches it. On true, the flag stays
        /// set, and the device dictionary is emptied before DriveDetector.OpenDevice is called with
        /// false, so later commands find no device. On false, only the flag is cleared and the
        /// dictionary is left as it is.
        /// </summary>
        public static void ChangGamePadStatus(string param)
        {
            UsbDataManager.IsFMUpgrade = bool.Parse(param);
            if (UsbDataManager.IsFMUpgrade)
            {
                UsbDataManager.gObtaroDeviceDic.Clear();
                Service.DriveDetector.OpenDevice(false);
            }
        }

        /// <summary>
        /// Reads the stored configuration of one device. The payload parse and the dictionary
        /// lookup sit outside the try, so only a failure inside the manager's ReadGamePadConfig is
        /// caught and logged. The whole report is handed on, so the manager receives the same
        /// ReportId.
        /// </summary>
        public static void GetGamepadConfigInfo(string actionData)
        {
            var readConfigReport = JsonConvert.DeserializeObject<GamepadConfigReport>(actionData);

            if (!UsbDataManager.gObtaroDeviceDic.ContainsKey(readConfigReport.ReportId))
            {
                return;
            }
            OBTARODeviceInfo obtaRoDeviceModel = UsbDataManager.gObtaroDeviceDic[readConfigReport.ReportId];
            // The mode test is an exact, case-sensitive match on "XInput"; any other value, null
            // included, is handled as DInput.
            if (obtaRoDeviceModel.ConnectMode == "XInput")
            {
                try
                {
                    XInputDataManager.GetCurrentInstance().ReadGamePadConfig(readConfigReport);
                }
                catch (Exception ex)
                {
                    FSLog.DebugMessages("GetGamepadConfigInfo Exception:" + ex.Message);
                }
            }
            else
            {
                try
                {
                    DInputDataManager.GetCurrentInstance().ReadGamePadConfig(readConfigReport);
                }
                catch (Exception ex2)
                {
                    FSLog.DebugMessages("GetGamepadConfigInfo Exception:" + ex2.Message);
                }
            }
        }

        /// <summary>
        /// Asks the manager that matches the device's ConnectMode for its screen info; this method
        /// returns nothing to ProcessReceiveData.
        /// </summary>
        public static void GetScreenInfo(string actionData)
        {
            ScreenInfoReport screenInfoReport = JsonConvert.DeserializeObject<ScreenInfoReport>(actionData); 
            int reportId = screenInfoReport.ReportId;
            if (!UsbDataManager.gObtaroDeviceDic.ContainsKey(reportId))
            {
                return;
            }
            OBTARODeviceInfo obtaRoDeviceModel = UsbDataManager.gObtaroDeviceDic[reportId];
            try
            {
                var result = (obtaRoDeviceModel.ConnectMode == "XInput") ? XInputDataManager.GetCurrentInstance().GetScreenInfo() : DInputDataManager.GetCurrentInstance().GetScreenInfo();
            }
            catch (Exception ex)
            {
                FSLog.DebugMessages("GetGamepadConfigInfo Exception:" + ex.Message);
            }

        }
        /// <summary>
        /// Needs both a known ReportId and a non-null ScreenInfo in the payload; if either is
        /// missing, the call ends before any manager is touched. The ScreenInfo object is passed on
        /// as deserialized, without checks on its fields.
        /// </summary>
        public static void ApplyScreenInfo(string actionData)
        {
            ScreenInfoReport screenInfoReport = JsonConvert.DeserializeObject<ScreenInfoReport>(actionData);
            int reportId = screenInfoReport.ReportId;
            if (!UsbDataManager.gObtaroDeviceDic.ContainsKey(reportId))
            {
                return;
            }
            OBTARODeviceScreenInfo screenInfo = screenInfoReport.ScreenInfo;
            if (screenInfo == null)
            {
                return;
            }
            OBTARODeviceInfo obtaRoDeviceModel = UsbDataManager.gObtaroDeviceDic[reportId];
            try
            {
                var result = (obtaRoDeviceModel.ConnectMode == "XInput") ? XInputDataManager.GetCurrentInstance().ApplyScreenInfo(screenInfo) : DInputDataManager.GetCurrentInstance().ApplyScreenInfo(screenInfo);
            }
            catch (Exception ex)
            {
                FSLog.DebugMessages("GetGamepadConfigInfo Exception:" + ex.Message);
            }
        }
        /// <summary>
        /// Builds a fixed 20-byte packet: three constant header bytes, then nine model fields at
        /// indices 3 to 11 in the order written, with bytes 12 to 19 left at zero. No ReportId
        /// lookup or ConnectMode test is made; the packet always goes through the XInput manager,
        /// and nothing here catches an exception. For an integer field, the (byte) cast is
        /// unchecked by default and keeps the low eight bits, so a MaxValue of 300 would be sent as
        /// 44.
        /// </summary>
        public static void ApplyTriggerInfo(string objStr)
        {
            TriggerF3Model triggerF3Model = JsonConvert.DeserializeObject<TriggerF3Model>(objStr);
            FSLog.DebugMessages("ApplyTriggerInfo:" + objStr);
            byte[] array = new byte[20];
            array[0] = 0xA5;
            array[1] = 0x51;
            array[2] = 0x01;
            array[3] = (byte)triggerF3Model.TriggerMode;
            array[4] = (byte)triggerF3Model.TriggerType;
            array[5] = (byte)triggerF3Model.IsBind;
            array[6] = (byte)triggerF3Model.MinValue;
            array[7] = (byte)triggerF3Model.MaxValue;
            array[8] = (byte)triggerF3Model.VibFilter;
            array[9] = (byte)triggerF3Model.VibMinTime;
            array[10] = (byte)triggerF3Model.StartPos;
            array[11] = (byte)triggerF3Model.VibStrength;
            XInputDataManager.GetCurrentInstance().SendByteArray(array);
        }

        /// <summary>
        /// Switches the device according to how it is connected now. An XInput device gets the
        /// dongle's XInput-to-Android switch, and any other device gets the DInput manager's
        /// Android-to-XInput switch. Exceptions are logged with their stack trace.
        /// </summary>
        public static void ApplySwitchMode(string actionData)
        {
            GamepadModeReport gamepadModeReport = JsonConvert.DeserializeObject<GamepadModeReport>(actionData);

            int reportId = gamepadModeReport.ReportId;
            if (!UsbDataManager.gObtaroDeviceDic.ContainsKey(reportId))
            {
                return;
            }
            OBTARODeviceInfo obtaRoDeviceModel = UsbDataManager.gObtaroDeviceDic[reportId];
            try
            {
                var result = (obtaRoDeviceModel.ConnectMode == "XInput") ? DongleCommand.SwitchXInput2Android() : DInputDataManager.GetCurrentInstance().SwitchAndroid2XInput();
            }
            catch (Exception ex)
            {
                FSLog.DebugMessages("GetGamepadConfigInfo Exception:" + ex.Message + "stack trance:" + ex.StackTrace);
            }
        }

        /// <summary>
        /// The temporary config is written and the key/mouse defaults are reset before the device
        /// check, so both happen even when the ReportId is unknown and nothing is written to a
        /// device. The write uses the managers' static BuildDataAndWrite, which is given both the
        /// stored device info and the full report.
        /// </summary>
        public static void ApplyGamepadConfigInfo(string gamepadConfigStr)
        {
            FSLog.DebugMessages("ApplyGamepadConfigInfo");
            GamepadConfigReport gamepadConfigModel = JsonConvert.DeserializeObject<GamepadConfigReport>(gamepadConfigStr);
            FSLog.DebugMessages("gamepadConfigModel REPORT ID:" + gamepadConfigModel.ReportId.ToString());
            FSLog.DebugMessages("gamepadConfigModel:" + JsonConvert.SerializeObject(gamepadConfigModel));

            // Only the ConfigBean part of the report is stored, serialized back to JSON.
            ServiceConfigManager.WriteTmpConfig(JsonConvert.SerializeObject(gamepadConfigModel.ConfigBean));

            Service.KeyMouDataParse.InitDefaultData();

            FSLog.DebugMessages("gObtaroDeviceDic:" + JsonConvert.SerializeObject(UsbDataManager.gObtaroDeviceDic));
            if (!UsbDataManager.gObtaroDeviceDic.ContainsKey(gamepadConfigModel.ReportId))
            {
                return;
            }
            OBTARODeviceInfo obtaRoDeviceModel = UsbDataManager.gObtaroDeviceDic[gamepadConfigModel.ReportId];
            FSLog.DebugMessages("obtaroDeviceInfo:" + JsonConvert.SerializeObject(obtaRoDeviceModel));

            
            try
            {
                if (obtaRoDeviceModel.ConnectMode == "XInput")
                {
                    FSLog.DebugMessages("XInputBuildDataWrite");
                    XInputDataManager.BuildDataAndWrite(obtaRoDeviceModel, gamepadConfigModel);
                }
                else
                {
                    FSLog.DebugMessages("DInputBuildDataWrite");
                    DInputDataManager.BuildDataAndWrite(obtaRoDeviceModel, gamepadConfigModel);
                }
            }
            catch (Exception ex)
            {
                FSLog.DebugMessages("ApplyGamepadConfigInfo Exception:" + ex.Message + " stack trace:" + ex.StackTrace);
            }
        }

        /// <summary>
        /// The mode is not tested here: the ConnectMode string and the picture data go to
        /// ScreenDataTransService.WritePicData as they are. No try surrounds this, so a failure in
        /// parsing or writing reaches ProcessReceiveData.
        /// </summary>
        public static void ApplyScreenPic(string screenPicReportStr)
        {
            ScreenPicReport screenPicReport = JsonConvert.DeserializeObject<ScreenPicReport>(screenPicReportStr);
            if (!UsbDataManager.gObtaroDeviceDic.ContainsKey(screenPicReport.ReportId))
            {
                return;
            }
            OBTARODeviceInfo obtaRoDeviceModel = UsbDataManager.gObtaroDeviceDic[screenPicReport.ReportId];
            Service.ScreenDataTransService.WritePicData(obtaRoDeviceModel.ConnectMode, screenPicReport.ScreenPic);
        }

        /// <summary>
        /// Parses the payload's sleepTime text as a byte inside the try. Values "0" to "255" are
        /// accepted; anything else, such as "256" or "ten", throws, is logged by the catch, and no
        /// command is sent. XInput devices get the value through XinputCommand.setK1Info, and other
        /// devices through the dongle's standby command.
        /// </summary>
        public static void ApplySleepTime(string actionData)
        {
            GamepadSetReport gamepadSetReportt = JsonConvert.DeserializeObject<GamepadSetReport>(actionData);

            int reportId = gamepadSetReportt.ReportId;
            if (!UsbDataManager.gObtaroDeviceDic.ContainsKey(reportId))
            {
                return;
            }
            OBTARODeviceInfo obtaRoDeviceModel = UsbDataManager.gObtaroDeviceDic[reportId];
            try
            {
                byte sleepTime = byte.Parse(gamepadSetReportt.sleepTime);
                // A byte can hold at most 255, so this only matches 255, which is sent as 0. As a
                // result, "255" and "0" give the same command, while "30" is sent as 30.
                if (sleepTime >= 255)
                {
                    sleepTime = 0;
                }
                if (obtaRoDeviceModel.ConnectMode == "XInput")
                {
                    byte[] k1SendData = XinputCommand.setK1Info(0x05, sleepTime);
                    XInputDataManager.GetCurrentInstance().SendByteArray(k1SendData);
                }
                else
                {
                    var k1SendData = DongleCommand.getLedStandbyCommand(sleepTime);
                    DInputDataManager.GetCurrentInstance().SendByteArray(k1SendData);
                }
            }
            catch (Exception ex)
            {
                FSLog.DebugMessages("ApplySleepTime Exception:" + ex.Message + "stack trance:" + ex.StackTrace);
            }

        }

        /// <summary>
        /// Maps isSwitchMode to 0x01 for true and 0x00 for false, then sends it as a switch-config
        /// command. The command is built by XinputCommand for XInput devices and by DongleCommand
        /// for others.
        /// </summary>
        public static void SetSwitchConfig(string actionData)
        {
            FSLog.DebugMessages("SetSwitchConfig0");
            GamepadSetReport gamepadSetReportt = JsonConvert.DeserializeObject<GamepadSetReport>(actionData);

            int reportId = gamepadSetReportt.ReportId;
            if (!UsbDataManager.gObtaroDeviceDic.ContainsKey(reportId))
            {
                return;
            }
            FSLog.DebugMessages("SetSwitchConfig1");
            OBTARODeviceInfo obtaRoDeviceModel = UsbDataManager.gObtaroDeviceDic[reportId];
            try
            {
                bool isOpen = gamepadSetReportt.isSwitchMode ? true : false;
                if (obtaRoDeviceModel.ConnectMode == "XInput")
                {
                    byte[] k1SendData = XinputCommand.getSendData((byte)K_XINPUT_CMD.CMD_SWITCH_CONFIG, (byte)(isOpen ? 0x01 : 0x00));
                    XInputDataManager.GetCurrentInstance().SendByteArray(k1SendData);
                }
                else
                {
                    var k1SendData = DongleCommand.GetSwitchConfigCmd((byte)(isOpen ? 0x01 : 0x00));
                    DInputDataManager.GetCurrentInstance().SendByteArray(k1SendData);
                }
            }
            catch (Exception ex)
            {
                FSLog.DebugMessages("ApplySleepTime Exception:" + ex.Message + "stack trance:" + ex.StackTrace);
            }

        }

        /// <summary>
        /// Unlike SetSwitchConfig, false maps to 0x02 rather than 0x00, so true sends 0x01 and
        /// false sends 0x02. Only XInput devices get a command; for any other ConnectMode, the
        /// method ends without sending or logging anything.
        /// </summary>
        public static void SendNRFLossCount(string actionData)
        {
            FSLog.DebugMessages("SendNRFLossCount:0");
            GamePadCountReport gamepadSetReportt = JsonConvert.DeserializeObject<GamePadCountReport>(actionData);

            int reportId = gamepadSetReportt.ReportId;
            if (!UsbDataManager.gObtaroDeviceDic.ContainsKey(reportId))
            {
                return;
            }
            FSLog.DebugMessages("SendNRFLossCount:1");
            OBTARODeviceInfo obtaRoDeviceModel = UsbDataManager.gObtaroDeviceDic[reportId];
            try
            {
                byte isOpen = gamepadSetReportt.isOpen ? (byte)0x01 : (byte)0x02;
                if (obtaRoDeviceModel.ConnectMode == "XInput")
                {
                    byte[] k1SendData = XinputCommand.getSendData((byte)K_XINPUT_CMD.CMD_SUBSCRIBE_NRF_EVENT, isOpen);
                    XInputDataManager.GetCurrentInstance().SendByteArray(k1SendData);
                }

            }
            catch (Exception ex)
            {
                FSLog.DebugMessages("ApplySleepTime Exception:" + ex.Message + "stack trance:" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Applies the payload's isOpen to both loggers, FLog first and then FSLog, without any
        /// device lookup.
        /// </summary>
        public static void ServiceLog(string actionData)
        {
            FSLog.DebugMessages("ServiceLog:0");
            ServiceLogReport serviceLogReport = JsonConvert.DeserializeObject<ServiceLogReport>(actionData);
            FSLog.DebugMessages("ServiceLog:"+serviceLogReport.isOpen.ToString());
            FLog.setLog(serviceLogReport.isOpen);
            FSLog.setLog(serviceLogReport.isOpen);
        }
        /// <summary>
        /// Only sends a request for the sleep time; no value comes back through this method. XInput
        /// devices use the manager's own GetSleepTimeInfo, while other devices get a dongle
        /// screen-sleep-time command sent as raw bytes.
        /// </summary>
        public static void GetSleepTime(string actionData)
        {
            GamepadSetReport gamepadSetReport = JsonConvert.DeserializeObject<GamepadSetReport>(actionData);

            int reportId = gamepadSetReport.ReportId;
            if (!UsbDataManager.gObtaroDeviceDic.ContainsKey(reportId))
            {
                return;
            }
            OBTARODeviceInfo obtaRoDeviceModel = UsbDataManager.gObtaroDeviceDic[reportId];
            try
            {
                if (obtaRoDeviceModel.ConnectMode == "XInput")
                {
                    XInputDataManager.GetCurrentInstance().GetSleepTimeInfo();
                }
                else
                {
                    var sendData = DongleCommand.getScreenSleepTimeCmd();
                    DInputDataManager.GetCurrentInstance().SendByteArray(sendData);
                }
            }
            catch (Exception ex)
            {
                FSLog.DebugMessages("ApplySleepTime Exception:" + ex.Message + "stack trance:" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Sends a UUID request: for XInput, a command holding only the CMD_GET_UUID code; for
        /// other devices, the dongle's UUID command. Only the ReportId of the parsed
        /// GamepadUUIDReport is used.
        /// </summary>
        public static void GetUUID(string actionData)
        {
            GamepadUUIDReport gamepadSetReport = JsonConvert.DeserializeObject<GamepadUUIDReport>(actionData);
            int reportId = gamepadSetReport.ReportId;
            if (!UsbDataManager.gObtaroDeviceDic.ContainsKey(reportId))
            {
                return;
            }
            OBTARODeviceInfo obtaRoDeviceModel = UsbDataManager.gObtaroDeviceDic[reportId];
            try
            {
                if (obtaRoDeviceModel.ConnectMode == "XInput")
                {
                    
                    byte[] sendData = XinputCommand.getSendData((byte)(K_XINPUT_CMD.CMD_GET_UUID));
                    XInputDataManager.GetCurrentInstance().SendByteArray(sendData);
                }
                else
                {
                    var sendData = DongleCommand.getUUIDCommand();
                    DInputDataManager.GetCurrentInstance().SendByteArray(sendData);
                }
            }
            catch (Exception ex)
            {
                FSLog.DebugMessages("GetUUID Exception:" + ex.Message + "stack trance:" + ex.StackTrace);
            }
        }
    }
}
