/*
 * Wires up the VPN connection stack. DNS hosts, two VPN config types, manager creation and lookup,
 * the connection manager, its proxy and an analytics listener are all registered as singletons. An
 * initializer and a deinitializer are created fresh on each resolve.
 */
using Autofac;
using Liberation.Vpn.VPN;
using LorbeRel.Core.Interfaces.Settings;
using LorbeRel.Core.Interfaces.Vpn;
using LorbeRel.Infrastructure.Dns;
using LorbeRel.Service.Vpn;
using LorbeRel.Service.Vpn.Configs;
using LorbeRel.Service.VpnService;
using LorbeRel.Shared.Extensions.Autofac;

namespace LorbeRel.Service.Application.Modules
{
    internal class VpnManagerModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.Singletons()
                   .Add<MelranexDnsHosts, IMelranexDnsHosts>(null, false, false, false)
                   .Add<OpenVpnConfig, IVpnConfig>(null, false, false, false)
                   .Add<MelranexLynxConfig, IVpnConfig>(null, false, false, false)
                   .Add<VpnManagerCreator, IVpnManagerCreator>(null, false, false, false)
                   .Add<VpnConnectionManagerProxy>(null, true, false, false)
                   .Add<VpnConfigProvider, IVpnConfigProvider>(null, false, false, false)
                   .Add<VpnManagerProvider, IVpnManagerProvider>(null, false, false, false)
                   .Add<LiberationAnalyticsListener>(null, false, false, true)
                   .Add<VpnConnectionManager, IVpnConnectionManager>(null, false, true, false);

            // Transient registration gives a new instance on every resolve, so no state carries
            // over from one use of these classes to the next.
            builder.Transients()
                   .Add<VpnConnectionManagerInitializer>(null, true, false, false)
                   .Add<VpnConnectionManagerDeinitializer>(null, true, false, false);
        }
    }
}
