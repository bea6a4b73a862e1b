/*
 * Keeps action JSON strings in memory, keyed by GUID. One private lock guards every read and
 * write, so callers on different threads can add, replace, list and remove entries safely at the
 * same time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorbeRel.Service.Actions
{
    public class ActionsManager
    {
        private readonly Dictionary<Guid, string> _failedActions;
        private readonly object _instanceLock = new object();

        public ActionsManager()
        {
            _failedActions = new Dictionary<Guid, string>();
        }

        public void UpsertAction(string actionJson, Guid actionGuid)
        {
            lock (_instanceLock)
            {
                // The indexer assignment adds a new GUID or overwrites the JSON already stored for
                // that GUID, so a repeated GUID never throws.
                _failedActions[actionGuid] = actionJson;
            }
        }

        public IEnumerable<string> GetActions()
        {
            lock (_instanceLock)
            {
                // ToList copies the values while the lock is held, so the caller can enumerate the
                // result after the lock is released without racing later writes.
                return _failedActions.Values.ToList();
            }
        }

        public void RemoveAction(Guid actionGuid)
        {
            lock (_instanceLock)
            {
                _failedActions.Remove(actionGuid);
            }
        }
    }
}
