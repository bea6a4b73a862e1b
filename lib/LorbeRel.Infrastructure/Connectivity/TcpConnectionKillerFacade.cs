/*
 * Picks the machine's established TCP connections whose local address equals a given adapter
 * address and passes them to ITcpConnectionKiller. Both public methods log which adapter is meant,
 * then share one Kill path. Kill does the lookup and the kill on a thread-pool thread.
 */
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.Core.Interfaces.Network;

namespace LorbeRel.Infrastructure.Connectivity
{
    public class TcpConnectionKillerFacade : ITcpConnectionKillerFacade
    {
        private readonly ILog _log = LogProvider.GetCurrentClassLogger();
        private readonly ITcpConnectionKiller _tcpConnectionKiller;

        public TcpConnectionKillerFacade(ITcpConnectionKiller tcpConnectionKiller)
        {
            _tcpConnectionKiller = tcpConnectionKiller;
        }

        public Task KillMainAdapterTcpConnections(IPAddress mainAdapterIpv4Address)
        {
            _log.Info($"Killing TCP connections of the main adapter {mainAdapterIpv4Address}");
            return Kill(mainAdapterIpv4Address);
        }

        public Task KillLeftoverExitNodeTcpConnections(IPAddress exitNodeAdapterIpv4Address)
        {
            _log.Info($"Killing leftover exit node TCP connections on {exitNodeAdapterIpv4Address}");
            return Kill(exitNodeAdapterIpv4Address);
        }

        private Task Kill(IPAddress address)
        {
            // Only Established connections are taken. Equals compares address families too, so an
            // IPv4 address does not match an IPv4-mapped IPv6 endpoint. The list is materialized
            // before it is handed over.
            return Task.Run(() => _tcpConnectionKiller.KillConnections(IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections()
                .Where(c => c.State == TcpState.Established && c.LocalEndPoint.Address.Equals(address))
                .ToList()));
        }
    }
}
