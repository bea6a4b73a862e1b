/*
 * Callback contract for Meshnet events: clients connecting or disconnecting by IP address, and
 * peer status changes.
 */
using System.Threading.Tasks;

namespace LorbeRel.ServiceProxy.Meshnet
{
    public interface IMeshnetEventsCallbackGrpc
    {
        Task OnClientConnectedGrpc(string clientIpAddress);
        Task OnClientDisconnectedGrpc(string clientIpAddress);
        Task PeerStatusChangedGrpc(MeshnetPeerStatusChanged peerStatus);
    }
}
