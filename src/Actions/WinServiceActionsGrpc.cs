/*
 * Exposes the shared ActionsManager through an IPC service contract. Each call forwards straight
 * to the manager and finishes synchronously inside the returned task, so every IPC client works on
 * the same in-memory store.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Melranex.Communication.Ipc.Annotations;
using LorbeRel.ServiceProxy.Action;

namespace LorbeRel.Service.Actions
{
    public sealed class WinServiceActionsGrpc : IGrpcService<IActionGrpc>, IGrpcServiceBuilder, IActionGrpc
    {
        private readonly ActionsManager _actionsManager;

        public WinServiceActionsGrpc(ActionsManager actionsManager)
        {
            _actionsManager = actionsManager;
        }

        public async Task UpsertAction(string actionJson, Guid actionGuid)
        {
            _actionsManager.UpsertAction(actionJson, actionGuid);
        }

        public async Task<string[]> GetActions()
        {
            // ToArray turns the manager's snapshot list into the array the contract returns; an
            // empty store gives an empty array, not null.
            return _actionsManager.GetActions().ToArray();
        }

        public async Task RemoveAction(Guid actionGuid)
        {
            _actionsManager.RemoveAction(actionGuid);
            await Task.CompletedTask;
        }
    }
}
