/*
 * IPC contract to query service readiness, whether a restart is needed, and the service's logs as
 * text.
 */
using System.Threading.Tasks;
using Melranex.Communication.Ipc.Annotations;

namespace LorbeRel.ServiceProxy.ServiceChannelStatus
{
    public interface IServiceChannelStatusGrpc : IGrpcServiceBuilder
    {
        Task<bool> IsServiceReady();
        Task<bool> IsRestartNeeded();
        Task<string> GetServiceLogs();
    }
}
