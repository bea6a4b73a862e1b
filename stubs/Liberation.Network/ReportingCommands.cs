// Stand-in for the network library's diagnostics: a text report of the host's network interfaces.
using System.Linq;
using System.Net.NetworkInformation;

namespace Liberation.Network
{
    public static class ReportingCommands
    {
        public static string GetNetworkInterfacesStatus()
        {
            return string.Join("; ", NetworkInterface.GetAllNetworkInterfaces().Select(i =>
                $"{i.Name} ({i.NetworkInterfaceType}) {i.OperationalStatus} [{string.Join(", ", i.GetIPProperties().UnicastAddresses.Select(a => a.Address))}]"));
        }
    }
}
