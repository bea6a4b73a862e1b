/*
 * IPC contract asking the service to restart after an update, reporting success.
 */
using System.Threading.Tasks;
using Melranex.Communication.Ipc.Annotations;

namespace LorbeRel.ServiceProxy.Restart
{
    public interface IRestartGrpc : IGrpcServiceBuilder
    {
        Task<bool> RestartAfterUpdate();
    }
}
