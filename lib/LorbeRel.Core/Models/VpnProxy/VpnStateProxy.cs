namespace LorbeRel.Core.Models.VpnProxy
{
    // Same member names as the engine's VpnState, so the two map by name.
    public enum VpnStateProxy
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
