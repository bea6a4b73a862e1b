using System;
using Liberation.Vpn.VPN;

namespace LorbeRel.Core.Errors
{
    public class TelioMeshnetException : Exception
    {
        public TelioMeshnetException(VpnManagerError error)
            : base(error?.ErrorMessage)
        {
        }
    }
}
