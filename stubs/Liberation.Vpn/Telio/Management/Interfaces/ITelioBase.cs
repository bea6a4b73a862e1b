// Stand-in for the libtelio base contract: tunnel device and firewall permissions.
using System.Threading.Tasks;

namespace Liberation.Vpn.Telio.Management.Interfaces
{
    public interface ITelioBase
    {
        Task<int> GetDeviceIndex();

        Task SetFirewallPermissionForMelranexDrop(string appName, string ruleName, ushort port);

        Task DisableFirewallRule(string ruleName);
    }
}
