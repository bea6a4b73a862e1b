/*
 * Hands out VPN managers from the injected creator. The OpenVPN request passes straight through,
 * while the lynx request awaits the Telio manager and pairs it with a library path and an
 * implementation type.
 */
using System.Threading.Tasks;
using Liberation.Vpn.VPN;
using LorbeRel.Core.Enums;

namespace LorbeRel.Service.Vpn
{
    public class VpnManagerProvider : IVpnManagerProvider
    {
        private readonly IVpnManagerCreator _vpnManagerCreator;

        public VpnManagerProvider(IVpnManagerCreator vpnManagerCreator)
        {
            _vpnManagerCreator = vpnManagerCreator;
        }

        public Task<IVpnManager> GetOpenVpnManager() => _vpnManagerCreator.GetOpenVpnManager();

        /// <summary>
        /// The path comes from a static member of the concrete VpnManagerCreator rather than from
        /// the injected interface, and the implementation type is always Telio.
        /// </summary>
        public async Task<(IVpnManager VpnManager, string AppPath, MelranexLynxImplementationType ImplementationType)> GetNordlynxManager() =>
            (await _vpnManagerCreator.GetTelioManager(), VpnManagerCreator.TelioLibraryPath, MelranexLynxImplementationType.Telio);
    }
}
