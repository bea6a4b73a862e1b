// Stand-in for the OpenVPN management library's OpenVpnProcessHarness contract; registered only, the service calls none of it.
namespace Liberation.Vpn.OpenVpn.Management.Interfaces
{
    public interface IOpenVpnProcessHarness
    {
    }
}
