// Stand-in for the OpenVPN management library's OpenVpnProcessHarness; registered only, the service calls none of it.
using Liberation.Vpn.OpenVpn.Management.Interfaces;

namespace Liberation.Vpn.OpenVpn.Management
{
    public class OpenVpnProcessHarness : IOpenVpnProcessHarness
    {
    }
}
