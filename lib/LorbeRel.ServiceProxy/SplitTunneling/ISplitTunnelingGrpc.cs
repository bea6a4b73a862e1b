/*
 * IPC contract to push split tunneling settings to the service and read back its current split
 * tunneling status.
 */
using System.Threading.Tasks;
using LorbeRel.Core.SplitTunneling;
using Melranex.Communication.Ipc.Annotations;

namespace LorbeRel.ServiceProxy.SplitTunneling
{
    public interface ISplitTunnelingGrpc : IGrpcServiceBuilder
    {
        Task SetSplitTunnelingSettings(SplitTunnelingSettingsProxy settings);
        Task<SplitTunnelingStatus> GetSplitTunnelingStatus();
    }
}
