/*
 * Wraps an action code and its data in an FDGComProtocolData, serializes it to JSON and sends it
 * as an event message through GamepadMonitorCenter.SendEventMsg.
 */
using GameController.ServiceHandler;
using GameController.ServiceHandler.Service;
using GameController.ServiceHandler.Service.Protocol;
using LibCommon.Model;
using LibCommon.Utils;
using Newtonsoft.Json;
using System;
using System.Security.Cryptography;

namespace GameController.ServiceHandler.Service
{
    public class OBTAROProtocolService
    {

        public static void PostMessage(int actionEnum, string objStr)
        {
            // An unknown code gets the name "Undefined", but ActionNew still holds the cast
            // integer; for example, an unmapped 99 is sent with ActionNew 99.
            SendEventMessage(JsonConvert.SerializeObject(new FDGComProtocolData
            {
                ActionNew = (FDGComPtoAction)actionEnum,
                Action = ComPtoAction.Action.TryGetValue(actionEnum, out var action) ? action : "Undefined",
                ActionData = objStr
            }));
        }

        private static void SendEventMessage(string msg)
        {
            GamepadMonitorCenter.SendEventMsg(msg);
        }



    }
}
