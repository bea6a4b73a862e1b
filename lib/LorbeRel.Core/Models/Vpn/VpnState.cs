namespace LorbeRel.Core.Models.Vpn
{
    // Same member names as the engine's VpnState, so the two map by name.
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
