/*
 * Turns leak protection on and off as VPN status changes, preferring the packet divert leak block
 * and falling back to firewall leak protection when it throws. FixLeaks uses the status and any
 * VPN technology change to decide whether to enable, reapply or disable. _leaksExecuted,
 * _nDivertState and _currentVpnConfig carry what was applied between calls. A non-reconnecting
 * enable also turns IPv6 off through the lwf driver or the network interfaces, and disabling turns
 * it back on. Packet divert failures are logged and reported rather than thrown, and startup and
 * shutdown remove any leftover packet divert block.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Liberation.Network;
using Liberation.Vpn.VPN;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.Core.Contracts.Interfaces.Startup;
using LorbeRel.Core.Errors;
using LorbeRel.Core.Interfaces.ErrorHandling;
using LorbeRel.Core.Interfaces.Vpn;
using LorbeRel.Service.KillSwitch;
using LorbeRel.Service.Meshnet;
using LorbeRel.Service.NativeFirewall;
using LorbeRel.Service.Settings;
using Melranex.Marshall.IOCTL;
using Melranex.Marshall.Core;
using Liberation.Native.Firewall.Net;
using Liberation.PacketDivert;
using LorbeRel.Core.Models.VpnProxy;

namespace LorbeRel.Service.Security
{
    public partial class LeakGuard : IAfterInit, IAppEvent, IBeforeShutdown
    {
        /// <summary>
        /// Zero is passed as the adapter LUID to the firewall fallback.
        /// </summary>
        private const int AnyAdapterLuid = 0;
        private readonly INativeFirewall _firewall;
        private readonly NetworkInterfaces _networkInterfaces;
        private readonly ICrashReporting _crashReporting;
        private readonly IPacketDivertManager _packetDivertManager;
        private readonly IWhitelistedAppsProvider _whitelistedAppsProvider;
        private readonly IMelranexLwf _nordlwf;
        private readonly SettingsManager _settings;
        private readonly ILog _logger = LogProvider.GetCurrentClassLogger();
        /// <summary>
        /// Records which mechanism applied protection last: UsedNewNDivert after the packet divert
        /// block succeeds, UsedOldNDivertDriverException once the firewall fallback was used. It is
        /// not reset on disable.
        /// </summary>
        private NDivertStates _nDivertState;
        /// <summary>
        /// Last config passed to FixLeaks; used to detect a VPN technology change and reused by
        /// ReapplyLeakProtection.
        /// </summary>
        private IVpnConfig _currentVpnConfig;
        /// <summary>
        /// True after the enable branch of FixLeaks runs and false after the disable branch, so
        /// repeated Connecting or Connected statuses do not enable again.
        /// </summary>
        private bool _leaksExecuted;
        private readonly IDerpServersRepository _derpServersRepository;

        public LeakGuard(
            INativeFirewall firewall,
            NetworkInterfaces networkInterfaces,
            ICrashReporting crashReporting,
            IPacketDivertManager packetDivertManager,
            IWhitelistedAppsProvider whitelistedAppsProvider,
            SettingsManager settings,
            IMelranexLwf nordlwf,
            IDerpServersRepository derpServersRepository)
        {
            _firewall = firewall;
            _networkInterfaces = networkInterfaces;
            _crashReporting = crashReporting;
            _packetDivertManager = packetDivertManager;
            _whitelistedAppsProvider = whitelistedAppsProvider;
            _settings = settings;
            _nordlwf = nordlwf;
            _derpServersRepository = derpServersRepository;
        }

        /// <summary>
        /// vpnConfig must be non-null. A first Connecting call enables protection, and later
        /// Connected calls with the same technology do nothing. A technology change while enabled
        /// reapplies even if the state is Disconnected, because that branch is tested first. A
        /// Disconnected status with IsReconnecting true leaves everything in place.
        /// </summary>
        public async Task FixLeaks(VpnStatus status, IVpnConfig vpnConfig, bool useMelranexLwfDriver)
        {
            Stopwatch sw = Stopwatch.StartNew();

            // With no earlier config, the null-conditional yields null, which counts as a change
            // unless the new technology is itself null.
            var isVpnTechnologyChanged = _currentVpnConfig?.VpnTechnology != vpnConfig.VpnTechnology;
            
            var isVpnConnecting = status.State == VpnState.Connected || status.State == VpnState.Connecting;
            var isVpnDisconnected =
                status.State == VpnState.Disconnected && status.IsReconnecting == false;

            _currentVpnConfig = vpnConfig;

            // The driver flag only picks the IPv6 toggle; which leak blocking is used depends on
            // _nDivertState.
            var ipv6ToggleAction =
                useMelranexLwfDriver ? new Action<bool>(MelranexLwfIpv6Toggle) : LiberationIpv6Toggle;

            if (_leaksExecuted == false && isVpnConnecting)
            {
                await EnableLeakProtection(ipv6ToggleAction, status, vpnConfig);
                _leaksExecuted = true;
            }
            else if (_leaksExecuted && isVpnTechnologyChanged)
            {
                await ReapplyLeakProtection();
            }
            else if (isVpnDisconnected)
            {
                // Runs on each non-reconnecting disconnect, whether or not protection was enabled.
                DisableLeakProtection(ipv6ToggleAction);
                _leaksExecuted = false;
            }
            
            sw.Stop();
            _logger.Info($"FixLeaks took {sw.ElapsedMilliseconds}ms");
        }

        private Task CleanupLeakProtection()
        {
            _logger.Info("Cleaning up NDivert Leak protection");
            SafeDisableNDivertLeakBlock();

            return Task.CompletedTask;
        }

        /// <summary>
        /// Only reapplies the packet divert block, and only when it was the last mechanism used or
        /// reports itself enabled. A firewall fallback is left as it is, and with no config yet
        /// nothing happens.
        /// </summary>
        public Task ReapplyLeakProtection()
        {
            if (_currentVpnConfig != null && (_nDivertState == NDivertStates.UsedNewNDivert || SafeCheckLeakBlockEnabled()))
            {
                SafeReapplyLeakProtection(_currentVpnConfig);
            }

            return Task.CompletedTask;
        }

        private async Task EnableLeakProtection(
            Action<bool> ipv6ToggleAction,
            VpnStatus status,
            IVpnConfig vpnConfig)
        {
            // On a reconnecting status IPv6 is left as it is; only the leak block path runs.
            if (!status.IsReconnecting)
            {
                Stopwatch sw = Stopwatch.StartNew();
                ipv6ToggleAction.Invoke(false);
                sw.Stop();

                var actionsMs = sw.ElapsedMilliseconds;
                _logger.Info($"====== IPv6 disabled {actionsMs}ms");
            }

            await DnsAndInterfaceLeakProtectionEnable(status, vpnConfig);
        }
        
        private void DisableLeakProtection(Action<bool> ipv6ToggleAction)
        {
            Stopwatch sw = Stopwatch.StartNew();
            ipv6ToggleAction.Invoke(true);
            sw.Stop();

            var actionsMs = sw.ElapsedMilliseconds;
            _logger.Info($"====== IPv6 enabled {actionsMs}ms");


            DnsAndInterfaceLeakProtectionDisable();
        }

        /// <summary>
        /// Attaches the failing method's name and the current status of the lwf driver service,
        /// read through ServiceInstaller, to the report.
        /// </summary>
        private void ReportDetailedException(string methodInfoName, Exception ex)
        {
            _crashReporting.SendException(new LeakGuardException(
                ex.Message,
                ex,
                methodInfoName,
                ServiceInstaller.GetServiceStatus("nordlwf").ToString()));
        }

        private void LiberationIpv6Toggle(bool enable)
        {
            _logger.Info($"Calling {nameof(LiberationIpv6Toggle)} with parameter \"{enable}\"");

            if (enable)
            {
                this.SafeExecute<NetworkException>(() => { _networkInterfaces.EnableIPV6(); });
            }
            else
            {
                this.SafeExecute<NetworkException>(() => { _networkInterfaces.DisableIPV6(); });
            }
        }

        /// <summary>
        /// Each SafeExecute call guards IOCTLException around the driver request and is given a
        /// second delegate that does the same toggle through the network interfaces.
        /// </summary>
        private void MelranexLwfIpv6Toggle(bool enable)
        {
            _logger.Info($"Calling {nameof(MelranexLwfIpv6Toggle)} with parameter \"{enable}\"");
            
            if (enable)
            {
                this.SafeExecute<IOCTLException>(
                    () => { _nordlwf.ChangeIPv6Status(IPV6.ENABLED); },
                    () => { LiberationIpv6Toggle(true); });
            }
            else
            {
                this.SafeExecute<IOCTLException>(
                    () => { _nordlwf.ChangeIPv6Status(IPV6.DISABLED); },
                    () => { LiberationIpv6Toggle(false); });
            }
        }
        
        private void DnsAndInterfaceLeakProtectionDisable()
        {
            // When the packet divert block was in use or reports itself on, only that block is
            // removed and firewall leak protection is not touched; the early return keeps the two
            // paths apart.
            if (_nDivertState == NDivertStates.UsedNewNDivert || SafeCheckLeakBlockEnabled())
            {
                SafeDisableNDivertLeakBlock();
                return;
            }

            this.SafeExecute<FirewallException>(
                () => { _firewall.DisableLeakProtection(); });
        }

        private Task DnsAndInterfaceLeakProtectionEnable(VpnStatus status, IVpnConfig vpnConfig)
        {
            // An already active leak block is left as is, and _nDivertState is not updated on this
            // path.
            if (SafeCheckLeakBlockEnabled())
            {
                return Task.CompletedTask;
            }

            EnableLeakProtectionWithFallback(status, vpnConfig);

            return Task.CompletedTask;
        }

        private void EnableLeakProtectionWithFallback(VpnStatus status, IVpnConfig vpnConfig)
        {
            // Once the fallback has been used, later enables go straight to the firewall without
            // retrying packet divert; only a successful SafeReapplyLeakProtection moves the state
            // back.
            if (_nDivertState == NDivertStates.UsedOldNDivertDriverException)
            {
                EnableFallbackLeakBlockAndSetState(status, vpnConfig, NDivertStates.UsedOldNDivertDriverException);
                return;
            }

            try
            {
                EnableLeakBlockAndSetState(vpnConfig);
            }
            catch (Exception ex)
            {
                // Any exception from the packet divert call, not only driver errors, leads to a
                // report and the firewall fallback.
                HandleLeakBlockExceptions(ex);
                EnableFallbackLeakBlockAndSetState(status, vpnConfig, NDivertStates.UsedOldNDivertDriverException);
            }
        }

        private void HandleLeakBlockExceptions(Exception e)
        {
            // The split tunneling setting only chooses the exception type sent to crash reporting;
            // both carry the same message.
            bool isSplitTunnelingEnabled = _settings.GetSplitTunnelingSettings().SplitTunnelingEnabled;
            _logger.Error($"Failed to enable PacketDivert LeakBlock. Split tunneling enabled: {isSplitTunnelingEnabled}", e);

            if (isSplitTunnelingEnabled)
            {
                _crashReporting.SendException(new LeakGuardAndSplitException("Failed to enable PacketDivert LeakBlock", e));
                return;
            }

            _crashReporting.SendException(new LeakGuardException("Failed to enable PacketDivert LeakBlock", e));
        }

        private void EnableFallbackLeakBlockAndSetState(VpnStatus status, IVpnConfig vpnConfig, NDivertStates newNDivertState)
        {
            this.SafeExecute<FirewallException>(
                () => {
                    // status.Connection.Tag must be a VpnConnectionProxy; its ServerIp is passed
                    // as the whitelisted IP.
                    _firewall.EnableLeakProtection(
                        ((VpnConnectionProxy)status.Connection.Tag).ServerIp,
                        vpnConfig.AdapterDescription,
                        AnyAdapterLuid,
                        _derpServersRepository.Get(20));
                });

            _nDivertState = newNDivertState;
        }

        private void EnableLeakBlockAndSetState(IVpnConfig vpnConfig)
        {
            // The repository contributes at most 20 addresses, the same cap used for the fallback
            // and for reapplying.
            _packetDivertManager.EnableLeakBlock(
                _whitelistedAppsProvider.GetWhitelistedApps(),
                vpnConfig.AdapterDescription,
                _derpServersRepository.Get(20),
                _settings.GetAllowIncomingConnection());
            // Reached only if EnableLeakBlock did not throw, so the state names the packet divert
            // path only on success.
            _nDivertState = NDivertStates.UsedNewNDivert;
        }

        private void SafeDisableNDivertLeakBlock()
        {
            try
            {
                // A failed status check counts as disabled, so DisableLeakBlock is then skipped.
                if (SafeCheckLeakBlockEnabled())
                {
                    _packetDivertManager.DisableLeakBlock();
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to disable NDivert LeakBlock", ex);
                _crashReporting.SendException(new LeakGuardException("Failed to disable NDivert LeakBlock", ex));
            }
        }

        private bool SafeCheckLeakBlockEnabled()
        {
            try
            {
                return _packetDivertManager.IsLeakBlockEnabled();
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to check NDivert LeakBlock status", ex);
                _crashReporting.SendException(new LeakGuardException("Failed to check NDivert LeakBlock status", ex));
                // Returning false makes callers treat the block as off. Enable then attempts a
                // fresh setup, and disable falls back to the firewall unless the state says packet
                // divert was used.
                return false;
            }
        }

        private void SafeReapplyLeakProtection(IVpnConfig vpnConfig)
        {
            try
            {
                _packetDivertManager.ReapplyLeakBlock(
                    _whitelistedAppsProvider.GetWhitelistedApps(),
                    vpnConfig.AdapterDescription,
                    _derpServersRepository.Get(20),
                    _settings.GetAllowIncomingConnection());
                // On failure the state keeps its earlier value and the exception is only logged
                // and reported.
                _nDivertState = NDivertStates.UsedNewNDivert;
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to reapply NDivert LeakBlock", ex);
                _crashReporting.SendException(new LeakGuardException("Failed to reapply NDivert LeakBlock", ex));
            }
        }

        /// <summary>
        /// Startup and shutdown remove only a leftover packet divert block; IPv6, firewall rules
        /// and the fields are left untouched.
        /// </summary>
        public Task OnAfterInit() => CleanupLeakProtection();

        public Task OnBeforeShutdown() => CleanupLeakProtection();
    }
}
