// Stand-in for the VPN tunnel engine: a state machine over the per-protocol tunnel drivers that raises the engine's events and logs every call.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Melranex.Logging;
using Melranex.Logging.Abstractions;

namespace Liberation.Vpn.VPN
{
    public class VpnConnectionManager : IVpnConnectionManager
    {
        // The system resolver uses only the first three name servers of an adapter; more are
        // reported as an analytics event.
        private const int DnsHostsChunkSize = 3;

        // Used when the tunnel config does not name the address (OpenVPN gets it pushed by the server).
        private static readonly IPAddress DefaultTunnelIpv4 = IPAddress.Parse("10.8.0.2");

        private static readonly Regex AddressLine = new Regex(@"^\s*(?:Address\s*=|ifconfig(?:-ipv6)?\s)\s*(.+)$",
            RegexOptions.IgnoreCase | RegexOptions.Multiline);

        private static readonly string ProviderVersion = typeof(VpnConnectionManager).Assembly.GetName().Version?.ToString() ?? string.Empty;

        private readonly ILog _logger = LogProvider.GetCurrentClassLogger();
        private readonly SemaphoreSlim _lock = new SemaphoreSlim(1, 1);
        private readonly ConcurrentDictionary<string, IVpnManager> _vpnManagers =
            new ConcurrentDictionary<string, IVpnManager>(StringComparer.OrdinalIgnoreCase);
        private IVpnManager _activeManager;

        public event EventHandler<VpnStatusChangedEventArgs> StatusChanged;

        public event EventHandler<VpnErrorOccurredEventArgs> ErrorOccurred;

        public event EventHandler<VpnAnalyticsEventArgs> AnalyticsEventRaised;

        public VpnStatus VpnStatus { get; private set; } = new VpnStatus(VpnState.Disconnected, null, false, null);

        public void SetVpnManager(string vpnType, IVpnManager vpnManager)
        {
            _logger.Info($"VPN manager for {vpnType}: {vpnManager?.GetType().Name}");
            if (vpnManager != null)
            {
                _vpnManagers[vpnType] = vpnManager;
            }
        }

        public async Task Connect(VpnConnection connection)
        {
            _logger.Info($"Connect: type {connection.ConnectionVpnType}, config {connection.ConfigPath}, user '{connection.UserName}', DNS [{JoinDnsHosts(connection)}], exit node {connection.ExitNodeConnection}");
            await _lock.WaitAsync();
            try
            {
                if (!File.Exists(connection.ConfigPath))
                {
                    var error = new VpnManagerError(VpnManagerErrorType.ConfigNotFound,
                        $"VPN configuration file '{connection.ConfigPath}' does not exist");
                    _logger.Error(error.ErrorMessage);
                    ErrorOccurred?.Invoke(this, new VpnErrorOccurredEventArgs(error, connection, VpnStatus.State, ProviderVersion));
                    return;
                }

                var isReconnecting = VpnStatus.State != VpnState.Disconnected;
                if (isReconnecting)
                {
                    await StopTunnel(true);
                }

                _activeManager = _vpnManagers.GetOrAdd(connection.ConnectionVpnType ?? string.Empty, type => new VpnManager(type));
                Raise(new VpnStatus(VpnState.Connecting, connection, isReconnecting, null));
                await _activeManager.Start(connection);
                Raise(new VpnStatus(VpnState.Connected, connection, false, null));
                var assignedIpInformation = ReadAssignedIpInformation(connection.ConfigPath);
                Raise(new VpnStatus(VpnState.Protected, connection, false, assignedIpInformation));
                // Protected only announces the tunnel addresses: the established tunnel stays Connected.
                VpnStatus = new VpnStatus(VpnState.Connected, connection, false, assignedIpInformation);

                if (connection.DnsHosts != null && connection.DnsHosts.Length > DnsHostsChunkSize)
                {
                    _logger.Warn($"{connection.DnsHosts.Length} DNS hosts exceed the chunk of {DnsHostsChunkSize}");
                    AnalyticsEventRaised?.Invoke(this, new VpnAnalyticsEventArgs(LiberationVpnAnalyticsEventType.DnsExceededChunks, JoinDnsHosts(connection)));
                }
            }
            finally
            {
                _lock.Release();
            }
        }

        public async Task Disconnect()
        {
            _logger.Info($"Disconnect in state {VpnStatus.State}");
            await _lock.WaitAsync();
            try
            {
                if (VpnStatus.State != VpnState.Disconnected)
                {
                    await StopTunnel(false);
                }
            }
            finally
            {
                _lock.Release();
            }
        }

        private async Task StopTunnel(bool isReconnecting)
        {
            var connection = VpnStatus.Connection;
            Raise(new VpnStatus(VpnState.Disconnecting, connection, isReconnecting, null));
            if (_activeManager != null)
            {
                await _activeManager.Stop();
                _activeManager = null;
            }

            Raise(new VpnStatus(VpnState.Disconnected, connection, isReconnecting, null));
            VpnStatus = new VpnStatus(VpnState.Disconnected, null, false, null);
        }

        private void Raise(VpnStatus status)
        {
            VpnStatus = status;
            _logger.Info($"VPN state {status.State} (reconnecting {status.IsReconnecting}, IPv4 {status.AssignedIpInformation?.Ipv4IpAddress})");
            StatusChanged?.Invoke(this, new VpnStatusChangedEventArgs(status, ProviderVersion));
        }

        private static AssignedIpInformation ReadAssignedIpInformation(string configPath)
        {
            var ipv4 = DefaultTunnelIpv4;
            var ipv6 = IPAddress.IPv6None;
            var addresses = AddressLine.Matches(File.ReadAllText(configPath))
                .SelectMany(match => match.Groups[1].Value.Split(','))
                .Select(part => part.Trim().Split(' ', '/')[0])
                .Select(value => IPAddress.TryParse(value, out var address) ? address : null)
                .Where(address => address != null);
            foreach (var address in addresses)
            {
                if (address.AddressFamily == AddressFamily.InterNetwork)
                {
                    ipv4 = address;
                }
                else
                {
                    ipv6 = address;
                }
            }

            return new AssignedIpInformation(ipv4, ipv6);
        }

        private static string JoinDnsHosts(VpnConnection connection) =>
            string.Join(",", connection.DnsHosts ?? Array.Empty<string>());
    }
}
