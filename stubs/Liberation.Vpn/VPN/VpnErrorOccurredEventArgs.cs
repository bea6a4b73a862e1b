// Stand-in for the VPN tunnel engine's error event arguments.
using System;

namespace Liberation.Vpn.VPN
{
    public class VpnErrorOccurredEventArgs : EventArgs
    {
        public VpnErrorOccurredEventArgs(VpnManagerError managerError, VpnConnection connection, VpnState state, string vpnProviderVersion)
        {
            ManagerError = managerError;
            Connection = connection;
            State = state;
            VPNProviderVersion = vpnProviderVersion;
        }

        public VpnManagerError ManagerError { get; }

        public VpnConnection Connection { get; }

        public VpnState State { get; }

        public string VPNProviderVersion { get; }
    }
}
