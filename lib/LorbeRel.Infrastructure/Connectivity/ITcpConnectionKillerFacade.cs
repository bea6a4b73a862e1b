/*
 * Contract for asynchronously killing the TCP connections of the main adapter or of an exit node
 * adapter, each identified by its IPv4 address.
 */
using System.Net;
using System.Threading.Tasks;

namespace LorbeRel.Infrastructure.Connectivity
{
    public interface ITcpConnectionKillerFacade
    {
        Task KillMainAdapterTcpConnections(IPAddress mainAdapterIpv4Address);

        Task KillLeftoverExitNodeTcpConnections(IPAddress exitNodeAdapterIpv4Address);
    }
}
