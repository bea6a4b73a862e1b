/*
 * Lists the VPN technologies as an enum; OpenVpn is the default.
 */
namespace LorbeRel.Core.Vpn
{
    public enum VpnTechnology
    {
        OpenVpn,
        MelranexLynx
    }
}
