/*
 * Supplies error-handler settings from two sources. The three properties query the settings
 * manager on every access and keep no copy, while the task-returning methods forward to the remote
 * config settings and hand back their tasks unchanged.
 */
using LorbeRel.Core.Errors;
using LorbeRel.Core.Interfaces.Settings;
using System;
using System.Threading.Tasks;

namespace LorbeRel.Service.Settings.ErrorHandler
{
    public class ServiceErrorHandlerSettings : IErrorHandlerSettings
    {
        private readonly ISettingsManager _settingsManager;
        private readonly IRemoteConfigSettings _remoteConfigSettings;

        public ServiceErrorHandlerSettings(ISettingsManager settingsManager, IRemoteConfigSettings remoteConfigSettings)
        {
            _settingsManager = settingsManager;
            _remoteConfigSettings = remoteConfigSettings;
        }

        /// <summary>
        /// Each get calls the settings manager again, so a value changed there is seen on the next
        /// read.
        /// </summary>
        public bool CanSendAnonymousData => _settingsManager.GetCanSendAnonymousData();

        public string DeviceId => _settingsManager.GetDeviceId();

        public string UpdateChannel => _settingsManager.GetUpdateChannel();

        /// <summary>
        /// Returns the remote task directly instead of awaiting it, so its completion and any
        /// failure pass straight to the caller.
        /// </summary>
        public Task<KnownExceptions[]> GetCrashReportingIgnoredExceptions()
        {
            return _remoteConfigSettings.GetBugsnagIgnoredExceptions();
        }

        public Task<KnownExceptions[]> GetAnalyticsIgnoredExceptions()
        {
            return _remoteConfigSettings.GetBugsnagIgnoredExceptions();
        }

        public Task<KnownExceptions[]> GetLibMooseIgnoredExceptions()
        {
            return _remoteConfigSettings.GetLibMooseIgnoredExceptions();
        }

        public Task<TimeSpan> GetBugsnagCrashReportingTimeout()
        {
            return _remoteConfigSettings.GetBugsnagCrashReportingTimeout();
        }

        public Task<int> GetBugsnagCrashReportingThresholdCount()
        {
            return _remoteConfigSettings.GetBugsnagCrashReportingThresholdCount();
        }
    }
}
