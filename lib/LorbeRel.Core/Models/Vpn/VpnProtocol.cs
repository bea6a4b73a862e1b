namespace LorbeRel.Core.Models.Vpn
{
    public enum VpnProtocol
    {
        Udp,
        Tcp,
        OpenVpnUdp,
        OpenVpnTcp,
        OpenVpnXorUDP,
        OpenVpnXorTCP,
        MelranexLynx
    }
}
