/*
 * Turns VPN state changes into split-tunneling calls. Disconnected disables split tunneling unless
 * a reconnect is under way. Protected collects the main adapter and the VPN addressing and applies
 * them. All other states are ignored. Missing adapter information is reported to crash reporting
 * and logged, and the apply is skipped rather than given partial data.
 */
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.Core.Errors;
using LorbeRel.Core.Interfaces.ErrorHandling;
using LorbeRel.Core.Interfaces.Network;
using LorbeRel.Core.Models.NetworkAdapter;
using LorbeRel.Core.SplitTunneling;
using LorbeRel.Service.NetworkAdapter;
using Liberation.Vpn.VPN;

namespace LorbeRel.Service.SplitTunneling;

public class SplitTunnelingServiceManager : ISplitTunnelingServiceManager
{
    private readonly ILog _log = LogProvider.GetCurrentClassLogger();
    private readonly ISplitTunnelingService _splitTunnelingService;
    private readonly ICrashReporting _crashReporting;
    private readonly IMainNetworkAdapterInformationRepository _mainNetworkAdapterInformationRepository;
    private readonly INetworkAdapterInformationService _networkAdapterInformationService;

    public SplitTunnelingServiceManager(
        IMainNetworkAdapterInformationRepository mainNetworkAdapterInformationRepository,
        ISplitTunnelingService splitTunnelingService, ICrashReporting crashReporting,
        INetworkAdapterInformationService networkAdapterInformationService)
    {
        _mainNetworkAdapterInformationRepository = mainNetworkAdapterInformationRepository;
        _splitTunnelingService = splitTunnelingService;
        _crashReporting = crashReporting;
        _networkAdapterInformationService = networkAdapterInformationService;
    }

    public void SplitTunnelingHandleVpnStatus(VpnStatus vpnStatus)
    {
        switch (vpnStatus.State)
        {
            case VpnState.Disconnected:
                DisableSplitTunneling(vpnStatus);
                break;
            case VpnState.Protected:
                ApplySplitTunneling(vpnStatus);
                break;
        }
    }

    private void DisableSplitTunneling(VpnStatus vpnStatus)
    {
        // During a reconnect the driver is left alone, so diverting goes on. The service's cached
        // adapters also stay until the next Protected event reapplies.
        if (vpnStatus.IsReconnecting)
        {
            return;
        }

        _splitTunnelingService.DisableDisconnectedSplitTunneling();
    }

    private void ApplySplitTunneling(VpnStatus vpnStatus)
    {
        var (assignedIpInformation, mainNetworkAdapterInformation) = GetAdaptersInfo(vpnStatus.AssignedIpInformation);
        // Either part being null means GetAdaptersInfo has already reported why. The service would
        // otherwise receive a null adapter.
        if (assignedIpInformation is null || mainNetworkAdapterInformation is null)
        {
            return;
        }
        _splitTunnelingService.ApplySplitTunneling(assignedIpInformation, mainNetworkAdapterInformation);
    }

    private (AssignedIpInformation?, NetworkAdapterInformation?) GetAdaptersInfo(AssignedIpInformation? assignedIpInformation)
    {
        var mainNetworkAdapterInformation =
            _mainNetworkAdapterInformationRepository.GetAndUpdateMainNetworkAdapterInformation();
        // Without main adapter info there is nothing to build settings from, so the VPN side is
        // not even looked up.
        if (mainNetworkAdapterInformation is null)
        {
            HandleMainAdapterInfoNull();
            return (null, null);
        }

        // The status may already carry the VPN-assigned addresses. Only when it does not is the
        // VPN adapter queried directly.
        var vpnNetworkAdapterInformation = assignedIpInformation;

        if (vpnNetworkAdapterInformation is null)
        {
            var adapterInformation = _networkAdapterInformationService.GetVpnNetworkAdapterInformation();
            if (adapterInformation is null)
            {
                HandleVpnAdapterInfoNull();
                // The main adapter info is returned with a null VPN part. The caller still skips,
                // because either null ends the apply.
                return (null, mainNetworkAdapterInformation);
            }

            // Only the adapter's IPv4 address is used here, so the IPv6 part is set to
            // IPAddress.IPv6None.
            vpnNetworkAdapterInformation = new AssignedIpInformation(adapterInformation.Ipv4Address, System.Net.IPAddress.IPv6None);
        }

        return (vpnNetworkAdapterInformation, mainNetworkAdapterInformation);
    }

    private void HandleMainAdapterInfoNull()
    {
        _crashReporting.SendException(
            new SplitTunnelingException(
                "VpnConnectionManagerProxy does not have main adapter information. SplitTunneling is disabled"),
            isEnableCrashSystem: true, isEnableBreadcrumbs: true);
        _log.Error("VpnConnectionManagerProxy does not have main adapter information. SplitTunneling is disabled");
    }

    private void HandleVpnAdapterInfoNull()
    {
        _crashReporting.SendException(
            new SplitTunnelingException(
                "Failed to get VPN adapter information. SplitTunneling is disabled"),
            isEnableCrashSystem: true, isEnableBreadcrumbs: true);
        _log.Error("Failed to get VPN adapter information. SplitTunneling is disabled");
    }
}
