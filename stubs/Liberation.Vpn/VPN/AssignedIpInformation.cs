// Stand-in for the VPN tunnel engine's addresses assigned to the tunnel adapter.
using System.Net;

namespace Liberation.Vpn.VPN
{
    public class AssignedIpInformation
    {
        public AssignedIpInformation(IPAddress ipv4IpAddress, IPAddress ipv6IpAddress)
        {
            Ipv4IpAddress = ipv4IpAddress;
            Ipv6IpAddress = ipv6IpAddress;
        }

        public IPAddress Ipv4IpAddress { get; }

        public IPAddress Ipv6IpAddress { get; }
    }
}
