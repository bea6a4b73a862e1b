// Stand-in for the packet NAT engine's client rights entity.
namespace LorbeRel.Nat.Entities
{
    public class ClientRights
    {
        public bool LocalNetworkAccess { get; set; }

        public override string ToString() => $"LocalNetworkAccess={LocalNetworkAccess}";
    }
}
