using LorbeRel.Core.Models.Vpn;

namespace LorbeRel.Service.Vpn.ConfigTemplate.Common
{
    public class TemplateCacheKeyByVpnProtocol
    {
        public TemplateCacheKeyByVpnProtocol(VpnProtocol protocol)
        {
            Value = $"openvpn-template-{TemplateName(protocol)}";
        }

        public string Value { get; }

        // One template per transport: the OpenVPN variants share the template of Udp or Tcp.
        public static string TemplateName(VpnProtocol protocol) =>
            protocol == VpnProtocol.Tcp || protocol == VpnProtocol.OpenVpnTcp || protocol == VpnProtocol.OpenVpnXorTCP
                ? "tcp"
                : "udp";
    }
}
