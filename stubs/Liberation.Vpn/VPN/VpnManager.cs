// Stand-in for the VPN tunnel engine's per-protocol tunnel driver: keeps the running connection and logs every call.
using System.Threading.Tasks;
using Melranex.Logging;
using Melranex.Logging.Abstractions;

namespace Liberation.Vpn.VPN
{
    public class VpnManager : IVpnManager
    {
        private readonly ILog _logger = LogProvider.GetCurrentClassLogger();
        private readonly string _vpnType;
        private readonly string _appPath;
        private VpnConnection _connection;

        public VpnManager(string vpnType, string appPath = "")
        {
            _vpnType = vpnType;
            _appPath = appPath;
        }

        public Task Start(VpnConnection connection)
        {
            _logger.Info($"[{_vpnType}] Start tunnel (app '{_appPath}') with config {connection.ConfigPath}, user '{connection.UserName}', DNS [{string.Join(",", connection.DnsHosts ?? System.Array.Empty<string>())}], exit node {connection.ExitNodeConnection}");
            _connection = connection;
            return Task.CompletedTask;
        }

        public Task Stop()
        {
            _logger.Info($"[{_vpnType}] Stop tunnel with config {_connection?.ConfigPath}");
            _connection = null;
            return Task.CompletedTask;
        }
    }
}
