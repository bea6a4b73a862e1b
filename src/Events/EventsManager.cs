namespace LorbeRel.Service.Events
{
    // Thread-safe front of EventsDictionary: every event is kept per type (the newest few) and
    // queued as unprocessed until the app takes it.
    public class EventsManager
    {
        private const uint MaxSameTypeEvents = 20;
        private readonly EventsDictionary _events = new EventsDictionary(MaxSameTypeEvents);
        private readonly object _lock = new object();

        public void AddEvent(string eventType, string eventJson)
        {
            lock (_lock)
            {
                _events.Add(eventType, eventJson);
                _events.AddUnprocessedEvent(eventJson);
            }
        }

        public string[] GetEvents(string eventType)
        {
            lock (_lock)
            {
                return _events.GetEvents(eventType);
            }
        }

        public string[] TakeUnprocessedEvents()
        {
            lock (_lock)
            {
                var events = _events.GetUnprocessedEvents();
                _events.ClearUnprocessedEvents();
                return events;
            }
        }
    }
}
