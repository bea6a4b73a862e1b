// Stand-in for the feature config library: how long fetched or cached values stay fresh.
using System;

namespace FeatureConfig.Core.Model
{
    public class ConfigSettings
    {
        public TimeSpan RefreshTimeSpan { get; set; } = TimeSpan.FromMinutes(5);
    }
}
