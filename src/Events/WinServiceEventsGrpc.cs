/*
 * Serves the events contract over IPC from the shared events manager, wrapping its synchronous
 * results in completed tasks.
 */
using System.Threading.Tasks;
using Melranex.Communication.Ipc.Annotations;

namespace LorbeRel.Service.Events
{
    public sealed class WinServiceEventsGrpc : IGrpcService<IEventsGrpc>, IEventsGrpc
    {
        private readonly EventsManager _eventsManager;

        public WinServiceEventsGrpc(EventsManager eventsManager)
        {
            _eventsManager = eventsManager;
        }

        public Task<string[]> GetEvents(string eventType) => Task.FromResult(_eventsManager.GetEvents(eventType));

        /// <summary>
        /// Drains the queue, so the next call returns only events added since this one.
        /// </summary>
        public Task<string[]> GetUnprocessedEvents() => Task.FromResult(_eventsManager.TakeUnprocessedEvents());
    }
}
