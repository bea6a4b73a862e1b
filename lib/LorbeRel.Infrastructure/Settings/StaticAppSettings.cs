/*
 * Holds fixed application settings: the update channel and running application given at
 * construction, and a version read once from this assembly's metadata.
 */
using LorbeRel.Core.Enums;
using LorbeRel.Core.Interfaces.Settings;

namespace LorbeRel.Infrastructure.Settings
{
    public class StaticAppSettings : IStaticAppSettings
    {
        private readonly string _updateChannel;
        private readonly string _appVersion;

        public StaticAppSettings(string updateChannel, CurrentRunningApplication currentRunningApplication)
        {
            // A null channel becomes empty, so ChannelName does not hand out null.
            _updateChannel = updateChannel ?? string.Empty;
            CurrentRunningApplication = currentRunningApplication;
            _appVersion = typeof(StaticAppSettings).Assembly.GetName().Version?.ToString(3) ?? "0.0.0";
        }

        public CurrentRunningApplication CurrentRunningApplication { get; }

        public string ChannelName()
        {
            return _updateChannel;
        }

        public string AppVersion()
        {
            return _appVersion;
        }
    }
}
