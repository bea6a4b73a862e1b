// Stand-in for the feature config library: fluent builder of the config factory.
using FeatureConfig.Abstractions;
using FeatureConfig.Core.Model;
using NLog;

namespace FeatureConfig
{
    public class FeatureConfigFactoryBuilder
    {
        private IFileProvider _fileProvider;
        private string _channel;
        private string _appVersion;
        private string _cacheFolder;
        private ConfigSettings _settings = new ConfigSettings();
        private Logger _logger;

        public FeatureConfigFactoryBuilder WithFileProvider(IFileProvider fileProvider)
        {
            _fileProvider = fileProvider;
            return this;
        }

        public FeatureConfigFactoryBuilder WithAppEnvironment(string channel, string appVersion)
        {
            _channel = channel;
            _appVersion = appVersion;
            return this;
        }

        public FeatureConfigFactoryBuilder WithFileBackedCache(string folderPath)
        {
            _cacheFolder = folderPath;
            return this;
        }

        public FeatureConfigFactoryBuilder WithConfigSettings(ConfigSettings settings)
        {
            _settings = settings;
            return this;
        }

        public FeatureConfigFactoryBuilder WithNLogLogger(Logger logger)
        {
            _logger = logger;
            return this;
        }

        public IFeatureConfigFactory Build()
        {
            var logger = _logger ?? LogManager.GetLogger("FeatureConfig");
            logger.Info($"Feature config factory: channel {_channel}, app version {_appVersion}, cache {_cacheFolder}, refresh {_settings.RefreshTimeSpan}");
            return new FeatureConfigFactory(_fileProvider, _channel, _cacheFolder, _settings, logger);
        }
    }
}
