/*
 * IPC contract to connect with a given VPN connection, disconnect and read the current connection
 * status.
 */
using System.Threading.Tasks;
using LorbeRel.Core.Models.VpnProxy;
using Melranex.Communication.Ipc.Annotations;

namespace LorbeRel.ServiceProxy.Vpn
{
    public interface IVpnConnectionManagerGrpc : IGrpcServiceBuilder
    {
        Task Connect(VpnConnectionProxy connection);
        Task Disconnect();
        Task<VpnConnectionStatusProxy> GetCurrentConnection();
    }
}
