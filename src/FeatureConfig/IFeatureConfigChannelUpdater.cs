/*
 * Declares one operation that takes an update channel name as a plain string.
 */
namespace LorbeRel.Service.FeatureConfig
{
    public interface IFeatureConfigChannelUpdater
    {
        void SetUpdateChannels(string channel);
    }
}
