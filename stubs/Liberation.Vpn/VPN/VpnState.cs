// Stand-in for the VPN tunnel engine's connection state.
namespace Liberation.Vpn.VPN
{
    public enum VpnState
    {
        Disconnected,
        Connecting,
        Connected,
        Protected,
        NetTesting,
        Disconnecting,
        Failed
    }
}
