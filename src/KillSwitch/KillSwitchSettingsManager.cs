/*
 * Reads the stored kill switch settings and terminates every listed app through the process
 * terminator, logging each one, unless the settings are disabled or the switch is paused. The
 * pause flag lives only in memory on this instance, so a settings write does not clear it but a
 * new instance starts unpaused. SetKillSwitchSettings only forwards to the settings store.
 */
using Liberation.OS.Processing;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.Service.Settings;
using LorbeRel.Service.Settings.Models;
using AutoMapper;

namespace LorbeRel.Service.KillSwitch
{
    public class KillSwitchSettingsManager
    {
        private readonly ISettingsManager _settingsManager;
        private readonly ProcessTerminator _processTerminator;
        private readonly ILog _log = LogProvider.GetCurrentClassLogger();
        private readonly IMapper _mapper;

        /// <summary>
        /// Set by Pause and cleared by Unpause; while true, TerminateAppsIfEnabled returns without
        /// touching any process even when the stored setting is enabled.
        /// </summary>
        private bool _isPaused;

        public KillSwitchSettingsManager(ISettingsManager settingsManager, ProcessTerminator processTerminator, IMapper mapper)
        {
            _settingsManager = settingsManager;
            _processTerminator = processTerminator;
            _mapper = mapper;
        }

        public void TerminateAppsIfEnabled()
        {
            var killSwitchSettings = _settingsManager.GetKillSwitchSettings();
            // Settings are read again on every call, so a change saved through
            // SetKillSwitchSettings takes effect on the next disconnect.
            if (!killSwitchSettings.IsEnabled || _isPaused)
            {
                return;
            }

            foreach (var appInfo in killSwitchSettings.Apps)
            {
                // Each settings entry is copied into the process library's AppInfo. The app type
                // enum is converted by AutoMapper using the name-based map defined in
                // KillswitchAppTypeProfile.
                _processTerminator.Terminate(new Liberation.OS.Processing.AppInfo(appInfo.Name, appInfo.Path, appInfo.StartupArgs,
                    _mapper.Map<AppType>(appInfo.AppType)));

                _log.Info($"Killswitch killed ({appInfo.AppType}) {appInfo.Name} with args: {appInfo.StartupArgs}");
            }
        }

        public void SetKillSwitchSettings(KillSwitchSettings killSwitchSettings)
        {
            _settingsManager.SetKillSwitchSettings(killSwitchSettings);
        }

        public void Pause()
        {
            _log.Info("Pausing kill switch");
            _isPaused = true;
        }

        public void Unpause()
        {
            _log.Info("Unpausing kill switch");
            _isPaused = false;
        }
    }
}
