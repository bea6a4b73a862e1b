/*
 * Writes an [Interface] section with the key, address and optional DNS, then a [Peer] section that
 * routes all IPv4 traffic to the server.
 */
using System.Linq;
using System.Text;
using LorbeRel.Core.Models.Vpn;
using LorbeRel.Core.Models.VpnProxy;

namespace LorbeRel.Service.Vpn.Configs
{
    // Renders the tunnel config text of a MelranexLynx connection from its checked credentials.
    public class MelranexLynxConfigProvider
    {
        private const int DefaultPort = 51820;
        private const string DefaultAddress = "10.5.0.2/32";

        public string Create(VpnConnectionProxy connection, VpnCredentials credentials)
        {
            var builder = new StringBuilder();

            builder.AppendLine("[Interface]");
            // The keys are read without a fallback, unlike address and port, so their metadata
            // entries must be present.
            builder.AppendLine($"PrivateKey = {credentials.Metadata["private_key"]}");
            builder.AppendLine($"Address = {GetMetadata(credentials, "address", DefaultAddress)}");

            // The DNS line appears only when hosts exist, and two hosts are joined as "DNS = a,
            // b".
            if (connection.DnsHosts != null && connection.DnsHosts.Any())
            {
                builder.AppendLine($"DNS = {string.Join(", ", connection.DnsHosts)}");
            }

            builder.AppendLine();
            builder.AppendLine("[Peer]");
            builder.AppendLine($"PublicKey = {credentials.Metadata["public_key"]}");
            builder.AppendLine("AllowedIPs = 0.0.0.0/0");
            builder.AppendLine($"Endpoint = {connection.ServerIp}:{GetMetadata(credentials, "port", DefaultPort.ToString())}");

            return builder.ToString();
        }

        /// <summary>
        /// Missing, empty or whitespace-only values fall back to the default.
        /// </summary>
        private static string GetMetadata(VpnCredentials credentials, string key, string defaultValue) =>
            credentials.Metadata.TryGetValue(key, out var value) && !string.IsNullOrWhiteSpace(value) ? value : defaultValue;
    }
}
