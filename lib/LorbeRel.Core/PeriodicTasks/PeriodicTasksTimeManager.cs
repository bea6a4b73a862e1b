using System;
using System.Collections.Generic;

namespace LorbeRel.Core.PeriodicTasks
{
    public class PeriodicTasksTimeManager
    {
        private readonly object _sync = new object();
        private readonly ITimesStorage _storage;
        private Dictionary<Guid, DateTime> _times;

        public PeriodicTasksTimeManager(ITimesStorage storage)
        {
            _storage = storage;
        }

        public DateTime? GetLastRunTime(Guid taskId)
        {
            lock (_sync)
            {
                return Times.TryGetValue(taskId, out var time) ? time : null;
            }
        }

        public void SetLastRunTime(Guid taskId, DateTime time)
        {
            lock (_sync)
            {
                Times[taskId] = time;
                _storage.SetPeriodicTasksTimes(new Dictionary<Guid, DateTime>(Times));
            }
        }

        // Loaded on first use: the settings behind the storage may not be ready at construction.
        private Dictionary<Guid, DateTime> Times =>
            _times ??= new Dictionary<Guid, DateTime>(_storage.GetPeriodicTasksTimes() ?? new Dictionary<Guid, DateTime>());
    }
}
