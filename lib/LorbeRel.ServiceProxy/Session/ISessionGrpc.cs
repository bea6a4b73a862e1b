/*
 * IPC contract to generate or fetch a session GUID, optionally the one for a connection.
 */
using System;
using System.Threading.Tasks;
using Melranex.Communication.Ipc.Annotations;

namespace LorbeRel.ServiceProxy.Session
{
    public interface ISessionGrpc : IGrpcServiceBuilder
    {
        Task<Guid> GenerateGuid(bool isConnection = false);
        Task<Guid> GetSession(bool isConnection = false);
    }
}
