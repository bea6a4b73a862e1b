// Stand-in for the feature config library: creates named configs sharing one environment and cache.
namespace FeatureConfig.Abstractions
{
    public interface IFeatureConfigFactory
    {
        IFeatureConfig Create(string configName);
    }
}
