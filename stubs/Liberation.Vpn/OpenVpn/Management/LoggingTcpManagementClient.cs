// Stand-in for the OpenVPN management library's LoggingTcpManagementClient decorator; registered only, it holds the stream it wraps.
using Liberation.Vpn.OpenVpn.Management.Interfaces;

namespace Liberation.Vpn.OpenVpn.Management
{
    public class LoggingTcpManagementClient : IManagementStream
    {
        private readonly IManagementStream _inner;

        public LoggingTcpManagementClient(IManagementStream inner)
        {
            _inner = inner;
        }
    }
}
