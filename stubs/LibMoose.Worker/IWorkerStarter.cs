// Stand-in for the analytics worker that sends stored events in batches.
namespace LibMoose.Worker
{
    public enum WorkerResult
    {
        Success,
        AlreadyStarted,
        NotStarted
    }

    public interface IWorkerStarter
    {
        WorkerResult StartWorker(string databasePath, string url, bool sendEvents, uint batchSize, uint interval);

        WorkerResult SetSendEvents(bool sendEvents);
    }
}
