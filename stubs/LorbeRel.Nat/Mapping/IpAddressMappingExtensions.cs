// Stand-in for the packet NAT engine's address conversion helpers.
using System;
using System.Net;
using System.Net.Sockets;
using LorbeRel.Nat.Entities;

namespace LorbeRel.Nat.Mapping
{
    public static class IpAddressMappingExtensions
    {
        public static Ip4 ToIp4(this IPAddress address)
        {
            if (address.AddressFamily != AddressFamily.InterNetwork)
            {
                throw new ArgumentException($"Not an IPv4 address: {address}", nameof(address));
            }

            var bytes = address.GetAddressBytes();
            return new Ip4((uint)(bytes[0] << 24 | bytes[1] << 16 | bytes[2] << 8 | bytes[3]));
        }
    }
}
