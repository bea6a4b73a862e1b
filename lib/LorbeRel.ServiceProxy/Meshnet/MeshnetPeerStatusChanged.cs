/*
 * Payload for a peer status change: the peer's hostname and its VPN state, set at construction and
 * still settable afterwards.
 */
using LorbeRel.Core.Models.Vpn;

namespace LorbeRel.ServiceProxy.Meshnet
{
    public class MeshnetPeerStatusChanged
    {
        public MeshnetPeerStatusChanged(VpnState peerState, string hostname)
        {
            PeerState = peerState;
            Hostname = hostname;
        }

        public VpnState PeerState { get; set; }

        public string Hostname { get; set; }
    }
}
