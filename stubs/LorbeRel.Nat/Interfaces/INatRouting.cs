// Stand-in for the packet NAT engine's per-client routing rights interface.
using LorbeRel.Nat.Entities;

namespace LorbeRel.Nat.Interfaces
{
    public interface INatRouting
    {
        void SetClientsRights(Ip4 client, ClientRights rights);
    }
}
