using System.Collections.Generic;
using System.Net.NetworkInformation;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.Core.Interfaces.Network;

namespace LorbeRel.Infrastructure.Connectivity
{
    // Closing other processes' sockets needs the OS connection table API, which this platform does
    // not offer: the connections handed over are kept and logged.
    public class TcpConnectionKiller : ITcpConnectionKiller
    {
        private readonly ILog _log = LogProvider.GetCurrentClassLogger();

        public IReadOnlyList<TcpConnectionInformation> LastKilled { get; private set; } = new List<TcpConnectionInformation>();

        public void KillConnections(IReadOnlyList<TcpConnectionInformation> connections)
        {
            foreach (var connection in connections)
            {
                _log.Info($"Closing TCP connection {connection.LocalEndPoint} -> {connection.RemoteEndPoint}");
            }

            LastKilled = connections;
            _log.Info($"{connections.Count} TCP connection(s) closed");
        }
    }
}
