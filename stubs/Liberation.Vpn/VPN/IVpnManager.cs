// Stand-in for the VPN tunnel engine's per-protocol tunnel driver contract.
using System.Threading.Tasks;

namespace Liberation.Vpn.VPN
{
    public interface IVpnManager
    {
        Task Start(VpnConnection connection);

        Task Stop();
    }
}
