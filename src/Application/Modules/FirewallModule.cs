/*
 * Registers one Firewall instance built from fixed feature identities, plus the executable path
 * and a logging callback. Each identity pairs a GUID with a display name and a description.
 */
using System;
using Autofac;
using Liberation.Configuration;
using Liberation.Native.Firewall.Net;
using Melranex.Logging;

namespace LorbeRel.Service.Application.Modules
{
    internal class FirewallModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // The GUIDs are literals, not generated values, so every run constructs the firewall
            // with identical identities.
            var guids = new
            {
                FirewallIdentifier = new Guid("{9359AA0A-9DE9-45F0-97BC-82BEC339AD76}"),
                KillswitchRuleIdentifier = new Guid("{EBB5E4FC-8EB4-47A5-ABA1-E5B0066D6FA5}"),
                LocalNetworkRuleIdentifier = new Guid("{ED57CD69-8D80-47CA-B615-18484D12DA5B}"),
                DhcpRuleIdentifier = new Guid("{9656AA37-363F-4B29-8088-F45B3A3C291F}"),
                LeaksProtectionIdentifier = new Guid("{3D43FABE-A546-415E-86CC-62C983C0729E}"),
                IfacesLeaksProtectionIdentifier = new Guid("{04C2F922-B5DB-43A0-A159-46E6103E2665}"),
                WinFirewallLeakProtectionIdentifier = new Guid("{54075DAA-8B94-432C-BADD-4239EEF3CA61}"),
                MeshnetFirewallIdentifier = new Guid("{4948754e-7049-429b-8fb1-b686f5b31f94}")
            };

            // The lambda runs only when Firewall is first resolved; AsSelf and SingleInstance mean
            // consumers request Firewall itself and share that one instance. The arguments are
            // positional, so their order must match the Firewall constructor. Several identities
            // share the same description text, so only the GUID and name tell them apart. The
            // logging delegate looks up a logger on each call and writes the message at Info
            // level.
            builder.Register(c => new Firewall(
                    new FeatureIdentity(guids.FirewallIdentifier, "LorbeRel firewall", "Provides advanced security features"),
                    new FeatureIdentity(guids.KillswitchRuleIdentifier, "LorbeRel killswitch", "Blocks all network traffic"),
                    new FeatureIdentity(guids.LocalNetworkRuleIdentifier, "LorbeRel local network", "Controls local network visibility"),
                    new FeatureIdentity(guids.DhcpRuleIdentifier, "LorbeRel Dhcp", "Provides advanced security features"),
                    new FeatureIdentity(guids.LeaksProtectionIdentifier, "LorbeRel Leak protection", "Provides advanced security features"),
                    new FeatureIdentity(guids.IfacesLeaksProtectionIdentifier, "LorbeRel ifaces leak protection", "Provides advanced security features"),
                    new FeatureIdentity(guids.WinFirewallLeakProtectionIdentifier, "LorbeRel Windows firewall", "Provides advanced security features"),
                    new FeatureIdentity(guids.MeshnetFirewallIdentifier, "LorbeRel Meshnet Windows firewall", "Provides rules for LorbeRel Meshnet features"),
                    SandboxAssembliesCache.ExecutablePath,
                    log => LogProvider.GetCurrentClassLogger().Info(log)))
                .AsSelf()
                .SingleInstance();
        }
    }
}
