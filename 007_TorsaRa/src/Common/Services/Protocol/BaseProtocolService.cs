/*
 * Wraps gamepad requests in a JSON envelope and hands them to the shared TCP client. Each
 * PostMessage overload builds an FDGComProtocolData holding the numeric action, a text name looked
 * up in ComPtoAction.Action (or "Undefined" when there is no entry), optional action parameters
 * and a payload string. It then serializes the envelope with Newtonsoft.Json and passes it to
 * SendEventMessage. Derived services only choose the action and build the payload.
 */
using TorsaRa.Common.DataManager;
using LibCommon.Model;
using LibCommon.Utils;
using System;

namespace TorsaRa.Common.Services.Protocol
{
    public class BaseProtocolService
    {
        /// <summary>
        /// 发送沉浸服务消息
        /// </summary>
        /// <param name="actionNew"></param>
        /// <param name="objStr"></param>
        public static void PostMessage(FDGComPtoAction actionNew, string objStr)
        {
            FDGComProtocolData protocolData = new FDGComProtocolData();
            protocolData.ActionNew = actionNew;
            // The lookup uses the enum's integer value as the key. An unmapped value is still
            // sent, labelled "Undefined", rather than throwing.
            if (ComPtoAction.Action.ContainsKey((int)actionNew))
                protocolData.Action = ComPtoAction.Action[(int)actionNew];
            else
                protocolData.Action = "Undefined";
            protocolData.ActionData = objStr;
            string msg = Newtonsoft.Json.JsonConvert.SerializeObject(protocolData);
            SendEventMessage(msg);
        }

        /// <summary>
        /// 发送沉浸服务消息
        /// </summary>
        /// <param name="actionEnum"></param>
        /// <param name="objStr"></param>
        public static void PostMessage(int actionEnum, string objStr)
        {
            FDGComProtocolData protocolData = new FDGComProtocolData();
            // The int is cast to the enum without a range check, so any integer, such as 9999,
            // becomes the ActionNew value; if it has no entry in the dictionary, Action becomes
            // "Undefined".
            protocolData.ActionNew = (FDGComPtoAction)actionEnum;
            if (ComPtoAction.Action.ContainsKey(actionEnum))
                protocolData.Action = ComPtoAction.Action[actionEnum];
            else
                protocolData.Action = "Undefined";
            protocolData.ActionData = objStr;
            string msg = Newtonsoft.Json.JsonConvert.SerializeObject(protocolData);
            SendEventMessage(msg);
        }

        /// <summary>
        /// 发送沉浸服务消息
        /// </summary>
        /// <param name="actionEnum"></param>
        /// <param name="objStr"></param>
        public static void PostMessage(FDGComPtoAction actionEnum, FDGComPtoActionParams actionParam, string objStr)
        {
            FDGComProtocolData protocolData = new();
            protocolData.ActionNew = actionEnum;
            // Only this overload fills ActionParams; the other two leave it at its default.
            protocolData.ActionParams = actionParam;
            if (ComPtoAction.Action.ContainsKey((int)actionEnum))
                protocolData.Action = ComPtoAction.Action[(int)actionEnum];
            else
                protocolData.Action = "Undefined";
            protocolData.ActionData = objStr;
            string msg = Newtonsoft.Json.JsonConvert.SerializeObject(protocolData);
            SendEventMessage(msg);
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="msg"></param>
        private static void SendEventMessage(string msg)
        {
            // When UniqueData.tcpClient is null, the message is dropped without an error, so
            // callers get no sign that nothing was sent.
            UniqueData.tcpClient?.SendEventMsg(msg);
        }
    }
}
