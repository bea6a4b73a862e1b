// Stand-in for the crash-report upload client: uploads nothing, only logs.
using Liberation.Configuration;
using Melranex.Logging;
using Melranex.Logging.Abstractions;

namespace Liberation.Diagnostics.Core.CrashReporting
{
    public interface IBareBugsnagReporter
    {
    }

    public class BareBugsnagReporter : IBareBugsnagReporter
    {
        private readonly ILog _log = LogProvider.GetCurrentClassLogger();

        public BareBugsnagReporter(string apiKey, ISandboxAssembliesCacheProvider assembliesCacheProvider)
        {
            _log.Info($"Crash reporter ready (log only) for version {assembliesCacheProvider.EntryAssemblyVersion()}, api key set: {!string.IsNullOrEmpty(apiKey)}");
        }
    }
}
