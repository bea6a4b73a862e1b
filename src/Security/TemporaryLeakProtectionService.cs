/*
 * Turns on a temporary packet divert leak block on request and removes it once the VPN reports
 * Connected or the service shuts down. _enabled records whether this instance turned the block on.
 * The state handler therefore only removes a block this instance created, while shutdown removes
 * any active block. Manager calls are wrapped so failures are logged and reported rather than
 * thrown.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Liberation.PacketDivert;
using Liberation.Vpn.VPN;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.Core.Contracts.Interfaces.Startup;
using LorbeRel.Core.Interfaces.ErrorHandling;
using LorbeRel.Service.KillSwitch;
using LorbeRel.Service.Meshnet;
using LorbeRel.Service.Settings;
using Consts = LorbeRel.Core.Common.Consts;

namespace LorbeRel.Service.Security;

public class TemporaryLeakProtectionService : ITemporaryLeakProtectionService, IBeforeShutdown, IAppEvent
{
    private readonly IPacketDivertManager _packetDivertManager;
    private readonly IWhitelistedAppsProvider _whitelistedAppsProvider;
    private readonly ICrashReporting _crashReporting;
    private readonly SettingsManager _settings;
    private readonly IDerpServersRepository _derpServersRepository;
    private readonly ILog _log = LogProvider.GetCurrentClassLogger();
    /// <summary>
    /// Set only by a successful enable here, and cleared by a disable that finds the block off or
    /// removes it.
    /// </summary>
    private bool _enabled;

    public TemporaryLeakProtectionService(IPacketDivertManager packetDivertManager, IWhitelistedAppsProvider whitelistedAppsProvider,
        ICrashReporting crashReporting, SettingsManager settings, IDerpServersRepository derpServersRepository)
    {
        _packetDivertManager = packetDivertManager;
        _whitelistedAppsProvider = whitelistedAppsProvider;
        _crashReporting = crashReporting;
        _settings = settings;
        _derpServersRepository = derpServersRepository;
    }

    public void TemporaryLeakProtectionVpnStateHandler(VpnState vpnState)
    {
        // Other states, and a Connected state when this instance did not enable the block, leave
        // the block in place.
        if (_enabled && vpnState == VpnState.Connected)
        {
            DisableTemporaryLeakProtection();
        }
    }

    public void EnableTemporaryLeakProtection(string[] additionalWhitelistedApps)
    {
        try
        {
            // A block that is already on is left alone and _enabled keeps its value, so the
            // Connected handler removes it only if this instance enabled it earlier.
            if (_packetDivertManager.IsTemporaryLeakBlockEnabled())
            {
                return;
            }

            // Extra apps come first, followed by the provider's list; a null array makes Concat
            // throw, which the catch below logs and reports.
            var whitelistedApps = additionalWhitelistedApps.Concat(_whitelistedAppsProvider.GetWhitelistedApps());
            _packetDivertManager.EnableTemporaryLeakBlock(whitelistedApps, Consts.NordlynxAdapterName,
                _derpServersRepository.Get(20), _settings.GetAllowIncomingConnection());

            _enabled = true;
        }
        catch (Exception e)
        {
            _log.Error("Failed to Enable TemporaryLeakBlock", e);
            _crashReporting.SendException(e);
        }
    }

    public Task OnBeforeShutdown()
    {
        // Runs regardless of _enabled, so a block enabled elsewhere is also removed at shutdown.
        DisableTemporaryLeakProtection();
        return Task.CompletedTask;
    }

    private void DisableTemporaryLeakProtection()
    {
        try
        {
            // If the block is already off, _enabled is reset, as there is nothing of ours left to remove.
            if (_packetDivertManager.IsTemporaryLeakBlockEnabled() == false)
            {
                _enabled = false;
                return;
            }

            _packetDivertManager.DisableTemporaryLeakBlock();
            _enabled = false;
        }
        catch (Exception e)
        {
            _log.Error("Failed to Disable TemporaryLeakBlock", e);
            _crashReporting.SendException(e);
        }
    }
}
