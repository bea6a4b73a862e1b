/*
 * Keeps the local network block in line with the stored setting. At startup it reads the saved
 * flag and blocks or unblocks to match. SetLocalNetworkBlock saves a new value before applying it.
 * Both paths go through ToggleBlock, which chooses Block or Unblock on the LocalNetworkBlocker.
 */
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.Core.Contracts.Interfaces.Startup;
using LorbeRel.Service.Settings;
using System.Threading.Tasks;

namespace LorbeRel.Service.LocalNetworking
{
    public class LocalNetworkBlockSettingsManager : IAfterInit
    {
        private readonly LocalNetworkBlocker _localNetworkBlocker;
        private readonly ISettingsManager _settingsManager;
        private readonly ILog _log = LogProvider.GetCurrentClassLogger();

        public LocalNetworkBlockSettingsManager(
            LocalNetworkBlocker localNetworkBlocker,
            ISettingsManager settingsManager)
        {
            _localNetworkBlocker = localNetworkBlocker;
            _settingsManager = settingsManager;
        }

        public Task SetLocalNetworkBlock(bool enable)
        {
            // The setting is written before the block is applied, so if applying fails the stored
            // value still holds the request and OnAfterInit applies it again at the next startup.
            _settingsManager.SetLocalNetworkBlockSettings(enable);
            return ToggleBlock(enable);
        }

        private Task ToggleBlock(bool enable)
        {
            if (enable)
            {
                _log.Info("Blocking local network.");
                return _localNetworkBlocker.Block();
            }
            _log.Info("Unblocking local network.");
            return _localNetworkBlocker.Unblock();
        }

        public Task OnAfterInit()
        {
            // A false setting still calls Unblock at startup; on a new blocker the flag is false,
            // so this takes the legacy firewall path.
            var shouldLocalNetworkBeBlocked = _settingsManager.GetLocalNetworkBlockSettings();
            return ToggleBlock(shouldLocalNetworkBeBlocked);
        }
    }
}
