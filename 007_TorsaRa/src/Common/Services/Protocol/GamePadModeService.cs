/*
 * Switches the gamepad's input mode by sending a GamepadModeReport, choosing the action from the
 * mode name.
 */
using TorsaRa.Common.DataManager;
using LibCommon.Model;
using LibCommon.Model.ProtocolModel;
using LibCommon.Utils;
using Newtonsoft.Json;
using System;

namespace TorsaRa.Common.Services.Protocol
{
    public class GamePadModeService : BaseProtocolService
    {
        /// <summary>
        /// 切换模式
        /// </summary>
        /// <param name="mode"></param>
        public static void SwitchMode(string mode)
        {
            GamepadModeReport report = new GamepadModeReport();
            report.mode = mode;
            report.ReportId = UniqueData.ReportId;
            string msg = JsonConvert.SerializeObject(report);
            // "DInput" and "XInput" are matched case-sensitively, while the OTA names are compared
            // after lower-casing. Any other string builds and serializes the report but sends
            // nothing.
            if (mode == "DInput") PostMessage(LibCommon.Model.FDGComPtoAction.SET_GAMEPAD_DINPUT_MODE, msg);
            else if (mode == "XInput") PostMessage(LibCommon.Model.FDGComPtoAction.SET_GAMEPAD_XINPUT_MODE, msg);
            else if (mode.ToLower() == "xinput_ota") PostMessage(LibCommon.Model.FDGComPtoAction.SET_GAMEPAD_OTA_XINPUT_MODE, msg);
            else if (mode.ToLower() == "dinput_ota") PostMessage(LibCommon.Model.FDGComPtoAction.SET_GAMEPAD_OTA_XINPUT_MODE, msg);
        }
    }
}
