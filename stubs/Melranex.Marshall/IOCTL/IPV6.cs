// Stand-in for the IPv6/LWF driver's IPv6 switch values.
namespace Melranex.Marshall.IOCTL
{
    public enum IPV6
    {
        ENABLED,
        DISABLED
    }
}
