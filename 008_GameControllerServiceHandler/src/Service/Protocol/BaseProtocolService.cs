/*
 * Builds controller event messages and sends them out as JSON. Each message carries the action
 * enum, its name from the ComPtoAction.Action table, optional action params and a data string. The
 * message is serialized with Newtonsoft.Json and handed to GamepadMonitorCenter.SendEventMsg.
 * Derived notice classes call PostMessage from their callbacks.
 */
using LibCommon.Model;
using LibCommon.Utils;
using Newtonsoft.Json;
using System;

namespace GameController.ServiceHandler.Service.Protocol
{
    public class BaseProtocolService
    {
        /// <summary>
        /// 回传控制器设备事件
        /// </summary>
        public static void PostMessage(FDGComPtoAction actionNew, string objStr)
        {
            FDGComProtocolData msgObj = new FDGComProtocolData();
            msgObj.ActionNew = actionNew;
            // If the enum value has no entry in the lookup table, the name is "Undefined", so
            // Action is always filled.
            if(ComPtoAction.Action.ContainsKey((int)actionNew)){
                msgObj.Action = ComPtoAction.Action[(int)actionNew];
            }else{
                msgObj.Action = "Undefined";
            }
            msgObj.ActionData = objStr;
            SendEventMessage(JsonConvert.SerializeObject(msgObj));
        }

        /// <summary>
        /// Works like the two-argument overload, but also attaches ActionParams to the message.
        /// </summary>
        public static void PostMessage(FDGComPtoAction actionEnum, FDGComPtoActionParams actionParam, string objStr)
        {
            FDGComProtocolData msgObj = new FDGComProtocolData();
            msgObj.ActionNew = actionEnum;
            msgObj.ActionParams = actionParam;
            if (ComPtoAction.Action.ContainsKey((int)actionEnum))
            {
                msgObj.Action = ComPtoAction.Action[(int)actionEnum];
            }
            else
            {
                msgObj.Action = "Undefined";
            }
            msgObj.ActionData = objStr;
            SendEventMessage(JsonConvert.SerializeObject(msgObj));
        }

        private static void SendEventMessage(string msg)
        {
            // Any exception from sending is logged with FLog.d and swallowed, so the caller's
            // callback keeps running and that event is dropped.
            try
            {
                GamepadMonitorCenter.SendEventMsg(msg);
            }
            catch (Exception ee)
            {
                FLog.d("Services SendEventMessage Exception:" + ee.Message);
            }
        }
    }
}
