/*
 * Turns JSON action requests into configuration commands for a connected gamepad, picking the wire
 * format from the device's connect mode. Each public method deserializes the payload and looks up
 * its report ID in UsbDataManager.gFdgDeviceDic. That dictionary is filled by
 * HID.GetDeviceListAndOpen and keyed by the device's position in the HID enumeration, and an
 * unknown ID returns silently. The XInput path builds bytes with XinputCommand and sends them
 * through XInputDataManager, while any other mode builds a DongleCommand and sends it through
 * DInputDataManager. Failures after the lookup are logged and swallowed, so callers get neither a
 * result nor an error.
 */
using System;
using LibCommon.Command;
using LibCommon.Utils;
using LibCommon.Model.ProtocolModel;
using GameController.ServiceHandler.DataManager;
using Newtonsoft.Json;

namespace GameController.ServiceHandler.Service
{
    /// <summary>
    /// Every member is static. The methods only read the shared device entries, except
    /// SwitchMapConfig, which writes SelCfgId on one of them.
    /// </summary>
    class GamepadFuncConfigService
    {
        /// <summary>
        /// Sends the trigger-jitter toggle with inverted polarity: isTriggerEliminateJitter true
        /// becomes status 0 and false becomes 1. If funcSetConfig is null, .Value throws
        /// InvalidOperationException, the catch logs it, and nothing is sent.
        /// </summary>
        public static void SetFuncConfigTriggerEliminateJitter(string actionData)
        {
            // Deserialization and the lookup sit outside the try, so malformed JSON, or a null
            // report reaching report.ReportId, propagates to the caller instead of being logged.
            var report = JsonConvert.DeserializeObject<GamepadSetReport>(actionData);
            var reportIndex = report.ReportId;
            // ContainsKey guards the indexer below, which would throw KeyNotFoundException for an
            // ID that no scan has registered.
            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(reportIndex))
            {
                return;
            }
            var deviceInfo = UsbDataManager.gFdgDeviceDic[reportIndex];
            try
            {
                var status = (byte)((report.funcSetConfig?.isTriggerEliminateJitter).Value ? 0 : 1);
                // This is an exact, case-sensitive comparison, so only "XInput" takes this branch;
                // SwitchMapConfig and Calibration compare case-insensitively instead.
                if (deviceInfo.ConnectMode == "XInput")
                {
                    // XInput uses the generic 0x50 command with the setting's sub-code as the
                    // second byte, while the dongle side uses a dedicated builder, so each setting
                    // has one encoding per path.
                    var data = XinputCommand.getSendData(0x50, 0x08, status);
                    XInputDataManager.GetCurrentInstance().SendByteArray(data);
                }
                else
                {
                    var data = DongleCommand.GetSetTriggerEliminateJitterCmd(status);
                    DInputDataManager.GetCurrentInstance().SendByteArray(data);
                }
            }
            catch (Exception e)
            {
                FLog.d("ApplySleepTime Exception:" + e.Message + "stack trance:" + e.StackTrace);
            }
        }
        
        /// <summary>
        /// Uses the same inverted mapping as the jitter toggle (true → 0). The codes differ per
        /// path: 0x0E on XInput and 0x0D for the dongle's GetSetFuncConfigCmd.
        /// </summary>
        public static void SetJSRebounceAlgorithm(string actionData)
        {
            var report = JsonConvert.DeserializeObject<GamepadSetReport>(actionData);
            var reportIndex = report.ReportId;
            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(reportIndex))
            {
                return;
            }
            var deviceInfo = UsbDataManager.gFdgDeviceDic[reportIndex];
            try
            {
                var status = (byte)((report.funcSetConfig?.isJSRebounceAlgorithm).Value ? 0 : 1);
                if (deviceInfo.ConnectMode == "XInput")
                {
                    var data = XinputCommand.getSendData(0x50, 0x0E, status);
                    XInputDataManager.GetCurrentInstance().SendByteArray(data);
                }
                else
                {
                    var data = DongleCommand.GetSetFuncConfigCmd(0x0D, status);
                    DInputDataManager.GetCurrentInstance().SendByteArray(data);
                }
            }
            catch (Exception e)
            {
                FLog.d("ApplySleepTime Exception:" + e.Message + "stack trance:" + e.StackTrace);
            }
        }

        
        /// <summary>
        /// Unlike the func-config toggles, this mapping is not inverted: isSwitchMode true gives
        /// status 1 and false gives 0. XInput uses the two-argument getSendData form with 0xA2 and
        /// no sub-code, and the two log lines show whether the lookup passed.
        /// </summary>
        public static void SetSwitchConfig(string actionData)
        {
            FLog.d("SetSwitchConfig0");
            var report = JsonConvert.DeserializeObject<GamepadSetReport>(actionData);
            var reportIndex = report.ReportId;
            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(reportIndex))
            {
                return;
            }
            FLog.d("SetSwitchConfig1");
            var deviceInfo = UsbDataManager.gFdgDeviceDic[reportIndex];
            try
            {
                var status = (byte)(report.isSwitchMode != false ? 1 : 0);
                if (deviceInfo.ConnectMode == "XInput")
                {
                    var data = XinputCommand.getSendData(0xA2, status);
                    XInputDataManager.GetCurrentInstance().SendByteArray(data);
                }
                else
                {
                    var data = DongleCommand.GetSwitchConfigCmd(status);
                    DInputDataManager.GetCurrentInstance().SendByteArray(data);
                }
            }
            catch (Exception e)
            {
                FLog.d("ApplySleepTime Exception:" + e.Message + "stack trance:" + e.StackTrace);
            }
        }
        
        /// <summary>
        /// Also inverted (true → 0), using XInput sub-code 0x09 and a dedicated dongle builder.
        /// </summary>
        public static void SetFuncConfigJoyAutoCorrect(string actionData)
        {
            var report = JsonConvert.DeserializeObject<GamepadSetReport>(actionData);
            var reportIndex = report.ReportId;
            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(reportIndex))
            {
                return;
            }
            var deviceInfo = UsbDataManager.gFdgDeviceDic[reportIndex];
            try
            {
                var status = (byte)((report.funcSetConfig?.isJoyAutoCorrect).Value ? 0 : 1);
                if (deviceInfo.ConnectMode == "XInput")
                {
                    var data = XinputCommand.getSendData(0x50, 0x09, status);
                    XInputDataManager.GetCurrentInstance().SendByteArray(data);
                }
                else
                {
                    var data = DongleCommand.GetSetJoyAutoCorrectCmd(status);
                    DInputDataManager.GetCurrentInstance().SendByteArray(data);
                }
            }
            catch (Exception e)
            {
                FLog.d("ApplySleepTime Exception:" + e.Message + "stack trance:" + e.StackTrace);
            }
        }
        
        /// <summary>
        /// Passes the numeric JSResolution through as the status byte instead of a toggle. A null
        /// funcSetConfig makes the nullable-to-byte cast throw InvalidOperationException, which is
        /// caught below. The codes are 0x0B on XInput and 0x0A on the dongle.
        /// </summary>
        public static void SetJsResolution(string actionData)
        {
            var report = JsonConvert.DeserializeObject<GamepadSetReport>(actionData);
            var reportIndex = report.ReportId;
            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(reportIndex))
            {
                return;
            }
            var deviceInfo = UsbDataManager.gFdgDeviceDic[reportIndex];
            try
            {
                var status = (byte)(report.funcSetConfig?.JSResolution);
                if (deviceInfo.ConnectMode == "XInput")
                {
                    var data = XinputCommand.getSendData(0x50, 0x0B, status);
                    XInputDataManager.GetCurrentInstance().SendByteArray(data);
                }
                else
                {
                    var data = DongleCommand.GetSetFuncConfigCmd(0x0A, status);
                    DInputDataManager.GetCurrentInstance().SendByteArray(data);
                }
            }
            catch (Exception e)
            {
                FLog.d("ApplySleepTime Exception:" + e.Message + "stack trance:" + e.StackTrace);
            }
        }
        
        /// <summary>
        /// Forwards the numeric value unchanged; for example, returnRate 4 goes out on XInput as
        /// sub-code 0x0A with status 4, and on the dongle under code 0x09.
        /// </summary>
        public static void SetReturnRate(string actionData)
        {
            var report = JsonConvert.DeserializeObject<GamepadSetReport>(actionData);
            var reportIndex = report.ReportId;
            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(reportIndex))
            {
                return;
            }
            var deviceInfo = UsbDataManager.gFdgDeviceDic[reportIndex];
            try
            {
                var status = (byte)(report.funcSetConfig?.returnRate);
                if (deviceInfo.ConnectMode == "XInput")
                {
                    var data = XinputCommand.getSendData(0x50, 0x0A, status);
                    XInputDataManager.GetCurrentInstance().SendByteArray(data);
                }
                else
                {
                    var data = DongleCommand.GetSetFuncConfigCmd(0x09, status);
                    DInputDataManager.GetCurrentInstance().SendByteArray(data);
                }
            }
            catch (Exception e)
            {
                FLog.d("ApplySleepTime Exception:" + e.Message + "stack trance:" + e.StackTrace);
            }
        }
        
        /// <summary>
        /// This is the only setting in this class whose code is the same on both paths (0x10), and
        /// RoundType is sent as the raw status byte.
        /// </summary>
        public static void SetJSRoundType(string actionData)
        {
            var report = JsonConvert.DeserializeObject<GamepadSetReport>(actionData);
            var reportIndex = report.ReportId;
            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(reportIndex))
            {
                return;
            }
            var deviceInfo = UsbDataManager.gFdgDeviceDic[reportIndex];
            try
            {
                var status = (byte)(report.funcSetConfig?.RoundType);
                if (deviceInfo.ConnectMode == "XInput")
                {
                    var data = XinputCommand.getSendData(0x50, 0x10, status);
                    XInputDataManager.GetCurrentInstance().SendByteArray(data);
                }
                else
                {
                    var data = DongleCommand.GetSetFuncConfigCmd(0x10, status);
                    DInputDataManager.GetCurrentInstance().SendByteArray(data);
                }
            }
            catch (Exception e)
            {
                FLog.d("ApplySleepTime Exception:" + e.Message + "stack trance:" + e.StackTrace);
            }
        }
        
        /// <summary>
        /// The codes are 0x0D on XInput and 0x0C on the dongle. A null funcSetConfig ends in the
        /// logged cast exception.
        /// </summary>
        public static void SetJsLineCenterSens(string actionData)
        {
            var report = JsonConvert.DeserializeObject<GamepadSetReport>(actionData);
            var reportIndex = report.ReportId;
            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(reportIndex))
            {
                return;
            }
            var deviceInfo = UsbDataManager.gFdgDeviceDic[reportIndex];
            try
            {
                var status = (byte)(report.funcSetConfig?.JSLineCenterSensitive);
                if (deviceInfo.ConnectMode == "XInput")
                {
                    var data = XinputCommand.getSendData(0x50, 0x0D, status);
                    XInputDataManager.GetCurrentInstance().SendByteArray(data);
                }
                else
                {
                    var data = DongleCommand.GetSetFuncConfigCmd(0x0C, status);
                    DInputDataManager.GetCurrentInstance().SendByteArray(data);
                }
            }
            catch (Exception e)
            {
                FLog.d("ApplySleepTime Exception:" + e.Message + "stack trance:" + e.StackTrace);
            }
        }
        
        /// <summary>
        /// sleepTime arrives as a string and must parse as 0–255; a non-numeric, null or larger
        /// value makes byte.Parse throw, which is logged, and nothing is sent. Because a byte
        /// cannot exceed 255, the &gt;= 255 check matches only 255, which is sent as 0: "255" →
        /// 0x00, "30" → 30, "300" → OverflowException.
        /// </summary>
        public static void SetSleepTime(string actionData)
        {
            var report = JsonConvert.DeserializeObject<GamepadSetReport>(actionData);
            var reportIndex = report.ReportId;
            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(reportIndex))
            {
                return;
            }
            var deviceInfo = UsbDataManager.gFdgDeviceDic[reportIndex];
            try
            {
                var sleepTime = byte.Parse(report.sleepTime);
                if (sleepTime >= 255)
                {
                    sleepTime = 0x00;
                }
                if (deviceInfo.ConnectMode == "XInput")
                {
                    // XInput sends the value through setK1Info with field 0x05, and the dongle
                    // builds its standby command from the same byte.
                    var data = XinputCommand.setK1Info(0x05, sleepTime);
                    XInputDataManager.GetCurrentInstance().SendByteArray(data);
                }
                else
                {
                    var data = DongleCommand.getLedStandbyCommand(sleepTime);
                    DInputDataManager.GetCurrentInstance().SendByteArray(data);
                }
            }
            catch (Exception e)
            {
                FLog.d("ApplySleepTime Exception:" + e.Message + "stack trance:" + e.StackTrace);
            }
        }
        
        /// <summary>
        /// Only issues the query and returns nothing. For DInput, any reply arrives later through
        /// HID's read loop into DInputDataManager.CallbackDataReceive, while on XInput the
        /// manager's GetSleepTimeInfo makes the request itself.
        /// </summary>
        public static void GetSleepTime(string actionData)
        {
            var report = JsonConvert.DeserializeObject<GamepadSetReport>(actionData);
            var reportIndex = report.ReportId;
            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(reportIndex))
            {
                return;
            }
            var deviceInfo = UsbDataManager.gFdgDeviceDic[reportIndex];
            try
            {
                if (deviceInfo.ConnectMode == "XInput")
                {
                    XInputDataManager.GetCurrentInstance().GetSleepTimeInfo();
                }
                else
                {
                    var data = DongleCommand.getScreenSleepTimeCmd();
                    DInputDataManager.GetCurrentInstance().SendByteArray(data);
                }
            }
            catch (Exception e)
            {
                FLog.d("ApplySleepTime Exception:" + e.Message + "stack trance:" + e.StackTrace);
            }
        }

        /// <summary>
        /// Follows the same request-only pattern as GetSleepTime, asking for all func-config
        /// settings in one query.
        /// </summary>
        public static void GetAllFuncSetConfig(string actionData)
        {
            var report = JsonConvert.DeserializeObject<GamepadSetReport>(actionData);
            var reportIndex = report.ReportId;
            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(reportIndex))
            {
                return;
            }
            var deviceInfo = UsbDataManager.gFdgDeviceDic[reportIndex];
            try
            {
                if (deviceInfo.ConnectMode == "XInput")
                {
                    XInputDataManager.GetCurrentInstance().GetAllFuncSetConfigStatus();
                }
                else
                {
                    var data = DongleCommand.getAllFuncSetConfigCmd();
                    DInputDataManager.GetCurrentInstance().SendByteArray(data);
                }
            }
            catch (Exception e)
            {
                FLog.d("ApplySleepTime Exception:" + e.Message + "stack trance:" + e.StackTrace);
            }
        }
        
        /// <summary>
        /// Takes a SwitchConfigReport rather than a GamepadSetReport. The selected config ID is
        /// stored on the shared device entry before the try, so it stays changed even when the
        /// switch call below throws.
        /// </summary>
        public static void SwitchMapConfig(string actionData)
        {
            var report = JsonConvert.DeserializeObject<SwitchConfigReport>(actionData);
            var reportIndex = report.ReportId;
            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(reportIndex))
            {
                return;
            }
            var deviceInfo = UsbDataManager.gFdgDeviceDic[reportIndex];
            deviceInfo.SelCfgId = report.ConfigId;
            try
            {
                // ToLower makes this test case-insensitive. A null ConnectMode throws
                // NullReferenceException here, inside the try, so it is only logged.
                if (deviceInfo.ConnectMode.ToLower() != "xinput")
                    DInputDataManager.GetCurrentInstance().SwitchMapConfig(report.GamepadMapConfigStatus);
                else
                    XInputDataManager.GetCurrentInstance().SwitchMapConfig(report.GamepadMapConfigStatus);
            }
            catch (Exception e)
            {
                FLog.d("GetGamepadConfigInfo Exception:" + e.Message);
            }
        }

        /// <summary>
        /// Forwards the JoystickTriggerReport status unchanged to the manager for the device's
        /// mode.
        /// </summary>
        public static void Calibration(string actionData)
        {
            var report = JsonConvert.DeserializeObject<JoystickTriggerReport>(actionData);
            var reportIndex = report.ReportId;
            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(reportIndex))
            {
                return;
            }
            var deviceInfo = UsbDataManager.gFdgDeviceDic[reportIndex];
            var status = report.status;
            try
            {
                if (deviceInfo.ConnectMode.ToLower() != "xinput")
                    DInputDataManager.GetCurrentInstance().Calibration(status);
                else
                    XInputDataManager.GetCurrentInstance().Calibration(status);
            }
            catch (Exception e)
            {
                FLog.d("GetGamepadConfigInfo Exception:" + e.Message);
            }
        }
    }
}
