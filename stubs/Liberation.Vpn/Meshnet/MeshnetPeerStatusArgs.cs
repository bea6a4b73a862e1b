// Stand-in for the libtelio meshnet peer status event arguments.
using System;
using Liberation.Vpn.VPN;

namespace Liberation.Vpn.Meshnet
{
    public class MeshnetPeerStatusArgs : EventArgs
    {
        public MeshnetPeerStatusArgs(VpnState peerState, string hostname)
        {
            PeerState = peerState;
            Hostname = hostname;
        }

        public VpnState PeerState { get; }

        public string Hostname { get; }
    }
}
