/*
 * Handles settings requests over RPC by forwarding each one to a settings manager or to
 * ServiceInstaller. Kill switch, internet kill switch and local network block changes go to their
 * managers; device id, update channel, data sending and incoming connection go to SettingsManager;
 * and proxy objects pass through ProxyContractsMapper first. Most methods do their work
 * synchronously and end with an already-completed await, so the returned task finishes when the
 * call returns and carries any exception from the manager.
 */
using System.Threading.Tasks;
using Melranex.Communication.Ipc.Annotations;
using LorbeRel.Service.InternetKillSwitch;
using LorbeRel.Service.KillSwitch;
using LorbeRel.Service.LocalNetworking;
using LorbeRel.Service.Settings;
using LorbeRel.Service.VpnService;
using LorbeRel.ServiceProxy.Settings;
using LorbeRel.Shared;
using LorbeRel.Service.FeatureConfig;

namespace LorbeRel.Service.SettingsService
{
    [Rpc(Implementation = true)]
    public sealed class WinServiceSettingsGrpc : IGrpcService<ISettingsGrpc>, ISettingsGrpc
    {
        private readonly KillSwitchSettingsManager _killSwitchSettingsManager;
        private readonly InternetKillSwitchSettingsManager _internetKillSwitchSettingsManager;
        private readonly LocalNetworkBlockSettingsManager _localNetworkBlockSettingsManager;
        /// <summary>
        /// Converts RPC proxy settings to the service's own settings types before they reach the
        /// managers.
        /// </summary>
        private readonly ProxyContractsMapper _mapper;
        private readonly SettingsManager _settings;
        private readonly IFeatureConfigChannelUpdater _featureConfigChannelUpdater;

        public WinServiceSettingsGrpc(
            KillSwitchSettingsManager killSwitchSettingsManager,
            InternetKillSwitchSettingsManager internetKillSwitchSettingsManager,
            LocalNetworkBlockSettingsManager localNetworkBlockSettingsManager,
            ProxyContractsMapper mapper, SettingsManager settings,
            IFeatureConfigChannelUpdater featureConfigChannelUpdater)
        {
            _killSwitchSettingsManager = killSwitchSettingsManager;
            _internetKillSwitchSettingsManager = internetKillSwitchSettingsManager;
            _localNetworkBlockSettingsManager = localNetworkBlockSettingsManager;
            _mapper = mapper;
            _settings = settings;
            _featureConfigChannelUpdater = featureConfigChannelUpdater;
        }

        [Rpc]
        public async Task StopService(string serviceName)
        {
            ServiceInstaller.StopService(serviceName);
            await Task.CompletedTask;
        }

        [Rpc]
        public Task<bool> ChangeServiceStartType(string serviceName, bool autoStart)
        {
            return Task.FromResult(ServiceInstaller.ChangeStartType(serviceName, autoStart));
        }

        [Rpc]
        public async Task SetKillSwitch(KillSwitchSettingsProxy settings)
        {
            // Guard.NotNull runs before Map, so its check on settings comes ahead of the mapper
            // and the manager.
            Guard.NotNull(settings, nameof(settings));
            _killSwitchSettingsManager.SetKillSwitchSettings(_mapper.Map(settings));
            await Task.CompletedTask;
        }

        [Rpc]
        public async Task PauseKillSwitch()
        {
            _killSwitchSettingsManager.Pause();
            await Task.CompletedTask;
        }

        [Rpc]
        public async Task UnpauseKillSwitch()
        {
            _killSwitchSettingsManager.Unpause();
            await Task.CompletedTask;
        }

        [Rpc]
        public async Task SetDeviceId(string deviceId)
        {
            _settings.SetDeviceId(deviceId);
            await Task.CompletedTask;
        }

        [Rpc]
        public async Task SetUpdateChannel(string updateChannel)
        {
            // The channel is stored in SettingsManager first and then passed to the feature config
            // updater; if storing throws, the updater is not called.
            _settings.SetUpdateChannel(updateChannel);
            _featureConfigChannelUpdater.SetUpdateChannels(updateChannel);
            await Task.CompletedTask;
        }

        [Rpc]
        public async Task SetInternetKillSwitch(InternetKillSwitchSettingsProxy settings)
        {
            Guard.NotNull(settings, nameof(settings));
            // Follows the same shape as SetKillSwitch: check the proxy, map it to service
            // settings, and hand it to the manager.
            _internetKillSwitchSettingsManager.SetInternetKillSwitch(_mapper.Map(settings));
            await Task.CompletedTask;
        }

        [Rpc]
        public async Task SetLocalNetworkBlock(bool enable)
        {
            // Passes the flag straight through, with no proxy or mapping involved.
            _localNetworkBlockSettingsManager.SetLocalNetworkBlock(enable);
            await Task.CompletedTask;
        }

        [Rpc]
        public async Task SetCanSendAnonymousData(bool canSendAnonymousData)
        {
            _settings.SetCanSendAnonymousData(canSendAnonymousData);
            await Task.CompletedTask;
        }

        [Rpc]
        public async Task PauseInternetKillSwitch()
        {
            _internetKillSwitchSettingsManager.PauseKillSwitch();
            await Task.CompletedTask;
        }

        [Rpc]
        public async Task UnpauseInternetKillSwitch()
        {
            _internetKillSwitchSettingsManager.UnpauseKillSwitch();
            await Task.CompletedTask;
        }

        [Rpc]
        public async Task SetAllowIncomingConnection(bool allowIncomingConnection)
        {
            // Stores the flag through SettingsManager only; no other component is notified here.
            _settings.SetAllowIncomingConnection(allowIncomingConnection);
            await Task.CompletedTask;
        }
    }
}
