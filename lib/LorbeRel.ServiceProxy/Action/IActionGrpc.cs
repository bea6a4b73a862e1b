/*
 * IPC service contract for storing, listing and removing actions, each held as JSON and keyed by a
 * GUID.
 */
using System;
using System.Threading.Tasks;
using Melranex.Communication.Ipc.Annotations;

namespace LorbeRel.ServiceProxy.Action
{
    public interface IActionGrpc : IGrpcServiceBuilder
    {
        Task UpsertAction(string actionJson, Guid actionGuid);
        Task<string[]> GetActions();
        Task RemoveAction(Guid actionGuid);
    }
}
