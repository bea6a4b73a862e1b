// Stand-in for the VPN tunnel engine's status change event arguments.
using System;

namespace Liberation.Vpn.VPN
{
    public class VpnStatusChangedEventArgs : EventArgs
    {
        public VpnStatusChangedEventArgs(VpnStatus status, string vpnProviderVersion)
        {
            Status = status;
            VPNProviderVersion = vpnProviderVersion;
        }

        public VpnStatus Status { get; }

        public string VPNProviderVersion { get; }
    }
}
