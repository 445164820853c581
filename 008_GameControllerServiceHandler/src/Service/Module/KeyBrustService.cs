using GameController.ServiceHandler.DataManager;
using GameController.ServiceHandler.Service.Protocol;
using LibCommon.Command;
using LibCommon.Model;
using LibCommon.Model.ProtocolModel;
using LibCommon.Utils;
using Newtonsoft.Json;

namespace GameController.ServiceHandler.Service.Module
{
    /// <summary>
    /// Reads and sets one key's burst (turbo) over XInput; the pad's 60 02 reply carries the key
    /// id, trigger type and frequency after the sub-command byte.
    /// </summary>
    public class KeyBrustService : BaseModule
    {
        public static void GetBrust(string actionData)
        {
            KeyBurstReport report = JsonConvert.DeserializeObject<KeyBurstReport>(actionData);
            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(report.ReportId))
            {
                return;
            }
            XInputDataManager.GetCurrentInstance().SendByteArray(XinputCommand.getBurstCommand(report.KeyBrustInfo.KeyId));
        }

        public static void SetBurst(string actionData)
        {
            KeyBurstReport report = JsonConvert.DeserializeObject<KeyBurstReport>(actionData);
            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(report.ReportId))
            {
                return;
            }
            XInputDataManager.GetCurrentInstance().SendByteArray(XinputCommand.getBurstSetCommand(report.KeyBrustInfo));
        }

        public static void HandleBurstInfo(byte[] readBuffer)
        {
            KeyBurstModel keyBurstInfo = new KeyBurstModel();
            keyBurstInfo.KeyId = readBuffer[XInputDataManager.StartByte + 1];
            keyBurstInfo.TriggerType = readBuffer[XInputDataManager.StartByte + 2];
            keyBurstInfo.Frequence = readBuffer[XInputDataManager.StartByte + 3];
            FLog.d("KeyBurst info:" + JsonConvert.SerializeObject(keyBurstInfo));
            BaseProtocolService.PostMessage(FDGComPtoAction.GetKeyBurstCB, JsonConvert.SerializeObject(keyBurstInfo));
        }
    }
}
