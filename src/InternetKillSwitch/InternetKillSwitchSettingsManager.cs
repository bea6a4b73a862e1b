/*
 * Applies the stored internet kill switch settings through the kill switch manager and reapplies
 * them when the VPN or meshnet state changes. UpdateKillSwitch is the shared path. It loads the
 * settings when none are given. When the switch is both enabled and in full mode, it disables
 * internet, whitelisting the listed apps and the current adapter. Otherwise it enables internet.
 * The whitelisted adapter is a field shared by the handlers. It starts empty and is replaced with
 * the adapter description of the connection's VPN technology on each VPN status change, or of
 * MelranexLynx when meshnet is enabled. The meshnet handler is subscribed in the constructor. The
 * VPN handler is subscribed only in OnAfterInit, which then applies the settings once.
 */
using System.Threading.Tasks;
using Liberation.Vpn.VPN;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.Core.Contracts.Interfaces.Startup;
using LorbeRel.Service.KillSwitch;
using LorbeRel.Service.Settings;
using LorbeRel.Service.Settings.Models;
using LorbeRel.Service.Meshnet;
using System.Linq;
using LorbeRel.Service.Vpn.Configs;
using LorbeRel.Core.Vpn;

namespace LorbeRel.Service.InternetKillSwitch
{
    public class InternetKillSwitchSettingsManager : IAfterInit
    {
        private readonly ILog _log = LogProvider.GetCurrentClassLogger();
        
        private readonly IInternetKillSwitchManager _internetKillSwitchManager;
        private readonly ISettingsManager _settingsManager;
        private readonly IVpnConnectionManager _vpnConnectionManager;
        private readonly IWhitelistedAppsProvider _whitelistedAppProvider;
        private readonly IVpnConfigProvider _vpnConfigProvider;
        private readonly IMeshnetManagerService _meshnetManagerService;
        private string _whitelistedAdapter;

        public InternetKillSwitchSettingsManager(IInternetKillSwitchManager internetKillSwitchManager, 
            ISettingsManager settingsManager, 
            IVpnConnectionManager vpnConnectionManager,
            IWhitelistedAppsProvider whiteListedAppsProvider,
            IVpnConfigProvider vpnConfigProvider,
            IMeshnetManagerService meshnetManagerService)
        {
            _internetKillSwitchManager = internetKillSwitchManager;
            _settingsManager = settingsManager;
            _vpnConnectionManager = vpnConnectionManager;
            _whitelistedAppProvider = whiteListedAppsProvider;
            _vpnConfigProvider = vpnConfigProvider;
            _meshnetManagerService = meshnetManagerService;
            _whitelistedAdapter = string.Empty;
            // Subscribed at construction, so a meshnet event that arrives before OnAfterInit still
            // updates the adapter and reapplies the switch.
            _meshnetManagerService.MeshnetEnabled += UpdateKillSwitchOnMeshnetStatusChange;
        }
        
        private void UpdateKillSwitchOnMeshnetStatusChange(object sender, System.EventArgs e)
        {
            _whitelistedAdapter = _vpnConfigProvider.Get(VpnTechnology.MelranexLynx).AdapterDescription;

            UpdateKillSwitch(true);
        }

        private void UpdateKillSwitchOnVpnStatusChange(object sender, VpnStatusChangedEventArgs e)
        {
            _log.Info("Reapply killswitch event received. Current adapter: " + e.Status.Connection.ConnectionVpnType);
            // The adapter is updated on every status change. The switch itself is reapplied only
            // for the Connected and Disconnected states below.
            _whitelistedAdapter = _vpnConfigProvider.Get(e.Status.Connection.ConnectionVpnType).AdapterDescription;

            if (e.Status.State == VpnState.Connected)
            {
                _log.Info("Reapply killswitch for " + e.Status.Connection.ConnectionVpnType + " adapter");
                UpdateKillSwitch(true);
            }

            if (e.Status.State == VpnState.Disconnected)
            {
                var internetKillSwitchSettings = _settingsManager.GetInternetKillSwitchSettings();
                _log.Info("Reapply killswitch for AllowIncomingConnection false on disconnect");
                // On disconnect the switch is forcibly reapplied with incoming connections
                // disallowed, whatever the stored setting says.
                UpdateKillSwitch(true, internetKillSwitchSettings, true);
            }
        }

        public void SetInternetKillSwitch(InternetKillSwitchSettings settings)
        {
            var newSettings = settings;
            
            // Each app the provider reports is added to the given settings, and the result is
            // reassigned before the combined settings are saved.
            foreach (var app in _whitelistedAppProvider.GetWhitelistedApps())
            {
                newSettings = newSettings.AddWhiteListedApp(new AppInfo { Path = app });
            }
            // Saving before applying means later UpdateKillSwitch calls without settings read the
            // combined whitelist.
            _settingsManager.SetInternetKillSwitchSettings(newSettings);
            // Forced, so a switch that is already active picks up the new whitelist.
            UpdateKillSwitch(true, newSettings);
        }
        
        private void UpdateKillSwitch(bool forceUpdateKillSwitch = false, 
                                            InternetKillSwitchSettings settings = null,
                                            bool disableAllowIncomingConnection = false)
        {
            if (settings == null)
            {
                settings = _settingsManager.GetInternetKillSwitchSettings();
            }

            _log.Info("KillSwitch in " + (settings.FullMode ? "full mode" : "lite mode"));
            
            if (settings.IsEnabled && settings.FullMode)
            {
                var appsToWhitelist = settings.WhitelistApps.Select(el => el.Path).ToList();

                _log.Info("Disabling internet. Whitelisted apps: " + string.Join(", ", appsToWhitelist) +
                          ". Whitelisted Adapter: " + _whitelistedAdapter);
                
                // The returned Task is not awaited. The manager's DisableInternet does its work
                // synchronously before returning it.
                _internetKillSwitchManager.DisableInternet(appsToWhitelist, _whitelistedAdapter, 
                    forceUpdateKillSwitch, disableAllowIncomingConnection);

                return;
            }

            _log.Info("Enabling internet");
            // A disabled switch or lite mode both end here, leaving internet enabled.
            _internetKillSwitchManager.EnableInternet();
        }

        public void PauseKillSwitch()
        {
            _log.Info("Pausing internet kill switch");
            // Pausing only re-enables internet and leaves the stored settings unchanged, so
            // UnpauseKillSwitch can apply them again.
            _internetKillSwitchManager.EnableInternet();
        }

        public void UnpauseKillSwitch()
        {
            _log.Info("Unpausing internet kill switch");
            // Not forced, so if the switch is still active at the driver or firewall, it is not
            // reapplied.
            UpdateKillSwitch();
        }
        
        public Task OnAfterInit()
        {
            _vpnConnectionManager.StatusChanged += UpdateKillSwitchOnVpnStatusChange;

            // Applies the stored settings once, right after subscribing to VPN status changes.
            UpdateKillSwitch();

            return Task.CompletedTask;
        }
    }
}
