/*
 * Passes one update-channel name to every feature config it was given, calling UpdateChannel on
 * each in array order. An empty array does nothing.
 */
using FeatureConfig.Abstractions;

namespace LorbeRel.Service.FeatureConfig
{
    public class FeatureConfigChannelUpdater : IFeatureConfigChannelUpdater
    {
        private readonly IFeatureConfig[] _featureConfigs;

        public FeatureConfigChannelUpdater(IFeatureConfig[] featureConfigs)
        {
            _featureConfigs = featureConfigs;
        }

        public void SetUpdateChannels(string channel)
        {
            foreach (var featureConfig in _featureConfigs)
            {
                featureConfig.UpdateChannel(channel);
            }
        }
    }
}
