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
    /// Event numbers posted through OBTAROProtocolService.PostMessage(int, …); they are
    /// FDGComPtoAction wire numbers.
    /// </summary>
    public enum FDGMessageType
    {
        FDG_MSG_SCREEN_INFO = LibCommon.Model.FDGComPtoAction.GetScreenInfoCB
    }
}
