using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace LorbeRel.Core.Interfaces.Network
{
    public interface ITcpConnectionKiller
    {
        void KillConnections(IReadOnlyList<TcpConnectionInformation> connections);
    }
}
