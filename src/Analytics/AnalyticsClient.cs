/*
 * Starts analytics for the service in one call. InitializeClient passes the logging initializer
 * four values: the database path, the entry assembly version, a fixed app name and the production
 * flag from the settings provider. After that it sets the device context. Both provider values are
 * read when InitializeClient runs, not when the client is constructed.
 */
using Liberation.Configuration;
using LibMoose.LorbeRelApp.Interfaces;
using LorbeRel.Core.Interfaces.Settings.Analytics;

namespace LorbeRel.Service.Analytics
{
    public class AnalyticsClient
    {
        private readonly ILorbeRelAppLoggingInit _logger;
        private readonly ILorbeRelAppDeviceContextSetter _deviceContextSetter;
        private readonly IAnalyticsServiceSettingsProvider _analyticsServiceSettingsProvider;
        private readonly ISandboxAssembliesCacheProvider _assembliesCacheProvider;

        public AnalyticsClient(ILorbeRelAppLoggingInit logger,
                               ILorbeRelAppDeviceContextSetter deviceContextSetter,
                               IAnalyticsServiceSettingsProvider analyticsServiceSettingsProvider,
                               ISandboxAssembliesCacheProvider assembliesCacheProvider)
        {
            _logger = logger;
            _deviceContextSetter = deviceContextSetter;
            _analyticsServiceSettingsProvider = analyticsServiceSettingsProvider;
            _assembliesCacheProvider = assembliesCacheProvider;
        }

        public void InitializeClient()
        {
            // With the provider registered in SettingsModule, IsProd always returns true, so this
            // call always starts logging in production mode.
            _logger.Init(_analyticsServiceSettingsProvider.AnalyticsServiceDatabasePath,
                         _assembliesCacheProvider.EntryAssemblyVersion(),
                         "lorberel-service",
                         _analyticsServiceSettingsProvider.IsProd);

            // This runs only after Init returns; if Init throws, the device context is never set.
            _deviceContextSetter.Set();
        }
    }
}
