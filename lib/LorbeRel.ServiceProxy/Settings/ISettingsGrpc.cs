/*
 * IPC contract for settings applied in the service: Windows service stop and start type, the two
 * kill switches with pause and unpause, device id, update channel, local network blocking,
 * anonymous data consent and incoming connections. Each pause call has a matching unpause call.
 */
using System.Threading.Tasks;
using Melranex.Communication.Ipc.Annotations;

namespace LorbeRel.ServiceProxy.Settings
{
    public interface ISettingsGrpc : IGrpcServiceBuilder
    {
        Task StopService(string serviceName);
        Task<bool> ChangeServiceStartType(string serviceName, bool autoStart);
        Task SetKillSwitch(KillSwitchSettingsProxy settings);
        Task PauseKillSwitch();
        Task UnpauseKillSwitch();
        Task SetDeviceId(string deviceId);
        Task SetUpdateChannel(string updateChannel);
        Task SetInternetKillSwitch(InternetKillSwitchSettingsProxy settings);
        Task SetLocalNetworkBlock(bool enable);
        Task SetCanSendAnonymousData(bool canSendAnonymousData);
        Task PauseInternetKillSwitch();
        Task UnpauseInternetKillSwitch();
        Task SetAllowIncomingConnection(bool allowIncomingConnection);
    }
}
