/*
 * Holds an IFeatureConfig given at construction; it declares no other members and reads no values.
 */
using FeatureConfig.Abstractions;

namespace LorbeRel.FeatureConfig
{
    public class MeshnetServiceFeatureConfig
    {
        private readonly IFeatureConfig _featureConfig;

        public MeshnetServiceFeatureConfig(IFeatureConfig featureConfig)
        {
            _featureConfig = featureConfig;
        }
    }
}
