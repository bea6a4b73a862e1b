/*
 * Keeps recent event JSON strings grouped by event type, holding a bounded number per type by
 * dropping the oldest, plus a separate unbounded list of unprocessed events. Callers add entries
 * through Add or AddUnprocessedEvent and read them back as arrays.
 */
using System.Collections.Generic;
using LorbeRel.Shared;

namespace LorbeRel.Service.Events
{
    public class EventsDictionary
    {
        private readonly uint _maxSameTypeEvents;
        private readonly Dictionary<string, List<string>> _dictionary;
        private readonly List<string> _unprocessedEvents;

        public EventsDictionary(uint maxSameTypeEvents)
        {
            _dictionary = new Dictionary<string, List<string>>();
            _unprocessedEvents = new List<string>();
            _maxSameTypeEvents = maxSameTypeEvents;
        }

        public void Add(string eventType, string eventJson)
        {
            if(_dictionary.TryGetValue(eventType, out var valueList))
            {
                valueList.Add(eventJson);
                // The list is trimmed only after appending. With a limit of 3, adding a fourth
                // event gives a count of 4, which is above 3, so one entry is removed. The first
                // entry of a new type takes the else branch and is never trimmed.
                PopItemIfLimitReached(valueList);
            } 
            else
            {
                valueList = new List<string> { eventJson };
                _dictionary.Add(eventType, valueList);
            }
        }

        public void AddUnprocessedEvent(string eventJson)
        {
            _unprocessedEvents.Add(eventJson);
        }

        public string[] GetEvents(string eventType)
        {
            if (!_dictionary.TryGetValue(eventType, out var valueList))
            {
                // An unknown event type gives an empty array, not null.
                valueList = new List<string>();
            }

            return valueList.SafeToArray();
        }

        public void ClearUnprocessedEvents()
        {
            _unprocessedEvents.Clear();
        }

        public string[] GetUnprocessedEvents()
        {
            return _unprocessedEvents.ToArray();
        }

        private void PopItemIfLimitReached(List<string> valueList)
        {
            if (valueList.Count > _maxSameTypeEvents)
            {
                // Removes a single entry at index 0, the oldest, because Add always appends to the
                // end.
                valueList.RemoveAt(0);
            }
        }
    }
}
