/*
 * Runs after start-up and refreshes every injected feature config in the background. All refreshes
 * start together. A failed refresh is logged as a warning and does not stop the others, and
 * OnAfterStartup returns at once without awaiting any of them.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FeatureConfig.Abstractions;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.Core.Contracts.Interfaces.Startup;

namespace LorbeRel.FeatureConfig
{
    public class FeatureConfigPreloader : IAfterStartup
    {
        private readonly ILog _log = LogProvider.GetCurrentClassLogger();
        private readonly IFeatureConfig[] _featureConfigs;

        public FeatureConfigPreloader(IFeatureConfig[] featureConfigs)
        {
            _featureConfigs = featureConfigs;
        }

        // Downloads may take long, so start-up does not wait for them.
        public Task OnAfterStartup()
        {
            // The combined task is discarded, but Preload catches every exception, so no fault is
            // left unobserved.
            _ = Task.WhenAll(_featureConfigs.Select(Preload));
            return Task.CompletedTask;
        }

        private async Task Preload(IFeatureConfig featureConfig)
        {
            try
            {
                await featureConfig.Refresh().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _log.Warn($"Feature config preload failed: {e.Message}");
            }
        }
    }
}
