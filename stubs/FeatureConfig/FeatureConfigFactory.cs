// Stand-in for the feature config library: factory of file-backed configs.
using FeatureConfig.Abstractions;
using FeatureConfig.Core.Model;
using NLog;

namespace FeatureConfig
{
    internal class FeatureConfigFactory : IFeatureConfigFactory
    {
        private readonly IFileProvider _fileProvider;
        private readonly string _channel;
        private readonly string _cacheFolder;
        private readonly ConfigSettings _settings;
        private readonly Logger _logger;

        public FeatureConfigFactory(IFileProvider fileProvider, string channel, string cacheFolder, ConfigSettings settings, Logger logger)
        {
            _fileProvider = fileProvider;
            _channel = channel;
            _cacheFolder = cacheFolder;
            _settings = settings;
            _logger = logger;
        }

        public IFeatureConfig Create(string configName)
        {
            return new FileBackedFeatureConfig(configName, _channel, _fileProvider, _cacheFolder, _settings.RefreshTimeSpan, _logger);
        }
    }
}
