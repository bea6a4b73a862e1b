// Stand-in for the IPv6/LWF driver interface.
using Melranex.Marshall.IOCTL;

namespace Melranex.Marshall.Core
{
    public interface IMelranexLwf
    {
        void ChangeIPv6Status(IPV6 status);
    }
}
