// Stand-in for the IPv6 switch of the network adapters: keeps the state in memory and logs (the host is not changed).
using Melranex.Logging;
using Melranex.Logging.Abstractions;

namespace Liberation.Network
{
    public class NetworkInterfaces
    {
        private readonly ILog _log = LogProvider.GetCurrentClassLogger();

        public bool IsIpv6Enabled { get; private set; } = true;

        public void EnableIPV6()
        {
            IsIpv6Enabled = true;
            _log.Info("EnableIPV6()");
        }

        public void DisableIPV6()
        {
            IsIpv6Enabled = false;
            _log.Info("DisableIPV6()");
        }
    }
}
