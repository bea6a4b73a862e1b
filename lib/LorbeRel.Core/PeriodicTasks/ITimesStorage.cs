using System;
using System.Collections.Generic;

namespace LorbeRel.Core.PeriodicTasks
{
    public interface ITimesStorage
    {
        IDictionary<Guid, DateTime> GetPeriodicTasksTimes();

        void SetPeriodicTasksTimes(IDictionary<Guid, DateTime> times);
    }
}
