// Stand-in for the IPv6/LWF driver: keeps the IPv6 state in memory and logs every call.
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using Melranex.Marshall.IOCTL;

namespace Melranex.Marshall.Core
{
    public class MelranexLwf : IMelranexLwf
    {
        private static readonly ILog Logger = LogProvider.GetCurrentClassLogger();

        public IPV6 Status { get; private set; } = IPV6.ENABLED;

        public void ChangeIPv6Status(IPV6 status)
        {
            Logger.Info($"ChangeIPv6Status({status}), was {Status}");
            Status = status;
        }
    }
}
