// Stand-in for the packet-divert driver wrapper: IPv4/IPv6 address pair of an adapter.
using System.Net;

namespace Liberation.PacketDivert.Models
{
    public class IpAddressConfiguration
    {
        public IpAddressConfiguration(IPAddress ipv4Address, IPAddress ipv6Address)
        {
            Ipv4Address = ipv4Address;
            Ipv6Address = ipv6Address;
        }

        public IPAddress Ipv4Address { get; }

        public IPAddress Ipv6Address { get; }

        public override string ToString() => $"{Ipv4Address}/{Ipv6Address}";
    }
}
