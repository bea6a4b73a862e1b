using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Melranex.Logging;
using Melranex.Logging.Abstractions;

namespace LorbeRel.Core.PeriodicTasks
{
    public class PeriodicTask : IPeriodicTask
    {
        private static readonly ILog _log = LogProvider.GetCurrentClassLogger();

        private readonly TimeSpan _interval;
        private readonly PeriodicTasksTimeManager _timeManager;
        private Timer _timer;
        private Func<Task> _action;
        private Guid _id;

        public PeriodicTask(TimeSpan interval, PeriodicTasksTimeManager timeManager)
        {
            _interval = interval;
            _timeManager = timeManager;
        }

        public void Start(Func<Task> action, bool scheduleStartImmediately = false)
        {
            _action = action;
            _id = GetTaskId(action);

            var dueTime = scheduleStartImmediately ? TimeSpan.Zero : _interval;
            _log.Info($"Periodic task {_id} ({action.Method.DeclaringType?.Name}.{action.Method.Name}) starts in {dueTime}, interval {_interval}");

            _timer?.Dispose();
            // One-shot timer, re-armed after each run, so runs never overlap.
            _timer = new Timer(_ => Run(), null, dueTime, Timeout.InfiniteTimeSpan);
        }

        private async void Run()
        {
            try
            {
                _timeManager.SetLastRunTime(_id, DateTime.UtcNow);
                await _action();
            }
            catch (Exception e)
            {
                _log.Error($"Periodic task {_id} failed", e);
            }
            finally
            {
                try
                {
                    _timer?.Change(_interval, Timeout.InfiniteTimeSpan);
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }

        // The id follows the action's method, so a task keeps its run times across restarts.
        private static Guid GetTaskId(Func<Task> action)
        {
            var name = $"{action.Method.DeclaringType?.FullName}.{action.Method.Name}";
            return new Guid(MD5.HashData(Encoding.UTF8.GetBytes(name)));
        }
    }
}
