/*
 * IPC contract to start and stop the threat protection service.
 */
using System.Threading.Tasks;
using Melranex.Communication.Ipc.Annotations;

namespace LorbeRel.ServiceProxy.ThreatProtection
{
    public interface IThreatProtectionGrpc : IGrpcServiceBuilder
    {
        Task StartThreatProtectionService();
        Task StopThreatProtectionService();
    }
}
