// Stand-in for the analytics worker: keeps its start parameters and send flag in memory and logs every call.
using Melranex.Logging;
using Melranex.Logging.Abstractions;

namespace LibMoose.Worker.Implementations
{
    public class WorkerStarter : IWorkerStarter
    {
        private readonly ILog _log = LogProvider.GetCurrentClassLogger();
        private readonly object _sync = new object();
        private bool _started;
        private bool _sendEvents;

        public WorkerResult StartWorker(string databasePath, string url, bool sendEvents, uint batchSize, uint interval)
        {
            lock (_sync)
            {
                _log.Info($"StartWorker(database: {databasePath}, url: {url}, sendEvents: {sendEvents}, batchSize: {batchSize}, interval: {interval})");
                if (_started)
                {
                    return WorkerResult.AlreadyStarted;
                }

                _started = true;
                _sendEvents = sendEvents;
                return WorkerResult.Success;
            }
        }

        public WorkerResult SetSendEvents(bool sendEvents)
        {
            lock (_sync)
            {
                _log.Info($"SetSendEvents({sendEvents}), worker started: {_started}, was: {_sendEvents}");
                if (!_started)
                {
                    return WorkerResult.NotStarted;
                }

                _sendEvents = sendEvents;
                return WorkerResult.Success;
            }
        }
    }
}
