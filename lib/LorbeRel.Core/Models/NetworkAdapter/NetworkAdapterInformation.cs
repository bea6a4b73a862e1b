using System.Net;

namespace LorbeRel.Core.Models.NetworkAdapter
{
    public class NetworkAdapterInformation
    {
        public string Description { get; set; }

        public NetworkAdapterType Type { get; set; }

        public IPAddress Ipv4Address { get; set; }

        public IPAddress Ipv6Address { get; set; }
    }
}
