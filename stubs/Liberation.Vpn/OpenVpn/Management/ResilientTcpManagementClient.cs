// Stand-in for the OpenVPN management library's ResilientTcpManagementClient decorator; registered only, it holds the stream it wraps.
using Liberation.Vpn.OpenVpn.Management.Interfaces;

namespace Liberation.Vpn.OpenVpn.Management
{
    public class ResilientTcpManagementClient : IManagementStream
    {
        private readonly IManagementStream _inner;

        public ResilientTcpManagementClient(IManagementStream inner)
        {
            _inner = inner;
        }
    }
}
