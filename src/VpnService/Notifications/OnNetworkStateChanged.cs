/*
 * Event published with each new VPN state. IsVpnOn is true only for VpnState.Connected, so
 * connecting or failed states count as off.
 */
using LorbeRel.Core.Interfaces.Messaging;
using Liberation.Vpn.VPN;

namespace LorbeRel.Service.VpnService.Notifications
{
    public class OnNetworkStateChanged : IEvent
    {
        public VpnState VPNState { get; }

        public bool IsVpnOn => VPNState == VpnState.Connected;

        public OnNetworkStateChanged(VpnState vpnState)
        {
            VPNState = vpnState;
        }
    }
}
