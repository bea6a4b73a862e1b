/*
 * Builds a PeriodicTask for a given interval, handing each one the same PeriodicTasksTimeManager
 * received at construction, so all created tasks share it.
 */
using System;

namespace LorbeRel.Core.PeriodicTasks
{
    public class PeriodicTaskFactory : IPeriodicTaskFactory
    {
        private readonly PeriodicTasksTimeManager _timeManager;

        public PeriodicTaskFactory(PeriodicTasksTimeManager timeManager)
        {
            _timeManager = timeManager;
        }

        public IPeriodicTask Create(TimeSpan interval)
        {
            return new PeriodicTask(interval, _timeManager);
        }
    }
}
