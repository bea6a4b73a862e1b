// Stand-in for the VPN tunnel engine's shut-down hook: closes an open tunnel before the service stops.
using System.Threading.Tasks;
using LorbeRel.Core.Contracts.Interfaces.Startup;
using Melranex.Logging;
using Melranex.Logging.Abstractions;

namespace Liberation.Vpn.VPN
{
    public class VpnConnectionManagerDeinitializer : IBeforeShutdown
    {
        private readonly ILog _logger = LogProvider.GetCurrentClassLogger();
        private readonly IVpnConnectionManager _vpnConnectionManager;

        public VpnConnectionManagerDeinitializer(IVpnConnectionManager vpnConnectionManager)
        {
            _vpnConnectionManager = vpnConnectionManager;
        }

        // First of the shut-down hooks (ascending weight), so the tunnel is down before the
        // protections that follow its state are lifted.
        public int Weight => -1;

        public async Task OnBeforeShutdown()
        {
            _logger.Info($"Shutting down in VPN state {_vpnConnectionManager.VpnStatus.State}");
            if (_vpnConnectionManager.VpnStatus.State != VpnState.Disconnected)
            {
                await _vpnConnectionManager.Disconnect();
            }
        }
    }
}
