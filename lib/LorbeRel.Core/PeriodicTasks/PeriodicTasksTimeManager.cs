/*
 * Stores each periodic task's last run time by task id in an ITimesStorage, and rewrites the whole
 * stored map on every update.
 */
using System;
using System.Collections.Generic;

namespace LorbeRel.Core.PeriodicTasks
{
    public class PeriodicTasksTimeManager
    {
        private readonly object _sync = new object();
        private readonly ITimesStorage _storage;

        public PeriodicTasksTimeManager(ITimesStorage storage)
        {
            _storage = storage;
        }

        public void SetLastRunTime(Guid taskId, DateTime time)
        {
            // Without the lock, two concurrent updates could both read the old map, and the second
            // write would drop the first one's entry.
            lock (_sync)
            {
                var times = new Dictionary<Guid, DateTime>(_storage.GetPeriodicTasksTimes() ?? new Dictionary<Guid, DateTime>());
                times[taskId] = time;
                _storage.SetPeriodicTasksTimes(times);
            }
        }
    }
}
