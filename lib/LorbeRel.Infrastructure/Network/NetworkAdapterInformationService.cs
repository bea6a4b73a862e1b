/*
 * Finds network adapters and describes them as NetworkAdapterInformation. Each lookup lists the
 * adapters that are up and not loopback, takes the first one its test accepts, and converts it; it
 * returns null when none matches. The main adapter must not be a VPN adapter, while the two VPN
 * lookups match an adapter's name or description against a constant from Consts.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using LorbeRel.Core.Common;
using LorbeRel.Core.Interfaces.Network;
using LorbeRel.Core.Models.NetworkAdapter;

namespace LorbeRel.Infrastructure.Network
{
    public class NetworkAdapterInformationService : INetworkAdapterInformationService
    {
        // The main adapter is a working one, not the VPN's, with an IPv4 address and a gateway.
        public NetworkAdapterInformation GetMainNetworkAdapterInformation()
        {
            // Any gateway counts, whatever its address family, but the adapter must have an IPv4
            // unicast address.
            return Find(a => !IsVpnAdapter(a)
                && a.GetIPProperties().UnicastAddresses.Any(u => u.Address.AddressFamily == AddressFamily.InterNetwork)
                && a.GetIPProperties().GatewayAddresses.Any());
        }

        public NetworkAdapterInformation GetVpnNetworkAdapterInformation()
        {
            return Find(a => Matches(a, Consts.OpenVpnAdapterDescription));
        }

        public NetworkAdapterInformation GetNordlynxNetworkAdapterInformation()
        {
            return Find(a => Matches(a, Consts.NordlynxAdapterName));
        }

        private static NetworkAdapterInformation Find(Func<NetworkInterface, bool> predicate)
        {
            // Adapters are taken in the order GetAllNetworkInterfaces gives them, so when two
            // adapters qualify, the one listed first wins.
            var adapter = ActiveAdapters().FirstOrDefault(predicate);
            return adapter == null ? null : ToInformation(adapter);
        }

        private static NetworkInterface[] ActiveAdapters()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(a => a.OperationalStatus == OperationalStatus.Up && a.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .ToArray();
        }

        private static bool IsVpnAdapter(NetworkInterface adapter)
        {
            // Tunnel-type adapters count as VPN even when their name matches neither constant,
            // which keeps them out of the main adapter search.
            return adapter.NetworkInterfaceType == NetworkInterfaceType.Tunnel
                || Matches(adapter, Consts.OpenVpnAdapterDescription)
                || Matches(adapter, Consts.NordlynxAdapterName);
        }

        private static bool Matches(NetworkInterface adapter, string nameOrDescription)
        {
            // This is an exact case-insensitive match, not a substring test: a description with an
            // added suffix such as ' #2' does not match.
            return string.Equals(adapter.Name, nameOrDescription, StringComparison.OrdinalIgnoreCase)
                || string.Equals(adapter.Description, nameOrDescription, StringComparison.OrdinalIgnoreCase);
        }

        private static NetworkAdapterInformation ToInformation(NetworkInterface adapter)
        {
            var addresses = adapter.GetIPProperties().UnicastAddresses.Select(u => u.Address).ToArray();
            // Ipv4Address is the first IPv4 unicast address, or null. Ipv6Address prefers the
            // first non-link-local IPv6 address and falls back to a link-local one only when no
            // other exists. So a link-local address listed before a global one is skipped.
            return new NetworkAdapterInformation
            {
                Description = adapter.Description,
                Type = ToType(adapter),
                Ipv4Address = addresses.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork),
                Ipv6Address = addresses.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetworkV6 && !a.IsIPv6LinkLocal)
                    ?? addresses.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetworkV6)
            };
        }

        private static NetworkAdapterType ToType(NetworkInterface adapter)
        {
            // Ethernet variants map to Ethernet, Wi-Fi to Wireless, the mobile broadband types to
            // Cellular, and Tunnel and Ppp to Virtual; any other type gives Unknown.
            switch (adapter.NetworkInterfaceType)
            {
                case NetworkInterfaceType.Ethernet:
                case NetworkInterfaceType.GigabitEthernet:
                case NetworkInterfaceType.FastEthernetT:
                case NetworkInterfaceType.FastEthernetFx:
                case NetworkInterfaceType.Ethernet3Megabit:
                    return NetworkAdapterType.Ethernet;
                case NetworkInterfaceType.Wireless80211:
                    return NetworkAdapterType.Wireless;
                case NetworkInterfaceType.Wman:
                case NetworkInterfaceType.Wwanpp:
                case NetworkInterfaceType.Wwanpp2:
                    return NetworkAdapterType.Cellular;
                case NetworkInterfaceType.Tunnel:
                case NetworkInterfaceType.Ppp:
                    return NetworkAdapterType.Virtual;
                default:
                    return NetworkAdapterType.Unknown;
            }
        }
    }
}
