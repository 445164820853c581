/*
 * Requests gamepad information and changes the connection mode through BaseProtocolService,
 * logging each call first.
 */
using TorsaRa.Common.DataManager;
using LibCommon.Model;
using LibCommon.Model.ProtocolModel;
using LibCommon.Utils;
using System;

namespace TorsaRa.Common.Services.Protocol
{
    public class GamePadInfoService : BaseProtocolService
    {
        /// <summary>
        /// 获取手柄信息
        /// </summary>
        public static void GetGamepadInfo()
        {
            FLog.d("GetGamepadInfo");
            PostMessage(LibCommon.Model.FDGComPtoAction.GET_GAMEPAD_INFO, "client get gamepad Info");
        }

        /// <summary>
        /// IP X6 C1 更改DeviceId
        /// </summary>
        /// <param name="connectMode"></param>
        public static void ChangeIPDeviceIP(string connectMode) {
            FLog.d("ChangeIPDeviceID");
            // The mode string is lower-cased before sending, so "USB" and "usb" produce the same
            // payload. A null connectMode throws here.
            PostMessage(LibCommon.Model.FDGComPtoAction.SWITCH_CONNECTION_MODE, connectMode.ToLower());
        }
    }
}
