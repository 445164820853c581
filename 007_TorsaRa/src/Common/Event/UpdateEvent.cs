/*
 * Two payloads with identical properties, each carried by its own event type, so a subscriber to
 * UpdateLoadingEvent never receives UpdateLoadingConsistencyEvent publications and the reverse.
 */
using Prism.Events;

namespace TorsaRa.Common.Event
{
    public class UpdateModel
    {
        public bool IsOpen { get; set; }
        public string Msg { get; set; }
        public string Content { get; set; }
    }
    public class UpdateConsistencyModel
    {
        public bool IsOpen { get; set; }
        public string Msg { get; set; }
        public string Content { get; set; }
    }
    public class UpdateLoadingEvent : PubSubEvent<UpdateModel>
    {

    }
    public class UpdateLoadingConsistencyEvent : PubSubEvent<UpdateConsistencyModel>
    {

    }
}
