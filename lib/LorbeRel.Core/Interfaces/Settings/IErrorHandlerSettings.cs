using System;
using System.Threading.Tasks;
using LorbeRel.Core.Errors;

namespace LorbeRel.Core.Interfaces.Settings
{
    public interface IErrorHandlerSettings
    {
        bool CanSendAnonymousData { get; }

        string DeviceId { get; }

        string UpdateChannel { get; }

        Task<KnownExceptions[]> GetCrashReportingIgnoredExceptions();

        Task<KnownExceptions[]> GetAnalyticsIgnoredExceptions();

        Task<KnownExceptions[]> GetLibMooseIgnoredExceptions();

        Task<TimeSpan> GetBugsnagCrashReportingTimeout();

        Task<int> GetBugsnagCrashReportingThresholdCount();
    }
}
