/*
 * Each message carries a Filter name, so subscribers registered under one filter ignore messages
 * published under another.
 */
using Prism.Events;

namespace TorsaRa.Common.Event
{
    public class MessageModel
    {
        public string Filter { get; set; }
        public string Message { get; set; }
    }

    public class MessageEvent : PubSubEvent<MessageModel>
    {
    }
}
