using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using LorbeRel.Core.Models.Vpn;
using LorbeRel.Resources.Properties;

namespace LorbeRel.Service.Vpn.Configs
{
    using Exceptions = LorbeRel.Resources.Properties.Exceptions;
    public class OpenVpnXmlConfig
    {
        /// <summary>
        /// Parsed once at construction, keeping the order of the input strings.
        /// </summary>
        private readonly IPAddress[] _ipAddresses;
        private readonly VpnProtocol _protocol;
        private readonly string _hostName;

        /// <summary>
        /// Single-address form. An empty host name, the default, leaves out the hostname element.
        /// </summary>
        public OpenVpnXmlConfig(string address, VpnProtocol vpnProtocol, string hostName = "") : this(
            new[] { address }, vpnProtocol, hostName)
        {
        }

        public OpenVpnXmlConfig(IEnumerable<string> addresses, VpnProtocol protocol, string hostName)
        {
            // ToArray forces parsing here. An unparsable address string throws FormatException
            // from IPAddress.Parse at construction, not at Read.
            _ipAddresses = addresses.Select(IPAddress.Parse).ToArray();
            _protocol = protocol;
            _hostName = hostName;
        }

        /// <summary>
        /// All work is synchronous, and the result is wrapped in a completed task.
        /// </summary>
        public async Task<string> Read()
        {
            var builder = new StringBuilder();

            builder.AppendLine("<?xml version=\"1.0\"?>");
            builder.AppendLine(
                $"<config xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">");
            AddIpAddresses(builder);
            AddLocalSettings(builder);
            AddHostName(builder);
            // An unsupported protocol throws NotSupportedException here. That is not a
            // LorbeRelCoreException, so in OpenVpnConfig it propagates instead of triggering the
            // fallback.
            builder.AppendLine($"  <technology identifier=\"{ParseProtocol(_protocol)}\" />");
            builder.AppendLine("</config>");

            return await Task.FromResult(builder.ToString());
        }

        /// <summary>
        /// An empty list produces a single self-closing element. Otherwise the output is an opening
        /// tag, one line per element from elementTransformer, then a closing tag. Two addresses
        /// therefore yield four lines.
        /// </summary>
        private static void WriteTemplated<T>(
            StringBuilder builder,
            string elementName, IList<T> elements,
            Func<T, string> elementTransformer)
        {
            if (!elements.Any())
            {
                builder.AppendLine($"  <{elementName} />");
                return;
            }

            builder.AppendLine($"  <{elementName}>");

            foreach (var element in elements)
            {
                builder.AppendLine(elementTransformer(element));
            }

            builder.AppendLine($"  </{elementName}>");
        }

        private void AddIpAddresses(StringBuilder builder)
        {
            WriteTemplated(builder, "ips", _ipAddresses,
                ipAddress =>
                    $"    <ip address=\"{ipAddress}\" version=\"{ParseAddressFamily(ipAddress.AddressFamily)}\" />");
        }

        private void AddLocalSettings(StringBuilder builder)
        {
            // The list is always empty, so the output is always the line "  <local />".
            WriteTemplated(builder, "local", new string[] { }, localSetting => $"    <setting>{localSetting}</setting>");
        }

        private void AddHostName(StringBuilder builder)
        {
            // Null, empty and whitespace-only host names all omit the hostname element entirely.
            if (string.IsNullOrWhiteSpace(_hostName))
            {
                return;
            }

            builder.AppendLine($"  <hostname>{_hostName}</hostname>");
        }

        /// <summary>
        /// Maps InterNetwork to 4 and InterNetworkV6 to 6. Any other family throws
        /// NotSupportedException.
        /// </summary>
        private static int ParseAddressFamily(AddressFamily family)
        {
            if (family == AddressFamily.InterNetwork)
            {
                return 4;
            }

            if (family == AddressFamily.InterNetworkV6)
            {
                return 6;
            }

            throw new NotSupportedException(string.Format(Exceptions.AddressFamilyNotSupportedInOvpnConfiguration,
                family));
        }

        /// <summary>
        /// Only the four OpenVPN variants have identifiers. Any other VpnProtocol value throws.
        /// </summary>
        private static string ParseProtocol(VpnProtocol protocol)
        {
            switch (protocol)
            {
                case VpnProtocol.OpenVpnUdp:
                    return "openvpn_udp";
                case VpnProtocol.OpenVpnTcp:
                    return "openvpn_tcp";
                case VpnProtocol.OpenVpnXorUDP:
                    return "openvpn_xor_udp";
                case VpnProtocol.OpenVpnXorTCP:
                    return "openvpn_xor_tcp";
                default:
                    throw new NotSupportedException(string.Format(Exceptions.ProtocolNotSupportedInOvpnConfiguration,
                        protocol));
            }
        }
    }
}
