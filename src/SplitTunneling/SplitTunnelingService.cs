/*
 * Drives the packet-divert driver for split tunneling. Connect events cache the latest
 * VPN-assigned IP and the main adapter info. The cached data, together with stored settings, is
 * turned into driver settings through the settings provider whenever a connect or a settings
 * change calls for diverting. Disconnect, mode Off, an empty app list and the lifecycle hooks
 * disable diverting instead. A tracked mode field records what was last applied, so that
 * disconnect calls the driver only when diverting may be active. Driver errors are caught in each
 * public or private entry point, then reported to crash reporting and logged rather than thrown.
 */
using System;
using System.Threading.Tasks;
using Liberation.PacketDivert;
using Liberation.PacketDivert.Wrapper;
using Liberation.Vpn.VPN;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.Core.Contracts.Interfaces.Startup;
using LorbeRel.Core.Errors;
using LorbeRel.Core.Interfaces;
using LorbeRel.Core.Interfaces.ErrorHandling;
using LorbeRel.Core.Models.NetworkAdapter;
using LorbeRel.Core.SplitTunneling;
using LorbeRel.Service.Settings;
using LorbeRel.Service.Settings.Models;

namespace LorbeRel.Service.SplitTunneling;

public class SplitTunnelingService : ISplitTunnelingService, IAfterInit, IBeforeShutdown
{
    private readonly ILog _logger = LogProvider.GetCurrentClassLogger();
    private readonly ISplitTunnelingSettingsProvider _splitTunnelingSettingsProvider;
    private readonly SettingsManager _settings;
    private readonly IPacketDivertManager _packetDivertManager;
    private readonly ICrashReporting _crashReporting;
    private readonly IEventFacade _eventFacade;
    /// <summary>
    /// Set by ApplySplitTunneling and cleared on disconnect. Both adapter fields being non-null is
    /// what lets a settings change reapply at once.
    /// </summary>
    private AssignedIpInformation? _assignedIpInformationLatest;
    private NetworkAdapterInformation? _mainAdapterInfoLatest;
    /// <summary>
    /// Mode last applied to the driver, starting at the enum's default value. It is set to Off when
    /// settings say Off on connect or when the app list is empty. It takes the settings mode only
    /// after a successful enable.
    /// </summary>
    private ServiceSplitTunnelingMode _currentSplitTunnelingStatus;

    public SplitTunnelingService(SettingsManager settings, IPacketDivertManager packetDivertManager,
        ICrashReporting crashReporting, ISplitTunnelingSettingsProvider splitTunnelingSettingsProvider,
        IEventFacade eventFacade)
    {
        _settings = settings;
        _packetDivertManager = packetDivertManager;
        _crashReporting = crashReporting;
        _splitTunnelingSettingsProvider = splitTunnelingSettingsProvider;
        _eventFacade = eventFacade;
    }

    public void SetSplitTunnelingSettings(SplitTunnelingSettings settings, string? currentRunningClientApp = null)
    {
        _logger.Info("Updating SplitTunneling settings");
        // Stored before enabling, so the provider can add the calling client app when it builds
        // driver settings.
        _splitTunnelingSettingsProvider.CurrentRunningClientApp = currentRunningClientApp;
        _settings.SetSplitTunnelingSettings(settings);
        // Settings are persisted first because EnableSplitTunneling rereads them from the settings
        // manager rather than taking this argument.
        UpdateSplitTunnelingState(settings);
    }

    public SplitTunnelingStatus GetSplitTunnelingStatus()
    {
        try
        {
            // Querying the driver version serves as a probe. Success means the driver answers, an
            // NDivertException means it is missing, and any other error counts as the service not
            // running.
            _packetDivertManager.GetVersion();
            return SplitTunnelingStatus.Enabled;
        }
        catch (NDivertException e)
        {
            ReportSplitTunnelingFailure("SplitTunneling driver is not installed", e);
            return SplitTunnelingStatus.DriverNotInstalled;
        }
        catch (Exception e)
        {
            ReportSplitTunnelingFailure("Service is not running", e);
            return SplitTunnelingStatus.ServiceIsNotRunning;
        }
    }

    public void ApplySplitTunneling(AssignedIpInformation assignedIpInformation,
        NetworkAdapterInformation lastMainAdapterInfo)
    {
        // Cached even when the mode is Off, so that a later change to a non-Off mode can reapply
        // with these adapters without waiting for a reconnect.
        _assignedIpInformationLatest = assignedIpInformation;
        _mainAdapterInfoLatest = lastMainAdapterInfo;

        if (_settings.GetSplitTunnelingSettings().ServiceSplitTunnelingMode == ServiceSplitTunnelingMode.Off)
        {
            _currentSplitTunnelingStatus = ServiceSplitTunnelingMode.Off;
            _logger.Info("SplitTunneling was not turned on, because SplitTunnelingMode is Off");
            return;
        }

        try
        {
            _logger.Info("Enabling SplitTunneling");
            EnableSplitTunneling();
        }
        catch (Exception e)
        {
            // On failure the tracked mode keeps its last value, as the driver may still divert, so
            // later disconnect handling still disables it.
            ReportSplitTunnelingFailure("Failed to enable SplitTunneling", e);
        }
    }

    public void DisableDisconnectedSplitTunneling()
    {
        try
        {
            _mainAdapterInfoLatest = null;
            _assignedIpInformationLatest = null;
            // The caches are cleared before this check, so a settings change while disconnected
            // will not reapply. The driver is called only if something may have been applied.
            if (_currentSplitTunnelingStatus != ServiceSplitTunnelingMode.Off)
            {
                _logger.Info("Disabling SplitTunneling on disconnect");
                _packetDivertManager.DisableSplitTunneling();
            }
        }
        catch (Exception e)
        {
            ReportSplitTunnelingFailure("Failed to disable disconnected SplitTunneling", e);
        }
    }

    public void CleanupSplitTunneling()
    {
        try
        {
            // Disables unconditionally, ignoring the tracked mode, so any diverting still active
            // in the driver is cleared at startup and shutdown.
            _packetDivertManager.DisableSplitTunneling();
        }
        catch (Exception e)
        {
            ReportSplitTunnelingFailure("Failed to cleanup SplitTunneling", e);
        }
    }

    private void ReapplySplitTunneling()
    {
        try
        {
            _logger.Info("Reapplying SplitTunneling");
            EnableSplitTunneling();
        }
        catch (Exception e)
        {
            ReportSplitTunnelingFailure("Failed to reapply SplitTunneling", e);
        }
    }

    private void DisableConnectedSplitTunneling()
    {
        try
        {
            _logger.Info("Disabling SplitTunneling while connected");
            // The tracked mode is left unchanged here. A later disconnect may therefore still call
            // disable.
            _packetDivertManager.DisableSplitTunneling();
        }
        catch (Exception e)
        {
            ReportSplitTunnelingFailure("Failed to disable connected SplitTunneling", e);
        }
    }

    private void EnableSplitTunneling()
    {
        var serviceSettings = _settings.GetSplitTunnelingSettings();

        // An empty app list means there is nothing to divert, so the driver is disabled instead of
        // receiving an empty list. The disable call happens only if the tracked mode says
        // something may be active.
        if (serviceSettings.Apps.Count == 0)
        {
            if (_currentSplitTunnelingStatus != ServiceSplitTunnelingMode.Off)
            {
                _currentSplitTunnelingStatus = ServiceSplitTunnelingMode.Off;
                _packetDivertManager.DisableSplitTunneling();
            }

            _logger.Info("Split Tunneling disabled because it does not have added apps");
            return;
        }

        _logger.Info($"VPN adapter information: {_assignedIpInformationLatest?.Ipv4IpAddress}; Main adapter information: {_mainAdapterInfoLatest?.Ipv4Address}");
        // Both adapter caches are non-null on every path that reaches here. ApplySplitTunneling
        // sets them just before, and the settings path checks them first.
        var splitTunnelingSettings = _splitTunnelingSettingsProvider.CreateSplitTunnelingLiberationSettings(_mainAdapterInfoLatest,
            serviceSettings, _assignedIpInformationLatest);
        _packetDivertManager.EnableSplitTunneling(splitTunnelingSettings);

        // Recorded only after the driver call returns, so an enable that throws leaves the
        // previous mode in place.
        _currentSplitTunnelingStatus = serviceSettings.ServiceSplitTunnelingMode;
        _logger.Info("SplitTunneling enabled successfully");
    }

    private void UpdateSplitTunnelingState(SplitTunnelingSettings settings)
    {
        if (settings.ServiceSplitTunnelingMode == ServiceSplitTunnelingMode.Off)
        {
            DisableConnectedSplitTunneling();
            return;
        }

        // Reapplies only while connected, meaning both adapters are cached and no disconnect has
        // cleared them. Otherwise the new settings take effect on the next Protected event.
        if (SplitTunnelingCanBeEnabled())
        {
            ReapplySplitTunneling();
        }
    }

    private bool SplitTunnelingCanBeEnabled()
    {
        return _assignedIpInformationLatest is not null && _mainAdapterInfoLatest is not null;
    }

    private void ReportSplitTunnelingFailure(string message, Exception exception)
    {
        // The cause is wrapped in SplitTunnelingException, with the original kept as the inner
        // exception, and both crash system and breadcrumbs are enabled.
        _crashReporting.SendException(new SplitTunnelingException(message, exception), isEnableCrashSystem: true,
            isEnableBreadcrumbs: true);
        _logger.Error(message, exception);
    }

    public Task OnAfterInit()
    {
        CleanupSplitTunneling();
        return Task.CompletedTask;
    }

    public Task OnBeforeShutdown()
    {
        CleanupSplitTunneling();
        // Cleanup runs before Deinitialize, so the disable call still goes to an initialized
        // driver manager.
        _packetDivertManager.Deinitialize();
        return Task.CompletedTask;
    }
}
