using System;
using System.Threading.Tasks;
using LorbeRel.Core.Errors;

namespace LorbeRel.Service.Settings
{
    /// <summary>
    /// Provides RemoteConfig settings from remote configs.
    /// </summary>
    public interface IRemoteConfigSettings
    {
        /// <summary>
        /// Gets a value whether error should be ignored with format [tuple(Error type, error file or empty string if all error types should be ignored)]
        /// </summary>
        /// <returns>LibMooseIgnoredExceptions array with type and file contents </returns>
        Task<KnownExceptions[]> GetLibMooseIgnoredExceptions();

        /// <summary>
        /// Gets a value whether error should be ignored with format [tuple(Error type, error file or empty string if all error types should be ignored)]
        /// </summary>
        /// <returns>BugsnagIgnoredExceptions array with type and file contents </returns>
        Task<KnownExceptions[]> GetBugsnagIgnoredExceptions();
        /// <summary>
        /// Gets the BugSnag crash reporting timeout.
        /// </summary>
        /// <returns>Crash reporting timeout</returns>
        Task<TimeSpan> GetBugsnagCrashReportingTimeout();
        /// <summary>
        /// Gets count of errors with the same type within set timespan. After this count is reached, the error reporting is disabled.
        /// </summary>
        Task<int> GetBugsnagCrashReportingThresholdCount();
        /// <summary>
        /// Returns the analytics endpoint taken from remote config.
        /// </summary>
        Task<string> GetApplyticsUrl();
    }
}
