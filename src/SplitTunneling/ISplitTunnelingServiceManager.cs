using Liberation.Vpn.VPN;

namespace LorbeRel.Service.SplitTunneling
{
    /// <summary>
    /// Drives split tunnelling from VPN status.
    /// </summary>
    public interface ISplitTunnelingServiceManager
    {
        /// <summary>
        /// Applies split tunneling on given vpn status.
        /// </summary>
        /// <param name="vpnStatus">The Vpn Status.</param>
        void SplitTunnelingHandleVpnStatus(VpnStatus vpnStatus);
    }
}
