// Stand-in for the feature config library: one named config (JSON object of key/values) of the current channel.
using System.Threading.Tasks;

namespace FeatureConfig.Abstractions
{
    public interface IFeatureConfig
    {
        void UpdateChannel(string channel);

        Task<T> GetValue<T>(string key, T defaultValue);

        Task Refresh();
    }
}
