/*
 * Takes a VPN state and handles TCP connection killing for that state.
 */
using Liberation.Vpn.VPN;

namespace LorbeRel.Service.TcpConnectionsKiller
{
    public interface ITcpConnectionKillerFacadeManager
    {
        void HandleTcpKiller(VpnState state);
    }
}
