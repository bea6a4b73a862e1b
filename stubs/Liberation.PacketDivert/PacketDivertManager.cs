// Stand-in for the packet-divert driver wrapper: keeps the active rule sets in memory and logs every call with its arguments.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Liberation.PacketDivert.Models;
using Melranex.Logging;
using Melranex.Logging.Abstractions;

namespace Liberation.PacketDivert
{
    public class PacketDivertManager : IPacketDivertManager
    {
        public const string DriverVersion = "1.0.0-standin";

        private const string InternetKillSwitch = "InternetKillSwitch";
        private const string LocalNetworkBlock = "LocalNetworkBlock";
        private const string MeshnetLayers = "MeshnetLayers";
        private const string LeakBlock = "LeakBlock";
        private const string TemporaryLeakBlock = "TemporaryLeakBlock";
        private const string SplitTunneling = "SplitTunneling";
        private const string ThreatProtectionWhitelist = "ThreatProtectionWhitelist";

        private readonly ILog _log = LogProvider.GetCurrentClassLogger();
        private readonly Dictionary<string, string> _rules = new Dictionary<string, string>();

        // Active rule set name -> the arguments it was applied with.
        public IReadOnlyDictionary<string, string> ActiveRules
        {
            get
            {
                lock (_rules)
                {
                    return new Dictionary<string, string>(_rules);
                }
            }
        }

        public bool IsInternetKillSwitchEnabled() => IsEnabled(InternetKillSwitch);

        public void EnableInternetKillSwitch(IEnumerable<string> whitelistedApps, string whitelistedInterface, IPAddress[] derpServers, bool allowIncomingConnection) =>
            Set(nameof(EnableInternetKillSwitch), InternetKillSwitch, Describe(whitelistedApps, whitelistedInterface, derpServers, allowIncomingConnection));

        public void ReapplyInternetKillSwitch(IEnumerable<string> whitelistedApps, string whitelistedInterface, IPAddress[] derpServers, bool allowIncomingConnection) =>
            Set(nameof(ReapplyInternetKillSwitch), InternetKillSwitch, Describe(whitelistedApps, whitelistedInterface, derpServers, allowIncomingConnection));

        public void DisableInternetKillSwitch() => Set(nameof(DisableInternetKillSwitch), InternetKillSwitch, null);

        public bool IsLocalNetworkBlockEnabled() => IsEnabled(LocalNetworkBlock);

        public void LocalNetworkBlockEnable() => Set(nameof(LocalNetworkBlockEnable), LocalNetworkBlock, string.Empty);

        public void LocalNetworkBlockDisable() => Set(nameof(LocalNetworkBlockDisable), LocalNetworkBlock, null);

        public bool IsMeshnetLayersEnabled() => IsEnabled(MeshnetLayers);

        public void MeshnetLayersReapply(string adapterName, IPAddress[] whiteList) =>
            Set(nameof(MeshnetLayersReapply), MeshnetLayers, $"adapter: {adapterName}, whitelist: [{Join(whiteList)}]");

        public void MeshnetLayersDisable() => Set(nameof(MeshnetLayersDisable), MeshnetLayers, null);

        public bool IsLeakBlockEnabled() => IsEnabled(LeakBlock);

        public void EnableLeakBlock(IEnumerable<string> whitelistedApps, string adapterDescription, IPAddress[] derpServers, bool allowIncomingConnection) =>
            Set(nameof(EnableLeakBlock), LeakBlock, Describe(whitelistedApps, adapterDescription, derpServers, allowIncomingConnection));

        public void ReapplyLeakBlock(IEnumerable<string> whitelistedApps, string adapterDescription, IPAddress[] derpServers, bool allowIncomingConnection) =>
            Set(nameof(ReapplyLeakBlock), LeakBlock, Describe(whitelistedApps, adapterDescription, derpServers, allowIncomingConnection));

        public void DisableLeakBlock() => Set(nameof(DisableLeakBlock), LeakBlock, null);

        public bool IsTemporaryLeakBlockEnabled() => IsEnabled(TemporaryLeakBlock);

        public void EnableTemporaryLeakBlock(IEnumerable<string> whitelistedApps, string adapterName, IPAddress[] derpServers, bool allowIncomingConnection) =>
            Set(nameof(EnableTemporaryLeakBlock), TemporaryLeakBlock, Describe(whitelistedApps, adapterName, derpServers, allowIncomingConnection));

        public void DisableTemporaryLeakBlock() => Set(nameof(DisableTemporaryLeakBlock), TemporaryLeakBlock, null);

        public string GetVersion()
        {
            _log.Info($"GetVersion() = {DriverVersion}");
            return DriverVersion;
        }

        public void EnableSplitTunneling(SplitTunnelingSettings settings) => Set(nameof(EnableSplitTunneling), SplitTunneling, settings?.ToString());

        public void DisableSplitTunneling() => Set(nameof(DisableSplitTunneling), SplitTunneling, null);

        public void Deinitialize()
        {
            lock (_rules)
            {
                _rules.Clear();
            }

            _log.Info("Deinitialize(): all rules removed");
        }

        public bool IsThreatProtectionFirewallWhitelistRuleEnabled() => IsEnabled(ThreatProtectionWhitelist);

        public void ThreatProtectionFirewallWhitelistRuleEnable(string appPath) =>
            Set(nameof(ThreatProtectionFirewallWhitelistRuleEnable), ThreatProtectionWhitelist, $"app: {appPath}");

        public void ThreatProtectionFirewallWhitelistRuleDisable() => Set(nameof(ThreatProtectionFirewallWhitelistRuleDisable), ThreatProtectionWhitelist, null);

        private static string Join<T>(IEnumerable<T> items) => items == null ? string.Empty : string.Join(", ", items);

        private static string Describe(IEnumerable<string> apps, string adapter, IPAddress[] derpServers, bool allowIncomingConnection) =>
            $"apps: [{Join(apps)}], adapter: {adapter}, derp servers: [{Join(derpServers)}], allow incoming: {allowIncomingConnection}";

        private bool IsEnabled(string rule)
        {
            bool enabled;
            lock (_rules)
            {
                enabled = _rules.ContainsKey(rule);
            }

            _log.Info($"Is {rule} enabled = {enabled}");
            return enabled;
        }

        // A null description removes the rule set.
        private void Set(string call, string rule, string description)
        {
            lock (_rules)
            {
                if (description == null)
                {
                    _rules.Remove(rule);
                }
                else
                {
                    _rules[rule] = description;
                }

                _log.Info($"{call}({description}); active: [{string.Join(", ", _rules.Keys.OrderBy(k => k))}]");
            }
        }
    }
}
