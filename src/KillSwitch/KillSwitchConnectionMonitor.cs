/*
 * Runs the kill switch when the VPN goes down. After startup it subscribes to the connection
 * manager's status events. Each event that reports a disconnected or disconnecting state outside a
 * reconnect asks the settings manager to terminate the configured apps, and that manager applies
 * its own enabled and pause checks.
 */
using Liberation.Vpn.VPN;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.Core.Contracts.Interfaces.Startup;
using System.Threading.Tasks;

namespace LorbeRel.Service.KillSwitch
{
    public class KillSwitchConnectionMonitor : IAfterInit
    {
        private readonly IVpnConnectionManager _vpnConnectionManager;
        private readonly KillSwitchSettingsManager _killSwitchSettingsManager;

        public KillSwitchConnectionMonitor(
            IVpnConnectionManager vpnConnectionManager,
            KillSwitchSettingsManager killSwitchSettingsManager)
        {
            _vpnConnectionManager = vpnConnectionManager;
            _killSwitchSettingsManager = killSwitchSettingsManager;
        }

        public Task OnAfterInit()
        {
            // Each call attaches the handler again, so calling this twice would make one status
            // event run the termination twice.
            _vpnConnectionManager.StatusChanged += TerminateAppsOnDisconnect;
            return Task.CompletedTask;
        }

        private void TerminateAppsOnDisconnect(object sender, VpnStatusChangedEventArgs e)
        {
            var isVpnDisconnected = e.Status.State == VpnState.Disconnected
                || e.Status.State == VpnState.Disconnecting;

            var isVpnReconnecting = e.Status.IsReconnecting;

            // Disconnecting counts as well as Disconnected, so apps can be killed before the
            // tunnel is fully down; for example, state Disconnecting with IsReconnecting true does
            // nothing.
            if (isVpnDisconnected && !isVpnReconnecting)
            {
                _killSwitchSettingsManager.TerminateAppsIfEnabled();
            }
        }
    }
}
