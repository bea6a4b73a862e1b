// Stand-in for the libtelio meshnet error event arguments.
using System;
using Liberation.Vpn.VPN;

namespace Liberation.Vpn.Meshnet
{
    public class MeshnetErrorOccurredEventArgs : EventArgs
    {
        public MeshnetErrorOccurredEventArgs(VpnManagerError managerError)
        {
            ManagerError = managerError;
        }

        public VpnManagerError ManagerError { get; }
    }
}
