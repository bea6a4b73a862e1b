// Stand-in for the OpenVPN management library's ManagementInterfaceDriver contract; registered only, the service calls none of it.
namespace Liberation.Vpn.OpenVpn.Management.Interfaces
{
    public interface IManagementInterfaceDriver
    {
    }
}
