/*
 * The app's burst requests arrive as JSON KeyBurstReport text. GetBrust and SetBurst drop a report
 * whose ReportId is not a known device, build the command through XinputCommand, and hand it to
 * Send, which routes it by the device's connect mode. The pad's reply is decoded by
 * HandleBurstInfo and posted back to the app as JSON under GetKeyBurstCB.
 */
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
    /// Reads and sets one key's burst (turbo) through the manager of the pad's connect mode; the
    /// pad's 60 02 reply carries the key id, trigger type and frequency after the sub-command
    /// byte (byte 16 on XInput, byte 4 on DInput).
    /// </summary>
    public class KeyBrustService : BaseModule
    {
        public static void GetBrust(string actionData)
        {
            KeyBurstReport report = JsonConvert.DeserializeObject<KeyBurstReport>(actionData);
            // This check has to come before Send, because Send indexes gFdgDeviceDic directly and
            // would throw for an unknown ReportId.
            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(report.ReportId))
            {
                return;
            }
            Send(report.ReportId, XinputCommand.getBurstCommand(report.KeyBrustInfo.KeyId));
        }

        public static void SetBurst(string actionData)
        {
            KeyBurstReport report = JsonConvert.DeserializeObject<KeyBurstReport>(actionData);
            if (!UsbDataManager.gFdgDeviceDic.ContainsKey(report.ReportId))
            {
                return;
            }
            Send(report.ReportId, XinputCommand.getBurstSetCommand(report.KeyBrustInfo));
        }

        private static void Send(int reportId, byte[] data)
        {
            // The comparison is exact and case-sensitive; any other mode goes to the DInput
            // manager, with the command wrapped by DongleCommand.Frame first.
            if (UsbDataManager.gFdgDeviceDic[reportId].ConnectMode == "XInput")
                XInputDataManager.GetCurrentInstance().SendByteArray(data);
            else
                DInputDataManager.GetCurrentInstance().SendByteArray(DongleCommand.Frame(data));
        }

        /// <summary>
        /// startByte is the index of the sub-command byte, and the three fields follow it; DInput
        /// replies pass 4 instead of the XInput default.
        /// </summary>
        public static void HandleBurstInfo(byte[] readBuffer, int startByte = XInputDataManager.StartByte)
        {
            KeyBurstModel keyBurstInfo = new KeyBurstModel();
            // With startByte 16, the key id is read from byte 17, the trigger type from byte 18
            // and the frequency from byte 19, so the buffer must reach startByte + 3.
            keyBurstInfo.KeyId = readBuffer[startByte + 1];
            keyBurstInfo.TriggerType = readBuffer[startByte + 2];
            keyBurstInfo.Frequence = readBuffer[startByte + 3];
            FLog.d("KeyBurst info:" + JsonConvert.SerializeObject(keyBurstInfo));
            BaseProtocolService.PostMessage(FDGComPtoAction.GetKeyBurstCB, JsonConvert.SerializeObject(keyBurstInfo));
        }
    }
}
