using System;
using System.Threading.Tasks;

namespace LorbeRel.Core.PeriodicTasks
{
    public interface IPeriodicTask
    {
        void Start(Func<Task> action, bool scheduleStartImmediately = false);
    }
}
