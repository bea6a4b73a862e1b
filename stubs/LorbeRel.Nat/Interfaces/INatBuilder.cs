// Stand-in for the packet NAT engine's builder interface.
using LorbeRel.Nat.Entities;

namespace LorbeRel.Nat.Interfaces
{
    public interface INatBuilder
    {
        NatOptions Options { get; }

        INatConfiguration Start(INatConfiguration previousConfiguration);

        void EnableAdapterRouting(string adapterIndex);
    }
}
