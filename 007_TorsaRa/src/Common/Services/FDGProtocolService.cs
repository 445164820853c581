/*
 * Wraps an action code and its payload text in an FDGComProtocolData object, serializes it to JSON
 * and sends it as an event message over the shared TCP client.
 */
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Utils;
using LibCommon.Model;
using Newtonsoft.Json;
using System;

namespace TorsaRa.Common.Services
{
    public class FDGProtocolService
    {
        public static void PostMessage(int actionEnum, string objStr)
        {
            var fdgData = new FDGComProtocolData();
            fdgData.ActionNew = (FDGComPtoAction)actionEnum;
            // Codes missing from ComPtoAction.Action get the name "Undefined" but are still sent.
            if (ComPtoAction.Action.ContainsKey(actionEnum))
                fdgData.Action = ComPtoAction.Action[actionEnum];
            else
                fdgData.Action = "Undefined";
            fdgData.ActionData = objStr;
            SendEventMessage(JsonConvert.SerializeObject(fdgData));
        }
        private static void SendEventMessage(string msg)
        {
            // With no TCP client the message is dropped without an error.
            if (UniqueData.tcpClient != null)
                UniqueData.tcpClient.SendEventMsg(msg);
        }
    }

}
