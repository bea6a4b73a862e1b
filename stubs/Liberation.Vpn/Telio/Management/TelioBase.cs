// Stand-in for the libtelio base: a virtual tunnel device index and the firewall permissions, kept in memory; logs every call.
using System.Collections.Concurrent;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Liberation.Vpn.Telio.Management.Interfaces;
using LorbeRel.Core.Interfaces.FeatureConfig;
using LorbeRel.Core.Interfaces.Settings.Analytics;
using Melranex.Logging;
using Melranex.Logging.Abstractions;

namespace Liberation.Vpn.Telio.Management
{
    public class TelioBase : ITelioBase
    {
        private readonly ILog _logger = LogProvider.GetCurrentClassLogger();
        private readonly ConcurrentDictionary<string, (string AppName, ushort Port)> _firewallRules =
            new ConcurrentDictionary<string, (string AppName, ushort Port)>();
        private int? _deviceIndex;

        public TelioBase(
            ITelioAnalytics telioAnalytics,
            ILorbeRelServiceFeatureConfig featureConfig,
            IAnalyticsServiceSettingsProvider analyticsServiceSettingsProvider)
        {
            _logger.Info($"TelioBase created with {telioAnalytics?.GetType().Name}, {featureConfig?.GetType().Name}, {analyticsServiceSettingsProvider?.GetType().Name}");
        }

        // The virtual tunnel device takes the first interface index after the existing adapters.
        public Task<int> GetDeviceIndex()
        {
            if (_deviceIndex == null)
            {
                _deviceIndex = NetworkInterface.GetAllNetworkInterfaces()
                    .Select(adapter => adapter.GetIPProperties().GetIPv4Properties()?.Index ?? 0)
                    .DefaultIfEmpty(0)
                    .Max() + 1;
            }

            _logger.Info($"GetDeviceIndex: {_deviceIndex}");
            return Task.FromResult(_deviceIndex.Value);
        }

        public Task SetFirewallPermissionForMelranexDrop(string appName, string ruleName, ushort port)
        {
            _logger.Info($"SetFirewallPermissionForMelranexDrop: app '{appName}', rule '{ruleName}', port {port}");
            _firewallRules[ruleName] = (appName, port);
            return Task.CompletedTask;
        }

        public Task DisableFirewallRule(string ruleName)
        {
            var removed = _firewallRules.TryRemove(ruleName, out _);
            _logger.Info($"DisableFirewallRule: rule '{ruleName}' (existed: {removed})");
            return Task.CompletedTask;
        }
    }
}
