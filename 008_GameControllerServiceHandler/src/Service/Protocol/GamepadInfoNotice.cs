using GameController.ServiceHandler.DataManager;
using LibCommon.Model;
using Newtonsoft.Json;

namespace GameController.ServiceHandler.Service.Protocol
{
    /// <summary>
    /// Sends the device table and single device answers to the app.
    /// </summary>
    public class GamepadInfoNotice : BaseProtocolService
    {
        /// <summary>
        /// Answers the app's discovery: the device table when a pad is known, else a disconnect.
        /// </summary>
        public static void ReadGamepadInfoNew()
        {
            if (UsbDataManager.gFdgDeviceDic.Count > 0)
            {
                ReadGamepadInfoCB();
            }
            else
            {
                UnConnectedCB();
            }
        }

        public static void ReadGamepadInfoCB()
        {
            PostMessage(FDGComPtoAction.UpdateGamepadInfo, JsonConvert.SerializeObject(UsbDataManager.gFdgDeviceDic));
        }

        public static void NotifyGamepadInfoUpdate()
        {
            PostMessage(FDGComPtoAction.UpdateGamepadInfoNotify, JsonConvert.SerializeObject(UsbDataManager.gFdgDeviceDic));
        }

        public static void ReadOrSwitchGamepadIdCB()
        {
            PostMessage(FDGComPtoAction.UpdateGamepadId, JsonConvert.SerializeObject(UsbDataManager.gFdgDeviceDic));
        }

        public static void ActiveReadGamepadIdCB()
        {
            PostMessage(FDGComPtoAction.UpdateGamepadIdRead, JsonConvert.SerializeObject(UsbDataManager.gFdgDeviceDic));
        }

        /// <summary>
        /// The app takes the sleep-time answer under GetSleepTime.
        /// </summary>
        public static void GetSleepTimeCB(string deviceInfoStr)
        {
            PostMessage(FDGComPtoAction.GetSleepTime, deviceInfoStr);
        }

        public static void GetUUIDCB(string uuidStr)
        {
            PostMessage(FDGComPtoAction.GetUUIDCB, uuidStr);
        }

        public static void UnConnectedCB()
        {
            PostMessage(FDGComPtoAction.GamepadUnConnect, "");
        }
    }
}
