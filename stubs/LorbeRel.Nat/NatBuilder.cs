// Stand-in for the packet NAT engine: logs every call and reports clients as they are added or removed.
using LorbeRel.Nat.Entities;
using LorbeRel.Nat.Interfaces;
using LorbeRel.Nat.Mapping;

namespace LorbeRel.Nat
{
    public class NatBuilder : INatBuilder
    {
        public NatOptions Options { get; } = new NatOptions();

        public INatConfiguration Start(INatConfiguration previousConfiguration)
        {
            Log($"Start(previousConfiguration: {(previousConfiguration == null ? "null" : "set")})");
            previousConfiguration?.Stop();

            return new NatConfiguration(Options);
        }

        public void EnableAdapterRouting(string adapterIndex)
        {
            Log($"EnableAdapterRouting(adapterIndex: {adapterIndex})");
        }

        private void Log(string message) => NatConfiguration.Log(Options, MelranexLogLevel.Info, $"NatBuilder.{message}");
    }
}
