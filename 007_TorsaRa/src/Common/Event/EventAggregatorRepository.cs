/*
 * Lazily creates one shared EventAggregatorRepository on the first GetInstance call and returns it
 * afterwards; each instance, including any built with the public constructor, owns its own Prism
 * EventAggregator.
 */
using Prism.Events;

namespace TorsaRa.Common.Event
{
    public class EventAggregatorRepository
    {
        public IEventAggregator eventAggregator;
        static public EventAggregatorRepository? eventRepository;

        public EventAggregatorRepository()
        {
            eventAggregator = new EventAggregator();
        }

        static public EventAggregatorRepository GetInstance()
        {
            if (eventRepository == null)
                eventRepository = new EventAggregatorRepository();
            return eventRepository;
        }

    }
}
