// Stand-in for the OpenVPN management-interface stream contract; registered only, the service calls none of it.
namespace Liberation.Vpn.OpenVpn.Management.Interfaces
{
    public interface IManagementStream
    {
    }
}
