using LibCommon;
using System.Collections.Generic;

namespace GameController.ServiceHandler.Service
{
    public class GamePadHelper
    {
        /// <summary>
        /// Key ids (0-31) the model has, from its own key set or the default set.
        /// </summary>
        public static List<int> GetKeysByDeviceId(int deviceId)
        {
            bool[] keyOwnSets = Constant.KeyOwnSetsDic.ContainsKey(deviceId) ? Constant.KeyOwnSetsDic[deviceId] : Constant.DefaultKeyOwnSetsDic;
            var keys = new List<int>();
            for (int i = 0; i < keyOwnSets.Length; i++)
            {
                if (keyOwnSets[i]) keys.Add(i);
            }
            return keys;
        }
    }

    /// <summary>
    /// Controller families the XInput manager records in Constant.CURRENT_DEVICE_TYPE.
    /// </summary>
    public enum DeviceType
    {
        Hori_Standard,
        Hori_Apex3,
        Hori_Standard_Pro,
        Hori_K1
    }

    /// <summary>
    /// Event numbers posted through OBTAROProtocolService.PostMessage(int, …); they are
    /// FDGComPtoAction wire numbers.
    /// </summary>
    public enum FDGMessageType
    {
        FDG_MSG_SCREEN_INFO = LibCommon.Model.FDGComPtoAction.GetScreenInfoCB
    }
}
