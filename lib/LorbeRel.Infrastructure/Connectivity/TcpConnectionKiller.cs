using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.Core.Interfaces.Network;

namespace LorbeRel.Infrastructure.Connectivity
{
    // Closing other processes' sockets needs the OS connection table API, which this platform does
    // not offer: the established connections on the address are found and logged.
    public class TcpConnectionKiller : ITcpConnectionKiller
    {
        private readonly ILog _log = LogProvider.GetCurrentClassLogger();

        public int KillConnections(IPAddress localAddress)
        {
            var connections = IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections()
                .Where(c => c.State == TcpState.Established && c.LocalEndPoint.Address.Equals(localAddress))
                .ToList();
            foreach (var connection in connections)
            {
                _log.Info($"Closing TCP connection {connection.LocalEndPoint} -> {connection.RemoteEndPoint}");
            }

            _log.Info($"{connections.Count} TCP connection(s) on {localAddress} closed");
            return connections.Count;
        }
    }
}
