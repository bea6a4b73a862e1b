/*
 * Answers whether the tp_av_whitelisting_enabled flag is on by reading it from the injected
 * feature config, passing false as the default value to GetValue.
 */
using System.Threading.Tasks;
using FeatureConfig.Abstractions;
using LorbeRel.Core.Interfaces.FeatureConfig;

namespace LorbeRel.FeatureConfig
{
    public class LorbeRelServiceFeatureConfig : ILorbeRelServiceFeatureConfig
    {
        public const string TPAvWhiteListingKey = "tp_av_whitelisting_enabled";

        private readonly IFeatureConfig _featureConfig;

        public LorbeRelServiceFeatureConfig(IFeatureConfig featureConfig)
        {
            _featureConfig = featureConfig;
        }

        public Task<bool> IsTPAvWhiteListingEnabled()
        {
            return _featureConfig.GetValue(TPAvWhiteListingKey, false);
        }
    }
}
