using System.ComponentModel;

namespace LorbeRel.Core.Models.VpnProxy
{
    // The descriptions name the VpnTechnology whose config builder serves the protocol.
    public enum VpnProtocolProxy
    {
        [Description("OpenVpn")]
        OpenVpnUdp,

        [Description("OpenVpn")]
        OpenVpnTcp,

        [Description("OpenVpn")]
        OpenVpnXorUDP,

        [Description("OpenVpn")]
        OpenVpnXorTCP,

        [Description("MelranexLynx")]
        NordlynxTcp
    }
}
