// Stand-in for the VPN tunnel engine's start-up hook: hands the per-protocol tunnel drivers to the connection manager.
using System.Threading.Tasks;
using LorbeRel.Core.Contracts.Interfaces.Startup;
using LorbeRel.Service.Vpn;
using Melranex.Logging;
using Melranex.Logging.Abstractions;

namespace Liberation.Vpn.VPN
{
    public class VpnConnectionManagerInitializer : IAfterInit
    {
        // Keys are the connection types the service passes in VpnConnection.ConnectionVpnType.
        private const string OpenVpnType = "OpenVpn";
        private const string MelranexLynxType = "MelranexLynx";

        private readonly ILog _logger = LogProvider.GetCurrentClassLogger();
        private readonly IVpnManagerProvider _vpnManagerProvider;
        private readonly VpnConnectionManager _vpnConnectionManager;

        public VpnConnectionManagerInitializer(IVpnManagerProvider vpnManagerProvider, VpnConnectionManager vpnConnectionManager)
        {
            _vpnManagerProvider = vpnManagerProvider;
            _vpnConnectionManager = vpnConnectionManager;
        }

        public async Task OnAfterInit()
        {
            _vpnConnectionManager.SetVpnManager(OpenVpnType, await _vpnManagerProvider.GetOpenVpnManager());
            var melranexLynx = await _vpnManagerProvider.GetNordlynxManager();
            _logger.Info($"MelranexLynx manager from '{melranexLynx.AppPath}', implementation {melranexLynx.ImplementationType}");
            _vpnConnectionManager.SetVpnManager(MelranexLynxType, melranexLynx.VpnManager);
        }
    }
}
