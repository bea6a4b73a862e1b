// Stand-in for the native firewall: keeps the rule state in memory and logs every call with its arguments.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Liberation.Native.Firewall.Net
{
    public class Firewall
    {
        private readonly Action<string> _log;
        private readonly object _sync = new object();
        private bool _dhcpEnabled = true;
        private bool _internetEnabled = true;
        private bool _localNetworkEnabled = true;
        private bool _leakProtectionEnabled;
        private bool _meshnetRulesEnabled;

        public Firewall(FeatureIdentity firewall, FeatureIdentity killswitchRule, FeatureIdentity localNetworkRule, FeatureIdentity dhcpRule,
            FeatureIdentity leaksProtection, FeatureIdentity ifacesLeaksProtection, FeatureIdentity winFirewallLeakProtection,
            FeatureIdentity meshnetFirewall, string executablePath, Action<string> log)
        {
            _log = log ?? (_ => { });
            var features = new[] { firewall, killswitchRule, localNetworkRule, dhcpRule, leaksProtection, ifacesLeaksProtection, winFirewallLeakProtection, meshnetFirewall };
            _log($"Firewall stand-in for {executablePath}: {string.Join(", ", features.Select(f => $"{f.Name} {f.Id}"))}");
        }

        public bool IsDhcpEnabled() => Read(nameof(IsDhcpEnabled), () => _dhcpEnabled);

        public void EnableDhcp() => Change(nameof(EnableDhcp), () => _dhcpEnabled = true);

        public void DisableDhcp() => Change(nameof(DisableDhcp), () => _dhcpEnabled = false);

        public bool IsInternetEnabled() => Read(nameof(IsInternetEnabled), () => _internetEnabled);

        public void EnableInternet() => Change(nameof(EnableInternet), () => _internetEnabled = true);

        public void DisableInternet(IEnumerable<string> whitelistedAppsExecutables, string whitelistedInterface) =>
            Change($"DisableInternet(apps: [{Join(whitelistedAppsExecutables)}], interface: {whitelistedInterface})", () => _internetEnabled = false);

        public bool IsLeakProtectionEnabled() => Read(nameof(IsLeakProtectionEnabled), () => _leakProtectionEnabled);

        public void EnableLeakProtection(string whitelistedIp, string allowedInterface, ulong currentAdapterLuid, IPAddress[] ipAddresses) =>
            Change($"EnableLeakProtection(ip: {whitelistedIp}, interface: {allowedInterface}, luid: {currentAdapterLuid}, addresses: [{Join(ipAddresses)}])",
                () => _leakProtectionEnabled = true);

        public void DisableLeakProtection() => Change(nameof(DisableLeakProtection), () => _leakProtectionEnabled = false);

        public bool IsLocalNetworkEnabled() => Read(nameof(IsLocalNetworkEnabled), () => _localNetworkEnabled);

        public void EnableLocalNetwork() => Change(nameof(EnableLocalNetwork), () => _localNetworkEnabled = true);

        public void DisableLocalNetwork() => Change(nameof(DisableLocalNetwork), () => _localNetworkEnabled = false);

        public void EnableMeshnetRules(string allowedInterface, ulong currentAdapterLuid, IPAddress[] whiteListIps) =>
            Change($"EnableMeshnetRules(interface: {allowedInterface}, luid: {currentAdapterLuid}, whitelist: [{Join(whiteListIps)}])",
                () => _meshnetRulesEnabled = true);

        public void DisableMeshnetRules() => Change(nameof(DisableMeshnetRules), () => _meshnetRulesEnabled = false);

        private static string Join<T>(IEnumerable<T> items) => items == null ? string.Empty : string.Join(", ", items);

        private bool Read(string call, Func<bool> value)
        {
            lock (_sync)
            {
                var result = value();
                _log($"Firewall.{call}() = {result}");
                return result;
            }
        }

        private void Change(string call, Action change)
        {
            lock (_sync)
            {
                change();
                _log($"Firewall.{call}: internet {_internetEnabled}, local network {_localNetworkEnabled}, dhcp {_dhcpEnabled}, leak protection {_leakProtectionEnabled}, meshnet rules {_meshnetRulesEnabled}");
            }
        }
    }
}
