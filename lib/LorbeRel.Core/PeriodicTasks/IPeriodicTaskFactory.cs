using System;

namespace LorbeRel.Core.PeriodicTasks
{
    public interface IPeriodicTaskFactory
    {
        IPeriodicTask Create(TimeSpan interval);
    }
}
