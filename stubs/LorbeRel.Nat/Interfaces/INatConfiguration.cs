// Stand-in for the packet NAT engine's running configuration interface.
using System.Net;

namespace LorbeRel.Nat.Interfaces
{
    public interface INatConfiguration
    {
        IPAddress[] Clients { set; }

        INatRouting Routing { get; }

        void Stop();

        void SetTargetDevice(bool isVpnOn);
    }
}
