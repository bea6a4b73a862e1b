/*
 * Exposes a SessionManager over RPC: GenerateGuid replaces the selected GUID and returns it, and
 * GetSession returns the current one.
 */
using Melranex.Communication.Ipc.Annotations;
using LorbeRel.ServiceProxy.Session;
using System;
using System.Threading.Tasks;

namespace LorbeRel.Service.Session
{
    [Rpc(Implementation = true)]
    public sealed class WinServiceSessionGrpc : ISessionGrpc
    {
        private readonly SessionManager _sessionManager;

        public WinServiceSessionGrpc(SessionManager sessionManager)
        {
            _sessionManager = sessionManager;
        }

        [Rpc]
        public async Task<Guid> GenerateGuid(bool isConnection = false)
        {
            // With isConnection false, the default, the session GUID is replaced and the
            // connection GUID stays as it was.
            return await Task.FromResult(_sessionManager.CreateNewGuid(isConnection));
        }

        [Rpc]
        public async Task<Guid> GetSession(bool isConnection = false)
        {
            return await Task.FromResult(_sessionManager.GetGuid(isConnection));
        }
    }
}
