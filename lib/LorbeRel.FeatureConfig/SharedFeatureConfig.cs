using System.Threading.Tasks;
using FeatureConfig.Abstractions;
using LorbeRel.Core.Interfaces.FeatureConfig;

namespace LorbeRel.FeatureConfig
{
    public class SharedFeatureConfig : ISharedFeatureConfig
    {
        public const string NatEnabledKey = "nat_enabled";

        private readonly IFeatureConfig _featureConfig;

        public SharedFeatureConfig(IFeatureConfig featureConfig)
        {
            _featureConfig = featureConfig;
        }

        // Callers cast the result to bool, so a missing value reads as false.
        public Task<bool?> IsNatEnabled()
        {
            return _featureConfig.GetValue<bool?>(NatEnabledKey, false);
        }
    }
}
