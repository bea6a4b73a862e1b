/*
 * IPC contract for reading stored service events, by type or unprocessed.
 */
using System.Threading.Tasks;

namespace LorbeRel.Service.Events
{
    public interface IEventsGrpc
    {
        Task<string[]> GetEvents(string eventType);

        Task<string[]> GetUnprocessedEvents();
    }
}
