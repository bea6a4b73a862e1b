/*
 * Stores the per-task times for periodic tasks, keyed by task Guid, by passing the whole
 * dictionary to and from the settings manager, with no caching or merging of its own.
 */
using System;
using System.Collections.Generic;
using Melranex.Logging.Abstractions;
using LorbeRel.Core.PeriodicTasks;
using LorbeRel.Service.Settings;

namespace LorbeRel.Service.PeriodicTasks
{
    public class ServicePeriodicTasksTimesStorage : ITimesStorage
    {
        private readonly ISettingsManager _settings;

        public ServicePeriodicTasksTimesStorage(ISettingsManager settings)
        {
            _settings = settings;
        }

        public IDictionary<Guid, DateTime> GetPeriodicTasksTimes()
        {
            return _settings.GetPeriodicTasksTimes();
        }

        public void SetPeriodicTasksTimes(IDictionary<Guid, DateTime> times)
        {
            _settings.SetPeriodicTasksTimes(times);
        }
    }
}
