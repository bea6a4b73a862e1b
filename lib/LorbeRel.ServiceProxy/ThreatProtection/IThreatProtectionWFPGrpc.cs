/*
 * IPC contract to enable the threat protection WFP rule, reporting success, and to disable it.
 */
using System.Threading.Tasks;
using Melranex.Communication.Ipc.Annotations;

namespace LorbeRel.ServiceProxy.ThreatProtection
{
    public interface IThreatProtectionWFPGrpc : IGrpcServiceBuilder
    {
        Task<bool> EnableThreatProtectionWFPRule();
        Task DisableThreatProtectionWFPRule();
    }
}
